/*
 * A WPF window that lets the user choose a home company from the company items found under the
 * site root. The full constructor first stores the information manager and the preselected guid,
 * because both populate steps read those fields. It then fills CompanyItems, sorted by display
 * string, and sets HomeCompanyItem to the item with that guid. These values are dependency
 * properties on the window itself, so XAML can bind to them. Clicking OK sets DialogResult to
 * true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    public partial class OBHomeCompanySelection : Window
    {
        #region Dependency properties

        public static readonly DependencyProperty CompanyItemsProperty =
            DependencyProperty.Register("CompanyItems", typeof(ObservableCollection<Data.IInformationItem>), typeof(OBHomeCompanySelection));

        public static readonly DependencyProperty HomeCompanyItemProperty =
            DependencyProperty.Register("HomeCompanyItem", typeof(Data.IInformationItem), typeof(OBHomeCompanySelection));

        protected static readonly DependencyProperty TranslationsProperty =
            DependencyProperty.Register("Translations", typeof(Data.ITranslationsBindableWrapper), typeof(OBHomeCompanySelection));
        #endregion

        #region Public properties

        public ObservableCollection<Data.IInformationItem> CompanyItems
        {
            get { return (ObservableCollection<Data.IInformationItem>)GetValue(CompanyItemsProperty); }
            set { SetValue(CompanyItemsProperty, value); }
        }
        public Data.IInformationItem HomeCompanyItem
        {
            get { return (Data.IInformationItem)GetValue(HomeCompanyItemProperty); }
            set { SetValue(HomeCompanyItemProperty, value); }
        }
        protected Data.ITranslationsBindableWrapper Translations
        {
            get { return (Data.ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }
        #endregion

        #region Private fields

        private Data.IInformationManager informationManager;
        private Guid selectedHomeCompanyGuid;
        #endregion

        #region Constructors

        public OBHomeCompanySelection()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window, so they reach CompanyItems,
            // HomeCompanyItem and Translations directly.
            this.DataContext = this;
        }
        /// <summary>
        /// The translations wrapper is assigned before population, so it is in place when the lists
        /// fill.
        /// </summary>
        public OBHomeCompanySelection(Data.IInformationManager informationManager, Guid selectedHomeCompanyGuid, Data.ITranslationsBindableWrapper translations) : this()
        {
            this.informationManager = informationManager;
            this.selectedHomeCompanyGuid = selectedHomeCompanyGuid;
            this.Translations = translations;

            PopulateCandidateHomeCompanies();
            PopulateSelectedHomeCompany();
        }
        /// <summary>
        /// If the manager, the site root or the "Companies" level item is missing, CompanyItems is
        /// never assigned and stays at its default.
        /// </summary>
        private void PopulateCandidateHomeCompanies()
        {
            if (informationManager != null)
            {
                var siteRootItem = informationManager.SiteRootItem;
                if (siteRootItem != null)
                {
                    var companiesLevelItem = ((Data.IInformationItemContainer)siteRootItem).GetItem("Companies", "Companies", false);
                    if (companiesLevelItem != null)
                    {
                        var companyCandidateItems = ((Data.IInformationItemContainer)companiesLevelItem).FindMatchingItems(null, "Company", false);

                        // Candidates are copied into a new observable collection in ascending
                        // SimpleDisplayString order, so the list shows in alphabetical order.
                        CompanyItems = new ObservableCollection<Data.IInformationItem>(companyCandidateItems.OrderBy(x => x.SimpleDisplayString));
                    }
                }
            }
        }
        private void PopulateSelectedHomeCompany()
        {
            // Guid.Empty means there is no preselected company, so HomeCompanyItem is cleared to
            // null rather than looked up.
            if (selectedHomeCompanyGuid != Guid.Empty)
            {
                HomeCompanyItem = informationManager.GetItem(selectedHomeCompanyGuid);
            }
            else
            {
                HomeCompanyItem = null;
            }
        }
        #endregion

        #region Event handlers

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, this closes it and makes that call return true.
            DialogResult = true;
        }
        #endregion
    }
}
