/*
 * Modal window that shows privacy-policy text and lets subscribers to the Translation event
 * replace its title and OK label. InitializeAdditional must run after the handlers are attached;
 * otherwise the English defaults stay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MELTAZA.ELNOREN.FeedBackClient;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public partial class PrivacyPolicyWindow : Window
    {
        public event EventHandler<TranslationEventArgs> Translation;
        public PrivacyPolicyWindow()
        {
            InitializeComponent();
        }

        public string PrivacyPolicy
        {
            get { return BlockPrivacyPolicy.Text; }
            set { BlockPrivacyPolicy.Text = value; }
        }

        /// <summary>
        /// Each handler sees the same args, so the text left by the last handler wins; with no
        /// subscribers the default txt is returned unchanged.
        /// </summary>
        private string OnGetTranslation(int id, String txt)
        {
            if (Translation != null)
            {
                TranslationEventArgs params1 = new TranslationEventArgs(id, txt) { Text = txt };
                Translation(this, params1);
                return params1.Text;
            }
            return txt;
        }
        
        public void InitializeAdditional()
        {
            Title = OnGetTranslation((int)TRANSLATION.TITLE_PRIVACY_POLICY, "Privacy Policy");
            TextBlockOk.Text = OnGetTranslation((int)TRANSLATION.BUTTON_OK, "Ok");
        }

        private void PrivacyPolicyWindow_OnInitialized(object sender, EventArgs e)
        {
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog, so no Close call is
            // needed.
            DialogResult = true;
        }
    }
}
