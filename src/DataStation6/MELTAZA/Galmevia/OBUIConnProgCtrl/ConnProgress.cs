namespace MELTAZA.Galmevia.OBUIConnProgCtrl
{
    /// <summary>
    /// Steps of the connection progress display, one lamp each: the link, the device, its settings.
    /// </summary>
    public enum eConnProgress
    {
        None,
        Link,
        Device,
        Settings
    }
}
