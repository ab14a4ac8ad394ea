/*
 * Wraps a company as a tree node whose children are one PatientViewableItem per company patient.
 * Its address is shown as an extra flat entry before those children. The constructor subscribes to
 * the company's PropertyChanged so that a replaced address is picked up. EnsureSubItemsPopulated
 * loads the company data at depth 1 and then builds the children. Text and date filtering both
 * consult that data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Media;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
	public class CompanyViewableItem : ViewableItem
	{
		#region Private Members
		/// <summary>
		/// Backing field for CompanyAddress. UpdateCompanyAddress replaces it only when the
		/// company's address GUID differs from the one already wrapped.
		/// </summary>
		private AddressViewableItem companyAddress;
		#endregion

		#region Constructors
		public CompanyViewableItem() : base()
		{
		}

		public CompanyViewableItem(ICompany company)
		{
			this.Company = company;
			// The constructor requires a non-null company, because it subscribes to the company's
			// events at once.
			Company.PropertyChanged += Company_PropertyChanged;
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// A home company passes the filter regardless of the filter text.
		/// </summary>
		public override bool AlwaysIncludeInFilter
		{
			get { return IsHomeCompany; }
		}

		public ICompany Company { get; protected set; }

		public AddressViewableItem CompanyAddress
		{
			get { return companyAddress; }

			set
			{
				// The equality check stops repeat notifications when the same wrapper is assigned
				// again. ViewableAnnotations is also raised because the address appears among the
				// flat elements shown before the sub-items.
				if (!object.Equals(companyAddress, value))
				{
					companyAddress = value;
					this.OnPropertyChanged("CompanyAddress");
					this.OnPropertyChanged("ViewableAnnotations");
				}
			}
		}

		public DateTime DateCreated
		{
			get { return Company.DateCreated; }
		}

		public string DateCreatedShortString
		{
			// DateTime.MinValue means no date was recorded, so the string properties return null
			// rather than a formatted minimum date.
			get { return DateCreated > DateTime.MinValue ? DateCreated.ToShortDateString() : null; }
		}

		public string DateCreatedString
		{
			// The long forms use the invariant culture, while the short forms use the current
			// culture through ToShortDateString.
			get { return DateCreated > DateTime.MinValue ? DateCreated.ToString(CultureInfo.InvariantCulture) : null; }
		}

		public DateTime DateModified
		{
			get { return Company.DateModified; }
		}

		public string DateModifiedShortString
		{
			get { return DateModified > DateTime.MinValue ? DateModified.ToShortDateString() : null; }
		}

		public string DateModifiedString
		{
			get { return DateModified > DateTime.MinValue ? DateModified.ToString(CultureInfo.InvariantCulture) : null; }
		}

		public override string Description
		{
			get { return ""; }
		}

		public override int Grouping
		{
			// The value is 10 here, 20 for GroupViewableItem and 30 for SmartGroupViewableItem.
			get { return 10; } //Groups and companies are grouped together (though conceptually they are different).
		}

		// required for binding
		public override string Header
		{
			get { return Company.Name; }
		}

		public override IList<Image> Icons
		{
			get { return new List<Image>(); }
		}

		public override IInformationItem InformationItem
		{
			get { return Company == null ? null : Company.InformationItem; }
		}

		public bool IsHomeCompany
		{
			get
			{
				return Company.IsHomeCompany;
			}
		}

		public override Guid ItemGUID
		{
			get { return  Company.Guid; }
		}

		public override string ItemID
		{
			get { return Company.ID; }
		}

		public override ImageSource TypeIcon
		{
			get { return this.Company == null ? null : Company.TypeIcon; } 
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// The base work runs first. The company is then loaded from its information item at depth
		/// 1 before the patient children are built from it.
		/// </summary>
		public override void EnsureSubItemsPopulated()
		{
			base.EnsureSubItemsPopulated();

			if (Company != null)
			{
				// We need to load additional info up-front, otherwise there would be many database round-trips
				Company.FromInformationItem(Company.InformationItem, 1);
				PopulateSubItemsFromSource();
			}
		}

		public override bool IncludeInSimpleFilter(string simpleFilterString, bool includeIfSubItemsMatchFilter)
		{
			bool itemInfoMatchesFilter = base.IncludeInSimpleFilter(simpleFilterString, includeIfSubItemsMatchFilter);
			if (!itemInfoMatchesFilter)
			{
				if (InformationItem == null || !InformationItem.IsDeleted)
				{
					// If the base test fails and the item is not deleted, the company's
					// SimpleFilterString is searched case-insensitively.
					if (Company != null && Company.InformationItem != null && StringUtilities.Contains(Company.InformationItem.SimpleFilterString, simpleFilterString, StringComparison.InvariantCultureIgnoreCase))
					{
						itemInfoMatchesFilter = true;
					}
				}
			}
			return itemInfoMatchesFilter;
		}

		public override bool ItemCreatedAfterDate(DateTime date)
		{
			bool foundItemCreatedAfterFilterDate = false;

			// Any date on or before 1 January 1800 counts as no date filter, so the method returns
			// true straight away.
			DateTime filterTime = new DateTime(1800, 1, 1);

			if (date > filterTime)
			{
				// Children are loaded on demand if there are none yet, because the answer depends
				// on the patients.
				if (SubItems.Count == 0)
				{
					EnsureSubItemsPopulated();
				}

				// A company with patients is judged only by them: it matches when any patient was
				// created after the date. For example, a company created in 2020 whose only
				// patient dates from 2010 does not match a 2015 filter. The company's own
				// DateCreated is used only when it has no patients.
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
				else
				{
					Console.WriteLine(DateCreated);
				}
			}
			else
			{
				foundItemCreatedAfterFilterDate = true;
			}
			return foundItemCreatedAfterFilterDate;
		}

		/// <summary>
		/// Patients already present in SubItemsKeyed are looked up by GUID and reused, so repeated
		/// calls do not create duplicates. Each child then refreshes its own sub-items.
		/// </summary>
		public override void PopulateSubItemsFromSource()
		{
			if (Company != null)
			{
				// Collection-changed events are held back while children are added. The finally
				// block always turns them back on and flushes the pending ones, even if loading
				// throws.
				SuppressCollectionChangedEvents = true;

				try
				{
					foreach (IPatient patient in Company.Patients)
					{
						IViewableItem subItem = null;

						// search for the patient in the collection
						SubItemsKeyed.TryGetValue(patient.Guid, out subItem);

						if (subItem == null)
						{
							subItem = new PatientViewableItem(patient);
							AddSubItem(subItem);
						}
						subItem.PopulateSubItemsFromSource();
					}
				}
				finally
				{
					SuppressCollectionChangedEvents = false;
					ProcessPendingCollectionChangedEvents();
				}

				// deal with deletions
				RemoveDeletedViewableSubItems();

				UpdateCompanyAddress();
			}
		}

		#endregion

		#region Protected Methods
		/// <summary>
		/// The address entry goes after whatever the base class shows before the sub-items.
		/// </summary>
		protected override List<IViewableItem> GetFlatViewableElementsToShowBeforeSubItems()
		{
			List<IViewableItem> flatViewableItemsToAddBeforeSubItems = base.GetFlatViewableElementsToShowBeforeSubItems();

			if (CompanyAddress != null)
			{
				flatViewableItemsToAddBeforeSubItems.Add(CompanyAddress);
			}
			return flatViewableItemsToAddBeforeSubItems;
		}

		#endregion


		#region Private methods

		/// <summary>
		/// Only a CompanyAddress change is handled, and it rebuilds the address wrapper.
		/// </summary>
		private void Company_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CompanyAddress")
			{
				UpdateCompanyAddress();
			}
		}

		/// <summary>
		/// A new wrapper is made only when there is no wrapper yet or the address GUID has changed.
		/// If the company's address becomes null, the old wrapper stays in place.
		/// </summary>
		private void UpdateCompanyAddress()
		{
			if (Company.CompanyAddress != null)
			{
				if ((CompanyAddress == null) || (CompanyAddress.ItemGUID != Company.CompanyAddress.Guid))
				{
					var newCompanyAddress = new AddressViewableItem(Company.CompanyAddress);
					CompanyAddress = newCompanyAddress;
				}
			}
		}
		#endregion
	}
}
