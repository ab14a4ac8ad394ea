/*
 * Asks yes or no about an item in conflict. It shows the item through a data-bound text element
 * and, in a list, the appointments already using it. The answer is returned only through
 * DialogResult.
 */
using System;
using System.Collections.Generic;

using System.Windows;

using MELTAZA.ELNOREN.Extensions;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Interaction logic for WinResourceConflict.xaml
    /// </summary>
    public partial class WinResourceConflict : Window
    {
        public WinResourceConflict()
        {
            InitializeComponent();
        }

        public WinResourceConflict(CalViewableItem usedItem, List<CalAppointment> appointmentsWithResources) : this()
        {
            // The template's bindings resolve against usedItem, and the list shows one entry for
            // each appointment passed in.
            TextUsedItem.DataContext = usedItem;
            lbItemUsers.ItemsSource = appointmentsWithResources;
        }

        public event EventHandler<CalTranslationEventArgs> RequestTranslation;

        /// <summary>
        /// No Close call follows, because setting DialogResult on a window opened with ShowDialog
        /// closes it.
        /// </summary>
        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Returns defaultText unless a RequestTranslation handler replaces args.Text.
        /// </summary>
        private string OnRequestTranslation(int textID, string defaultText)
        {
            string translation = defaultText;

            if (RequestTranslation != null)
            {
                CalTranslationEventArgs args = new CalTranslationEventArgs(textID, defaultText);
                RequestTranslation(this, args);
                translation = args.Text;
            }
            return translation;
        }
    }
}
