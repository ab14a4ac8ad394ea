/*
 * Holds one set of arm settings in the _sOffDat record together with a version string, and is
 * marked serializable so .NET serialization writes and reads both. The constructor calls
 * Initialize, which gives the listed fields a known starting state: program numbers get -1, while
 * speeds, thresholds, boosts, feedback, version bytes and flags become 0 or false, and the name
 * and Bluetooth strings become empty.
 */
using System;
using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Summary description for DynamicArmSettings.
	/// </summary>
	[Serializable()]
	public class DynamicArmSettings
	{
		/// <summary>
		/// Initialize writes both the nested s fields and the record's own name, standard-program
		/// and Bluetooth fields.
		/// </summary>
		public ElbowSoft.sSettingsEx _sOffDat;
		
		/// <summary>
		/// Serialized with the settings, so a stored object carries this version text.
		/// </summary>
		public string _strVersion = "1.0";
		
		public DynamicArmSettings()
		{
			// Runs the reset so a new object starts from fixed values; Initialize can also be
			// called again later to restore them.
			Initialize();
		}

		public void Initialize()
		{
			// These program numbers start at -1 rather than 0, unlike the other numeric settings.
			_sOffDat.s._nHandProgramNo 		 = -1;
			_sOffDat.s._nControlProgramElbow = -1;
			_sOffDat.s._nControlProgramRotator = -1;
			_sOffDat.s._byWarning			 = 0;
			_sOffDat.s._bySynchron			 = 0;
			_sOffDat.s._byRuleMatrixRowContent1 = 0;
			_sOffDat.s._byRuleMatrixRowContent2 = 0;
			_sOffDat.s._byRuleMatrixRowContent3 = 0;
			_sOffDat.s._byRuleMatrixRowContent4 = 0;
			_sOffDat.s._byRuleMatrixRowContent5 = 0;
			_sOffDat.s._byRuleMatrixRowContent6 = 0;
			_sOffDat.s._byRuleMatrixRowContent7 = 0;
			_sOffDat.s._byRuleMatrixRowContent8 = 0;
			_sOffDat.s._lRMTimerAuto = 0;
			_sOffDat.s._lRMTimerCoco = 0;
			_sOffDat.s._lRMTimerLT = 0;
			
			_sOffDat.s.byElbowSpeed					= 0;
			_sOffDat.s.nRotatorSpeed				= 0;
			_sOffDat.s.nHandSpeedMHVPS				= 0;
			_sOffDat.s.bHandIsMounted				= false;
			_sOffDat.s.bIsSpeedHand					= false;
			_sOffDat.s.bIsMHVPS						= false;
			_sOffDat.s.byHandProgNo					= 0;
			_sOffDat.s.nHandSpeed					= 0;			
			_sOffDat.s.nBoostElbowCH1               = 0;
			_sOffDat.s.nBoostElbowCH2               = 0;
			_sOffDat.s.nBoostHandCH1                = 0;
			_sOffDat.s.nBoostHandCH2                = 0;
			_sOffDat.s.bEleOptHandClose				= false;
			_sOffDat.s.bEleOptRotatorPronation		= false;
			_sOffDat.s.bEleOptElbowFlexion			= false;
			_sOffDat.s.bEleOptRightSide				= false;
			_sOffDat.s.byFeedbElbow					= 0;
			_sOffDat.s.byFeedbRotator				= 0;
			_sOffDat.s.byFeedbHand					= 0;
			_sOffDat.s.byThreshOFF					= 0;
			_sOffDat.s.byThreshON					= 0;
			_sOffDat.s.byThreshHIGH					= 0;
			_sOffDat.s.byThreshCoCoCh1				= 0;
			_sOffDat.s.byThreshCoCoCh2				= 0;
			_sOffDat.s.byThresh4ChCh1				= 0;
			_sOffDat.s.byThresh4ChCh2				= 0;
			// Strings start empty rather than null.
			_sOffDat._strInternalProgramName		= "";
			_sOffDat._bStandardProgram				= false;
			_sOffDat._strBluetoothID				= "";
			
			
			
			_sOffDat.s.nHandCPnumber       = 0;
			_sOffDat.s.byHandMainVersion   = 0;
			_sOffDat.s.byHandSubVersion    = 0;
			_sOffDat.s.nElbowCPnumber      = 0;
			_sOffDat.s.byElbowMainVersion  = 0;
			_sOffDat.s.byElbowSubVersion   = 0;
			// Also starts at -1, while the hand program byte above starts at 0.
			_sOffDat._nStdProgramNo			= -1;
			
		}
		
		public void LogContent(IDynamicArmSettings iCb)
		{
			// A null iCb is skipped, and LogEnabled is read only when iCb exists.
			if (iCb != null)
			{
				if (iCb.LogEnabled)
				{
				}
			}
		}

	}
}
