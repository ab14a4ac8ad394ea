/*
 * A placeholder entry whose header states how many items the current filter hid. The count comes
 * from ExplicitItemCount when one was assigned, and otherwise from the size of ItemsFilteredOut.
 * It has no ID, GUID, information item or icons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MELTAZA.ELNOREN.Data
{
	public class FilteredOutSummaryViewableItem : ViewableItem
	{
		#region Private Members
		/// <summary>
		/// Only used by Header once ExplicitItemCountProvided is true.
		/// </summary>
		private int explicitItemCount = 0;
		#endregion

		#region Public Properties
		public override string Header
		{
			get
			{
				// For example, an explicit count of 1 gives "1 item filtered out.", while a list
				// of 3 items gives "3 items filtered out.".
				if (this.ExplicitItemCountProvided == true)
				{
					return explicitItemCount == 1 ? this.ExplicitItemCount + " item filtered out." : this.ExplicitItemCount + " items filtered out.";
				}
				else
				{
					return itemsFilteredOut.Count == 1 ? this.ItemsFilteredOut.Count + " item filtered out." : this.ItemsFilteredOut.Count + " items filtered out.";
				}
			}
		}

		public bool ExplicitItemCountProvided { get; set; }
		public int ExplicitItemCount
		{
			get
			{
				return explicitItemCount;
			}

			// ExplicitItemCountProvided becomes true only when the value changes. Setting 0 on a
			// new instance therefore leaves the header counting the list.
			set
			{
				if (explicitItemCount != value)
				{
					explicitItemCount = value;
					ExplicitItemCountProvided = true;
				}
			}
		}

		public override string Description
		{
			get { return ""; }
		}

		public override string SortString
		{
			get
			{
				return "";
			}
		}

		public override string ItemID
		{
			get
			{
				return "";
			}
		}

		public override IInformationItem InformationItem
		{
			get { return null; }
		}

		public override System.Collections.Generic.IList<Image> Icons
		{
			get { return null; }
		}

		private IList<IViewableItem> itemsFilteredOut = new List<IViewableItem>();
		public IList<IViewableItem> ItemsFilteredOut
		{
			get { return itemsFilteredOut; }
			set { this.itemsFilteredOut = value; }
		}

		public override Guid ItemGUID
		{
			get
			{
				return Guid.Empty;
			}
		}
		#endregion
	}
}
