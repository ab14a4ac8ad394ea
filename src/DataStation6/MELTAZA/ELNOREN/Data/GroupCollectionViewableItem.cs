/*
 * Acts as the root container for group and company items. It holds them as sub-items and is not
 * meant to be bound directly, as its header text says. Population refreshes every child and then
 * drops the deleted ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MELTAZA.ELNOREN.Data
{
	public class GroupCollectionViewableItem : ViewableItem
	{
		#region Constructors
		public GroupCollectionViewableItem() : base()
		{
		}

		/// <summary>
		/// The given items are added to SubItems in their original order. The passed-in list itself
		/// is not kept.
		/// </summary>
		public GroupCollectionViewableItem(IList<IViewableItem> groups)
			: base()
		{
			//Initialise subitems
			foreach (IViewableItem subItem in groups)
			{
				SubItems.Add(subItem);
			}
		}
		#endregion

		#region Public Properties

		// required for binding
		public override string Header
		{
			get { return "Groups and Companies.  This item should not be bound to.  Bind to GroupCollectionViewableItem.SubItems instead."; }
		}

		public override string Description
		{
			get { return ""; }
		}

		public override string ItemID
		{
			get { return ""; }
		}

		public override Guid ItemGUID
		{
			get { return Guid.Empty; }
		}

		public override IInformationItem InformationItem
		{
			get { return null; }
		}

		public override IList<Image> Icons
		{
			get { return new List<Image>(); }
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Each group reloads its own children first. Deleted groups are removed afterwards.
		/// </summary>
		public override void PopulateSubItemsFromSource()
		{
			// fill in the viewable items
			foreach (IViewableItem group in SubItems)
			{
				group.PopulateSubItemsFromSource();
			}

			RemoveDeletedViewableSubItems();
		}
		#endregion
	}
}
