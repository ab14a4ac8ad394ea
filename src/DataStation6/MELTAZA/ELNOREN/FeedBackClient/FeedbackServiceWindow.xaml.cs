/*
 * A WPF dialog that collects feedback text, contact fields and file attachments, then uploads them
 * to a feedback service on a BackgroundWorker. Files come from a file dialog, drag and drop, a
 * screen capture or a Ctrl+V clipboard image; images are first written as JPEG files and then
 * loaded into FeedbackData.Attachments like any other file, and the attachment list box shows that
 * collection. Sending checks the privacy checkbox and the required fields, stamps the data, and
 * hands a prepared item to StartBackgroundWorker. Worker_RunWorkerCompleted then sets
 * FeedbackItemId and closes the dialog through DialogResult, or saves the data to the temp
 * feedback folder when no result came back. Saved items can be sent again later through
 * FeedbackSendAgainWindow, and visible text is replaced through the Translation event once
 * InitializeAdditional is called.
 */
using Microsoft.Win32;
using RalleRex;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
// ReSharper disable LocalizableElement

namespace MELTAZA.ELNOREN.FeedBackClient
{
    /// <summary>
    /// Interaction logic for FeedbackServiceWindow.xaml
    /// </summary>
    public partial class FeedbackServiceWindow : Window
    {
        /// <summary>
        /// Backing store for FeedbackData, registered without metadata, so it has no default value
        /// and no change callback; the setter's list binding runs only when the value is set
        /// through the CLR wrapper.
        /// </summary>
        public static readonly DependencyProperty FeedbackDataProperty =
            DependencyProperty.Register("FeedbackData", typeof (FeedbackDetails.IFeedbackData), typeof (FeedbackServiceWindow), null);
        
        /// <summary>
        /// Worker of the current upload. A new one is created for each start; while it is busy,
        /// further starts are ignored and the window refuses to close.
        /// </summary>
        private BackgroundWorker bgWorker;
        /// <summary>
        /// Byte limit compared against the summed FileSize of all attachments: 120 × 1024 × 1024 =
        /// 125829120.
        /// </summary>
        private const int MAXUPLOAD = 125829120; // 120MB Max upload amount

        public FeedbackServiceWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Translation event. You handle this event for localization purposes.
        /// </summary>
        public event EventHandler<TranslationEventArgs> Translation;

        /// <summary>
        /// GUID for uniquely identifying the host application
        /// </summary>
        public string FeedbackClientId { get; set; }

        /// <summary>
        /// Contains Feedback details
        /// </summary>
        public FeedbackDetails.IFeedbackData FeedbackData
        {
            get
            {
                return (FeedbackDetails.IFeedbackData) GetValue(FeedbackDataProperty);
            }
            set
            {
                SetValue(FeedbackDataProperty, value);
                // Binds the list box only on the first non-null value, so assigning a different
                // FeedbackData later leaves the list showing the first Attachments collection.
                if (value != null && ListBoxAttachments.ItemsSource == null)
                {
                    ListBoxAttachments.ItemsSource = value.Attachments;
                }
            }
        }

        /// <summary>
        /// A Feedback ItemId
        /// </summary>
        public string FeedbackItemId { get; set; }

