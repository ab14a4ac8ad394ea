/*
 * Presents a patient record held in an information item as typed properties, with its "Device"
 * children kept as sub-items and an address and general assessment taken from named child items.
 * FromInformationItem and the added and deleted handlers keep the sub-items, the address and the
 * cached assessment item in step with the underlying item. Allergy and communicable disease
 * warnings come from the cached assessment item, and the advisory comes from the patient item
 * itself. Group membership is not read from the item: a caller must pass the known groups to
 * PopulateGroupsBelongedTo before GroupsBelongedTo or the GroupIDs strings hold anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;

using System.Collections;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    public class Patient : InformationItemFillable, IPatient
    {
        /// <summary>
        /// Adds four patient fields to the list that the base class returns, keeping the base
        /// entries first.
        /// </summary>
        protected override IList<string> GetBoundPropertyNames()
        {
            IList<string> boundPropertyNames = base.GetBoundPropertyNames();

            boundPropertyNames.Add("LastName");
            boundPropertyNames.Add("FirstName");
            boundPropertyNames.Add("Deceased");
            boundPropertyNames.Add("InsuranceNumber");

            return boundPropertyNames;
        }

        /// <summary>
        /// Returns a new list copied from the current sub-item values, so adding to or removing
        /// from the result leaves the patient's own device set unchanged.
        /// </summary>
        public IList<IInformationItemFillable> Devices
        {
            get
            {
                return new List<IInformationItemFillable>(this.SubItems.Values);                
            }
        }

 
        /// <summary>
        /// Removes a deleted "Device" child from SubItems by its Guid, but only while the patient's
        /// own item exists and is not itself deleted.
        /// </summary>
        protected override void HandleInformationItemDeleted(IInformationItem deletedItem)
        {
            base.HandleInformationItemDeleted(deletedItem);

            if (null != deletedItem && null != this.InformationItem && false == this.InformationItem.IsDeleted )
            {
                if (deletedItem.ItemType.Name == "Device" )
                {
                              this.SubItems.Remove(deletedItem.Guid);
                }
            }
        }

        public string LastName
        {
            get { return (string)GetInformationItemValue("LastName", ""); }
            set { SetInformationItemValue("LastName", value); }
        }

        public string InsuranceNumber
        {
            get { return (string)GetInformationItemValue("InsuranceNumber", ""); }
            set { SetInformationItemValue("InsuranceNumber", value); }
        }

        /// <summary>
        /// Read-only here although it is listed as a bound property; it reads false when no value
        /// is stored.
        /// </summary>
        public bool Deceased
        {
            get { return (bool)GetInformationItemValue("Deceased", false); }
        }


        public string FirstName
        {
            get { return (string)GetInformationItemValue("FirstName", ""); }
            set { SetInformationItemValue("FirstName", value); }
        }


        public DateTime DateOfBirth
        {
            get { return (DateTime)GetInformationItemValue("DOB", DateTime.MinValue); }
            set { SetInformationItemValue("DOB", value); }
        }

        /// <summary>
        /// Uses an "as" cast, so a stored non-string value reads as null.
        /// </summary>
        public string Gender
        {
            get { return GetInformationItemValue("Gender", "") as string; }
            set { SetInformationItemValue("Gender", value); }
        }

        /// <summary>
        /// Setting false does nothing, so Gender keeps its old value; setting true overwrites it
        /// with "male".
        /// </summary>
        public bool IsMale
        {
            get { return this.Gender == "male"; }
            set { if (value) { this.Gender = "male"; } }
        }

        /// <summary>
        /// Works like IsMale: only a true assignment changes Gender, here to "female".
        /// </summary>
        public bool IsFemale
        {
            get { return this.Gender == "female"; }
            set { if (value) { this.Gender = "female"; } }
        }

        /// <summary>
        /// True when any one of the three warnings applies.
        /// </summary>
        public bool HasWarnings
        {
            get
            {
                return (this.HasAllergies  || this.HasCommunicableDiseases || this.HasAdvisory);            }
        }

        /// <summary>
        /// False when no general assessment item has been cached by FromInformationItem or
        /// HandleInformationItemAdded.
        /// </summary>
        public bool HasAllergies
        {
            get
            {
                bool result = false;
                if (null != generalAssessmentInformationItem)
                {
                    result = generalAssessmentInformationItem.GetValueAsBool("HasAllergies", false);
                }
                return result;
            }
        }


        /// <summary>
        /// Caps long text for display; for example, 200 characters become the first 139 plus "...",
        /// 142 in total, while 140 or fewer pass through unchanged.
        /// </summary>
        public string AllergiesShort
        {
            get
            {
                string allergies = this.Allergies;

                if (null != allergies && allergies.Length >140)
                {
                    allergies = allergies.Substring(0, 139) + "...";
                }

                return allergies;
            }
        }
        
        
        public bool HasCommunicableDiseases
        {
            get
            {
                bool result = false;
                if (null != generalAssessmentInformationItem)
                {
                    result = generalAssessmentInformationItem.GetValueAsBool("HasCommunicableDiseases", false);
                }

                return result;
            }
        }
        /// <summary>
        /// Returns an empty string when there is no cached assessment item.
        /// </summary>
        public  string CommunicableDiseases
        {
            get 
            {
                string result = "";
                if (null != generalAssessmentInformationItem)
                {
                    result = generalAssessmentInformationItem.GetValueAsString("CommunicableDiseases", "");
                }

                return result;
            }
        }

        /// <summary>
        /// Trims the same way as AllergiesShort: over 140 characters becomes 139 characters plus
        /// "...".
        /// </summary>
        public string CommunicableDiseasesShort
        {
            get
            {
                string communicableDiseases = this.CommunicableDiseases;

                if (null != communicableDiseases && communicableDiseases.Length > 140)
                {
                    communicableDiseases = communicableDiseases.Substring(0, 139) + "...";
                }

                return communicableDiseases;
            }
        }

        /// <summary>
        /// True when Advisory is neither null nor empty, so text that is only whitespace still
        /// counts as a warning.
        /// </summary>
        public bool HasAdvisory
        {
            get
            {
                bool result = false;
                if (false == String.IsNullOrEmpty(Advisory))
                {
                    result = true;
                }

                return result;
            }
        }
        /// <summary>
        /// Read from the patient item itself, not from the general assessment item.
        /// </summary>
        public string Advisory
        {
            get
            {
                return GetInformationItemValue("Advisory", "") as string;
            }
        }

        /// <summary>
        /// Cuts to 137 characters plus "...", so a 200-character advisory becomes exactly 140
        /// characters.
        /// </summary>
        public string AdvisoryShort
        {
            get
            {
                string advisory = this.Advisory;

                if (null != advisory && advisory.Length > 140)
                {
                    advisory = advisory.Substring(0, 137) + "...";
                }

                return advisory;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no cached assessment item, so callers get ""
        /// rather than null.
        /// </summary>
        public string Allergies
        {
            get
            {
                string result = "";
                if (null != generalAssessmentInformationItem)
                {
                    result = generalAssessmentInformationItem.GetValueAsString("Allergies", "");
                }

                return result;
            }
        }

        /// <summary>
        /// Only set through GetPatientAddressFromInformationItem or the property setter; it stays
        /// null until an authorised load finds a "PatientAddress" child.
        /// </summary>
        private IAddress patientAddress;
        /// <summary>
        /// Cached "GeneralAssessment" child that the allergy and communicable disease properties
        /// read; it is replaced on each load and becomes null when that child is not found.
        /// </summary>
        private IInformationItem generalAssessmentInformationItem;

        /// <summary>
        /// Raises PropertyChanged only when a different reference is assigned.
        /// </summary>
        public IAddress PatientAddress
        {
            get
            {
                return this.patientAddress;
            }
            set
            {
                if (this.patientAddress != value)
                {
                    this.patientAddress = value;
                    OnPropertyChanged("PatientAddress");
                }
            }
        }

        public IList<IGroup> GroupsBelongedTo { get; set; }

        /// <summary>
        /// An added "PatientAddress" child triggers a reload of the address, and an added
        /// "GeneralAssessment" child triggers a re-cache of the assessment. Any added "Device" item
        /// makes the device sub-items update from the patient's item with depth 0.
        /// </summary>
        protected override void HandleInformationItemAdded(IInformationItem addedItem)
        {
            base.HandleInformationItemAdded(addedItem);
            if (addedItem.ID == "PatientAddress")
            {
                GetPatientAddressFromInformationItem(this.InformationItem);
            } 

            else if (addedItem.ID == "GeneralAssessment")
            {

                Console.WriteLine("TODO: Handle added GeneralAssessment"); 

                GetPatientGeneralAssessmentFromInformationItem(this.InformationItem);
            } 

            if (addedItem.ItemType.Name == "Device")
            {
                UpdateSubItemsFromInformationItem(this.InformationItem, "Device", typeof(Device),0);
            }
        }

        /// <summary>
        /// The base class is always filled without a depth. Devices are loaded only when
        /// populateSubItemsDepth is above 0, so CreateFromInformationItem, which uses the default
        /// of 0, leaves them out. The address and assessment are refreshed on every call.
        /// </summary>
        public override void FromInformationItem(IInformationItem sourceInformationItem, int populateSubItemsDepth = 0)
        {
            base.FromInformationItem(sourceInformationItem);

            if (populateSubItemsDepth > 0)
            {
                UpdateSubItemsFromInformationItem(sourceInformationItem, "Device", typeof(Device), populateSubItemsDepth);
            }
            GetPatientAddressFromInformationItem(sourceInformationItem);
            GetPatientGeneralAssessmentFromInformationItem(sourceInformationItem);
        }

        /// <summary>
        /// Rebuilds GroupsBelongedTo from the given groups, keeping those whose Patients contain
        /// this patient's Guid. A null or empty list gives an empty list, not null. The HashSet
        /// drops a group passed in more than once. Change notices are raised for the two derived ID
        /// strings as well, since they are computed from this list.
        /// </summary>
        public void PopulateGroupsBelongedTo(IList<IGroup> availableGroups)
        {
            HashSet<IGroup> groupsBelongedTo = new HashSet<IGroup>();

            if (null != availableGroups )
            { 

                foreach (var group in availableGroups)
                {
                    if (null != group)
                    {
                        // The Guid is copied once into a local that the lambda captures.
                        Guid guidToMatch = this.Guid;
                        var matchingPatientGuid = group.Patients.FirstOrDefault(x => x.Guid == guidToMatch);
                        if (null != matchingPatientGuid)
                        {
                            groupsBelongedTo.Add(group);
                        }
                    }
                }
            }
            this.GroupsBelongedTo = new List<IGroup>(groupsBelongedTo);
            OnPropertyChanged("GroupsBelongedTo");
            OnPropertyChanged("GroupIDsAscending");
            OnPropertyChanged("GroupIDsDescending");
        }

        /// <summary>
        /// Joins the group IDs in list order, each followed by ":::"; for example, groups "A" and
        /// "B" give "A:::B:::", and no groups give "".
        /// </summary>
        public string GroupIDsAscending
        {
            get
            {
                var groupIDs = "";
                var groups = this.GroupsBelongedTo;

                if (null != groups && groups.Count >0 )
                {
                    foreach ( var group in groups )
                    {
                        groupIDs = groupIDs + group.ID + ":::";
                    }
                    return groupIDs;
                }
                return "";
            }
        }
        
        /// <summary>
        /// Uses the LINQ Reverse on the interface, so the stored list is not changed; groups "A"
        /// and "B" give "B:::A:::".
        /// </summary>
        public string GroupIDsDescending
        {
            get
            {
                var groupIDs = "";
                var groups = this.GroupsBelongedTo;

                if (null != groups && groups.Count > 0)
                {
                    foreach (var group in groups.Reverse())
                    {
                        groupIDs = groupIDs + group.ID + ":::";
                    }
                    return groupIDs;
                }
                return "";
            }
        }


        /// <summary>
        /// The address loads only when the signed-in user has the ReadAll permission, or has the
        /// ReadOwn permission and is linked to this patient, or has the "DefaultDS6" permission.
        /// With no manager, authoriser or user, or without permission, the current PatientAddress
        /// is left as it is rather than cleared.
        /// </summary>
        private void GetPatientAddressFromInformationItem(IInformationItem sourceInformationItem)
        {

            var informationManager = InformationManager.GetInstance();
            bool isAuthorised = false;
            if (null != informationManager)
            { 
                var oauth = informationManager.Authoriser;
                if (null != oauth)
                {
                    if (null != oauth.User)
                    {
                        string permission = "Patient-Address";
                        isAuthorised = oauth.IsAuthorisedTo("ReadAll-" + permission) || (oauth.IsAuthorisedTo("ReadOwn-" + permission) && this.InformationItem.HasAssociatedUser(oauth.User.Guid)) || oauth.IsAuthorisedTo("DefaultDS6"); 
                    }
                }
            }

            if (true == isAuthorised)
            { 

                var patientAddressItem = sourceInformationItem.GetItem("PatientAddress", "Address", false);
                if (null != patientAddressItem)
                {
                    // An existing Address object is reused and refilled, so PropertyChanged for
                    // PatientAddress fires only when the first one is created.
                    if (null == this.PatientAddress)
                    {
                        this.PatientAddress = new Address();
                    }

                    this.PatientAddress.FromInformationItem(patientAddressItem);
                }
            }
        }

        /// <summary>
        /// Replaces the cached item each time, so a source without a "GeneralAssessment" child
        /// resets the warnings to their empty defaults.
        /// </summary>
        private void GetPatientGeneralAssessmentFromInformationItem(IInformationItem sourceInformationItem)
        {

            this.generalAssessmentInformationItem = sourceInformationItem.GetItem("GeneralAssessment", "Assessment", false);
        }



        /// <summary>
        /// Builds a Patient without devices, because FromInformationItem runs with its default
        /// depth of 0.
        /// </summary>
        public static Patient CreateFromInformationItem(IInformationItem sourceInformationItem)
        {
            Patient newPatient = new Patient();
            newPatient.FromInformationItem(sourceInformationItem);
            return newPatient;
        }

        /// <summary>
        /// Produces text such as "Patient: 7 (Smith, Ann)"; empty names leave only the comma and
        /// the space.
        /// </summary>
        public override string ToString()
        {
            return this.InformationItemTypeName + ": " + this.ID + " ("+ LastName + ", " + FirstName + ")";
        }

        protected override string InformationItemTypeName
        {
            get { return "Patient"; }
        }

        /// <summary>
        /// Names "Device" as the item type used for this patient's main sub-items.
        /// </summary>
        protected override string InformationItemTypeNameForMainSubItems 
        {
            get { return "Device";} 
        }
    }
}
