using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalnoLio
{
    /// <summary>
    /// Логика взаимодействия для TorviLia.xaml
    /// </summary>
    public partial class TorviLia : Window
    {
        public TorviLia()
        {
            InitializeComponent();
        }

        public TorviLia(string message)
            : this()
        {
            // Safe only because this() has already run InitializeComponent; before that,
            // TextMessage is null.
            TextMessage.Text = message;
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Call on the UI thread, since WPF windows reject access from other threads.
        /// </summary>
        public void CloseWindow()
        {
            Close();
        }
    }
}
