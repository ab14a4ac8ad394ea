using System.Collections.Generic;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Extensions;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// The resource dialogs ResourceWin can show.
    /// </summary>
    public enum ResourceDlgs
    {
        Room,
        Car
    }

    /// <summary>
    /// Base of the resource dialogs: they fill themselves from the calendar manager once it is set.
    /// </summary>
    public class UCtrlBase : UserControl
    {
        private CalManager calendarManager;

        public CalManager CalendarManager
        {
            get
            {
                return this.calendarManager;
            }
            set
            {
                this.calendarManager = value;
                if (value != null)
                    this.Initialize();
            }
        }

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// The companies of the site, as viewable items, for the company choice.
        /// </summary>
        protected IList<IViewableItem> CompanyListDataContext()
        {
            List<IViewableItem> companies = new List<IViewableItem>();
            IList<IInformationItem> companyItems = new List<IInformationItem>();
            if (this.CalendarManager.CompaniesRootItem != null)
                CalTools.FindCompaniesFromSite(this.CalendarManager.CompaniesRootItem, companyItems);
            else
                CalTools.FindMatchingItems(this.CalendarManager.CompanyType, companyItems);
            foreach (IInformationItem companyItem in companyItems)
            {
                IViewableItem company = CalResource.ViewableItem(companyItem);
                if (company != null)
                    companies.Add(company);
            }
            return companies;
        }

        /// <summary>
        /// Where a new resource goes: the calendar's resource item (SiteSettings\CalResources, the
        /// one CalManager lists rooms and cars from), once a company is chosen; null before.
        /// </summary>
        protected IInformationItem ParentItem(ComboBox companies)
        {
            if (companies.SelectedItem == null)
                return null;
            IInformationItem siteSettings = this.CalendarManager.InfoManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
            return siteSettings != null ? siteSettings.GetItem("CalResources", CalTypes.CalResources.Name, false) : null;
        }

        /// <summary>
        /// The manager's own registration of the given type, registered first when it has none.
        /// </summary>
        protected static IInformationItemType TypeFromInformationManager(IInformationManager im, IInformationItemType type)
        {
            IInformationItemType registered = im.InformationTypeProvider.GetInformationItemType(type.Guid);
            if (registered == null)
                registered = im.InformationTypeProvider.AddInformationItemType(type.Guid, type.Name);
            return registered;
        }
    }
}
