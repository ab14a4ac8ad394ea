/*
 * Builds patient search results and the list of custom fields a patient search can be run against.
 * SearchFields reads the custom-field definitions stored under the site localisation settings for
 * one custom-field type. Each definition flagged IncludeInFilter becomes a text or drop-down
 * filter item, and each filter item becomes a SearchFieldItem whose TableName is the filter name.
 * SearchItem gathers patient items, keeps those that pass ItemIncluded and, when text is given,
 * those that ItemContainsText matches on that TableName. Each kept item is wrapped in a
 * SearchCustomField, whose properties supply the name, company and address columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Jalroren;

namespace MELTAZA.ELNOREN.DSSearch
{
	public class SearchCustomField : SearchProvider
	{
		public SearchCustomField()
		{

		}
		/// <summary>
		/// Stores the item itself when its type name passes StrEq against "Patient", and otherwise
		/// stores its parent, so a child item resolves to the item above it; the parent's type is
		/// not checked. The item must not be null.
		/// </summary>
		public SearchCustomField( IInformationItem item )
		{
			if ( StrEq( item.ItemType.Name, "Patient" ) )
			{
				InformationItem = item;
			}
			else
			{
				InformationItem = item.Parent;
			}
		}
		/*************************************************************************************************
		 * string address
		 * 
		 *
		*************************************************************************************************/
		public string Address
		{
			get
			{
				return BuildAddressString();
			}
		}

		/*************************************************************************************************
		 * string company
		 * 
		 *
		*************************************************************************************************/
		public string Company
		{
			get
			{
				// The company is read as the Name property of the stored item's parent.
				return PropertyValue<string>( InformationItem.Parent, "Name" );
			}
		}
		public string FirstName
		{
			get
			{
				return PropertyValue<string>( "FirstName" );
			}
		}
		public string ID
		{
			get
			{
				return InformationItem.ID;
			}
		}
		/// <summary>
		/// Returns Guid.Empty rather than failing when no item is set, as happens after the
		/// parameterless constructor.
		/// </summary>
		public Guid InformationItemGUID
		{
			get
			{
				Guid iiGuid = Guid.Empty;
				if ( null != InformationItem )
				{
					iiGuid = InformationItem.Guid;
				}
				return iiGuid;
			}
		}
		public string LastName
		{
			get
			{
				return PropertyValue<string>( "LastName" );
			}
		}
		public IInformationItem PatientItem
		{
			get
			{
				return InformationItem;
			}
		}

		/*************************************************************************************************
		 * SearchFields
		 * 
		 *
		*************************************************************************************************/
		public static IList<SearchFieldItem> SearchFields( string customField )
		{
			IInformationManager im = InformationManager.GetInstance();
			IList<SearchFieldItem> searchFields = new List<SearchFieldItem>();

			IList<IFlexibleFilterItem> filter = PopulateCustomFieldsForFilter( im, LanguageOB, customField );
			foreach ( IFlexibleFilterItem item in filter )
			{
                // The translation id is -1 and the data type is always "System.String". TableName
                // carries the filter name, so a text field with ID "Height" yields TableName
                // "CustomField_Height", which SearchItem later hands to ItemContainsText.
                SearchFieldItem searchAllPatientInfoField = new SearchFieldItem( item.DisplayLabel, -1, "System.String", item.FilterName );
				searchFields.Add( searchAllPatientInfoField );
			}

			return searchFields;
		}
		/// <summary>
		/// With null or empty searchText, every patient that passes ItemIncluded is returned. The
		/// result is never null: it is an empty list when nothing is found.
		/// </summary>
		public static List<SearchCustomField> SearchItem( IDataLayer dl, SearchFieldItem searchFild, string searchText )
		{
			List<SearchCustomField> list = new List<SearchCustomField>();
			IList<IInformationItem> patientItems = CollectPatientItems( dl );
			if ( null != patientItems && patientItems.Count > 0 )
			{
				foreach ( IInformationItem item in patientItems )
				{
					if ( ItemIncluded( item ) )
					{
						if ( !string.IsNullOrEmpty( searchText ) )
						{
							if ( ItemContainsText( item, searchFild.TableName, searchText ) )
							{
								SearchCustomField pi = new SearchCustomField( item );
								list.Add( pi );
							}
						}
						else
						{
							SearchCustomField pi = new SearchCustomField( item );
							list.Add( pi );
						}
					}
				}
			}
			return list;
		}

        /*************************************************************************************************
         * CollectPatientItems
         * 
         *
        *************************************************************************************************/
        private static IList<IInformationItem> CollectPatientItems( IDataLayer dataLayer = null )
		{
			// When no data layer is given, patients are found by a recursive search under the site
			// root's "Companies:Companies" item; the result is an empty list if that item is
			// absent.
			IList<IInformationItem> patientItems = new List<IInformationItem>();
			if ( null != dataLayer )
			{
				patientItems = MatchingItems( "Patient", dataLayer );
			}
			else
			{
				IInformationItem companiesItem = InformationManager.GetInstance().SiteRootItem.GetItemByPath( "Companies:Companies" );
				if ( null != companiesItem )
				{
					patientItems = companiesItem.FindMatchingItems( null, "Patient", true );
				}
			}
			return patientItems;
		}
		private static bool ItemIncluded( IInformationItem item )
		{
			// A patient is kept only when PatientIsDeceased is false and ItemIncludedInTimePeriod
			// is true.
			bool included = false;
			if ( !PatientIsDeceased( item ) && ItemIncludedInTimePeriod(item) )
			{
				included = true;
			}
			return included;
		}

		private string BuildAddressString()
		{
			string addrString = string.Empty;
			// Yields an empty string when the patient has no "Address:PatientAddress" child.
			// Otherwise seven parts are passed to AppendString in a fixed order, starting with
			// City and ending with Country.
			IInformationItem addrItem = InformationItem.GetItemByPath("Address:PatientAddress");
			if ( null != addrItem )
			{
				addrString = AppendString( addrString, PropertyValue<string>( addrItem, "City" ) );
				addrString = AppendString( addrString, PropertyValue<string>( addrItem, "ContactName" ) );
				addrString = AppendString( addrString, PropertyValue<string>( addrItem, "AddressLine1" ) );
				addrString = AppendString( addrString, PropertyValue<string>( addrItem, "AddressLine2" ) );
				addrString = AppendString( addrString, PropertyValue<string>( addrItem, "StateCounty" ) );
				addrString = AppendString( addrString, PropertyValue<string>( addrItem, "PostcodeZIP" ) );
				addrString = AppendString( addrString, PropertyValue<string>( addrItem, "Country" ) );
			}
			return addrString;
		}
		private static IList<IFlexibleFilterItem> PopulateCustomFieldsForFilter( IInformationManager im, string languageOb, string customField )
		{
			IList<IFlexibleFilterItem> filterItems = new List<IFlexibleFilterItem>();

			// For customField "PatientField" the path is
			// "SiteLocalisationSettings:SiteSettings\CustomFields:PatientField"; an empty list is
			// returned if nothing exists there.
			IInformationItem customFields = im.SiteRootItem.GetItemByPath( string.Format( "SiteLocalisationSettings:SiteSettings\\CustomFields:{0}", customField ) );
			if ( null != customFields )
			{
				foreach ( IInformationItem item in customFields.SubItems.Values )
				{
					if ( item.GetValueAsBool( "IncludeInFilter", false ) )
					{
						// Only children whose own type name equals customField exactly
						// (case-sensitive ==) are used, so other child types under the same node
						// are skipped.
						if ( item.ItemType.Name == customField )
						{
							//get the label
							string displayName;
							// Label fallback order: the language-specific key, e.g.
							// "DisplayName_French" when languageOb is "French", then
							// "DisplayName_English", then the item ID.
							if ( item.Properties.ContainsKey( "DisplayName_" + languageOb ) )
							{
								displayName = item.GetValueAsString( "DisplayName_" + languageOb );
							}
							else if ( item.Properties.ContainsKey( "DisplayName_English" ) )
							{
								displayName = item.GetValueAsString( "DisplayName_English" );
							}
							else
							{
								displayName = item.ID;
							}

							// Both branches name the filter "CustomField_" plus the item ID, so
							// drop-down and text fields share the same TableName form.
							if ( item.GetValueAsBool( "IsCustomDropDown", false ) )
							{
								IFlexibleFilterItem ffil = AddDropDownPatientFieldForFilter( displayName, item, "CustomField_" + item.ID, true, languageOb );
								if ( null != ffil )
								{
									filterItems.Add( ffil );
								}
							}
							else
							{
								IFlexibleFilterItem ffil = AddCustomFieldForFilter( displayName, item.ID );
								if ( null != ffil )
								{
									filterItems.Add( ffil );
								}
							}
						}
					}
				}
			}

			return filterItems;
		}
		/// <summary>
		/// In custom mode, options come from children of type "CustomFieldValue", keyed by their
		/// ID. Otherwise they come from "Category" children, keyed by the CategoryGUID property as
		/// a string; a missing GUID gives the string of Guid.Empty.
		/// </summary>
		private static FlexibleFilterComboItem AddDropDownPatientFieldForFilter( string displayName, IInformationItem categoryItem, string filterName, bool isCustom, string languageOb )
		{
			List<KeyValuePair<string, string>> categories = new List<KeyValuePair<string, string>>();
			IList<IInformationItem> fields;
			if ( isCustom )
			{
				fields = categoryItem.FindMatchingItems( null, "CustomFieldValue" );
			}
			else
			{
				fields = categoryItem.FindMatchingItems( null, "Category" );
			}
			foreach ( IInformationItem fieldItem in fields )
			{
				string name;
				// The option label uses the same fallback as the field label: language-specific
				// key, then English, then ID.
				if ( fieldItem.Properties.ContainsKey( "DisplayName_" + languageOb ) )
				{
					name = fieldItem.GetValueAsString( "DisplayName_" + languageOb );
				}
				else if ( fieldItem.Properties.ContainsKey( "DisplayName_English" ) )
				{
					name = fieldItem.GetValueAsString( "DisplayName_English" );
				}
				else
				{
					name = fieldItem.ID;
				}
				if ( isCustom )
				{
					categories.Add( new KeyValuePair<string, string>( fieldItem.ID, name ) );
				}
				else
				{
					categories.Add( new KeyValuePair<string, string>( fieldItem.GetValueAsGuid( "CategoryGUID", Guid.Empty ).ToString(), name ) );
				}
			}
			// Options are ordered by display text before they are added, so the drop-down lists
			// them alphabetically rather than in storage order.
			categories = new List<KeyValuePair<string, string>>( categories.OrderBy( x => x.Value ) );
			FlexibleFilterComboItem dropDownPatientFilter = CreateComboFilter( filterName, displayName );
			foreach ( KeyValuePair<string, string> kv in categories )
			{
				dropDownPatientFilter.AddPossibleValue( kv.Key, kv.Value );
			}
			dropDownPatientFilter.FilterCost = 5.0;
			return dropDownPatientFilter;
		}
		private static FlexibleFilterTextItem AddCustomFieldForFilter( string displayName, string fieldName )
		{
			FlexibleFilterTextItem customField = CreateTextFilter( "CustomField_" + fieldName, displayName );
			customField.FilterCost = 5.0;
			return customField;
		}
		/// <summary>
		/// The text filter starts with an empty FilterValue; the combo filter below sets no initial
		/// value.
		/// </summary>
		private static FlexibleFilterTextItem CreateTextFilter( string filterName, string displayLabel )
		{
			FlexibleFilterTextItem ffti = new FlexibleFilterTextItem( filterName );
			ffti.FilterName = filterName;
			ffti.DisplayLabel = displayLabel;
			ffti.FilterValue = "";
			return ffti;
		}
		private static FlexibleFilterComboItem CreateComboFilter( string filterName, string displayLabel )
		{
			FlexibleFilterComboItem ffci = new FlexibleFilterComboItem( filterName );
			ffci.FilterName = filterName;
			ffci.DisplayLabel = displayLabel;
			return ffci;
		}
	}
}
