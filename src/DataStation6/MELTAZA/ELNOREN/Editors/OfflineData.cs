/*
 * Moves one set of dynamic arm settings between the user interface and the job data store, in both
 * directions. Saving asks the callback to fill a fresh settings object from the UI, then writes
 * each field as a separate job value under the "ESOffDat_" prefix plus a fixed suffix. Loading
 * reads the same keys back into the cached settings object, marks the data as available and then
 * pushes it to the UI through the callback. The callback supplies the data store, both UI
 * transfers and logging, so every operation depends on it being set. A loading flag blocks both
 * save and load while the UI transfer runs.
 */
using System;
using ElbowSoft;
using MELTAZA.ELNOREN.Data;
using MELTAZA.Galmevia.OBFileUtilities;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Keeps a single cached settings object that each load overwrites in place, plus the callback
	/// through which all outside access goes.
	/// </summary>
	internal class OfflineData : LibraryValueSet, IDynamicArmSettings
	{
		/// <summary>
		/// May be null; every public method checks it and then returns false, returns false for
		/// LogEnabled, or drops the log message.
		/// </summary>
		private IOfflineData _ICallback;
		/// <summary>
		/// Set to true only after every key has been read successfully in a load; each load clears
		/// it first, and saving never changes it.
		/// </summary>
		private bool _bOfflineDataAvailable;

		// ----------- C O N S T ----------------------------------
		public const string DBKEY_OFFLINEDATA = "ESOffDat_";
		/// <summary>
		/// Passed as the last argument of every SetJobValue call, so all keys written here carry
		/// the same editor id.
		/// </summary>
		public const string EDITORSCMNID = "EdElbBASE";

		// ----------- M E M B E R -------------------------------
		public DynamicArmSettings _oSettings;						// Public for checking..., for internal use ONLY
		/// <summary>
		/// True only while TransferOfflineData2UIvalues runs; during that time save and load both
		/// return false at once, so UI change events raised by the transfer can neither write
		/// half-applied values back nor start a nested load.
		/// </summary>
		bool _bOfflineDataCurrentlyLoading;							// flag for avoid nested calls from "ptr_DataBlob_JobValueChanged"

		/// <summary>
		/// Set up a new instance of this class.
		/// </summary>		
		public OfflineData(IOfflineData ICallback)
		{
			// Created once here and only reinitialised afterwards, so Settings never returns null
			// and always returns the same instance.
			_oSettings = new DynamicArmSettings();

			// Stored without a null check; a null callback is tolerated later by the per-method
			// guards.
			_ICallback = ICallback;
		}

		// ----------------- P R O P E R T I E S ----------------
		public bool OfflineDataAvailable
		{
			// Reflects only the result of the last load call, not whether the store currently
			// holds offline data.
			get { return _bOfflineDataAvailable; }
		}

		/// <summary>
		/// Callers holding this reference see later loads, because loading writes into this object
		/// instead of replacing it.
		/// </summary>
		public DynamicArmSettings Settings
		{
			get{return _oSettings;}
		}

		/// <summary>
		/// Save to data blob
		/// </summary>
		public bool OfflineData_SaveToDataBlob()
		{
			// Prevents a save triggered by the UI transfer inside a load from storing values
			// before the transfer has finished.
			if (_bOfflineDataCurrentlyLoading)
				return false;

			if (_ICallback == null)
				return false;

			// The local reference is used for the first group of writes; later writes fetch
			// _ICallback.MyDataBlobEx again on each call.
			IDataAccessible IDataBlobEx = _ICallback.MyDataBlobEx;
			if (IDataBlobEx == null) 
				return false;

			// Read once, so the log output after the writes follows the state at the start of the
			// save.
			bool bLogState = LogEnabled;
			
			// Refresh parameters
			// Update errors, warnings, active configuration, active program name
			DynamicArmSettings oSettingsTmp = new DynamicArmSettings();

			// Get the Dynamic arm settings through the IOfflineData interface
			if (!_ICallback.TransferUIvalues2OfflineData(ref oSettingsTmp))
				return false;
            
			// Stays false unless every write below completes without an exception.
			bool bSuccess = false;
			try
			{
                // This literal is the same as DBKEY_OFFLINEDATA + "VERSION", the key whose
                // existence the load checks, so renaming either side makes every later load report
                // no data; it is also the only value stored under Category.Design.
                IDataBlobEx.SetJobValue("ESOffDat_VERSION",(object)oSettingsTmp._strVersion, Category.Design, EDITORSCMNID);
				// Every suffix and the boxed type of every value must match what the load reads,
				// because the load casts each object straight back, for example (int) for
				// HANDPROGNO; a mismatch makes the whole load fail.
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "HANDPROGNO",(object)oSettingsTmp._sOffDat.s._nHandProgramNo, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "CTRLPROGRELB",(object)oSettingsTmp._sOffDat.s._nControlProgramElbow, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "CTRLPROGROT",(object)oSettingsTmp._sOffDat.s._nControlProgramRotator, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "WARNING",(object)oSettingsTmp._sOffDat.s._byWarning, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "SYNCHRON",(object)oSettingsTmp._sOffDat.s._bySynchron, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMRC1",(object)oSettingsTmp._sOffDat.s._byRuleMatrixRowContent1, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMRC2",(object)oSettingsTmp._sOffDat.s._byRuleMatrixRowContent2, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMRC3",(object)oSettingsTmp._sOffDat.s._byRuleMatrixRowContent3, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMRC4",(object)oSettingsTmp._sOffDat.s._byRuleMatrixRowContent4, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMRC5",(object)oSettingsTmp._sOffDat.s._byRuleMatrixRowContent5, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMRC6",(object)oSettingsTmp._sOffDat.s._byRuleMatrixRowContent6, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMRC7",(object)oSettingsTmp._sOffDat.s._byRuleMatrixRowContent7, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMRC8",(object)oSettingsTmp._sOffDat.s._byRuleMatrixRowContent8, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMTIMCOCO",(object)oSettingsTmp._sOffDat.s._lRMTimerCoco, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMTIMLT",(object)oSettingsTmp._sOffDat.s._lRMTimerLT, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "RMTIMAUT",(object)oSettingsTmp._sOffDat.s._lRMTimerAuto, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "SPEEDELB",(object)oSettingsTmp._sOffDat.s.byElbowSpeed, Category.Device, EDITORSCMNID);
                IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "SPEEDROT",(object)oSettingsTmp._sOffDat.s.nRotatorSpeed, Category.Device, EDITORSCMNID);
                IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "SPEEDMHVPS", (object)oSettingsTmp._sOffDat.s.nHandSpeedMHVPS, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "HANDISMNT",(object)oSettingsTmp._sOffDat.s.bHandIsMounted, Category.Device, EDITORSCMNID);
                IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "HANDISSPEED", (object)oSettingsTmp._sOffDat.s.bIsSpeedHand, Category.Device, EDITORSCMNID);
                IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "HANDISMHVPS", (object)oSettingsTmp._sOffDat.s.bIsMHVPS, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "HANDPROGNO2",(object)oSettingsTmp._sOffDat.s.byHandProgNo, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "SPEEDHAND",(object)oSettingsTmp._sOffDat.s.nHandSpeed, Category.Device, EDITORSCMNID);			   			
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "BOOSTELBCH1",(object)oSettingsTmp._sOffDat.s.nBoostElbowCH1, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "BOOSTELBCH2",(object)oSettingsTmp._sOffDat.s.nBoostElbowCH2, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "BOOSTHANDCH1",(object)oSettingsTmp._sOffDat.s.nBoostHandCH1, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "BOOSTHANDCH2",(object)oSettingsTmp._sOffDat.s.nBoostHandCH2, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "ELEOPTHANDCLO",(object)oSettingsTmp._sOffDat.s.bEleOptHandClose, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "ELEOPTROTPRO",(object)oSettingsTmp._sOffDat.s.bEleOptRotatorPronation, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "ELEOPTELBFLEX",(object)oSettingsTmp._sOffDat.s.bEleOptElbowFlexion, Category.Device, EDITORSCMNID);
				IDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "ELEOPTSIDE",(object)oSettingsTmp._sOffDat.s.bEleOptRightSide, Category.Device, EDITORSCMNID);
				// From here the data store is fetched from the callback on each call rather than
				// through the local reference taken above.
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "FEEDBELB",(object)oSettingsTmp._sOffDat.s.byFeedbElbow, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "FEEDBROT",(object)oSettingsTmp._sOffDat.s.byFeedbRotator, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "FEEDBHAND",(object)oSettingsTmp._sOffDat.s.byFeedbHand, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "THRESHOFF",(object)oSettingsTmp._sOffDat.s.byThreshOFF, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "THRESHON",(object)oSettingsTmp._sOffDat.s.byThreshON, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "THRESHHI",(object)oSettingsTmp._sOffDat.s.byThreshHIGH, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "THRESHCCOCH1",(object)oSettingsTmp._sOffDat.s.byThreshCoCoCh1, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "THRESHCCOCH2",(object)oSettingsTmp._sOffDat.s.byThreshCoCoCh2, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "THRESH4CH1", (object)oSettingsTmp._sOffDat.s.byThresh4ChCh1, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "THRESH4CH2", (object)oSettingsTmp._sOffDat.s.byThresh4ChCh2, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "CPNOHAND", (object) oSettingsTmp._sOffDat.s.nHandCPnumber, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "HANDVERMAIN", (object) oSettingsTmp._sOffDat.s.byHandMainVersion, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "HANDVERSUB", (object) oSettingsTmp._sOffDat.s.byHandSubVersion, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "CPNOELB", (object) oSettingsTmp._sOffDat.s.nElbowCPnumber, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "ELBVERMAIN", (object) oSettingsTmp._sOffDat.s.byElbowMainVersion, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "ELBVERSUB", (object) oSettingsTmp._sOffDat.s.byElbowSubVersion, Category.Device, EDITORSCMNID);
                _ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "INTPROGNAME", (object)oSettingsTmp._sOffDat._strInternalProgramName, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "ISSTDPROG", (object) oSettingsTmp._sOffDat._bStandardProgram, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "BLUTHID", (object) oSettingsTmp._sOffDat._strBluetoothID, Category.Device, EDITORSCMNID);
				_ICallback.MyDataBlobEx.SetJobValue(DBKEY_OFFLINEDATA + "STDPROGRNO", (object) oSettingsTmp._sOffDat._nStdProgramNo, Category.Device, EDITORSCMNID);

				// An exception in any earlier write jumps past this line, leaving the keys written
				// before it in the store and the rest unchanged.
				bSuccess = true;
			}
			catch (Exception)
			{
				// The exception itself is discarded; only the false result and, when logging is
				// on, the FAILED line report it.
				bSuccess = false;
			}	
		
			if (bLogState) 
			{
				// Logs the temporary copy that was just written, not the cached settings, which a
				// save does not change.
				oSettingsTmp.LogContent(this);
				Log("Saving offline data to the Data Station DB "+(bSuccess?"SUCCEEDED":"FAILED"));
			}

			// True means all keys were written; false covers the loading guard, a missing callback
			// or data store, a refused UI transfer and a failed write.
			return bSuccess;
		}

		// ------------------- M E T H O D S --------------------
		/// <summary>
		/// Loads the dynamic arm settings to the UI.
		/// </summary>
		public bool OfflineData_LoadFromDataBlob()
		{
			if (_bOfflineDataCurrentlyLoading) // don't mess up with another activity of this function
				return false;

			// The flag and the settings are cleared before the remaining checks, so every later early
			// return leaves "no offline data" and default settings.
			_bOfflineDataAvailable = false;
			// Reset to defaults here so that a failed or partial load never leaves the values of
			// an earlier job in the cached settings.
			_oSettings.Initialize();
 
			if (_ICallback == null)
			   return false;

			// Fetched once for the first group of reads; later reads fetch _ICallback.MyDataBlobEx
			// again on each call.
			IDataAccessible IDataBlobEx = _ICallback.MyDataBlobEx;
			if (IDataBlobEx == null) 
				return false;

			// Read once, so the header lines and the missing-data message follow the same state.
			bool bLogState = LogEnabled;
			if (bLogState) 
			{
				Log("");
				Log("OFFLINE DATA load from data blob:");
				Log("--------------------------------");
			}

			// Check whether an offline data set is available for the current job
			if (!_ICallback.MyDataBlobEx.JobValueExists(DBKEY_OFFLINEDATA+"VERSION"))
			{
				if (bLogState) 
				{
					Log("Yet no offline data available for the current job.");
				}
				// Without the VERSION key nothing was saved for this job, so the load ends with
				// the flag false and default settings.
				return false;
			}
			
			// Any key missing after VERSION, or a stored value of another type than its cast,
			// throws here; fields read before that point stay in the cached settings while the
			// availability flag stays false.
			try
			{
				// Set simple contents...
				_oSettings._strVersion									= (string)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"VERSION");
				// Each cast unboxes directly and needs the exact stored type: a byte stored under
				// WARNING reads back with (byte), but an int stored there would throw
				// InvalidCastException.
				_oSettings._sOffDat.s._nHandProgramNo					= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"HANDPROGNO");
				_oSettings._sOffDat.s._nControlProgramElbow				= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"CTRLPROGRELB");
				_oSettings._sOffDat.s._nControlProgramRotator			= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"CTRLPROGROT");
				_oSettings._sOffDat.s._byWarning						= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"WARNING");
				_oSettings._sOffDat.s._bySynchron						= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"SYNCHRON");
				_oSettings._sOffDat.s._byRuleMatrixRowContent1 			= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMRC1");
				_oSettings._sOffDat.s._byRuleMatrixRowContent2 			= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMRC2");
				_oSettings._sOffDat.s._byRuleMatrixRowContent3 			= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMRC3");
				_oSettings._sOffDat.s._byRuleMatrixRowContent4 			= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMRC4");
				_oSettings._sOffDat.s._byRuleMatrixRowContent5 			= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMRC5");
				_oSettings._sOffDat.s._byRuleMatrixRowContent6 			= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMRC6");
				_oSettings._sOffDat.s._byRuleMatrixRowContent7 			= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMRC7");
				_oSettings._sOffDat.s._byRuleMatrixRowContent8 			= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMRC8");
				// The three timer values are unboxed as int, so the save must have boxed them as
				// int.
				_oSettings._sOffDat.s._lRMTimerCoco 					= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMTIMCOCO");
				_oSettings._sOffDat.s._lRMTimerLT 						= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMTIMLT");
				_oSettings._sOffDat.s._lRMTimerAuto 					= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"RMTIMAUT");
				_oSettings._sOffDat.s.byElbowSpeed						= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"SPEEDELB");
				_oSettings._sOffDat.s.nRotatorSpeed						= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"SPEEDROT");
                _oSettings._sOffDat.s.nHandSpeedMHVPS                   = (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"SPEEDMHVPS");
				_oSettings._sOffDat.s.bHandIsMounted					= (bool)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"HANDISMNT");
                _oSettings._sOffDat.s.bIsSpeedHand                      = (bool)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA + "HANDISSPEED");
                _oSettings._sOffDat.s.bIsMHVPS                          = (bool)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA + "HANDISMHVPS");
				_oSettings._sOffDat.s.byHandProgNo						= (byte)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"HANDPROGNO2");
				_oSettings._sOffDat.s.nHandSpeed						= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"SPEEDHAND");			   			
				_oSettings._sOffDat.s.nBoostElbowCH1					= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"BOOSTELBCH1");
				_oSettings._sOffDat.s.nBoostElbowCH2					= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"BOOSTELBCH2");
				_oSettings._sOffDat.s.nBoostHandCH1						= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"BOOSTHANDCH1");
				_oSettings._sOffDat.s.nBoostHandCH2						= (int)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"BOOSTHANDCH2");
                _oSettings._sOffDat.s.bEleOptHandClose                  = (bool)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA + "ELEOPTHANDCLO");
                _oSettings._sOffDat.s.bEleOptRotatorPronation           = (bool)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA + "ELEOPTROTPRO");
                _oSettings._sOffDat.s.bEleOptElbowFlexion               = (bool)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA + "ELEOPTELBFLEX");
                _oSettings._sOffDat.s.bEleOptRightSide                  = (bool)IDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA + "ELEOPTSIDE");
				_oSettings._sOffDat.s.byFeedbElbow						= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"FEEDBELB");
                _oSettings._sOffDat.s.byFeedbRotator					= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"FEEDBROT");
                _oSettings._sOffDat.s.byFeedbHand						= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"FEEDBHAND");
				_oSettings._sOffDat.s.byThreshOFF						= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"THRESHOFF");
				_oSettings._sOffDat.s.byThreshON						= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"THRESHON");
				_oSettings._sOffDat.s.byThreshHIGH						= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"THRESHHI");
				_oSettings._sOffDat.s.byThreshCoCoCh1					= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"THRESHCCOCH1");
				_oSettings._sOffDat.s.byThreshCoCoCh2					= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"THRESHCCOCH2");
				_oSettings._sOffDat.s.byThresh4ChCh1					= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"THRESH4CH1"); 
				_oSettings._sOffDat.s.byThresh4ChCh2					= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"THRESH4CH2"); 
				_oSettings._sOffDat.s.nHandCPnumber						= (int)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"CPNOHAND"); 
				_oSettings._sOffDat.s.byHandMainVersion					= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"HANDVERMAIN"); 
				_oSettings._sOffDat.s.byHandSubVersion					= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"HANDVERSUB"); 
				_oSettings._sOffDat.s.nElbowCPnumber					= (int)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"CPNOELB"); 
				_oSettings._sOffDat.s.byElbowMainVersion				= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"ELBVERMAIN"); 
				_oSettings._sOffDat.s.byElbowSubVersion					= (byte)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"ELBVERSUB");
                _oSettings._sOffDat._strInternalProgramName             = (string)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA + "INTPROGNAME"); 
				_oSettings._sOffDat._bStandardProgram					= (bool)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"ISSTDPROG");
				_oSettings._sOffDat._strBluetoothID						= (string)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"BLUTHID");
				_oSettings._sOffDat._nStdProgramNo						= (int)_ICallback.MyDataBlobEx.GetJobValue(DBKEY_OFFLINEDATA+"STDPROGRNO");
			}
			catch (Exception)
			{
				// Returns before the UI transfer, so the UI is not updated from a partly read set.
				return false;
			}

			// Offline data available
			_bOfflineDataAvailable = true;
			
			// Transfer to UI
			_bOfflineDataCurrentlyLoading = true;
			try
			{
				// The callback receives the cached settings object itself, not a copy, so changes
				// it makes appear in Settings.
				_ICallback.TransferOfflineData2UIvalues(_oSettings);
			}
			finally
			{
				// Runs even when the transfer throws, so the exception passes to the caller but
				// later saves and loads are not blocked.
				_bOfflineDataCurrentlyLoading = false;
			}
			// True only when every key was read and the UI transfer returned without an exception.
			return true;
		}

		/// <summary>
		/// Forwards to the callback; without one the message is dropped with no error.
		/// </summary>
		public void Log(string strMsg)
		{
			if (_ICallback != null) 
				_ICallback.Log(strMsg);
		}

		/// <summary>
		/// False without a callback, so both save and load skip their log output in that case.
		/// </summary>
		public bool LogEnabled
		{
			get 
			{
				if (_ICallback == null) 
					return false;
				else 
					return _ICallback.LogEnabled;
			}
		}
	}
}
