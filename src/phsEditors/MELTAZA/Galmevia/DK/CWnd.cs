using System.Collections.Generic;

namespace MELTAZA.Galmevia.DK
{
	/// <summary>
	/// Window messages by name, as RegisterWindowMessage gives them: the same name always gives the
	/// same number, from the range of registered messages (0xC000 to 0xFFFF).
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
