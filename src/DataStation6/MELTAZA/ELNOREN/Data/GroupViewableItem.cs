/*
 * Wraps a group as a tree node whose children are one PatientViewableItem per patient in the
 * group. When the group reports that its SubItems changed, the children are rebuilt and the
 * derived filtered views are re-announced so bound lists refresh. Populating both adds new
 * patients and removes entries that the group no longer holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Data
{
	public class GroupViewableItem : ViewableItem
	{
		#region Constructors
		public GroupViewableItem()
		{
		}

		public GroupViewableItem(IGroup group)
		{
			Group = group;
			// The constructor requires a non-null group, because it subscribes to the group's
			// events straight away.
			Group.PropertyChanged += Group_PropertyChanged;
		}
		#endregion

		#region Event handling methods
		void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The filtered element collections and HasSubItemsOrTasks are derived from the
			// sub-items, so each one is re-announced after the rebuild.
			if (e.PropertyName == "SubItems")
			{
				// this info item has latest state of children - load those sub items
				PopulateSubItemsFromSource();

				OnPropertyChanged("FilteredViewableElementsExcludingAnnotations");
				OnPropertyChanged("FilteredViewableElementsIncludingAnnotations");
				OnPropertyChanged("DeepFilteredViewableElementsIncludingAnnotations");
				OnPropertyChanged("DeepFilteredViewableElementsExcludingAnnotations");
				OnPropertyChanged("HasSubItemsOrTasks");
			}
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// The group is loaded at depth 1 before the children are built, so that the data is
		/// already present.
		/// </summary>
		public override void EnsureSubItemsPopulated()
		{
			base.EnsureSubItemsPopulated();

			if (Group != null)
			{
				// We need to load additional info up-front, otherwise there would be many database round-trips
				Group.FromInformationItem(Group.InformationItem, 1);
				PopulateSubItemsFromSource();
			}
		}
		#endregion

		#region Public Properties

		// required for binding
		public override string Header
		{
			// The header shows the group's ID, not a separate display name.
			get { return Group.ID; }
		}

		public override string Description
		{
			get { return ""; } 
		}

		public override string ItemID
		{
			get { return Group.ID; }
		}

		public override Guid ItemGUID
		{
			get { return Group.Guid; }
		}

		public override int Grouping
		{
			get { return 20; } //Groups and companies are grouped together (though conceptually they are different).
		}

		public IGroup Group { get; protected set; }

		public override IInformationItem InformationItem
		{
			get { return Group == null ? null :  Group.InformationItem; }
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Unlike CompanyViewableItem, this method does not suppress collection-changed events, so
		/// each add or remove notifies immediately.
		/// </summary>
		public override void PopulateSubItemsFromSource()
		{
			if (Group != null)
			{
				// fill in the viewable items
				foreach (IPatient patient in Group.Patients)
				{
					IViewableItem subItem = null;
					// An existing child is found by patient GUID and reused instead of being
					// recreated.
					SubItemsKeyed.TryGetValue(patient.Guid, out subItem);

					if (subItem == null)
					{
						subItem = new PatientViewableItem(patient);
						AddSubItem(subItem);
					}
					subItem.PopulateSubItemsFromSource();
				}

				// remove any subitems which no longer exist at the source
				IList<IViewableItem> viewableSubItemsToDelete = new List<IViewableItem>();
				// Any viewable child whose GUID is missing from Group.SubItems is removed. The
				// entries are gathered into a separate list first, because removing from SubItems
				// while enumerating it would throw.
				foreach (IViewableItem viewableSubItem in SubItems)
				{
					IInformationItemFillable subItem = null;
					Group.SubItems.TryGetValue(viewableSubItem.ItemGUID, out subItem);
					if (subItem == null)
					{
						viewableSubItemsToDelete.Add(viewableSubItem);
					}
				}

				foreach (IViewableItem viewableSubItemToDelete in viewableSubItemsToDelete)
				{
					SubItems.Remove(viewableSubItemToDelete);
				}
			}
		}
		#endregion

		public override ImageSource TypeIcon
		{
			get
			{
				return Group == null ? null : Group.TypeIcon;
			}
		}

		public override IList<Image> Icons
		{
			get { return new List<Image>(); }
		}

		public bool UseColour
		{
			get { return Group != null && Group.UseColour; }
		}

		public System.Windows.Media.Color GroupColour
		{
			// Falls back to black when there is no group.
			get { return Group == null ? Colors.Black : Group.GroupColour; }
		}
	}
}
