using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Tracks a linked user by GUID. A change to UserGuid marks the object as changed and raises a
    /// property notification, but only when the value actually differs.
    /// </summary>
    public class AssociatedUser : Dirtiable, IAssociatedUser
    {
        private Guid userGuid = Guid.Empty;

        /// <summary>
        /// create a new associated user for the specified user
        /// </summary>
        public AssociatedUser(Guid guid)
        {
            userGuid = guid;
        }

        #region IAssociatedUser Members

        /// <summary>
        /// The unique ID of the associated user object
        /// </summary>
        public Guid UserGuid
        {
            get 
            {
                return userGuid;
            }
            set
            {
                // Assigning the same GUID does nothing, so rebinding never marks the object dirty.
                if (value != userGuid)
                {
                    userGuid = value;
                    IsChanged = true;
                    OnPropertyChanged("UserGuid");
                }
            }
        }
        
        #endregion
    }
}
