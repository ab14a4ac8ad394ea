namespace MELTAZA.ELNOREN.FeedBackClient
{
    /// <summary>
    /// Translation ids of the feedback windows' texts
    /// </summary>
    public enum TRANSLATION
    {
        BUTTON_OK = 100,
        TITLE_PRIVACY_POLICY = 50009
    }
}
