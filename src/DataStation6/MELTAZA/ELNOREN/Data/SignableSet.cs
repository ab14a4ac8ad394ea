/*
 * Holds one version of a set of information items that can be signed; once a Signature is set, the
 * set reports itself read-only. Sub-items added through AddItem are pointed back at this set. Guid
 * identifies this copy and OriginalGuid the set it was cloned from, and both start out equal.
 * IsActive and HasBeenActiveThisSession track whether the set has been active at any point since
 * the last ResetSession.
 */
using System;
using MELTAZA.ELNOREN.Tools;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// One version of a named set of sub-items that is signed as a whole.
    /// </summary>
    public class SignableSet : InformationItemContainer, ISignableSet
    {
        private ISignature signature;
        private bool isActive;
        private int version;
        private string versionRemarks;
        private string id;

        /// <summary>
        /// A new set gets a fresh Guid, which also serves as its OriginalGuid.
        /// </summary>
        public SignableSet() : this(Guid.NewGuid())
        {
        }

        public SignableSet(Guid guid)
        {
            Guid = guid;
            OriginalGuid = guid;
        }

        public Guid Guid { get; set; }

        public Guid OriginalGuid { get; set; }

        public ISignature Signature
        {
            get { return signature; }
            // Setting a signature, or clearing it with null, marks the set changed. It also
            // announces IsSigned, because IsReadOnly follows it.
            set
            {
                signature = value;
                IsChanged = true;
                OnPropertyChanged("Signature");
                OnPropertyChanged("IsSigned");
            }
        }

        public bool IsSigned
        {
            get { return signature != null; }
        }

        public override bool IsReadOnly
        {
            get { return IsSigned; }
        }

        public ISignature Sign(IOBUser user)
        {
            // Stamps the signature with the local time of the call.
            return Sign(user, DateTime.Now);
        }

        public ISignature Sign(IOBUser user, DateTime timestamp)
        {
            Signature = new Signature(user, timestamp);
            return Signature;
        }

        public int Version
        {
            get { return version; }
            // Unlike VersionRemarks, changing the version does not mark the set changed.
            set { version = value; OnPropertyChanged("Version"); }
        }

        public string VersionRemarks
        {
            get { return versionRemarks; }
            set
            {
                versionRemarks = value;
                IsChanged = true;
                OnPropertyChanged("VersionRemarks");
                OnPropertyChanged("HasRemarks");
            }
        }

        public bool HasRemarks
        {
            get { return !string.IsNullOrEmpty(versionRemarks); }
        }

        public string ID
        {
            get { return id; }
            set { id = value; OnPropertyChanged("ID"); }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                // HasBeenActiveThisSession stays true after IsActive goes back to false, until
                // ResetSession is called.
                if (value)
                    HasBeenActiveThisSession = true;
                OnPropertyChanged("IsActive");
            }
        }

        public bool HasBeenActiveThisSession { get; private set; }

        public void ResetSession()
        {
            // Starts a new session from the current state: a set that is active now counts as
            // having been active in it.
            HasBeenActiveThisSession = isActive;
        }

        public override void AddItem(IInformationItem item)
        {
            base.AddItem(item);
            item.SignableSetBelongedTo = this;
        }

        public object Clone(bool deepCopy, bool generateNewGuids = true)
        {
            // MemberwiseClone copies the signature, version, ID and flags into the clone. The
            // sub-item dictionary is then replaced so the two sets do not share it.
            var result = (SignableSet)MemberwiseClone();
            if (generateNewGuids)
            {
                // The clone gets a new Guid and records the original's Guid as its OriginalGuid;
                // with generateNewGuids false, both keep the original's values.
                result.Guid = Guid.NewGuid();
                result.OriginalGuid = Guid;
            }
            result.SubItems = new Dictionary<Guid, IInformationItem>();
            foreach (var item in SubItems.Values)
            {
                // A shallow copy adds the same item objects, and AddItem then points their
                // SignableSetBelongedTo at the clone.
                var copy = deepCopy ? (IInformationItem)item.Clone(true, false, generateNewGuids) : item;
                result.AddItem(copy);
            }
            // The clone counts as a newly added item.
            result.IsAdded = true;
            return result;
        }

        public override string ToString()
        {
            return ID + " v" + Version;
        }
    }
}
