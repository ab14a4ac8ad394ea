/*
 * WPF window that shows a message and closes when a control is double-clicked or when other code
 * calls CloseWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalnoLio
{
    /// <summary>
    /// Логика взаимодействия для WaitWindow.xaml
    /// </summary>
    public partial class WaitWindow : Window
    {
        public WaitWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent creates TextMessage
        /// before the message is assigned.
        /// </summary>
        public WaitWindow(string message)
            : this()
        {
            TextMessage.Text = message;
        }

        /// <summary>
        /// Lets the user dismiss the window with a double-click.
        /// </summary>
        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        public void CloseWindow()
        {
            Close();
        }
    }
}
