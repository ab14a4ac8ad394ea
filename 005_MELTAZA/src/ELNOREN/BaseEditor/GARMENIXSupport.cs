using System.Collections.Generic;

namespace MELTAZA.ZalmeZa
{
    /// <summary>Text ids of the GARMENIX editors that are named rather than numbered in the code.</summary>
    public static class StringID
    {
        /// <summary>The left side option of the archive dialogs (ArchiveEx "optLeft").</summary>
        public const long MELTAZA_FAPI_UIMyoBoy4GARMENIX_Amputation_Side__Left = 2020;
        /// <summary>The right side option of the archive dialogs (ArchiveEx "optRight").</summary>
        public const long MELTAZA_FAPI_UIMyoBoy4GARMENIX_Amputation_Side__Right = 2021;
    }
}

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Window messages by name: the same name always gives the same message number, from the
    /// range of registered messages (0xC000 to 0xFFFF), so windows that register one name share it.
    /// </summary>
    public static class CWnd
    {
        private static readonly Dictionary<string, uint> _messages = new Dictionary<string, uint>();

        public static uint RegisterWindowMessage(string strName)
        {
            lock (_messages)
            {
                uint nMessage;
                if (!_messages.TryGetValue(strName, out nMessage))
                {
                    nMessage = (uint)(0xC000 + _messages.Count);
                    _messages[strName] = nMessage;
                }
                return nMessage;
            }
        }
    }
}
