using System;
using MELTAZA.ELNOREN.Tools;

namespace BrivoRix
{
    /// <summary>
    /// Builds this machine's SupportReport for the update checker service. What a platform cannot
    /// read (WMI, Windows Installer) is logged and left out, the rest is sent.
    /// </summary>
    public static class ClientReport
    {
        public static SupportReport Create()
        {
            var installation = new ClientInstallation();
            var report = new SupportReport
            {
                ClientAppVersion = installation.DataStationVersion().Version,
                OperatingSystem = new OsInfo(),
                ObProductInfo = new ProductInfoList()
            };
            report.OperatingSystem.ClientAppVersion = report.ClientAppVersion;

            try
            {
                report.OperatingSystem.Initialize();
            }
            catch (Exception ex)
            {
                OBLogger.WriteOBLog("System report", "Operating system details incomplete: " + ex.Message, 0);
            }

            try
            {
                report.ObProductInfo = installation.EnumProducts();
            }
            catch (Exception ex)
            {
                OBLogger.WriteOBLog("System report", "Installed products unknown: " + ex.Message, 0);
            }

            return report;
        }
    }
}
