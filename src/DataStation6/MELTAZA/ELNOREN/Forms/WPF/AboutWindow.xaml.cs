/*
 * Builds the About dialog: works out a regional support address, hosts the about plugins, and lets
 * the user copy system information, upload logs, start the update checker or send feedback.
 * Callers set Translations, AboutPlugins and optionally HomeCompanyItem, then call Initialise once
 * before showing the window. Initialise reads an XML resource into SupportAddress, builds a plugin
 * manager that draws plugins into grdPluginContent, and wraps each plugin for the bindable
 * PluginViewableItems list. Plugin actions and log upload requests are not handled here; they are
 * raised as ActionOccurred and RequestUploadLogFiles for the owner to act on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using MELTAZA.ELNOREN.FeedBackClient;
using MELTAZA.ELNOREN.Forms.WPF.Properties;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.SystemInfo;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
		#region Constructor
		public AboutWindow()
		{
			InitializeComponent();
            // The two-letter code of the current region, such as "DE", is later matched against
            // the ID column of the support address table.
            CountryID = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
            // A shared instance that is handed to the plugin manager, so plugins read from the
            // same information source as the rest of the program.
            informationManager = InformationManager.GetInstance();
		}
		#endregion


        #region Fields
        private readonly IInformationManager informationManager;
        #endregion


        #region Properties

        ////// PluginViewableItems //////
        #region PluginViewableItems

        public PluginViewableItemList PluginViewableItems
        {
            get { return (PluginViewableItemList)GetValue(PluginViewableItemsProperty); }
            set { SetValue(PluginViewableItemsProperty, value); }
        }

        /// <summary>
        /// These dependency properties exist so the XAML can bind to them and pick up later
        /// changes.
        /// </summary>
        public static readonly DependencyProperty PluginViewableItemsProperty =
                DependencyProperty.Register("PluginViewableItems", typeof(PluginViewableItemList), typeof(AboutWindow));

        #endregion

        ////// AboutPlugins ///////
        #region AboutPlugins

        public IList<IDSPlugin> AboutPlugins { get; set; }

        #endregion

        ////// AboutPluginsManager ///////
        #region AboutPluginsManager

        private DocumentEditorPluginManager aboutPluginsManager = new DocumentEditorPluginManager();

        #endregion

        ////// AllowUploadLogs ///////
        #region AllowUploadLogs

        public static readonly DependencyProperty AllowUploadLogsProperty =
                DependencyProperty.Register("AllowUploadLogs", typeof(bool), typeof(AboutWindow));

        public bool AllowUploadLogs
        {
            get { return (bool)GetValue(AllowUploadLogsProperty); }
            set { SetValue(AllowUploadLogsProperty, value); }
        }

        #endregion

        ////// AllowFeedback ///////
        #region AllowFeedback

        public static readonly DependencyProperty AllowFeedbackProperty =
                DependencyProperty.Register("AllowFeedback", typeof (bool), typeof (AboutWindow));

        public bool AllowFeedback
        {
            get { return (bool) GetValue(AllowFeedbackProperty); }
            set { SetValue(AllowFeedbackProperty, value); }
        }

        #endregion

        ////// CountryID ///////
        #region CountryID

        public static readonly DependencyProperty CountryIDProperty =
            DependencyProperty.Register("CountryID", typeof(string), typeof(AboutWindow));

        public string CountryID
        {
            get { return (string)GetValue(CountryIDProperty); }
            set { SetValue(CountryIDProperty, value); }
        }

        #endregion

        ////// SupportAddress ///////
        #region SupportAddress

        public static readonly DependencyProperty SupportAddressProperty =
            DependencyProperty.Register("SupportAddress", typeof(string), typeof(AboutWindow));

        public string SupportAddress
        {
            get { return (string)GetValue(SupportAddressProperty); }
            set { SetValue(SupportAddressProperty, value); }
        }

        #endregion

        ////// Translations //////
        #region Translations

        private static readonly DependencyProperty TranslationsProperty =
            DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(AboutWindow));

        public ITranslationsBindableWrapper Translations
        {
            get { return (ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }
        #endregion

        #region HomeCompanyItem

        public IInformationItem HomeCompanyItem { get; set; }

        #endregion
#endregion


        #region Events

        ////// ActionOccurred //////
		#region ActionOccurred

		public event EventHandler<DSPluginActionEventArgs> ActionOccurred;

		#endregion

        #region RequestUploadLogFiles

        public event EventHandler<EventArgs> RequestUploadLogFiles;

        #endregion

		#endregion

		#region Methods

		/// <summary>
		/// The order matters: the plugin wrappers take a reference to the manager, so the manager
		/// must be rebuilt first. Translations and AboutPlugins must already be set, because both
		/// are dereferenced on this path.
		/// </summary>
		public void Initialise()
		{
		    InitialiseSupportAddress();
			InitialisePluginManager();
			InitialisePluginWrappers();
		}


        private void InitialiseSupportAddress()
        {
            object res = Properties.Resources.SupportAddresses;
            if (res is string)
            {
                var strReader = new StringReader(res as string);
                var addresses = new DataSet();
                addresses.ReadXml(strReader);
                DataRow[] rows = null;
                if (CountryID!=null)
                {
                    // Single quotes are doubled so a region code cannot end the string literal
                    // early and break the DataTable.Select filter expression.
                    rows = addresses.Tables["Country"].Select("ID = '" + CountryID.Replace("'", "''") + "'");
                }
                // Falls back to the row with ID "Default" when no region is known or no Country
                // row matches it. For example, CountryID "GB" with no "GB" row gives the Default
                // address.
                if (rows == null || rows.Length < 1)
                {
                    rows = addresses.Tables["Country"].Select("ID = 'Default'");
                }
                // If even the Default row is missing, SupportAddress keeps its previous value.
                if (rows.Length != 0)
                {
                    var country = rows[0];

                    // Each field goes on its own line. A DBNull field adds an empty string, so a
                    // missing value leaves a blank line, or a bare "Tel: " or "Fax: " label,
                    // rather than throwing.
                    string strAddress = country["ContactName"] as string;
                    strAddress += Environment.NewLine + country["Address1"];
                    strAddress += Environment.NewLine + country["Address2"];
                    strAddress += Environment.NewLine + country["Address3"];
                    strAddress += Environment.NewLine + "Tel: " + country["Telephone"];
                    strAddress += Environment.NewLine + "Fax: " + country["Fax"];
                    strAddress += Environment.NewLine + country["Email"];
                    SupportAddress = strAddress;
                }
            }
        }

		private void InitialisePluginManager()
		{
			// Replaces the manager created by the field initialiser with one built for the current
			// language. It then wires up events, the shared information manager and the panel that
			// hosts the plugin views.
			aboutPluginsManager = new DocumentEditorPluginManager(Translations.GetCurrentLanguage());
			(aboutPluginsManager as DSPluginManager).ActionOccurred += aboutPluginsManager_ActionOccurred;
			(aboutPluginsManager as DSPluginManager).InformationManager = informationManager;
			(aboutPluginsManager as DSPluginManager).PluginContainer = grdPluginContent;

			// Every plugin must be added before InitialisePlugins runs, so the manager initialises
			// the full set together.
			foreach (IDSPlugin plugin in AboutPlugins)
			{
				(aboutPluginsManager as DSPluginManager).AddPlugin(plugin);
			}
			
			(aboutPluginsManager as DSPluginManager).InitialisePlugins();
		}
		private void aboutPluginsManager_ActionOccurred(object sender, DSPluginActionEventArgs e)
		{
			// Re-raises the plugin action as new event arguments, so subscribers see this window
			// as the sender rather than the manager.
			OnActionOccurred(new DSPluginActionEventArgs(e.Action));
		}
		private void InitialisePluginWrappers()
		{
			// A fresh list is assigned, which replaces any items from an earlier Initialise
			// through the dependency property.
			PluginViewableItems = new PluginViewableItemList();

			foreach (IDSPlugin plugin in AboutPlugins)
			{
				var item = new PluginListWrapper(plugin, aboutPluginsManager as DSPluginManager);
				PluginViewableItems.Add(item);
			}
		}

		#region EventRaising

		protected virtual void OnActionOccurred(DSPluginActionEventArgs eventArgs)
		{
			EventHandler<DSPluginActionEventArgs> handler = ActionOccurred;
			if (handler != null)
			{
				handler(this, eventArgs);
			}
		}

        protected virtual void OnRequestUploadLogFiles()
        {
            EventHandler<EventArgs> handler = RequestUploadLogFiles;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

	    private void btnCopySysinfo_Click(object sender, RoutedEventArgs e)
	    {
	        DiagnosticsReport si = new DiagnosticsReport();
	        si.CopyInfoToClipboard();
            MessageBox.Show("System Information copied to clipboard.");
	    }

        /// <summary>
        /// RequestUploadLogFiles handlers run synchronously, so the wait cursor stays visible while
        /// they work. The previous cursor is then put back.
        /// </summary>
        private void btnUploadLogFiles_Click(object sender, RoutedEventArgs e)
        {
            var cursor = Cursor;
            Cursor = Cursors.Wait;

            OnRequestUploadLogFiles();

            Cursor = cursor;
        }

	    private void BtnUpdataCheckerStart_OnClick(object sender, RoutedEventArgs e)
	    {
	        try
	        {
	            var ucs = new UpdateCheckerManager.Starter();
	            ucs.StartProcessSync("userstart");
	            ucs.BringToFront();
	        }
	        catch (Exception exception)
	        {
                // Failures are logged and swallowed, so a missing or broken update checker leaves
                // the About dialog open.
                OBLogger.WriteOBLog("About Dialog start update checker", exception.Message);
	        }
	    }

        private void BtnFeedback_OnClick(object sender, RoutedEventArgs e)
        {
            LoadFeedBackService();
        }

		#region OnwpfFeedback
        void LoadFeedBackService()
        {
            
            FeedbackDetails.IFeedbackData feedbackdata = new FeedbackDetails.FeedbackData();
            // Contact fields come from the home company item and are null when no item is set.
            feedbackdata.UserName = HomeCompanyDetails("ContactName");

            feedbackdata.Location = HomeCompanyDetails("CountryID");

            feedbackdata.Email = HomeCompanyDetails("Email");

            feedbackdata.UserPhone = HomeCompanyDetails("Phone1");
         
            FeedbackAttachments(feedbackdata.Attachments);
            // The client id is read from the DataStationId app setting. It is null if that key is
            // absent.
            string feedbackClientId = System.Configuration.ConfigurationManager.AppSettings["DataStationId"];
            var feedbackServiceWindow = new FeedbackServiceWindow
            {
                FeedbackClientId = feedbackClientId,
                FeedbackData = feedbackdata,
                Owner = this
                  
            };
            feedbackServiceWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            feedbackServiceWindow.Translation += FeedbackServiceWindow_Translation;
            feedbackServiceWindow.InitializeAdditional();
            // Only a true dialog result leads to a message; a cancelled or closed dialog shows
            // nothing.
            if (feedbackServiceWindow.ShowDialog() == true)  
            {
                // Success means a non-empty item id that is not "failed" in any letter case. For
                // example, "FAILED" still takes the failure branch.
                if (!string.IsNullOrEmpty(feedbackServiceWindow.FeedbackItemId) && string.Compare("failed", feedbackServiceWindow.FeedbackItemId, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // The placeholder is swapped by plain text replacement, so a translated string
                    // does not have to be a valid composite format string.
                    string message = GetTranslation(8026, "Your feedback was successfully sent. Your feedback ID is {0}");
                    MessageBox.Show(this,
                        message.Replace("{0}", feedbackServiceWindow.FeedbackItemId) ,
                        GetTranslation(8021, "Feedback"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else
                {
                    string message = GetTranslation(8027, "Failed to send your feedback. Maybe the server is down, or there is a problem with your internet connection. Please try again.");
                    MessageBox.Show(this,
                        message,
                        GetTranslation(8021,"Feedback"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Returns the built-in English text unless Translations exists and reports a match for the
        /// id.
        /// </summary>
        string GetTranslation(int translationId, string txt)
        {
            string retTxt = txt;
            if(Translations!=null)
            {
                bool found;
                string translatedText = Translations.GetTranslation(translationId, out found);
                if(found)
                    retTxt = translatedText;
            }
            return retTxt;

        }

        private void FeedbackAttachments(FeedbackDetails.Attachments attachments) 
        {

        }

        //get data from Datastation Home details for feedback 
        string HomeCompanyDetails(string propertyName)
        {
            string retStr = null;
            if(HomeCompanyItem!=null)
            {
                // If the home item has no value for the property, the first child item found under
                // "Address" is asked instead. For example, an empty Email on the item itself falls
                // through to the address record.
                retStr = HomeCompanyItem.GetValueAsString(propertyName);
                if(string.IsNullOrEmpty(retStr))
                {
                    var list = (HomeCompanyItem as IInformationItemContainer).FindMatchingItems(null, "Address");
                    if(list!=null && list.Count > 0)
                        retStr = list[0].GetValueAsString(propertyName);
                }
            }
            return retStr;
            
        }
        // Translations added for Feedback StatusLable
        void FeedbackServiceWindow_Translation(object sender, TranslationEventArgs e)
        {
        
            bool found;
            // The window's own text is overwritten only when a translation is found; otherwise it
            // keeps its default.
            string translatedText = Translations.GetTranslation(e.TextID, out found);
                if (found)
                    e.Text = translatedText;
            
        }
        #endregion
		#endregion

	}

    #endregion
}
