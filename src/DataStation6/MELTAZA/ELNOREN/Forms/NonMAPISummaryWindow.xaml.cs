/*
 * A WPF window holding an order, a translations wrapper and a file path as dependency properties,
 * which data binding can target. Its single click handler opens the folder that contains that
 * file.
 */
using MELTAZA.ELNOREN.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace MELTAZA.ELNOREN.Forms
{
    /// <summary>
    /// Interaction logic for NonMAPISummaryWindow.xaml
    /// </summary>
    public partial class NonMAPISummaryWindow : Window
    {
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(IOrder), typeof(NonMAPISummaryWindow));
        protected static readonly DependencyProperty TranslationsProperty = DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(NonMAPISummaryWindow));
        public static readonly DependencyProperty FilenameProperty = DependencyProperty.Register("Filename", typeof(string), typeof(NonMAPISummaryWindow));

        public IOrder Order
        {
            // Each CLR wrapper reads and writes only through GetValue/SetValue, so values supplied
            // by bindings and values set in code are the same.
            get { return (IOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public ITranslationsBindableWrapper Translations
        {
            get { return (ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }

        public string Filename
        {
            get { return (string)GetValue(FilenameProperty); }
            set { SetValue(FilenameProperty, value); }
        }

        public NonMAPISummaryWindow()
        {
            InitializeComponent();
        }

        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // A path such as C:\out\order.pdf yields C:\out; a null Filename yields null and a
            // bare name yields an empty string, both stopped by the check below.
            var folder = System.IO.Path.GetDirectoryName(Filename);
            if (!String.IsNullOrEmpty(folder) && System.IO.Directory.Exists(folder))
            {
                // Reached only when the folder exists, so a missing directory makes the click do
                // nothing.
                System.Diagnostics.Process.Start(folder);
            }
        }
    }
}
