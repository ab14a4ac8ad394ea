/*
 * Shows a message window whose buttons come from the supplied IUserMessages and records which
 * button closed it. Messages must be set before InitializeComponent, because OnInitialized builds
 * the buttons from it once the XAML, including pnlButtons, has been loaded. Without custom
 * buttons, a single OK button is added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    public partial class StandardMessageBox : Window
    {
        public IUserMessages Messages
        {
            get { return (IUserMessages) GetValue(MessagesProperty); }
            set { SetValue(MessagesProperty, value); }
        }

        public static readonly DependencyProperty MessagesProperty =
            DependencyProperty.Register("Messages", typeof(IUserMessages),
            typeof(StandardMessageBox));

        /// <summary>
        /// Holds the Key of the clicked button. It stays null if the window is closed any other
        /// way.
        /// </summary>
        public string ButtonClicked { get; set; }

        public StandardMessageBox(IUserMessages messages)
        {
            Messages = messages;
            InitializeComponent();
        }


        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            InitialiseButtons();
        }

        private void InitialiseButtons()
        {
            if (Messages != null && Messages.HasCustomButtons)
            {
                // Buttons are added to the panel in the order SortedButtons yields them.
                foreach (IUserMessageBoxButton customButton in Messages.SortedButtons)
                {
                    CreateButton(customButton.Key, customButton.DisplayText);
                }
            }
            else
            {
                CreateButton("OK","OK");
            }
        }

        private void CreateButton(string key, string displayText)
        {
            // The key travels in Tag and is read back in the click handler; the display text is
            // what the user sees.
            Button newButton = new Button { Tag = key, Content = displayText };
            newButton.Click += newButton_Click;
            pnlButtons.Children.Add(newButton);
        }

        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            Button source = (Button) sender;
            ButtonClicked = source.Tag as string;
            Close();
        }
    }
}
