using System;
using System.Collections.Generic;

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
    /// </summary>
    public class WelrozoOutlook : IWelrozoOutlook
    {
        private Outlook.StandIn.Application outlook;
        private Outlook.StandIn.MeetingItem pending;

        public void Initialize()
        {
            if (outlook == null)
                outlook = new Outlook.StandIn.Application();
        }

        public void CreateMeetingRequest(IObInviteData invite)
        {
            Initialize();
            Outlook.StandIn.MeetingItem meeting = outlook.FindMeeting(invite.InviteAppID) ?? new Outlook.StandIn.MeetingItem();
            meeting.Tag = invite.InviteAppID;
            meeting.Subject = invite.InviteSubject;
            meeting.Body = invite.InviteBody;
            meeting.Location = invite.InviteLocation;
            meeting.Start = invite.InviteStart;
            meeting.End = invite.InviteEnd;
            meeting.Recipients.Clear();
            foreach (IInviteRecipient recipient in invite.InviteRecipients)
            {
                meeting.Recipients.Add(new Outlook.StandIn.Recipient { Name = recipient.Name, Address = recipient.EmailAddress, MeetingResponseStatus = "NotResponded" });
            }
            pending = meeting;
        }

        public void SendMeetingRequest()
        {
            if (pending != null)
            {
                outlook.Send(pending);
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
            Outlook.StandIn.MeetingItem meeting = outlook.FindMeeting(appointmentId);
            if (meeting == null)
                return null;
            WelrozoInvite invite = new WelrozoInvite
            {
                InviteAppID = meeting.Tag,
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
            inviteStatus.InviteRecipients.Clear();
            Outlook.StandIn.MeetingItem meeting = outlook.FindMeeting(inviteStatus.WelrozoAppID);
            if (meeting != null)
                inviteStatus.InviteRecipients.AddRange(Recipients(meeting));
        }

        public void OpenOutlookMeeting(WelrozoInviteStatus inviteStatus)
        {
            Initialize();
            Outlook.StandIn.MeetingItem meeting = outlook.FindMeeting(inviteStatus.WelrozoAppID);
            if (meeting != null)
                outlook.Display(meeting);
        }

        private static List<IInviteRecipient> Recipients(Outlook.StandIn.MeetingItem meeting)
        {
            List<IInviteRecipient> result = new List<IInviteRecipient>();
            foreach (Outlook.StandIn.Recipient recipient in meeting.Recipients)
                result.Add(new WelrozoRecipient { Name = recipient.Name, EmailAddress = recipient.Address, UserResponse = recipient.MeetingResponseStatus });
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
            if (string.IsNullOrEmpty(ToAddress))
            {
                ErrorMessage = "No address";
                return false;
            }
            new Outlook.StandIn.Application().Send(new Outlook.StandIn.MailItem { To = ToAddress, Subject = EmailSubject, Body = EmailBody });
            return true;
        }
    }
}
