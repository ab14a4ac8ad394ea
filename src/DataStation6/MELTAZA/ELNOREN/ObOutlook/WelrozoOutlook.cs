using System;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace MELTAZA.ELNOREN.ObOutlook
{
    /// <summary>
    /// One person invited to a meeting, with the answer given.
    /// </summary>
    public interface IInviteRecipient
    {
        string Name { get; set; }
        string EmailAddress { get; set; }
        string UserResponse { get; set; }
    }

    /// <summary>
    /// A meeting request as Outlook holds it.
    /// </summary>
    public interface IObInviteData
    {
        string InviteAppID { get; set; }
        string InviteSubject { get; set; }
        string InviteBody { get; set; }
        string InviteLocation { get; set; }
        DateTime InviteStart { get; set; }
        DateTime InviteEnd { get; set; }
        IList<IInviteRecipient> InviteRecipients { get; }
    }

    public interface IWelrozoOutlook
    {
        void Initialize();
        void CreateMeetingRequest(IObInviteData invite);
        void SendMeetingRequest();
        IObInviteData LookForMeetingChanges(string appointmentId);
        void CheckInviteStatus(WelrozoInviteStatus inviteStatus);
        void OpenOutlookMeeting(WelrozoInviteStatus inviteStatus);
    }

    public class WelrozoRecipient : IInviteRecipient
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string UserResponse { get; set; }
    }

    public class WelrozoInvite : IObInviteData
    {
        public WelrozoInvite()
        {
            InviteRecipients = new List<IInviteRecipient>();
        }

        public string InviteAppID { get; set; }
        public string InviteSubject { get; set; }
        public string InviteBody { get; set; }
        public string InviteLocation { get; set; }
        public DateTime InviteStart { get; set; }
        public DateTime InviteEnd { get; set; }
        public IList<IInviteRecipient> InviteRecipients { get; private set; }
    }

    /// <summary>
    /// Asks for the answers to the meeting request of an appointment.
    /// </summary>
    public class WelrozoInviteStatus
    {
        public WelrozoInviteStatus()
        {
            InviteRecipients = new List<IInviteRecipient>();
        }

        public string WelrozoAppID { get; set; }
        public List<IInviteRecipient> InviteRecipients { get; private set; }
    }

    /// <summary>
    /// Meeting requests through Outlook. CreateMeetingRequest prepares the request of one
    /// appointment (replacing an earlier one with the same id), SendMeetingRequest sends it.
    /// The appointment's id is kept on the Outlook meeting as the user property WelrozoAppID.
    /// </summary>
    public class WelrozoOutlook : IWelrozoOutlook
    {
        /// <summary>
        /// Earlier meetings are found by this property name and its value, so changing the name
        /// loses track of them.
        /// </summary>
        private const string AppIdProperty = "WelrozoAppID";

        /// <summary>
        /// This covers all six response values. Recipients reads from it by key, so a value not
        /// listed would throw.
        /// </summary>
        private static readonly Dictionary<Outlook.OlResponseStatus, string> responses = new Dictionary<Outlook.OlResponseStatus, string>
        {
            { Outlook.OlResponseStatus.olResponseAccepted, "Accepted" },
            { Outlook.OlResponseStatus.olResponseTentative, "Tentative" },
            { Outlook.OlResponseStatus.olResponseDeclined, "Declined" },
            { Outlook.OlResponseStatus.olResponseOrganized, "Organizer" },
            { Outlook.OlResponseStatus.olResponseNone, "None" },
            { Outlook.OlResponseStatus.olResponseNotResponded, "NotResponded" }
        };

        private Outlook.Application outlook;
        /// <summary>
        /// This is set by CreateMeetingRequest and cleared by SendMeetingRequest. A second create
        /// before a send replaces it, and the first is never sent.
        /// </summary>
        private Outlook.AppointmentItem pending;

        public void Initialize()
        {
            if (outlook == null)
                outlook = new Outlook.Application();
        }

        public void CreateMeetingRequest(IObInviteData invite)
        {
            Initialize();
            // An existing meeting is reused with its id property as it is, so the property is not
            // added twice.
            Outlook.AppointmentItem meeting = FindMeeting(invite.InviteAppID);
            if (meeting == null)
            {
                meeting = (Outlook.AppointmentItem)outlook.CreateItem(Outlook.OlItemType.olAppointmentItem);
                meeting.MeetingStatus = Outlook.OlMeetingStatus.olMeeting;
                meeting.UserProperties.Add(AppIdProperty, Outlook.OlUserPropertyType.olText).Value = invite.InviteAppID;
            }
            meeting.Subject = invite.InviteSubject;
            meeting.Body = invite.InviteBody;
            meeting.Location = invite.InviteLocation;
            meeting.Start = invite.InviteStart;
            meeting.End = invite.InviteEnd;
            // Outlook numbers recipients from 1. Removing the first one until none are left clears
            // the old list before the new one is added.
            while (meeting.Recipients.Count > 0)
                meeting.Recipients.Remove(1);
            foreach (IInviteRecipient recipient in invite.InviteRecipients)
            {
                // The result is "Name <address>", or the name alone when there is no address,
                // which Outlook then resolves.
                meeting.Recipients.Add(string.IsNullOrEmpty(recipient.EmailAddress) ? recipient.Name : recipient.Name + " <" + recipient.EmailAddress + ">");
            }
            pending = meeting;
        }

        public void SendMeetingRequest()
        {
            if (pending != null)
            {
                pending.Send();
                pending = null;
            }
        }

        /// <summary>
        /// The meeting as Outlook holds it now (its times may have been changed there), or null
        /// when none was sent for the appointment.
        /// </summary>
        public IObInviteData LookForMeetingChanges(string appointmentId)
        {
            Initialize();
            Outlook.AppointmentItem meeting = FindMeeting(appointmentId);
            if (meeting == null)
                return null;
            WelrozoInvite invite = new WelrozoInvite
            {
                InviteAppID = appointmentId,
                InviteSubject = meeting.Subject,
                InviteBody = meeting.Body,
                InviteLocation = meeting.Location,
                InviteStart = meeting.Start,
                InviteEnd = meeting.End
            };
            foreach (IInviteRecipient recipient in Recipients(meeting))
                invite.InviteRecipients.Add(recipient);
            return invite;
        }

        public void CheckInviteStatus(WelrozoInviteStatus inviteStatus)
        {
            Initialize();
            // The list is cleared first, so it stays empty when no meeting carries the id.
            inviteStatus.InviteRecipients.Clear();
            Outlook.AppointmentItem meeting = FindMeeting(inviteStatus.WelrozoAppID);
            if (meeting != null)
                inviteStatus.InviteRecipients.AddRange(Recipients(meeting));
        }

        public void OpenOutlookMeeting(WelrozoInviteStatus inviteStatus)
        {
            Initialize();
            Outlook.AppointmentItem meeting = FindMeeting(inviteStatus.WelrozoAppID);
            if (meeting != null)
                meeting.Display();
        }

        /// <summary>
        /// The meeting in Outlook's calendar that carries the appointment's id, or null.
        /// </summary>
        private Outlook.AppointmentItem FindMeeting(string appointmentId)
        {
            // Only the default calendar is searched. Items that are not appointments are passed
            // over, and the first match is returned.
            foreach (object item in outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar).Items)
            {
                Outlook.AppointmentItem meeting = item as Outlook.AppointmentItem;
                Outlook.UserProperty id = meeting == null ? null : meeting.UserProperties.Find(AppIdProperty);
                if (id != null && appointmentId == id.Value as string)
                    return meeting;
            }
            return null;
        }

        private static List<IInviteRecipient> Recipients(Outlook.AppointmentItem meeting)
        {
            List<IInviteRecipient> result = new List<IInviteRecipient>();
            foreach (Outlook.Recipient recipient in meeting.Recipients)
                result.Add(new WelrozoRecipient { Name = recipient.Name, EmailAddress = recipient.Address, UserResponse = responses[recipient.MeetingResponseStatus] });
            return result;
        }
    }

    /// <summary>
    /// Sends an e-mail through Outlook.
    /// </summary>
    public class WelrozoOutlookEmail : IWelrozoEmail
    {
        public string EmailAttachment { get; set; }
        public string FromAddress { get; set; }
        public string ToAddress { get; set; }
        public string EmailBody { get; set; }
        public string EmailSubject { get; set; }
        public string EmailSmtpClient { get; set; }
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// The arguments are stored in the properties, which keep these values after the send.
        /// </summary>
        public bool SendMail(string toAddress, string fromAddress, string emailBody, string emailSubject)
        {
            ToAddress = toAddress;
            FromAddress = fromAddress;
            EmailBody = emailBody;
            EmailSubject = emailSubject;
            return SendMail();
        }

        public bool SendMail()
        {
            ErrorMessage = string.Empty;
            // Without a To address no Outlook instance is started. ErrorMessage is empty after a
            // send, and exceptions from Outlook reach the caller.
            if (string.IsNullOrEmpty(ToAddress))
            {
                ErrorMessage = "No address";
                return false;
            }
            Outlook.MailItem mail = (Outlook.MailItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olMailItem);
            mail.To = ToAddress;
            mail.Subject = EmailSubject;
            mail.Body = EmailBody;
            mail.Send();
            return true;
        }
    }
}
