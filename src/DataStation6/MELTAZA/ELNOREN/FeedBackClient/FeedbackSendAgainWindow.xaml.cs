/*
 * Modal dialog that lists feedback items to be sent again and lets the user confirm or cancel the
 * resend, or open the folder where the items are kept in Explorer. The caller fills Feedback and
 * Folder before showing the dialog and reads DialogResult afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using MELTAZA.ELNOREN.FeedBackClient;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public partial class FeedbackSendAgainWindow : Window
    {
        public FeedbackSendAgainWindow()
        {
            InitializeComponent();
        }

        private List<FeedbackDetails.IFeedbackData> feedback;
        public List<FeedbackDetails.IFeedbackData> Feedback
        {
            get { return feedback; }
            set
            {
                feedback = value;
                // Assigning the list also rebinds the list box, so a new list shows at once; items
                // added to the same list later are not picked up, because a List raises no change
                // notifications.
                BoxFeedback.ItemsSource = feedback;
            }
        }

        /// <summary>
        /// Read only by the open-folder button.
        /// </summary>
        public string Folder { get; set; }

        public bool Result { get; set; }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // DialogResult false tells the caller not to resend.
            DialogResult = false;
            Close();
        }

        private void ButtonSend_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonOpenFolder_OnClick(object sender, RoutedEventArgs e)
        {
            // An empty filename makes Explorer open the folder without selecting a file.
            OpenExplorer(Folder, String.Empty);
        }

        private void OpenExplorer(string folder, string filename)
        {
            // If the folder is null or does not exist, nothing happens.
            if (System.IO.Directory.Exists(folder))
            {
                try
                {
                    // For folder C:\Feedback this gives /root,"C:\Feedback"; a filename report.xml
                    // adds /select,"report.xml".
                    string param = string.Format("/root,\"{0}\"", folder);
                    if (!String.IsNullOrEmpty(filename))
                    {
                        param = string.Format("/root,\"{0}\" /select,\"{1}\"", folder, filename);
                    }
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "Explorer",
                        Arguments = param,
                        UseShellExecute = true
                    };
                    // If Explorer fails to start, the empty catch below drops the exception
                    // without telling the user.
                    new System.Diagnostics.Process() { StartInfo = startInfo }.Start();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
