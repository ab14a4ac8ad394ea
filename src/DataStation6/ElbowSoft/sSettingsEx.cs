/*
 * Two serializable value types carry an arm's settings. sSettings holds program numbers, speeds,
 * boosts, thresholds, feedback levels, option flags and the hand's and elbow's version bytes.
 * sSettingsEx pairs one sSettings with the program's internal name, standard flag, number and
 * Bluetooth ID.
 */
using System;

namespace ElbowSoft
{
	/// <summary>
	/// The settings of a dynamic arm (elbow, rotator, hand) as the ElbowSoft DLL hands them over.
	/// </summary>
	[Serializable()]
	public struct sSettings
	{
		public int _nHandProgramNo;
		public int _nControlProgramElbow;
		public int _nControlProgramRotator;
		public byte _byWarning;
		public byte _bySynchron;
		/// <summary>
		/// The eight rule matrix rows are separate byte fields, not an array, so each one is read
		/// and written by its own field name.
		/// </summary>
		public byte _byRuleMatrixRowContent1;
		public byte _byRuleMatrixRowContent2;
		public byte _byRuleMatrixRowContent3;
		public byte _byRuleMatrixRowContent4;
		public byte _byRuleMatrixRowContent5;
		public byte _byRuleMatrixRowContent6;
		public byte _byRuleMatrixRowContent7;
		public byte _byRuleMatrixRowContent8;
		public int _lRMTimerAuto;
		public int _lRMTimerCoco;
		public int _lRMTimerLT;
		public byte byElbowSpeed;
		public int nRotatorSpeed;
		public int nHandSpeedMHVPS;
		public bool bHandIsMounted;
		public bool bIsSpeedHand;
		public bool bIsMHVPS;
		public byte byHandProgNo;
		public int nHandSpeed;
		public int nBoostElbowCH1;
		public int nBoostElbowCH2;
		public int nBoostHandCH1;
		public int nBoostHandCH2;
		public bool bEleOptHandClose;
		public bool bEleOptRotatorPronation;
		public bool bEleOptElbowFlexion;
		public bool bEleOptRightSide;
		public byte byFeedbElbow;
		public byte byFeedbRotator;
		public byte byFeedbHand;
		public byte byThreshOFF;
		public byte byThreshON;
		public byte byThreshHIGH;
		public byte byThreshCoCoCh1;
		public byte byThreshCoCoCh2;
		public byte byThresh4ChCh1;
		public byte byThresh4ChCh2;
		public int nHandCPnumber;
		public byte byHandMainVersion;
		public byte byHandSubVersion;
		public int nElbowCPnumber;
		public byte byElbowMainVersion;
		public byte byElbowSubVersion;
	}

	/// <summary>
	/// The device settings with the program they belong to.
	/// </summary>
	[Serializable()]
	public struct sSettingsEx
	{
		/// <summary>
		/// Held by value: copying an sSettingsEx copies every setting, and a change made through a
		/// copy leaves the original as it was.
		/// </summary>
		public sSettings s;
		public string _strInternalProgramName;
		public bool _bStandardProgram;
		public string _strBluetoothID;
		public int _nStdProgramNo;
	}
}
