/*
 * Wraps a smart group as a tree node whose children are one PatientViewableItem per patient the
 * smart group reports. It has no information item or type icon. Its header comes from DisplayName
 * while its ID comes from Name. Population batches its collection-changed events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Data
{
    public class SmartGroupViewableItem : ViewableItem
    {
        #region Constructors
		public SmartGroupViewableItem() 
		{
		}

        public SmartGroupViewableItem(ISmartGroup group)
        {
            // Unlike the other group types, this constructor does not subscribe to change events,
            // so children are refreshed only when PopulateSubItemsFromSource is called.
            this.Group = group;
        }

        public ISmartGroup Group { get; protected set; }
		#endregion

		#region Public Properties


		// required for binding
		public override string Header
		{
			get { return Group.DisplayName; }
		}

		public override string Description
		{
			get { return ""; }
		}

		public override string ItemID
		{
			get { return Group.Name; }
		}

		public override Guid ItemGUID
		{
			get { return Group.Guid; }
		}

		public override int Grouping
		{
			get { return 30; } //Groups and companies are grouped together (though conceptually they are different).
		}

        public override IInformationItem InformationItem
        {
            get { return null; }
        }
        #endregion

		#region Public Methods

        public override void PopulateSubItemsFromSource()
        {
            if (Group != null)
            {
                SuppressCollectionChangedEvents = true;

                try
                {
                    // fill in the viewable items
                    foreach (IPatient patient in Group.Patients)
                    {

                        IViewableItem subItem = null;
						// An existing child is found by patient GUID and reused, so repeated
						// population does not add duplicates.
						SubItemsKeyed.TryGetValue(patient.Guid, out subItem);

						if (subItem == null)
                        {
                            subItem = new PatientViewableItem(patient);
                            AddSubItem(subItem);
                        }
                        subItem.PopulateSubItemsFromSource();
                    }

                    // deal with deletions
                    RemoveDeletedViewableSubItems();
                }
                finally
                {
                    SuppressCollectionChangedEvents = false;
					ProcessPendingCollectionChangedEvents();
				}
            }
        }

        #endregion

        public override ImageSource TypeIcon
        {
            get
            {
                return null;
            }
        }

		public override IList<Image> Icons
		{
			get { return new List<Image>(); }
		}
	}
}
