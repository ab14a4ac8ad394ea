namespace MELTAZA.ELNOREN.Data
{
    using System.Windows;

    /// <summary>
    /// Asks for the password of a SQL Server Compact database.
    /// </summary>
    public partial class CEPassword : Window
    {
        public CEPassword()
        {
            InitializeComponent();
        }

        public string PassWord
        {
            get { return BoxPassword.Password; }
            set { BoxPassword.Password = value; }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
