/*
 * Modal dialog that asks the user whether to open, save or save-as a file offered at a URL, or to
 * cancel. A caller subscribes GetTranslation, sets Settings and calls DownloadWindowInit with the
 * file URL. It must then show the window with ShowDialog, because the buttons set DialogResult,
 * and afterwards it reads UserAction and FileName. Save and save-as derive the file name from the
 * last URL segment. Save-as stores the chosen folder under the machine setting DownloadFolder,
 * which InitialDirectory reads back for the next dialog.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ObDownloadLib;
using MELTAZA.ELNOREN.Applications;
using MELTAZA.ELNOREN.Tools;

namespace WpfClientApp
{
    /// <summary>
    /// Information dass Download beginnt
    /// </summary>
    public partial class DownloadWindow : Window
    {
        private string fileSize;

        /// <summary>
        /// The URL from DownloadWindowInit; the display, save and save-as helpers all derive their
        /// values from it.
        /// </summary>
        private string fileUri;

        /// <summary>
        /// Wird benötigt um Translation zu holen
        /// </summary>
        public event EventHandler<GetTranslationEventArgs> GetTranslation;

        public DownloadWindow()
        {
            InitializeComponent();
            // Starts as Cancel, so closing the dialog by any route other than Open, Save or a
            // confirmed Save As leaves the action as Cancel.
            UserAction = UserFileDownloadAction.Cancel;
        }

        public void DownloadWindowInit(string file, string size)
        {
            const string fmt = "{0}";
            fileSize = HttpTools.GetFileSize(file);
            fileUri = file;

            // Each label is translated first, then " {0}" is appended and filled in. The
            // translation of "Von" therefore becomes that word, a space and the URL's host.
            var text = OnGetTranslation("Von", 1016) + " " + fmt;
            TextBlockSource.Text = string.Format(text, WebsiteHost(fileUri));

            text = OnGetTranslation("Größe", 1015) + " " + fmt;
            TextBlockFileSize.Text = string.Format(text, fileSize);

            TextBlockQuestion.Text = string.Format(OnGetTranslation("Wie möchten Sie mit \"{0}\" verfahren?", 1017), WebsiteFile(fileUri));
            TextBlockOpenFile.Text = OnGetTranslation("Öffnen", 1018);
            TextBlockOpenFileDetails.Text = OnGetTranslation("Die Datei wird nicht automatisch gespeichert", 1019);
            TextBlockSaveFile.Text = OnGetTranslation("Speichern", 1020);
            TextBlockSaveAsFile.Text = OnGetTranslation("Speichern unter", 1021);
            TextBlockCancel.Text = OnGetTranslation("Abbrechen", 1022);
            Title = OnGetTranslation("EvvoDor Programmaktualisierung", 1023);
        }

        public ApplicationSettings Settings { get; set; }

        public string FileName { get; set; }

        public UserFileDownloadAction UserAction { get; set; }

        /// <summary>
        /// Dateiname (wird aus url geholt)
        /// </summary>
        private static string WebsiteFile(string uriString)
        {
            if (!String.IsNullOrEmpty(uriString))
            {
                // A URL ending in /dir/setup.exe has the segments "/", "dir/" and "setup.exe", and
                // the last one is returned.
                Uri uri = new Uri(uriString);
                var index = uri.Segments.Length - 1;
                if (index >= 0)
                    return uri.Segments[index];
            }
            return String.Empty;
        }

        /// <summary>
        /// für Anzeige
        /// </summary>
        private static string WebsiteHost(string uriString)
        {

            if (!String.IsNullOrEmpty(uriString))
            {
                Uri uri = new Uri(uriString);
                return uri.Host;
            }

            return String.Empty;
        }

        private string OnGetTranslation(string txt, int id)
        {
            var translation = txt;

            // Without a subscriber the default text is returned. Otherwise the result is whatever
            // TransText holds after the handlers run, so a handler can replace the text.
            if (GetTranslation != null)
            {
                var e = new GetTranslationEventArgs(id, txt);
                GetTranslation(this, e);
                translation = e.TransText;
            }

            return translation;
        }

        /// <summary>
        /// Abbruch
        /// </summary>
        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog, and UserAction keeps its Cancel value.
            DialogResult = false;
        }

        /// <summary>
        /// Datei wird geöffnet
        /// </summary>
        private void ButtonOpen_OnClick(object sender, RoutedEventArgs e)
        {
            // Open gives the caller no target path, so FileName is cleared.
            FileName = string.Empty;
            UserAction = UserFileDownloadAction.Open;

            DialogResult = true;
        }

        /// <summary>
        /// Datei wird gespeichert
        /// </summary>
        private void ButtonSave_OnClick(object sender, RoutedEventArgs e)
        {
            // Save shows no dialog; it joins the default download folder with the file name taken
            // from the URL.
            FileName = Path.Combine(DownloadFolder.Folder(), WebsiteFile(fileUri));
            UserAction = UserFileDownloadAction.Save;

            DialogResult = true;
        }

        /// <summary>
        /// wird gespeichert unter...
        /// </summary>
        private void ButtonSaveAs_OnClick(object sender, RoutedEventArgs e)
        {
            // If the save dialog is cancelled, DialogResult is set to null, the value it already
            // holds, so the window stays open and the user can choose again.
            if (SelectFileDialog())
            {
                UserAction = UserFileDownloadAction.SaveAs;
                DialogResult = true;
            }
            else
                DialogResult = null;
        }

        private bool SelectFileDialog()
        {
            if (!String.IsNullOrEmpty(fileUri))
            {
                var myDialog = new SaveFileDialog();
                myDialog.InitialDirectory = InitialDirectory();
                myDialog.FileName = WebsiteFile(fileUri);

                var dialogResult = myDialog.ShowDialog(this);
                // ShowDialog returns bool?, and only an explicit true counts as a chosen file.
                if ((dialogResult.HasValue) && (dialogResult.Value == true))
                {
                    FileName = myDialog.FileName;

                    // Without Settings the chosen folder is not remembered for the next dialog.
                    if (Settings != null)
                    {
                        var folder = Path.GetDirectoryName(FileName);
                        Settings.SetMachineSetting("DownloadFolder", folder);
                    }

                    return true;
                }
            }

            return false;
        }

        private string InitialDirectory()
        {
            // The saved folder is used only while it still exists; otherwise the default download
            // folder applies.
            var dir = DownloadFolder.Folder();
            if (Settings !=null)
            {
                string folder = Settings.GetMachineSetting("DownloadFolder");
                if (!String.IsNullOrEmpty(folder) && Directory.Exists(folder))
                    dir = folder;
            }
            return dir;
        }
    }
}
