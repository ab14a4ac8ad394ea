/*
 * Finds device items and shapes them for a results grid. SearchItem gathers Device items and drops
 * any that IncludeItemInSearch rejects. It then chooses a match on searchField.TableName:
 * "DeviceID" compares the item ID, "DeviceSubType" compares the ReportingSubGroup property, and
 * any other value is treated as a property key holding a custom field. Every added device must
 * also pass ItemIsMemberOfSite. Result objects take the patient from the device's parent and the
 * company from the grandparent. DeviceSearchResultGridColumns binds grid columns to those property
 * names, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;


namespace MELTAZA.ELNOREN.DSSearch
{
	public class SearchDevice : SearchProvider
	{
		/// <summary>
		/// Static cache shared by all callers. It is filled on the first call to
		/// PopulateAvailableReportingSubGroups and is never cleared here, so later changes to the
		/// reporting groups are not picked up.
		/// </summary>
		private static ObservableCollection<IInformationItem> reportingSubGroups;
		/*************************************************************************************************
		 * string company
		 * 
		 *
		*************************************************************************************************/
		public string Company
		{
			get
			{
				// Walks device → patient → company, so the device must sit two levels below a
				// company item.
				return PropertyValue<string>( InformationItem.Parent.Parent, "Name" );
			}
		}
		public string Device
		{
			get
			{
				return PropertyValue<string>( "DeviceType" );
			}
		}
        public string DeviceItemId
        {
            get
            {
                return InformationItem.ID;
            }
        }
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
		/// <summary>
		/// Formats as "Last, First"; when the first name is null or empty, only the last name is
		/// returned.
		/// </summary>
		public string Patient
		{
			get
			{
				string name = PropertyValue<string>( PatientItem, "LastName" );
				string first = PropertyValue<string>( PatientItem, "FirstName" );
				if ( !string.IsNullOrEmpty( first ) )
				{
					name = name + ", " + first;
				}
				return name;
			}
		}
		public IInformationItem PatientItem
		{
			get
			{
				return InformationItem.Parent;
			}
		}
		public string ReportingSubGroup
		{
			get
			{
				return PropertyValue<string>( "ReportingSubGroup" );
			}
		}
		public static SearchFieldItem DefaultSearchField()
		{
			// Same field as the first entry of SearchFields, with the same translation id used for
			// the grid's first column header.
			return new SearchFieldItem( "Device ID", 10424, "System.String", "DeviceID" );
		}

		/*************************************************************************************************
		 * PopulateAvailableReportingSubGroups
		 * 
		 *
		*************************************************************************************************/
		public static ObservableCollection<IInformationItem> PopulateAvailableReportingSubGroups()
		{
			//  Check if there's already a collection populated
			if ( null == reportingSubGroups )
			{
				reportingSubGroups = new ObservableCollection<IInformationItem>();
				// Get a list of the current device subgroups
				IInformationItem reportingGroups = InformationManager.GetInstance().SiteRootItem.GetItem( "SiteSettings", "SiteLocalisationSettings", false )?.GetItem( "ReportingGroups", "SiteLocalisationSettings", false );
				if ( null != reportingGroups )
				{
					IList<IInformationItem> rgItems = reportingGroups.FindMatchingItems( null, "ReportingGroup", false );
					foreach ( IInformationItem item in rgItems )
					{
						IList<IInformationItem> rsgItems = item.FindMatchingItems( null, "ReportingSubGroup", false );
						foreach ( IInformationItem subItem in rsgItems )
						{
							reportingSubGroups.Add( subItem );
						}
					}
				}
			}
			return reportingSubGroups;
		}
		/// <summary>
		/// Handles only the "DeviceID" field. It returns null, not an empty list, for any other
		/// field or when nothing matches.
		/// </summary>
		private List<SearchDevice> SearchInDatabase( IDataLayer dataLayer, SearchFieldItem searchField, string searchText )
		{
			List<SearchDevice> list = null;
			if ( StrEq( searchField.TableName, "DeviceID" ) )
			{
				Dictionary<Guid, IInformationItem> items = SearchTools.MatchingItems( dataLayer, "Device", searchText, 0, false );
				if ( null != items && items.Count > 0 )
				{
					list = new List<SearchDevice>();
					foreach ( KeyValuePair<Guid, IInformationItem> item in items )
					{
						SearchDevice result = new SearchDevice( item.Value );
						list.Add( result );
					}
				}
			}
			return list;
		}
		public SearchDevice()
		{

		}
		public SearchDevice( IInformationItem item )
		{
			InformationItem = item;
		}
		public static IList<SearchFieldItem> SearchFields()
		{
			List<SearchFieldItem> searchFields = new List<SearchFieldItem>();

			SearchFieldItem searchField = new SearchFieldItem( "Device ID", 10424, "System.String", "DeviceID" );
			searchFields.Add( searchField );

			searchField = new SearchFieldItem( "Device SubType", 10425, "System.String", "DeviceSubType" );
			searchFields.Add( searchField );

			return searchFields;
		}
		public static void DeviceSearchResultGridColumns( DataGrid deviceSearchResultGrid )
		{
			// Existing columns are cleared first, so calling this again does not duplicate them.
			deviceSearchResultGrid.Columns.Clear();

			DataGridTextColumn col = new DataGridTextColumn();
			col.Header = GetTranslation( 10424, "DeviceItemId" );
			col.Binding = new Binding( "DeviceItemId" );
			deviceSearchResultGrid.Columns.Add( col );

			col = new DataGridTextColumn();
			col.Header = GetTranslation( 10425, "Device Sub-Type" );
			// The "Device Sub-Type" column shows the ReportingSubGroup property, which is the same
			// value the "DeviceSubType" search matches against.
			col.Binding = new Binding( "ReportingSubGroup" );
			deviceSearchResultGrid.Columns.Add( col );

			col = new DataGridTextColumn();
			col.Header = GetTranslation( 10403, "Device" );
			col.Binding = new Binding( "Device" );
			deviceSearchResultGrid.Columns.Add( col );

			col = new DataGridTextColumn();
			col.Header = GetTranslation( 10301, "Patient" );
			col.Binding = new Binding( "Patient" );
			deviceSearchResultGrid.Columns.Add( col );

			col = new DataGridTextColumn();
			col.Header = GetTranslation( 10006, "Company" );
			col.Binding = new Binding( "Company" );
			deviceSearchResultGrid.Columns.Add( col );
		}

		/*************************************************************************************************
		 * CollectDeviceItems
		 * 
		 *
		*************************************************************************************************/
		private static IList<IInformationItem> CollectDeviceItems( IDataLayer dataLayer = null )
		{
			// When no data layer is given, devices are found by a recursive search under
			// "Companies:Companies"; the result is an empty list if that item is absent.
			IList<IInformationItem> deviceItems = new List<IInformationItem>();
			if ( null != dataLayer )
			{
				deviceItems = MatchingItems( "Device", dataLayer );
			}
			else
			{
				IInformationItem companiesItem = InformationManager.GetInstance().SiteRootItem.GetItemByPath( "Companies:Companies" );
				if ( null != companiesItem )
				{
					deviceItems = companiesItem.FindMatchingItems( null, "Device", true );
				}
			}
			return deviceItems;
		}
		private static void SearchDeviceId( List<SearchDevice> list, IInformationItem deviceItem, string searchText )
		{
			// Uses a case-insensitive substring match on the item ID, so "ab" finds "XAB12". Empty
			// text adds every device that belongs to the site.
			if ( !string.IsNullOrEmpty( searchText ) )
			{
				if ( StringUtilities.Contains( deviceItem.ID, searchText, StringComparison.OrdinalIgnoreCase ) )
				{
					if ( ItemIsMemberOfSite( deviceItem ) )
					{
						SearchDevice device = new SearchDevice( deviceItem );
						list.Add( device );
					}
				}
			}
			else
			{
				if ( ItemIsMemberOfSite( deviceItem ) )
				{
					SearchDevice device = new SearchDevice( deviceItem );
					list.Add( device );
				}
			}
		}
		private static void SearchDeviceSubType( List<SearchDevice> list, IInformationItem deviceItem, string searchText )
		{
			if ( !string.IsNullOrEmpty( searchText ) )
			{
				// Same rules as the ID search, but matched against the device's ReportingSubGroup
				// property value.
				if ( StringUtilities.Contains( PropertyValue<string>(deviceItem,"ReportingSubGroup"), searchText, StringComparison.OrdinalIgnoreCase ) )
				{
					if ( ItemIsMemberOfSite( deviceItem ) )
					{
						SearchDevice device = new SearchDevice( deviceItem );
						list.Add( device );
					}
				}
			}
			else
			{
				if ( ItemIsMemberOfSite( deviceItem ) )
				{
					SearchDevice device = new SearchDevice( deviceItem );
					list.Add( device );
				}
			}
		}
		private static void SearchDeviceCustomField( SearchFieldItem searchField, List<SearchDevice> list, IInformationItem deviceItem, string searchText )
		{
			if ( ItemIsMemberOfSite( deviceItem ) )
			{
				if ( !string.IsNullOrEmpty( searchText ) )
				{
					// The property key is the TableName, e.g. "CustomField_X". A value that is not
					// a string becomes null through the `as` cast and, like an empty value, is
					// never matched.
					if ( deviceItem.Properties.ContainsKey( searchField.TableName ) )
					{
						string cf = deviceItem.Properties[searchField.TableName].Value as string;
						if ( !string.IsNullOrEmpty( cf ) )
						{
							if ( StringUtilities.Contains( cf, searchText, StringComparison.OrdinalIgnoreCase ) )
							{
								SearchDevice device = new SearchDevice( deviceItem );
								list.Add( device );
							}
						}
					}
				}
				else
				{
					SearchDevice device = new SearchDevice( deviceItem );
					list.Add( device );
				}
			}
		}
		/// <summary>
		/// Returns null only when CollectDeviceItems yields null; otherwise it returns a list,
		/// which may be empty.
		/// </summary>
		public static List<SearchDevice> SearchItem( IDataLayer dataLayer, SearchFieldItem searchField, string searchText )
		{
			List<SearchDevice> list = null;
			IList<IInformationItem> deviceItems = CollectDeviceItems( dataLayer );
			if ( null != deviceItems )
			{
				list = new List<SearchDevice>();
				foreach ( IInformationItem devItem in deviceItems )
				{
					if ( IncludeItemInSearch( devItem ) )
					{
						if ( StrEq(searchField.TableName, "DeviceID") )
						{
							SearchDeviceId( list, devItem, searchText );
						}
						else if ( StrEq(searchField.TableName, "DeviceSubType") )
						{
							SearchDeviceSubType( list, devItem, searchText );
						}
						else
						{
							// Get a list of the results and add them to the output
							// the field name is the custom field tag name (CustomField_X)
							SearchDeviceCustomField( searchField, list, devItem, searchText );
						}
					}
				}
			}
			return list;
		}
		private static bool IncludeItemInSearch( IInformationItem item )
		{
			bool included = false;
			// The checks run in order and stop early: deleted, then deceased, then the time-period
			// test.
			if ( !ItemIsDeleted(item) && !PatientIsDeceased( item ) && ItemIncludedInTimePeriod(item) )
			{
				included = true;
			}
			return included;
		}
	}
}
