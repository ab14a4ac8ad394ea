using System;
using MELTAZA.Galmevia.ElbSftCommon;
using MELTAZA.ELNOREN.Editors;              // To get access to ElbSft editor objects.
using ElbowSoft;	   		           // To use the ElbSft dll

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Description of the (logical) programs
	/// </summary>
	public class eProgDescription
	{
		public int		nZbProgInd;
		public String	strProgName;
		public bool		bIsStdProgr;
		public int		nStdProgNo;
		public bool		bDiffer;
		public byte		byLoggingCode;

		/// <summary>
		/// The flag is ignored; it only gives a constructor that sets every field to its "not set"
		/// value: index and standard number -1, empty name, no flags.
		/// </summary>
		public eProgDescription(bool bDummy)
		{
			nZbProgInd  = -1;
			strProgName = "";
			bIsStdProgr = false;
			nStdProgNo  = -1;
			bDiffer		= false;
			byLoggingCode = 0;
		}
	}
}