        /// <summary>
        /// Call this function to initialize additional text, where needed @see<see cref="Translation"/>
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void InitializeAdditional()
        {
            // Each call passes the text from the markup as the fallback, so a control keeps its
            // design-time text when no Translation handler is attached or the handler leaves Text
            // unchanged.
            TextYourName.Text = OnGetTranslation(8012, TextYourName.Text);
            TextName.Text = OnGetTranslation(8013, TextName.Text);
            TextEmail.Text = OnGetTranslation(23024, TextEmail.Text);
            TextPhone.Text = OnGetTranslation(8014, TextPhone.Text);
            BlockProblem.Text = OnGetTranslation(8015, BlockProblem.Text);
            BlockAdditionalInfo.Text = OnGetTranslation(8022, BlockAdditionalInfo.Text);
            TextBlockAttachFile.Text = OnGetTranslation(8017, TextBlockAttachFile.Text);
            TextBlockScreenshot.Text = OnGetTranslation(8018, TextBlockScreenshot.Text);
            TextBlockSend.Text = OnGetTranslation(8019, TextBlockSend.Text);
            TextBlockCancel.Text = OnGetTranslation(8020, TextBlockCancel.Text);
            Title = OnGetTranslation(8021, Title);
            TextBlockHyperLink.Text = OnGetTranslation(50007, TextBlockHyperLink.Text);

            // Runs here so the resend button matches what the temp folder holds at the time the
            // window is set up.
            ShowButtonSendFailed();
        }

