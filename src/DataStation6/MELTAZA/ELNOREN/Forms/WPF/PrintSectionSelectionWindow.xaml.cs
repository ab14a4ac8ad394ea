/*
 * Modal dialog showing a caller-supplied list of printable sections; SetText relabels it, and OK
 * and Cancel only set DialogResult to true or false and close.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    public partial class PrintSectionSelectionWindow : Window
    {
        public static readonly DependencyProperty SectionsProperty = DependencyProperty.Register("Sections", typeof(ObservableCollection<IOBPrintableSection>), typeof(PrintSectionSelectionWindow));
        public ObservableCollection<IOBPrintableSection> Sections { get { return (ObservableCollection<IOBPrintableSection>)GetValue(SectionsProperty); } set { SetValue(SectionsProperty, value); } }

        public PrintSectionSelectionWindow(IList<IOBPrintableSection> printableSections)
        {
            // Sections is filled before InitializeComponent so XAML bindings find the collection
            // when the window loads; the elements go into a new collection, so adding or removing
            // items here leaves the caller's list unchanged.
            Sections = new ObservableCollection<IOBPrintableSection>(printableSections);
            InitializeComponent();            
        }

        public void SetText(string title, string message, string ok, string cancel)
        {
            Title = title;
            txtMessage.Text = message;
            btnOK.Content = ok;
            btnCancel.Content = cancel;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }        
    }
}
