/*
 * Shows a prepared email and reports through DialogResult whether the user chose send (true) or
 * cancel (false). The recipient and subject go into Content properties, while the sender and body
 * go into Text properties; EmailSender reads the sender field back after the dialog closes.
 * Captions are localised by raising RequestTranslation with a text id and an English default.
 * Initialise must therefore run after handlers are attached, or the defaults stay.
 */
using System;
using System.Windows;

using MindFusion.Scheduling;

using MELTAZA.ELNOREN.Extensions;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Interaction logic for WinEmail.xaml
    /// </summary>
    public partial class WinEmail : Window
    {
        public WinEmail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// appointment must not be null, because its Subject is read to fill the subject field.
        /// </summary>
        public WinEmail(string toAddress, string fromAddress, string body
            , CalAppointment appointment) : this()
        {
            txtToAddress.Content = toAddress;
            txtFromAddress.Text = fromAddress;
            txtSubject.Content = appointment.Subject;
            txtBody.Text = body;
        }

        public event EventHandler<CalTranslationEventArgs> RequestTranslation;

        public string EmailSender
        {
            get { return txtFromAddress.Text; }
        }

        public void Initialise()
        {
            ButtonCancel.Content = OnRequestTranslation(61, "cancel");
            lblSend.Content = OnRequestTranslation(136, "send");
            lblFrom.Content = OnRequestTranslation(137, "from");
            lblTo.Content = OnRequestTranslation(138, "to");
            lblSubject.Content = OnRequestTranslation(139, "subject");

            Title = string.Empty;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonSend_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// With no subscriber the default text is returned unchanged. Otherwise the method returns
        /// whatever args.Text holds after every handler has run, so a later handler can overwrite
        /// an earlier one.
        /// </summary>
        private string OnRequestTranslation(int textId, string defaultText)
        {
            string translation = defaultText;

            if (RequestTranslation != null)
            {
                var args = new CalTranslationEventArgs(textId, defaultText);
                RequestTranslation(this, args);
                translation = args.Text;
            }
            return translation;
        }
    }
}
