/*
 * Holds the version and install-count strings that ClientInstallation.DataStationVersion reads
 * from the registry; either may be null.
 */
namespace BrivoRix
{
    public class DsVersion
    {
        public DsVersion()
        {
        }

        public DsVersion(string version, string installCount)
        {
            Version = version;
            InstallCount = installCount;
        }

        public string InstallCount { get; set; }

        public string Version { get; set; }
    }
}
