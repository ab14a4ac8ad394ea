/*
 * Shows one device as a tree node whose children are wrappers for the device's jobs, kept keyed by
 * job Guid and refreshed by PopulateSubItemsFromSource. Most display properties read straight
 * through to Device, so they need Device to be set; the few with a null check fall back to false
 * or null instead. HasMultipleJobs, SingleJobTasks and the date filter read the job wrappers, so
 * they reflect the last refresh rather than Device.Jobs directly. The text filter asks the base
 * class first and then searches the device's own filter string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// Wraps one device and lists its jobs, expanded by default.
	/// </summary>
	public class DeviceViewableItem : ViewableItem
	{
		#region Private Members

		private string deviceTypeDisplayName;
		private string deviceTypeShortDisplayName;

		#endregion

		#region Constructors

		public DeviceViewableItem()
		{
			IsExpanded = true;
		}

		/// <summary>
		/// Chaining to the parameterless constructor makes a device built from a source start
		/// expanded too; the handler is attached at once, so a null device throws here.
		/// </summary>
		public DeviceViewableItem(IDevice device) : this()
		{
			Device = device;
			// Passes ID changes on as ItemID, because the header and ID both come from Device.ID.
			Device.PropertyChanged += Device_PropertyChanged;
		}

		void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ID")
			{
				this.OnPropertyChanged("ItemID");
			}
		}

		#endregion

		#region Public Properties

		// required for binding
		public override string Header
		{
			// Header and ItemID have no null check and throw when Device is unset, unlike TypeIcon
			// and InformationItem.
			get { return Device.ID; }
		}

		public bool DeviceSideLeft
		{
			get { return Device != null ? Device.DeviceSideLeft : false;  }
		}

		public bool DeviceSideRight
		{
			get { return Device != null ? Device.DeviceSideRight : false; }
		}

		public override string Description
		{
			get { return ""; }
		}

		public override string ItemID
		{
			get { return Device.ID; }
		}

		public override Guid ItemGUID
		{
			get { return Device.Guid; }
		}

		public override ImageSource TypeIcon
		{
			get { return this.Device == null ? null : Device.TypeIcon; }
		}

		public bool HasMultipleJobs
		{
			// Counts wrappers, not Device.Jobs, so it stays false until a refresh has added at
			// least two jobs.
			get { return this.SubItems.Count > 1; }
		}

		public override IInformationItem InformationItem
		{
			get { return Device == null ? null : Device.InformationItem; }
		}
		public override IList<Image> Icons
		{
			get { return new List<Image>(); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Unlike the group types, this refresh does not fill the jobs' own children and does not
		/// batch change notifications.
		/// </summary>
		public override void PopulateSubItemsFromSource()
		{
			if (Device != null)
			{
				foreach (IJob job in Device.Jobs)
				{
					IViewableItem subItem = null;
					// The Guid lookup reuses the wrapper from an earlier refresh, so repeated
					// refreshes add no duplicates.
					SubItemsKeyed.TryGetValue(job.Guid, out subItem);
					if (subItem == null)
					{
						subItem = new JobViewableItem(job);
						AddSubItem(subItem);
					}
				}

				// Runs after the add loop, so jobs added in this pass are also checked for
				// deletion.
				RemoveDeletedViewableSubItems();
			}
		}

		/// <summary>
		/// Dates up to 1 Jan 1800 mean no filter. Otherwise the device passes if any job passes;
		/// its own date counts only when it has no jobs.
		/// </summary>
		public override bool ItemCreatedAfterDate(DateTime date)
		{
			bool foundItemCreatedAfterFilterDate = false;

			DateTime filterTime = new DateTime(1800, 1, 1);

			// The comparison is strict: a date of exactly 1 Jan 1800 passes everything, while 2
			// Jan 1800 applies the filter.
			if (date > filterTime)
			{
				// Unlike the company, children are not loaded on demand here, so a device that was
				// never refreshed is judged by its own DateCreated.
				if (SubItems.Count > 0)
				{
					foreach (IViewableItem subItem in SubItems)
					{
						if (subItem.ItemCreatedAfterDate(date))
						{
							foundItemCreatedAfterFilterDate = true;
							break;
						}
					}
				}
				else if (DateCreated > date)
				{
					foundItemCreatedAfterFilterDate = true;
				}

			}
			else { foundItemCreatedAfterFilterDate = true; }
			return foundItemCreatedAfterFilterDate;
		}
		#endregion

		#region Public methods that read from the PropertyBag and therefore should not be bound to.

		public IDevice Device { get; set; }

		public string DeviceTypeDisplayName
		{
			get
			{
				return deviceTypeDisplayName;
			}
			set
			{
				// Raises the change only when the value differs, so repeated assignments of the
				// same name send no notification.
				if (deviceTypeDisplayName != value)
				{
					deviceTypeDisplayName = value;
					this.OnPropertyChanged("DeviceTypeDisplayName");
				}
			}
		}

		public string DeviceTypeShortDisplayName
		{
			get
			{
				return deviceTypeShortDisplayName;
			}
			set
			{
				if (deviceTypeShortDisplayName != value)
				{
					deviceTypeShortDisplayName = value;
					this.OnPropertyChanged("DeviceTypeShortDisplayName");
				}
			}
		}

		public DateTime DateCreated
		{
			get 
			{ 
				// Throws when Device is null, and every date string below depends on this.
				return Device.DateCreated; 
			}
		}
		public string DateCreatedString
		{
			// Formats with the current culture, unlike the company's invariant string.
			get { return DateCreated > DateTime.MinValue ? DateCreated.ToString() : null; }
		}
		public bool OrderClosed
		{
			get { return  Device.OrderClosed; }
		}
		public bool OrderManufactured
		{
			get { return Device.OrderManufactured; }
		}
		public DateTime DateModified
		{
			get { return Device.DateModified; }
		}
		public string DateModifiedString
		{
			get { return DateModified > DateTime.MinValue ? DateModified.ToString() : null; }
		}

		public bool HasSentOrder
		{
			get { return Device.HasSentOrder; }
		}

		public string OrderReference
		{
			get { return Device.OrderReference; }
		}
		public string ProductionID
		{
			get { return Device.ProductionID; }
		}
		public string DateCreatedShortString
		{
			get { return DateCreated > DateTime.MinValue ? DateCreated.ToShortDateString() : null; }
		}

		public string DateModifiedShortString
		{
			get { return DateModified > DateTime.MinValue ? DateModified.ToShortDateString() : null; }
		}

		
		public override bool IncludeInSimpleFilter(string simpleFilterString, bool includeIfSubItemsMatchFilter)
		{
			bool itemInfoMatchesFilter = base.IncludeInSimpleFilter(simpleFilterString, includeIfSubItemsMatchFilter);
			if (!itemInfoMatchesFilter) 
			{
				// A deleted item never matches through the fallback below, even if its text would.
				if (InformationItem == null || !InformationItem.IsDeleted)
				{
					// Matches case-insensitively anywhere in the stored filter string; for example
					// "abc" matches "xABCy".
					if (Device != null && Device.InformationItem != null && StringUtilities.Contains(Device.InformationItem.SimpleFilterString, simpleFilterString, StringComparison.InvariantCultureIgnoreCase))
					{
						itemInfoMatchesFilter = true;
					}
				}
			}
			return itemInfoMatchesFilter;
		}
		#endregion

		#region Public methods that read from the sub viewable items - should not be bound to.

		/// <summary>
		/// Gives tasks only when there is exactly one job; with zero or several it is null.
		/// </summary>
		public ViewableItemTaskCollection SingleJobTasks
		{
			// With exactly one wrapper, index 0 is that job's tasks.
			get { return this.SubItems.Count == 1 ? this.SubItems[0].Tasks : null; }
		}
		#endregion
	}
}
