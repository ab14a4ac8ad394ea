using System.Collections.Generic;

namespace MELTAZA.Galmevia.DK
{
    /// <summary>
    /// Window messages registered by name, as the editors register the message the com layer
    /// posts to them (StdComLayer.SetWindowMessage): one name always gives the same number, from
    /// the range of registered messages (0xC000 to 0xFFFF).
    /// </summary>
    public static class CWnd
    {
        private const uint FIRST_REGISTERED_MESSAGE = 0xC000;
        private static readonly Dictionary<string, uint> _dicMessages = new Dictionary<string, uint>();

        public static uint RegisterWindowMessage(string strName)
        {
            lock (_dicMessages)
            {
                uint nMessage;
                if (!_dicMessages.TryGetValue(strName, out nMessage))
                {
                    nMessage = FIRST_REGISTERED_MESSAGE + (uint)_dicMessages.Count;
                    _dicMessages[strName] = nMessage;
                }
                return nMessage;
            }
        }
    }
}
