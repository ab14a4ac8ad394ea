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
        /// The information item of the company chosen in the combo box, or null.
        /// </summary>
        protected static IInformationItem ParentItem(ComboBox companies)
        {
            IViewableItem company = companies.SelectedItem as IViewableItem;
            return company != null ? company.InformationItem : null;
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
