using System.Windows;
using MELTAZA.ELNOREN.Data;
using OrderingFormEditor;

namespace MELTAZA.ELNOREN.Forms
{
    /// <summary>
    /// Shows the e-mail reply for an order so the user can change the address and text before it is
    /// handed to the mail program.
    /// </summary>
    public partial class EmailReplyWindow : Window
    {
        private EmailReplyObject reply;

        public ITranslationsBindableWrapper Translations { get; set; }

        public EmailReplyWindow()
        {
            InitializeComponent();
        }

        public void InitialiseWindow(EmailReplyRequestType replyType, IInformationManager informationManager, IOrder order)
        {
            reply = MELTAZA.ELNOREN.Editors.EmailReply.CreateReply(replyType, informationManager, order);
            txtTo.Text = reply.EmailAddress;
            txtOrder.Text = reply.OrderID;
            txtNote.Text = reply.Note;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            reply.EmailAddress = txtTo.Text;
            reply.Note = txtNote.Text;
            if (OrderSending.EmailReply(reply, Translations))
            {
                DialogResult = true;
            }
        }
    }
}
