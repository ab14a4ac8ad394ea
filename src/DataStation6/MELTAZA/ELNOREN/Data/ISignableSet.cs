using System;
using System.Linq;
using System.ComponentModel;
using System.Security.Principal;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A signable set of information items - signable sets are used to
    /// 1. immutable sets of data, for example a finalised set of permissions grants
    ///         that can be stored in a file/database
    /// 2. version control of sets of data, such as a master profile
    /// </summary>
    public interface ISignableSet : IInformationItemContainer, INotifyPropertyChanged, IDirtiable
    {
        /// <summary>
        /// A guid that uniquely identifies this SignableSet
        /// </summary>
        Guid Guid { get; set; }

        /// <summary>
        /// Guid identifying the original item that this item was created from. This is only
        /// set when a new set is signed for the item. (e.g. SignSet(..., true).)
        /// </summary>
        Guid OriginalGuid { get; set; }

        /// <summary>
        /// Security based signature on information items
        /// </summary>
        ISignature Signature
        {
            // Setting a non-null signature is what makes IsSigned true for this set.
            get;
            set;
        }

        /// <summary>
        /// Determines if the container has a signature on it
        /// </summary>
        bool IsSigned { get; }

        /// <summary>
        /// Used to sign the items in this object with user and timestamp
        /// </summary>
        /// <param name="user">User to use for the signature</param>
        /// <returns>An instance of the added signature</returns>
        ISignature Sign(IOBUser user);

        /// <summary>
        /// Used to sign the items in this object, a user and timestamp is required
        /// </summary>
        /// <param name="user">User to use for the signature</param>
        /// <param name="timestamp">Timestamp to use for the signature</param>
        /// <returns>An instance of the added signature</returns>
        ISignature Sign(IOBUser user, DateTime timestamp);

        /// <summary>
        /// Version of the informationitem that contains this data. If the ID of the information
        /// item changes (or a new 'version' is made as in a version control type process),
        /// the version number should increment.
        /// </summary>
        int Version { get; set; }

        /// <summary>
        /// Stored version information on the current source of data for this information item
        /// with names but unsaved versions not set
        /// </summary>
        String VersionRemarks { get; set; }

        /// <summary>
        /// Set to true if a valid version revisal remark exists
        /// </summary>
        bool HasRemarks { get; }

        /// <summary>
        /// This identifier can be used to reference the signableset.
        /// </summary>
        String ID { get; set; }

        /// <summary>
        /// Whether the set is active or not. Only one version of a given set is allowed to
        /// have a signature (enforced for all new signabe sets).
        /// Used for version control, i.e. master profiles. New versions can be entered into the database and switched
        /// to if the signatures match.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Whether this set has been made the active set this session. This property is used when sorting
        /// which sets are considered most relevant to a client. It will only be set once per item per session. If
        /// it is false when the property is accessed, the active state of the child sets and parent items
        /// is analysed to select the most appropriate relevant item.
        /// </summary>
        bool HasBeenActiveThisSession { get; }

        /// <summary>
        /// Reset the session for this set
        /// </summary>
        void ResetSession();

        /// <summary>
        /// The defaults make a deep or shallow copy that gets new Guids. Keep the Guids only if the
        /// copy will not sit beside the original in the same item, since sets are found by Guid.
        /// </summary>
        object Clone(bool deepCopy, bool generateNewGuids = true);
    }
}
