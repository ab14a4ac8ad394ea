using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Data {
    /// <summary>
    /// Represents the Company or other business using ElnoRen, underneath which (as sub- items) fall the individual Patients.
    /// </summary>
    public class Company : InformationItemFillable, ICompany {
        private IAddress companyAddress; // the address of the Company
        
        #region Utility methods (internal use and implementation of base methods)
        
        /// <summary>
        /// The list of property names that need WPF data bindings in Company.
        /// </summary>
        /// <returns>The list of property names bound to WPF controls</returns>
        protected override IList<string> GetBoundPropertyNames() {
            // The base list is extended, not replaced, so the inherited bound properties stay
            // bound.
            IList<string> boundPropertyNames = base.GetBoundPropertyNames();

            boundPropertyNames.Add("Name");
            boundPropertyNames.Add("Email");
            boundPropertyNames.Add("ProductionRemarks");
            boundPropertyNames.Add("HasProductionRemarks");

            return boundPropertyNames;
        }
        
        /// <summary>
        /// Company needs to handle Patient items (to add new Patients, and remove deleted Patients) and the Address item.
        /// </summary>
        /// <param name="addedItem">The item that was added to the root InformationItem.</param>
        protected override void HandleInformationItemAdded(IInformationItem addedItem) {
            // let the base class do the actual Item -> Property transition
            base.HandleInformationItemAdded(addedItem);
            
            // the CompanyAddress (which is a Address child item) does not have its own wrapper.
            if (addedItem.ID == "CompanyAddress") {
                // so explicitly get the sub-item and set this to be our CompanyAddress
                GetCompanyAddressFromInformationItem(this.InformationItem);
            }
            
            // sub-items, as long as they're Patient types, need to be handled too.
            if (addedItem.ItemType.Name == "Patient") {
                // The sub-items are rebuilt from the information item at depth 0 after any Patient
                // is added, so the new patient gets a wrapper without its own children being
                // populated.
                UpdateSubItemsFromInformationItem(this.InformationItem, "Patient", typeof(Patient), 0);
            }
        }
        
        protected override bool CheckSubItemAcceptable(IInformationItem informationSubItem) {
            bool checkGivesAcceptable = base.CheckSubItemAcceptable(informationSubItem);
            
            // Deceased patients are refused as sub-items only when HideDeceasedPatients is set and
            // the base check has already accepted them. A patient without a Deceased value counts
            // as living.
            if (checkGivesAcceptable && this.HideDeceasedPatients && informationSubItem != null) {
                if (informationSubItem.GetValueAsBool("Deceased", false)) {
                    checkGivesAcceptable = false;
                }
            }
            return checkGivesAcceptable;
        }
        
        /// <summary>
        /// Company needs to handle Patient items (to add new Patients, and remove deleted Patients) and the Address item.
        /// </summary>
        /// <param name="deletedItem">The item that was deleted from the root InformationItem.</param>
        protected override void HandleInformationItemDeleted(IInformationItem deletedItem) {
            // let the base class do the SubItem wrapper management
            base.HandleInformationItemDeleted(deletedItem);
            
            // if the parameter value was not null (and therefore the base class did anything) and
            //    the owning information item is not null or deleted and
            //    the item deleted was a patient
            if (deletedItem != null && InformationItem != null && !InformationItem.IsDeleted && deletedItem.ItemType.Name == "Patient") {
                // remove the Patient from Company property SubItems.
                SubItems.Remove(deletedItem.Guid);
            }//end if
        }
        #endregion

        #region To and from information item methods
        #endregion

        #region Convenient properties
        /// <summary>
        /// A convenient property for access to the Company NAME property
        /// </summary>
        public string Name {
            get { return (string)GetInformationItemValue("Name", ""); }
            set { SetInformationItemValue("Name", value); }
        }

        /// <summary>
        /// A convenient property for access to the Company EMAIL value
        /// </summary>
        public string Email {
            get { return (string)GetInformationItemValue("Email", ""); }
            set { SetInformationItemValue("Email", value); }
        }
        
        public string ProductionRemarks {
            get { return (string)GetInformationItemValue("ProductionRemarks", ""); }
            set { SetInformationItemValue("ProductionRemarks", value); }
        }
        
        public bool HasProductionRemarks {
            // This is derived from ProductionRemarks, and both names are bound together in
            // GetBoundPropertyNames.
            get { return !String.IsNullOrEmpty(ProductionRemarks); }
        }
        
        public IList<IInformationItemFillable> Patients {
            // This returns a new list on each read. Adding to or removing from it does not change
            // SubItems.
            get { return new List<IInformationItemFillable>(SubItems.Values); }
        }

        /// <summary>
        /// Referencing the ICompany.CompanyAddress property
        /// </summary>
        public IAddress CompanyAddress {
            get {
                return companyAddress;
            }
            set {
                // The property change is raised only when the reference actually changes.
                // Refilling the same Address object raises nothing here.
                if (companyAddress != value) {
           
                    // Update our variable
                    companyAddress = value;

                    // Sability code - since the Address itself is not part of the SubItems collection, we do NOT need to make changes to the owning InformationItem

                    // positively notify anything - WPF, etc - observing this property
                    OnPropertyChanged("CompanyAddress");
                }
            }
        }

        public bool IsHomeCompany {
            get {
                bool isHome = false;
                
                if (this.InformationItem != null) {
                    // This reads the IsHomeCompany flag from an ApplicationState child with the ID
                    // State. It is false when there is no information item or no such child.
                    IInformationItem appState = this.InformationItem.GetItem("State", "ApplicationState", false);
                    
                    if (appState != null) {
                        isHome = appState.GetValueAsBool("IsHomeCompany", false);
                    }
                }
                
                return isHome;
            }
        }
        
        /// <summary>
        /// A convenient property for access to the Company's HideDeceasedPatients setting
        /// </summary>
        public bool HideDeceasedPatients { get; set; }
        #endregion

        /// <summary>
        /// Create a fully configured company object, including wrapper, attached to the supplied information item
        /// </summary>
        /// <param name="sourceInformationItem">The InformationItem of type Company</param>
        /// <returns>A properly configured Company object</returns>
        public static Company CreateFromInformationItem(IInformationItem sourceInformationItem) {
            // create the company object
            Company newCompany = new Company();
            
            // attach it to this information item - populate skeletal sub-items - base class handles that
            newCompany.FromInformationItem(sourceInformationItem,0);
            
            return newCompany;
        }

        /// <summary>
        /// An overridden reverse-lookup to just attach, but populate sub-items, particularly for patients, to a specific depth
        /// </summary>
        /// <param name="sourceInformationItem">The InformationItem of type Company</param>
        /// <param name="populateSubItemsDepth">The depth of sub-item population</param>
        public override void FromInformationItem(IInformationItem sourceInformationItem, int populateSubItemsDepth = 0) {
            // attach it to this information item
            // the base class handles patients at this depth too
            base.FromInformationItem(sourceInformationItem, 0);
            
            if (populateSubItemsDepth > 0) {
                UpdateSubItemsFromInformationItem(sourceInformationItem, "Patient", typeof(Patient), populateSubItemsDepth);
            }
            
            // we need to manually handle the address
            GetCompanyAddressFromInformationItem(sourceInformationItem);
        }

        /// <summary>
        /// The Target Type name - used by the base class when processing To and From requests.
        /// Make sure it matches the InformationItem Type (TypeName) in the ElnoRen.ElnoRen2 definition
        /// </summary>
        protected override string InformationItemTypeName {
            get { return "Company"; }
        }
        
        private void GetCompanyAddressFromInformationItem(IInformationItem sourceInformationItem) {
            IInformationItem addressItem = sourceInformationItem.GetItem("CompanyAddress", "Address", false);
            
            if (addressItem != null) {
                // An existing Address wrapper is reused and refilled rather than replaced, so
                // bindings already holding it keep working. When there is no address item, the old
                // address is left unchanged.
                if (CompanyAddress == null) {
                    CompanyAddress = new Address();
                }
                
                // use the overridden version of FromInformationItem to populate from the specified item
                ((IInformationItemFillable)CompanyAddress).FromInformationItem(addressItem, 0);
            }
        }
        
        /// <summary>
        /// Provide something meaningful when the object is converted to a string
        /// </summary>
        /// <returns>A "debugger friendly" string for the company</returns>
        public override string ToString() {
            // The format is "Company: id (name)", which is meant for debugging output only.
            return InformationItemTypeName + ": " + ID + " (" + Name + ")";
        }
    }
}

