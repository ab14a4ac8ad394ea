using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// Asks which of the languages that every editor of a job type supports should be used.
    /// </summary>
    public class LanguageSelectionWindow : Window
    {
        private readonly TextBlock txtDescription = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 320, Margin = new Thickness(0, 0, 0, 8) };
        private readonly Label lblLanguage = new Label();
        private readonly ComboBox cboLanguage = new ComboBox { MinWidth = 200 };
        private readonly Button btnOK = new Button { IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };

        public LanguageSelectionWindow(IList<string> supportedLanguages)
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            cboLanguage.ItemsSource = supportedLanguages;
            cboLanguage.SelectedItem = supportedLanguages == null ? null : supportedLanguages.FirstOrDefault();
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement element in new UIElement[] { txtDescription, lblLanguage, cboLanguage, btnOK })
                panel.Children.Add(element);
            Content = panel;
            btnOK.Click += (s, e) => { if (SelectedLanguage != null) DialogResult = true; };
        }

        public string SelectedLanguage
        {
            get { return cboLanguage.SelectedItem as string; }
        }

        public void SetLabelText(string title, string languageLabel, string ok, string description)
        {
            Title = title;
            lblLanguage.Content = languageLabel;
            btnOK.Content = ok;
            txtDescription.Text = description;
        }
    }
}
