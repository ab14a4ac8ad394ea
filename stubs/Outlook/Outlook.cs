// Plain stand-in for the Outlook program (a host program that cannot run here) behind the project's
// Outlook wrapper MELTAZA.ELNOREN.ObOutlook (008). It keeps, for the running process, the meeting
// requests and mails the wrapper hands it, as Outlook's calendar and outbox would; recipients'
// answers stay "NotResponded" until something sets them. Written from the wrapper's calls.
using System;
using System.Collections.Generic;

namespace Outlook.StandIn
{
    public class Recipient
    {
        public string Name { get; set; }
        public string Address { get; set; }
        /// <summary>Accepted, Tentative, Declined, Organizer, None or NotResponded.</summary>
        public string MeetingResponseStatus { get; set; }
    }

    public class MeetingItem
    {
        public MeetingItem()
        {
            Recipients = new List<Recipient>();
        }

        /// <summary>The id the sender gave the meeting.</summary>
        public string Tag { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public List<Recipient> Recipients { get; private set; }
        public bool Sent { get; set; }
        public bool Displayed { get; set; }
    }

    public class MailItem
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public class Application
    {
        static readonly List<MeetingItem> meetings = new List<MeetingItem>();
        static readonly List<MailItem> outbox = new List<MailItem>();

        public IList<MeetingItem> Meetings { get { return meetings; } }
        public IList<MailItem> Outbox { get { return outbox; } }

        /// <summary>The meeting with the given tag, or null.</summary>
        public MeetingItem FindMeeting(string tag)
        {
            return meetings.Find(m => m.Tag == tag);
        }

        public void Send(MeetingItem meeting)
        {
            if (!meetings.Contains(meeting)) meetings.Add(meeting);
            meeting.Sent = true;
        }

        public void Send(MailItem mail)
        {
            outbox.Add(mail);
        }

        public void Display(MeetingItem meeting)
        {
            meeting.Displayed = true;
        }
    }
}