namespace MELTAZA.ELNOREN.Data {
    /// <summary>
    /// A Data wrapper for Address information.
    /// </summary>
    public class Address : InformationItemFillable, IAddress {
        #region Utility methods (internal use and implementation of base methods)
        /// <summary>
        /// The list of property names that need WPF data bindings in Address.
        /// </summary>
        /// <returns>The list of property names bound to WPF controls</returns>
        protected override IList<string> GetBoundPropertyNames() {
            IList<string> boundPropertyNames = base.GetBoundPropertyNames();

            boundPropertyNames.Add("ContactName");
            boundPropertyNames.Add("AddressLine1");
            boundPropertyNames.Add("AddressLine2");
            boundPropertyNames.Add("City");
            boundPropertyNames.Add("StateCounty");
            boundPropertyNames.Add("PostcodeZIP");
            boundPropertyNames.Add("Country");
            boundPropertyNames.Add("CountryID");
            
            return boundPropertyNames;
        }
        
        /// <summary>
        /// Address and Attachment turn off the metadata to property conversion, while Company keeps
        /// the base default.
        /// </summary>
        protected override bool IncludeMetaData {
            get {
                // we don't need any of the meta data from Address converted through to its properties
                return false;
            }
        }
        
        protected override void PassOnPropertyChangedEvent(string propertyName) {
            // make sure the base class still gets to process its property changed events - that provides us Utility, etc.
            base.PassOnPropertyChangedEvent(propertyName);
            
            // Both summaries are built from these fields, so each field change re-announces the
            // summaries to their bindings.
            switch (propertyName) {
                case "ContactName":
                case "AddressLine1":
                case "AddressLine2":
                case "City":
                case "StateCounty":
                case "PostcodeZIP":
                case "Country":
                case "CountryID":
                    // positively notify anything - WPF, etc - observing this property
                    OnPropertyChanged("AddressSummaryWithoutContact");
                    OnPropertyChanged("AddressSummary");
                    break;
            }
        }
        #endregion

