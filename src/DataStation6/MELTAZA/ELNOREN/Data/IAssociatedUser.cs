using System;
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A user that is associated with this information item in some way.
    /// Behaves the same as IUser except that all opertaions are carried out
    /// via the containing IInformationItem
    /// </summary>
    public interface IAssociatedUser : IDirtiable, INotifyPropertyChanged
    {
        /// <summary>
        /// Guid for the user
        /// </summary>
        Guid UserGuid { get; set; }
    }
}
