/*
 * Holds the parts of one email message: the To, Cc and Bcc recipients with their aliases, a
 * subject, body text and one attachment file name. It only stores these values and has no methods
 * that build or send mail.
 */
namespace MELTAZA.ELNOREN
{
    /// <summary>
    /// Summary description for EmailMessage.
    /// </summary>
    public class EmailMessage
    {
        #region properties
        private string to;
        private string toAlias;
        private string cc;
        private string ccAlias;
        private string bcc;
        private string bccAlias;
        private string subject;
        private string bodyText;
        private string attachementFileName;
        #endregion


        #region initial methods
        /// <summary>
        /// Every field starts as an empty string rather than null, so a new message can be read,
        /// joined or measured without null checks. The setters still accept any value, including
        /// null.
        /// </summary>
        public EmailMessage()
        {
            this.to = string.Empty;
            this.toAlias = string.Empty;
            this.cc = string.Empty;
            this.ccAlias = string.Empty;
            this.bcc = string.Empty;
            this.bccAlias = string.Empty;
            this.subject = string.Empty;
            this.bodyText = string.Empty;
            this.attachementFileName = string.Empty;
        }
        #endregion

        #region public methods
        #region DET:{BeginRegion=Property}
        /// <summary>
        /// Holds a single file name, so a message can carry at most one attachment.
        /// </summary>
        public string AttachementFileName
        {
            get { return this.attachementFileName; }
            set { this.attachementFileName = value; }
        }
        public string Bcc
        {
            get { return this.bcc; }
            set { this.bcc = value; }
        }
        public string BccAlias
        {
            get { return this.bccAlias; }
            set { this.bccAlias = value; }
        }
        public string BodyText
        {
            get { return this.bodyText; }
            set { this.bodyText = value; }
        }
        public string Cc
        {
            get { return this.cc; }
            set { this.cc = value; }
        }
        public string CcAlias
        {
            get { return this.ccAlias; }
            set { this.ccAlias = value; }
        }
        public string Subject
        {
            get { return this.subject; }
            set { this.subject = value; }
        }
        public string To
        {
            get { return this.to; }
            set { this.to = value; }
        }
        public string ToAlias
        {
            get { return this.toAlias; }
            set { this.toAlias = value; }
        }
        #endregion
        #endregion
    }
}
