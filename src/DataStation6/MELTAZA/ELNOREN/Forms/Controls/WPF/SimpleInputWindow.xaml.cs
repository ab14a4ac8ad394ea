using System.Windows;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Asks for one line of text: Description says what, Entry holds the text (given and typed);
    /// ShowDialog is true when confirmed with OK.
    /// </summary>
    public partial class SimpleInputWindow : Window
    {
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(SimpleInputWindow));

        public static readonly DependencyProperty EntryProperty = DependencyProperty.Register("Entry", typeof(string), typeof(SimpleInputWindow));

        public SimpleInputWindow()
        {
            InitializeComponent();
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public string Entry
        {
            get { return (string)GetValue(EntryProperty); }
            set { SetValue(EntryProperty, value); }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