        #region Convenient properties
        /// <summary>
        /// A convenient property for access to a contact name at this address
        /// </summary>
        public string ContactName {
            get { return (string)GetInformationItemValue("ContactName", ""); }
            set { SetInformationItemValue("ContactName", value); }
        }
        
        /// <summary>
        /// A convenient property for access to the first line of the Address
        /// </summary>
        public string AddressLine1 {
            get { return (string)GetInformationItemValue("AddressLine1", ""); }
            set { SetInformationItemValue("AddressLine1", value); }
        }

        /// <summary>
        /// A convenient property for access to the second line of the Address
        /// </summary>
        public string AddressLine2 {
            get { return (string)GetInformationItemValue("AddressLine2", ""); }
            set { SetInformationItemValue("AddressLine2", value); }
        }

        /// <summary>
        /// A convenient property for access to the post town of the Address
        /// </summary>
        public string City {
            get { return (string)GetInformationItemValue("City", ""); }
            set { SetInformationItemValue("City", value); }
        }

        /// <summary>
        /// A convenient property for access to the state or county for the Address
        /// </summary>
        public string StateCounty {
            get { return (string)GetInformationItemValue("StateCounty", ""); }
            set { SetInformationItemValue("StateCounty", value); }
        }

        /// <summary>
        /// A convenient property for access to the postcode or ZIP code for the Address
        /// </summary>
        public string PostcodeZIP {
            get { return (string)GetInformationItemValue("PostcodeZIP", ""); }
            set { SetInformationItemValue("PostcodeZIP", value); }
        }

        /// <summary>
        /// A convenient property for access to the customer facing string name of the country for this Address, for displaying to the User
        /// </summary>
        public string Country {
            get { return (string)GetInformationItemValue("Country", ""); }
            set { SetInformationItemValue("Country", value); }
        }

        /// <summary>
        /// A convenient property for access to the identifier of the country for this Address, for internal program logic and comparisons
        /// </summary>
        public string CountryID {
            get { return (string)GetInformationItemValue("CountryID", ""); }
            set { SetInformationItemValue("CountryID", value); }
        }
        #endregion
        
        /// <summary>
        /// A static convenience method for creating and populating an Address object from an information item
        /// </summary>
        /// <param name="sourceInformationItem">The information item representing an address</param>
        /// <returns>An Address object, populated and with its wrapper attached</returns>
        public static Address CreateFromInformationItem(IInformationItem sourceInformationItem) {
            // create a new Address object
            Address newItem = new Address();
            
            // attach it to the information item - and trigger populating it with sub-items. Information Item takes a while to populate.
            newItem.FromInformationItem(sourceInformationItem, 0);
            
            return newItem;
        }
        
