/*
 * Event payload for a patient choice, holding the current and selected patient IDs and a dialog
 * result, all settable. Until something updates them, an instance reads as a Cancel result with
 * both IDs at -1.
 */
using System;

namespace MELTAZA.ELNOREN.Forms
{
    public class PatientSelectedEventArgs : EventArgs
    {
        private int currentPatientID;

        private int selectedPatientID;

        private System.Windows.Forms.DialogResult dlgResult;

        public PatientSelectedEventArgs()
        {
            this.currentPatientID = -1;
            this.selectedPatientID = -1;
            // Cancel is the starting result, so a handler that never assigns DlgResult reports a
            // cancelled choice.
            this.dlgResult = System.Windows.Forms.DialogResult.Cancel; ;
        }

        public int CurrentPatientID
        {
            get
            {
                return currentPatientID;
            }

            set
            {
                currentPatientID = value;
            }
        }

        public int SelectedPatientID
        {
            get
            {
                return selectedPatientID;
            }
            set
            {
                selectedPatientID = value;
            }
        }

        public System.Windows.Forms.DialogResult DlgResult
        {
            get
            {
                return dlgResult;
            }

            set
            {
                dlgResult = value;
            }
        }
    }
}
