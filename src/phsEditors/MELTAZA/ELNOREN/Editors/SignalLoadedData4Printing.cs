namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// The extra values an EMG signal loaded from the archive carries (2-CH threshold, hand and
	/// standard program, program name), kept for printing that signal.
	/// </summary>
	public class SignalLoadedData4Printing
	{
		public int _n2CHthreshADCbyEMGsaved;
		public int _nHandProgramNo;
		public int _nStdProgrNo;
		public string _strProgramName = "";
		public bool IsValid;

		public SignalLoadedData4Printing()
		{
			InitializeAdditionalEMGdata();
		}

		/// <summary>
		/// Forgets the values of the last loaded signal; they are valid again once a signal loads.
		/// </summary>
		public void InitializeAdditionalEMGdata()
		{
			_n2CHthreshADCbyEMGsaved = -1;
			_nHandProgramNo = -1;
			_nStdProgrNo = -1;
			_strProgramName = "";
			IsValid = false;
		}
	}
}
