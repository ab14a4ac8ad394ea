/*
 * Wraps a job for display as a leaf with no children, shown expanded by default. Most properties
 * read straight through to the job, such as order state, notes and dates. The information item
 * tree is searched for note and content definition entries to build the last-note preview and the
 * multiple-document flag. Date filtering falls back to the stored creation date when the job's own
 * date is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
	public class JobViewableItem : ViewableItem
	{
		#region Private Members
		private string defaultDocumentShortDisplayName;
		#endregion

		#region Constructors

		public JobViewableItem()
		{
			// Both constructors start expanded, because the job constructor chains to this one.
			IsExpanded = true;
		}

		public JobViewableItem(IJob job) : this()
		{
			Job = job;
			// The constructor requires a non-null job, because it subscribes to the job's events
			// straight away.
			Job.PropertyChanged += Job_PropertyChanged;
		}

	
		#endregion

		#region Public Properties

		public DateTime DateCreated
		{
			get { return Job.DateCreated; }
		}

		public string DateCreatedShortString
		{
			get { return DateCreated > DateTime.MinValue ? DateCreated.ToShortDateString() : null; }
		}

		public string DateCreatedString
		{
			// Unlike CompanyViewableItem, the long date strings here use the current culture.
			get { return DateCreated > DateTime.MinValue ? DateCreated.ToString(System.Globalization.CultureInfo.CurrentCulture) : null; }
		}

		public DateTime DateModified
		{
			get { return Job.DateModified; }
		}

		public string DateModifiedShortString
		{
			get { return DateModified > DateTime.MinValue ? DateModified.ToShortDateString() : null; }
		}

		public string DateModifiedString
		{
			get { return DateModified > DateTime.MinValue ? DateModified.ToString(System.Globalization.CultureInfo.CurrentCulture) : null; }
		}
		
		public string DefaultDocumentShortDisplayName
		{
			get
			{
				return defaultDocumentShortDisplayName;
			}
			set
			{
				if (defaultDocumentShortDisplayName != value)
				{
					defaultDocumentShortDisplayName = value;
					this.OnPropertyChanged("DefaultDocumentShortDisplayName");
				}
			}
		}

		public override string Description
		{
			get { return ""; }
		}

		public override bool HasMultipleDocuments
		{
			get
			{
				bool foundMultipleDocuments = false;
				if (InformationItem != null)
				{
					// True only when more than one ContentDefinition entry is found in the job's
					// information item.
					IList<IInformationItem> reports = InformationItem.FindMatchingItems(null, "ContentDefinition", false);
					if (reports.Count > 1)
					{
						foundMultipleDocuments = true;
					}
				}
				return foundMultipleDocuments;
			}
		}

		public bool HasSentOrder
		{
			get { return Job.HasSentOrder; }
		}

		// required for binding
		public override string Header
		{
			get { return Job.ID; }
		}

		public override IList<Image> Icons
		{
			get { return new List<Image>(); }
		}

		public override IInformationItem InformationItem
		{
			get { return Job == null ? null : Job.InformationItem; }
		}

		public override Guid ItemGUID
		{
			get { return Job.Guid; }
		}

		public override string ItemID
		{
			get { return Job.ID; }
		}

		public IJob Job { get; set; }

		public bool OrderClosed
		{
			get { return Job.OrderClosed; }
		}

		public bool OrderManufactured
		{
			get { return Job.OrderManufactured; }
		}

		public string OrderReference
		{
			get { return Job.OrderReference; }
		}

		public string ProductionID
		{
			get { return Job.ProductionID; }
		}

		public override long SortLong
		{
			// Sorting by these ticks orders jobs by their initial creation time.
			get { return Job.InitialCreationDate.Ticks; }
		}

		public override ImageSource TypeIcon
		{
			get { return Job == null ? null :  Job.TypeIcon; }
		}

		public bool HasNotes
		{
			get { return Job.HasNotes; }
		}

		public int NotDeletedNotesCount
		{
			get { return Job.NotDeletedNotesCount; }
		}

		public string LastNoteFormatted
		{
			get
			{
				if (Job.HasNotes == true)
				{
					// Notes whose IsDeleted value is true are dropped. A missing flag counts as
					// not deleted.
					IList<IInformationItem> allNotes = this.InformationItem.FindMatchingItems(null, "Note", false);

					IList<IInformationItem> notNotes = new List<IInformationItem>();
					foreach (IInformationItem infoItem in allNotes)
					{
						bool isDeleted = infoItem.GetValueAsBool("IsDeleted", false);
						if (!isDeleted) { notNotes.Add(infoItem); }
					}
					if ((notNotes != null) && (notNotes.Count > 0))
					{
						// Take the note with the latest activity date (falling back to its creation date)
						IList<IInformationItem> noteContents = notNotes
							.OrderByDescending(
								x =>
								{
									// Each note is ranked by its NoteContent ActivityDate, or by
									// InitialCreationDate when the note has no content or no
									// activity date. The highest-ranked note is the one used.
									DateTime activityDate = x.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue);
									IInformationItem item = x.GetItem("Content", "NoteContent", false);
									if (item != null)
									{
										// The content's properties are loaded before ActivityDate
										// is read.
										item.EnsurePropertiesArePopulated();
										activityDate = item.GetValueAsDateTime("ActivityDate", activityDate);
									}
									return activityDate;
								}).First().FindMatchingItems(null, "NoteContent", false);
						if ((noteContents != null) && (noteContents.Count > 0))
						{
							string content = noteContents[0].GetValueAsString("NoteText", null);
							if (content != null)
							{
								if (this.UserIsAuthorisedTo("ViewNote-All"))
								{
									// Text under 100 characters is returned whole. Longer text is
									// cut to 97 characters plus "...", which gives exactly 100
									// characters.
									if (content.Length < 100)
									{
										return content;
									}
									else
									{
										return (content.Substring(0, 97) + "...");
									}
								}
								else
								{
									// Users without the ViewNote-All right see "*" instead of the
									// note text.
									return "*";
								}
							}
						}
					}
				}
				return null;
			}
		}

		#endregion

		#region Public Methods

		public override bool IncludeInSimpleFilter(string simpleFilterString, bool includeIfSubItemsMatchFilter)
		{
			bool itemInfoMatchesFilter = base.IncludeInSimpleFilter(simpleFilterString, includeIfSubItemsMatchFilter);
			if (!itemInfoMatchesFilter)
			{
				if (InformationItem == null || !InformationItem.IsDeleted)
				{
					// If the base test fails and the item is not deleted, the job's
					// SimpleFilterString is searched case-insensitively.
					if (Job != null && Job.InformationItem != null && StringUtilities.Contains(Job.InformationItem.SimpleFilterString, simpleFilterString, StringComparison.InvariantCultureIgnoreCase))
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

			if (Job != null && Job.InformationItem != null)
			{
				// If DateCreated is missing, the InitialCreationDate stored on the information
				// item is used instead. A job still without any date passes, so undated jobs are
				// not filtered out. Without a job or information item the result is false.
				DateTime itemItemCreatedDate = this.DateCreated;
				if (itemItemCreatedDate == DateTime.MinValue)
				{
					itemItemCreatedDate = this.Job.InformationItem.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue);
				}
				if ((itemItemCreatedDate > date) || (itemItemCreatedDate == DateTime.MinValue))
				{
					foundItemCreatedAfterFilterDate = true;
				}
			}
			return foundItemCreatedAfterFilterDate;
		}

		public override void PopulateSubItemsFromSource()
		{
		}

		/// <summary>
		/// Lets outside code raise property change notifications for this item.
		/// </summary>
		public void NotifyPropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(propertyName);
		}
		#endregion


		#region Event handling methods
		void Job_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change to the job's ID is forwarded, and it is forwarded as ItemID.
			if (e.PropertyName == "ID")
			{
				this.OnPropertyChanged("ItemID");
			}
		}
		#endregion
	}
}
