using System.Collections.Generic;
using System.Windows;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms
{
    /// <summary>
    /// Lets the user pick one of the available sites, shown by site name or by server name.
    /// </summary>
    public partial class SiteSelectorWindow : Window
    {
        public SiteSelectorWindow(bool showSiteNames)
        {
            InitializeComponent();
            lstSites.DisplayMemberPath = showSiteNames ? "SiteName" : "ServerName";
        }

        public IList<IOBDBAvailableSite> Sites
        {
            get { return lstSites.ItemsSource as IList<IOBDBAvailableSite>; }
            set { lstSites.ItemsSource = value; }
        }

        public IOBDBAvailableSite SelectedSite
        {
            get { return lstSites.SelectedItem as IOBDBAvailableSite; }
            set { lstSites.SelectedItem = value; }
        }

        public void SetText(string okText, string cancelText, string labelText)
        {
            btnOK.Content = okText;
            btnCancel.Content = cancelText;
            lblSelect.Content = labelText;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedSite != null)
            {
                DialogResult = true;
            }
        }
    }
}
