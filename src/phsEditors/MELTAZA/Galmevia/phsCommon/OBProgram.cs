/*
 * Holds one program's settings as a serializable object with public fields, either a numbered
 * standard program or a favorite when the standard program number is not positive. LogContent
 * writes the settings through an IProgram logger when its LE flag is set. The Equal overloads all
 * funnel into one comparison that returns whether two programs share the compared settings and,
 * through a ref flag, which group of settings held the first difference. Name, version, UID, date,
 * priority, translation code and the standard program number itself are never compared, and the
 * WRC values are skipped when either side is standard program 5, 6 or 7.
 */
using MELTAZA.Galmevia.RalleRex;
using System;
using System.Runtime.Serialization.Formatters.Soap;

namespace MELTAZA.Galmevia.phsCommon
{
	/// <summary>
	/// A program with its settings.
	/// </summary>
	[Serializable]
	public class OBProgram
	{
		/// <summary>
		/// Sets only the UID; every other field keeps its initializer, and Version stays empty
		/// because only the full constructor assigns it.
		/// </summary>
		public OBProgram(ulong ulGUID)
		{
			_ulUID = ulGUID;
		}

		public OBProgram(
			IProgrMngr iEditor,
			string InternalProgramName,
			int nStandardProgramNo,
			int nTranslationCode,
			ulong ulUID,

			short nBoostCh1,
			short nBoostCh2,

			short nHandProgramNo,

			short nWrcHi4Closing,
			short nWrcHi4Opening,

			eMotionDirection eMdir,
			short nMaxGripForce,

			short n2CHthreshold
			)
		{
			this.Version = "0.1.0";
			// A zero UID skips the assignment, so the field keeps its default of zero.
			if(ulUID > 0 ) _ulUID = ulUID; 
			_nStandardProgramNo = nStandardProgramNo;
			this.InternalProgramName = InternalProgramName;
			// The timestamp is taken at construction, so two objects built from the same arguments
			// differ in DateAndTime.
			this.DateAndTime = System.DateTime.Now;
			this._nTranslationCode = nTranslationCode;
			_nBoostCh1 = nBoostCh1;
			_nBoostCh2 = nBoostCh2;
			_nHandProgramNo = nHandProgramNo;
			_nWrcHi4Closing = nWrcHi4Closing;
			_nWrcHi4Opening = nWrcHi4Opening;
			_eMdir = eMdir;
			_nMaxGripForce = nMaxGripForce;
			_n2CHthreshold = n2CHthreshold;
		}

		// internal (that means editor2source equivalent)
		public string Version = "";
		public string InternalProgramName = "";
		public int _nStandardProgramNo;
		public ulong _ulUID;
		public System.DateTime DateAndTime;
		public int InternalProgramPriority = 1;
		public int _nTranslationCode = -1;

		// setup
		public short _nBoostCh1 = 1024;
		public short _nBoostCh2 = 1024;

		public short _nHandProgramNo = 0;

		public short _nWrcHi4Closing = 0x1D1;
		public short _nWrcHi4Opening = 0x1D1;

		public eMotionDirection _eMdir = eMotionDirection.eXClw_ePronation;
		public short _nMaxGripForce = 1024;
		public short _n2CHthreshold = 0;

		/// <summary>
		/// A null logger or one with LE off makes the call do nothing.
		/// </summary>
		public void LogContent(IProgram iP)
		{
			if(iP == null || iP.LE == false) return;
			// Positive numbers are logged as standard programs, and zero or negative ones as
			// favorites.
			if(_nStandardProgramNo > 0) {
				iP.Log("  Standard Program No#" + _nStandardProgramNo + ": " + this.InternalProgramName+"'");
			} else {
				iP.Log("  Favorit: '" + this.InternalProgramName+"'");
			}
			iP.Log("  session UID=" + this._ulUID);
			iP.Log("  translation code=" + _nTranslationCode);          
			iP.Log("  the settings of the program:");
			iP.Log("  - direction of hand: " + this._eMdir);
			iP.Log("  - hand device program number: " + this._nHandProgramNo);
			iP.Log("  - boost for CH1: " + this._nBoostCh1 + " (1for1024 value)");
			iP.Log("  - boost for CH2: " + this._nBoostCh2 + " (1for1024 value)");
			iP.Log("  - 2-CH threshold at myoboy: " + this._n2CHthreshold + " (ADC value)");
			iP.Log("  - maximum grip force: " + this._nMaxGripForce + " (1for1024 value)");
			iP.Log("  - hand WRC for HI level,openeing: " + this._nWrcHi4Opening + " (1for1024 value)");
			iP.Log("  - hand WRC for HI level,closing: " + this._nWrcHi4Closing + " (1for1024 value)");
		}

