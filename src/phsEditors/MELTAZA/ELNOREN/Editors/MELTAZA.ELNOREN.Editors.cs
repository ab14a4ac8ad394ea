/*
 * Keeps a snapshot of five selection-tab settings of a ProgramFilter and later tells whether they
 * have changed, so the program selection control is rebuilt only when needed. AssignTo captures
 * the snapshot and EqualsTo compares it with the filter's current values. The FilterStdPrograms
 * byte array is stored alongside but is neither captured nor compared by those two methods.
 * Initialize clears everything back to the closed, unsynchronized defaults.
 */
using System.Windows.Forms;

using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.RalleRex.Encryption;
using MELTAZA.Galmevia.IEditor;
using MELTAZA.Galmevia.OBGlobalObjects;
using MELTAZA.Galmevia.ZalmeZa;
namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// A helper component to remember the last state of program filter.
	/// </summary>
	public class FilterEnviroment
	{     
		/// <summary>
		/// Snapshot fields; their defaults here match what Initialize sets.
		/// </summary>
		private eWizardState     			_eWizardState= eWizardState.eWs_Closed;
        /// <summary>
        /// Zero is the enum's zero value, the same reset used in Initialize.
        /// </summary>
        private MELTAZA.Galmevia.RalleRex.eSignalStrength  _eSignalStrengthCh1= 0;
        private MELTAZA.Galmevia.RalleRex.eSignalStrength  _eSignalStrengthCh2= 0;

		private bool						_bShowAll= false;
		private bool						_bDeviceSynchronized= false;

      /// <summary>
      /// Not part of the compared snapshot; it is changed only through FilterStdPrograms and
      /// cleared by Initialize.
      /// </summary>
      private byte[]  _byaFilterStdPrograms= null;       

      //------------------------------------------------------
		public FilterEnviroment()
		{     
         // Delegates so the default state is defined in one place.
         Initialize();
		}
      
      //------------------------------------------------------
      public void Initialize()
      {
         _eWizardState           = eWizardState.eWs_Closed;
         _eSignalStrengthCh1     = 0;
         _eSignalStrengthCh2     = 0;

         _bShowAll               = false;
         _bDeviceSynchronized    = false;

         _byaFilterStdPrograms   = null; 
      }

      //------------------------------------------------------
      public byte[] FilterStdPrograms 
      { 
         // Hands back the stored array reference itself, so callers share it with this object.
         get { return _byaFilterStdPrograms; }         
         set { _byaFilterStdPrograms = value; }
      }

      //------------------------------------------------------
      public void AssignTo(ProgramFilter oFilter)
      {
         // Reads through oFilter.SelectionTab, so a null filter or tab throws
         // NullReferenceException.
         _eWizardState           = oFilter.SelectionTab.WizardState;       	
         _eSignalStrengthCh1     = oFilter.SelectionTab.SignalStrengthCh1;
         _eSignalStrengthCh2     = oFilter.SelectionTab.SignalStrengthCh2;

         _bShowAll               = oFilter.SelectionTab.ShowAll;
         _bDeviceSynchronized    = oFilter.SelectionTab.DeviceSynchronized;
      }

      //------------------------------------------------------
      // TRUE:  the enviroment hasn't changed
		// FALSE: the enviroment has been changed in the main program
		public bool EqualsTo(ProgramFilter oFilter)
		{
         // Read once so every message in this call follows the same logging setting.
         bool	bLogPF= oFilter.SelectionTab.LogPF;

         // Checks stop at the first difference, so only one reason is logged; if both wizard state
         // and ShowAll differ, only the wizard message appears.
         if ( _eWizardState != oFilter.SelectionTab.WizardState ) 
         {
            if (bLogPF)
               oFilter.SelectionTab.LogAny("ProgramFilter: Enviroment has changed. Wizard states differ!");
		   	return false;
         }
         if ( _eSignalStrengthCh1 != oFilter.SelectionTab.SignalStrengthCh1 )
         {
            if (bLogPF)
               oFilter.SelectionTab.LogAny("ProgramFilter: Enviroment has changed. Signal strength of ch1 differ!");
		   	return false;
         }
         if ( _eSignalStrengthCh2 != oFilter.SelectionTab.SignalStrengthCh2 )
         {
            if (bLogPF)
               oFilter.SelectionTab.LogAny("ProgramFilter: Enviroment has changed. Signal strength of ch2 differ!");
		   	return false;
         }
         if ( _bShowAll != oFilter.SelectionTab.ShowAll ) 
         {
            if (bLogPF)
               oFilter.SelectionTab.LogAny("ProgramFilter: Enviroment has changed. ShowAll mode differ!");
		   	return false;
         }
         if ( _bDeviceSynchronized != oFilter.SelectionTab.DeviceSynchronized ) 
         {
            if (bLogPF)
               oFilter.SelectionTab.LogAny("ProgramFilter: Enviroment has changed. Connection/Synchronization state differ!");
		   	return false;
         }
         if (bLogPF)
            oFilter.SelectionTab.LogAny("ProgramFilter: Enviroment didn't change. Program selection control doesn't need to be populated again.");
    	   // Reached only when all five snapshot values match the filter.
    	   return true;
		}
	}
}
