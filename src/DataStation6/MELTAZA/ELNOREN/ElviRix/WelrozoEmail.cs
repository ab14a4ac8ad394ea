/*
 * Sends one email over SMTP from the values held in the instance's properties, and can attach one
 * file from disk. The four-argument SendMail copies its arguments into those properties and then
 * calls the parameterless SendMail, so the values stay set for later sends. The result is a bool:
 * on an exception the message is logged and kept in ErrorMessage until the next send clears it.
 */
using System.Net;
using System.Net.Mail;
using MELTAZA.ELNOREN.ObOutlook;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.ElviRix
{
    public class WelrozoEmail : IWelrozoEmail
    {
        const string defaultSmtpClient = @"smtp.mailhost.example";
        private string emailSmtpClient;
        public WelrozoEmail()
        {
        }

        public string EmailAttachment { get; set; }
        public string FromAddress { get; set; }
        public string ToAddress { get; set; }
        public string EmailBody { get; set; }
        public string EmailSubject { get; set; }
        public string EmailSmtpClient
        {
            get
            {
                // A null or empty host falls back to the built-in default, so setting this to
                // empty restores the default.
                if (string.IsNullOrEmpty(emailSmtpClient))
                {
                    return defaultSmtpClient;
                }

                return emailSmtpClient;
            }
            set
            {
                emailSmtpClient = value;
            }
        }
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// EmailAttachment is left untouched here, so an attachment path set earlier is still sent.
        /// </summary>
        public bool SendMail(string toAddress, string fromAddress, string emailBody, string emailSubject)
        {
            FromAddress = fromAddress;
            ToAddress = toAddress;
            EmailSubject = emailSubject;
            EmailBody = emailBody;
            return SendMail();
        }

        public bool SendMail()
        {
            var result = false;
            // This is cleared before the check below, so missing fields give false with an empty
            // ErrorMessage.
            ErrorMessage = string.Empty;

            if (!string.IsNullOrEmpty(FromAddress) && !string.IsNullOrEmpty(EmailBody)
                && !string.IsNullOrEmpty(EmailSubject) && !string.IsNullOrEmpty(ToAddress))
            {
                try
                {
                    using (var email = new MailMessage(FromAddress, ToAddress)
                                    {
                                        BodyEncoding = System.Text.Encoding.Unicode,
                                        Subject = EmailSubject,
                                        Body = EmailBody
                                    })
                    {

                    // An empty or nonexistent attachment path is skipped without an error, and the
                    // mail is sent without it.
                    if (!string.IsNullOrEmpty(EmailAttachment) && System.IO.File.Exists(EmailAttachment))
                    {
                        var attach = new Attachment(EmailAttachment);
                        // This gives the attachment only the file name, not the full local path.
                        attach.Name = System.IO.Path.GetFileName(EmailAttachment);
                        email.Attachments.Add(attach);
                    }

                    using (var client = new SmtpClient(EmailSmtpClient))
                    {
                        // This authenticates as the current process's account rather than with
                        // explicit credentials.
                        client.Credentials = (ICredentialsByHost)CredentialCache.DefaultNetworkCredentials;
                        client.Send(email);
                        result = true;
                    }
                    }
                }
                catch (System.Exception ex)
                {
                    OBLogger.WriteOBLog("Welrozo Email", ex.Message, OBLogger.OBLoggingLevel.Error);
                    ErrorMessage = ex.Message;
                }
            }

            return result;
        }
    }
}