		/// <summary>
		/// Both shorter overloads forward with a null logger or empty debug strings, which disables
		/// the comparison log or drops the extra text after the names.
		/// </summary>
		public bool Equal(OBProgram oTheOther, bool bCompareProgramRelevantItemsOnly, ref bool bDiffAtCustSet)
		{
			return Equal(oTheOther, bCompareProgramRelevantItemsOnly, ref bDiffAtCustSet, (IProgram) null);
		}
		public bool Equal(OBProgram oTheOther, 
			bool bCompareProgramRelevantItemsOnly, 
			ref bool bDiffAtCustSet, 
			IProgram iP)
		{
			return Equal(oTheOther, bCompareProgramRelevantItemsOnly, ref bDiffAtCustSet, 
				iP, "", ""); 
		}
		public bool Equal(OBProgram oTheOther, 
			bool bCompareProgramRelevantItemsOnly, 
			ref bool bDiffAtCustSet, 
			IProgram iP, 
			string strDebugInfoThis,
			string strDebugInfoTheOther)
		{
			// Starts true, so a difference found in the threshold, boost, hand program or WRC
			// checks returns with it true, while a difference in grip force or motion direction
			// returns with it false; for example, equal boosts but a different grip force yields
			// false with the flag false.
			bDiffAtCustSet = true;
			// The debug strings are appended after the program names only when they are non-empty.
			if(iP != null && iP.LEequal) iP.Log("EQUAL? Test program '" + this.InternalProgramName + (strDebugInfoThis.Length > 0 ? "'=" + strDebugInfoThis : "'") +  " (this object) with program '" + (oTheOther != null ? oTheOther.InternalProgramName : "[null]") + (strDebugInfoTheOther.Length > 0 ? "'=" + strDebugInfoTheOther : "'") +  " (the other, external object):");
			if(oTheOther != null) {
				// usually, this tests ('EQUAL?') happen before the creation of an OBprog-Object with the current settings (at: PopulateProgramSelectionControl) so the source (editor2) must decides where to store the settings: as favorit or std. program

				if(this._nStandardProgramNo != oTheOther._nStandardProgramNo
					&& iP != null && iP.LEequal) iP.Log("  ignoring: " + "different kind of programs or different standard program numbers.");
				// Differing standard program numbers are only logged above, not returned, so the
				// comparison continues with the settings below.
				if(this._n2CHthreshold != oTheOther._n2CHthreshold) {
					if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER in 2CH theshold (this." + this._n2CHthreshold + "!= other." + oTheOther._n2CHthreshold + "). modification level: " + (bDiffAtCustSet ? "customizing" : "basic/setup"));
					return false;
				}
				if(this._nBoostCh1 != oTheOther._nBoostCh1) {
					if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER in boost for ch1 (this." + this._nBoostCh1 + "!= other." + oTheOther._nBoostCh1 + "). modification level: " + (bDiffAtCustSet ? "customizing" : "basic/setup"));
					return false;
				}
				if(this._nBoostCh2 != oTheOther._nBoostCh2) {
					if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER in boost for ch2 (this." + this._nBoostCh2 + "!= other." + oTheOther._nBoostCh2 + "). modification level: " + (bDiffAtCustSet ? "customizing" : "basic/setup"));
					return false;
				}
				if(this._nHandProgramNo != oTheOther._nHandProgramNo) {
					if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER in hand device program no (this." + this._nHandProgramNo + "!= other." + oTheOther._nHandProgramNo + "). modification level: " + (bDiffAtCustSet ? "customizing" : "basic/setup"));
					return false;
				}
				// When either program is standard program 5, 6 or 7, differing WRC values do not
				// make the programs unequal.
				if(this.ValueIgnore_WRC == true || oTheOther.ValueIgnore_WRC == true) {
					if(iP != null && iP.LEequal) iP.Log("  remarks: WRC values are not considered at comparsion caus' at least one of the programs is a standard program 5,6 or 7.");
				} else {
					if(this._nWrcHi4Opening != oTheOther._nWrcHi4Opening) {
						if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER in WRC value for opening (this." + this._nWrcHi4Opening + "!= other." + oTheOther._nWrcHi4Opening + "). modification level: " + (bDiffAtCustSet ? "customizing" : "basic/setup"));
						return false;
					}
					if(this._nWrcHi4Closing != oTheOther._nWrcHi4Closing) {
						if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER in WRC value for closing (this." + this._nWrcHi4Closing + "!= other." + oTheOther._nWrcHi4Closing + "). modification level: " + (bDiffAtCustSet ? "customizing" : "basic/setup"));
						return false;
					}
				}
				// Checks after this point count as differences at the basic level, as the log text
				// reports; a true result also leaves the flag false.
				bDiffAtCustSet = false;
				if(this._nMaxGripForce != oTheOther._nMaxGripForce) {
					if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER in gripforce (this." + this._nMaxGripForce + "!= other." + oTheOther._nMaxGripForce + "). modification level: " + (bDiffAtCustSet ? "customizing" : "basic/setup"));
					return false;
				}
				if(this._eMdir != oTheOther._eMdir) {
					if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER in motion direction (this." +  this._eMdir + "!= other." + oTheOther._eMdir + "). modification level: " + (bDiffAtCustSet ? "customizing" : "basic/setup"));
					return false;
				}
				if(iP != null && iP.LEequal) iP.Log("  result: EQUAL standard programs.");
				return true;
			} 
			// A null other object returns false with the flag still true.
			if(iP != null && iP.LEequal) iP.Log("  result: both DIFFER (the other object is null).");
			return false;
		}
		/// <summary>
		/// True only for standard program numbers 5, 6 and 7.
		/// </summary>
		private bool ValueIgnore_WRC
		{
			get
			{
				if(this._nStandardProgramNo == 5 || this._nStandardProgramNo == 6 || this._nStandardProgramNo == 7) return true;
				return false;
			}
		}
	}
}