        /// <summary>
        /// The Target Type name - used by the base class when processing To and From requests.
        /// Make sure it matches the InformationItem Type (TypeName) in the ElnoRen.ElnoRen2 definition
        /// </summary>
        protected override string InformationItemTypeName {
            get { return "Address"; }
        }
        
        /// <summary>
        /// Provide something meaningful when the object is converted to a string
        /// </summary>
        /// <returns>A "debugger friendly" string for the address</returns>
        public override string ToString() {
            return InformationItemTypeName + ": " + AddressSummary;
        }
        
        /// <summary>
        /// A Convenient method to return a formatted string combining the contact name and address information separated by commas.
        /// </summary>
        /// <value>
        /// A composite string which combines (as available) Contact Name, Address Line 1 and 2, City, State or County, Postcode or ZIP, Country.
        /// </value>
        public string AddressSummary {
            get {
                string result;
                
                // The contact name is put in front only when present. When the rest is empty this
                // gives "Name, " with a trailing comma.
                if (!String.IsNullOrEmpty(ContactName)) {
                    result = ContactName + ", " + AddressSummaryWithoutContact;
                } else {
                    result = AddressSummaryWithoutContact;
                }
                
                return result;
            }
        }
        
        /// <summary>
        /// A Convenient method to return a formatted string combining the  address information.
        /// </summary>
        /// <value>
        /// A composite string which combines (as available) Address Line 1 and 2, City, State or County, Postcode or ZIP, Country.
        /// </value>
        public string AddressSummaryWithoutContact {
            get {
                string[] addressParts = new[] { AddressLine1, AddressLine2 };
                string[] locationParts = new[] { City, StateCounty, PostcodeZIP, Country };
                
                // discard any null leading lines - we'll want to join by commas to be pleasant for users.
                addressParts = addressParts.SkipWhile(x => String.IsNullOrEmpty(x)).ToArray();
                // SkipWhile drops only leading empty parts, and empties in the middle are still
                // joined. For example, City "", StateCounty "Kent", PostcodeZIP "", Country "UK"
                // gives "Kent, , UK".
                locationParts = locationParts.SkipWhile(x => String.IsNullOrEmpty(x)).ToArray();
                
                string addressLine = String.Join(", ", addressParts);
                string countyPostcodeLine = String.Join(", ", locationParts);
                
                string result;
                
                // The two groups are joined with a comma only when both are non-empty, so no
                // leading or trailing comma appears. When every part is empty the result is "".
                if (!String.IsNullOrEmpty(addressLine) && !String.IsNullOrEmpty(countyPostcodeLine)) {
                    result = addressLine + ", " + countyPostcodeLine;
                } else if (!String.IsNullOrEmpty(addressLine)) {
                    result = addressLine;
                } else if (!String.IsNullOrEmpty(countyPostcodeLine)) {
                    result = countyPostcodeLine;
                } else {
                    result = "";
                }
                
                return result;
            }
        }

    }
}

namespace MELTAZA.ELNOREN.Data {
    public class Attachment : InformationItemFillable, IAttachment {
        /// <summary>
        /// A keeper of the content in its uncompressed format, to avoid recalculating with the compression every time
        /// </summary>
        private byte[] cachedUncompressedContent;
        
        /// <summary>
        /// A keeper of the preview content in its uncompressed format, to avoid recalculating with the compression every time
        /// </summary>
        private byte[] cachedUncompressedPreview;
        
        public Attachment() {
            // New attachments create a preview by default each time Content is set, and callers
            // must turn this off before setting Content to skip thumbnail work.
            AutoGeneratePreview = true;
        }

        public override string ToString() {
            return InformationItemTypeName + ": " + ID;
        }

        #region Utility methods (internal use and implementation of base methods)
        /// <summary>
        /// The list of property names that need WPF data bindings in Attachment.
        /// </summary>
        /// <returns>The list of property names bound to WPF controls</returns>
        protected override IList<string> GetBoundPropertyNames() {
            IList<string> boundPropertyNames = base.GetBoundPropertyNames();

            boundPropertyNames.Add("Label");
            boundPropertyNames.Add("Filename");
            boundPropertyNames.Add("Filetype");
            boundPropertyNames.Add("Content");
            
            return boundPropertyNames;
        }
        protected override bool IncludeMetaData {
            get {
                // we don't need any of the meta data from Attachment converted through to its properties
                return false;
            }
        }
        protected override void PassOnPropertyChangedEvent(string propertyName) {
            // make sure the base class still gets to process its property changed events - that provides us Utility, etc.
            base.PassOnPropertyChangedEvent(propertyName);
            
            switch (propertyName) {
                case "Content":
                    // The size properties are computed from Content, so bindings on them have to
                    // be told when Content changes.
                    OnPropertyChanged("FileSizeBytes");
                    OnPropertyChanged("FileSizeKB");
                    break;
                
                default:
                    break;
            }//endswitch
            
        }
        #endregion
        

