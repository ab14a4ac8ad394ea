// Stand-in for Outlook's interop assembly Microsoft.Office.Interop.Outlook, which no registry serves:
// the same assembly, namespace and member names, with only the members that the project's Outlook
// wrapper (008 MELTAZA.ELNOREN.ObOutlook) uses. As in the interop assembly the types are interfaces and
// `new Application()` creates the coclass ApplicationClass. Behind them Outlook itself, a host program
// that cannot run here, is a plain stand-in: for the running process it keeps the meetings it is handed
// to send in its calendar folder, and the mails sent; no attendee answers here, so each stays at
// olResponseNone. Written from the wrapper's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1 }

    public enum OlDefaultFolders { olFolderCalendar = 9 }

    public enum OlMeetingStatus { olMeeting = 1 }

    public enum OlResponseStatus { olResponseNone = 0, olResponseOrganized = 1, olResponseTentative = 2, olResponseAccepted = 3, olResponseDeclined = 4, olResponseNotResponded = 5 }

    public enum OlUserPropertyType { olText = 1 }

    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        NameSpace Session { get; }
        object CreateItem(OlItemType ItemType);
    }

    public interface NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface MAPIFolder
    {
        Items Items { get; }
    }

    public interface Items : IEnumerable
    {
    }

    public interface AppointmentItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        string Location { get; set; }
        DateTime Start { get; set; }
        DateTime End { get; set; }
        OlMeetingStatus MeetingStatus { get; set; }
        Recipients Recipients { get; }
        UserProperties UserProperties { get; }
        void Send();
        void Display();
    }

    public interface MailItem
    {
        string To { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        void Send();
    }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient Add(string Name);
        void Remove(int Index);
    }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        OlResponseStatus MeetingResponseStatus { get; }
    }

    public interface UserProperties
    {
        UserProperty Add(string Name, OlUserPropertyType Type);
        UserProperty Find(string Name);
    }

    public interface UserProperty
    {
        object Value { get; set; }
    }

    /// <summary>Outlook on this machine: one calendar and one list of sent mail for the process.</summary>
    public class ApplicationClass : Application, NameSpace
    {
        static readonly Folder calendar = new Folder();
        static readonly List<MailItem> sentMail = new List<MailItem>();

        public NameSpace Session { get { return this; } }

        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType == OlItemType.olMailItem)
                return new Mail();
            return new Appointment();
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return calendar;
        }

        class Folder : MAPIFolder, Items
        {
            readonly List<object> items = new List<object>();

            public Items Items { get { return this; } }

            public IEnumerator GetEnumerator() { return items.ToArray().GetEnumerator(); }

            public void Keep(object item)
            {
                if (!items.Contains(item)) items.Add(item);
            }
        }

        class Appointment : AppointmentItem, Recipients, UserProperties
        {
            readonly List<Recipient> recipients = new List<Recipient>();
            readonly Dictionary<string, UserProperty> properties = new Dictionary<string, UserProperty>();

            public string Subject { get; set; }
            public string Body { get; set; }
            public string Location { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public OlMeetingStatus MeetingStatus { get; set; }
            public Recipients Recipients { get { return this; } }
            public UserProperties UserProperties { get { return this; } }
            public int Count { get { return recipients.Count; } }

            /// <summary>Sends the request (again, for a changed meeting) and keeps the meeting in the calendar.</summary>
            public void Send() { calendar.Keep(this); }

            /// <summary>Outlook's own window for the meeting: there is none here.</summary>
            public void Display() { }

            /// <summary>A name, an e-mail address, or both as "Name &lt;address&gt;".</summary>
            public Recipient Add(string Name)
            {
                int open = Name.IndexOf('<');
                Attendee attendee = open < 0 ? new Attendee { Name = Name, Address = Name }
                    : new Attendee { Name = Name.Substring(0, open).Trim(), Address = Name.Substring(open + 1).TrimEnd('>', ' ') };
                recipients.Add(attendee);
                return attendee;
            }

            /// <summary>Index counts from 1, as in Outlook's collections.</summary>
            public void Remove(int Index) { recipients.RemoveAt(Index - 1); }

            public IEnumerator GetEnumerator() { return recipients.GetEnumerator(); }

            public UserProperty Add(string Name, OlUserPropertyType Type)
            {
                return properties[Name] = new Property();
            }

            public UserProperty Find(string Name)
            {
                UserProperty property;
                return properties.TryGetValue(Name, out property) ? property : null;
            }
        }

        class Attendee : Recipient
        {
            public string Name { get; set; }
            public string Address { get; set; }
            public OlResponseStatus MeetingResponseStatus { get { return OlResponseStatus.olResponseNone; } }
        }

        class Property : UserProperty
        {
            public object Value { get; set; }
        }

        class Mail : MailItem
        {
            public string To { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }

            public void Send() { sentMail.Add(this); }
        }
    }
}
