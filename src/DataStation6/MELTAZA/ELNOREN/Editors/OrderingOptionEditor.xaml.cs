/*
 * Backs a WPF options page for ordering. It loads custom delivery addresses, contacts, order
 * defaults, confirmation-mail texts and per-order-group email routing from the information item
 * tree into dependency properties that the XAML binds to, and writes them back when a save
 * completes. InitialiseAdditional drives loading and HandleSaveComplete drives saving. The MAPI or
 * ordering-service choice is kept as a user setting instead. Group email rows merge entries
 * reported by plugins with overrides stored under the current machine's name, and edited rows wait
 * in modifiedFromDefaultOrderEmails until the save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MELTAZA.ELNOREN.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Plugins;
using OrderingFormEditor;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Option order editor, which calls order form editor
    /// </summary>
    public partial class OrderingOptionEditor : DocumentEditor
    {
        #region Public fields

        /// <summary>
        /// Each property is registered without metadata, so its default is the type's default:
        /// false for the two bool flags and null for the collections, strings and items until the
        /// constructor or the populate methods assign them. The CLR wrappers further down only
        /// forward to GetValue and SetValue, so bindings and code share one stored value.
        /// </summary>
        public static readonly DependencyProperty UseMAPIProperty = DependencyProperty.Register("UseMAPI", typeof(bool), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty UseOrderingServiceProperty = DependencyProperty.Register("UseOrderingService", typeof(bool), typeof(OrderingOptionEditor));
        /// <summary>
        /// DefaultContact and DefaultAddress hold wrappers taken from ACListContacts and
        /// ACListAddresses. HandleSaveComplete writes only the Guid of their InformationItem, and
        /// PopulateItems restores them by matching that Guid against the lists.
        /// </summary>
        public static readonly DependencyProperty DefaultContactProperty = DependencyProperty.Register("DefaultContact", typeof(IInformationItemBindableWrapper), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty DefaultAddressProperty = DependencyProperty.Register("DefaultAddress", typeof(IInformationItemBindableWrapper), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty DefaultOrderEmailProperty = DependencyProperty.Register("DefaultOrderEmail", typeof(IInformationItemBindableWrapper), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty DefaultOrderEmailObjProperty = DependencyProperty.Register("DefaultOrderEmailObj", typeof(OrderGroupEmail), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty ACListAddressesProperty = DependencyProperty.Register("ACListAddresses", typeof(ObservableCollection<IInformationItemBindableWrapper>), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty ACListContactsProperty = DependencyProperty.Register("ACListContacts", typeof(ObservableCollection<IInformationItemBindableWrapper>), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty ACNewAddressProperty = DependencyProperty.Register("ACNewAddress", typeof(IAddress), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty ACFirstNameProperty = DependencyProperty.Register("ACFirstName", typeof(string), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty ACLastNameProperty = DependencyProperty.Register("ACLastName", typeof(string), typeof(OrderingOptionEditor));
        /// <summary>
        /// ListOrderEmails holds plain OrderGroupEmail objects rather than item wrappers.
        /// PopulateOrderEmailList replaces the whole collection, and btnEdit_Click and
        /// btnLoad_Click remove, add or change its entries in place.
        /// </summary>
        public static readonly DependencyProperty ListOrderEmailsProperty = DependencyProperty.Register("ListOrderEmails", typeof(ObservableCollection<OrderGroupEmail>), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty ListOrderEmailBindableProperty = DependencyProperty.Register("ListOrderEmailBindable", typeof(ObservableCollection<IInformationItemBindableWrapper>), typeof(OrderingOptionEditor));
        /// <summary>
        /// The three confirmation texts are filled from the CustomOrderDefaults item, or from
        /// translations when it is empty. They are written back by HandleSaveComplete only in
        /// production mode.
        /// </summary>
        public static readonly DependencyProperty EmailConfirmImportProperty = DependencyProperty.Register("EmailConfirmImport", typeof(string), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty EmailConfirmManufactureProperty = DependencyProperty.Register("EmailConfirmManufacture", typeof(string), typeof(OrderingOptionEditor));
        public static readonly DependencyProperty EmailConfirmClosingProperty = DependencyProperty.Register("EmailConfirmClosing", typeof(string), typeof(OrderingOptionEditor));
        /// <summary>
        /// OrderItem wraps the CustomOrderDefaults item. PopulateItems sets it and reads the stored
        /// defaults through its InformationItem.
        /// </summary>
        public static readonly DependencyProperty OrderItemProperty = DependencyProperty.Register("OrderItem", typeof(IInformationItemBindableWrapper), typeof(OrderingOptionEditor));     
        public static readonly DependencyProperty AvailableLanguagesProperty = DependencyProperty.Register("AvailableLanguages", typeof(ObservableCollection<string>), typeof(OrderingOptionEditor));
        #endregion

        /// <summary>
        /// Holds group emails edited away from their plugin defaults, keyed by OrderGroupID.
        /// btnEdit_Click adds or replaces entries, btnLoad_Click removes them, and
        /// HandleSaveComplete writes each value into the machine's JobTypeEmailSettings item.
        /// Values may be the same objects that sit in ListOrderEmails, so edits made in place
        /// through the list also change what gets saved.
        /// </summary>
        private Dictionary<string, OrderGroupEmail> modifiedFromDefaultOrderEmails;    

        /// <summary>
        /// Visible only when the registered edition read from the ApplicationState item equals 22,
        /// otherwise Hidden rather than Collapsed, so a bound element keeps its layout space. The
        /// value is recomputed on every get and raises no change notification.
        /// </summary>
        public Visibility IsProductionVisibility
        {
            get
            {
                var supportvisibility = Visibility.Hidden;
                // The lookup goes through the root item by path, not through
                // BindableItem_ApplicationState as IsProductionMode does. The result is cast
                // directly, so a missing item or one that is not an IPropertiesCollection fails
                // here.
                var item = (IPropertiesCollection)InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);

                // A missing RegisteredEdition reads as 0, which leaves the default Hidden.
                var reg = item.GetValueAsInt("RegisteredEdition", 0);
                if (reg == 22) // 22 mobile 2
                    supportvisibility = Visibility.Visible;

                return supportvisibility;
            }
        }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the OrderingOptionEditor class.
        /// </summary>
        public OrderingOptionEditor()
        {
            // Falls back to the shared manager instance when none was supplied. The root-item
            // getters and the item type registration all go through InformationManager.
            if (InformationManager == null)
                InformationManager = (IInformationManager)MELTAZA.ELNOREN.Data.InformationManager.GetInstance();

            // The address and contact lists are created after InitializeComponent. ListOrderEmails
            // is not created here; PopulateOrderEmailList creates it during InitialiseAdditional.
            InitializeComponent();

            //fill address combobox
            ACListAddresses = new ObservableCollection<IInformationItemBindableWrapper>();
            //fill contact combobox
            ACListContacts = new ObservableCollection<IInformationItemBindableWrapper>();
            //order emails combobox
            ListOrderEmailBindable = new ObservableCollection<IInformationItemBindableWrapper>();
          
            // Starts empty on every editor instance, so edits from an earlier session are known
            // only through what was saved to the tree.
            modifiedFromDefaultOrderEmails = new Dictionary<string, OrderGroupEmail>();          
        }
        #endregion

        #region IDocumentEditor Members

        /// <summary>
        /// Fixed identifier of this editor, independent of the translated DisplayName.
        /// </summary>
        public override string EditorName
        {
            get { return "OrderingOptionEditor"; }
        }

        public override string DisplayName
        {
            // Uses translation 99600, with "Ordering" as the fallback text.
            get { return GetTranslation(99600, "Ordering"); }
        }

        public override string GroupDisplayName
        {
            get { return "Standard Data Station Options"; }
        }

        #endregion

        protected override string TextDBPath => "DS6.dat";

        #region Overrides

        protected override bool UseStandardTaskPaneContext
        {
            get { return false; }
        }

        protected override bool UseDefaultEditorSpecificBinding
        {
            get { return false; }
        }

        /// <summary>
        /// Runs the base initialisation first and returns its result, whatever the steps below do.
        /// Languages are filled before PopulateItems, which then overwrites the language combo text
        /// with the stored EmailConfirmLanguage, an empty string when none is stored. The radio
        /// buttons are set last, from user settings.
        /// </summary>
        protected override bool InitialiseAdditional()
        {
            bool result = base.InitialiseAdditional();

            PopulateAvailableLanguages();

            PopulateItems();

            //Populate ordering service radio butttons
            OrderingService();
            //only when is in production, fields are visible
            if (this.IsProductionMode)
            {
                // The confirmation tab is shown only when IsProductionMode reads edition 22.
                // HandleSaveComplete applies the same check before writing the confirmation
                // values.
                this.tabConfirmation.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabConfirmation.Visibility = Visibility.Collapsed;
            }

            return result;
        }

        #endregion


        /// <summary>
        /// Sets the send-channel radio buttons from user settings. UseOrderingService can become
        /// true only when the service configuration file exists; otherwise it stays false whatever
        /// was stored. The ordering service wins over MAPI. Example: stored UseMAPI true and
        /// UseOrderingService true with the file present checks rbOrderingService and leaves rbMAPI
        /// untouched.
        /// </summary>
        private void OrderingService()
        {
            // The cast to bool assumes the stored setting is a boolean. A missing setting gives
            // false.
            UseMAPI = (bool)GetSetting("UseMAPI", false);
            UseOrderingService = false;
            if (CheckOrderingServiceConfig())
                UseOrderingService = (bool)GetSetting("UseOrderingService", true);

            if (UseOrderingService)
            {
                this.rbOrderingService.IsChecked = true;
            }
            else
            {
                // With UseMAPI false, rbMAPI is set unchecked and rbNoMAPI checked. With true,
                // only rbMAPI is set.
                this.rbMAPI.IsChecked = UseMAPI;
                if (!UseMAPI)
                    this.rbNoMAPI.IsChecked = true;
            }
        }

        /// <summary>
        /// Returns whether the ordering service configuration file exists under the common
        /// application data folder. As a side effect it collapses rbOrderingService when the file
        /// is absent, so the option cannot be chosen.
        /// </summary>
        private bool CheckOrderingServiceConfig()
        {
            bool retVal = true;

            string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvvoDor\\DataStation\\OrderingService.config");
            if (!File.Exists(filePath))
            {
                this.rbOrderingService.Visibility = Visibility.Collapsed;
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Copies the radio-button state into UseMAPI and UseOrderingService and writes both as
        /// user settings when either differs from what is stored or either was never stored. It
        /// returns whether it wrote. HandleSaveComplete uses that flag to call SaveSettings at the
        /// end.
        /// </summary>
        private bool SaveSelectedOrderingService()
        {
            bool changed = false;
            // Reading as nullable tells a missing setting apart from a stored false. A missing
            // setting always counts as a change.
            bool? oldMAPI = (bool?)GetSetting("UseMAPI", null);
            bool? oldOrderingService = (bool?)GetSetting("UseOrderingService", null);

            // When neither MAPI button is checked, as when rbOrderingService is selected, UseMAPI
            // keeps its loaded value instead of being cleared.
            if (rbMAPI.IsChecked == true)
                this.UseMAPI = true;
            else if (rbNoMAPI.IsChecked == true)
                this.UseMAPI = false;
            this.UseOrderingService = rbOrderingService.IsChecked == true;

            // Example: stored UseMAPI false with no UseOrderingService entry, and the user picks
            // rbMAPI. The old value is missing, so both settings are written: UseMAPI true and
            // UseOrderingService false.
            if (!oldMAPI.HasValue || this.UseMAPI != oldMAPI.Value || !oldOrderingService.HasValue || this.UseOrderingService != oldOrderingService.Value)
            {
                changed = true;
                // Both keys are written together, so after the first save both exist and later
                // saves compare real values.
                this.SetSetting("UseMAPI", this.UseMAPI, SettingSource.User);
                this.SetSetting("UseOrderingService", this.UseOrderingService, SettingSource.User);
            }

            return changed;
        }

        #region Properties

        /// <summary>
        /// True only when the RegisteredEdition value of BindableItem_ApplicationState is a boxed
        /// int equal to 22. A missing item or a value of another type, such as a string or a long,
        /// reads as 0 and gives false.
        /// </summary>
        private bool IsProductionMode
        {
            get
            {
                bool isProductionMode = false;
                int registrationType = 0;

                if (this.BindableItem_ApplicationState != null)
                {
                    object regObj = this.BindableItem_ApplicationState["RegisteredEdition"].Value;
                    if (regObj is int)
                        registrationType = (int)regObj;
                }

                if (registrationType == 22) // 22 mobile 2
                    isProductionMode = true;

                return isProductionMode;
            }
        }

        #endregion
    
        #region Additional handling to save custom items
        /// <summary>
        /// Persists the editor's custom items after the base save. The address and contact roots
        /// are saved only when dirty, since their children were already added or deleted in the
        /// tree by the buttons. The defaults root is always saved, with production-only
        /// confirmation values. Group email overrides are written per machine. The send-channel
        /// settings are saved last, and only when SaveSelectedOrderingService reports a change.
        /// </summary>
        public override void HandleSaveComplete()
        {
            // The base save runs first, so the items below are written in a separate request after
            // it.
            base.HandleSaveComplete();
            
            bool changed = false;

            // Each getter creates missing parent nodes, so this call can add SiteSettings,
            // OrderSettings or MachinePreferences items to the tree.
            var orderCustomAddressRootItem = GetOrderCustomAddressRootItem();
            var orderCustomContactRootItem = GetOrderCustomContactRootItem();
            var orderCustomDefaultRootItem = GetOrderCustomDefaultRootItem();
            var orderCustomEmailRootItem = GetOrderCustomEmailRootItem();
           
            if (orderCustomAddressRootItem != null)
            {
                if (orderCustomAddressRootItem.IsDirty)
                {
                    // Deleting an address through DeleteItem or adding one through AddItem is
                    // expected to mark this root dirty; without that, the change is never
                    // requested for saving here.
                    RequestSaveInformationItem(orderCustomAddressRootItem, true, true);
                }
            }          

            if (orderCustomContactRootItem != null)
            {
                if (orderCustomContactRootItem.IsDirty)
                {
                    RequestSaveInformationItem(orderCustomContactRootItem, true, true);
                }
            }

            // The settings are only marked here. SaveSettings is called at the end, after all
            // information items have been requested for saving.
            changed = SaveSelectedOrderingService();
            // The default address and contact GUIDs are written only when a default is selected.
            // Clearing a selection therefore leaves the previously stored GUID in place.
            if (orderCustomDefaultRootItem != null)
            {
                // save default address guid
                if (this.DefaultAddress != null)
                    orderCustomDefaultRootItem.SetValue("DefaultAddressGUID", this.DefaultAddress.InformationItem.Guid);

                // save default contact guid
                if (this.DefaultContact != null)
                    orderCustomDefaultRootItem.SetValue("DefaultContactGUID", this.DefaultContact.InformationItem.Guid);

                // Outside production mode the language, texts and send flags stay as they were in
                // the item, even if the hidden fields changed.
                if (IsProductionMode)
                {
                    // An empty language combo keeps the stored language instead of storing an
                    // empty string.
                    if (!string.IsNullOrEmpty(this.cboNoteLanguage.Text))
                        orderCustomDefaultRootItem.SetValue("EmailConfirmLanguage", this.cboNoteLanguage.Text);

                    //for import
                    if (string.IsNullOrEmpty(this.EmailConfirmImport))
                        this.EmailConfirmImport = GetTranslation(8002, "Order Imported");
                    //for manufacture
                    if (string.IsNullOrEmpty(this.EmailConfirmManufacture))
                        this.EmailConfirmManufacture = GetTranslation(8004, "Order Manufacture");
                    //for closing
                    if (string.IsNullOrEmpty(this.EmailConfirmClosing))
                        this.EmailConfirmClosing = GetTranslation(8006, "Order Closing");

                    // After the fallbacks above these checks fail only when a translation itself
                    // returned an empty string. In that case the stored text is left unchanged.
                    if (!string.IsNullOrEmpty(this.EmailConfirmImport))
                        orderCustomDefaultRootItem.SetValue("EmailConfirmImport", this.EmailConfirmImport);
                    if (!string.IsNullOrEmpty(this.EmailConfirmManufacture))
                        orderCustomDefaultRootItem.SetValue("EmailConfirmManufacture", this.EmailConfirmManufacture);
                    if (!string.IsNullOrEmpty(this.EmailConfirmClosing))
                        orderCustomDefaultRootItem.SetValue("EmailConfirmClosing", this.EmailConfirmClosing);

                    // IsChecked is a nullable bool, so a three-state checkbox could store null. A
                    // plain checked or unchecked box stores true or false.
                    orderCustomDefaultRootItem.SetValue("EmailConfirmImportSend", this.chkSendImport.IsChecked);
                    orderCustomDefaultRootItem.SetValue("EmailConfirmManufacturingSend", this.chkSendManufacture.IsChecked);
                    orderCustomDefaultRootItem.SetValue("EmailConfirmClosingSend", this.chkSendClosed.IsChecked);
                }

                // The defaults root is requested for saving on every completion, whether or not
                // any value changed.
                RequestSaveInformationItem(orderCustomDefaultRootItem, true, true);
            }

            if (orderCustomEmailRootItem != null)
            {
                // Only entries edited in this session are written. Groups still on their plugin
                // defaults get no item, and items removed by btnLoad_Click were already deleted
                // from the tree.
                foreach (OrderGroupEmail order in modifiedFromDefaultOrderEmails.Values)
                {
                    SaveOrderEmailItem(orderCustomEmailRootItem, order);
                }

                // Saved even when the dictionary is empty, which also carries deletions made by
                // btnLoad_Click.
                RequestSaveInformationItem(orderCustomEmailRootItem, true, true);
            }

            // User settings are written only when the MAPI or ordering-service choice changed or
            // had never been stored.
            if (changed)
                this.SaveSettings(SettingSource.User);

        }

        /// <summary>
        /// Writes one group email as an OrderEmail child of the given root, named by its
        /// OrderGroupID. An existing child is reused, so saving the same group twice updates one
        /// item. OrderTypeDescription, FaxAllowed and PartialDeliveryAllowed are not stored; on
        /// load they come back from the plugin list.
        /// </summary>
        private void SaveOrderEmailItem(IInformationItem OrderEMailRootItem, OrderGroupEmail orderToBeSaved)
        {
            // The lookup is by name and type together, so a child with the same name but another
            // type is not found, and a new item is added.
            IInformationItem grpEmail = OrderEMailRootItem.GetItem(orderToBeSaved.OrderGroupID, "OrderEmail");
           
            if (grpEmail == null)
            {
                grpEmail = InformationManager.AddItem(OrderEMailRootItem, orderToBeSaved.OrderGroupID, "OrderEmail");
            }

            grpEmail.SetValue("EmailAddress", orderToBeSaved.EmailAddress);
            grpEmail.SetValue("EmailAlias", orderToBeSaved.EmailAlias);
            grpEmail.SetValue("CCAddress", orderToBeSaved.CCAddress);
            grpEmail.SetValue("CCAlias", orderToBeSaved.CCAlias);          
            // The group ID is stored as a value as well as being the item name.
            // PopulateOrderGroupsFromMachineSettings reads this value, not the name.
            grpEmail.SetValue("OrderGroupID", orderToBeSaved.OrderGroupID);
            grpEmail.SetValue("SendByFax", orderToBeSaved.SendByFax);
            grpEmail.SetValue("SendByEmail", orderToBeSaved.SendByEmail);
        }

        #endregion

        #region Building up from database
        /// <summary>
        /// Fills the bindable state from the tree: the defaults item, the address and contact lists
        /// with their selected defaults, the group email list and the confirmation fields. The
        /// roots are dereferenced without null checks, so this relies on SiteRootItem being
        /// available. It is called once from InitialiseAdditional, and the lists are appended to,
        /// not cleared.
        /// </summary>
        private void PopulateItems()
        {           
             var orderCustomAddressRootItem = GetOrderCustomAddressRootItem();
             var orderCustomContactRootItem = GetOrderCustomContactRootItem();
             var orderCustomDefaultRootItem = GetOrderCustomDefaultRootItem();

             // Binding goes through this wrapper of the defaults item, so the XAML reads and
             // writes its values directly.
             this.OrderItem = orderCustomDefaultRootItem.GetBindableInformationItemWrapper();
             // An absent or empty OrderNote is set to an empty string, so a bound field finds a
             // value. This can mark the item as changed before the user edits anything.
             if (string.IsNullOrEmpty(this.OrderItem.InformationItem.GetValueAsString("OrderNote")))
             {
                 this.OrderItem.InformationItem.SetValue("OrderNote", string.Empty);
             }

            //populate default addresses combo box 
            foreach (IInformationItem item in orderCustomAddressRootItem.FindMatchingItems(null, "Address"))
            {
                // Each Address child of CustomOrderAddresses is listed as found, with no duplicate
                // filtering.
                ACListAddresses.Add(item.GetBindableInformationItemWrapper());
            }

            // check default address guid
            Guid defaultAddressGuid = this.OrderItem.InformationItem.GetValueAsGuid("DefaultAddressGUID", Guid.Empty);
            // A stored default is used only when its GUID is not empty, still resolves through
            // InformationManager, and is present in the list. When several wrappers share that
            // Guid, the last one wins because the loop does not break.
            if (defaultAddressGuid != Guid.Empty && this.InformationManager.GetItem(defaultAddressGuid) != null)
            {
                foreach (IInformationItemBindableWrapper item in ACListAddresses)
                {
                    if (item.InformationItem.Guid == defaultAddressGuid)
                        DefaultAddress = item;
                }
            }

            // add custom contacts
            foreach (IInformationItem item in orderCustomContactRootItem.FindMatchingItems(null, "Contact"))
            {
                // don't add emptry ones
                if (!string.IsNullOrEmpty(item.GetValueAsString("FirstName")) || !string.IsNullOrEmpty(item.GetValueAsString("LastName")))
                    ACListContacts.Add(item.GetBindableInformationItemWrapper());
            }

            //Load default contact from database
            Guid defaultContactGuid = this.OrderItem.InformationItem.GetValueAsGuid("DefaultContactGUID", Guid.Empty);
            // Same rule as for the address. The filter above lists only contacts with a first or
            // last name, so a stored default pointing at a contact whose names are both empty is
            // not restored.
            if (defaultContactGuid != Guid.Empty && this.InformationManager.GetItem(defaultContactGuid) != null)
            {
                foreach (IInformationItemBindableWrapper item in ACListContacts)
                {
                    if (item.InformationItem.Guid == defaultContactGuid)
                        DefaultContact = item;
                }
            }

            // Builds ListOrderEmails from plugin defaults and machine overrides before the
            // confirmation fields are read.
            PopulateOrderEmailList();

            // The stored language replaces any text PopulateAvailableLanguages put into the combo,
            // including replacing it with an empty string when none is stored.
            cboNoteLanguage.Text = this.OrderItem.InformationItem.GetValueAsString("EmailConfirmLanguage", "");
            // Each text first falls back to its translation with an empty default (8002, 8004 and
            // 8006). The checks below then fall back again with a literal text, so an empty stored
            // value and a missing translation end up as the literal text, for example "Order
            // Imported".
            EmailConfirmImport = this.OrderItem.InformationItem.GetValueAsString("EmailConfirmImport", this.GetTranslation(8002, ""));
            EmailConfirmManufacture = this.OrderItem.InformationItem.GetValueAsString("EmailConfirmManufacture", this.GetTranslation(8004, ""));
            EmailConfirmClosing = this.OrderItem.InformationItem.GetValueAsString("EmailConfirmClosing", this.GetTranslation(8006, ""));
            // A missing send flag reads as true, so confirmations are sent by default.
            chkSendImport.IsChecked = this.OrderItem.InformationItem.GetValueAsBool("EmailConfirmImportSend", true); ;
            chkSendManufacture.IsChecked = this.OrderItem.InformationItem.GetValueAsBool("EmailConfirmManufacturingSend", true);
            chkSendClosed.IsChecked = this.OrderItem.InformationItem.GetValueAsBool("EmailConfirmClosingSend", true);


            if (string.IsNullOrEmpty(this.EmailConfirmImport))
                this.EmailConfirmImport = this.GetTranslation(8002, "Order Imported");            
            if (string.IsNullOrEmpty(this.EmailConfirmManufacture))
                this.EmailConfirmManufacture = this.GetTranslation(8004, "Order Manufacture");          
            if (string.IsNullOrEmpty(this.EmailConfirmClosing))
                this.EmailConfirmClosing = this.GetTranslation(8006, "Order Closing");          
        }

        #region Building ListOrderEmails

        /// <summary>
        /// Builds ListOrderEmails with one row per group ID the plugins report. A stored machine
        /// override with a matching ID replaces the plugin row and takes its description and
        /// FaxAllowed from the plugin. Stored overrides whose ID no plugin reports are left out.
        /// Example: plugins report A and B, and the machine stores A and C; the list holds the
        /// stored A with A's plugin description, the plugin row for B, and nothing for C.
        /// </summary>
        private void PopulateOrderEmailList()
        {
            // A new collection replaces the old one, so bindings are notified through the
            // dependency property rather than through collection change events.
            ListOrderEmails = new ObservableCollection<OrderGroupEmail>();
            
            //get the machine specific entries from the database
            List<OrderGroupEmail> orderTypesFromMachines = PopulateOrderGroupsFromMachineSettings();
            //get the default entries from plugins
            List<OrderGroupEmail> orderTypesFromXML = PopulateDefaults();
            
            // Keyed by OrderGroupID, so each group appears at most once in the result.
            Dictionary<string, OrderGroupEmail> result = new Dictionary<string, OrderGroupEmail>();
            // from DataBase
            if (orderTypesFromMachines != null && orderTypesFromMachines.Count > 0)
            {
                //1. go through all job types and replace the machine specific settings in orderTypes from Database
                foreach (OrderGroupEmail itemXML in orderTypesFromXML)
                {

                    foreach (OrderGroupEmail itemMachineSpec in orderTypesFromMachines)
                    {
                        // Only the first stored entry for an ID is used; later stored duplicates
                        // are skipped by the ContainsKey check.
                        if (itemMachineSpec.OrderGroupID == itemXML.OrderGroupID && !result.ContainsKey(itemMachineSpec.OrderGroupID))
                        {
                            // the specific entry is found. copy description and fax allowed from xml
                            itemMachineSpec.OrderTypeDescription = itemXML.OrderTypeDescription;
                            // FaxAllowed is not stored per machine, so the plugin's value always
                            // applies.
                            itemMachineSpec.FaxAllowed = itemXML.FaxAllowed;
                            result.Add(itemXML.OrderGroupID, itemMachineSpec);
                        }
                    }

                    // When no stored override matched, the plugin row itself is used, with its
                    // default addresses and flags.
                    if (!result.Keys.Contains(itemXML.OrderGroupID)) //doesn't exist in the machine specific , so add it as a default row
                        result.Add(itemXML.OrderGroupID, itemXML);
                }

                //2. go through result add them to the ListOrderEmails
                foreach (OrderGroupEmail item in result.Values)
                {
                    ListOrderEmails.Add(item);
                }
            }
            else
            {
                //Everything is default
                foreach (OrderGroupEmail itemXML in orderTypesFromXML)
                {
                    // With no stored overrides every plugin row is used as reported, in plugin
                    // order.
                    ListOrderEmails.Add(itemXML);
                }
            }
        }

        #region Get machine specific settings
        /// <summary>
        /// Turns each direct child of the current machine's JobTypeEmailSettings item into an
        /// OrderGroupEmail. OrderGroupID and the address fields default to empty strings.
        /// SendByEmail defaults to true and SendByFax to false. Description and FaxAllowed are left
        /// unset here and are filled in by PopulateOrderEmailList when a plugin reports the same
        /// group.
        /// </summary>
        private List<OrderGroupEmail> PopulateOrderGroupsFromMachineSettings()
        {
            List<OrderGroupEmail> result = new List<OrderGroupEmail>();

            // The getter creates the machine's nodes when missing. A new machine then yields an
            // empty list, so PopulateOrderEmailList uses only the defaults.
            IInformationItem grpEmail = GetOrderCustomEmailRootItem();
            foreach (IInformationItem orderGrpItem in grpEmail.SubItems.Values) //this should be id level 1, order level
            {
                OrderGroupEmail grpGroupEmail = new OrderGroupEmail();
                grpGroupEmail.OrderGroupID = orderGrpItem.GetValueAsString("OrderGroupID", "");
                grpGroupEmail.EmailAddress = orderGrpItem.GetValueAsString("EmailAddress", "");
                grpGroupEmail.EmailAlias = orderGrpItem.GetValueAsString("EmailAlias", "");
                grpGroupEmail.CCAddress = orderGrpItem.GetValueAsString("CCAddress", "");
                grpGroupEmail.CCAlias = orderGrpItem.GetValueAsString("CCAlias", "");
                grpGroupEmail.SendByEmail = orderGrpItem.GetValueAsBool("SendByEmail", true);
                grpGroupEmail.SendByFax = orderGrpItem.GetValueAsBool("SendByFax", false);

                result.Add(grpGroupEmail);
            }

            return result;
        }      
        #endregion

        #region Get default fallback values

        /// <summary>
        /// Starts from an empty list, so each call asks the plugins again and returns new objects.
        /// btnLoad_Click relies on this to get untouched default values.
        /// </summary>
        private List<OrderGroupEmail> PopulateDefaults()
        {
            List<OrderGroupEmail> orderTypes = new List<OrderGroupEmail>();
            orderTypes = AddOrderTypesToOrderTypesList(orderTypes);
            return orderTypes;
        }

        /// <summary>
        /// Returns the value stored under key from the last successful sub-response, named
        /// "Response0" up to "ResponseN-1" with N as the number of response data entries, whose
        /// value is a non-empty string. It returns an empty string when none has one. Example:
        /// Response0 holds "x" and Response1 holds "y", so the result is "y".
        /// </summary>
        private string FindResponseValue(IDSPluginAction action, string key)
        {
            string value = string.Empty;
            // The bound counts every entry in ResponseData, not only the "Response" keys. Indexes
            // with no matching key simply yield null and are skipped.
            for (int i = 0; i < action.Response.ResponseData.Count; i++)
            {
                IDSPluginActionResponse response = action.Response.GetResponseDataValue("Response" + i) as IDSPluginActionResponse;
                if ((response != null) && (response.Result == ActionResult.Success) && (response.ResponseData.ContainsKey(key)))
                {
                    if (!string.IsNullOrEmpty(response.GetResponseDataValue(key) as string))
                        value = response.GetResponseDataValue(key) as string;
                }
            }

            return value;
        }
        #endregion

        /// <summary>
        /// Broadcasts GetSupportedOrderTypes to the plugins and appends one OrderGroupEmail per
        /// group ID that is not already in itemlist. The list is returned as well as changed in
        /// place. Each plugin reply lists groups under keys suffixed with an index from 0 up to
        /// GroupCount - 1, for example "GroupID0" and "GroupDescription0".
        /// </summary>
        private List<OrderGroupEmail> AddOrderTypesToOrderTypesList(List<OrderGroupEmail> itemlist)
        {
            IDSPluginAction action = base.CreatePluginAction("GetSupportedOrderTypes");
            // The response is read right after the broadcast returns, so plugin replies are
            // expected to be in action.Response by then. A failed overall result adds nothing.
            base.OnRequestBroadcastToAppInfoPlugins(new DSPluginActionEventArgs(action));
            //read out a plugin frameworkManager
            if (action.Response.Result == ActionResult.Success)
            {
                int groupCount = (int)action.Response.GetResponseDataValue("ResponseCount", 0);

                for (int responseCounter = 0; responseCounter < action.Response.ResponseData.Count; responseCounter++) //loop all responds from plugins
                {
                    List<IDSPluginActionResponse> pluginActionResponses = new List<IDSPluginActionResponse>();
                    // Each plugin reply is stored as a nested response under "Response" plus its
                    // index.
                    IDSPluginActionResponse response = action.Response.GetResponseDataValue("Response" + responseCounter) as IDSPluginActionResponse; //get content of respond

                    // When the "Response" entry is missing or failed, the reply is looked up under
                    // "RespondingPlugin" with the index one lower. Example: for responseCounter 3
                    // the fallback key is "RespondingPlugin2".
                    if (response == null || response.Result != ActionResult.Success)
                    {
                        int subResponseCounter = responseCounter - 1;
                        response = action.Response.GetResponseDataValue("RespondingPlugin" + subResponseCounter) as IDSPluginActionResponse;

                        IDSPluginActionResponse responsePlugin = action.Response.GetResponseDataValue("RespondingPlugin" + subResponseCounter) as IDSPluginActionResponse;
                    }

                    if (response != null && response.Result == ActionResult.Success)
                    {
                        //get count of groups                       
                        int countGroups = (int)response.GetResponseDataValue("GroupCount", 0);

                        // A reply without GroupCount reads as 0 and contributes no groups. The
                        // cast assumes GroupCount is stored as an int.
                        for (int groupCounter = 0; groupCounter < countGroups; groupCounter++) //go through all groups
                        {
                            string groupID = response.GetResponseDataValue("GroupID" + groupCounter, "") as string;

                            // Groups with an empty or missing ID are skipped.
                            if (!string.IsNullOrEmpty(groupID))
                            {
                                // The first reply that reports an ID wins, and later replies with
                                // the same ID are ignored, so plugin order decides which defaults
                                // apply.
                                OrderGroupEmail existingEntry = itemlist.FirstOrDefault(x => x.OrderGroupID == groupID);
                                if (existingEntry == null)
                                {
                                    // Check, if a defined groupID already exists. Add group support to OrderInfoPlugins.
                                    OrderGroupEmail obj = new OrderGroupEmail();
                                    obj.OrderTypeDescription = response.GetResponseDataValue("GroupDescription" + groupCounter, "") as string;
                                    obj.EmailAddress= response.GetResponseDataValue("GroupDefaultEmailAddress" + groupCounter, "") as string;
                                    obj.EmailAlias = response.GetResponseDataValue("GroupDefaultEmailAlias" + groupCounter, "") as string;
                                    obj.CCAddress = response.GetResponseDataValue("GroupDefaultCCAddress" + groupCounter, "") as string;
                                    obj.CCAlias = response.GetResponseDataValue("GroupDefaultCCAlias" + groupCounter, "") as string;
                                    // These casts assume the plugin stores booleans. A missing key
                                    // gives the default passed in: email on, fax off, fax not
                                    // allowed, partial delivery not allowed.
                                    obj.SendByEmail = (bool)response.GetResponseDataValue("GroupDefaultSendByEmail" + groupCounter, true);
                                    obj.SendByFax = (bool)response.GetResponseDataValue("GroupDefaultSendByFax" + groupCounter, false);                                                                  
                                    obj.OrderGroupID = groupID;
                                    obj.FaxAllowed = (bool)response.GetResponseDataValue("GroupFaxAllowed" + groupCounter, false);
                                    obj.PartialDeliveryAllowed = (bool)response.GetResponseDataValue("GroupPartialDeliveryAllowed" + groupCounter, false);
                                    itemlist.Add(obj);
                                }
                            }
                        }
                    }
                }
            }
           
            return itemlist;           
        }

        #endregion

        #endregion

        #region ACListAddresses
        /// <summary>
        /// Deletes the selected address from the tree at once and then removes its wrapper from the
        /// list. The deletion is saved later by HandleSaveComplete through the dirty
        /// CustomOrderAddresses root. An address with no parent is only removed from the list.
        /// </summary>
        private void btnDeleteAddr_Click(object sender, RoutedEventArgs e)
        {
            if (lstAddresses.SelectedItem != null)
            {
                IInformationItem currentAddressInformationItem = ((IInformationItemBindableWrapper)lstAddresses.SelectedItem).InformationItem;
                if (currentAddressInformationItem.Parent != null)
                    currentAddressInformationItem.Parent.DeleteItem(currentAddressInformationItem.Guid, false);

                IInformationItemBindableWrapper itemremove = (IInformationItemBindableWrapper)lstAddresses.SelectedItem;
                ACListAddresses.Remove(itemremove);
                // Clears the address preview, since the selection it described is gone.
                this.txtAddress.Text = "";

            }
        }

        /// <summary>
        /// Same as address deletion, for the selected contact. No preview field exists for
        /// contacts.
        /// </summary>
        private void btnDeleteContact_Click(object sender, RoutedEventArgs e)
        {
            if (lstContacts.SelectedItem != null)
            {
                IInformationItem currentContactInformationItem = ((IInformationItemBindableWrapper)lstContacts.SelectedItem).InformationItem;
                if (currentContactInformationItem.Parent != null)
                    currentContactInformationItem.Parent.DeleteItem(currentContactInformationItem.Guid, false);

                IInformationItemBindableWrapper itemremove = (IInformationItemBindableWrapper)lstContacts.SelectedItem;
                ACListContacts.Remove(itemremove);
            }
        }
        /// <summary>
        /// Creates a new Address item under CustomOrderAddresses before showing the dialog, so the
        /// window edits a real item. It is listed only when the dialog is confirmed and no listed
        /// address has the same first line, second line and postcode. Otherwise RejectChanges is
        /// called on it.
        /// </summary>
        private void btnAddAddress_Click(object sender, RoutedEventArgs e)
        {
            IInformationItem orderCustomAddressRootItem = GetOrderCustomAddressRootItem();
            IInformationItem addressItem = InformationManager.AddItem(orderCustomAddressRootItem, "CustomOrderAddress", "Address");

            // The window gets the manager, the new item and the current DataContext cast to
            // FrameworkElement, so the DataContext must be one.
            OrderingAddressWindow orderingAddressWindow = new OrderingAddressWindow(this.InformationManager, addressItem, (FrameworkElement)this.DataContext)
            {
                Translations = this.Translations
            };

            orderingAddressWindow.ShowDialog();
            // DialogResult is a nullable bool; closing the window without a result counts as
            // cancel.
            if (orderingAddressWindow.DialogResult.HasValue && (bool)orderingAddressWindow.DialogResult)
            {
                // The window may return a different item than the one passed in, so the returned
                // item is the one listed.
                addressItem = orderingAddressWindow.AddressInfoItem;

                bool newAddress = !IInformationItemAddressListContains(addressItem, ACListAddresses);
                if (newAddress)
                {
                    ACListAddresses.Add(addressItem.GetBindableInformationItemWrapper());
                    this.txtAddress.Text = GetAddressString(addressItem);
                    // The new wrapper was appended last, so the last list entry is selected.
                    this.lstAddresses.SelectedItem = this.lstAddresses.Items[lstAddresses.Items.Count-1];
                }
                else 
                {
                    // A duplicate address is not listed. What RejectChanges does to the added item
                    // is up to the information item implementation.
                    addressItem.RejectChanges();
                }
            }
            else
            {
                addressItem.RejectChanges();
            }
        }

        /// <summary>
        /// Adds a Contact under CustomOrderContacts with empty names and email, then opens the name
        /// dialog on it. The contact is listed unless its final first and last name equal those of
        /// a listed contact. A cancelled dialog leaves both names empty; such a contact is listed
        /// now, but PopulateItems skips it on the next load.
        /// </summary>
        private void btnAddContact_Click(object sender, RoutedEventArgs e)
        {
            IInformationItem orderCustomContactRootItem = GetOrderCustomContactRootItem();
            var newCustomContact = InformationManager.AddItem(orderCustomContactRootItem, "CustomOrderContact", "Contact");
            newCustomContact.SetValue("FirstName", "");
            newCustomContact.SetValue("LastName", "");
            newCustomContact.SetValue("Email", "");
            // NameChange writes the dialog values only when the new name pair is not taken, so a
            // clash leaves the names empty. The check below then compares those empty names with
            // the list.
            NameChange(newCustomContact);

            bool newContact = !IInformationItemContactListContains(newCustomContact, ACListContacts);
            if (newContact)
            {
                ACListContacts.Add(newCustomContact.GetBindableInformationItemWrapper());
             }
            else
            {
                newCustomContact.RejectChanges();
            }
        }
        #endregion

        #region Emails
        /// <summary>
        /// Builds a new OrderGroupEmail from the designer combo's selected row and the current text
        /// fields and radio buttons. It returns null when nothing is selected. The group ID,
        /// description, IsCustomEdit and FaxAllowed come from the selected row; the addresses and
        /// send flags come from the UI.
        /// </summary>
        private OrderGroupEmail GetOrderEmailFromWindow()
        {
            OrderGroupEmail returningOrder = null;
            OrderGroupEmail selectedOrder = cboDesigner.SelectedItem as OrderGroupEmail;

            if (selectedOrder != null)
            {
                returningOrder = new OrderGroupEmail();
                returningOrder.OrderGroupID = selectedOrder.OrderGroupID;
                returningOrder.OrderTypeDescription = selectedOrder.OrderTypeDescription;
                returningOrder.EmailAddress = txtEmail.Text;
                returningOrder.EmailAlias = txtAlias.Text;
                returningOrder.CCAddress = this.txtCCEmail.Text;
                returningOrder.CCAlias = this.txtCCAlias.Text;
                // An undetermined radio button counts as unchecked.
                returningOrder.SendByEmail = this.rbEmail.IsChecked ?? false;
                returningOrder.SendByFax = this.rbFax.IsChecked ?? false;
                returningOrder.IsCustomEdit = selectedOrder.IsCustomEdit;
                returningOrder.FaxAllowed = selectedOrder.FaxAllowed;
            }
            return returningOrder;
        }
        #region Button actions for order emails
        /// <summary>
        /// Edits the selected group email in a dialog. After confirmation: a row that already
        /// equals the edited values in all seven compared fields is updated in place and recorded
        /// in the modified dictionary. Otherwise a row not yet custom is replaced by a new custom
        /// object, and a custom row is updated in place. The combo is then pointed at the new
        /// object, even after a cancel.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Order Email Window
            OrderGroupEmail previousOrderEmail = GetOrderEmailFromWindow();
            if (previousOrderEmail != null)
            {
                // The dialog starts from the UI snapshot, not from the list object, so cancelling
                // changes nothing in ListOrderEmails.
                EmailChangeWindow window = new EmailChangeWindow(previousOrderEmail);
                window.Translations = this.Translations;
                // This copy carries the fields the dialog can change, plus the ID and description.
                // IsCustomEdit and FaxAllowed stay at the defaults of a new OrderGroupEmail.
                OrderGroupEmail newEditOrderEmail = new OrderGroupEmail();
                newEditOrderEmail.OrderGroupID = previousOrderEmail.OrderGroupID;
                newEditOrderEmail.EmailAddress = previousOrderEmail.EmailAddress;
                newEditOrderEmail.EmailAlias = previousOrderEmail.EmailAlias;
                newEditOrderEmail.CCAddress = previousOrderEmail.CCAddress;
                newEditOrderEmail.CCAlias = previousOrderEmail.CCAlias;
                newEditOrderEmail.SendByEmail = previousOrderEmail.SendByEmail;
                newEditOrderEmail.SendByFax = previousOrderEmail.SendByFax;
                newEditOrderEmail.OrderTypeDescription = previousOrderEmail.OrderTypeDescription;

                window.ShowDialog();
                if (window.DialogResult.HasValue && (bool)window.DialogResult)
                {
                    //Order was changed -> new order from plugin should be saved in DB
                    //  Flag OrderGroup as custom and change published groups in DB
                    newEditOrderEmail.EmailAddress = window.EmailAddr;
                    newEditOrderEmail.EmailAlias = window.EmailAlias;
                    newEditOrderEmail.CCAddress = window.CCAddr;
                    newEditOrderEmail.CCAlias = window.CCAlias;
                    newEditOrderEmail.SendByEmail = window.SendByEmail;
                    newEditOrderEmail.SendByFax = window.SendByFax;

                    // Compares ID, addresses, aliases and both send flags. A match means a listed
                    // row already has exactly these values, which takes the in-place branch below.
                    if (!ListOrderEmailDependencyContains(newEditOrderEmail, ListOrderEmails)) //check ListOrderEmails
                    {
                        // The ID is taken from the dialog before the lookup, so the row replaced
                        // is the one with the dialog's group ID.
                        if (!previousOrderEmail.IsCustomEdit)
                        {
                            newEditOrderEmail.OrderGroupID = window.GroupID;
                            newEditOrderEmail.IsCustomEdit = true;
                            //replace the edited item                         
                            foreach (OrderGroupEmail item in ListOrderEmails)
                            {
                                // Any older dictionary entry for this ID is dropped so the Add
                                // below does not hit an existing key.
                                if (item.OrderGroupID == newEditOrderEmail.OrderGroupID)
                                {
                                    //check if it is already in the modified dictionary?
                                    if (modifiedFromDefaultOrderEmails.Count != 0 && modifiedFromDefaultOrderEmails.ContainsKey(newEditOrderEmail.OrderGroupID))
                                        modifiedFromDefaultOrderEmails.Remove(newEditOrderEmail.OrderGroupID);

                                    //replace it in the ListOrderEmails
                                    this.ListOrderEmails.Remove(item);
                                    // Leaving the loop right after Remove is required: continuing
                                    // to enumerate a changed ObservableCollection throws
                                    // InvalidOperationException.
                                    break;
                                }
                            }
                            //replace or fill the modified dictionary
                            modifiedFromDefaultOrderEmails.Add(newEditOrderEmail.OrderGroupID, newEditOrderEmail);

                            //fill ListOrderEmails with the modified object                         
                            this.ListOrderEmails.Add(newEditOrderEmail);
                        }
                        else
                        {
                            //loop through the ListOrderEmails
                            foreach (OrderGroupEmail item in ListOrderEmails)
                            {
                                // All rows with the previous ID are updated in place. The
                                // dictionary is not touched here, so the saved data reflects these
                                // edits only when the same object is already a dictionary value.
                                if (item.OrderGroupID == previousOrderEmail.OrderGroupID)
                                {
                                    //change the edited one
                                    item.OrderGroupID = window.GroupID;
                                    item.EmailAddress = window.EmailAddr;
                                    item.EmailAlias = window.EmailAlias;
                                    item.CCAddress = window.CCAddr;
                                    item.CCAlias = window.CCAlias;
                                    item.SendByEmail = window.SendByEmail;
                                    item.SendByFax = window.SendByFax;
                                    item.IsCustomEdit = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Here the row found by the previous ID is changed in place. The indexer
                        // below adds or replaces the dictionary entry under the row's new ID, so
                        // it is saved even if it was never edited before.
                        foreach (OrderGroupEmail item in ListOrderEmails)
                        {
                            if (item.OrderGroupID == previousOrderEmail.OrderGroupID)
                            {
                                //change the edited one
                                item.OrderGroupID = window.GroupID;
                                item.EmailAddress = window.EmailAddr;
                                item.EmailAlias = window.EmailAlias;
                                item.CCAddress = window.CCAddr;
                                item.CCAlias = window.CCAlias;
                                item.SendByEmail = window.SendByEmail;
                                item.SendByFax = window.SendByFax;
                                item.IsCustomEdit = true;
                                modifiedFromDefaultOrderEmails[item.OrderGroupID] = item;
                            }
                        }
                    }
                }

                //update combo box
                cboDesigner.SelectedItem = newEditOrderEmail;
            }
        }
        
        /// <summary>
        /// Resets the selected group email to its plugin default. Plugins are queried again, the
        /// dictionary entry is dropped, the stored OrderEmail item is deleted from the machine's
        /// tree at once, and the default row replaces the selected one at the end of the list. When
        /// no plugin reports the selected ID, defaultOrderEmail stays null and null is what is
        /// added and selected.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            // A direct cast, so the selected item must be an OrderGroupEmail or null.
            OrderGroupEmail editedSelectedOrder = (OrderGroupEmail)cboDesigner.SelectedItem;
            OrderGroupEmail defaultOrderEmail = null;
            if (editedSelectedOrder != null)
            {
                //fill in data for showing in txt fields
                //Load default values into activeORderemails
                foreach (OrderGroupEmail item in PopulateDefaults())
                {
                    // The last default with a matching ID wins. AddOrderTypesToOrderTypesList
                    // keeps IDs unique, so at most one matches.
                    if (item.OrderGroupID == editedSelectedOrder.OrderGroupID)
                        defaultOrderEmail = item;
                }

                //delete from modified list
                if (modifiedFromDefaultOrderEmails.Count > 0)
                    modifiedFromDefaultOrderEmails.Remove(editedSelectedOrder.OrderGroupID);

                //delete from database
                var root = this.GetOrderCustomEmailRootItem();
                // The stored override is found by name and type under the current machine's node,
                // as SaveOrderEmailItem created it.
                var itemToDelete = root.GetItem(editedSelectedOrder.OrderGroupID, "OrderEmail");
                if (itemToDelete != null)
                    root.DeleteItem(itemToDelete.Guid, false);

                //remove from viewlist
                ListOrderEmails.Remove(editedSelectedOrder);
                //add the default one
                ListOrderEmails.Add(defaultOrderEmail);

                // Points the combo at the default row, which now holds the plugin's addresses and
                // flags.
                cboDesigner.SelectedItem = defaultOrderEmail;
            }
        }
        #endregion
        #endregion

        //Should be base Document Editor settings
        #region Loading and saving settings
        public bool UseMAPI
        {
            // Loaded from and saved to the user setting of the same name by OrderingService and
            // SaveSelectedOrderingService.
            get { return (bool)GetValue(UseMAPIProperty); }
            set { SetValue(UseMAPIProperty, value); }
        }

        public bool UseOrderingService
        {
            // True only when the ordering service configuration file exists and the setting allows
            // it; saved together with UseMAPI.
            get { return (bool)GetValue(UseOrderingServiceProperty); }
            set { SetValue(UseOrderingServiceProperty, value); }
        }

        #endregion

        #region Properties wrapping for Bindings
        public IInformationItemBindableWrapper DefaultContact
        {
            get { return (IInformationItemBindableWrapper)GetValue(DefaultContactProperty); }
            set { SetValue(DefaultContactProperty, value); }
        }

        public IInformationItemBindableWrapper DefaultAddress
        {
            get { return (IInformationItemBindableWrapper)GetValue(DefaultAddressProperty); }
            set { SetValue(DefaultAddressProperty, value); }
        }

        public IInformationItemBindableWrapper DefaultOrderEmail
        {
            get { return (IInformationItemBindableWrapper)GetValue(DefaultOrderEmailProperty); }
            set { SetValue(DefaultOrderEmailProperty, value); }
        }

        public OrderGroupEmail DefaultOrderEmailObj
        {
            get { return (OrderGroupEmail)GetValue(DefaultOrderEmailObjProperty); }
            set { SetValue(DefaultOrderEmailObjProperty, value); }
        }

        public ObservableCollection<IInformationItemBindableWrapper> ACListAddresses
        {
            get { return (ObservableCollection<IInformationItemBindableWrapper>)GetValue(ACListAddressesProperty); }
            set { SetValue(ACListAddressesProperty, value); }
        }

        public ObservableCollection<IInformationItemBindableWrapper> ACListContacts
        {
            get { return (ObservableCollection<IInformationItemBindableWrapper>)GetValue(ACListContactsProperty); }
            set { SetValue(ACListContactsProperty, value); }
        }

        public IAddress ACNewAddress
        {
            get { return (IAddress)GetValue(ACNewAddressProperty); }
            set { SetValue(ACNewAddressProperty, value); }
        }

        public string ACFirstName
        {
            get { return (string)GetValue(ACFirstNameProperty); }
            set { SetValue(ACFirstNameProperty, value); }
        }

        public string ACLastName
        {
            get { return (string)GetValue(ACLastNameProperty); }
            set { SetValue(ACLastNameProperty, value); }
        }

        /// <summary>
        /// Setting this replaces the collection seen by bindings. PopulateOrderEmailList does this
        /// once per load.
        /// </summary>
        public ObservableCollection<OrderGroupEmail> ListOrderEmails
        {
            get { return (ObservableCollection<OrderGroupEmail>)GetValue(ListOrderEmailsProperty); }
            set { SetValue(ListOrderEmailsProperty, value); }
        }

        public ObservableCollection<IInformationItemBindableWrapper> ListOrderEmailBindable
        {
            get { return (ObservableCollection<IInformationItemBindableWrapper>)GetValue(ListOrderEmailBindableProperty); }
            set { SetValue(ListOrderEmailBindableProperty, value); }
        }

        public string EmailConfirmImport
        {
            get { return (string)GetValue(EmailConfirmImportProperty); }
            set { SetValue(EmailConfirmImportProperty, value); }
        }

        public string EmailConfirmManufacture
        {
            get { return (string)GetValue(EmailConfirmManufactureProperty); }
            set { SetValue(EmailConfirmManufactureProperty, value); }
        }

        public string EmailConfirmClosing
        {
            get { return (string)GetValue(EmailConfirmClosingProperty); }
            set { SetValue(EmailConfirmClosingProperty, value); }
        }

        public IInformationItemBindableWrapper OrderItem
        {
            get { return (IInformationItemBindableWrapper)GetValue(OrderItemProperty); }
            set { SetValue(OrderItemProperty, value); }
        }

        /// <summary>
        /// Returns SiteSettings/OrderSettings/CustomOrderAddresses under the site root, adding any
        /// missing level with AddItem, each typed SiteLocalisationSettings. It returns null only
        /// when the site root is null. The three getters after it repeat this walk, so they may add
        /// the same parent nodes first.
        /// </summary>
        private IInformationItem GetOrderCustomAddressRootItem()
        {
            IInformationItem orderCustomAddressRootItem = null;
            IInformationItem InformationRootItem = this.InformationManager.SiteRootItem;

            if (InformationRootItem != null)
            {
                // Each level is looked up by name and type, so only a child matching both is
                // reused.
                IInformationItem SiteSettings = InformationRootItem.GetItem("SiteSettings", "SiteLocalisationSettings");
                if (SiteSettings == null)
                {
                    SiteSettings = InformationManager.AddItem(InformationRootItem, "SiteSettings", "SiteLocalisationSettings");
                }

                IInformationItem orderSettings = SiteSettings.GetItem("OrderSettings", "SiteLocalisationSettings");
                if (orderSettings == null)
                {
                    orderSettings = InformationManager.AddItem(SiteSettings, "OrderSettings", "SiteLocalisationSettings");
                }

                orderCustomAddressRootItem = orderSettings.GetItem("CustomOrderAddresses", "SiteLocalisationSettings");
                if (orderCustomAddressRootItem == null)
                {
                    orderCustomAddressRootItem = InformationManager.AddItem(orderSettings, "CustomOrderAddresses", "SiteLocalisationSettings");
                }
            }

            return orderCustomAddressRootItem;
        }

        /// <summary>
        /// Same get-or-create walk as for addresses, ending at CustomOrderContacts.
        /// </summary>
        private IInformationItem GetOrderCustomContactRootItem()
        {
            IInformationItem orderCustomContactRootItem = null;

            IInformationItem InformationRootItem = this.InformationManager.SiteRootItem;

            if (InformationRootItem != null)
            {
                IInformationItem SiteSettings = InformationRootItem.GetItem("SiteSettings", "SiteLocalisationSettings");
                if (SiteSettings == null)
                {
                    SiteSettings = InformationManager.AddItem(InformationRootItem, "SiteSettings", "SiteLocalisationSettings");
                }

                IInformationItem orderSettings = SiteSettings.GetItem("OrderSettings", "SiteLocalisationSettings");
                if (orderSettings == null)
                {
                    orderSettings = InformationManager.AddItem(SiteSettings, "OrderSettings", "SiteLocalisationSettings");
                }
                orderCustomContactRootItem = orderSettings.GetItem("CustomOrderContacts", "SiteLocalisationSettings");

                if (orderCustomContactRootItem == null)
                {
                    orderCustomContactRootItem = InformationManager.AddItem(orderSettings, "CustomOrderContacts", "SiteLocalisationSettings");
                }
            }

            return orderCustomContactRootItem;
        }

        /// <summary>
        /// Same walk, ending at CustomOrderDefaults. Only a newly created item gets seeded
        /// defaults, so an existing item keeps whatever keys it has.
        /// </summary>
        private IInformationItem GetOrderCustomDefaultRootItem()
        {
            IInformationItem orderCustomDefaultRootItem = null;

            IInformationItem InformationRootItem = this.InformationManager.SiteRootItem;

            if (InformationRootItem != null)
            {
                IInformationItem SiteSettings = InformationRootItem.GetItem("SiteSettings", "SiteLocalisationSettings");
                if (SiteSettings == null)
                {
                    SiteSettings = InformationManager.AddItem(InformationRootItem, "SiteSettings", "SiteLocalisationSettings");
                }

                IInformationItem orderSettings = SiteSettings.GetItem("OrderSettings", "SiteLocalisationSettings");
                if (orderSettings == null)
                {
                    orderSettings = InformationManager.AddItem(SiteSettings, "OrderSettings", "SiteLocalisationSettings");
                }

                orderCustomDefaultRootItem = orderSettings.GetItem("CustomOrderDefaults", "SiteLocalisationSettings");

                if (orderCustomDefaultRootItem == null)
                {
                    orderCustomDefaultRootItem = InformationManager.AddItem(orderSettings, "CustomOrderDefaults", "SiteLocalisationSettings");       
                    // Seeded values: empty strings for text, false for the delivery and print
                    // flags, true for the three send flags. DefaultAddress is seeded with null;
                    // the GUID keys are not seeded and read as Guid.Empty.
                    orderCustomDefaultRootItem.SetValue("DefaultContact", "");
                    orderCustomDefaultRootItem.SetValue("DefaultAddress", null);
                    orderCustomDefaultRootItem.SetValue("CompleteDelivery", false);
                    orderCustomDefaultRootItem.SetValue("OrderNote", "");
                    orderCustomDefaultRootItem.SetValue("PrintOrderCopy", false);
                    orderCustomDefaultRootItem.SetValue("EmailConfirmImport", "");
                    orderCustomDefaultRootItem.SetValue("EmailConfirmManufacture", "");
                    orderCustomDefaultRootItem.SetValue("EmailConfirmClosing", "");
                    orderCustomDefaultRootItem.SetValue("EmailConfirmImportSend", true);
                    orderCustomDefaultRootItem.SetValue("EmailConfirmManufacturingSend", true);
                    orderCustomDefaultRootItem.SetValue("EmailConfirmClosingSend", true);
                }
            }

            return orderCustomDefaultRootItem;
        }

        /// <summary>
        /// Returns SiteSettings/MachinePreferences/&lt;machine name&gt;/JobTypeEmailSettings,
        /// creating missing levels, so group email overrides are stored separately for each
        /// computer. It returns null only when the site root is null.
        /// </summary>
        private IInformationItem GetOrderCustomEmailRootItem()
        {
            IInformationItem orderCustomEmailRootItem = null;

            IInformationItem InformationRootItem = this.InformationManager.SiteRootItem;

            if (InformationRootItem != null)
            {
                IInformationItem SiteSettings = InformationRootItem.GetItem("SiteSettings", "SiteLocalisationSettings");
                if (SiteSettings == null)
                {
                    SiteSettings = InformationManager.AddItem(InformationRootItem, "SiteSettings", "SiteLocalisationSettings");
                }

                IInformationItem MachinePreferences = SiteSettings.GetItem("MachinePreferences", "SiteLocalisationSettings");
                if (MachinePreferences == null)
                {
                    MachinePreferences = InformationManager.AddItem(SiteSettings, "MachinePreferences", "SiteLocalisationSettings");
                }

                // The computer's NetBIOS name is used as the item name, so renaming the computer
                // starts with no overrides.
                string machineName = Environment.MachineName;
                IInformationItem currentMachine = MachinePreferences.GetItem(machineName, "SiteLocalisationSettings");
                if (currentMachine == null)
                {
                    currentMachine = InformationManager.AddItem(MachinePreferences, machineName, "SiteLocalisationSettings");
                }

                IInformationItem JobtypeEmail = currentMachine.GetItem("JobTypeEmailSettings", "SiteLocalisationSettings");
                if (JobtypeEmail == null)
                    JobtypeEmail = InformationManager.AddItem(currentMachine, "JobTypeEmailSettings", "SiteLocalisationSettings");

                orderCustomEmailRootItem = JobtypeEmail;
            }

            return orderCustomEmailRootItem;
        }



        #endregion

        #region Utilities

        /// <summary>
        /// Registers the type names this editor passes to AddItem, GetItem and FindMatchingItems,
        /// each with a fixed GUID, after the base registrations. The method returns the base
        /// result; the registrations below do not affect it.
        /// </summary>
        protected override bool InitialiseInformationItemTypes()
        {
            bool result = true;

            result = base.InitialiseInformationItemTypes();

            base.InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("DB31EE74-B9FA-46F4-ADF2-8E43973FEF28"), "SiteLocalisationSettings");
            
            base.InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("90BDC49E-6F8D-46A1-A875-FFEAA52FBF01"), "Address");
            base.InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("8B786B43-7B42-4E18-8E3D-B0B3716525E6"), "Contact");
            base.InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("246a8258-9377-4341-ad86-eaa09e5f538b"), "OrderEmail");

            return result;
        }

        /// <summary>
        /// Check if the standardcontacts already has the contact with same fields.
        /// Used for contacts.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="infoList"></param>
        /// <returns></returns>
        private bool IInformationItemContactListContains(IInformationItem item, ObservableCollection<IInformationItemBindableWrapper> infoList)
        {
            // Returns true when a listed contact has the same first and last name as item,
            // compared with ordinal, case-sensitive string equality. Email is not compared.
            // Example: "Ann Lee" matches "Ann Lee" but not "ann Lee". ToString is called on each
            // value, so every contact compared needs non-null names.
            foreach (IInformationItemBindableWrapper newItem in infoList)
            {
                bool checkFirstname = item.Properties["FirstName"].Value.ToString() == newItem["FirstName"].Value.ToString();
                bool checkLastname = item.Properties["LastName"].Value.ToString() == newItem["LastName"].Value.ToString();

                if (checkFirstname && checkLastname)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Check if the standardaddressitems already has the address with same fields.
        /// Used for addresses.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="infoList"></param>
        /// <returns></returns>             
        private bool IInformationItemAddressListContains(IInformationItem item, ObservableCollection<IInformationItemBindableWrapper> infoList)
        {
            // Returns true when a listed address matches item on AddressLine1, AddressLine2 and
            // PostcodeZIP, by exact string equality. City, state and country are ignored. Listed
            // addresses with any of the three values null are skipped, while item's own values
            // must be non-null for ToString.
            foreach (IInformationItemBindableWrapper newItem in infoList)
            {
                bool ItemisNull = false;
                if (newItem.InformationItem.Properties["AddressLine1"].Value == null ||
                newItem.InformationItem.Properties["AddressLine2"].Value == null ||
                newItem.InformationItem.Properties["PostcodeZIP"].Value == null)
                    ItemisNull = true;

                if (!ItemisNull)
                {
                    bool checkLine1 = item.Properties["AddressLine1"].Value.ToString() == newItem.InformationItem.Properties["AddressLine1"].Value.ToString();
                    bool checkLine2 = item.Properties["AddressLine2"].Value.ToString() == newItem.InformationItem.Properties["AddressLine2"].Value.ToString();
                    bool checkPC = item.Properties["PostcodeZIP"].Value.ToString() == newItem.InformationItem.Properties["PostcodeZIP"].Value.ToString();


                    if (checkLine1 && checkLine2 && checkPC)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check if the ListOrderEmails already has the ordergroup with same fields.
        /// Used for OrderEmails.
        /// </summary>
        /// <param name="newEmailOrder"></param>
        /// <param name="emailList"></param>
        /// <returns></returns>             
        private bool ListOrderEmailDependencyContains(OrderGroupEmail newEmailOrder, ObservableCollection<OrderGroupEmail> emailList)
        {            
            // Returns true when a row equals newEmailOrder on ID, both addresses, both aliases and
            // both send flags. Description, FaxAllowed and IsCustomEdit are ignored. btnEdit_Click
            // uses this to decide between updating a row in place and replacing it.
            foreach (OrderGroupEmail item in emailList)
            {
                if (newEmailOrder.OrderGroupID == item.OrderGroupID &&
                    newEmailOrder.EmailAddress == item.EmailAddress &&
                    newEmailOrder.EmailAlias == item.EmailAlias &&
                    newEmailOrder.CCAddress == item.CCAddress &&
                    newEmailOrder.CCAlias == item.CCAlias &&
                    newEmailOrder.SendByFax == item.SendByFax &&
                    newEmailOrder.SendByEmail == item.SendByEmail)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Joins six address fields with ",\n", so each sits on its own line with a trailing comma
        /// except Country. A null value concatenates as an empty string, giving an empty line.
        /// Example: "1 High St", null, "Leeds" gives "1 High St,\n,\nLeeds,\n" and so on.
        /// </summary>
        private string GetAddressString(IInformationItem address)
        {
            return
                address.GetValue("AddressLine1") + "," + "\n" +
                address.GetValue("AddressLine2") + "," + "\n" +
                address.GetValue("City") + "," + "\n" +
                address.GetValue("StateCounty") + "," + "\n" +
                address.GetValue("PostcodeZIP") + "," + "\n" +
                address.GetValue("Country");
        }
        private void lstContacts_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double click with no selected contact does nothing.
            if (lstContacts.SelectedItem == null) return;

            IInformationItem currentContactInformationItem = ((IInformationItemBindableWrapper)lstContacts.SelectedItem).InformationItem;
            NameChange(currentContactInformationItem);
        }

        /// <summary>
        /// The dialog edits copies of the values. They are written to the contact only when the new
        /// first and last name are its own or match no contact in ACListContacts.
        /// </summary>
        private void NameChange(IInformationItem contact)
        {
            // The dialog gets the current name and email as strings, so the contact itself is
            // changed only by the SetValue calls below. ToString requires all three values to be
            // set, which btnAddContact_Click does for new contacts.
            NameChangeWindow window = new NameChangeWindow(contact.GetValue("FirstName").ToString(), contact.GetValue("LastName").ToString(), contact.GetValue("Email").ToString(), base.LanguageOB, base.Translations);
            window.DataContext = this.DataContext;
            window.ShowDialog();
            if (window.DialogResult.HasValue && (bool)window.DialogResult)
            {
                // A detached item with no parent, used only to run the duplicate check on the
                // proposed names.
                IInformationItem testItem = new InformationItem("Contact", null);
                testItem.SetValue("FirstName", window.FirstName);
                testItem.SetValue("LastName", window.LastName);
                testItem.SetValue("Email", window.Email);
                // Keeping the same name lets the email alone be changed; otherwise the contact's
                // own list entry would count as a duplicate.
                bool sameName = string.Equals(window.FirstName, contact.GetValue("FirstName").ToString()) &&
                    string.Equals(window.LastName, contact.GetValue("LastName").ToString());
                // Example: renaming "Ann Lee" to "Bob Ray" while "Bob Ray" is listed discards the
                // whole edit, email included.
                if (sameName || !IInformationItemContactListContains(testItem, ACListContacts))
                {         
                    contact.SetValue("FirstName", window.FirstName);
                    contact.SetValue("LastName", window.LastName);
                    contact.SetValue("Email", window.Email);
                }
            }
        }

        private void lstAddresses_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {          
            EditAddress();
        }

        private void btnEditContact_Click(object sender, RoutedEventArgs e)
        {
            if (lstContacts.SelectedItem == null) return;

            IInformationItem currentContactInformationItem = ((IInformationItemBindableWrapper)lstContacts.SelectedItem).InformationItem;
            NameChange(currentContactInformationItem);
        }

        #region Availabel Translations

        /// <summary>
        /// Sets the language combo back to the user's language from DSFrameworkManager.config,
        /// falling back to base.LanguageOB, and resets the three confirmation texts to their
        /// translations in the current language.
        /// </summary>
        private void btnRestoreDefaults_Click(object sender, RoutedEventArgs e)
        {
            ApplicationSettings settings = new ApplicationSettings("DSFrameworkManager.config");
            cboNoteLanguage.Text = settings.GetUserSetting("Language", base.LanguageOB);
            RestoreNotes();
        }

        /// <summary>
        /// Overwrites any user text with translations 8002, 8004 and 8006, or the literal
        /// fallbacks, in the current translation language.
        /// </summary>
        private void RestoreNotes()
        {            
            EmailConfirmImport = this.GetTranslation(8002, "Order Imported");
            EmailConfirmManufacture = this.GetTranslation(8004, "Order Manufacture");
            EmailConfirmClosing = this.GetTranslation(8006, "Order Closing");
        }

        /// <summary>
        /// Switches the translations to the selected language just long enough to regenerate the
        /// three confirmation texts in it, then switches back to the user's configured language.
        /// The order matters: without the switch back, the rest of the editor would keep
        /// translating in the note language.
        /// </summary>
        private void cboNoteLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboNoteLanguage.SelectedItem != null)
            {
                base.Translations.ChangeLanguage(cboNoteLanguage.SelectedItem.ToString());
                RestoreNotes();
            }

            ApplicationSettings settings = new ApplicationSettings("DSFrameworkManager.config");
            // This runs even when nothing is selected, so the translations always end on the
            // user's configured language.
            base.Translations.ChangeLanguage(settings.GetUserSetting("Language", base.LanguageOB));
        }

        /// <summary>
        /// Fills AvailableLanguages with the translation languages sorted by the default string
        /// comparer. A null array leaves the property unset. When the combo has no text yet, it
        /// gets the user's configured language.
        /// </summary>
        private void PopulateAvailableLanguages()
        {
            string[] availableLanguages = base.Translations.GetAvailableLanguages();
            if (availableLanguages != null)
            {
                List<string> list = new List<string>(availableLanguages);
                if (list != null)
                {
                    this.AvailableLanguages = new ObservableCollection<string>(list.OrderBy(x => x));
                }
            }

            if (string.IsNullOrEmpty(cboNoteLanguage.Text))
            {
                ApplicationSettings settings = new ApplicationSettings("DSFrameworkManager.config");
                cboNoteLanguage.Text = settings.GetUserSetting("Language", base.LanguageOB);
            }
        }

        #endregion

        public ObservableCollection<string> AvailableLanguages
        {
            get { return (ObservableCollection<string>)GetValue(AvailableLanguagesProperty); }
            set { SetValue(AvailableLanguagesProperty, value); }
        }

        #endregion

        /// <summary>
        /// The button and the list double click share EditAddress.
        /// </summary>
        private void btnEditAddr_Click(object sender, RoutedEventArgs e)
        {
            EditAddress();
        }

        /// <summary>
        /// Functionality which are used by DoubleClick and Button actions
        /// To open the Address Window
        /// </summary>    
        private void EditAddress()
        {
            try
            {
                if (this.lstAddresses.Items.Count > 0 && this.lstAddresses.SelectedItem != null)
                {
                    IInformationItem addressItem = ((IInformationItemBindableWrapper)lstAddresses.SelectedItem).InformationItem;

                    if (addressItem != null)
                    {
                        txtAddress.Text = GetAddressString(addressItem);
                        var window = new OrderingAddressWindow(this.InformationManager, addressItem, (FrameworkElement)this.DataContext);
                        window.Translations = this.Translations;
                        // ShowDialog returns a nullable bool and .Value is read directly;
                        // confirmation refreshes the preview from the item the window returns.
                        if (window.ShowDialog().Value)
                        {
                            txtAddress.Text = GetAddressString(window.AddressInfoItem);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the address preview in line with the selected address. An empty list or no
        /// selection leaves the text as it was.
        /// </summary>
        private void LstAddresses_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {         
            if (this.lstAddresses.Items.Count > 0 && this.lstAddresses.SelectedItem != null)
            {
                IInformationItem addressItem = ((IInformationItemBindableWrapper)lstAddresses.SelectedItem).InformationItem;

                if (addressItem != null)
                {
                    txtAddress.Text = GetAddressString(addressItem);
                }
            }
        }

    }
}
