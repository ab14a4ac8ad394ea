/*
 * Declares the contract for a calendar appointment. It covers timing, status and display
 * properties, the backing information item, and add/remove operations for contacts, rooms and cars
 * that each report a bool result. Several properties are get-only, so callers can read but not set
 * them through this interface.
 */
namespace MELTAZA.ELNOREN.Calendar {
    using System;
    using System.Windows.Media;
    using MindFusion.Scheduling;
    using MELTAZA.ELNOREN.Data;
    using MELTAZA.ELNOREN.Extensions;

    public interface ICalAppointment {
        void AddItemToAppointmentRootItem(IInformationItem currentSite);
        /// <summary>
        /// Returns object, so callers must cast the copy.
        /// </summary>
        object Clone();
        bool ContactAdd(Contact contact);
        bool ContactRemove(Contact contact);
        /// <summary>
        /// Declared here rather than inherited from IDisposable, so a using statement cannot take
        /// an ICalAppointment-typed variable directly.
        /// </summary>
        void Dispose();
        Guid CalAppointmentIndication {
            get;
            set;
        }
        Guid CalAppointmentResourcesStatus {
            get;
            set;
        }
        AppointmentStatus CalAppointmentStatus {
            get;
            set;
        }
        int CalAppointmentStatusImageNo {
            get;
            set;
        }
        IInformationItem CalInformationItem {
            get;
            set;
        }
        System.Guid CompanyGuid {
            get;
            set;
        }
        System.DateTime EndTime {
            get;
            set;
        }
        string HeaderContacts {
            get;
        }
        ImageSource Image {
            get;
            set;
        }
        bool IsDeleted {
            get;
            set;
        }
        /// <summary>
        /// IsDirty and IsNew are get-only, so only the implementing class decides their values.
        /// </summary>
        bool IsDirty {
            get;
        }
        bool IsNew {
            get;
        }
        string OutlookId {
            get;
            set;
        }
        string Participants {
            get;
        }
        string PatientNames {
            get;
            set;
        }
        string Place {
            get;
            set;
        }
        /// <summary>
        /// Rooms and cars are added and removed as typed resources, unlike contacts.
        /// </summary>
        void ReminderUpdate();
        bool RoomAdd(CalRoom room);
        bool RoomRemove(CalRoom room);
        System.DateTime StartTime {
            get;
            set;
        }
        bool CarAdd(CalCar car);
        bool CarRemove(CalCar car);
    }
}
