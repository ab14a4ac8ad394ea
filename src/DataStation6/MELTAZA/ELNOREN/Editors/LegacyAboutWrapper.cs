using System;
using System.Windows;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for LegacyAboutWrapper.xaml where seperate Plugins are used to display the About-Page.
    /// </summary>
    public partial class LegacyAboutWrapper : AboutEditor
    {
        /// <summary>Initializes a new instance of the <see cref="LegacyAboutWrapper" /> class.</summary>
        public LegacyAboutWrapper()
        {
            InitializeComponent();
        }

        #region properties

        #region EditorName

        /// <summary>Contains the name of this Editor</summary>
        public override string EditorName
        {
            get { return "LegacyAboutWrapperPlugin"; }
        }

        #endregion

        #region DisplayName

        /// <summary>DisplayName: gets a string to show at the caption bar of the Ribbon</summary>
        public override string DisplayName
        {
            get {
                // The plugin named "GARMENIX" is shown under a different caption; every other plugin
                // shows its own name. A null LegacyAboutPlugin throws here.
                if (LegacyAboutPlugin.Name == "GARMENIX")
                    return "AxonSoft " + AppVersion;
                return LegacyAboutPlugin.Name + " " + AppVersion;
            }
        }

        #endregion
        #region FullAppVersion

        /// <summary>FullAppVersion</summary>
        public static readonly DependencyProperty FullAppVersionProperty =
          DependencyProperty.Register("FullAppVersion", typeof(string), typeof(LegacyAboutWrapper));

        public string FullAppVersion
        {
            get { return (string)GetValue(FullAppVersionProperty); }
            set { SetValue(FullAppVersionProperty, value); }
        }

        #endregion
        #region LegacyAboutPlugin

        /// <summary>Plugin containing the contents to be shown at the About-Page.</summary>
        public IAboutPlugin LegacyAboutPlugin { get; set; }

        /// <summary>UserControl to host.</summary>
        public System.Windows.Forms.Control LegacyAboutControl { get; set; }

        #endregion
        #region OBRootPath

        /// <summary>Path to OBRoot directory, can be empty.</summary>
        public string OBRootPath { get; set; }

        #endregion

        #region TextDBPath

        /// <summary>Path of TextDB.</summary>
        protected override string TextDBPath {
            get { return "DS6.dat"; }
        }

        #endregion

        #endregion
        #region public Methods

        public override bool SetActive(Plugins.IDSPlugin previousActivePlugin)
        {
            return base.SetActive(previousActivePlugin);
        }

        /// <summary>Final part to populate display Data</summary>
        public override void BasePopulate()
        {
            AppName = "Legacy Application";
            AppDetail = "EvvoDor Healthcare";
        }

        protected override bool InitialiseAdditional()
        {
            // The base initialisation runs first, so AppVersion, OBRootPath and the texts exist
            // before they are passed to the legacy plugin; the base result is returned even when
            // hosting fails.
            bool result = base.InitialiseAdditional();
            HostLegacyAboutControl();
            return result;
        }
        #endregion

        #region private methods

        /// <summary>Host the LegacyAboutControl in a WindowsFormsHost Control and add it to the grdContent.</summary>
        private void HostLegacyAboutControl()
        {
            // The plugin is asked for its control only once; later calls reuse the cached control.
            if (LegacyAboutControl == null)
            {
                if (LegacyAboutPlugin != null)
                {
                    try
                    {
                        // Data from the active plugin is preferred; a missing plugin, a failed
                        // action or a wrong response type falls back to a standalone proxy.
                        Plugins.IDSPlugin activePlugin = RequestActivePlugin(true);
                        IDataAccessible dataBlob = null;
                        if (activePlugin != null)
                        {
                            Plugins.IDSPluginActionResponse response = activePlugin.PerformAction("GetLegacyDataBlob");
                            if (response.Result == Plugins.ActionResult.Success)
                            {
                                dataBlob = response.GetResponseDataValue("DataBlob", null) as IDataAccessible;
                            }
                        }
                        // The proxy keeps dataBlob non-null, so the check below always passes.
                        if (dataBlob == null)
                        {
                            dataBlob = new DataBlobProxy();
                        }

                        if (dataBlob != null)
                        {
                            // Keys and the "AboutLoader" source must match what the legacy plugin
                            // reads; "ZalmeZa" is spelt this way on purpose.
                            IZalmeZa dummyZalmeZa = CreateDummyZalmeZa();
                            dataBlob.SetStateValue("ZalmeZa", dummyZalmeZa, Category.Global, "AboutLoader");
                            dataBlob.SetStateValue("OBRootPath", OBRootPath, Category.Global, "AboutLoader");
                            dataBlob.SetStateValue("FullAppVersion", FullAppVersion, Category.Global, "AboutLoader");
                            dataBlob.SetStateValue("AppVersion", AppVersion, Category.Global, "AboutLoader");

                            // The plugin gets all state values before its control is requested, so
                            // the control can show them.
                            LegacyAboutPlugin.PerformAction(new LegacyAboutPluginContext("", dataBlob));
                        }

                        //Request UserControl
                        LegacyAboutControl = LegacyAboutPlugin.ProvidedUserControl;
                        
                    }
                    catch (Exception ex)
                    {
                        // Any failure is logged and leaves LegacyAboutControl null, so the page
                        // shows without the embedded screen.
                        OBLogger.WriteOBLog("Exception Hosting LegacyAboutControl", LegacyAboutPlugin.Name + " - " + ex.Message,
                            OBLogger.LogMode.Error);
                    }
                }
            }
            if (LegacyAboutControl != null)
            {
                // One host is reused across calls. Every call adds it to the grid again, so this
                // method should run once per instance.
                if (host == null)
                    host = new System.Windows.Forms.Integration.WindowsFormsHost();
                host.Child = LegacyAboutControl;
                grdContent.Children.Add(host);
            }
        }

        private System.Windows.Forms.Integration.WindowsFormsHost host;

        /// <summary>Create a DummyZalmeZa object with the languages from the TextDB and the 5 texts</summary>
        private IZalmeZa CreateDummyZalmeZa()
        {
            DummyZalmeZa dummyTranslations = new DummyZalmeZa()
            {
                CurrentLanguage = LanguageOB
            };
            // Each legacy text ID gets a text from this editor's own text base, with an English
            // fallback when no translation exists.
            SetDummyTranslationText(dummyTranslations, 17016, GetTranslation(20041, "Manufacturer"));
            SetDummyTranslationText(dummyTranslations, 18001, GetTranslation(20026, "Licence key"));
            SetDummyTranslationText(dummyTranslations, 18002, GetTranslation(20025, "Product Code"));
            SetDummyTranslationText(dummyTranslations, 18003, GetTranslation(20039, "User Code"));
            // The %versionNumber% placeholder is left in place for the legacy screen to fill in.
            SetDummyTranslationText(dummyTranslations, 16046, GetTranslation(20043, "This product version (%versionNumber%) has not yet been registered."));
            return dummyTranslations;
        }

        /// <summary>Set text for all languages in dummy translation.</summary>
        private void SetDummyTranslationText(DummyZalmeZa dummyTranslations, int textID, string text)
        {
            // The same already-translated text is stored for every available language, so
            // switching language in the legacy screen does not change it.
            foreach (string lang in Translations.GetAvailableLanguages())
            {
                dummyTranslations.SetDummyText(textID, lang, text);
            }
        }

        #endregion
    }
}
