namespace MELTAZA.ELNOREN.FeedBackClient.Properties
{
    /// <summary>
    /// Texts of the feedback client
    /// </summary>
    internal class FeedbackResources
    {
        internal static string PrivacyPolicy
        {
            get
            {
                // Keep this list in step with the fields the feedback actually carries.
                return "The feedback you send holds your description, your name, e-mail address and telephone number, " +
                       "the location and the files you attach. They are used only to handle your feedback and to contact you about it.";
            }
        }
    }
}