        /// <summary>
        /// A static convenience method for creating and populating an Attachment object from an information item
        /// </summary>
        /// <param name="sourceInformationItem">The information item representing an attachment</param>
        /// <returns>An attachment object, populated and with its wrapper attached</returns>
        public static Attachment CreateFromInformationItem(IInformationItem sourceInformationItem) {
            // create a new Attachment object
            Attachment newItem = new Attachment();
            
            // attach it to the information item - and trigger populating it with sub-items. Information Item takes a while to populate
            newItem.FromInformationItem(sourceInformationItem, 0);
            
            return newItem;
        }

        /// <summary>
        /// The Target Type name - used by the base class when processing To and From requests.
        /// Make sure it matches the InformationItem Type (TypeName) in the ElnoRen.ElnoRen2 definition
        /// </summary>
        protected override string InformationItemTypeName {
            get { return "Attachment"; }
        }
        
        #region Convenient properties
        
        /// <summary>
        /// A convenient property for access to a string label for the attachment, if the User wants something more specific
        /// </summary>
        /// <remarks>
        /// Setter will raise a changed property event
        /// </remarks>
        public string Label {
            get {
                return GetInformationItemValue("Label", "") as String;
            }
            set {
                // regardless of whether there was an existing value we want to update in case the displayed cached value
                // is somehow out of sync with the document

                if (GetInformationItemValue("Label", "") as String != value) {
                    SetInformationItemValue("Label", value);
                    OnPropertyChanged("HasLabel");
                }
            }
        }
        
        /// <summary>
        /// A convenient property for indicating whether we consider the content to also be the preview for the content.
        /// </summary>
        /// <remarks>
        /// Setter will raise a changed property event
        /// </remarks>
        public bool UseContentAsPreview {
            get {
                return (bool)GetInformationItemValue("UseContentAsPreview", false);
            }
            set {
                // The change is written and announced only when the stored value differs, which
                // avoids redundant change events for bindings.
                if ((bool)GetInformationItemValue("UseContentAsPreview", false) != value) {
                    SetInformationItemValue("UseContentAsPreview", value);
                    OnPropertyChanged("UseContentAsPreview");
                }
            }
        }
        
        /// <summary>
        /// A convenient property to indicate that the Content has been compressed for storage (and does not represent true content)
        /// </summary>
        public bool CompressedForStorage {
            get {
                return (bool)GetInformationItemValue("CompressedForStorage", false);
            }
            protected set {
                SetInformationItemValue("CompressedForStorage", value);
            }
        }
        
        /// <summary>
        /// A convenient property to indicate that the Preview has been compressed for storage (and does not represent true content)
        /// </summary>
        public bool PreviewCompressedForStorage {
            get {
                return (bool)GetInformationItemValue("PreviewCompressedForStorage", false);
            }
            protected set {
                SetInformationItemValue("PreviewCompressedForStorage", value);
            }
        }
        
        /// <summary>
        /// A convenient property to indicate that an attachment has been deleted
        /// </summary>
        public bool IsDeleted {
            get {
                return (bool)GetInformationItemValue("AttachmentDeleted", false);
            }
            set {
                SetInformationItemValue("AttachmentDeleted", value);
            }
        }
        
        /// <summary>
        /// A convenient property to provide for a reason why the attachment has been deleted.
        /// </summary>
        public string DeletionInfo {
            get {
                return (string)GetInformationItemValue("DeletionInfo", null);
            }
            set {
                SetInformationItemValue("DeletionInfo", value);
            }
        }
        /// <summary>
        /// A convenient property indicating the date this attachment was deleted.
        /// </summary>
        public DateTime DeletionDate {
            get {
                // DateTime.MinValue is returned when no deletion date is stored, so callers can
                // test for it to mean not deleted.
                return (DateTime)GetInformationItemValue("DeletionDate", DateTime.MinValue);
            }
            set {
                SetInformationItemValue("DeletionDate", value);
            }
        }
        
        /// <summary>
        /// Provide the preview image as an image source
        /// </summary>
        public ImageSource PreviewImage { get; set; }

