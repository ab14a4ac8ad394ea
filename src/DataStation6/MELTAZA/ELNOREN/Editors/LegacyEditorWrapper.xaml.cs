/*
 * Wraps a Windows Forms legacy editor (LegacyEditor, an IEditor) inside a WPF DocumentEditor and
 * turns the host's lifecycle calls (initialise, activate, deactivate, validate, save, close, tidy
 * up) into the legacy editor's own calls. HostLegacyEditor places the control in a
 * WindowsFormsHost. Values then move from the editor's controls to job data through
 * ControlValuesToJobData and back through JobDataToControlValues, and between job data and the
 * information manager through the blob synchroniser and LegacyDataBlob. Events raised by the
 * legacy editor (save, close, tab switch, orders, e-mail, printing, validity queries, library
 * value sets) become host requests. LegacyEditor and LegacyDataBlob are read from
 * InitialiseAdditional onward, so they need to be assigned before it runs; TidyUp undoes the event
 * wiring and hosting set up during initialisation.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Data.Models;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms;
using MELTAZA.ELNOREN.Forms.Controls;
using MELTAZA.ELNOREN.Tools;

using Control = System.Windows.Forms.Control;
using ContextMenu = System.Windows.Controls.ContextMenu;

#endregion

namespace MELTAZA.ELNOREN.Editors 
{
	/// <summary>
	/// Interaction logic for LegacyEditorWrapper.xaml
	/// </summary>
	public partial class LegacyEditorWrapper : DocumentEditor
	{
        /// <summary>
        /// Native GDI call used by the Icon getter to free the bitmap handle that Bitmap.GetHbitmap
        /// creates; the managed Bitmap does not own that handle, so each GetHbitmap call needs a
        /// matching DeleteObject.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32")]
        internal static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// After the base Save As handling, clears the sent, closed and toolpath dates on the
        /// blob's most recent order by setting them to DateTime.MinValue. Because DateSentCheck
        /// treats MinValue as "not sent", the next order summary request on the copied job takes
        /// the new-order branch instead of showing the old order.
        /// </summary>
        public override void HandleSaveAsComplete()
        {
            base.HandleSaveAsComplete();
            //reset dates as in ds5
            IDataBlobOrderSection currentOrder = LegacyDataBlob.GetMostRecentOrder();
            // A blob with no orders returns null here, and then nothing is reset.
            if (currentOrder != null)
            {
                var currentOrderID = currentOrder.OrderID;
                LegacyDataBlob.SetParentOrderValue("DateSent", currentOrderID, DateTime.MinValue);
                LegacyDataBlob.SetParentOrderValue("DateClosed", currentOrderID, DateTime.MinValue);
                LegacyDataBlob.SetParentOrderValue("ToolpathDate", currentOrderID, DateTime.MinValue);
            }
        }

        #region Member variables

        /// <summary>
        /// Created once by HostLegacyEditor and disposed in TidyUp; it parents the WinForms control
        /// inside grdLegacyEditorContainer.
        /// </summary>
        private WindowsFormsHost host;
        /// <summary>
        /// Last status computed by a full CheckEditorDataValid pass; quick checks and checks made
        /// while the tab is inactive return this value instead of asking the legacy editor again.
        /// </summary>
        private ValidityStatus cachedEditorStatus;
        /// <summary>
        /// Messages captured with cachedEditorStatus; they are re-added to the caller's collection
        /// on cached checks so the caller sees the same messages as the last full validation.
        /// </summary>
        private IList<IUserMessage> cachedUserMessages;
        /// <summary>
        /// One mapping per converted legacy menu item, built in GetMenusForMerging;
        /// ClearLegacyMenuMappings calls ClearMapping on each so the legacy items and the WPF items
        /// stop referring to each other.
        /// </summary>
        private IList<LegacyMenuItemMapping> legacyMenuItemMappings;
        /// <summary>
        /// Menus returned by the last merge; a non-null value short-circuits GetMenusForMerging,
        /// and the unmerge call hands this list back and resets it to null.
        /// </summary>
        protected IList<ContextMenu> cachedMenusForMerging;
        /// <summary>
        /// The window this control currently sits in; its LocationChanged and SizeChanged events
        /// are forwarded to the legacy editor, and it is tracked so those handlers can be removed
        /// on re-parenting and in TidyUp.
        /// </summary>
        private Window topLevelWindow;
        /// <summary>
        /// Compared against an order's DateRequired in PopulateOrderFromEventArgs; a stored value
        /// equal to this date becomes DateTime.MinValue as the new order's shipping date.
        /// </summary>
        private DateTime legacyMinDate = new DateTime(1850, 1, 1);

        #endregion
        #region Constructors

		/// <summary>
		/// Sets the behaviour flags before InitializeComponent. EnsureDS5EventOrder makes
		/// SetInactive call BecomeInactive before writing control values to job data. Suppressing
		/// validation before SynchroniseLegacyJobData makes that method write values without
		/// checking them first. PrepareForCloseGroup still runs its check because
		/// SuppressControlValuesValidOnPrepareForClose stays false.
		/// </summary>
		public LegacyEditorWrapper()
		{
            DefaultLegacyHandling = true;
            EnsureDS5EventOrder = true;
            SuppressControlValuesValidBeforeSynchroniseLegacyJobData = true;
            SuppressControlValuesValidOnPrepareForClose = false;
			InitializeComponent();
		}

        #endregion
        #region Configuration

        /// <summary>
        /// The legacy control is expected to scroll itself, so the host is told not to wrap this
        /// editor in scroll containers in either direction.
        /// </summary>
        public override string VerticalScrollContainerRequirement
        {
            get { return "Disabled"; }
        }
        
        public override string HorizontalScrollContainerRequirement
        {
            get { return "Disabled"; }
        }

        /// <summary>
        /// Returning false stops the base class from creating its default lock for editor-specific
        /// data for this wrapper.
        /// </summary>
        protected override bool CreateDefaultLockForEditorSpecificData
        {
            get { return false; }
        }

        #endregion
        #region Status

        /// <summary>
        /// Reads straight from LegacyEditor with no null check, unlike the arrow and visibility
        /// properties below, so it relies on the editor already being assigned.
        /// </summary>
        public override string EditorName
        {
		    get { return LegacyEditor.MyName; }
		}

        /// <summary>
        /// When a legacy editor is present, its own progress-arrow settings decide whether
        /// navigation arrows are drawn; with no editor assigned the base class default is used. The
        /// next property follows the same pattern for the arrow after the item.
        /// </summary>
        public override bool ArrowBeforeNavigationItem
        {
            get 
            {
                if (LegacyEditor != null)
                {
                    return LegacyEditor.IndicateProgressFromPreviousTab;
                }
                return base.ArrowBeforeNavigationItem;
            }
        }

        public override bool ArrowAfterNavigationItem
        {
            get 
            {
                if (LegacyEditor != null)
                {
                    return LegacyEditor.IndicateProgressToNextTab;
                }
                return base.ArrowAfterNavigationItem;
            }
        }

        /// <summary>
        /// The legacy editor's ShowBeforeBecomeActive flag decides who handles visibility.
        /// SetActive and SetInactive read this: when it is false, they set Visibility themselves
        /// and mirror it onto the WinForms control.
        /// </summary>
        protected override bool AutomaticallyHandleVisibilityOnActivation
        {
            get 
            {
                if (LegacyEditor != null)
                {
                    return LegacyEditor.ShowBeforeBecomeActive;
                }
                return base.AutomaticallyHandleVisibilityOnActivation;
            }
        }

        #endregion
        #region Close request handling

        /// <summary>
        /// A close request with the "Plugin" scope is refused outright, so this editor can only be
        /// closed as part of a wider scope such as its group; other scopes are decided by the base
        /// class.
        /// </summary>
        public override bool CheckCanClose(string closeScope)
        {
            if (closeScope == "Plugin")
            {
                return false;
            }
            return base.CheckCanClose(closeScope);
        }

        #endregion
        #region Language handling

        /// <summary>
        /// The legacy editor's language is changed only when the editor accepts the new language. A
        /// null list from GetValidLanguagesForEditor means there is no restriction. For example,
        /// with valid languages {"en","de"} and LanguageOB "fr", the legacy editor keeps its
        /// current language.
        /// </summary>
        protected override void HandleLanguageChange()
        {
            base.HandleLanguageChange();
            ICollection<string> validLanguages = LegacyEditor.GetValidLanguagesForEditor();
            if (validLanguages == null || validLanguages.Contains(LanguageOB))
            {
                LegacyEditor.Language = LanguageOB;
            }
        }

        #endregion
        #region Initialisation

        /// <summary>
        /// The non-short-circuit &amp; combines the results, so InitialiseLegacyEditor still runs
        /// when the base initialisation reported failure; the overall result is true only if both
        /// succeed. The control is hosted before its handlers are wired, and the home-company state
        /// is written last into the blob.
        /// </summary>
        protected override bool InitialiseAdditional()
        {
            //perform standard func
            bool initialised = base.InitialiseAdditional();
            HostLegacyEditor();
            initialised = initialised & InitialiseLegacyEditor();
            SetHomeCompanyStateValue();
            return initialised;
        }

        /// <summary>
        /// Copies the company's "IsHomeCompany" application-state flag into the blob's state
        /// values, defaulting to false when the company has no "State" item or the value is
        /// missing. With no related company, nothing is written, and any earlier value stays in the
        /// blob.
        /// </summary>
        private void SetHomeCompanyStateValue()
        {
            IInformationItem company = RelatedCompanyItem;
            if (company != null)
            {
                bool isHomeCompany = false;
                IInformationItem appState = company.GetItem("State", "ApplicationState", false);
                if (appState != null)
                {
                    isHomeCompany = appState.GetValueAsBool("IsHomeCompany", false);
                }
                LegacyDataBlob.SetStateValue("IsHomeCompany", isHomeCompany, Category.All, "LegacyEditor");
            }
        }

        /// <summary>
        /// Adds nothing to the base behaviour; the override only passes the call through.
        /// </summary>
        protected override bool InitialiseTranslationHandling()
        {
            return base.InitialiseTranslationHandling();
        }

        /// <summary>
        /// Registers three information item type names against fixed GUIDs so that the library
        /// value set tree used by the LibraryValueSet handlers below can be created and queried.
        /// The base result is returned unchanged; registration does not affect it.
        /// </summary>
        protected override bool InitialiseInformationItemTypes()
        {
            bool itemTypeOK = base.InitialiseInformationItemTypes();
            //Add language set handling item types
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("4B0DDA28-0CBF-42D7-81E1-3135E0E8CA15"),
                "LibraryValueSetTypes");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("775683C1-28EE-4032-B140-7BF7C12133BC"),
                "LibraryValueSetType");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("8959A98D-7855-4FE4-B47F-AC764555BB2C"),
                "LibraryValueSet");
            return itemTypeOK;
        }

        /// <summary>
        /// Bindings exist only after the base call, so the library value sets root is resolved here
        /// with forceReinitialise set to true, which refreshes any root cached from an earlier
        /// initialisation.
        /// </summary>
        protected override bool InitialiseInformationItemBindings()
        {
            bool ok = base.InitialiseInformationItemBindings();
            EnsureLibraryValueSetsRootInitialised(true);
            return ok;
        }

        /// <summary>
        /// Resolves LibraryValueSetsRoot from the site root's "LibraryValueSetTypes" binding.
        /// Without forceReinitialise it only runs while the root is still null, so the library
        /// value set event handlers can call it on each event at little cost.
        /// </summary>
        private void EnsureLibraryValueSetsRootInitialised(bool forceReinitialise = false)
        {
            //We use site->Languages items as our 'backing store'
            if (LibraryValueSetsRoot == null || forceReinitialise)
            {
                //Get the reference to the root languages root item
                IInformationItemBindableWrapper wrappedItem = (GetBindableWrapperForItem(InformationManager.SiteRootItem, "LibraryValueSetTypes", 
                    "LibraryValueSetTypes"));
                // If the binding cannot be found, the previous root (possibly null) is kept, and
                // the handlers that check for a null root then do nothing.
                if (wrappedItem != null)
                {
                    LibraryValueSetsRoot = wrappedItem.InformationItem;                
                }               
            }
        }

        /// <summary>
        /// Root information item under which each library value set type is a "LibraryValueSetType"
        /// child holding "LibraryValueSet" children; the load, save, query and delete handlers all
        /// navigate from here.
        /// </summary>
        protected IInformationItem LibraryValueSetsRoot
        {
            get;
            set;
        }

        #endregion
        #region Editor Data Validation

        /// <summary>
        /// Combines the base validity with the legacy editor's own check. On a quick check, or when
        /// the tab is inactive (ValidateEditorDataByDefaultOnlyWhenActive is true here), the base
        /// status is replaced by the cached status and messages from the last full check. Otherwise
        /// the legacy editor is asked only if its tab was visited this session, and the result is
        /// merged with CombineStatuses and cached for later quick checks.
        /// </summary>
        protected override ValidityStatus CheckEditorDataValid(IList<IInformationItem> itemsToValidate, IUserMessages userMessages, bool quickCheck)
        {
            ValidityStatus status = base.CheckEditorDataValid(itemsToValidate, userMessages, quickCheck);
            // Filled by ControlValuesValid and converted into user messages; it stays empty when
            // the legacy editor is not asked.
            IInvalidElementCollection invalidElements = new LegacyInvalidElements();
            //Always special case quickcheck
            //Only validate editor if tab active/has been active previously this session
            //unless we are configured to 
            if (quickCheck || (!IsActive && ValidateEditorDataByDefaultOnlyWhenActive))
            {
                //We cache the last validity status and user messages
                //in order to give a 'most recently known' at any given time
                //to avoid unnecessary validation calls to the legacy editor
                status = cachedEditorStatus;
                // Before any full validation has run, there is no message cache and no messages
                // are added.
                if (cachedUserMessages != null)
                {
                    foreach (IUserMessage message in cachedUserMessages)
                    {
                        userMessages.AddMessage(message);
                    }
                }
            }
            else
            {
                //Do editor level validation
                MELTAZA.ELNOREN.Forms.ValidStatus editorStatus = 
                    MELTAZA.ELNOREN.Forms.ValidStatus.Valid;
                //Don't compute the 'If displayed' for this editor
                //if the user hasn't visited the corresponding tab
                //this session
                if (HasBeenActivatedThisSession)
                {
                    // An editor never visited this session contributes Valid, so an unvisited tab
                    // does not pull the combined status down.
                    editorStatus = LegacyEditor.ControlValuesValid(invalidElements);
                }
                //Compute and return the result   
                status = StandardEnumerationHelpers.CombineStatuses(status, ConvertLegacyStatus(editorStatus));
                //Add any messages to the user messages collection associated with
                //the legacy editors invalid elements
                if (userMessages != null)
                {
                    ConvertLegacyInvalidElements(userMessages, invalidElements);
                }
                //Cache the status and user messages for future use during quickchecks
                cachedEditorStatus = status;
                // Stores the caller's full message list, which also includes messages from the
                // base validation, so a later cached check replays all of them.
                cachedUserMessages = userMessages.Messages;
            }

            return status;
        }

        /// <summary>
        /// Fixed to true, which sends CheckEditorDataValid down the cached branch whenever this
        /// editor is not the active tab.
        /// </summary>
        protected override bool ValidateEditorDataByDefaultOnlyWhenActive
        {
            get { return true; }
        }

        /// <summary>
        /// Adds one user message per non-null invalid element, with its legacy status converted to
        /// a ValidityStatus. A null collection adds nothing, and null entries are skipped.
        /// </summary>
        private void ConvertLegacyInvalidElements(IUserMessages targetMessagesCollection, IInvalidElementCollection legacyInvalidElementCollection)
        {
            if (legacyInvalidElementCollection != null)
            {
                for (int i = 0; i < legacyInvalidElementCollection.Count; i++)
                {
                    IInvalidElement element = legacyInvalidElementCollection[i];
                    if (element != null)
                    {
                        targetMessagesCollection.AddMessage(element.ValidationMessage, ConvertLegacyStatus(element.ValidityStatus));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the five legacy statuses onto ValidityStatus; for example ErrorContinue becomes
        /// ValidityStrongWarning and Warn1 becomes ValidityWarning. Any value outside these cases
        /// stays NotValidated.
        /// </summary>
        private ValidityStatus ConvertLegacyStatus(MELTAZA.ELNOREN.Forms.ValidStatus legacyStatus)
        {
            ValidityStatus actualStatus = ValidityStatus.NotValidated;
            switch (legacyStatus)
            {
                case MELTAZA.ELNOREN.Forms.ValidStatus.NotSpecified:
                    actualStatus = ValidityStatus.NotValidated;
                    break;
                case MELTAZA.ELNOREN.Forms.ValidStatus.Valid: 
                    actualStatus = ValidityStatus.Valid;
                    break;
                case MELTAZA.ELNOREN.Forms.ValidStatus.Warn1: 
                    actualStatus = ValidityStatus.ValidityWarning;
                    break;
                case MELTAZA.ELNOREN.Forms.ValidStatus.Error: 
                    actualStatus = ValidityStatus.Invalid;
                    break;
                case MELTAZA.ELNOREN.Forms.ValidStatus.ErrorContinue: 
                    actualStatus = ValidityStatus.ValidityStrongWarning; 
                    break;               
            }
            return actualStatus;
        }

        /// <summary>
        /// Exact inverse of ConvertLegacyStatus for the same five pairs, used when reporting this
        /// host's validity back to legacy editors; for example Invalid becomes Error. Unlisted
        /// values come back as NotSpecified.
        /// </summary>
        private MELTAZA.ELNOREN.Forms.ValidStatus ConvertToLegacyStatus(ValidityStatus status)
        {
            MELTAZA.ELNOREN.Forms.ValidStatus legacyStatus = 
                MELTAZA.ELNOREN.Forms.ValidStatus.NotSpecified;
            switch (status)
            {
                case ValidityStatus.NotValidated:
                    legacyStatus = MELTAZA.ELNOREN.Forms.ValidStatus.NotSpecified;
                    break;
                case ValidityStatus.Valid:
                    legacyStatus = MELTAZA.ELNOREN.Forms.ValidStatus.Valid;
                    break;
                case ValidityStatus.ValidityWarning:
                    legacyStatus = MELTAZA.ELNOREN.Forms.ValidStatus.Warn1;
                    break;
                case ValidityStatus.Invalid:
                    legacyStatus = MELTAZA.ELNOREN.Forms.ValidStatus.Error;
                    break;
                case ValidityStatus.ValidityStrongWarning:
                    legacyStatus = MELTAZA.ELNOREN.Forms.ValidStatus.ErrorContinue;
                    break;
            }
            return legacyStatus;
        }

        
        #endregion
        #region Legacy editor construction/setup

        /// <summary>
        /// Called from InitialiseAdditional after hosting. It syncs the WinForms Visible flag with
        /// the current WPF Visibility, subscribes to the legacy editor's events once, and forwards
        /// visibility changes of the control so the editor can refresh its layout. Returns true
        /// unconditionally.
        /// </summary>
        private bool InitialiseLegacyEditor()
        {
            //Set up the legacy editor's 'visibility' status - this
            //is done via a property as opposed to Visibility/Hide/Show
            //because these particular methods have been
            //overridden in the legacy editors.
            UpdateLegacyControlVisibility();

            // Guarded by LegacyEditorEventHandlersInitialised, so repeating initialisation does
            // not attach the handlers twice.
            SetLegacyEditorEventHandlers();

            // Only WinForms controls raise VisibleChanged; an editor that is not a Control gets no
            // visibility-driven refresh.
            if (LegacyEditor is Control)
            {
                ((Control)LegacyEditor).VisibleChanged += new EventHandler(legacyEditor_VisibleChanged);
            }
            return true;
        }

        /// <summary>
        /// Asks the legacy editor to recompute layout when its control's visibility flips, the same
        /// refresh triggered by moving or resizing the top-level window.
        /// </summary>
        void legacyEditor_VisibleChanged(object sender, EventArgs e)
        {
            if (LegacyEditor != null)
            {
                LegacyEditor.RefreshDueToMainWindowChange();
            }
        }

        /// <summary>
        /// Adds the blob's related information item to the items the base class reports as owned,
        /// so the host treats the legacy content as belonging to this editor. The item is added to
        /// whatever list the base returns on each call.
        /// </summary>
        public override IList<IInformationItem> OwnedInformationItems
        {
            get 
            {
                IList<IInformationItem> infoItemCollection = base.OwnedInformationItems;
                if (LegacyDataBlob.RelatedInformationItem != null)
                {
                    infoItemCollection.Add(LegacyDataBlob.RelatedInformationItem);
                }
                return infoItemCollection;
            }
        }

        #endregion
        #region Active/Inactive handling

        /// <summary>
        /// Activation runs in this order: push information-manager data into the blob unless the
        /// previous plugin was another legacy editor (that editor's deactivation already left the
        /// blob current); run the base activation; load job data into the controls; force the
        /// control's handle; call BecomeActive with the previous plugin's name; and finally make
        /// the control visible if this wrapper manages visibility. SetInactive calls this with null
        /// to re-activate after a failed write, which makes the blob synchronise again.
        /// </summary>
        public override bool SetActive(IDSPlugin previousActivePlugin)
        {
			// Read once up front so that activation uses a single consistent answer even if the
			// legacy editor's flag changes during BecomeActive.
			bool automaticallyHandleVisibility = AutomaticallyHandleVisibilityOnActivation;
            bool previousActivePluginWasEditor = false;
            //Ensure the editor in/output form matches the legacy plugins' expectations
            //under normal circumstances (Non-Silent sync progress for instance)
            //We need to special-case specific 'same editor' cases here.
            //If this situation arises, we do not perform the synchronisation here,
            //and ask the legacy editor to do it in 'BecomeActive'    
            string previousActivePluginNameString = null;
            // For another legacy wrapper, its legacy editor name is passed to BecomeActive; for a
            // native plugin, its plugin Name is passed. With no previous plugin, null is passed.
            if (previousActivePlugin != null)
            {
                if (previousActivePlugin is LegacyEditorWrapperPlugin)
                {
                    //The previous editor is a legacy DS5.5 editor
                    previousActivePluginNameString = ((LegacyEditorWrapperPlugin)previousActivePlugin).LegacyEditorName;
                    previousActivePluginWasEditor = true;
                }
                else
                {
                    //The previous editor is a DS 6+ native editor
                    previousActivePluginNameString = previousActivePlugin.Name;
                }
            }
            // Example: coming from a native plugin, SynchroniseToBlob runs; coming from another
            // LegacyEditorWrapperPlugin it is skipped. It is also skipped when no synchroniser is
            // set.
            if (!previousActivePluginWasEditor && LegacyDataBlobSynchroniser != null)
            {
                LegacyDataBlobSynchroniser.SynchroniseToBlob();
            }
            //Perform standard function
            bool allOK = base.SetActive(previousActivePlugin);

            //Load info from JobData into editor, and make sure it becomes visible
            allOK = allOK & LegacyEditor.JobDataToControlValues();

            //Notify the legacy editor that it has become active
            if (allOK)
            {
                // BecomeActive may need a real window handle, so the handle is forced here before
                // it is called.
                EnsureHandleCreated(LegacyEditor);
                LegacyEditor.BecomeActive(previousActivePluginNameString);

                //Switch to visible only after setting all the internals
                if (!automaticallyHandleVisibility)
                {
                    // The legacy editor did not ask to handle its own visibility, so the wrapper
                    // shows itself only after BecomeActive has set up the editor's internals, and
                    // then mirrors the change onto the WinForms control.
                    Visibility = System.Windows.Visibility.Visible;
                    UpdateLegacyControlVisibility();
                }
            }

            return allOK;
        }

        /// <summary>
        /// Mirrors WPF Visibility onto the WinForms Visible property. Visible maps to true, and
        /// both Hidden and Collapsed map to false. Editors that are not Controls are left alone.
        /// </summary>
        protected virtual void UpdateLegacyControlVisibility()
        {
            if (LegacyEditor is Control)
            {
                if (Visibility == System.Windows.Visibility.Visible)
                {
                    ((Control)LegacyEditor).Visible = true;
                }
                else
                {
                    ((Control)LegacyEditor).Visible = false;
                }
            }
        }

        /// <summary>
        /// Reading Control.Handle makes WinForms create the native window if it does not exist yet;
        /// the value itself is not needed.
        /// </summary>
        private void EnsureHandleCreated(object obj)
        {
            Control control = obj as Control;
            if (control != null)
            {
                IntPtr handle = control.Handle;
            }
        }

        /// <summary>
        /// Deactivation writes control values to job data either before the base call (when
        /// EnsureDS5EventOrder is false and the editor is not closing) or after BecomeInactive
        /// (when EnsureDS5EventOrder is true and not closing). While closing, nothing is written.
        /// If that write fails, the editor calls SetActive(null) to re-activate itself and returns
        /// false. On success, job data is pushed into the information manager unless the next
        /// plugin is another legacy editor, and the control is hidden when this wrapper manages
        /// visibility and HideWhenInactive is set.
        /// </summary>
        public override bool SetInactive(IDSPlugin nextActivePlugin)
        {
            bool allOK = false;
            // With the DS5 order, nothing is written yet; the write happens after BecomeInactive
            // below, so the legacy editor sees its inactive notification first.
            if (EnsureDS5EventOrder)
            {
                allOK = true;
            }
            else if (!IsClosing)
            {
                //Load editor values into job data
                allOK = LegacyEditor.ControlValuesToJobData();
            }
            else
            {
                allOK = true;
            }

            // A failed early write skips the base deactivation, BecomeInactive and synchronisation
            // entirely, and returns false.
            if (allOK)
            {
                allOK = allOK & base.SetInactive(nextActivePlugin);

                string nextActivePluginNameString = null;
                bool nextActivePluginWasEditor = false;
                if (nextActivePlugin != null)
                {
                    if (nextActivePlugin is LegacyEditorWrapperPlugin)
                    {
                        //The next editor is a legacy DS5.5 editor
                        nextActivePluginNameString = ((LegacyEditorWrapperPlugin)nextActivePlugin).LegacyEditorName;
                        nextActivePluginWasEditor = true;
                    }
                    else
                    {
                        //The next editor is a DS 6+ native editor
                        nextActivePluginNameString = nextActivePlugin.Name;
                    }
                }

                // Receives the next plugin's legacy editor name or plugin Name, chosen the same
                // way as in SetActive, or null when there is no next plugin.
                LegacyEditor.BecomeInactive(nextActivePluginNameString);

                //Must put this AFTER edit -> JobData has occurred still
                if (EnsureDS5EventOrder && !IsClosing)
                {
                    //Load editor values into job data
                    allOK = allOK & LegacyEditor.ControlValuesToJobData();
                    // The legacy editor has already been told it is inactive, so a failed write
                    // re-activates it through SetActive(null), which also re-synchronises the blob
                    // and reloads the control values.
                    if (!allOK)
                    {
                        SetActive(null);
                    }
                }

                // When the next plugin is another legacy editor, the blob stays as it is and is
                // not pushed to the information manager; that editor's SetActive also skips its
                // blob sync, so the blob carries the data straight across.
                if (allOK)
                {
                    //Synchronise to blob object
                    //update order date etc
                    if (!nextActivePluginWasEditor && LegacyDataBlobSynchroniser != null)
                    {
                        LegacyDataBlobSynchroniser.SynchroniseToInformationManager();
                    }
				
				    //Handle visibility
				    if (!AutomaticallyHandleVisibilityOnActivation)
                    {
					    // With HideWhenInactive false, the control stays visible after
					    // deactivation.
					    if (HideWhenInactive)
                        {
					        Visibility = System.Windows.Visibility.Collapsed;
					        UpdateLegacyControlVisibility();
					    }
				    }
                }
            }

            return allOK;
        }

        /// <summary>
        /// Chooses the deactivation order in SetInactive; the constructor sets it to true.
        /// </summary>
        public bool EnsureDS5EventOrder 
        {
            get;
            set;
        }

        #endregion
        #region Before control values to job data validity check handling

        /// <summary>
        /// Runs the legacy validation and asks the user how to proceed. Error shows the messages
        /// with no choice and returns false. ErrorContinue shows Cancel/Continue buttons and
        /// returns false only when "Cancel" comes back. Any other status returns true without a
        /// message.
        /// </summary>
        private bool CheckEditorControlValuesValid()
        {
            bool success = true;
            LegacyInvalidElements invalidElements = new LegacyInvalidElements();
            MELTAZA.ELNOREN.Forms.ValidStatus editorStatus = LegacyEditor.ControlValuesValid(invalidElements);
            if (editorStatus == MELTAZA.ELNOREN.Forms.ValidStatus.Error)
            {
                //Message with no buttons
                IUserMessages newMessages = RequestUserMessagesList();
                ConvertLegacyInvalidElements(newMessages, invalidElements);
                RequestShowUserMessages(newMessages);
                success = false;
            }
            else if (editorStatus == MELTAZA.ELNOREN.Forms.ValidStatus.ErrorContinue)
            {
                //Message with continue/cancel buttons
                IUserMessages newMessages = RequestUserMessagesList();
                ConvertLegacyInvalidElements(newMessages, invalidElements);
                newMessages.AddButton("Cancel", "Cancel");
                newMessages.AddButton("Continue", "Continue");
                // RequestShowUserMessages returns the ID of the pressed button; any answer other
                // than "Cancel", including "Continue", lets the operation go ahead.
                if (RequestShowUserMessages(newMessages) == "Cancel")
                {
                    success = false;
                }
            }
            return success;
        }

        #endregion
        #region Menu handling

        /// <summary>
        /// Called on unmerge and in TidyUp; the mapping list itself is kept, and GetMenusForMerging
        /// replaces it with a fresh list on the next build.
        /// </summary>
        private void ClearLegacyMenuMappings()
        {
            if (legacyMenuItemMappings != null)
            {
                //Ensure no more references to MergableMenuItems remain in the process
                foreach (LegacyMenuItemMapping mapping in legacyMenuItemMappings)
                {
                    mapping.ClearMapping();
                }
            }
        }

        /// <summary>
        /// Turns the legacy editor's required menus into WPF MergableMenuItems under one extra
        /// ContextMenu appended to the base menus. Each item keeps the legacy text (with accessors
        /// converted), the global name, the merge index, Enabled (for ToolStripItems) and Available
        /// (as Collapsed). A LegacyMenuItemMapping links each WPF item to its legacy source.
        /// </summary>
        public override IList<ContextMenu> GetMenusForMerging(bool unmerging = false)
        {
            // On unmerge, the cached list is returned so the caller removes the same menu objects
            // it merged earlier; a second unmerge in a row returns null.
            if (unmerging)
            {
                //Clear all cross referencing
                ClearLegacyMenuMappings();
                IList<ContextMenu> menusToUnmerge = cachedMenusForMerging;
                cachedMenusForMerging = null;
                return menusToUnmerge;
            }
            else
            {
                // The merged menus are built once and then reused until they are unmerged.
                // Unmerging clears the legacy mappings and this cache, so a later merge builds
                // new menu objects with fresh mappings.
                if (cachedMenusForMerging != null)
                {
                    // Repeated merge requests get the same objects, so their mappings stay valid.
                    return cachedMenusForMerging;
                }

                // The base menus form the start of the returned list; the legacy main menu is
                // appended to it.
                IList<ContextMenu> menus = base.GetMenusForMerging(unmerging);

                IList<MergableMenuItem> mergableMenuItems = new List<MergableMenuItem>();
                // A fresh mapping list replaces any earlier one; the old mappings were cleared on
                // unmerge.
                legacyMenuItemMappings = new List<LegacyMenuItemMapping>();

                //Convert the collection of legacy menu items into our one
                ArrayList requiredMenus = LegacyEditor.GetRequiredMenus();
                // Top-level legacy items (those with no linkable owner) are collected into this
                // single context menu.
                ContextMenu iZoneMainMenu = new ContextMenu();

                foreach (object obj in requiredMenus)
                {
                    IOBLinkableMenu linkableMenu = obj as IOBLinkableMenu;
                    if (linkableMenu != null)
                    {
                        //editore 7.3 & its legacy inspired editors don't use underscore accessor syntax - they
                        //use &&
                        MergableMenuItem newMenuItem = new MergableMenuItem();
                        // Example: legacy text "&File && Print" becomes header "_File & Print", so
                        // WPF shows F as the access key and a literal ampersand.
                        newMenuItem.Header = ReplaceLegacyAccessors(linkableMenu.Text);
                        newMenuItem.GlobalMenuName = linkableMenu.GlobalMenuName;
                        newMenuItem.MergePosition = linkableMenu.MergeIndex;

                        // Only legacy items that are ToolStripItems carry an Enabled state; other
                        // linkable menus keep the WPF default.
                        ToolStripItem toolstripItem = linkableMenu as ToolStripItem;
                        if (toolstripItem != null)
                        {
                            newMenuItem.IsEnabled = toolstripItem.Enabled;
                        }

                        if (!linkableMenu.Available)
                        {
                            newMenuItem.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        //connect the mergable menu item to the 'owner'
                        IOBLinkableMenu ownerItem = linkableMenu.OwnerItem as IOBLinkableMenu;
                        if (ownerItem != null)
                        {
                            // Nesting only works if the owner came earlier in requiredMenus,
                            // because lookup searches the items converted so far by
                            // GlobalMenuName, and the first match wins if names repeat. An item
                            // whose owner is not found is attached to neither the owner nor the
                            // main menu, though it is still mapped.
                            MergableMenuItem ownerMenuItem = mergableMenuItems.FirstOrDefault(x => x.GlobalMenuName == ownerItem.GlobalMenuName);
                            if (ownerMenuItem != null)
                            {
                                ownerMenuItem.Items.Add(newMenuItem);
                            }
                        }
                        else
                        {
                            // Items without an IOBLinkableMenu owner, including those whose owner
                            // is some other kind of object, become top-level entries.
                            iZoneMainMenu.Items.Add(newMenuItem);
                        }
                        mergableMenuItems.Add(newMenuItem);

                        //add all mapped Menu item to cross reference collection
                        LegacyMenuItemMapping mapping = new LegacyMenuItemMapping();
                        // The mapping is kept in legacyMenuItemMappings so that TidyUp and unmerge
                        // can clear it.
                        mapping.MapItem(linkableMenu, newMenuItem);
                        legacyMenuItemMappings.Add(mapping);

                    }                            
                }

                // Added even when no legacy items were converted, so the list contains an empty
                // context menu in that case.
                menus.Add(iZoneMainMenu);

                cachedMenusForMerging = menus;

                return menus;
            }
        }

        /// <summary>
        /// Converts WinForms mnemonic syntax to WPF: each single '&amp;' becomes the '_' access
        /// marker, and '&amp;&amp;' becomes a literal '&amp;'. The placeholder keeps doubled
        /// ampersands from being turned into "__" by the middle step. For example, "Save &amp;&amp;
        /// &amp;Close" passes through "Save #DOUBLEAMP# &amp;Close" and "Save #DOUBLEAMP# _Close",
        /// and ends as "Save &amp; _Close". Null text gives an empty string.
        /// </summary>
        private string ReplaceLegacyAccessors(string text)
        {
            string newString = "";
            if (text != null)
            {
                newString = text;
                //Just to be sure, protect any 'correctly' defined double ampersands
                //by making them a unique string before converting the single ones
                newString = newString.Replace("&&", "#DOUBLEAMP#");
                newString = newString.Replace("&", "_");
                newString = newString.Replace("#DOUBLEAMP#", "&");
            }
            return newString;
        }

        #endregion
        #region Legacy editor event handling

        protected bool LegacyEditorEventHandlersInitialised
        {
            get;
            set;
        }

        /// <summary>
        /// Subscribes every forwarding handler below to the legacy editor's events. The flag makes
        /// a second call a no-op, and ClearLegacyEditorEventHandlers resets it so a later call can
        /// subscribe again.
        /// </summary>
        public void SetLegacyEditorEventHandlers()
        {
            if (!LegacyEditorEventHandlersInitialised)
            {
                //Status reporting
                LegacyEditor.UpdateStatusString               += new StatusStringUpdateEventHandler(legacyEditor_UpdateStatusString);

                //Request handling                               
                LegacyEditor.SaveMyData                       += new SaveMyDataEventHandler(legacyEditor_SaveMyData);
                LegacyEditor.LoadingProgress += new ProgressEventHandler(legacyEditor_LoadingProgress) ;
                LegacyEditor.TabSwitchRequested               += new TabSwitchRequestedEventHandler(legacyEditor_TabSwitchRequested);
                LegacyEditor.RequestCloseJob                  += new CancelEventHandler(legacyEditor_RequestCloseJob);
                LegacyEditor.RequestCloseJobImmediately       += new CancelEventHandler(legacyEditor_RequestCloseJobImmediately);
                LegacyEditor.ValidityStatusChanged            += new EventHandler<ValidityStatusChangedEventArgs>(legacyEditor_ValidityStatusChanged);
                LegacyEditor.EditorAvailabilityChanged        += new EventHandler(legacyEditor_EditorAvailabilityChanged);
                
                //For the report editor's backwards compatibility
                LegacyEditor.ValidityStatusRequested          += new EventHandler<ValidityStatusRequestedEventArgs>(legacyEditor_ValidityStatusRequested);
                LegacyEditor.OverallValidityStatusRequested   += new EventHandler<OverallValidityStatusRequestedEventArgs>(legacyEditor_OverallValidityStatusRequested);
              
                LegacyEditor.OrderSummaryRequested            += new OrderSummaryRequestedEventHandler(LegacyEditor_OrderSummaryRequested);
                LegacyEditor.PrintMyData                      += new PrintMyDataEventHandler(LegacyEditor_PrintMyData);
                LegacyEditor.EmailReplyRequest                += new EmailReplyRequestEventHandler(legacyEditor_EmailReplyRequest);
                //This is internal and used for LibraryValueSet editor handling
                LegacyEditor.ContextHelpRequest               += new EventHandler<ContextHelpRequestEventArgs>(legacyEditor_ContextHelpRequest);
                LegacyEditor.LibraryValueSetQueryOfType       += new EventHandler<LibraryValueSetQueryEventArgs>(legacyEditor_LibraryValuesSetQueryOfType);
                LegacyEditor.LibraryValueSetLoadRequired      += new EventHandler<LibraryValueSetQueryEventArgs>(legacyEditor_LibraryValueSetLoadRequired);
                LegacyEditor.LibraryValueSetSaveRequired      += new EventHandler<LibraryValueSetQueryEventArgs>(legacyEditor_LibraryValueSetSaveRequired);
                LegacyEditor.LibraryValueSetDeletionRequired  += new EventHandler<LibraryValueSetQueryEventArgs>(legacyEditor_LibraryValueSetDeletionRequired);

                // Set only after every subscription has been made.
                LegacyEditorEventHandlersInitialised = true;
            }
        }

        /// <summary>
        /// Removes each handler added by SetLegacyEditorEventHandlers. Removing a freshly created
        /// delegate works because delegates compare equal when they share the same target and
        /// method. Removing a handler that was never added does nothing.
        /// </summary>
        private void ClearLegacyEditorEventHandlers()
        {
            //Status reporting
            LegacyEditor.UpdateStatusString -= new StatusStringUpdateEventHandler(legacyEditor_UpdateStatusString);

            //Request handling                               
            LegacyEditor.SaveMyData -= new SaveMyDataEventHandler(legacyEditor_SaveMyData);
            LegacyEditor.LoadingProgress -= new ProgressEventHandler(legacyEditor_LoadingProgress);
            LegacyEditor.TabSwitchRequested -= new TabSwitchRequestedEventHandler(legacyEditor_TabSwitchRequested);
            LegacyEditor.RequestCloseJob -= new CancelEventHandler(legacyEditor_RequestCloseJob);
            LegacyEditor.RequestCloseJobImmediately -= new CancelEventHandler(legacyEditor_RequestCloseJobImmediately);
            LegacyEditor.ValidityStatusChanged -= new EventHandler<ValidityStatusChangedEventArgs>(legacyEditor_ValidityStatusChanged);
            LegacyEditor.EditorAvailabilityChanged -= new EventHandler(legacyEditor_EditorAvailabilityChanged);

            //For the report editor's backwards compatibility
            LegacyEditor.ValidityStatusRequested -= new EventHandler<ValidityStatusRequestedEventArgs>(legacyEditor_ValidityStatusRequested);
            LegacyEditor.OverallValidityStatusRequested -= new EventHandler<OverallValidityStatusRequestedEventArgs>(legacyEditor_OverallValidityStatusRequested);

            LegacyEditor.OrderSummaryRequested -= new OrderSummaryRequestedEventHandler(LegacyEditor_OrderSummaryRequested);
            LegacyEditor.PrintMyData -= new PrintMyDataEventHandler(LegacyEditor_PrintMyData);
            LegacyEditor.EmailReplyRequest -= new EmailReplyRequestEventHandler(legacyEditor_EmailReplyRequest);
            LegacyEditor.ContextHelpRequest -= new EventHandler<ContextHelpRequestEventArgs>(legacyEditor_ContextHelpRequest);
            LegacyEditor.LibraryValueSetQueryOfType -= new EventHandler<LibraryValueSetQueryEventArgs>(legacyEditor_LibraryValuesSetQueryOfType);
            LegacyEditor.LibraryValueSetLoadRequired -= new EventHandler<LibraryValueSetQueryEventArgs>(legacyEditor_LibraryValueSetLoadRequired);
            LegacyEditor.LibraryValueSetSaveRequired -= new EventHandler<LibraryValueSetQueryEventArgs>(legacyEditor_LibraryValueSetSaveRequired);
            LegacyEditor.LibraryValueSetDeletionRequired -= new EventHandler<LibraryValueSetQueryEventArgs>(legacyEditor_LibraryValueSetDeletionRequired);

            // Resetting the flag lets SetLegacyEditorEventHandlers subscribe again later.
            LegacyEditorEventHandlersInitialised = false;
        }
        #endregion
        #region Legacy editor hosting

        /// <summary>
        /// Reuses an existing host and only creates one on first use; EnableWindowsFormsInterop
        /// prepares WinForms controls to receive keyboard input inside WPF. Editors that are not
        /// WinForms Controls are not hosted.
        /// </summary>
        private void HostLegacyEditor()
        {
            if (LegacyEditor != null && LegacyEditor is Control)
            {
                if (host == null)
                {
                    WindowsFormsHost.EnableWindowsFormsInterop();
                    host = new WindowsFormsHost();
                }
                // Adds the host to the container on each call, so a second call would add the same
                // host again.
                host.Child = LegacyEditor as Control;
                grdLegacyEditorContainer.Children.Add(host);
            }
        }

        #endregion
        #region Set down

        /// <summary>
        /// Tracks the top-level window whenever the visual parent changes. Window.GetWindow returns
        /// null while the control is not in a window, in which case the old window's handlers are
        /// removed and no new ones are attached.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            //Ensure we aren't stuck with a 'null' window reference for the legacy editor WPF/winforms interop wrapper
            Window newWindow = Window.GetWindow(this);
            // Handlers are moved only when the window actually changes, so re-parenting within the
            // same window neither duplicates nor drops them.
            if (newWindow != topLevelWindow)
            {
                //Remove old handlers on re-parent (unlikely)
                if (topLevelWindow != null)
                {
                    topLevelWindow.LocationChanged -= new EventHandler(topLevelWindow_LocationChanged);
                    topLevelWindow.SizeChanged -= new SizeChangedEventHandler(topLevelWindow_SizeChanged);
                }
                //Track new window and pass on events to legacy editor details.
                topLevelWindow = newWindow;
                // Moving or resizing the window triggers RefreshDueToMainWindowChange, because the
                // legacy control's layout can depend on the main window's position and size.
                if (topLevelWindow != null)
                {
                    topLevelWindow.LocationChanged += new EventHandler(topLevelWindow_LocationChanged);
                    topLevelWindow.SizeChanged += new SizeChangedEventHandler(topLevelWindow_SizeChanged);
                }
            }
        }

        /// <summary>
        /// Teardown order: base cleanup, window handlers, legacy event handlers, menu mappings,
        /// then the host (emptied before disposal so it does not dispose the legacy control
        /// itself), and finally the legacy editor is disposed after its VisibleChanged handler is
        /// removed.
        /// </summary>
        protected override void TidyUp()
		{
			base.TidyUp();
			//Unhook stuff
            if (topLevelWindow != null)
            {
                topLevelWindow.LocationChanged -= new EventHandler(topLevelWindow_LocationChanged);
                topLevelWindow.SizeChanged -= new SizeChangedEventHandler(topLevelWindow_SizeChanged);
            }

            // Unsubscribing before disposal keeps the legacy editor from calling back into this
            // wrapper while it is torn down.
            ClearLegacyEditorEventHandlers();
            ClearLegacyMenuMappings();

            // Clearing the container and setting host.Child to null detaches the legacy control,
            // so disposing the host leaves the control to be disposed by LegacyEditor.Dispose
            // below.
            if (host != null)
            {
                grdLegacyEditorContainer.Children.Clear();
                host.Child = null;
                host.Dispose();
            }

            if (LegacyEditor != null)
            {
                if (LegacyEditor is Control)
                {
                    ((Control)LegacyEditor).VisibleChanged -= new EventHandler(legacyEditor_VisibleChanged);
                }
                //Get rid of the referenced editor to ensure cleanup
                LegacyEditor.Dispose();
            }
		}

        /// <summary>
        /// Both window handlers forward to the same refresh; they dereference LegacyEditor without
        /// a null check, so they depend on the window handlers being removed in TidyUp before the
        /// editor goes away.
        /// </summary>
        private void topLevelWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LegacyEditor.RefreshDueToMainWindowChange();
        }

        private void topLevelWindow_LocationChanged(object sender, EventArgs e)
        {
            LegacyEditor.RefreshDueToMainWindowChange();
        }
		#endregion
		#region Dirty Check

        /// <summary>
        /// Dirtiness is reported through IsDirtyExplicit rather than the base class's own tracking.
        /// </summary>
        public override bool UseExplicitDirtyCheck
        {
            get { return true; }
        }

        /// <summary>
        /// Dirty when either job or order data in the blob has changed; with no blob assigned, the
        /// editor reports clean. HandleSaveComplete clears this through AcceptChanges.
        /// </summary>
        public override bool IsDirtyExplicit
        {
            get 
            {
                return LegacyDataBlob != null && (LegacyDataBlob.JobDataDirty || LegacyDataBlob.OrderDataDirty);
            }
        }

        #endregion
        #region Saving and Prep

        /// <summary>
        /// The legacy editor is consulted only after the base allows closing, and either side can
        /// veto.
        /// </summary>
        public override bool PrepareForClose(string closeScope)
        {
            bool readyToClose = base.PrepareForClose(closeScope);
            if (readyToClose)
            {
                readyToClose = LegacyEditor.PrepareForClose();
            }
            return readyToClose;
        }

        /// <summary>
        /// For a group close, the legacy validation check runs only on the active editor and only
        /// when not suppressed. Its result is discarded, so it cannot stop the close; readyToClose
        /// comes only from the base class.
        /// </summary>
        public override bool PrepareForCloseGroup(string closeScope)
        {
            bool readyToClose = base.PrepareForCloseGroup(closeScope);
            if (readyToClose)
            {
                //Only prepare this editor if it is still active.
                if (IsActive && !SuppressControlValuesValidOnPrepareForClose)
                {
                    LegacyInvalidElements invalidElements = new LegacyInvalidElements();
                    //Editor7 design 2F editor checks
                    LegacyEditor.ControlValuesValid(invalidElements);
                }
            }
            return readyToClose;
        }

        /// <summary>
        /// When true (the constructor default), SynchroniseLegacyJobData skips validation and
        /// writes control values whatever their state.
        /// </summary>
        public bool SuppressControlValuesValidBeforeSynchroniseLegacyJobData
        {
            get;
            set;
        }

        /// <summary>
        /// When true, PrepareForCloseGroup skips its legacy validation call; the constructor sets
        /// it to false.
        /// </summary>
        public bool SuppressControlValuesValidOnPrepareForClose
        {
            get;
            set;
        }

        /// <summary>
        /// Flushes the active editor's control values into job data. The write is skipped only when
        /// validation runs (the suppress flag is false) and returns Error; Warn1 and ErrorContinue
        /// still write. An inactive editor does nothing, since its controls were already written on
        /// deactivation.
        /// </summary>
        public void SynchroniseLegacyJobData()
        {
            if (IsActive)
            {
                LegacyInvalidElements invalidElements = null;
                MELTAZA.ELNOREN.Forms.ValidStatus editorStatus = MELTAZA.ELNOREN.Forms.ValidStatus.Valid;
                // By default the flag is true, so editorStatus stays Valid and the write below
                // goes ahead.
                if(!SuppressControlValuesValidBeforeSynchroniseLegacyJobData)
                {
                    invalidElements = new LegacyInvalidElements();
                    //Editor7 design 2F editor checks
                    editorStatus = LegacyEditor.ControlValuesValid(invalidElements);
                }
                //Only attempt to write back invalid data
                //if the editor is considered valid
                if (editorStatus != MELTAZA.ELNOREN.Forms.ValidStatus.Error)
                {
                    LegacyEditor.ControlValuesToJobData();
                }
            }
        }

        /// <summary>
        /// The base check runs first and the legacy editor's CheckSaveAllowed is asked only if the
        /// base allows the save; either can block it.
        /// </summary>
        public override bool CheckCanSave(string saveScope)
        {
            bool readyToSave = base.CheckCanSave(saveScope);
            if (readyToSave)
            {
                //Editor7 design 2E editor checks
                readyToSave = LegacyEditor.CheckSaveAllowed();
            }
            return readyToSave;
        }

        /// <summary>
        /// Prepares a save in a fixed order: mark the blob as saving (cleared again in
        /// HandleSaveComplete), decide whether HandleSaveComplete should re-point the blob's
        /// related item, flush the active editor's controls into job data, let the legacy editor
        /// prepare, then write the blob into the information manager. A failed base preparation
        /// skips all of this, including the save-in-progress flag.
        /// </summary>
        public override bool PrepareForSave(string saveScope)
        {
            //Standard function
            bool setupOK = base.PrepareForSave(saveScope);

            if (setupOK)
            {
			    //Indicate we are in a save to the legacy data area (to avoid partial working data loading with
			    //AF_Stuff settings etc)
				LegacyDataBlob.SetStateValue("DS6_SaveInProgress", true, Category.All, "LegacyEditorWrapper");

                    //Make a decision what to do with the related blob item
                    //This needs to take in to consideration the presence of the
                    //Devicetype detail editor related content definition, and ensure the
                    //job save operation can move the legacy content node if
                    //we have just moved it (at some stage)
                if (RelatedJobItem == LegacyDataBlob.RelatedInformationItem || 
                    (LegacyDataBlob.RelatedInformationItem != null 
                     && LegacyDataBlob.RelatedInformationItem.Parent == RelatedJobItem))
                {
                    // Automatic re-pointing is enabled only when the blob's item is the job item
                    // itself or a direct child of it. Legacy content kept elsewhere is left where
                    // it is after the save.
                    AutomaticallyUpdateRelatedBlobItem = true;
                }
                else
                {
                    AutomaticallyUpdateRelatedBlobItem = false;
                }


			    // Inactive editors already wrote their values when they were deactivated, so only
			    // the active one flushes here.
			    if (IsActive)
                {
				    //Load editor values into job data (if we haven't already
				    //this will also force some internal data flushing if changes are present)
				    LegacyEditor.ControlValuesToJobData();
			    }
			
			    //Blob for legacy editor
                LegacyEditor.PrepareForSave();
                // Called with false, as everywhere in this wrapper; this pushes the prepared blob
                // into the information manager before the actual save runs.
                LegacyDataBlob.UpdateInformationManager(false); 
            }

            return setupOK;
        }

		/// <summary>
		/// Marks the blob as being saved for legacy-triggered saves;
		/// HandleLegacySaveAttemptComplete clears the flag, so the two calls are meant to bracket
		/// such a save. Returns true unconditionally.
		/// </summary>
		public virtual bool PrepareForLegacySaveAttempt(string saveScope)
        {
            //Indicate we are in a save to the legacy data area (to avoid partial working data loading with
            //AF_Stuff settings etc)
            LegacyDataBlob.SetStateValue("DS6_SaveInProgress", true, Category.All, "LegacyEditorWrapper");
            return true;
        }

        /// <summary>
        /// Clears the flag set by PrepareForLegacySaveAttempt; HandleSaveComplete also clears it
        /// after a normal save.
        /// </summary>
        public virtual void HandleLegacySaveAttemptComplete()
        {
            LegacyDataBlob.SetStateValue("DS6_SaveInProgress", false, Category.All, "LegacyEditorWrapper");
        }

        /// <summary>
        /// After a save, re-attaches the blob to the saved job when PrepareForSave enabled that. A
        /// "Job" item that differs from the current job item is replaced by it. A "LegacyContent"
        /// item whose parent is not the job is swapped for the child with the same ID under the
        /// job, and the old item is kept with a log entry if no such child exists. The blob is then
        /// reloaded, marked clean, the legacy editor is told its data was refreshed, the active
        /// editor reloads its controls, and the save-in-progress flag is cleared.
        /// </summary>
        public override void HandleSaveComplete()
        {
            base.HandleSaveComplete();
            //Ensure we don't become homeless any time we save out, no matter what editor had the responsibility for a save we are fine
            if (AutomaticallyUpdateRelatedBlobItem)
            {
                // Items of any other type name are left unchanged, as is everything when the job
                // item is null.
                IInformationItem jobItem = RelatedJobItem;
                if (jobItem != null)
                {
                    if (LegacyDataBlob.RelatedInformationItem != null)
                    {
                        //We are using a job item instead of the legacy content container 
                        //(ie no container logic implemented in legacy plugin)
                        if (LegacyDataBlob.RelatedInformationItem.ItemTypeName == "Job"
                            &&
                            LegacyDataBlob.RelatedInformationItem != jobItem)
                        {
                            LegacyDataBlob.RelatedInformationItem = jobItem;
                        }
                        //We are using a legacycontent container - ensure the parent
                        //reference is how we work them.
                        else if (LegacyDataBlob.RelatedInformationItem.ItemTypeName == "LegacyContent"
                            &&
                            LegacyDataBlob.RelatedInformationItem.Parent != jobItem)
                        {
                            IInformationItem newLegacyItem = jobItem.GetItem(LegacyDataBlob.RelatedInformationItem.ID, 
                                LegacyDataBlob.RelatedInformationItem.ItemTypeName, false);
                            if (newLegacyItem != null)
                            {
                                LegacyDataBlob.RelatedInformationItem = newLegacyItem;
                            }
                            else
                            {
                                OBLogger.WriteOBLog("HandleSaveComplete", EditorName + " - can't set updated legacy content item for DataBlobProxy.  Keeping existing one.", 2);
                            }
                        }
                    }
                }
            }

            // Reloaded from the information manager so the blob reflects what was just saved,
            // including any values the save itself changed.
            LegacyDataBlob.UpdateFromInformationManager();

            LegacyDataBlob.AcceptChanges();

            // Tells the host the editor is clean, matching IsDirtyExplicit after AcceptChanges.
            ReportStatusChanged("Dirtiness", false);

            LegacyEditor.BlobDataRefreshed();

            // Only the visible editor reloads its controls; inactive editors pick up the data in
            // JobDataToControlValues on their next SetActive.
            if (IsActive)
            {
                LegacyEditor.JobDataToControlValues();
            }

			// Cleared last, so the legacy editor's refresh and reload above still run while the
			// save is flagged as in progress.
			LegacyDataBlob.SetStateValue("DS6_SaveInProgress", false, Category.All, "LegacyEditorWrapper");
        }

        /// <summary>
        /// Decided in PrepareForSave and read in HandleSaveComplete; if a save completes without a
        /// preceding PrepareForSave, the previous value is used.
        /// </summary>
        private bool AutomaticallyUpdateRelatedBlobItem
        {
            get;
            set;
        }

        #endregion
        #region Printable Report Details publication

        /// <summary>
        /// When active, flushes control values into job data and then into the information manager,
        /// so the report details reflect unsaved edits; an inactive editor reports from data
        /// already written on deactivation.
        /// </summary>
        public PrintableReportDetails[] GetPrintableReportDetails()
        {
            if (IsActive)
            {
                LegacyEditor.ControlValuesToJobData();
                LegacyDataBlob.UpdateInformationManager(false);
            }
            return LegacyEditor.GetPrintableReportDetails();
        }

        #endregion
        #region Validity Icon

        /// <summary>
        /// Converts the legacy editor's custom validation image into a WPF ImageSource.
        /// ImageSourceConverter is tried first. If it cannot handle the type and the image is a
        /// Bitmap, a GDI handle is created, copied into a BitmapSource and freed. Any other image,
        /// no custom image, or no editor gives null.
        /// </summary>
        public override System.Windows.Media.ImageSource Icon
        {
            get 
            {
                if (LegacyEditor != null)
                {
                    System.Drawing.Image maybeImageSource = LegacyEditor.CustomValidationIcon;
                    if (maybeImageSource != null)
                    {
                        ImageSourceConverter converter = new ImageSourceConverter();
                        // The check is made on the runtime type of the System.Drawing image, so
                        // the Bitmap branch is reached only when the converter declines.
                        if (converter.CanConvertFrom(maybeImageSource.GetType()))
                        {
                            return converter.ConvertFrom(maybeImageSource) as ImageSource;
                        }
                        else if (maybeImageSource is Bitmap)
                        {
                            // GetHbitmap allocates a new GDI bitmap on each call, and this getter
                            // may run often, so the handle is deleted in the finally block even if
                            // the conversion throws.
                            IntPtr hBitmap = ((Bitmap)maybeImageSource).GetHbitmap();
                            BitmapSource bitmapSource = null;
                            try
                            {
                                // CreateBitmapSourceFromHBitmap copies the pixels, so the returned
                                // BitmapSource stays valid after the handle is deleted.
                                bitmapSource =
                                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero
                                        , Int32Rect.Empty,
                                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                            }
                            finally
                            {
                                // Release the HBitmap to prevent GDI leaks
                                DeleteObject(hBitmap);
                            }
                            return bitmapSource;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The validation icon is hidden on the active tab when
        /// HideValidationIconByDefaultWhenActive is set; otherwise the legacy editor's
        /// UseDefaultValidationIcons decides.
        /// </summary>
        public override bool ShowValidationIcon
        {
            get 
            {
                if (HideValidationIconByDefaultWhenActive && IsActive)
                {
                    return false;
                }
                else
                {
                    //Show can legacy editor display its own validation icon wise
                    return LegacyEditor.UseDefaultValidationIcons;
                }
            }            
        }

        #endregion
        #region Display naming (for navigation disambiguation)

        /// <summary>
        /// Navigation text, availability and enabled state come straight from the legacy editor.
        /// EditorAvailabilityChanged tells the navigation tree when to read availability again.
        /// </summary>
        public override string DisplayName
        {
            get { return LegacyEditor.MyDisplayName; }
        }

        /// <summary>
        /// Maps to the legacy tab's visibility flag; a change is announced through
        /// legacyEditor_EditorAvailabilityChanged, which asks for a RefreshPluginAvailability
        /// action.
        /// </summary>
        public override bool EditorAvailable
        {
            get { return LegacyEditor.EditorTabVisible; }
        }

        public override bool EditorEnabled
        {
            get { return LegacyEditor.EditorTabEnabled; }
        }

        #endregion
        #region Other properties

        /// <summary>
        /// Settable flag that nothing in this class reads.
        /// </summary>
        public bool RequiresRealDataBlob
        {
            get;
            set;
        }

        /// <summary>
        /// The hosted legacy editor; most members dereference it without a null check, so it has to
        /// be assigned before initialisation and stays in use until TidyUp disposes it.
        /// </summary>
        public IEditor LegacyEditor
        {
            get;
            set;
        }

        /// <summary>
        /// Proxy over the legacy job and order data. SetActive and SetInactive move data between it
        /// and the information manager through the synchroniser, and saves move data through
        /// UpdateInformationManager and UpdateFromInformationManager.
        /// </summary>
        public IDataBlobProxy LegacyDataBlob
        {
            get;
            set;
        }

        /// <summary>
        /// Optional; when null, the activation and deactivation synchronisation steps are skipped.
        /// </summary>
        public IDataBlobSynchroniser LegacyDataBlobSynchroniser
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true by the constructor; nothing in this class reads it.
        /// </summary>
        public bool DefaultLegacyHandling
        {
            get;
            set;
        }
        #endregion
        #region Event handlers

        #region Status calls from legacy editors to DS6 plugin

        /// <summary>
        /// Shows the legacy status text in the host's progress area while it is marked visible, and
        /// clears it with an empty string otherwise.
        /// </summary>
        private void legacyEditor_UpdateStatusString(object sender, StatusStringUpdateEventArgs e)
        {
            if (e.visible)
            {
                ReportProgress(e.statusString);
            }
            else
            {
                ReportProgress("");
            }

        }

        #endregion
        #region Request handling from legacy editors to DS6 plugin

        /// <summary>
        /// Converts the legacy save flags to a SaveMode and saves the whole plugin group. A failed
        /// group save is reported back as FailureWithPromptShown, which tells the legacy editor not
        /// to show its own failure prompt.
        /// </summary>
        private SuccessFlags legacyEditor_SaveMyData(object sender, SaveMyDataEventArgs e)
        {
            SaveMode modeFromLegacy = ConvertSaveDataFlags(e.SaveDataFlags);
            OBLogger.WriteOBLog("ConvertSaveDataFlags", "Legacy: " + e.SaveDataFlags + " -> Converted to: " + modeFromLegacy, 0);
            // The conversion is logged with level 0 so mismatched flag mappings can be traced.
            if (RequestSavePluginGroup(modeFromLegacy))
            {
                return SuccessFlags.Success;
            }
            else
            {
                return SuccessFlags.FailureWithPromptShown;
            }

        }

        /// <summary>
        /// Casts through short, so a legacy flag maps to whichever SaveMode member has the same
        /// numeric value; for example a SaveData value of 2 becomes (SaveMode)2. The Save default
        /// is returned if the cast throws, and the failure is logged.
        /// </summary>
        private SaveMode ConvertSaveDataFlags(SaveData saveDataFlags)
        {
            SaveMode newMode = SaveMode.Save;
            try
            {
                newMode = (SaveMode)(short)saveDataFlags;
            }
            catch(Exception ex)
            {

                OBLogger.WriteOBLog("ConvertSaveDataFlags Error", "Error converting flags: " + saveDataFlags + " -- " + ex.ToString(), 2);
            }

            return newMode;
        }

        /// <summary>
        /// Forwards the legacy loading progress as counts only, with no status text (null message),
        /// e.g. Current 3 of Total 10.
        /// </summary>
        private void legacyEditor_LoadingProgress(object sender, ProgressEventArgs e)
        {
            ReportProgress(null, e.Current, e.Total);
        }

        /// <summary>
        /// Tab switching is done by activating the plugin named by the legacy tab name within this
        /// editor's plugin group.
        /// </summary>
        private void legacyEditor_TabSwitchRequested(object sender, TabSwitchRequestedEventArgs e)
        {
            //Activate the plugin in the 'application plugin group' that is our legacy editor
            RequestActivatePluginByName(GroupName, e.TargetTabName);
        }

        /// <summary>
        /// The two close handlers differ only in the argument passed to RequestClosePluginGroup
        /// (false here, true for the immediate close); a refused close sets Cancel so the legacy
        /// editor knows the job stayed open.
        /// </summary>
        private void legacyEditor_RequestCloseJob(object sender, CancelEventArgs e)
        {
            if (!RequestClosePluginGroup(false))
            {
                e.Cancel = true;
            }
        }	

        private void legacyEditor_RequestCloseJobImmediately(object sender, CancelEventArgs e)
        {
            if (!RequestClosePluginGroup(true))
            {
                e.Cancel = true;
            }
        }	
     
        /// <summary>
        /// Two status kinds are raised so that both the editor's validity display and the
        /// navigation tree re-query the validity.
        /// </summary>
        private void legacyEditor_ValidityStatusChanged(object sender, ValidityStatusChangedEventArgs e)
        {
            //Notify the navigation tree for this plugin group that the Worst Case Validity may have
            //changed
            ReportStatusChanged("EditorValidity", null);
            ReportStatusChanged("Navigation", null);
        }

        /// <summary>
        /// Availability changes are sent as a plugin action rather than a status change, asking the
        /// host to re-read EditorAvailable.
        /// </summary>
        private void legacyEditor_EditorAvailabilityChanged(object sender, EventArgs e)
        {
            //Report to the navigation tree that we need to refresh the 'Available' status of this plugin
            IDSPluginAction action = CreatePluginAction("RefreshPluginAvailability");
            OnActionOccurred(new DSPluginActionEventArgs(action));
        }

        #endregion
        #region Order Handling

        /// <summary>
        /// An order counts as sent when its stored DateSent is later than noon on 1 January 1753. A
        /// missing value returns DateTime.MinValue, so an order without DateSent (or one reset by
        /// HandleSaveAsComplete) counts as not sent. The cast assumes the stored value is a
        /// DateTime.
        /// </summary>
        private bool DateSentCheck(IDataBlobOrderSection order, IDataAccessible dataBlob)
        {
            bool sent = false;
            string dateSent = "DateSent";
            DateTime valueFromDataBlob =
                (DateTime)dataBlob.GetParentOrderValue(dateSent, order.OrderID, DateTime.MinValue);
            // Strictly greater than: a DateSent equal to this instant still counts as not sent.
            DateTime d = new DateTime(1753, 1, 1, 12, 0, 0);
            if (valueFromDataBlob > d)
            {
                sent = true;
            }
            return sent;
        }

        /// <summary>
        /// Handles the legacy "order" request in one of two ways. If the most recent order is sent,
        /// its summary is rebuilt from the stored order GUID and its information item, falling back
        /// to the event's order lines when the stored order has no parts. Otherwise the plugin
        /// group is saved first, a new order is filled from the event, written into the blob,
        /// marked as ordered by this app and sent. Both paths reload the blob from the information
        /// manager afterwards; the new-order path does so only when sending succeeds.
        /// </summary>
        void LegacyEditor_OrderSummaryRequested(object sender, OrderSummaryRequestedEventArgs e)
        {
            bool orderSent = false;
            // With no orders in the blob, orderSent stays false and a new order is created.
            IDataBlobOrderSection mostRecentOrder = e.JobDataBlob.GetMostRecentOrder();
            if (mostRecentOrder != null && DateSentCheck(mostRecentOrder, e.JobDataBlob))
            {
                orderSent = true;
            }
            // The new-order branch only runs when the group save succeeds, so the order refers to
            // saved job data.
            if (orderSent)
            {
                //Show a summary of the previous order
                IOrder previousOrder = RequestOrderInstance();
                // A missing "OrderGUID" comes back as the "" default, which is still not null and
                // passes the check below.
                string orderGUIDString = e.JobDataBlob.GetParentOrderValue("OrderGUID", mostRecentOrder.OrderID, "") as string;
                if (orderGUIDString != null)
                {
                    Guid orderGUID;
                    // The TryParse result is ignored; text that is not a GUID, including "",
                    // leaves orderGUID as Guid.Empty, and the order is looked up with that value.
                    Guid.TryParse(orderGUIDString, out orderGUID);
                    previousOrder.Guid = orderGUID;
                    IInformationItem previousOrderInformationItem = InformationManager.GetItem(orderGUID);
                    IOrder orderFromInfoItem = previousOrder;
                    orderFromInfoItem.GetOrderValuesFromInfoItem(previousOrderInformationItem);

                    //Get the parts from our own order
                    //DS5 handling would suggest we just display the legacy order entirely
                    IList<IOrderPartsListItem> orderParts = orderFromInfoItem.GetPartsList();
                    // Parts from the legacy event are used only when the stored order supplies
                    // none, so an order that has its own parts is shown as stored.
                    if (orderParts == null || orderParts.Count == 0)
                    {
                        PopulateOrderFromEventArgs(e, previousOrder);
                    }

                    ShowOrderSummary(previousOrder);

                    LegacyDataBlob.UpdateFromInformationManager();
                }
            }
            else
            {
                //Show the new order
                if (RequestSavePluginGroup(SaveMode.Save))
                {
                    IOrder newOrder = RequestOrderInstance();
                    PopulateOrderFromEventArgs(e, newOrder);
                    // Writes the new order's reference, dates and GUID into the blob's most recent
                    // order section and saves the blob's item before sending, so the sent state is
                    // stored with the job.
                    AddOrderToLegacyDataBlob(newOrder, LegacyDataBlob);
                    newOrder.OrderedByApp = AppName;
                    if (SendOrder(newOrder))
                    {
                        LegacyDataBlob.UpdateFromInformationManager();
                    }
                }
            }
        }

        /// <summary>
        /// Sets OrderGroupID from the related content definition's "LegacyDeviceType". If that is
        /// empty, it falls back to the ID of a ContentDefinition under the job whose ID lacks
        /// "-Main"; the loop overwrites, so the last match wins. "_Custom" is appended when the
        /// definition is marked IsCustom, or otherwise when the job's Deliverables value is 1. For
        /// example, subitems "Base-Main" and "Splint" with Deliverables 1 give "Splint_Custom".
        /// Without a related content definition, the order is left unchanged.
        /// </summary>
        protected override void UpdateOrderGroupIDFromRelatedContent(IOrder order)
        {
            IInformationItem relatedContentDefinition = RelatedContentDefinitionItem;
            if (relatedContentDefinition != null)
            {
                // Returns "" when the property is missing, which triggers the fallback search
                // below.
                order.OrderGroupID = relatedContentDefinition.GetValueAsString("LegacyDeviceType", "");
                
                //Backwards compatibility for main retainers
                if (string.IsNullOrEmpty(order.OrderGroupID))
                {
                    foreach (IInformationItem item in RelatedJobItem.SubItems.Values)
                    {
                        if (item.ItemTypeName == "ContentDefinition" &&
                            !item.ID.Contains("-Main"))
                        {
                            order.OrderGroupID = item.ID;
                        }
                    }
                }

                //We need to be able to deal with 'incorrectly 
                //'custom' - e.g. vacuum forming legacy plugin on legacy content
                if (relatedContentDefinition.GetValueAsBool("IsCustom", false))
                {
                    order.OrderGroupID += "_Custom";
                }
                else
                {
                    //600049077 - auto-switch on 'deliverables == Simple plate'
                    int deliverablesSetting = (int)LegacyDataBlob.GetParentValue(ParentDataLevel.Job, "Deliverables", 0);
                    // Checked only when IsCustom is false, so "_Custom" is appended at most once.
                    // The cast assumes the stored Deliverables value is an int.
                    if (deliverablesSetting == 1)
                    {
                        order.OrderGroupID += "_Custom";
                    }
                }
            }
        }

        /// <summary>
        /// Fills an order from the host's related items and the event's order lines: one part per
        /// line with its quantity, name and description, plus device, patient and company IDs and
        /// GUIDs. If the blob's latest order was sent, its DateRequired becomes the shipping date.
        /// A null order is logged and left alone.
        /// </summary>
        private void PopulateOrderFromEventArgs(OrderSummaryRequestedEventArgs e, IOrder order)
        {
            if (order != null)
            {
                // Provisional job name; it is overwritten at the end of the method with the job
                // data's customer reference.
                order.JobName = RelatedJobItem.ID;
                foreach (IOrderLine orderItem in e.OrderItems)
                {
                    order.AddPart(orderItem.Quantity, orderItem.ArticleName, orderItem.ArticleDescription);
                }

                order.DeviceID = RelatedDeviceItem.ID;
                order.PatientID = RelatedPatientItem.ID;
                order.CompanyID = RelatedCompanyItem.ID;
                order.JobGUID = RelatedJobItemGuid;
                order.DeviceGUID = RelatedDeviceItemGuid;
                order.PatientGUID = RelatedPatientItemGuid;
                order.CompanyGUID = RelatedCompanyItemGuid;

                // The shipping date is copied from the previous order only when that order was
                // sent; otherwise the new order keeps its default ShippingDate.
                IDataBlobOrderSection oldOrder = e.JobDataBlob.GetMostRecentOrder();
                if (oldOrder != null)
                {
                    if (DateSentCheck(oldOrder, e.JobDataBlob))
                    {
                        //pass details in
                        DateTime orderBeforeDueBy = (DateTime)e.JobDataBlob.GetParentOrderValue("DateRequired", oldOrder.OrderID, DateTime.MinValue);
                        // Example: a stored DateRequired equal to legacyMinDate gives ShippingDate
                        // DateTime.MinValue; any other date, including DateTime.MinValue itself,
                        // is copied unchanged.
                        if (orderBeforeDueBy == legacyMinDate)
                        {
                            order.ShippingDate = DateTime.MinValue;
                        }
                        else
                        {
                            order.ShippingDate = orderBeforeDueBy;
                        }
                    }

                }

                // Final job name is the job data's "CustomersJobRef"; a value that is not a string
                // becomes null through the as cast.
                order.JobName = e.JobDataBlob.GetParentValue(ParentDataLevel.Job, "CustomersJobRef", "") as string;
            }
            else
            {
                OBLogger.WriteOBLog("Order is null", "Cannot populate a null order", 0);
            }
        }

        /// <summary>
        /// Records the host order in the legacy data: the most recent order section gets the
        /// reference and creation date, and DateSent, DateForwarded and OrderGUID are stored
        /// against its OrderID. The blob is then pushed to the information manager and its item
        /// saved. A null order or blob does nothing.
        /// </summary>
        private void AddOrderToLegacyDataBlob(IOrder currentOrder, IDataBlobProxy legacyDataBlob)
        {
            if (currentOrder != null && legacyDataBlob != null)
            {
                // Writes into the existing most recent section rather than adding a new one, so
                // the legacy editor needs to have created the order section before raising the
                // order request.
                IDataBlobOrderSection order = legacyDataBlob.GetMostRecentOrder();
                order.OrderRef = currentOrder.Reference;
                order.OrderDate = currentOrder.OrderCreationDate;
                //Save the date sent, date forwarded and guid info into the legacy data
                legacyDataBlob.SetParentOrderValue("DateSent", order.OrderID, currentOrder.DateSent);
                legacyDataBlob.SetParentOrderValue("DateForwarded", order.OrderID, currentOrder.DateForwarded);
                legacyDataBlob.SetParentOrderValue("OrderGUID", order.OrderID, currentOrder.Guid);
                // The information manager is updated before the save, so the saved item contains
                // the values just written.
                legacyDataBlob.UpdateInformationManager(false);
                RequestSaveInformationItem(legacyDataBlob.RelatedInformationItem, true, true);
            }
        }

        /// <summary>
        /// Prints the fixed "LegacyDS5" layout list; none of the event's print settings are used.
        /// </summary>
        private void LegacyEditor_PrintMyData(object sender, PrintJobEventArgs e)
        {
            //The PrintJobEventArgs passed in are not in fact used, 
            //the set up event args to print all layouts from the 
            //LegacyDS5 source plugin are used instead
            IList<string> layouts = new List<string>();
            layouts.Add("LegacyDS5");
            RequestPrint(layouts);
        }

        /// <summary>
        /// Builds a host order from the blob's most recent order and passes the legacy reply
        /// request as its integer value.
        /// </summary>
        private void legacyEditor_EmailReplyRequest(object sender, EmailReplyRequestEventArgs e)
        {
            //Create an Order from the data blob details
            IOrder currentOrder = GetOrderFromDataBlob(e.DataBlob);
            SendEmailReply(currentOrder, (int) e.EmailReplyRequest);
        }

        /// <summary>
        /// Creates a host order from the most recent order section: reference, creation date, sent
        /// and forwarded dates, forwarding contact e-mail, and ProductionID taken from the legacy
        /// OrderID. Promised and shipping dates are set to now. When the stored GUID names an
        /// existing information item, contact names, job name and note come from that item. The
        /// company's "Email" fills the contact e-mail when a related company exists.
        /// </summary>
        private IOrder GetOrderFromDataBlob(IDataAccessible dataBlob)
        {
            IDataBlobOrderSection existingOrder = dataBlob.GetMostRecentOrder();
            IOrder currentOrder = RequestOrderInstance();
            currentOrder.Reference = existingOrder.OrderRef;
            currentOrder.OrderCreationDate = existingOrder.OrderDate;
            // Missing dates come back as DateTime.MinValue, so a never-sent order yields a
            // MinValue DateSent.
            currentOrder.DateSent = (DateTime)dataBlob.GetParentOrderValue("DateSent", existingOrder.OrderID, DateTime.MinValue);
            currentOrder.DateForwarded = (DateTime)dataBlob.GetParentOrderValue("DateForwarded", existingOrder.OrderID, DateTime.MinValue);
            currentOrder.ForwardingContactPersonEmail = dataBlob.GetParentOrderValue("ForwardingContactPersonEmail", existingOrder.OrderID, null) as string;
            currentOrder.PromisedDate = DateTime.Now;
            currentOrder.ShippingDate = DateTime.Now;
            currentOrder.PatientGUID = RelatedPatientItemGuid;
            currentOrder.JobGUID = RelatedJobItemGuid;
            currentOrder.DeviceGUID = RelatedDeviceItemGuid;
            // ProductionID starts as the legacy OrderID as text; the production item's
            // "ProductionID" is used only if that text is empty.
            currentOrder.ProductionID = existingOrder.OrderID.ToString();
            //Try to get the actual guids for the production object
            string guidText = dataBlob.GetParentOrderValue("OrderGuid", existingOrder.OrderID) as string;
            Guid productionItemGuid = Guid.Empty;
            // Guid.Parse throws a FormatException for non-empty text that is not a GUID; an empty
            // or missing value leaves Guid.Empty, and the production lookup is skipped.
            if (!string.IsNullOrEmpty(guidText))
            {
                productionItemGuid = Guid.Parse(guidText);
            }
            // With an empty GUID, the order keeps its default Guid and gets no production details.
            if (productionItemGuid != Guid.Empty)
            {
                currentOrder.Guid = productionItemGuid;
                IInformationItem productionInfo = InformationManager.GetItem(productionItemGuid);
                if (productionInfo != null)
                {
                    // Fields missing on the production item become empty strings, replacing any
                    // earlier value.
                    if (string.IsNullOrEmpty(currentOrder.ProductionID))
                    {
                        currentOrder.ProductionID = productionInfo.GetValueAsString("ProductionID", string.Empty);
                    }
                    currentOrder.ContactPersonFirstName = productionInfo.GetValueAsString("ContactPersonFirstName", string.Empty);
                    currentOrder.ContactPersonLastName = productionInfo.GetValueAsString("ContactPersonLastName", string.Empty);
                    currentOrder.JobName = productionInfo.GetValueAsString("JobName", string.Empty);
                    currentOrder.OrderNote = productionInfo.GetValueAsString("OrderNote", string.Empty);
                }
            }
            // Without a related company the contact e-mail keeps the order's default.
            IInformationItem companyInfoItem = RelatedCompanyItem;
            if (companyInfoItem != null)
            {
                currentOrder.ContactPersonEmail = companyInfoItem.GetValueAsString("Email", "");
            }
            return currentOrder;
        }

        /// <summary>
        /// Shows context help for the topic from the legacy editor's own help file, or from this
        /// application's help when no base file name is given (null or empty).
        /// </summary>
        private void legacyEditor_ContextHelpRequest(object sender, ContextHelpRequestEventArgs e)
        {
            if (string.IsNullOrEmpty(e.BaseHelpFilename))
            {
                ContextHelpRequest(AppName, e.HelpTopic);
            }
            else
            {
                ContextHelpRequest(e.BaseHelpFilename, e.HelpTopic);
            }
        }

        #endregion
        #region Legacy validity handling (for report editor)

        /// <summary>
        /// Answers a legacy editor's request for another editor's validity by looking up the plugin
        /// by name in this plugin group. It fills the merged message text and the status converted
        /// back to the legacy enum. If no plugin is found, StatusFound is left untouched, so the
        /// requester can tell the name did not match.
        /// </summary>
        private void legacyEditor_ValidityStatusRequested(object sender, ValidityStatusRequestedEventArgs e)
        {
            IDSPlugin plugin = RequestPluginByName(GroupName, e.EditorName);
            if (plugin != null)
            {
                IUserMessages messages = RequestUserMessagesList();
                ValidityStatus status = RequestPluginValidityStatus(plugin, messages);
                // Set only after a status has been obtained, so StatusFound distinguishes a known
                // editor from an unknown name.
                e.StatusFound = true;
                e.ValidityMessage = messages.MergedMessages;
                e.ValidStatus = ConvertToLegacyStatus(status);
            }
        }

        /// <summary>
        /// Adds one entry per plugin in this editor's group (this editor included), each with its
        /// merged messages and legacy status, to the caller's collection. Plugins in other groups
        /// are ignored.
        /// </summary>
        private void legacyEditor_OverallValidityStatusRequested(object sender, OverallValidityStatusRequestedEventArgs e)
        {
            foreach (IDSPlugin plugin in RequestPluginList())
            {
                // Group membership is decided by matching GroupName.
                if (plugin.GroupName == GroupName)
                {
                    IUserMessages messages = RequestUserMessagesList();
                    ValidityStatus status = RequestPluginValidityStatus(plugin, messages);
                    ValidityStatusRequestedEventArgs args = new ValidityStatusRequestedEventArgs(plugin.Name);
                    args.StatusFound = true;
                    args.ValidityMessage = messages.MergedMessages;
                    args.ValidStatus = ConvertToLegacyStatus(status);
                    e.ValidityStatusees.Add(args);
                }
            }
        }
        #endregion
        #region Language Handling

        /// <summary>
        /// Deletes each requested set from its type item and then saves the type item.
        /// ProcessedSuccessfully starts true and is ANDed with each save result, so one failed save
        /// marks the whole request failed. Sets of an unknown type are skipped without affecting
        /// the result. With no root, nothing is touched and ProcessedSuccessfully is not set.
        /// </summary>
        void legacyEditor_LibraryValueSetDeletionRequired(object sender, LibraryValueSetQueryEventArgs e)
        {
            // Resolves the root lazily on the first library value set event if binding
            // initialisation found none.
            EnsureLibraryValueSetsRootInitialised();
            if (LibraryValueSetsRoot != null)
            {
                //Indicate a successful save as we are just working
                //with temporary configuration data
                e.ProcessedSuccessfully = true;
                // Properties are populated before each lookup or delete so that the item is fully
                // loaded before it is changed and saved.
                foreach (ILibraryValueSet valueSetToSave in e.LibraryValueSetsToProcess)
                {
                    IInformationItem valueSetTypeItem = LibraryValueSetsRoot.GetItem(valueSetToSave.LibraryValueSetType, "LibraryValueSetType", false);
                    if (valueSetTypeItem != null)
                    {
                        valueSetTypeItem.EnsurePropertiesArePopulated();
                        IInformationItem valueSetFromTypeItem = valueSetTypeItem.GetItem(valueSetToSave.LibraryValueSetName, "LibraryValueSet",
                            false);
                        if (valueSetFromTypeItem != null)
                        {
                            valueSetFromTypeItem.EnsurePropertiesArePopulated();
                            // Deleted by GUID from the type item; a set name that is not found
                            // deletes nothing, but the type item is still saved below.
                            valueSetTypeItem.DeleteItem(valueSetFromTypeItem.Guid, false);
                        }
                        // The type item is saved rather than the set, because the deletion changes
                        // the type item's children.
                        e.ProcessedSuccessfully &= RequestSaveInformationItem(valueSetTypeItem, true, true);

                    }
                }
            }
        }

        /// <summary>
        /// Creates or updates the stored copy of each set: the type item and set item are created
        /// when missing, and existing ones are fully loaded first. Every library value is written
        /// as a property, and then the set item is saved. ProcessedSuccessfully is the AND of all
        /// save results, e.g. three sets whose second save fails gives false. With no root, nothing
        /// happens and the flag stays unset.
        /// </summary>
        void legacyEditor_LibraryValueSetSaveRequired(object sender, LibraryValueSetQueryEventArgs e)
        {
            EnsureLibraryValueSetsRootInitialised();
            if (LibraryValueSetsRoot != null)
            {
                //Indicate a successful save as we are just working
                //with temporary configuration data
                e.ProcessedSuccessfully = true;
                foreach (ILibraryValueSet valueSetToSave in e.LibraryValueSetsToProcess)
                {
                    IInformationItem valueSetTypeItem = LibraryValueSetsRoot.GetItem(valueSetToSave.LibraryValueSetType, "LibraryValueSetType", false);
                    // Type items created here are children of the root; a set item created below
                    // is a child of its type item, which is the layout the load and query handlers
                    // read back.
                    if (valueSetTypeItem == null)
                    {
                        valueSetTypeItem = InformationManager.AddItem(LibraryValueSetsRoot, valueSetToSave.LibraryValueSetType, "LibraryValueSetType");
                    }
                    else
                    {
                        valueSetTypeItem.EnsurePropertiesArePopulated();
                    }
                    IInformationItem valueSetFromTypeItem = valueSetTypeItem.GetItem(valueSetToSave.LibraryValueSetName, "LibraryValueSet",
                        false);
                    if (valueSetFromTypeItem == null)
                    {
                        valueSetFromTypeItem = InformationManager.AddItem(valueSetTypeItem, valueSetToSave.LibraryValueSetName, "LibraryValueSet");
                    }
                    else
                    {
                        valueSetFromTypeItem.EnsurePropertiesArePopulated();
                    }
                    // Values are only set, never removed, so properties stored earlier but missing
                    // from the incoming set stay on the item.
                    foreach (ILibraryValue valueSetValue in valueSetToSave.AllLibraryValues)
                    {
                        valueSetFromTypeItem.SetValue(valueSetValue.Key, valueSetValue.Value);
                    }
                    // Each set item is saved on its own; one failure does not stop the remaining
                    // sets from being saved.
                    e.ProcessedSuccessfully &= RequestSaveInformationItem(valueSetFromTypeItem, true, true);

                }
            }
        }

        /// <summary>
        /// Returns a full copy of each requested set that exists, with its name, type and all
        /// stored properties as values. Requests for unknown types or names are skipped without
        /// changing ProcessedSuccessfully, which is set true as soon as the root exists. The caller
        /// therefore compares LibraryValueSetsReturned against its request to find what was
        /// missing.
        /// </summary>
        void legacyEditor_LibraryValueSetLoadRequired(object sender, LibraryValueSetQueryEventArgs e)
        {
            EnsureLibraryValueSetsRootInitialised();
            if (LibraryValueSetsRoot != null)
            {
                // True here means the store was reachable, not that every requested set was found.
                e.ProcessedSuccessfully = true;
                foreach (ILibraryValueSet valueSetToReturn in e.LibraryValueSetsToProcess)
                {
                    IInformationItem valueSetTypeItem = LibraryValueSetsRoot.GetItem(valueSetToReturn.LibraryValueSetType, "LibraryValueSetType", false);
                    if (valueSetTypeItem != null)
                    {
                        valueSetTypeItem.EnsurePropertiesArePopulated();

                        IInformationItem valueSetFromTypeItem = valueSetTypeItem.GetItem(valueSetToReturn.LibraryValueSetName, "LibraryValueSet",
                            false);
                        if (valueSetFromTypeItem != null)
                        {
                            valueSetFromTypeItem.EnsurePropertiesArePopulated();
                            // Fresh objects are returned rather than the information items, so the
                            // legacy editor cannot change the stored data directly.
                            Data.LibraryValueSet newValueSet = new Data.LibraryValueSet();
                            newValueSet.LibraryValueSetName = valueSetFromTypeItem.ID;
                            newValueSet.LibraryValueSetType = valueSetTypeItem.ID;
                            foreach (IItemProperty property in valueSetFromTypeItem.Properties.Values)
                            {
                                newValueSet.SetValue(property.Name, property.Value);
                            }

                            e.LibraryValueSetsReturned.Add(newValueSet);                           
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the sets stored under the requested type by name and type only, without their
        /// values; LibraryValueSetLoadRequired fetches values. An unknown type returns nothing and
        /// leaves ProcessedSuccessfully unset, as does a missing root.
        /// </summary>
        void legacyEditor_LibraryValuesSetQueryOfType(object sender, LibraryValueSetQueryEventArgs e)
        {
            EnsureLibraryValueSetsRootInitialised();
            if (LibraryValueSetsRoot != null)
            {
                IInformationItem valueSetType = LibraryValueSetsRoot.GetItem(e.LibraryValueSetDefinition.LibraryValueSetType, "LibraryValueSetType",
                    false);
                if (valueSetType != null)
                {
                    valueSetType.EnsurePropertiesArePopulated();
                    e.ProcessedSuccessfully = true;
                    // A null ID with the "LibraryValueSet" type name matches every set under this
                    // type item.
                    foreach (IInformationItem valueSetItem in valueSetType.FindMatchingItems(null, "LibraryValueSet", false))
                    {
                        valueSetItem.EnsurePropertiesArePopulated();
                        Data.LibraryValueSet newValueSet = new Data.LibraryValueSet();
                        newValueSet.LibraryValueSetName = valueSetItem.ID;
                        newValueSet.LibraryValueSetType = valueSetType.ID;
                        e.LibraryValueSetsReturned.Add(newValueSet);
                    }
                }
            }
        }

        #endregion
        #region Debugging

        /// <summary>
        /// Opens a blob viewer window on the current blob, only while this editor is the active
        /// tab.
        /// </summary>
        private void mnuDebugViewDataBlob_Click(object sender, RoutedEventArgs e)
        {
            if (IsActive)
            {
                BlobViewerFrm blobViewer = new BlobViewerFrm(LegacyDataBlob);
				blobViewer.Show();
            }
        }

        #endregion
        #region HealthCheck Hooks

        /// <summary>
        /// Both health-check hooks pass the legacy editor's property lists through unchanged.
        /// </summary>
        public ArrayList GetHistoricalPropertiesRequired()
        {
            return LegacyEditor.HistoricalPropertiesRequired();
        }

        public ArrayList GetRecentPropertiesRequired()
        {
            return LegacyEditor.RecentPropertiesRequired();
        }



        #endregion

        #endregion

    }
}
