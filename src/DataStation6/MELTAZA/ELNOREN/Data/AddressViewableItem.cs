/*
 * Wraps one address record for display and filtering as a flat entry with no sub-items, icons or
 * description. Header shows the summary without the contact, and ID, GUID and information item are
 * forwarded from the wrapped address. Filtering extends the base match with a text search of the
 * full address summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Tools;
using System.Drawing;

namespace MELTAZA.ELNOREN.Data
{
    public class AddressViewableItem: ViewableItem
    {
        #region Constructors

        public AddressViewableItem() : base()
        {
        }

        public AddressViewableItem(IAddress address)
        {
            this.Address = address;
        }
        #endregion

        #region Public Properties

		// required for binding
        public override string Header
        {
            // Header, ItemID and ItemGUID dereference Address with no null check, so an instance
            // built with the parameterless constructor needs Address set before it is bound.
            get { return this.Address.AddressSummaryWithoutContact; }
        }

        public override string Description
        {
            get { return ""; }
        }

        public override string ItemID
        {
            get { return this.Address.ID; }
        }

        public override Guid ItemGUID
        {
            get { return this.Address.Guid; }
        }

		public override IList<Image> Icons
		{
			get { return new List<Image>(); }
		}

		public override IInformationItem InformationItem
		{
			get { return Address == null ? null : Address.InformationItem; }
		}

        public IAddress Address { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Addresses have no children, so there is nothing to populate.
        /// </summary>
        public override void PopulateSubItemsFromSource()
        {
        }

		/// <summary>
		/// The address summary is only searched when the base test fails and the item is not
		/// deleted. For example, filter "high st" matches summary "12 High St" because the
		/// comparison ignores case. This uses the full AddressSummary, which can include text that
		/// the header omits.
		/// </summary>
		public override bool IncludeInSimpleFilter(string simpleFilterString, bool includeIfSubItemsMatchFilter)
		{
			bool itemInfoMatchesFilter = base.IncludeInSimpleFilter(simpleFilterString, includeIfSubItemsMatchFilter);
			if (!itemInfoMatchesFilter)
			{
				if (InformationItem == null || !InformationItem.IsDeleted)
				{
					if (StringUtilities.Contains(Address.AddressSummary, simpleFilterString, StringComparison.InvariantCultureIgnoreCase))
					{
						itemInfoMatchesFilter = true;
					}
				}
			}
			return itemInfoMatchesFilter;
		}
		#endregion
	}
}