        /// <summary>
        /// Provide a quick check as to whether there is a Label to display about the Attachment.
        /// </summary>
        public bool HasLabel {
            get {
                return !String.IsNullOrEmpty(Label);
            }
        }
        
        /// <summary>
        /// The byte array representing the actual file content of this attachment
        /// </summary>
        /// <remarks>
        /// Setter will raise a changed property event
        /// </remarks>
        public byte[] Content {
            get {
                byte[] uncompressedContent;
                
                // we check to see if we have already decompressed this for ease of performance
                if (cachedUncompressedContent != null) {
                    uncompressedContent = cachedUncompressedContent;
                } else if (CompressedForStorage) {
                    // If CompressedContent is not valid GZip, Uncompress returns null, so Content
                    // reads as null and FileSizeBytes as 0.
                    uncompressedContent = Uncompress(CompressedContent);
                } else {
                    uncompressedContent = GetInformationItemValue("Content", null) as byte[];
                }
                
                return uncompressedContent;
            }
            set {
                if (value != null) {
                    byte [] compressedContent = Compress(value);
                    
                    // don't bother compressing small values. Only compress if the Compression will actually compress the content
                    if (compressedContent != null && compressedContent.Length < value.Length) {
                        SetInformationItemValue("CompressedContent", compressedContent);
                        SetInformationItemValue("Content", null);
                        CompressedForStorage = true;
                    } else {
                        SetInformationItemValue("CompressedContent", null);
                        SetInformationItemValue("Content", value);
                        CompressedForStorage = false;
                    }
                } else {
                    SetInformationItemValue("CompressedContent", null);
                    SetInformationItemValue("Content", value);
                    CompressedForStorage = false;
                }//endif compression handlings
                
                // automatically create a thumbnail
                if (AutoGeneratePreview) {
                    byte[] previewImage = GeneratePreviewForContent(value);
                    
                    if (previewImage != null) {
                        // previewImage is non-null only when value was non-null, so value.Length
                        // is reached only with a non-null value. For example, a 40 KB photo with a
                        // 12 KB PNG thumbnail stores the thumbnail, while a tiny image whose PNG
                        // thumbnail is not smaller is shown through the content itself.
                        if (previewImage.Length < value.Length) {
                            Preview = previewImage;
                        } else {
                            // if the preview turns out to equal content, just point at the content again with Preview, don't duplicate the data
                            UseContentAsPreview = true;
                            Preview = null;
                        }//endif preview smaller than content
                    } else {
                        // no preview could be made for this content, so drop any earlier preview
                        UseContentAsPreview = false;
                        Preview = null;
                    }
                }//endif autogenerate preview
                
                // update our cache of the content - so that repeat accesses of Content are atomic ops, not compute intensive triggeres of GZIP
                cachedUncompressedContent = value;
            }//end setter
        }//end property
        
        /// <summary>
        /// Facilitate testing whether this attachment has a preview - if there's a preview image that's all we need to know for this class - if not we're not going to generate it
        /// </summary>
        public bool HasPreviewImage {
            get {
                // This looks only at the PreviewImage source, not at the Preview bytes. An
                // attachment can have stored preview bytes and still report false here.
                if (PreviewImage != null) {
                    return true;
                }
                
                return false;
            }
        }
        
        /// <summary>
        /// The byte array representing the preview of this attachment - the content itself when the content is used as its own preview
        /// </summary>
        public byte[] Preview {
            get {
                byte[] uncompressedPreview;
                
                // if the preview is intentionally the content then return that
                if (UseContentAsPreview) {
                    return Content;
                }
                
                // we check to see if we have already decompressed this for ease of performance
                if (cachedUncompressedPreview != null) {
                    uncompressedPreview = cachedUncompressedPreview;
                } else if (PreviewCompressedForStorage) {
                    uncompressedPreview = Uncompress(CompressedPreview);
                } else {
                    uncompressedPreview = GetInformationItemValue("Preview", null) as byte[];
                }
                
                return uncompressedPreview;
            }
            set {
                if (value != null) {
                    byte[] compressedPreview = Compress(value);
                    
                    // don't bother compressing small values. Only compress if the Compression will actually compress the content
                    if (compressedPreview != null && compressedPreview.Length < value.Length) {
                        SetInformationItemValue("CompressedPreview", compressedPreview);
                        SetInformationItemValue("Preview", null);
                        PreviewCompressedForStorage = true;
                    } else {
                        SetInformationItemValue("CompressedPreview", null);
                        SetInformationItemValue("Preview", value);
                        PreviewCompressedForStorage = false;
                    }
                    
                    // ThumbnailGenerated follows only whether a non-null preview was stored, not
                    // whether the preview came from GeneratePreviewForContent.
                    SetInformationItemValue("ThumbnailGenerated", true);
                } else {
                    SetInformationItemValue("CompressedPreview", null);
                    SetInformationItemValue("Preview", value);
                    PreviewCompressedForStorage = false;
                    SetInformationItemValue("ThumbnailGenerated", false);
                }
                
                // update our cache of the preview - so that repeat accesses of Preview are atomic ops, not compute intensive triggeres of GZIP
                cachedUncompressedPreview = value;
            }//end setter
        }//end property

