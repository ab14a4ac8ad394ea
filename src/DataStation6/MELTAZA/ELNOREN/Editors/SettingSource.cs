namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Where a setting is kept: for the whole application, for the location (site), for a user,
    /// for the machine, or locally.
    /// </summary>
    public enum SettingSource
    {
        Application,
        ApplicationUser,
        LocationSettings,
        ByUserLocationSettings,
        User,
        UserSettings,
        UserSpecificLocal,
        Machine,
        WindowsMachine,
        Local
    }
}
