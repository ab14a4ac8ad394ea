/*
 * A user control that shows two lines of text for a printed search: the search options and the
 * time period. Each setter writes its text and collapses that line when the value is null or
 * empty, so a missing value leaves no blank row in the printout.
 */
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;

namespace DSSearchPrint
{
    /// <summary>
    /// The constructor of the DSSearchOptions takes one parameter of type ITranslationsBindableWrapper. 
    /// </summary>
    public partial class DSSearchOptions : UserControl
    {
        public DSSearchOptions()
        {
            InitializeComponent();
        }

        public DSSearchOptions(ITranslationsBindableWrapper translations) : this() { }

        public string SearchOptionsText
        {
            get { return searchOptionsText.Text; }
            set { searchOptionsText.Text = value;
            if (string.IsNullOrEmpty(value))
                searchOptionsText.Visibility = Visibility.Collapsed; }
        }

        public string TimePeriodText
        {
            get { return timePeriodText.Text; }
            set { timePeriodText.Text = value;

            if (string.IsNullOrEmpty(value))
                timePeriodText.Visibility = Visibility.Collapsed; }
        }
    }
}