        /// <summary>
        /// Optional property, which if True, indicates the software should automatically generate a preview when you set the attachment.
        /// </summary>
        /// <value>Optional. Default True so that any time you store attachment content, latest supported imagetypes will auto-create a preview.</value>
        public bool AutoGeneratePreview { get; set; }

        
        /// <summary>
        /// The byte array representing a compressed form of the actual file content of this attachment
        /// </summary>
        public byte[] CompressedContent {
            get {
                return GetInformationItemValue("CompressedContent", null) as byte[];
            }
            protected set {
                SetInformationItemValue("CompressedContent", value);
            }
        }
        
        /// <summary>
        /// The byte array representing a compressed form of the preview image or time compressed data of this attachment
        /// </summary>
        public byte[] CompressedPreview {
            get {
                return GetInformationItemValue("CompressedPreview", null) as byte[];
            }

            protected set {
                SetInformationItemValue("CompressedPreview", value);
            }
        }
        
        /// <summary>
        /// A convenient property for access the filename of the original content of the file added as an attachment
        /// </summary>
        public string Filename {
            get { return GetInformationItemValue("Filename", "") as String; }
            set { SetInformationItemValue("Filename", value); }
        }

        /// <summary>
        /// A convenient property for access the filetype (mime type) of the original content of the file added as an attachment
        /// </summary>
        public string Filetype {
            get { return GetInformationItemValue("Filetype", "") as String; }
            set { SetInformationItemValue("Filetype", value); }
        }

        /// <summary>
        /// A convenient property for access the file size (in bytes) of the original content of the file added as an attachment
        /// </summary>
        public int FileSizeBytes {
            get {
                // Reading Content may decompress the whole attachment on its first access, so this
                // property is not free for large files until the cache is filled.
                byte[] content = this.Content;
                
                if (content != null) {
                    return content.Length;
                } else {
                    return 0;
                }
            }
        }
        
        /// <summary>
        /// A convenient property for access the file size (in kB) of the original content of the file added as an attachment
        /// </summary>
        public decimal FileSizeKB {
            get {
                // The result is the byte count divided by 1024 with the fraction kept. For
                // example, 2048 bytes give 2 and 1536 bytes give 1.5.
                return (decimal) ((double)FileSizeBytes / (double)1024);
            }
        }
        
        /// <summary>
        /// A convenient way to check whether a file size is available to display since if its weird like 0KB or 0 bytes, its just annoying
        /// </summary>
        public bool HasFileSize {
            get {
                return FileSizeBytes > 0;
            }
        }
        
        #endregion

        #region Utility Static methods
        /// <summary>
        /// Given a raw byte array of something like the file contents from a Word Document or jpg or png file,
        /// find the most appropriate sized thumbnail for display of this content to the user.
        /// </summary>
        /// <param name="content">Raw bytes of a file, image, or pdf being stored in the Attachment</param>
        /// <returns></returns>
        private byte[] GeneratePreviewForContent(byte[] content) {
            byte[] thumbnailBytes = null;
            
            if (content != null) {
                // The thumbnail is limited to 150x150, with the aspect ratio kept by
                // MakeThumbnail.
                thumbnailBytes = MakeThumbnail(content, 150, 150);
            }
            
            return thumbnailBytes;
        }
        
