/*
 * Downloads a single file, named by the last segment of a URL, into a folder, either blocking or
 * asynchronously, and can extract a zip archive into its own folder. Both download methods create
 * a WebClient, derive the file name from DownloadUri and apply the optional configured proxy. The
 * async path relays the client's progress and completion events through DownloadProgress and
 * DownloadCompleted. UnzipFile is static and does not use the download state.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace BrivoRix
{
    #region Events

    /// <summary>
    /// Sent with DownloadCompleted; AsyncCompleted carries WebClient's Error and Cancelled values,
    /// so subscribers check it instead of assuming success.
    /// </summary>
    public class DownloadCompletedEventArgs
    {
        public DownloadCompletedEventArgs(string fileName, AsyncCompletedEventArgs asyncCompleted)
        {
            FileName = fileName;
            AsyncCompleted = asyncCompleted;
        }

        public string FileName { get; private set; }

        public AsyncCompletedEventArgs AsyncCompleted { get; private set; }
    }

    #endregion Events

    public class ProductDownload
    {
        #region ctor

        /// <summary>
        /// An empty or null address leaves DownloadUri null, while both download methods need it
        /// because FileName reads its segments outside any try; a malformed address makes the Uri
        /// constructor throw.
        /// </summary>
        public ProductDownload(string downloadAddress)
        {
            if (!string.IsNullOrEmpty(downloadAddress))
            {
                DownloadUri = new Uri(downloadAddress);
            }
        }

        #endregion ctor

        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgress;

        #region Properties

        public Uri DownloadUri { get; private set; }

        /// <summary>
        /// The proxy named by the appSetting "DownloadProxy" (host:port); without it the download
        /// goes direct.
        /// </summary>
        private WebProxy Proxy
        {
            get
            {
                var address = ConfigurationManager.AppSettings["DownloadProxy"];
                // The appSetting is read on every access, but the proxy is built once and kept in
                // the field, so a later change to the setting is not picked up; local addresses
                // bypass it.
                if (proxy == null && !string.IsNullOrEmpty(address))
                {
                    ICredentials proxyCredentials = new NetworkCredential("proxyuser", "", "EXAMPLEDOMAIN");
                    proxy = new WebProxy(address, true, null, proxyCredentials);
                }
                return proxy;
            }
        }

        private WebProxy proxy;

        #endregion Properties

        /// <summary>
        /// Extracts into the folder that holds the zip itself; a null or empty path, a missing file
        /// or a missing folder makes it return without doing anything.
        /// </summary>
        public static void UnzipFile(string zipPath)
        {
            if (!string.IsNullOrEmpty(zipPath))
            {
                var folder = Path.GetDirectoryName(zipPath);
                if (!string.IsNullOrEmpty(folder))
                {
                    if (File.Exists(zipPath) && Directory.Exists(folder))
                    {
                        var destination = Path.GetFullPath(folder);
                        // The trailing separator makes the prefix test below exact, so with
                        // destination C:\dl\ a sibling path such as C:\dl2\x is not taken as
                        // inside it.
                        if (!destination.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                        {
                            destination += Path.DirectorySeparatorChar;
                        }

                        using (ZipArchive archive = ZipFile.OpenRead(zipPath))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // Entries whose resolved path leaves the destination, such as
                                // "..\x.txt", are skipped without an error.
                                var target = Path.GetFullPath(Path.Combine(destination, entry.FullName));
                                if (target.StartsWith(destination, StringComparison.OrdinalIgnoreCase))
                                {
                                    // ExtractToFile without overwrite throws if the target exists.
                                    // A directory entry (empty name) is created as a folder.
                                    if (string.IsNullOrEmpty(entry.Name))
                                    {
                                        Directory.CreateDirectory(target);
                                        continue;
                                    }
                                    // Parent folders are created for each file because an archive
                                    // may list files without separate directory entries.
                                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                                    entry.ExtractToFile(target);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocks until done and returns the bare file name, not the full path. A failed transfer
        /// is only written to the console, so the returned name does not prove the file exists. An
        /// empty name, from a URL with no path segment, skips the download.
        /// </summary>
        public string DownloadFile(string downloadFolder)
        {
            var webclient = new WebClient();
            var fileName = FileName();
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    var fullFileName = Path.Combine(downloadFolder, fileName);
                    webclient.Proxy = Proxy;
                    webclient.DownloadFile(DownloadUri, fullFileName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Returns at once; the result, including any transfer error, arrives through
        /// DownloadCompleted and progress through DownloadProgress, and an empty file name means no
        /// request and no event.
        /// </summary>
        public void DownloadFileAsync(string downloadFolder)
        {
            var fileName = FileName();
            var webclient = new WebClient();
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    var fullFileName = Path.Combine(downloadFolder, fileName);
                    // The handlers are wired before the call so no early progress or completion
                    // event is missed.
                    webclient.DownloadFileCompleted += web_DownloadFileCompleted;
                    webclient.DownloadProgressChanged += web_DownloadProgressChanged;
                    webclient.Proxy = Proxy;
                    webclient.DownloadFileAsync(DownloadUri, fullFileName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        #region Private

        /// <summary>
        /// Takes the last element of Uri.Segments: for the path /files/setup.zip the segments are
        /// "/", "files/" and "setup.zip", giving "setup.zip"; for a bare "/" there is only one
        /// segment, so the result is empty.
        /// </summary>
        private string FileName()
        {
            var fileName = string.Empty;
            if (DownloadUri.Segments.Length - 1 > 0)
            {
                fileName = DownloadUri.Segments[DownloadUri.Segments.Length - 1];
            }
            return fileName;
        }

        private void OnDownloadCompleted(AsyncCompletedEventArgs e)
        {
            if (DownloadCompleted != null)
            {
                // The name is derived again from DownloadUri, not taken from the finished request.
                DownloadCompleted(this, new DownloadCompletedEventArgs(FileName(), e));
            }
        }

        private void OnDownloadProgress(DownloadProgressChangedEventArgs e)
        {
            if (DownloadProgress != null)
            {
                DownloadProgress(this, e);
            }
        }

        private void web_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnDownloadCompleted(e);
        }

        private void web_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnDownloadProgress(e);
        }

        #endregion Private
    }
}
