/*
 * Pairs a local calendar appointment with invite data and reports whether the invite's start or
 * end differs from the appointment. It also defines event arguments that carry an appointment for
 * save requests. StartChanged and EndChanged both route through DataHasChanged with a key string.
 */
using System;
using MELTAZA.ELNOREN.ObOutlook;

namespace MELTAZA.ELNOREN.Calendar {

    public class CalMeetingRequest {
        public CalMeetingRequest() { }

        public CalMeetingRequest(CalAppointment welrozoAppt, IObInviteData outlookAppt) {
            WelrozoAppt = welrozoAppt;
            OutlookAppt = outlookAppt;
        }

        public bool EndChanged {
            get { return DataHasChanged("end"); }
        }

        public CalAppointment WelrozoAppt { get; set; }

        public IObInviteData OutlookAppt { get; set; }

        public bool StartChanged {
            get { return DataHasChanged("start"); }
        }

        /// <summary>
        /// Yields false when either side is null or the key is neither "start" nor "end". Otherwise
        /// it compares with !=, so an invite start of 9:00 against an appointment start of 9:30
        /// gives true.
        /// </summary>
        private bool DataHasChanged(string check) {
            bool result = false;
            if (OutlookAppt != null && WelrozoAppt != null) {
                switch (check) {
                    case "start":
                        if (OutlookAppt.InviteStart != WelrozoAppt.StartTime) {
                            result = true;
                        }
                        break;
                    case "end":
                        if (OutlookAppt.InviteEnd != WelrozoAppt.EndTime) {
                            result = true;
                        }
                        break;
                }
            }
            return result;
        }
    }

    public class CalRequestSaveEventArgs : EventArgs {
        public CalRequestSaveEventArgs() { }

        public CalRequestSaveEventArgs(CalAppointment appointment) {
            Appointment = appointment;
        }

        public CalAppointment Appointment { get; set; }
    }
}