        /// <summary>
        /// Given a raw byte array of something like the file contents from a Word Document or jpg or png file,
        /// find the most appropriate sized thumbnail for display of this content to the user.
        /// </summary>
        /// <param name="myImage">Raw bytes of a file, image, or pdf being stored in the Attachment</param>
        /// <param name="maxThumbWidth">The width the thumbnail should take up at most on screen</param>
        /// <param name="maxThumbHeight">The height the thumbnail should take up at most on screen</param>
        /// <returns></returns>
        public static byte[] MakeThumbnail(byte[] myImage, int maxThumbWidth, int maxThumbHeight) {
            // make sure if we have an exception, we don't die sloppy
            try {
                // management of all "Disposable" objects with "using" keyword
                using (MemoryStream outputImageStream = new MemoryStream())
                using (System.Drawing.Image bigImage = System.Drawing.Image.FromStream(new MemoryStream(myImage))) {
                    // bigImage now unpacks the image, while outputThumb can be used to re-package the graphic.
                    
                    // We want both dimensions to be smaller than the limit, but the higher one counts for both when shrinking the graphic
                    int thumbHeight = maxThumbHeight;
                    int thumbWidth = maxThumbWidth;
                    // status switch based on if width or height is the larger original so that one scales proportional to width or height of 150px
                    if (bigImage.Height > bigImage.Width) {
                        // for veritcal elongated image we simply set the height to 150, and back calculate what the new "width should be"
                        thumbHeight = maxThumbHeight;
                        // The taller side is pinned to its limit and the other is scaled by the
                        // aspect ratio, then truncated. For example, 300x600 with a 150 limit
                        // gives a width of 75 and a height of 150.
                        thumbWidth = (int)(((double)bigImage.Width / (double)bigImage.Height) * maxThumbHeight);
                    } else {
                        // for horizontal elongated image we simply set the width to 150, and back calculate what the new "height should be"
                        thumbWidth = maxThumbWidth;
                        // Wide and square images take this branch. For example, 600x300 gives a
                        // width of 150 and a height of 75, and 400x400 gives 150x150. Note that
                        // images smaller than the limit are scaled up, not left at their size.
                        thumbHeight = (int)(((double)bigImage.Height / (double)bigImage.Width) * maxThumbWidth);
                    }//end if image shrink proportions
                     

                
                    // The callback and the data pointer are not used by GetThumbnailImage, so null
                    // and a zero IntPtr are passed. The result is always re-encoded as PNG
                    // whatever the input format was.
                    using (System.Drawing.Image outputThumb = bigImage.GetThumbnailImage(thumbWidth, thumbHeight, null, new IntPtr())) {
                        // Save the thumbnail to memoryStream as a PNG image
                        outputThumb.Save(outputImageStream, System.Drawing.Imaging.ImageFormat.Png);
                        
                        // Return this stream as an array of bytes
                        return outputImageStream.ToArray();
                        
                    }//end using dispose original size image
                }//end using dispose memory stream
            } catch (ArgumentException) {
                // most likely, the inbound data is not an image file - that's ok
                return null;
            }//end catch gracefully handle generation of thumbnail issues
        }//end Method MakeThumbnail
        #endregion

        #region External utility methods
        /// <summary>
        /// Produces a complete GZip stream of the value, or null for null. For small or
        /// already-compressed input the result can be larger than the input, which is why the
        /// Content and Preview setters compare the two lengths.
        /// </summary>
        private byte[] Compress(byte[] value) {
            byte[] result = null;
            
            if (value != null) {
                using (MemoryStream destination = new MemoryStream()) {
                    using (GZipStream gzip = new GZipStream(destination, CompressionMode.Compress)) {
                        gzip.Write(value, 0, value.Length);
                        // The stream is closed before ToArray so that the GZip footer is written
                        // to the buffer. Reading the array before this would give an incomplete
                        // stream that Uncompress would reject.
                        gzip.Close();
                        result = destination.ToArray();
                    }//end using
                }//end using
            }//end if
            
            return result;
        }
        
        /// <summary>
        /// Reverses Compress. It returns null both for null input and for input that is not valid
        /// GZip, so a null result does not tell the caller which of the two happened.
        /// </summary>
        private byte[] Uncompress(byte[] compressedValue) {
            byte[] result = null;
            
            if (compressedValue != null) {
                using (MemoryStream source = new MemoryStream(compressedValue))
                using (MemoryStream temp = new MemoryStream())
                using (GZipStream destination = new GZipStream(source, CompressionMode.Decompress)) {
                    // gzip invalid data exceptions will still occur if the source data isn't compressed.
                    try {
                        destination.CopyTo(temp);
                        result = temp.ToArray();
                    } catch (InvalidDataException) {
                        // the data might legitimately not be compressed, or a corruption might have occurred, so just consider the state as non-compressed
                        // which means result is null - so we don't need to do anything.
                    }//end try
                }//end using
            }//end if
            
            return result;
        }
        #endregion
    }
}
