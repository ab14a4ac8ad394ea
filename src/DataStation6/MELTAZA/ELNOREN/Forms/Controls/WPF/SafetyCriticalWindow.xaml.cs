/*
 * Builds a modal safety message window whose title, side text, colours and icons depend on a
 * SafetyLevel. The constructor stores the translation source and the messages in dependency
 * properties. It then derives the title, icon message and background colour from the level before
 * InitializeComponent, so the XAML bindings see them when the layout is built. Only after
 * InitializeComponent does it style the named image panel elements, which do not exist earlier.
 * Each translated text falls back to an English literal when the translation source reports no
 * translation, and the OK and Cancel handlers end the dialog through DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Interaction logic for SafetyCriticalWindow.xaml
    /// </summary>
    public partial class SafetyCriticalWindow : Window
    {
        /// <summary>
        /// The level drives every visual choice below. Other gets placeholder text and a grey
        /// background but leaves the image panel unstyled.
        /// </summary>
        public enum SafetyLevel
        {
            Information,
            Notice,
            Caution,
            Warning,
            Danger,
            Other,
        };

        public SafetyCriticalWindow(SafetyLevel safetyLevel, string issue, string problemMessage, string solutionMessage, MELTAZA.ELNOREN.Data.ITranslationsBindableWrapper trans)
        {
            // Translations is set first because the three Set methods that follow read it to
            // translate their texts.
            this.Translations = trans;
            ProblemMessage = problemMessage;
            SolutionMessage = solutionMessage;
            IssueMessage = issue;
            SetBackgroundColour(safetyLevel);
            SetWindowHeaderText(safetyLevel);
            SetIconMessage(safetyLevel);
            // The values set above are dependency properties, so they already hold their values
            // when the XAML elements and their bindings are created here.
            InitializeComponent();
            // This must follow InitializeComponent, since it writes to imgIconWhite, imgIconBlack,
            // imgCollection and imgText, which that call creates.
            AssignImgcollectionAccordingToLevel(safetyLevel);
        }


        #region DependencyProperties

        /// <summary>
        /// Each property below is registered without metadata, so it starts at its type's default
        /// until code or a binding sets it: null for the strings, the image and the translation
        /// source, and 0.0 for the panel sizes.
        /// </summary>
        public static readonly DependencyProperty WindowTitleProperty =
            DependencyProperty.Register("WindowTitle", typeof(string), typeof(SafetyCriticalWindow));

        public static readonly DependencyProperty IssueMessageProperty =
            DependencyProperty.Register("IssueMessage", typeof(string), typeof(SafetyCriticalWindow));

        public static readonly DependencyProperty SolutionMessageProperty =
            DependencyProperty.Register("SolutionMessage", typeof(string), typeof(SafetyCriticalWindow));

        public static readonly DependencyProperty IconImageSourceProperty =
            DependencyProperty.Register("IconImageSource", typeof(ImageSource), typeof(SafetyCriticalWindow));

        /// <summary>
        /// Holds the colour as text, made by calling ToString on a predefined brush, rather than as
        /// a Brush.
        /// </summary>
        public static readonly DependencyProperty BackgroundColourProperty =
            DependencyProperty.Register("BackgroundColour", typeof(string), typeof(SafetyCriticalWindow));

        public static readonly DependencyProperty IconMessageProperty =
            DependencyProperty.Register("IconMessage", typeof(string), typeof(SafetyCriticalWindow));

        public static readonly DependencyProperty ProblemMessageProperty =
            DependencyProperty.Register("ProblemMessage", typeof(string), typeof(SafetyCriticalWindow));

        public static readonly DependencyProperty PanelWidthProperty =
            DependencyProperty.Register("PanelWidth", typeof(double), typeof(SafetyCriticalWindow));

        public static readonly DependencyProperty PanelHeightProperty =
           DependencyProperty.Register("PanelHeight", typeof(double), typeof(SafetyCriticalWindow));

        public static readonly DependencyProperty TranslationsProperty =
            DependencyProperty.Register("Translations", typeof(MELTAZA.ELNOREN.Data.ITranslationsBindableWrapper), typeof(SafetyCriticalWindow));

        
        #endregion


        #region Properties

        public string WindowTitle
        {
            get { return (string)this.GetValue(WindowTitleProperty); }
            set { this.SetValue(WindowTitleProperty, value); }
        }
        public string IssueMessage
        {
            get { return (string)this.GetValue(IssueMessageProperty); }
            set { SetValue(IssueMessageProperty, value); }
        }
        public string SolutionMessage
        {
            get { return (string)this.GetValue(SolutionMessageProperty); }
            set { SetValue(SolutionMessageProperty, value); }
        }

        public ImageSource IconImageSource
        {
            get { return (ImageSource)this.GetValue(IconImageSourceProperty); }
            set { this.SetValue(IconImageSourceProperty, value); }
        }
        public string BackgroundColour
        {
            get { return (string)this.GetValue(BackgroundColourProperty); }
            set { this.SetValue(BackgroundColourProperty, value); }
        }

        public string IconMessage
        {
            get { return (string)this.GetValue(IconMessageProperty); }
            set { this.SetValue(IconMessageProperty, value); }
        }

        public string ProblemMessage
        {
            get { return (string)this.GetValue(ProblemMessageProperty); }
            set { this.SetValue(ProblemMessageProperty, value); }
        }

        public double PanelWidth
        {
            get { return (double)this.GetValue(PanelWidthProperty); }
            set { this.SetValue(PanelWidthProperty, value); }
        }
        public double PanelHeight
        {
            get { return (double)this.GetValue(PanelHeightProperty); }
            set { this.SetValue(PanelHeightProperty, value); }
        }

        public MELTAZA.ELNOREN.Data.ITranslationsBindableWrapper Translations
        {
            get { return (MELTAZA.ELNOREN.Data.ITranslationsBindableWrapper)this.GetValue(TranslationsProperty); }
            set { this.SetValue(TranslationsProperty, value); }
        }


        #endregion

        /* Image functions & Event Handler */
        internal static ImageSource GetImageSourceFromResource(string psAssemblyName, string psResourceName)
        {
            // Joins the assembly name and resource path into an application pack URI of the form
            // assembly;component/path and loads it as a bitmap frame.
            return BitmapFrame.Create(new Uri(@"pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Styles the image panel by level. Information shows neither icon on pale turquoise,
        /// Notice shows the white icon with white text on blue, and Caution, Warning and Danger
        /// show the black icon on yellow, orange or red. The default case, which Other reaches,
        /// changes nothing.
        /// </summary>
        private void AssignImgcollectionAccordingToLevel(SafetyLevel level)
        {
            switch (level)
            {
                case SafetyLevel.Information:
                    imgIconWhite.Visibility = System.Windows.Visibility.Hidden;
                    imgIconBlack.Visibility = System.Windows.Visibility.Hidden;
                    // The panel takes a real Brush here, unlike the window's BackgroundColour
                    // string property.
                    imgCollection.Background = System.Windows.Media.Brushes.PaleTurquoise;
                    // Declared in the first case but scoped to the whole switch block, so the
                    // later cases reuse it. Each GetTranslation call assigns it through its out
                    // parameter before it is read.
                    bool Translated;
                    imgText.Text = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Information, out Translated);
                    // When the translation source reports no translation, the English level name
                    // replaces whatever text it returned.
                    if (Translated == false)
                        imgText.Text = "INFORMATION";
                    imgText.FontSize = 14;
                    break;
                case SafetyLevel.Notice:
                    imgIconWhite.Visibility = System.Windows.Visibility.Visible;
                    imgIconBlack.Visibility = System.Windows.Visibility.Hidden;
                    imgCollection.Background = System.Windows.Media.Brushes.Blue;
                    imgText.Text = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Notice, out Translated);
                    if (Translated == false)
                        imgText.Text = "NOTICE";
                    // Only Notice changes the text colour; the other levels keep whatever
                    // foreground imgText already has.
                    imgText.Foreground = System.Windows.Media.Brushes.White;
                    imgText.FontSize = 14;
                    break;
                case SafetyLevel.Caution:
                    imgIconWhite.Visibility = System.Windows.Visibility.Hidden;
                    imgIconBlack.Visibility = System.Windows.Visibility.Visible;
                    imgCollection.Background = System.Windows.Media.Brushes.Yellow;
                    imgText.Text = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Caution, out Translated);
                    if (Translated == false)
                        imgText.Text = "CAUTION";
                    imgText.FontSize = 14;
                    break;
                case SafetyLevel.Warning:
                    imgIconWhite.Visibility = System.Windows.Visibility.Hidden;
                    imgIconBlack.Visibility = System.Windows.Visibility.Visible;
                    imgCollection.Background = System.Windows.Media.Brushes.Orange;
                    imgText.Text = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Warning, out Translated);
                    if (Translated == false)
                        imgText.Text = "WARNING";
                    imgText.FontSize = 14;
                    break;
                case SafetyLevel.Danger:
                    imgIconWhite.Visibility = System.Windows.Visibility.Hidden;
                    imgIconBlack.Visibility = System.Windows.Visibility.Visible;
                    imgCollection.Background = System.Windows.Media.Brushes.Red;
                    imgText.Text = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Danger, out Translated);
                    if (Translated == false)
                        imgText.Text = "DANGER";
                    imgText.FontSize = 14;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Uses the same translation codes and English fallbacks as the image panel label, so the
        /// title and the label show the same word. Other gets a literal placeholder that is never
        /// translated.
        /// </summary>
        private void SetWindowHeaderText(SafetyLevel level)
        {
            switch (level)
            {
                case SafetyLevel.Information:
                    bool Translated;
                    WindowTitle = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Information, out Translated);
                    if (Translated == false)
                        WindowTitle = "INFORMATION";
                    break;
                case SafetyLevel.Notice:
                    WindowTitle = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Notice, out Translated);
                    if (Translated == false)
                        WindowTitle = "NOTICE";
                    break;
                case SafetyLevel.Caution:
                    WindowTitle = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Caution, out Translated);
                    if (Translated == false)
                        WindowTitle = "CAUTION";
                    break;
                case SafetyLevel.Warning:
                    WindowTitle = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Warning, out Translated);
                    if (Translated == false)
                        WindowTitle = "WARNING";
                    break;
                case SafetyLevel.Danger:
                    WindowTitle = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Danger, out Translated);
                    if (Translated == false)
                        WindowTitle = "DANGER";
                    break;
                case SafetyLevel.Other:
                    WindowTitle = "...";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Information and Notice get an empty icon message. Caution, Warning and Danger each have
        /// their own translation code and an English fallback describing a rising risk, and Other
        /// gets the placeholder.
        /// </summary>
        private void SetIconMessage(SafetyLevel level)
        {
            switch (level)
            {
                case SafetyLevel.Information:                    
                    IconMessage = "";
                    break;
                case SafetyLevel.Notice:
                    IconMessage = "";
                    break;
                case SafetyLevel.Caution:
                    bool translated;
                    IconMessage = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Caution_IconMessage, out translated);
                    if (translated == false)
                        IconMessage = "Warnings regarding possible risks of accident or injury";
                    break;
                case SafetyLevel.Warning:
                    IconMessage = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Warning_IconMessage, out translated);
                    if (translated == false)
                        IconMessage = "Warnings regarding possible risks of severe accident or injury";
                    break;
                case SafetyLevel.Danger:
                    IconMessage = Translations.GetTranslation((int)StringCode.SCMSafetyLevel_Danger_IconMessage, out translated);
                    if (translated == false)
                        IconMessage = "Warnings regarding directly impending risks of severe accident or injury that may lead to death";
                    break;
                case SafetyLevel.Other:
                    IconMessage = "...";
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Groups the levels into three colours: light blue for Information and Notice, papaya whip
        /// for Caution, Warning and Danger, and light slate grey for Other.
        /// </summary>
        private void SetBackgroundColour(SafetyLevel level)
        {
            switch (level)
            {
                case SafetyLevel.Information:
                    BackgroundColour = Brushes.LightBlue.ToString();

                    break;
                case SafetyLevel.Notice:
                    BackgroundColour = Brushes.LightBlue.ToString();
                    break;
                case SafetyLevel.Caution:
                    BackgroundColour = Brushes.PapayaWhip.ToString();
                    break;
                case SafetyLevel.Warning:
                    BackgroundColour = Brushes.PapayaWhip.ToString();
                    break;
                case SafetyLevel.Danger:
                    BackgroundColour = Brushes.PapayaWhip.ToString();
                    break;
                case SafetyLevel.Other:
                    BackgroundColour = Brushes.LightSlateGray.ToString();
                    break;
                default:
                    break;
            }

        }


        #region Event Handlers

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // On a window shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true. The Cancel handler below returns false the same way.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion

    }
}
