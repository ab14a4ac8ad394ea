namespace MELTAZA.ELNOREN.ObOutlook
{
    /// <summary>
    /// An e-mail sender: ElviRix.WelrozoEmail sends over SMTP; the calendar's appointment window
    /// holds its senders through this interface.
    /// </summary>
    public interface IWelrozoEmail
    {
        string ToAddress { get; set; }
        string EmailBody { get; set; }
        string EmailSubject { get; set; }
        string EmailSmtpClient { get; set; }
        bool SendMail(string toAddress, string fromAddress, string emailBody, string emailSubject);
        bool SendMail();
    }
}
