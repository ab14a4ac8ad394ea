/*
 * Models one task-list entry whose state comes from a history of state records: AddState appends
 * records, and CurrentState picks the one with the newest StateDate. AssignedFromUser and Username
 * read that current record, so their values follow the last added state rather than stored fields.
 * The remaining text, owner and flag properties are plain values that raise PropertyChanged on
 * every set, so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using System.ComponentModel;



namespace MELTAZA.ELNOREN.Data
{
    public class ObTasklistItem : IObTasklistItem, INotifyPropertyChanged
    {
        #region Constructors

        public ObTasklistItem()
        {
            // Each parameterless instance gets a fresh identity; use the other constructor to
            // rebuild an item that already has one.
            this.Guid = System.Guid.NewGuid();
        }

        public ObTasklistItem(Guid guid)
        {
            this.Guid = guid;
        }

        #endregion

        #region Fields

        private string description;

        private Guid ownerGuid;
        private string ownerHeader;
        private string ownerId;
        private string ownerText;
        private string remarks;
        private string username;
        private bool isDeleted;

        /// <summary>
        /// Represents the different states that the task can have.
        /// Using this list we figure out what the current state is.
        /// </summary>
        private readonly IList<IObTasklistItemState> states = new List<IObTasklistItemState>();

        /// <summary>
        /// Starts true; its setter is the only one in this class that raises PropertyChanged just
        /// when the value really changes.
        /// </summary>
        private bool allowDirectModification = true;
        #endregion

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        [TaskSave(false)]
        public IObTasklistItemState CurrentState
        {
            get
            {
                // Get the last record based on the date
                return this.OrderedStates.FirstOrDefault();
            }
        }

        public bool AllowDirectModification
        {
            get { return this.allowDirectModification; }
            set
            {
                if (this.allowDirectModification != value)
                {
                    this.allowDirectModification = value;
                    OnPropertyChanged("AllowDirectModification");
                }
            }
        }

        [TaskSave(false)]
        public string AssignedFromUser
        {
            get
            {
                // Stays empty unless the current state has both an assignee and a user and their
                // SIDs differ. For example, user A assigns to user B and this returns A's display
                // name; if A assigns to A, it returns empty.
                var result = string.Empty;

                if (CurrentState?.AssignedToUser != null)
                {
                    if ((CurrentState.User != null) && (CurrentState.AssignedToUser.SID != CurrentState.User.SID))
                    {
                        result = CurrentState.User.UserDisplayName;
                    }
                }

                return result;
            }
        }

        [TaskSave(false)]
        public bool EnableDone
        {
            get; set;
        }

        public Guid Guid { get; set; }

        [TaskSave(false)]
        public Object LinkedItem { get; set; }

        [TaskSave(false)]
        public string Username
        {
            get
            {
                // The getter overwrites the stored value whenever the current state names a user,
                // preferring the assignee over the user. A value given to the setter only survives
                // while there is no state or the current state has neither user. This getter
                // raises no notification.
                if (this.CurrentState != null)
                {
                    if (this.CurrentState.AssignedToUser != null)
                    {
                        this.username = this.CurrentState.AssignedToUser.UserDisplayName;
                    }
                    else if (this.CurrentState.User != null)
                    {
                        this.username = this.CurrentState.User.UserDisplayName;
                    }
                }

                return this.username;
            }
            set
            {
                this.username = value;
                this.OnPropertyChanged("Username");
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public string Remarks
        {
            get { return this.remarks; }
            set
            {
                this.remarks = value;
                this.OnPropertyChanged("Remarks");
            }
        }

        [TaskSave(false)]
        public IInformationItem Appointment { get; set; }

        /// <summary>
        /// Create a series of states of the records ordered by the date the entries were created.
        /// The first record being the most recent record.
        /// </summary>
        [TaskSave(false)]
        public IEnumerable<IObTasklistItemState> OrderedStates
        {
            // Sorted again on each read, newest first, so the result reflects every state added so
            // far.
            get { return this.states.OrderByDescending(x => x.StateDate); }
        }

        public string OwnerId
        {
            get { return this.ownerId; }
            set
            {
                this.ownerId = value;
                this.OnPropertyChanged("OwnerId");
            }
        }

        public bool HasOwnerId
        {
            // An empty string counts as no owner, the same as null.
            get { return !string.IsNullOrEmpty(this.OwnerId); }
        }

        public bool HasOwnerGuid
        {
            get { return this.OwnerGuid != Guid.Empty; }
        }

        public Guid OwnerGuid
        {
            get { return this.ownerGuid; }
            set
            {
                this.ownerGuid = value;
                this.OnPropertyChanged("OwnerGuid");
            }
        }

        public string OwnerHeader
        {
            get { return this.ownerHeader; }
            set
            {
                this.ownerHeader = value;
                this.OnPropertyChanged("OwnerHeader");
            }
        }

        public string OwnerText
        {
            get { return this.ownerText; }
            set
            {
                this.ownerText = value;
                this.OnPropertyChanged("OwnerText");
            }
        }

        [TaskSave(false)]
        public bool IsDeleted
        {
            get { return this.isDeleted; }
            set
            {
                this.isDeleted = value;
                this.OnPropertyChanged("IsDeleted");
            }
        }

        public bool IsCheckListItem { get; set; }

        #endregion

        #region Methods

        public void AddState(IObTasklistItemState state)
        {
            // Adding a state raises no PropertyChanged, even though CurrentState, Username and
            // AssignedFromUser may change. Code holding those values must read them again.
            this.states?.Add(state);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                // The handler is invoked with this item as sender and only the property name, and
                // nothing happens when no handler is attached.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
