using System;
using System.Text;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.Galmevia.OBAppCtrl;

namespace MELTAZA.Galmevia.TMEM
{
	/// <summary>
	/// The PHS hand's T-memory: who wrote which program to the hand, and when. The device keeps it
	/// in four sections, each written and read on its own (FAPI TMEM write/read stacks):
	///   1: standard program no, date and time of the write (year-2000, month, day, hour, minute),
	///      Bluetooth name of the hand (StrLenSect1btID bytes);
	///   2: program name (StrLenSect3progrName bytes);
	///   3: user name (StrLenSect3userName bytes);
	///   4: attention code (StrLenSect4attCode bytes, kept free) and company name (StrLenSect4compName bytes).
	/// Texts are Latin-1, cut to their field and padded with 0.
	/// </summary>
	public class phsTMEM
	{
		private const byte StrLenSect1btID = 16;

		private phsEdBASE _oEditor;
		private DateTime _dtWritten;

		public byte StandardProgramNo;
		public string ProgramName = "";
		public string UserName = "";
		public string CompanyName = "";
		public string BluetoothID = "";

		public phsTMEM(phsEdBASE oEditor, OBLog oLog)
		{
			_oEditor = oEditor;
			Initialize();
		}

		public byte StrLenSect3userName { get { return 25; } }
		public byte StrLenSect3progrName { get { return 20; } }
		public byte StrLenSect4attCode { get { return 8; } }
		public byte StrLenSect4compName { get { return 25; } }

		public DateTime DateTimeWritten { get { return _dtWritten; } }

		public void Initialize()
		{
			StandardProgramNo = 0;
			ProgramName = UserName = CompanyName = BluetoothID = "";
			_dtWritten = DateTime.MinValue;
		}

		public void DateTimeSet2Now()
		{
			_dtWritten = DateTime.Now;
		}

		/// <summary>
		/// The section as the device stores it: the command header given, followed by the section's
		/// content. An unknown section gives null.
		/// </summary>
		public byte[] SectionEncode(byte bySectionNo, byte[] byaHeader)
		{
			byte[] byaContent;
			switch (bySectionNo)
			{
				case 1:
					byaContent = new byte[6 + StrLenSect1btID];
					byaContent[0] = StandardProgramNo;
					if (_dtWritten != DateTime.MinValue)
					{
						byaContent[1] = (byte)(_dtWritten.Year - 2000);
						byaContent[2] = (byte)_dtWritten.Month;
						byaContent[3] = (byte)_dtWritten.Day;
						byaContent[4] = (byte)_dtWritten.Hour;
						byaContent[5] = (byte)_dtWritten.Minute;
					}
					TextPut(byaContent, 6, StrLenSect1btID, BluetoothID);
					break;
				case 2:
					byaContent = new byte[StrLenSect3progrName];
					TextPut(byaContent, 0, StrLenSect3progrName, ProgramName);
					break;
				case 3:
					byaContent = new byte[StrLenSect3userName];
					TextPut(byaContent, 0, StrLenSect3userName, UserName);
					break;
				case 4:
					byaContent = new byte[StrLenSect4attCode + StrLenSect4compName];
					TextPut(byaContent, StrLenSect4attCode, StrLenSect4compName, CompanyName);
					break;
				default:
					return null;
			}
			int nHeader = byaHeader == null ? 0 : byaHeader.Length;
			byte[] byaSection = new byte[nHeader + byaContent.Length];
			if (nHeader > 0) Array.Copy(byaHeader, byaSection, nHeader);
			Array.Copy(byaContent, 0, byaSection, nHeader, byaContent.Length);
			return byaSection;
		}

		/// <summary>
		/// Takes the content of a section read from the device (without the command header). A
		/// content shorter than its section, or an unknown section, leaves the values as they are.
		/// </summary>
		public void SectionDecode(byte bySectionNo, byte[] byaContent)
		{
			if (byaContent == null) return;
			switch (bySectionNo)
			{
				case 1:
					if (byaContent.Length < 6 + StrLenSect1btID) return;
					StandardProgramNo = byaContent[0];
					try
					{
						_dtWritten = byaContent[2] == 0 ? DateTime.MinValue : new DateTime(2000 + byaContent[1], byaContent[2], byaContent[3], byaContent[4], byaContent[5], 0);
					}
					catch (ArgumentOutOfRangeException)
					{
						_dtWritten = DateTime.MinValue;
					}
					BluetoothID = TextGet(byaContent, 6, StrLenSect1btID);
					break;
				case 2:
					if (byaContent.Length < StrLenSect3progrName) return;
					ProgramName = TextGet(byaContent, 0, StrLenSect3progrName);
					break;
				case 3:
					if (byaContent.Length < StrLenSect3userName) return;
					UserName = TextGet(byaContent, 0, StrLenSect3userName);
					break;
				case 4:
					if (byaContent.Length < StrLenSect4attCode + StrLenSect4compName) return;
					CompanyName = TextGet(byaContent, StrLenSect4attCode, StrLenSect4compName);
					break;
				default:
					return;
			}
			if (_oEditor != null && _oEditor.LogTMEMEnabled)
				_oEditor.LogTMEM("TMEM: read section " + bySectionNo + ": std.program=" + StandardProgramNo + " program='" + ProgramName + "' user='" + UserName + "' company='" + CompanyName + "' BT='" + BluetoothID + "'");
		}

		private static readonly Encoding _oLatin1 = Encoding.GetEncoding(28591);

		private static void TextPut(byte[] bya, int nStart, int nLen, string str)
		{
			byte[] byaText = _oLatin1.GetBytes(str ?? "");
			Array.Copy(byaText, 0, bya, nStart, Math.Min(nLen, byaText.Length));
		}

		private static string TextGet(byte[] bya, int nStart, int nLen)
		{
			int n = 0;
			while (n < nLen && bya[nStart + n] != 0) n++;
			return _oLatin1.GetString(bya, nStart, n);
		}
	}
}
