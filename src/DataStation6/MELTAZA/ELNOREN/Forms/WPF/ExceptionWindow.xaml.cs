/*
 * Shows an error dialog for an exception and builds the report text that is displayed, copied to
 * the clipboard, sent as feedback and appended to a log. A caller sets Exception and then calls
 * Initialise, which creates a new occurrence Guid and fills the friendly and technical dependency
 * properties. The report combines environment, thread, process and recursive exception details
 * into TechnicalDetails, and the copy, feedback and log paths all reuse that one string. Closing
 * the window by any route logs the report together with the chosen action, and the Close and
 * Continue buttons set CloseApplication for the caller to read.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.DirectoryServices.AccountManagement;
using MELTAZA.ELNOREN.FeedBackClient;
using MELTAZA.ELNOREN.Tools;
using FeedbackDetails;
using MELTAZA.ELNOREN.Data;
using Attachment = FeedbackDetails.Attachment;

namespace MELTAZA.ELNOREN.Forms.WPF
{
	/// <summary>
	/// Interaction logic for ExceptionWindow.xaml
	/// </summary>
	public partial class ExceptionWindow : Window
	{
		/// <summary>
		/// Registered as dependency properties so the window can bind to them; Exception is the
		/// input, while TechnicalDetails and the two friendly strings are filled by Initialise.
		/// </summary>
		public static readonly DependencyProperty ExceptionProperty = DependencyProperty.Register("Exception", typeof(Exception), typeof(ExceptionWindow));
		public static readonly DependencyProperty TechnicalDetailsProperty = DependencyProperty.Register("TechnicalDetails", typeof(string), typeof(ExceptionWindow));
		public static readonly DependencyProperty FriendlyProblemDescriptionProperty = DependencyProperty.Register("FriendlyProblemDescription", typeof(string), typeof(ExceptionWindow));
		public static readonly DependencyProperty FriendlySolutionDescriptionProperty = DependencyProperty.Register("FriendlySolutionDescription", typeof(string), typeof(ExceptionWindow));
		/// <summary>
		/// Defaults to false when no caller sets it.
		/// </summary>
		public static readonly DependencyProperty AllowFeedbackProperty = DependencyProperty.Register("AllowFeedback", typeof(bool), typeof(ExceptionWindow), new PropertyMetadata(false));
		/// <summary>
		/// A new value is created on each Initialise call and printed both at the end of the report
		/// and in the event-log entry, so a short log line can be matched to its full report in
		/// OBError.log.
		/// </summary>
		private Guid errorGUID;

		public Exception Exception
		{
			get
			{
				return (Exception)GetValue(ExceptionProperty);
			}
			set
			{
				SetValue(ExceptionProperty, value);
			}
		}

		public string TechnicalDetails
		{
			get
			{
				return (string)GetValue(TechnicalDetailsProperty);
			}
			set
			{
				SetValue(TechnicalDetailsProperty, value);
			}
		}

		public string FriendlyProblemDescription
		{
			get
			{
				return (string)GetValue(FriendlyProblemDescriptionProperty);
			}
			set
			{
				SetValue(FriendlyProblemDescriptionProperty, value);
			}
		}

		public string FriendlySolutionDescription
		{
			get
			{
				return (string)GetValue(FriendlySolutionDescriptionProperty);
			}
			set
			{
				SetValue(FriendlySolutionDescriptionProperty, value);
			}
		}

		public bool AllowFeedback
		{
			get
			{
				return (bool)GetValue(AllowFeedbackProperty);
			}
			set
			{
				SetValue(AllowFeedbackProperty, value);
			}
		}

		/// <summary>
		/// Wenn TRUE, dann wurde auf Beenden der Applikation gedrückt
		/// </summary>
		public bool CloseApplication { get; private set; }

		public ExceptionWindow()
		{
			InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
		}

		/// <summary>
		/// Must run after Exception is set and before the window is shown, because the texts are
		/// computed only here and do not follow later changes to Exception; calling it again gives
		/// a new Guid and a new timestamp.
		/// </summary>
		public void Initialise()
		{
			errorGUID = Guid.NewGuid();
			UpdateFriendlyDescriptions();
			UpdateTechnicalDetails();
		}

		private void UpdateFriendlyDescriptions()
		{
			// Only an OBGeneralException carries its own friendly texts; any other exception, or
			// none at all, gets the generic wording below.
			if ((Exception != null) && (Exception is OBGeneralException))
			{
				var exp = (OBGeneralException)Exception;
				FriendlyProblemDescription = exp.FriendlyProblemDescription;
				FriendlySolutionDescription = exp.FriendlySolutionDescription;
			}
			else
			{
				FriendlyProblemDescription = "There has been a problem running the Data Station Application.";
				FriendlySolutionDescription = "Try to restart the Data Station Application";
			}
		}

		/// <summary>
		/// The report is assembled in a fixed order: timestamp, blank line, application, user and
		/// environment block, thread culture, process memory, blank line, exception chain, blank
		/// line, then the occurrence Guid. The time is local and uses the current culture's short
		/// formats.
		/// </summary>
		public void UpdateTechnicalDetails()
		{
			string result = "";
			// GetEntryAssembly can return null, for example when the process was not started from
			// a managed executable, so the assembly name is added only when it is present.
			Assembly assembly = Assembly.GetEntryAssembly();
			string timeOfError = "Error Occurred: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

			// Application info
			string applicationInfo = "";
			applicationInfo += "Application: " + Environment.CommandLine + Environment.NewLine;
			if (assembly != null)
			{
				applicationInfo += "               " + assembly.FullName;
			}

			applicationInfo += "AppDomain: " + AppDomain.CurrentDomain;

			// User info
			applicationInfo += "User: " + Environment.UserDomainName + @"\" + Environment.UserName + Environment.NewLine;
			applicationInfo += "Machine: " + Environment.MachineName + Environment.NewLine;

			// Environmont Info
			applicationInfo += "64 bit process: " + Environment.Is64BitProcess + " - 64 bit OS: " + Environment.Is64BitOperatingSystem + Environment.NewLine;
			applicationInfo += "OS: " + Environment.OSVersion + Environment.NewLine;
			// TickCount counts milliseconds since the system started, so this value is machine
			// uptime rather than process uptime.
			applicationInfo += "Uptime: " + TimeSpan.FromMilliseconds(Environment.TickCount) + Environment.NewLine;
			applicationInfo += "CLR Version: " + Environment.Version + Environment.NewLine;

			// Thread Info
			Thread thread = Thread.CurrentThread;

			string threadInfo = "";
			if (thread != null)
			{
				threadInfo += "Culture: " + thread.CurrentCulture + " -    UICulture: " + thread.CurrentUICulture + Environment.NewLine;
			}

			// Process Info
			string processInfo = "";
			Process process = Process.GetCurrentProcess();
			if (process != null)
			{
				// Memory figures are raw byte counts with no unit formatting.
				processInfo += "Mem: " + process.WorkingSet64 + " Peak: " + process.PeakWorkingSet64 + Environment.NewLine;
				processInfo += "Virt. Mem: " + process.VirtualMemorySize64 + " Peak: " + process.PeakVirtualMemorySize64 + Environment.NewLine;
			}

			// Exception Info
			string exceptionInfo = "";
			// A null Exception produces an empty string here, so the report still shows the
			// environment sections.
			exceptionInfo = GetExceptionDetails(Exception);

			string occurrenceGUID = " --- Error Occurrence GUID: " + errorGUID;

			result = timeOfError + Environment.NewLine + Environment.NewLine + applicationInfo + threadInfo + processInfo + Environment.NewLine + exceptionInfo + Environment.NewLine;
			result += Environment.NewLine + occurrenceGUID;
			TechnicalDetails = result;
		}

		/// <summary>
		/// Recursive. Each level prints ToString, then any type-specific extras, then the inner
		/// exception's own report. Because a tab is inserted after every line break of the inner
		/// text, each nesting level adds one more tab; a chain of three exceptions ends with
		/// continuation lines indented by zero, one and two tabs.
		/// </summary>
		private string GetExceptionDetails(Exception exception)
		{
			string result = "";
			string additionalInfo = "";
			if (exception != null)
			{
				result = exception.ToString();
				additionalInfo = GetAdditionalExceptionDetails(exception);
				if (!String.IsNullOrEmpty(additionalInfo))
				{
					result += Environment.NewLine + "---- Additional Exception Info -----" + Environment.NewLine + additionalInfo + Environment.NewLine;
				}

				if (exception.InnerException != null)
				{
					string innerExceptionInfo = GetExceptionDetails(exception.InnerException);
					if (!String.IsNullOrEmpty(innerExceptionInfo))
					{
						innerExceptionInfo = innerExceptionInfo.Replace(Environment.NewLine, Environment.NewLine + "\t");
						result += Environment.NewLine + "\t---- Inner Exception Info -----" + Environment.NewLine + innerExceptionInfo + Environment.NewLine;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Picks exactly one branch by testing the exception type in order, so a type that matches
		/// an earlier test never reaches a later one. Every branch starts the result with a header
		/// line, so any non-null exception yields non-empty text.
		/// </summary>
		private string GetAdditionalExceptionDetails(Exception exception)
		{
			string result = null;
			if (exception is ReflectionTypeLoadException)
			{
				var typeLoadException = exception as ReflectionTypeLoadException;
				// Loader exceptions are numbered from 1 in the output.
				result = "Loader Exceptions: " + typeLoadException.LoaderExceptions.Count() + Environment.NewLine;
				int counter = 1;
				foreach (Exception loaderEx in typeLoadException.LoaderExceptions)
				{
					result += counter + ": " + loaderEx.ToString() + Environment.NewLine;
					counter++;
				}
			}
			else if (exception is System.ComponentModel.Win32Exception)
			{
				var win32Exception = exception as System.ComponentModel.Win32Exception;
				result = "Win32 Additional Exception Info: " + Environment.NewLine;
				result += "  Native Error: " + win32Exception.NativeErrorCode + Environment.NewLine;
				// ErrorCode is the HRESULT inherited from ExternalException, which is separate
				// from NativeErrorCode, the Win32 error code.
				result += "  HRESULT: " + win32Exception.ErrorCode + Environment.NewLine;
				if (win32Exception.Data != null)
				{
					result += "  Data: " + Environment.NewLine;
					foreach (DictionaryEntry d in win32Exception.Data)
					{
						result += "      " + d.Key + ": " + d.Value + Environment.NewLine;
					}
				}
			}
			else if (exception is FileNotFoundException)
			{
				var fileNotFoundException = exception as FileNotFoundException;
				result = "FileNotFound Additional Exception Info: " + Environment.NewLine; ;
				result += "  Filename: " + fileNotFoundException.FileName + Environment.NewLine;
				// FusionLog holds the assembly binding log when one was captured; a null value
				// concatenates as empty text.
				result += "  FusionLog: " + fileNotFoundException.FusionLog + Environment.NewLine;
				if (fileNotFoundException.Data != null)
				{
					result += "  Data: " + Environment.NewLine;
					foreach (DictionaryEntry d in fileNotFoundException.Data)
					{
						result += "      " + d.Key + ": " + d.Value + Environment.NewLine;
					}
				}
			}
			else
			{
				result = "Additional Data:" + Environment.NewLine; ;
				if (exception.Data != null)
				{
					// Only this branch guards the enumeration, so an entry that throws during
					// formatting appends the error message instead of losing the whole report.
					try
					{
						foreach (DictionaryEntry d in exception.Data)
						{
							result += "      " + d.Key + ": " + d.Value + Environment.NewLine;
						}
					}
					catch (Exception e)
					{
						result += "        ERROR RETRIEVING ADDITIONAL DATA: " + e.Message;
					}
				}
			}
			return result;
		}

		private void btnCloseApplication_Click(object sender, RoutedEventArgs e)
		{
			// Set before Close so that WriteErrorLog, which runs from OnClosed, records the action
			// as Close.
			CloseApplication = true;
			Close();
		}

		/// <summary>
		/// Called from OnClosed, so it runs once for each close, whichever button or the title bar
		/// caused it. Every failure is swallowed so that logging cannot stop the dialog from
		/// closing.
		/// </summary>
		private void WriteErrorLog()
		{
			try
			{
				var errorMessage = "===== Error =====" + Environment.NewLine;
				errorMessage += TechnicalDetails + Environment.NewLine;
				if (CloseApplication)
				{
					errorMessage += "--> Action Taken: Close";
				}
				else
				{
					errorMessage += "--> Action Taken: Continue";
				}
				errorMessage += Environment.NewLine + "=================" + Environment.NewLine + Environment.NewLine;

				// CommonAppDataPath is built from the entry assembly's company, product and
				// version attributes, so each application version writes its own OBError.log.
				string filename = Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, "OBError.log");
				// Existence is checked before the append because AppendAllText creates the file;
				// only a newly created file gets its access rights widened, so that other users
				// can append to it later.
				Boolean fileExists = File.Exists(filename);
				File.AppendAllText(filename, errorMessage);
				if (!fileExists)
				{
					OBFileUtilities.SetAllUserAccessRights(filename);
				}

				// Log to event log as well
				if (Exception != null)
				{
					// The event-log entry carries only the Guid, which points to the full entry in
					// OBError.log; nothing is written to the event log when Exception is null.
					OBLogger.WriteOBLog("Exception Occurred", "Exception occurred and written to OBError.log: " + errorGUID, OBLogSeverityType.Error);
				}
			}
			catch (Exception)
			{
				// error writing log. Do nothing
			}
		}

		private void btnContinue_Click(object sender, RoutedEventArgs e)
		{
			// False is also the default, so closing through the title bar is logged the same way
			// as Continue.
			CloseApplication = false;
			Close();
		}

		private void BtnFeedback_OnClick(object sender, RoutedEventArgs e)
		{
			LoadFeedBackService();
		}

		/// <summary>
		/// Uses the same framing as the clipboard copy for the description, adds the user's
		/// directory details and log attachments, and then shows the feedback window modally. A
		/// true result with an empty FeedbackItemId is reported as a failed send.
		/// </summary>
		private void LoadFeedBackService()
		{
			// Error
			string error = "===== Error =====" + Environment.NewLine + TechnicalDetails + Environment.NewLine +
						   Environment.NewLine + "=================";

			FeedbackDetails.IFeedbackData feedback = new FeedbackDetails.FeedbackData();
			feedback.Description = error;

			FindUser(feedback);
			FeedbackAttachments(feedback.Attachments);

			// If the DataStationId key is missing, the lookup returns null and that null is passed
			// on as the client id.
			string feedbackClientId = ConfigurationManager.AppSettings["DataStationId"];

			var feedbackServiceWindow = new FeedbackServiceWindow()
			{
				FeedbackClientId = feedbackClientId,
				FeedbackData = feedback,
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterScreen
			};

			feedbackServiceWindow.Translation += FeedbackServiceWindow_Translation;

			bool? result = feedbackServiceWindow.ShowDialog();

			// A null or false result from ShowDialog means the dialog was cancelled, and no
			// message is shown.
			if (result ?? false)
			{
				if (!string.IsNullOrEmpty(feedbackServiceWindow.FeedbackItemId))
				{
					var message = string.Format("Your feedback was successfully sent. Your feedback ID is {0}", feedbackServiceWindow.FeedbackItemId);
					MessageBox.Show(this, message, "Feedback sent", MessageBoxButton.OK, MessageBoxImage.Information);
				}
				else
				{
					var message = "Failed to send your feedback. Maybe the server is down, or there is a problem with your internet connection. Please try again.";
					MessageBox.Show(this, message, "Feedback", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
		}

		/// <summary>
		/// Follows the user's site settings to a home company and returns its address CountryID. If
		/// any lookup along the way finds nothing or the value is empty, it falls back to the
		/// English name of the current region.
		/// </summary>
		public string FindLocation(string userSid)
		{
			string result = string.Empty;
			InformationManager im = InformationManager.GetInstance();

			Guid homeCompanyGuid = Guid.Empty;

			IInformationItem userLocalisationContainer = im.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:UserPreferences", false);

			if (userLocalisationContainer != null)
			{

				// Per-user settings are keyed by the user's SID string.
				IInformationItem localisationItem = userLocalisationContainer.GetItem(userSid, "SiteLocalisationSettings", false);

				if (localisationItem != null)
				{
					homeCompanyGuid = localisationItem.GetValueAsGuid("HomeCompanyGUID", Guid.Empty);
				}
			}

			if (homeCompanyGuid != Guid.Empty) 
			{
				IInformationItem company = im.GetItem(homeCompanyGuid);
				if (company != null)
				{
					IInformationItem address = company.GetItem("CompanyAddress", "Address", false);
					if (address != null)
					{
						result = address.GetValueAsString("CountryID");
					}
				}
			}

			if (string.IsNullOrEmpty(result))
			{
				result = RegionInfo.CurrentRegion.EnglishName;
			}

			return result;
		}

		/// <summary>
		/// Fills the name, email, phone and location only when the domain lookup finds the account.
		/// Off a domain, or when the directory cannot be reached, the exception is logged at Info
		/// level and the feedback fields are left unchanged.
		/// </summary>
		public void FindUser(IFeedbackData fd)
		{
			WindowsIdentity user = WindowsIdentity.GetCurrent();
			// User is null for identities such as anonymous ones, and then no lookup is made.
			if (user.User != null)
			{
				try
				{
					using (PrincipalContext ctx = new PrincipalContext(ContextType.Domain, Environment.UserDomainName))
					{
						UserPrincipal up = UserPrincipal.FindByIdentity(ctx, IdentityType.Sid, user.User.Value);
						if (up != null)
						{
							fd.UserName = up.DisplayName;
							fd.Email = up.EmailAddress;
							fd.UserPhone = up.VoiceTelephoneNumber;
							fd.Location = FindLocation(up.Sid.Value);
						}
					}
				}
				catch (Exception ex)
				{
					OBLogger.WriteOBLog("Exception Window Find User", ex.Message, OBLogSeverityType.Info);
				}
			}
		}

		private void FeedbackServiceWindow_Translation(object sender, MELTAZA.ELNOREN.Tools.TranslationEventArgs e)
		{
		}

		/// <summary>
		/// The log is written before the base close handling runs, and by then CloseApplication
		/// already holds the button's choice.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			WriteErrorLog();
			base.OnClosed(e);
		}

		private void chkMoreDetail_Checked(object sender, RoutedEventArgs e)
		{
			// Content sizing is switched off so that the fixed height of 500 takes effect and
			// leaves room for the expanded details.
			SizeToContent = System.Windows.SizeToContent.Manual;
			this.Height = 500;
		}

		private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
		{
			CopyToClipboard();
		}

		/// <summary>
		/// Uses the same framing as the feedback description, so pasted text matches what would be
		/// sent.
		/// </summary>
		private void CopyToClipboard()
		{
			// Error
			string error = "===== Error =====" + Environment.NewLine + TechnicalDetails + Environment.NewLine +
						   Environment.NewLine + "=================";
			Clipboard.SetText(error);
		}

		private string GetTextFromClipboard()
		{
			string result = string.Empty;
			if (Clipboard.ContainsText(TextDataFormat.Text))
			{
				result = Clipboard.GetText(TextDataFormat.Text);
			}
			return result;
		}

		/// <summary>
		/// Opens the file with ReadWrite and Delete sharing so that logs still held open by this or
		/// another process can be read; a plain ReadAllBytes fails on such files with a sharing
		/// violation.
		/// </summary>
		private static byte[] ReadAllBytesShared(string path)
		{
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		/// <summary>
		/// This attaches every *.log file under the versioned DataStation folder and the MelriRex
		/// folder, including subfolders, and the *.obz files directly in the temp OBInfo folder.
		/// Each file is read whole into memory.
		/// </summary>
		private static void FeedbackAttachments(Attachments attachments)
		{
			// Datastation
			var version = Assembly.GetEntryAssembly().GetName().Version;
			// Only the major and minor parts are used, so every build and revision of the same
			// major.minor version shares one folder.
			string versionString = $"{version.Major}.{version.Minor}";
			string generalDataDirectory = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"Northwind Medical\\DataStation\\" + versionString);

			if (Directory.Exists(generalDataDirectory))
			{
				// Includes subfolders. Empty files are attached here too, unlike in the second
				// folder below.
				foreach (string item in Directory.GetFiles(generalDataDirectory, "*.log", SearchOption.AllDirectories))
				{
					byte[] input = ReadAllBytesShared(item);
					// The type name passed here is that of the byte array, not a content type.
					Attachment attached = new Attachment(input, input.GetType().FullName, item, ".log")
					{
						FileSize = FileLoader.FileSize(item)
					};
					attachments.Add(attached);
				}
			}

			//MelriRex
			string generalComDataDirectory = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"Northwind Medical\\MelriRex");

			if (Directory.Exists(generalComDataDirectory))
			{
				foreach (string item in Directory.GetFiles(generalComDataDirectory, "*.log", SearchOption.AllDirectories))
				{
					byte[] input = ReadAllBytesShared(item);

					// Zero-length logs are skipped, but only in this folder.
					if (input != null && input.Length != 0)
					{
						Attachment attached = new Attachment(input, input.GetType().FullName, item, ".log")
						{
							FileSize = FileLoader.FileSize(item)
						};
						attachments.Add(attached);
					}
				}
			}

			string tempInfoFile = Path.Combine(Path.GetTempPath(), "OBInfo");
			if (Directory.Exists(tempInfoFile))
			{
				// Only the top level of the OBInfo temp folder is searched, unlike the log folders
				// above.
				foreach (string item in Directory.GetFiles(tempInfoFile, "*.obz", SearchOption.TopDirectoryOnly))
				{
					byte[] input = File.ReadAllBytes(item);
					Attachment attached = new Attachment(input, input.GetType().FullName, item, ".obz")
					{
						FileSize = FileLoader.FileSize(item)
					};
					attachments.Add(attached);
				}
			}
		}
	}
}
