using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.DSSearch
{
    /// <summary>
    /// Base of the search result rows. The static part holds the search options the search
    /// control sets before each search (site, company, language, translations, deceased and
    /// closed filters, time period) and the checks the providers share.
    /// </summary>
    public class SearchProvider
    {
        public static IInformationItem SiteRootItem { get; set; }
        public static IInformationItem RelatedCompanyItem { get; set; }
        public static string LanguageOB { get; set; }
        public static ITranslationsBindableWrapper Translations { get; set; }
        public static ITranslationsBindableWrapper ProvidedTranslationHandler { get; set; }
        public static bool? IncludeDeceasedPatients { get; set; }
        public static bool? IncludeClosedJobs { get; set; }
        public static DateTime? FromDate { get; set; }
        public static DateTime? ToDate { get; set; }

        /// <summary>ID of the site settings item (below the site root) and its type name.</summary>
        protected const string SiteSettings = "SiteSettings";
        protected const string SiteLocalisationSettings = "SiteLocalisationSettings";

        public IInformationItem InformationItem { get; set; }

        public SearchProvider()
        {
        }

        protected T PropertyValue<T>(string propertyName)
        {
            return PropertyValue<T>(InformationItem, propertyName);
        }

        protected static T PropertyValue<T>(IInformationItem item, string propertyName)
        {
            T result = default(T);
            if (item != null)
            {
                object value = item.GetValue(propertyName);
                if (value is T)
                    result = (T)value;
                else if (value != null && typeof(T) == typeof(string))
                    result = (T)(object)value.ToString();
            }
            return result;
        }

        public static bool StrEq(string s1, string s2)
        {
            return string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>Joins non-empty parts with ", ".</summary>
        protected static string AppendString(string text, string addition)
        {
            if (string.IsNullOrEmpty(addition))
                return text;
            if (string.IsNullOrEmpty(text))
                return addition;
            return text + ", " + addition;
        }

        protected static string GetTranslation(int textID, string defaultText)
        {
            if (Translations != null && textID >= 0)
                return Translations[textID, defaultText].Text;
            return defaultText;
        }

        /// <summary>
        /// True when the item lies below the site root; with no site root every item counts.
        /// </summary>
        public static bool ItemIsMemberOfSite(IInformationItem item)
        {
            if (item == null)
                return false;
            if (SiteRootItem == null)
                return true;
            for (IInformationItem each = item; each != null; each = each.Parent)
            {
                if (each.Guid == SiteRootItem.Guid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when no period is set, or the item's DateCreated lies in it (the end date counts
        /// as the whole day). An item without DateCreated is outside any set period.
        /// </summary>
        public static bool ItemIncludedInTimePeriod(IInformationItem item)
        {
            if (!FromDate.HasValue && !ToDate.HasValue)
                return true;
            if (item == null)
                return false;
            DateTime created = item.GetValueAsDateTime("DateCreated", DateTime.MinValue);
            if (created == DateTime.MinValue)
                return false;
            if (FromDate.HasValue && created < FromDate.Value.Date)
                return false;
            if (ToDate.HasValue && created >= ToDate.Value.Date.AddDays(1))
                return false;
            return true;
        }

        /// <summary>True when the item's patient (the item itself or an ancestor) is deceased.</summary>
        public static bool PatientIsDeceased(IInformationItem item)
        {
            IInformationItem patient = SelfOrAncestor(item, "Patient");
            return patient != null && patient.GetValueAsBool("Deceased");
        }

        /// <summary>
        /// True when the item's job (the item itself or an ancestor) is closed and closed jobs are
        /// not asked for.
        /// </summary>
        public static bool JobIsClosed(IInformationItem item)
        {
            if (IncludeClosedJobs == true)
                return false;
            IInformationItem job = SelfOrAncestor(item, "Job");
            if (job == null)
                return false;
            if (job.GetValueAsBool("IsClosed"))
                return true;
            IList<IInformationItem> status = job.FindMatchingItems("Status", "Status");
            return status != null && status.Count > 0 && status[0].GetValueAsBool("IsClosed");
        }

        public static bool ItemIsDeleted(IInformationItem item)
        {
            return item == null || item.IsDeleted;
        }

        private static IInformationItem SelfOrAncestor(IInformationItem item, string typeName)
        {
            if (item == null)
                return null;
            if (item.ItemType != null && StrEq(item.ItemType.Name, typeName))
                return item;
            return item.FindAncestorOfType(typeName);
        }

        /// <summary>
        /// True when the item's ID or one of its property values contains the text, ignoring
        /// case. An empty text matches every item.
        /// </summary>
        public static bool ItemContainsText(IInformationItem item, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return true;
            if (item == null)
                return false;
            if (StringUtilities.Contains(item.ID, searchText, StringComparison.OrdinalIgnoreCase))
                return true;
            foreach (string name in item.Properties.Keys)
            {
                if (ItemContainsText(item, name, searchText))
                    return true;
            }
            return false;
        }

        /// <summary>True when the named property's value contains the text, ignoring case.</summary>
        public static bool ItemContainsText(IInformationItem item, string propertyName, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return true;
            object value = item == null ? null : item.GetValue(propertyName);
            string text = value as string ?? (value is Guid || value is int || value is double ? value.ToString() : null);
            return text != null && StringUtilities.Contains(text, searchText, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A category's caption in the search language, else in English, else its ID; empty for
        /// no item.
        /// </summary>
        protected static string GetDisplayName(IInformationItem categoryItem)
        {
            if (categoryItem == null)
                return string.Empty;
            if (categoryItem.Properties.ContainsKey("DisplayName_" + LanguageOB))
                return categoryItem.GetValueAsString("DisplayName_" + LanguageOB);
            if (categoryItem.Properties.ContainsKey("DisplayName_English"))
                return categoryItem.GetValueAsString("DisplayName_English");
            return categoryItem.ID;
        }

        /// <summary>
        /// The caption of the note category with this CategoryGUID, looked up under the General,
        /// Job and Device note categories of the site; empty when there is none.
        /// </summary>
        protected static string FindNoteCategory(Guid categoryGuid)
        {
            IInformationItem root = InformationManager.GetInstance().SiteRootItem;
            IInformationItem settings = root == null ? null : root.GetItem(SiteSettings, SiteLocalisationSettings, false);
            if (settings == null || categoryGuid == Guid.Empty)
                return string.Empty;
            foreach (string group in new[] { "General Notes", "Job Notes", "Device Notes" })
            {
                IInformationItem groupItem = settings.GetItemByPath("SiteLocalisationSettings:Categories\\Categories:" + group);
                if (groupItem == null)
                    continue;
                foreach (IInformationItem category in groupItem.FindMatchingItems(null, "Category", false))
                {
                    if (category.GetValueAsGuid("CategoryGUID", Guid.Empty) == categoryGuid)
                        return GetDisplayName(category);
                }
            }
            return string.Empty;
        }

        /// <summary>All items of the type in the data layer's database that belong to the site.</summary>
        protected static IList<IInformationItem> MatchingItems(string itemType, IDataLayer dataLayer)
        {
            List<IInformationItem> result = new List<IInformationItem>();
            foreach (IInformationItem item in SearchTools.MatchingItems(dataLayer, itemType, string.Empty, 0, false).Values)
            {
                if (ItemIsMemberOfSite(item))
                    result.Add(item);
            }
            return result;
        }

        /// <summary>The users of the site (SiteSettings\Users), for the "signed by" choices.</summary>
        public static ObservableCollection<IInformationItem> PopulateUsers()
        {
            ObservableCollection<IInformationItem> users = new ObservableCollection<IInformationItem>();
            IInformationItem usersItem = SiteRootItem == null ? null
                : SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\Users:Users", false);
            if (usersItem != null)
            {
                foreach (IInformationItem user in usersItem.FindMatchingItems(null, "User", false))
                    users.Add(user);
            }
            return users;
        }
    }
}
