/*
 * Plain data pair: an app name and its display-name text.
 */
namespace MELTAZA.ELNOREN.Data
{
    public class UninstalledAppInfo
    {
        public string AppName { get; set; }
        public string DisplayNameForDefaultUninstalledText { get; set; }
    }
}