        /// <summary>
        /// https://stackoverflow.com/questions/356950/c-sharp-and-p-invoke-for-screenshots
        /// </summary>
        /// <returns></returns>
        private static BitmapSource CopyScreen()
        {
            // Captures the primary screen only, at the size given by SystemParameters, whose
            // values are in device-independent units and are cast straight to pixel counts.
            using (var bmp = new System.Drawing.Bitmap((int)SystemParameters.PrimaryScreenWidth,
                                                        (int)SystemParameters.PrimaryScreenHeight,
                                                        System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {   
                using (var graphics =System.Drawing.Graphics.FromImage(bmp))
                {
                    // Copies from the screen origin into the bitmap origin, covering the whole
                    // bitmap size.
                    graphics.CopyFromScreen(0, 0, 0, 0, bmp.Size);
                    // Creates a WPF BitmapSource from the GDI bitmap's pixels before the GDI+
                    // Bitmap is disposed by the using blocks. The helper deletes the GDI bitmap it
                    // makes for the conversion.
                    return Printing.DSPrintTools.BitmapSource(bmp);
                }
            }
        }

        /// <summary>
        /// Reads one appSettings value from the config file named by FileLoader.ServiceConfig,
        /// returning an empty string when the file is missing or reading fails; errors are logged,
        /// not thrown.
        /// </summary>
        private static string GetSetting(string settingKey)
        {
            var rValue = string.Empty;

            var configFile = FileLoader.ServiceConfig();
            if (!string.IsNullOrEmpty(configFile) && File.Exists(configFile))
            {
                try
                {
                    var fileMap = new ExeConfigurationFileMap {ExeConfigFilename = configFile};
                    var config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    // For a missing key the indexer returns null and reading Value throws; the
                    // catch turns that into a log entry and an empty result.
                    rValue = config.AppSettings.Settings[settingKey].Value ?? string.Empty;
                }
                catch (Exception ex)
                {
                    OBLogger.WriteOBLog("Feedback Get Setting Failed", ex.Message, 0);
                }
            }

            return rValue;
        }

        /// <summary>
        /// Sends one item synchronously through a freshly initialised service wrapper and returns
        /// whatever SendItem returns.
        /// </summary>
        private static string SendFeedback(string clientId, WCFServiceWebRole1.FeedbackItem item)
        {
            var wrap = new FeedbackServiceData();
            var configFile = FileLoader.ServiceConfig();
            wrap.InitService(configFile);
            return wrap.SendItem(clientId, item);
        }


        /// <summary>
        /// Does nothing when FeedbackData is null, because selected files are added to its
        /// collection.
        /// </summary>
        private void AttachFile()
        {
            if (FeedbackData != null)
            {
                var dialog = new OpenFileDialog
                {
                    Filter = "All files (*.*)|*.*",
                    CheckFileExists = true,
                    Multiselect = true,
                };

                var result = dialog.ShowDialog(this);
                // ShowDialog returns false or null on cancel, and both skip attaching.
                if (result ?? false)
                {
                    AttachFiles(dialog.FileNames);
                    // The check covers every attachment so far, not just the new ones; the files
                    // stay attached when the limit is passed, and only a message is shown.
                    if (AttachmentSizeExceedsMaxUpload())
                    {
                        ExceedsMaxUploadMessage();
                    }
                }
            }
        }
        
        /// <summary>
        /// Wraps one path, as used for saved screenshots and pasted images; an empty path is
        /// ignored.
        /// </summary>
        private void AttachFiles(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                string[] fileNames = {fileName};
                AttachFiles(fileNames);
                if (AttachmentSizeExceedsMaxUpload())
                {
                    ExceedsMaxUploadMessage();
                }
            }
        }
        /// <summary>
        /// Needs FeedbackData to be set, because its Attachments collection is used directly.
        /// </summary>
        private void AttachFiles(string[] fileNames)
        {
            if (fileNames != null)
            {
                foreach (var name in fileNames)
                {
                    // A null from LoadFile skips that path without a message.
                    var file = FileLoader.LoadFile(name);
                    if (file != null)
                    {
                        // The loaded object's type name, the original path and its extension
                        // describe the attachment, and FileSize feeds the upload-limit check.
                        var attachment = new FeedbackDetails.Attachment(file, file.GetType().FullName,
                            name, FileLoader.FileExtension(name)
                        )
                        {
                            FileSize = FileLoader.FileSize(name)
                        };
                        FeedbackData.Attachments.Add(attachment);
                    }
                }
            }

            // Binds the list on first use when the FeedbackData setter did not bind it.
            if (ListBoxAttachments.ItemsSource == null)
            {
                ListBoxAttachments.ItemsSource = FeedbackData.Attachments;
            }
        }

        /// <summary>
        /// Sums FileSize over every attachment whether or not Include is set; for example, 100 MB +
        /// 30 MB = 136314880 bytes, which is more than 125829120, so the result is true.
        /// </summary>
        private bool AttachmentSizeExceedsMaxUpload()
        {
            var rValue = false;
            long attachmentSize = 0;
            foreach (var feedbackAttachment in FeedbackData.Attachments)
            {
                attachmentSize += feedbackAttachment.FileSize;
            }
            if (attachmentSize > MAXUPLOAD)
            {
                rValue = true;
            }

            return rValue;
        }

        /// <summary>
        /// True as soon as one attachment has Include set; false when the data or its collection is
        /// null or empty.
        /// </summary>
        private bool AttachmentSelected()
        {
            var rValue = false;
            if (FeedbackData?.Attachments != null)
            {
                foreach (var attachment in FeedbackData.Attachments)
                {
                    if (attachment.Include)
                    {
                        rValue = true;
                        break;
                    }
                }
            }

            return rValue;
        }


        /// <summary>
        /// Setting Topmost to true and back to false lifts the window above others without leaving
        /// it pinned on top.
        /// </summary>
        private void BringToFront()
        {
            Activate();
            Topmost = true;  
            Topmost = false; 
            Focus();         
        }

        private void ButtonAttachFile_OnClick(object sender, RoutedEventArgs e)
        {
            AttachFile();
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, which only works when it was opened with
            // ShowDialog.
            DialogResult = false;
        }

        private void ButtonScreenshot_OnClick(object sender, RoutedEventArgs e)
        {
            // Minimizing first keeps this window out of the capture, and it is restored
            // afterwards.
            WindowState = System.Windows.WindowState.Minimized;

            var screen = CopyScreen();
            if (screen != null)
            {
                // The image is written to the Pictures folder and then loaded back from disk as a
                // file attachment.
                var fileName = SaveImage(screen);
                AttachFiles(fileName);
            }

            WindowState = System.Windows.WindowState.Normal;
        }

        /// <summary>
        /// Disabled while an upload runs and enabled again in WorkCompleted.
        /// </summary>
        private void ButtonsEnabled(bool isEnabled)
        {
            ButtonCancel.IsEnabled = isEnabled;
            ButtonSend.IsEnabled = isEnabled;
            ButtonScreenshot.IsEnabled = isEnabled;
            ButtonAttachFile.IsEnabled = isEnabled;
        }

        private void ButtonSend_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is null for an indeterminate checkbox, and that counts as not checked.
            if (CheckBoxPrivacyPolicy.IsChecked ?? false)
            {
                SendData();
            }
            else
            {
                var message = OnGetTranslation(50010, "Please confirm that you read the privacy policy.");
                var caption = OnGetTranslation(50009, "Privacy Policy");
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Fills the caller's list with every .dat file in the temp feedback folder that
        /// deserializes, then shows the resend window over it. Returns that window's dialog result,
        /// or false when the folder is missing or empty. Because the list is filled in place, the
        /// caller can then read each item's IsSelected flag.
        /// </summary>
        private bool? PrepareSending(List<FeedbackDetails.IFeedbackData> list)
        {
            bool? rValue = false;

            var folder = FileLoader.FeedbackTempDataFolder();
            if (Directory.Exists(folder))
            {
                var files = Directory.GetFiles(folder, "*.dat", SearchOption.TopDirectoryOnly);
                if (files.Any())
                {
                    var handling = new FeedbackDataHandling();

                    foreach (var file in files)
                    {
                        // Files that do not deserialize are skipped.
                        var feedback = handling.DeserializeFeedbackData(file);
                        if (feedback != null)
                        {
                            list.Add(feedback);
                        }
                    }

                    var feedbackAgainWindow = new FeedbackSendAgainWindow
                    {
                        Feedback = list,
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Folder = folder
                    };

                    rValue = feedbackAgainWindow.ShowDialog();
                }
            }

            return rValue;
        }

        /// <summary>
        /// Only the items selected in the resend window are prepared, and they go out together in
        /// one worker run. Completion then takes the same WorkCompleted path as a normal send,
        /// which also closes this dialog.
        /// </summary>
        private void ButtonSendFailed_OnClick(object sender, RoutedEventArgs e)
        {
            var list = new List<FeedbackDetails.IFeedbackData>();
            var result = PrepareSending(list);
            if (result ?? false)
            {
                var listSend = new List<FeedbackDetails.IFeedbackData>();
                foreach (var feedback in list)
                {
                    if (feedback.IsSelected)
                    {
                        var item = FeedbackDataTools.FeedbackPrepareForSending(feedback);
                        listSend.Add(item);
                    }
                }

                if (listSend.Count > 0)
                {
                    ProgressBarUpload.Value = 0;
                    StartBackgroundWorker(FeedbackClientId, listSend);
                }
            }
        }

        /// <summary>
        /// Zero when FeedbackData or its collection is null.
        /// </summary>
        private int CountAttachments()
        {
            var rValue = 0;
            if (FeedbackData?.Attachments != null)
            {
                rValue = FeedbackData.Attachments.Count;
            }

            return rValue;
        }

        /// <summary>
        /// Rebuilds the stored file name from the data and the temp folder and deletes that file.
        /// Worker_DoWork calls it after a send returns a result. A failed delete is shown in a
        /// message box, not thrown.
        /// </summary>
        private void DeleteFile(FeedbackDetails.IFeedbackData feedbackData)
        {
            var fileName = FeedbackDataHandling.BuildFileName(feedbackData,
                FileLoader.FeedbackTempDataFolder());

            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message);
                }
            }
        }

