/*
 * Holds one dated entry in a task's state history: who made it (User), who it is assigned to
 * (AssignedToUser), a due date and the done and cancelled flags. Setting a user object also copies
 * its SID into the matching SID property. Because of this, the assignment checks below still work
 * from SIDs alone when no user objects are loaded. Every property setter raises PropertyChanged.
 */
using System;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    public class ObTasklistItemState : IObTasklistItemState, System.ComponentModel.INotifyPropertyChanged
    {
        #region fields

        private bool _cancelled;
        private bool _done;
        private DateTime _dueDate;
        private DateTime _stateDate;
        private IOBUser _assignedToUser;
        private IOBUser _user;
        private string _assignedToUserSID;
        private string _userSID;

        #endregion

        #region properties

        public System.Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the AssignedToUser SID
        /// </summary>
        public string AssignedToUserSID
        {
            get { return this._assignedToUserSID; }
            set
            {
                this._assignedToUserSID = value;
                this.OnPropertyChanged("AssignedToUserSID");
            }
        }

        /// <summary>
        /// Gets or sets the User SID
        /// </summary>
        public string UserSID
        {
            get { return this._userSID; }
            set
            {
                this._userSID = value;
                this.OnPropertyChanged("UserSID");
            }
        }

        /// <summary>
        /// Gets or sets the user this task has been assigned to (if any).
        /// </summary>
        [TaskSave(false)]
        public IOBUser AssignedToUser
        {
            get { return this._assignedToUser; }
            set
            {
                // Listeners also get a "Username" notification, since an owning item derives its
                // username from this value. When set to null, AssignedToUserSID keeps its old SID
                // and is not cleared.
                this._assignedToUser = value; 
                this.OnPropertyChanged("AssignedToUser");
                this.OnPropertyChanged("Username");
                if (this._assignedToUser != null)
                {
                    // Keeps the SID in step with the object, so that AssignedToDifferentUser
                    // agrees with it after a non-null assignment.
                    this.AssignedToUserSID = this._assignedToUser.SID;
                }
            }
        }

        /// <summary>
        /// Gets or sets the user state is assigned from.
        /// </summary>
        [TaskSave(false)]
        public IOBUser User
        {
            get { return this._user; }
            set
            {
                // As with AssignedToUser, a null value leaves UserSID unchanged.
                this._user = value; 
                this.OnPropertyChanged("User");
                this.OnPropertyChanged("Username");
                if (this._user != null)
                {
                    this.UserSID = this._user.SID;
                }
            }
        }        

        public bool Cancelled
        {
            get
            {
                return this._cancelled;
            }
            set
            {
                this._cancelled = value;
                this.OnPropertyChanged("Cancelled");
            }
        }

        public bool Done
        {
            get
            {
                return this._done;
            }
            set
            {
                this._done = value;
                this.OnPropertyChanged("Done");
            }
        }

        public DateTime DueDate
        {
            get
            {
                return this._dueDate;
            }
            set
            {
                this._dueDate = value;
                this.OnPropertyChanged("DueDate");
            }
        }

        public bool IsAssigned
        {
            get
            {
                // Checks only the user object. A state that was given just a SID reports false
                // here, while AssignedToDifferentUser may still report true.
                return (this.AssignedToUser != null);
            }
        }
        public DateTime StateDate
        {
            get
            {
                return this._stateDate;
            }
            set
            {
                this._stateDate = value;
                this.OnPropertyChanged("StateDate");
            }
        }

        public bool AssignedToDifferentUser
        {
            get
            {
                var different = false;
                // False when there is no assignee SID. Otherwise true when the two SIDs differ,
                // ignoring case. For example, "s-1-5-21" against "S-1-5-21" gives false, against a
                // different SID or a null UserSID gives true.
                if (!string.IsNullOrEmpty(this.AssignedToUserSID))
                {
                    if (string.Compare(this.AssignedToUserSID, this.UserSID,StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        different = true;
                    }
                }
                return different;
            }
        }

        public bool HasOwnerGuid
        {
            // Unlike Guid, OwnerGuid is not set by the constructors, so it stays Guid.Empty until
            // assigned.
            get { return this.OwnerGuid != Guid.Empty; }
        }

        public System.Guid OwnerGuid { get; set; }


        #endregion

        #region methods
        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public ObTasklistItemState()
        {
            // Without a given guid, each state gets a new identity.
            this.Guid = System.Guid.NewGuid();
        }

        /// <summary>
        /// Constructor with guid
        /// </summary>
        public ObTasklistItemState(Guid guid)
        {
            this.Guid = guid;
        }

        #endregion
    }
}
