/*
 * Decides which standard programs the program selection control offers, and which of its selection
 * controls are enabled, from the device connection, the wizard state, the show-all checkbox and
 * the two channel signal strengths. StateMachineRun is the cheap entry point: it acts only on tab
 * code 2 and only when the stored environment snapshot no longer matches this filter.
 * StateMachineForce always applies the rules, pushes the enable flags and program list to the
 * selection tab, and then refreshes the snapshot. The constructor calls StateMachineRun
 * immediately, so the first matching environment is applied at construction.
 */
using System.Collections;
using System.Windows.Forms;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.phsCommon;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// summary description for ProgramFilter.
	/// </summary>
	public class ProgramFilter
	{
		private phsEdBASE _oSelectionBaseTab;
		private IProgramPlayer _ISelectionTab;
		public IProgramPlayer SelectionTab { get { return _ISelectionTab; } }

		/// <summary>
		/// Snapshot of the environment last applied by StateMachineForce; StateMachineRun compares
		/// it with this filter to skip work when nothing has changed.
		/// </summary>
		private FilterEnviroment _oFEold = new FilterEnviroment();

		public ProgramFilter(phsEdBASE oSelectionBaseTab, IProgramPlayer ISelectionTab)
		{
			_oSelectionBaseTab = oSelectionBaseTab;
			_ISelectionTab = ISelectionTab;
			StateMachineRun();
		}
		public eSignalStrength SignalStrengthCh1 { get { return _ISelectionTab.SignalStrengthCh1; } }

		public void StateMachineRun()
		{
			int nTabCode = _oSelectionBaseTab.TabCodeCurrentTab;
			// Every tab code other than 2 makes this a no-op, including the call from the
			// constructor.
			if(nTabCode != 2) return;
			if(_ISelectionTab.LogPF) _ISelectionTab.LogAny("ProgramFilter.StateMachineRun(wizardState=" + _ISelectionTab.WizardState + " tab=" + nTabCode.ToString() + ")");
			// When the snapshot still matches, nothing is logged past the first line and the
			// control is left as it is.
			if(_oFEold.EqualsTo(this) == false) {
				if(_ISelectionTab.LogPF) _ISelectionTab.LogAny("ProgramFilter: launch the state machine which populates the program selection control. the enviroment has changed.");
				StateMachineForce();
			}
		}

		/// <summary>
		/// Runs whether or not the environment changed, so callers can use it to repopulate the
		/// control unconditionally.
		/// </summary>
		public void StateMachineForce()
		{
			bool logPF = _ISelectionTab.LogPF;
			// Stays null unless the signal strength table below assigns it; null and an empty
			// array reach PopulateProgramSelectionCtrl as different values.
			byte[] arrby1StdProgramsToShow = null;
			bool bSelection4CH1enabled = true;
			bool bSelection4ShowAllEnabled = true;
			bool bSelection4PSCenabled = true; // PSC = program selection ctrl
			eSignalStrength eSS1 = _ISelectionTab.SignalStrengthCh1;
			eSignalStrength eSS2 = _ISelectionTab.SignalStrengthCh2;

			ArrayList oarlistChosenProgramsToShow = new ArrayList();
			oarlistChosenProgramsToShow.Clear();

			if(logPF) _ISelectionTab.LogAny("PogramFilter - applying filter rules: "); // NOTE: don't forget to resume the EOL by _ISelectionTab.LogAny.
			// The rules are checked in order and only the first that matches applies; each earlier
			// rule disables at least as many selections as the later ones, and rules 1 to 3 leave
			// the program list null.
			if(_ISelectionTab.DeviceSynchronized == false) {
				/* rule 1 */ if(logPF) _ISelectionTab.LogAny("  - rule 1: when not beeing connected, all the std.programs and favorits are shown");
				bSelection4CH1enabled = bSelection4ShowAllEnabled = bSelection4PSCenabled = false;
			} else if(_ISelectionTab.WizardState != eWizardState.eWsSelSignals &&
				_ISelectionTab.WizardState != eWizardState.eWsSelStdProg) {
				/* rule 2 */ if(logPF) _ISelectionTab.LogAny("  - rule 2: if the wizard is closed, all the std.programs and favorits are shown");
				bSelection4CH1enabled = bSelection4ShowAllEnabled = false;
			} else if(_ISelectionTab.ShowAll == true) {
				/* rule 3 */ if(logPF) _ISelectionTab.LogAny("  - rule 3: if the show all mode is activated (by the checkbox), show all the std.programs and favorits.");
				bSelection4CH1enabled = false;
			} else {
				// Maps the CH1 and CH2 strength pair to standard program numbers, for example CH1
				// strong with CH2 medium gives {1,2}, and CH1 medium with CH2 none gives {6}.
				switch(eSS1) {
					case eSignalStrength.eStrong: // CH1=strong
						if(eSS2 == eSignalStrength.eStrong) { /* CH2=strong */
							byte[] arrby1 = {1};
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eMedium) { // CH2=medium
							byte[] arrby1 = {1,2};
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eWeak) { // CH2=weak
							byte[] arrby1 = {3};
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eNone) { // CH2=no
							byte[] arrby1 = {5};
							arrby1StdProgramsToShow = arrby1;
							break;
						}
						// A CH2 value that matches none of the four tests leaves the program list
						// null.
						break;

					case eSignalStrength.eMedium: // CH1=medium
						if(eSS2 == eSignalStrength.eStrong) { /* CH2=strong */
							byte[] arrby1 = {1,2};
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eMedium) { // CH2=medium
							byte[] arrby1 = {2};
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eWeak) { // CH2=weak
							byte[] arrby1 = {3}; 
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eNone) { // CH2=no
							byte[] arrby1 = {6};
							arrby1StdProgramsToShow = arrby1;
							break;
						}
						break;

					// For weak CH1, any of strong, medium or weak on CH2 gives program 4, and none
					// gives 7.
					case eSignalStrength.eWeak: // CH1=weak
						switch(eSS2) {
							case eSignalStrength.eStrong: // CH2=strong
							case eSignalStrength.eMedium: // CH2=medium
							case eSignalStrength.eWeak: // CH2=weak
								{
									byte[] arrby1 = {4};
									arrby1StdProgramsToShow = arrby1;
									break;
								}

							case eSignalStrength.eNone: // CH2=no
								{
									byte[] arrby1 = {7};
									arrby1StdProgramsToShow = arrby1;
									break;
								}
						}
						break;

					case eSignalStrength.eNone: // CH1=no
						if(eSS2 == eSignalStrength.eStrong) { /* CH2=strong */
							byte[] arrby1 = {5};
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eMedium) { // CH2=medium
							byte[] arrby1 = {6};
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eWeak) { // CH2=weak
							byte[] arrby1 = {7};
							arrby1StdProgramsToShow = arrby1;
							break;
						} else if(eSS2 == eSignalStrength.eNone) { // CH2=no
							// Both channels at none yield an empty array rather than null, so no
							// standard program is chosen here.
							arrby1StdProgramsToShow = new byte[0];
							break;
						}
						break;
				}
				if(logPF) {
					// The calls passing false add pieces to one log line, and the call without it
					// completes the line, printing " NO programs determined." when the list is
					// null.
					_ISelectionTab.LogAny("- rule: if combo selection for ch1=" + eSS1 + " and ch2=" + eSS2 + ", show std.program(s):", false);
					if(arrby1StdProgramsToShow != null) {
						for(int i = 0; i < arrby1StdProgramsToShow.Length; i++) _ISelectionTab.LogAny(" " + arrby1StdProgramsToShow[i], false);
					}
					_ISelectionTab.LogAny(arrby1StdProgramsToShow == null ? " NO programs determined." : ".");
				}
			}

			_ISelectionTab.SignalStrengthCh1SelectionEnabled = bSelection4CH1enabled;
			_ISelectionTab.SignalStrengthCh2SelectionEnabled = bSelection4CH1enabled;
			_ISelectionTab.ShowAllSelectionEnabled = bSelection4ShowAllEnabled;
			_ISelectionTab.PSCselectionEnabled = bSelection4PSCenabled;
			// Receives either null (from rules 1 to 3 or an unmatched strength pair), an empty
			// array, or the numbers chosen above.
			_ISelectionTab.PopulateProgramSelectionCtrl(arrby1StdProgramsToShow);
			// The chosen list is stored before AssignTo so that the snapshot used by the next
			// StateMachineRun includes it.
			_oFEold.FilterStdPrograms = arrby1StdProgramsToShow;
			_oFEold.AssignTo(this);
		}
	}
}
