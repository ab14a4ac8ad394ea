/*
 * Searches companies under the site's "Companies:Companies" container by company text, by address,
 * or by any other company property named in the field's TableName, and wraps each hit as a result
 * row. SearchItem dispatches on TableName to one of three search methods, which all get their
 * candidates from CollectCompanyItems. Rows from the address search point InformationItem at the
 * parent company and keep the address item for Address to format. Company rows show an empty
 * address, and CompanySearchResultGridColumns adds the address column only for the address field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class SearchCompany : SearchProvider
    {
        /// <summary>
        /// Built on the first call to SearchFields and then shared: every caller gets the same list
        /// instance, so changes made to it are seen by later calls.
        /// </summary>
        private static IList<SearchFieldItem> searchFieldItemList;
        /// <summary>
        /// Set only when the row was built from a non-company item, such as an address; null for
        /// company rows.
        /// </summary>
        private readonly Data.IInformationItem addressItem;

        public string CompanyFullName
        {
            get
            {
                return this.PropertyValue<string>("Name");
            }
        }

        public string Address
        {
            get
            {
                return BuildAddressString();
            }
        }

        /// <summary>
        /// For address rows this is the company's Guid, since InformationItem holds the address's
        /// parent; Guid.Empty when no item is set.
        /// </summary>
        public Guid InformationItemGUID
        {
            get
            {
                Guid itemGUID = Guid.Empty;
                if (InformationItem != null)
                {
                    itemGUID = InformationItem.Guid;
                }
                return itemGUID;
            }
        }

        /// <summary>
        /// Headers are fixed English text, not translated, and the binding paths must match this
        /// class's property names.
        /// </summary>
        public static void CompanySearchResultGridColumns(DataGrid grid, SearchFieldItem searchItem)
        {
            grid.Columns.Clear();

            if (StrEq(searchItem.TableName, "CompanyAddresses") == true)
            {
                DataGridTextColumn col = new DataGridTextColumn
                {
                    Header = "Company Name",
                    Binding = new Binding("CompanyFullName")
                };
                grid.Columns.Add(col);
                col = new DataGridTextColumn
                {
                    Header = "Address",
                    Binding = new Binding("Address")
                };
                grid.Columns.Add(col);
            }
            else
            {
                DataGridTextColumn col = new DataGridTextColumn
                {
                    Header = "Company Name",
                    Binding = new Binding("CompanyFullName")
                };
                grid.Columns.Add(col);
            }
        }

        /// <summary>
        /// Returns the first cached entry, "Company name".
        /// </summary>
        public static SearchFieldItem DefaultSearchField()
        {
            IList<SearchFieldItem> siList =  SearchFields();
            return siList[0];
        }

        public static IList<SearchFieldItem> SearchFields()
        {
            if (searchFieldItemList == null)
            {
                searchFieldItemList = new List<SearchFieldItem>();
                SearchFieldItem item = new SearchFieldItem("Company name", 20002, "System.String", "Company");
                searchFieldItemList.Add(item);
                item = new SearchFieldItem("Company address", 20004, "System.String", "CompanyAddresses");
                searchFieldItemList.Add(item);
            }
            return searchFieldItemList;
        }

        /// <summary>
        /// Any TableName other than "Company" or "CompanyAddresses" is used as a company property
        /// key. Callers must handle null: the name and address searches return null when the
        /// container is missing or empty, while the property search returns an empty list.
        /// </summary>
        public static List<SearchCompany> SearchItem(SearchFieldItem searchFild, string searchText)
        {
            List<SearchCompany> resultList = null;
            if (StrEq(searchFild.TableName, "Company"))
            {
                resultList = SearchCompanyItems(searchText);
            }
            else if (StrEq(searchFild.TableName, "CompanyAddresses"))
            {
                resultList = SearchCompanyAddressItems(searchText);
            }
            else
            {
                resultList = SearchCompanyCustomField(searchFild, searchText);
            }

            return resultList;
        }

        /// <summary>
        /// Only string property values can match, because the as-cast gives null for other types
        /// and empty values are skipped. With no search text, every company in the site is kept,
        /// including those lacking the property.
        /// </summary>
        private static List<SearchCompany> SearchCompanyCustomField(SearchFieldItem searchField, string searchText)
        {
            List<SearchCompany> resultList = new List<SearchCompany>();

            var foundCompanies = CollectCompanyItems("Company");

            if (foundCompanies != null)
            {
                foreach (Data.IInformationItem companyItem in foundCompanies)
                {
                    if (ItemIsMemberOfSite(companyItem))
                    {
                        if (!string.IsNullOrEmpty(searchText))
                        {
                            if (companyItem.Properties.ContainsKey(searchField.TableName))
                            {
                                var res = companyItem.Properties[searchField.TableName].Value as string;
                                if (!string.IsNullOrEmpty(res) && res.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                                {
                                    SearchCompany item = new SearchCompany(companyItem);
                                    resultList.Add(item);
                                }
                            }
                        }
                        else
                        {
                            SearchCompany item = new SearchCompany(companyItem);
                            resultList.Add(item);
                        }
                    }
                }
            }


            return resultList;
        }

        /// <summary>
        /// Returns null when the container path does not resolve; otherwise it returns the items of
        /// the given type found under that container.
        /// </summary>
        private static IList<Data.IInformationItem> CollectCompanyItems(string itemType)
        {
            IList<Data.IInformationItem> containerItems = null;
            Data.IInformationItem companyContainer = Data.InformationManager.GetInstance().SiteRootItem.GetItemByPath("Companies:Companies", false);
            if (companyContainer != null)
            {
                containerItems = companyContainer.FindMatchingItems(null, itemType, true);
            }

            return containerItems;
        }

        private static List<SearchCompany> SearchCompanyAddressItems(string searchText)
        {
            List<SearchCompany> resultList = null;
            IList<Data.IInformationItem> containerItems;
            containerItems = CollectCompanyItems("Address");
            if (containerItems != null)
            {
                if (containerItems.Count > 0)
                {
                    resultList = new List<SearchCompany>();
                    foreach (Data.IInformationItem addressItem in containerItems)
                    {
                        // Keeps only addresses whose direct parent's type is named "Company", so
                        // addresses under other item types are dropped; each row is built from the
                        // address itself.
                        if (StrEq(addressItem.Parent.ItemType.Name, "Company") &&
                              ItemIncludedInTimePeriod(addressItem) &&
                              ItemContainsText(addressItem, searchText))
                        {
                            SearchCompany item = new SearchCompany(addressItem);
                            resultList.Add(item);
                        }
                    }
                }
            }

            return resultList;
        }

        private static List<SearchCompany> SearchCompanyItems(string searchText)
        {
            List<SearchCompany> resultList = null;
            IList<Data.IInformationItem> containerItems;
            containerItems = CollectCompanyItems("Company");
            if (containerItems != null)
            {
                if (containerItems.Count > 0)
                {
                    resultList = new List<SearchCompany>();
                    foreach (Data.IInformationItem item in containerItems)
                    {
                        // Company rows are filtered only by ItemIncludedInTimePeriod and
                        // ItemContainsText.
                        if (ItemIncludedInTimePeriod(item) && ItemContainsText(item, searchText))
                        {
                            SearchCompany company = new SearchCompany(item);
                            resultList.Add(company);
                        }
                    }
                }
            }

            return resultList;
        }

        public SearchCompany()
        {
        }

        /// <summary>
        /// A "Company" item becomes the row's item. Any other item is taken as an address: its
        /// parent becomes the row's company, and the item itself feeds Address.
        /// </summary>
        public SearchCompany(Data.IInformationItem item)
        {
            if (StrEq(item.ItemType.Name, "Company") == true)
            {
                InformationItem = item;
            }
            else
            {
                InformationItem = item.Parent;
                this.addressItem = item;
            }
        }

        /// <summary>
        /// Appends the six address parts in a fixed order, city first and country last, through
        /// AppendString; the result is empty for company rows.
        /// </summary>
        private String BuildAddressString()
        {
            string address = string.Empty;
            if (addressItem != null)
            {
                address = AppendString(address, PropertyValue<string>(this.addressItem, "City"));
                address = AppendString(address, PropertyValue<string>(this.addressItem, "ContactName"));
                address = AppendString(address, PropertyValue<string>(this.addressItem, "AddressLine1"));
                address = AppendString(address, PropertyValue<string>(this.addressItem, "StateCounty"));
                address = AppendString(address, PropertyValue<string>(this.addressItem, "PostcodeZIP"));
                address = AppendString(address, PropertyValue<string>(this.addressItem, "Country"));
            }
            return address;
        }
    }
}
