// Plain stand-in for the user's mail program (Outlook etc.) reached through Simple MAPI
// (MAPISendMail in mapi32), a host program that cannot run here, behind the project's MAPI
// wrapper (108 OrderingFormEditor.MAPI). It takes the message the wrapper hands it, as the mail
// program's new-message window would, and keeps it for the running process in its outbox,
// attachments read in when handed over. Written from the wrapper's calls.
using System.Collections.Generic;
using System.IO;

namespace MapiMail.StandIn
{
    public class MailMessage
    {
        public MailMessage()
        {
            To = new List<string>();
            Cc = new List<string>();
            Attachments = new Dictionary<string, byte[]>();
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; private set; }
        public List<string> Cc { get; private set; }
        /// <summary>File name and content of each attachment.</summary>
        public Dictionary<string, byte[]> Attachments { get; private set; }
        /// <summary>True when the message was shown to the user before sending.</summary>
        public bool ShownToUser { get; set; }
    }

    public static class MailProgram
    {
        public const int SUCCESS_SUCCESS = 0;
        public const int MAPI_E_ATTACHMENT_NOT_FOUND = 11;
        public const int MAPI_E_UNKNOWN_RECIPIENT = 14;

        private static readonly List<MailMessage> outbox = new List<MailMessage>();

        public static IList<MailMessage> Outbox
        {
            get { lock (outbox) { return outbox.ToArray(); } }
        }

        /// <summary>
        /// Takes a message with its recipients and attachment paths; answers with a MAPI code.
        /// </summary>
        public static int SendMail(string subject, string body, IList<string> to, IList<string> cc, IList<string> attachmentPaths, bool showToUser)
        {
            if (to.Count == 0 && cc.Count == 0)
            {
                return MAPI_E_UNKNOWN_RECIPIENT;
            }
            var message = new MailMessage { Subject = subject, Body = body, ShownToUser = showToUser };
            message.To.AddRange(to);
            message.Cc.AddRange(cc);
            foreach (string path in attachmentPaths)
            {
                if (!File.Exists(path))
                {
                    return MAPI_E_ATTACHMENT_NOT_FOUND;
                }
                message.Attachments[Path.GetFileName(path)] = File.ReadAllBytes(path);
            }
            lock (outbox)
            {
                outbox.Add(message);
            }
            return SUCCESS_SUCCESS;
        }
    }
}