        /// <summary>
        /// Stays false unless the EncryptFeedback setting parses as a boolean; bool.TryParse
        /// accepts "true" or "false" in any letter case, so values such as "yes" or "1" give false.
        /// </summary>
        private bool EncryptFeedback()
        {
            bool rValue = false;
            var settingValue = GetSetting("EncryptFeedback");
            if (!string.IsNullOrEmpty(settingValue))
            {
                bool result;
                if (bool.TryParse(settingValue, out result))
                {
                    rValue = result;
                }
            }

            return rValue;
        }

        /// <summary>
        /// Blocks every close attempt, including from the title bar, while an upload runs.
        /// </summary>
        private void FeedbackServiceWindow_OnClosing(object sender, CancelEventArgs e)
        {
            if (bgWorker != null && bgWorker.IsBusy)
            {
                e.Cancel = true;
            }
        }

        private void FeedbackServiceWindow_OnInitialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The check runs on key-up with Ctrl still held: pressing Ctrl+V and releasing V first
        /// attaches the clipboard image, but releasing Ctrl first does not.
        /// </summary>
        private void FeedbackServiceWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.V)
                {
                    if (Clipboard.ContainsImage())
                    {
                        // GetImage is checked because it can still return null after ContainsImage
                        // reported an image.
                        var bitmap = Clipboard.GetImage();
                        if (bitmap != null)
                        {
                            var fileName = SaveImage(bitmap);
                            AttachFiles(fileName);
                        }
                    }
                }
            }
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            ShowPrivacyPolicyWindow();
        }

        /// <summary>
        /// Without file-drop data the effect is set to None, so the drop is refused; for file drops
        /// the default effect is left in place.
        /// </summary>
        private void ListBoxAttachments_OnDragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void ListBoxAttachments_OnDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of paths, and all of them are attached before the
                // combined size is checked.
                string[] fileNames = (string[]) e.Data.GetData(DataFormats.FileDrop);
                AttachFiles(fileNames);

                if (AttachmentSizeExceedsMaxUpload())
                {
                    ExceedsMaxUploadMessage();
                }
            }
        }

        /// <summary>
        /// Raises the translation event
        /// </summary>
        /// <param name="id"></param>
        /// <param name="txt"></param>
        /// <returns></returns>
        private string OnGetTranslation(int id, string txt)
        {
            // A handler may change a.Text, and its final value is returned; with no handler the
            // fallback text comes back unchanged.
            if (Translation != null)
            {
                var a = new TranslationEventArgs(id, txt) { Text = txt };
                Translation(this, a);
                return a.Text;
            }
            return txt;
        }

        private string PrivacyPolicy()
        {
            // The built-in privacy policy resource is the fallback when no translation is
            // supplied.
            return OnGetTranslation(50008, Properties.FeedbackResources.PrivacyPolicy);
        }

        private string SaveImage(BitmapSource bmp)
        {
            // GetTempFileName creates an empty .tmp file in the temp folder to obtain a unique
            // name; only its base name is reused, with a .jpg extension, in the Pictures folder.
            string rValue = Path.GetFileNameWithoutExtension(Path.GetTempFileName()) + ".jpg";
            string picturesFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            string fullFilePath = Path.Combine(picturesFolder, rValue);

            // FileMode.Create overwrites any file of the same name.
            using (var stream = new FileStream(fullFilePath, FileMode.Create))
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                encoder.Save(stream);
            }
            return fullFilePath;
        }

        /// <summary>
        /// Needs the data, the details text and the email, while name and phone are optional. When
        /// these are present it stamps and uploads the data; otherwise it builds one message naming
        /// each empty field, joined by a line break.
        /// </summary>
        private void SendData()
        {
            if (FeedbackData != null && 
                !string.IsNullOrEmpty(TextBoxFeedbackDetails.Text) 
                && !string.IsNullOrEmpty(TextBoxEmail.Text)
                )
            {
                bool result = true;
                // Asks only when files are attached but none is marked Include; answering No
                // cancels the send and leaves the window open.
                if (CountAttachments() > 0 && !AttachmentSelected())
                {
                    var caption = OnGetTranslation(8021,"Feedback");
                    var messageQuestion = OnGetTranslation(8023, "Do you want to send the feedback without attachments?");
                    if (MessageBox.Show(this, messageQuestion, caption,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        result = false;
                    }
                }

                if (result)
                {
                    // Replaces Description in place with its JSON wrapper, so the wrapped form is
                    // what gets saved to disk if the upload fails.
                    FeedbackData.Description = FeedbackDescription(FeedbackData);
                    // A new Guid is made on every send attempt.
                    FeedbackData.DateSubmitted = DateTime.Now;
                    FeedbackData.FeedbackItemGuid = Guid.NewGuid();

                    FeedbackData.EncryptFeedback = EncryptFeedback();

                    // The buttons stay disabled until WorkCompleted runs.
                    ButtonsEnabled(false);
                    // The worker receives the prepared item, not FeedbackData itself; FeedbackData
                    // is what WorkCompleted saves when no result comes back.
                    var item = FeedbackDataTools.FeedbackPrepareForSending(FeedbackData);
                    ProgressBarUpload.Value = 0;
                    StartBackgroundWorker(FeedbackClientId, new List<FeedbackDetails.IFeedbackData> {item});
                }
            }
            else
            {
                var message = string.Empty;

                if (string.IsNullOrEmpty(TextBoxFeedbackDetails.Text))
                {
                    message = OnGetTranslation(8024, "Please enter some feedback details.");
                }

                if (string.IsNullOrEmpty(TextBoxEmail.Text))
                {
                    if (message.Length > 0)
                    {
                        message += Environment.NewLine;
                    }
                    message += OnGetTranslation(8025, "Please enter your email address.");
                }
                var caption = OnGetTranslation(8021, "Feedback");
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        public static string FeedbackDescription(FeedbackDetails.IFeedbackData feedbackData)
        {
            AssemblyName app = Assembly.GetEntryAssembly().GetName();
            string name = app.Name;
            string version = app.Version.ToString();

            var item = new
            {
                Application = string.Format("{0} {1}", name, version),
                Description = feedbackData.Description
            };

            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(item);
        }

        /// <summary>
        /// Shows the resend button when the temp feedback folder holds any file at all, while
        /// PrepareSending reads only .dat files.
        /// </summary>
        private void ShowButtonSendFailed()
        {
            ButtonSendFailed.Visibility = Visibility.Collapsed;

            var folder = FileLoader.FeedbackTempDataFolder();
            if (Directory.Exists(folder))
            {
                var files = Directory.GetFiles(folder);
                if (files.Any())
                {
                    ButtonSendFailed.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Passes the Translation handlers on so the policy window is translated the same way, then
        /// shows it modally over this window.
        /// </summary>
        private bool? ShowPrivacyPolicyWindow()
        {
            var viewModel = new PrivacyPolicyWindow
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                PrivacyPolicy = PrivacyPolicy(),
            };

            // Adding a null delegate is allowed, so this also works when no handler is attached.
            viewModel.Translation += Translation;

            viewModel.InitializeAdditional();

            return viewModel.ShowDialog();
        }

        /// <summary>
        /// Returns at once if an upload is running, and the new request is dropped. The arguments
        /// travel as a list of objects, the client id at index 0 and the items at index 1, and
        /// Worker_DoWork unpacks them by those positions.
        /// </summary>
        private void StartBackgroundWorker(string clientId, List<FeedbackDetails.IFeedbackData> items)
        {
            if (bgWorker != null && bgWorker.IsBusy)
            {
                return;
            }

            bgWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true
            };
            bgWorker.DoWork += Worker_DoWork;
            bgWorker.ProgressChanged += Worker_ProgressChanged;
            bgWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            var arguments = new List<object>
            {
                clientId, 
                items
            };

            bgWorker.RunWorkerAsync(arguments);
        }

        /// <summary>
        /// Runs on a thread-pool thread and sends the items one at a time, each with its own
        /// service client. Results are joined with ", " unless the text built so far is empty: "a",
        /// "", "b" give "a, , b", while "", "b" give "b".
        /// </summary>
        void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var list = e.Argument as List<object>;
            if (list != null)
            {
                var clientId = list[0] as string;
                var arguments = list[1] as List<FeedbackDetails.IFeedbackData>;
                var rValue = new StringBuilder();
                if (arguments != null)
                {
                    foreach (var argument in arguments)
                    {
                        var client = new FeedbackServiceData();
                        var configFile = FileLoader.ServiceConfig();
                        client.InitService(configFile);
                        client.ProgressChanged += (s, a) =>
                        {
                            if (a != null)
                            {
                                var worker = sender as BackgroundWorker;
                                // The percentage is for the current item only, so the bar starts
                                // again from zero for each item; for example, 30 of 120 bytes read
                                // gives 25.
                                var progress = (100.0 / a.Length) * a.TotalBytesRead;
                                if (worker == null) return;
                                worker.ReportProgress((int) progress);
                            }
                        };
                        // Each send completes before the next starts; an exception ends the loop
                        // and reaches the completion handler as e.Error.
                        var sent = client.SendItemX(clientId, argument);
                        if (rValue.Length == 0)
                        {
                            rValue.Append(sent);
                        }
                        else
                        {
                            rValue.Append($", {sent}");
                        }
                        // Runs only when the send returned something (an item id or the oversize
                        // marker); an empty result keeps the stored file for the next try. The
                        // file name comes from BuildFileName over the temp feedback folder.
                        if (!string.IsNullOrEmpty(sent))
                        {
                            DeleteFile(argument);
                        }
                    }

                    // Result is set only when both arguments unpack; otherwise it stays null and
                    // the upload counts as failed.
                    e.Result = rValue.ToString();
                }
            }
        }

        /// <summary>
        /// On a progress event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, because the worker was started from it.
            ProgressBarUpload.Value = e.ProgressPercentage;
        }

        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reset first, so a failed or oversize result never leaves an id from an earlier
            // upload. A send that threw in the worker has no result and counts as failed.
            FeedbackItemId = string.Empty;
            var result = e.Error == null ? e.Result as string : null;
            if (!string.IsNullOrEmpty(result))
            {
                // Any non-empty result without the marker becomes the id; with several items, the
                // whole joined string is stored.
                if (!result.Contains("Exceeds MAXUPLOAD", StringComparison.OrdinalIgnoreCase))
                {
                    FeedbackItemId = result;
                    WorkCompleted(FeedbackItemId);
                }
                else
                {
                    WorkCompleted(result);
                }
            }
            else
            {
                WorkCompleted(string.Empty);
            }
        }

        /// <summary>
        /// Logs the outcome and closes the dialog. The result is true on success, and null after
        /// the oversize message. It is also true after a failure, once the data has been saved to
        /// the temp folder for a later resend.
        /// </summary>
        private void WorkCompleted(string uploadMessage)
        {
            bool? result = true;
            if (!string.IsNullOrEmpty(uploadMessage))
            {
                OBLogger.WriteOBLog("Feedback sent", string.Format("Feedback item id: {0}", uploadMessage), 1);
                // The marker is checked after the empty check, so it is also logged as an item id.
                if (uploadMessage.Contains("Exceeds MAXUPLOAD", StringComparison.OrdinalIgnoreCase))
                {
                    ExceedsMaxUploadMessage();
                    result = null;
                }
            }
            else
            {
                OBLogger.WriteOBLog("Feedback sent", "Failed to send feedback. Didn't receive a feedback item id.", 1);
                var fb = new FeedbackDataHandling();
                fb.SerializeFeedbackData(FeedbackData, FileLoader.FeedbackTempDataFolder());
            }

            ButtonsEnabled(true);
            // Setting DialogResult closes the window, and the worker is no longer busy by now, so
            // OnClosing lets it close.
            DialogResult = result;
        }

        /// <summary>
        /// Shared by every path that can pass the limit: the file dialog, single-file attaching,
        /// drag and drop, and a marker result from the service.
        /// </summary>
        private void ExceedsMaxUploadMessage()
        {
            var message = OnGetTranslation(8028, "Your attachment exceeds the maximum size of 120MB");
            var caption = OnGetTranslation(8021, "Feedback");
            MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
