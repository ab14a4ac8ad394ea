using System;
using System.Collections.Generic;
using MapiMail.StandIn;

namespace OrderingFormEditor
{
    /// <summary>
    /// Simple MAPI wrapper: gathers recipients and attachments, then hands the message to the
    /// user's mail program (here its stand-in, MapiMail.StandIn.MailProgram).
    /// </summary>
    public class MAPI
    {
        private readonly List<string> recipientsTo = new List<string>();
        private readonly List<string> recipientsCC = new List<string>();
        private readonly List<string> attachments = new List<string>();

        public int LastError { get; private set; }

        public bool AddRecipientTo(string email)
        {
            recipientsTo.Add(email);
            return true;
        }

        public bool AddRecipientCC(string email)
        {
            recipientsCC.Add(email);
            return true;
        }

        public void AddAttachment(string strAttachmentFileName)
        {
            attachments.Add(strAttachmentFileName);
        }

        /// <summary>
        /// Opens the mail program's new-message window with the message; the user sends it from there.
        /// </summary>
        public int SendMailPopup(string strSubject, string strBody)
        {
            LastError = MailProgram.SendMail(strSubject, strBody, recipientsTo, recipientsCC, attachments, true);
            if (LastError != MailProgram.SUCCESS_SUCCESS)
            {
                throw new InvalidOperationException("MAPISendMail failed with code " + LastError);
            }
            return LastError;
        }
    }
}
