using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using BrivoRix;
using HtmlAgilityPack;
using MELTAZA.ELNOREN.Tools;
using ObDownloadLib;
using WcfClientLib;

namespace WpfClientApp
{
    /// <summary>
    /// EvvoDorUpdateChecker.exe, started by DataStation6 (UpdateCheckerManager.Starter): when a
    /// check is due ("userstart": always), it sends this machine's report to the update checker
    /// service, and offers the download the answered page links to (DownloadWindow).
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            foreach (var arg in args)
            {
                OBLogger.LogSeverityLevel = AppTools.GetLogLevel(arg);
            }

            var settings = new ApplicationSettings("DSFrameworkManager.config");
            if (!args.Contains("userstart") && !AppTools.CheckForUpdates(settings.GetMachineSetting("LastUpdateCheck"), settings.GetMachineSetting("CheckForUpdates")))
            {
                return;
            }

            var client = new ServiceTestClient();
            var page = client.GetDataUsingDataContract(SupportReport.Serialize(ClientReport.Create()));
            if (page == null)
            {
                OBLogger.WriteOBLog(AppTools.ProductName, "Update checker service not available: " + client.ServiceStatusMessage, 1);
                return;
            }

            settings.SetMachineSetting("LastUpdateCheck", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            settings.WriteSettings();

            var download = DownloadLink(page);
            if (download != null)
            {
                new App().Offer(download, settings);
            }
        }

        /// <summary>
        /// The first link of a page whose links all lead to the update site.
        /// </summary>
        private static Uri DownloadLink(string page)
        {
            if (!UpdateCheckerSecurity.CheckLinksOnPage(page))
            {
                return null;
            }

            var doc = new HtmlDocument();
            doc.LoadHtml(page);
            var links = doc.DocumentNode.SelectNodes("//a[@href]");
            Uri uri = null;
            if (links != null)
            {
                Uri.TryCreate(links[0].Attributes["href"].Value, UriKind.Absolute, out uri);
            }
            return UpdateCheckerSecurity.HostChecked(uri) ? uri : null;
        }

        private void Offer(Uri download, ApplicationSettings settings)
        {
            var translations = AppTools.InitializeTranslations();
            var window = new DownloadWindow { Settings = settings };
            window.GetTranslation += (sender, e) => e.TransText = AppTools.GetTranslation(translations, e.TextID, e.TransText);
            window.DownloadWindowInit(download.AbsoluteUri, null);
            if (window.ShowDialog() != true)
            {
                return;
            }

            var folder = window.UserAction == UserFileDownloadAction.Open ? Path.GetTempPath() : Path.GetDirectoryName(window.FileName);
            var file = Path.Combine(folder, new ProductDownload(download.AbsoluteUri).DownloadFile(folder));
            if (window.UserAction == UserFileDownloadAction.SaveAs && file != window.FileName)
            {
                File.Copy(file, window.FileName, true);
                File.Delete(file);
                file = window.FileName;
            }

            if (window.UserAction == UserFileDownloadAction.Open)
            {
                Process.Start(file);
            }
        }
    }
}
