/*
 * Adapts a host's string-named plugin actions onto a document editor that a subclass supplies
 * through CreateDocumentEditorInstance. Do lets the base plugin handle each action first, and only
 * when the response Result is still at its default does the switch route it by ActionType to a
 * handler. Each handler reads named values from the action, calls the editor, writes named values
 * to the response and sets Success or Failure. The editor is created either on Initialise or by
 * the related-items handlers through EnsureDocumentEditorInstanceCreated, and Initialise must
 * precede the handlers that dereference the editor without a null check. Initialise hooks the
 * editor's events to this plugin once per wiring, InformClosed unhooks them, and editor events
 * leave the plugin as ActionOccurred or as wrapped RequestBroadcast actions.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELTAZA.ELNOREN.Editors
{
    public abstract class DocumentEditorPlugin : MELTAZA.ELNOREN.Plugins.DSPlugin
    {
        /// <summary>
        /// True once DoInitialise has copied Language and ID to the editor and attached its four
        /// event handlers. It is set false when a new editor is created and by
        /// DoHandleInformClosed, so the next Initialise re-attaches the handlers rather than adding
        /// them a second time.
        /// </summary>
        private bool documentEditorInstanceInitialsed;

        /// <summary>
        /// The value is stored on the base plugin and pushed to an existing editor. An editor
        /// created later receives it from DoInitialise, which copies ID while wiring.
        /// </summary>
        public override string ID
        {
            get
            {
                return base.ID;
            }
            set
            {
                base.ID = value;
                if (this.DocumentEditor != null)
                {
                    this.DocumentEditor.ID = value;
                }
            }
        }

        /// <summary>
        /// Only reported to the host, under the key "SuppressStatusBar", when a GetStatus action
        /// sets CheckStatusBarSuppressed.
        /// </summary>
        protected bool SuppressStatusBar
        {
            get;
            set;
        }

		/// <summary>
		/// Casts the object-typed backing field. While no editor exists this yields null, and most
		/// null checks in the handlers test this value.
		/// </summary>
		protected DocumentEditor DocumentEditor
        {
            get { return (DocumentEditor)this.documentEditor; }
            set { this.documentEditor = value; }
        }

        // The editor is held, and GetDocumentEditorInstance typed, as object so that the plugin
        // classes also load where WPF is absent (Mono); the editor is still created only on demand.
        private object documentEditor;

		/// <summary>
		/// DoGetControl returns whatever this gives as the "Control" response value, so an override
		/// can hand the host a different object from the editor itself.
		/// </summary>
		protected virtual object GetDocumentEditorInstance()
		{
			return this.DocumentEditor;
		}

		/// <summary>
		/// Mirrors ID. The value is kept on the base and copied to the editor's LanguageOB
		/// property, now if an editor exists or else later in DoInitialise.
		/// </summary>
		public override string Language
		{
			get
			{
				return base.Language;
			}
			set
			{
                base.Language = value;
                if (this.DocumentEditor != null)
                {
                    this.DocumentEditor.LanguageOB = value;
                }
            }
		}

        /// <summary>
        /// Any Result other than the default means the base plugin already handled the action, so
        /// the switch is skipped. An ActionType with no case here also leaves Result at its
        /// default, and the caller sees that in the returned response.
        /// </summary>
        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            IDSPluginActionResponse response = base.Do(action);
            if (response.Result == default(MELTAZA.ELNOREN.Plugins.ActionResult))
            {
                switch (action.ActionType)
                {
                    case "GetControl": DoGetControl(action, response); break;
                    case "GetPrintableControls": DoGetPrintableControls(action, response); break;
                    case "Initialise": DoInitialise(action, response); break;
                    case "GetStatus": DoGetStatus(action, response); break;
                    case "SetActive": DoSetActive(action, response); break;
                    case "SetInactive": DoSetInactive(action, response); break;
                    case "GetPluginNavigationLayoutOptions": DoGetPluginNavigationLayoutOptions(action, response); break;
                    case "SetRelatedInformationItems": DoSetRelatedInformationItems(action, response); break;
                    case "UpdateRelatedContentDefinitionItem": DoUpdateRelatedContentDefinitionItem(action, response); break;
                    case "UpdateRelatedInformationItems": DoUpdateRelatedInformationItems(action, response); break;
                    case "GetRelatedInformationItems": DoGetRelatedInformationItems(action, response); break;
                    case "GetMenusForMerging": DoGetMenusForMerging(action, response); break;
                    case "GetOwnedInformationItemGuids": DoGetOwnedInformationItemGuids(action, response); break;
                    case "SaveComplete": DoHandleSaveComplete(action, response); break;
                    case "PrepareForSave": DoHandlePrepareForSave(action, response); break;
                    case "PrepareForClose": DoHandlePrepareForClose(action, response); break;
                    case "PrepareForGroupClose": DoHandlePrepareForGroupClose(action, response); break;
                    case "InformClosed": DoHandleInformClosed(action, response); break;
                    case "InformCloseCancelled": DoHandleInformCloseCancelled(action, response); break;
                    case "Sign": DoSign(action, response); break;
                    case "Hide": DoHide(action, response); break;
                    case "Show": DoShow(action, response); break;
                    case "GetPrintInfo": DoGetPrintInfo(action, response); break;
                    case "SetAvailability": DoSetAvailability(action, response); break;
                    case "ShowContentVersion": DoShowContentVersion(action, response); break;
                    case "ResetSetSessionsForMonitoredItems": DoResetSetSessionsForMonitoredItems(action, response); break;
                    case "SetTranslationHandler": DoSetTranslationHandler(action, response); break;
                    case "SetAppName": DoSetAppName(action, response); break;
                    case "EnsureInformationManagerUpToDate": DoEnsureInformationManagerUpToDate(action, response); break;
                    case "GetScrollRequirements": DoGetScrollRequirements(action, response); break;
                    case "StoreScrollValues": DoStoreScrollValues(action, response); break;
                    case "CheckAllowMDI": DoCheckAllowMDI(action, response); break;
                    case "GetDisplayOptions": DoGetDisplayOptions(action, response); break;
                    case "GetParentAppName": DoGetParentAppName(action, response); break;
                }
            }
            return response;
        }

        /// <summary>
        /// Returns the name last given by a SetAppName action. With no editor the value is an empty
        /// string and the result is Failure.
        /// </summary>
        private void DoGetParentAppName(IDSPluginAction action, IDSPluginActionResponse response)
        {
            if (this.DocumentEditor != null)
            {
                response.SetResponseDataValue("ParentAppName", this.DocumentEditor.AppName);
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.SetResponseDataValue("ParentAppName", "");
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Reports the overridable IncludePluginNameInSaveDialog flag under "IncludeInSaveDialog".
        /// It always succeeds and needs no editor.
        /// </summary>
        private void DoGetDisplayOptions(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("IncludeInSaveDialog", this.IncludePluginNameInSaveDialog);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Defaults to true. Subclasses override it to keep the plugin name out of the save dialog.
        /// </summary>
        protected virtual bool IncludePluginNameInSaveDialog
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reports the overridable AllowMDI flag. It needs no editor.
        /// </summary>
        protected virtual void DoCheckAllowMDI(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("AllowMDI", this.AllowMDI);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        protected virtual bool AllowMDI
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reports the editor's scroll needs and positions. With no editor nothing is written and
        /// Result stays at its default, which is neither Success nor Failure.
        /// </summary>
        protected virtual void DoGetScrollRequirements(IDSPluginAction action, IDSPluginActionResponse response)
        {
            if (this.DocumentEditor != null)
            {
                response.SetResponseDataValue("Vertical", this.DocumentEditor.VerticalScrollContainerRequirement);
                response.SetResponseDataValue("Horizontal", this.DocumentEditor.HorizontalScrollContainerRequirement);
                response.SetResponseDataValue("HorizontalScrollPos", this.DocumentEditor.HorizontalScrollContainerPos);
                response.SetResponseDataValue("VerticalScrollPos", this.DocumentEditor.VerticalScrollContainerPos);
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
        }

        /// <summary>
        /// A missing key falls back to the editor's current position, so a host may send only one
        /// axis and leave the other unchanged. The explicit casts require the supplied values to be
        /// boxed doubles.
        /// </summary>
        protected virtual void DoStoreScrollValues(IDSPluginAction action, IDSPluginActionResponse response)
        {
            if (this.DocumentEditor != null)
            {
                this.DocumentEditor.HorizontalScrollContainerPos = (double)action.GetActionDataValue("HorizontalScrollPos", this.DocumentEditor.HorizontalScrollContainerPos);
                this.DocumentEditor.VerticalScrollContainerPos = (double)action.GetActionDataValue("VerticalScrollPos", this.DocumentEditor.VerticalScrollContainerPos);
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
        }

        /// <summary>
        /// A missing "Name" gives an empty string, and a value that is not a string becomes null
        /// through the as cast.
        /// </summary>
        private void DoSetAppName(IDSPluginAction action, IDSPluginActionResponse response)
        {
            this.DocumentEditor.AppName = action.GetActionDataValue("Name", "") as string;
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Bindings are pushed only when an editor exists and has UpdateBindingsAutomatically set.
        /// Success is returned in every case, including when there is nothing to update.
        /// </summary>
        protected virtual void DoEnsureInformationManagerUpToDate(IDSPluginAction action, IDSPluginActionResponse response)
        {
            if (this.DocumentEditor != null && this.DocumentEditor.UpdateBindingsAutomatically)
            {
                this.DocumentEditor.EnsureBindingsAreUpdated();
            }
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// A missing "TranslationHandler" casts null and so clears the handler. DoInitialise
        /// instead keeps the existing handler when the key is absent.
        /// </summary>
        private void DoSetTranslationHandler(IDSPluginAction action, IDSPluginActionResponse response)
        {
            this.DocumentEditor.ProvidedTranslationHandler = (ITranslationsBindableWrapper)action.GetActionDataValue("TranslationHandler", null);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// "UnsignedSetsOnly" defaults to true when the host omits it.
        /// </summary>
        private void DoResetSetSessionsForMonitoredItems(IDSPluginAction action, IDSPluginActionResponse response)
        {
            bool unsignedSetsOnly = (bool)action.GetActionDataValue("UnsignedSetsOnly", true);
            this.DocumentEditor.ResetSetSessionsForMonitoredItems(unsignedSetsOnly);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// The as cast gives null when "VersionNumber" is absent or not an int. The editor's
        /// boolean answer then decides between Success and Failure.
        /// </summary>
        private void DoShowContentVersion(IDSPluginAction action, IDSPluginActionResponse response)
        {
            int? versionNumber = action.GetActionDataValue("VersionNumber", null) as int?;
            if (this.DocumentEditor.ShowContentVersion(versionNumber))
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Each key falls back to the editor's current value, so the host can change only
        /// availability or only enabled state. ReportStatusChanged runs after both are assigned,
        /// and Success is returned even when there is no editor.
        /// </summary>
        protected virtual void DoSetAvailability(IDSPluginAction action, IDSPluginActionResponse response)
        {
            if (this.DocumentEditor != null)
            {
                bool availability = (bool)action.GetActionDataValue("Available", this.DocumentEditor.EditorAvailable);
                bool enabled = (bool)action.GetActionDataValue("Enabled", this.DocumentEditor.EditorEnabled);
                this.DocumentEditor.EditorAvailable = availability;
                this.DocumentEditor.EditorEnabled = enabled;
                this.DocumentEditor.ReportStatusChanged("EditorAvailability");
            }
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Copies the editor's print header fields into the response under fixed keys.
        /// </summary>
        protected virtual void DoGetPrintInfo(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("Heading", this.DocumentEditor.PrintHeadingText);
            response.SetResponseDataValue("SubHeading", this.DocumentEditor.PrintSubHeadingText);
            response.SetResponseDataValue("ResponsiblePerson", this.DocumentEditor.PrintResponsiblePerson);
            response.SetResponseDataValue("Date", this.DocumentEditor.PrintDate);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        protected virtual void DoGetPrintableControls(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // The editor's PrintableControls value is passed through unchanged under
            // "PrintableControls".
            response.SetResponseDataValue("PrintableControls", this.DocumentEditor.PrintableControls);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// The editor's SignAutomatically(true) result is mapped onto Success or Failure.
        /// </summary>
        private void DoSign(IDSPluginAction action, IDSPluginActionResponse response)
        {
            if (this.DocumentEditor.SignAutomatically(true))
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Tells the editor that a close it was prepared for did not happen.
        /// </summary>
        private void DoHandleInformCloseCancelled(IDSPluginAction action, IDSPluginActionResponse response)
        {
            this.DocumentEditor.CloseCancelled();
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Detaches exactly the four handlers that DoInitialise attached and clears the wiring
        /// flag. The editor reference itself is kept, so a later Initialise reuses this editor and
        /// re-attaches the handlers instead of creating a new one.
        /// </summary>
        protected virtual void DoHandleInformClosed(IDSPluginAction action, IDSPluginActionResponse response)
        {
            this.DocumentEditor.Closed();
            this.DocumentEditor.ActionOccurred -= DocumentEditor_ActionOccurred;
            this.DocumentEditor.RequestBroadcast -= DocumentEditor_RequestBroadcast;
            this.DocumentEditor.RequestBroadcastToAppInfoPlugins -= DocumentEditor_RequestBroadcastToAppInfoPlugins;
            this.DocumentEditor.PropertyChanged -= DocumentEditor_PropertyChanged;
            this.documentEditorInstanceInitialsed = false;
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        private void DoShow(IDSPluginAction action, IDSPluginActionResponse response)
        {
            this.DocumentEditor.ShowNow();
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        private void DoHide(IDSPluginAction action, IDSPluginActionResponse response)
        {
            this.DocumentEditor.HideNow();
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// "SaveAs" chooses between the editor's save-as and plain save preparation, both of which
        /// receive the same "SaveScope" string. The boolean they return becomes Success or Failure.
        /// </summary>
        private void DoHandlePrepareForSave(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string saveScope = action.GetActionDataValue("SaveScope", "") as string;
            bool saveAs = (bool)action.GetActionDataValue("SaveAs", false);
            bool readyForSave;
            if (saveAs)
            {
                readyForSave = this.DocumentEditor.PrepareForSaveAs(saveScope);
            }
            else
            {
                readyForSave = this.DocumentEditor.PrepareForSave(saveScope);
            }
            
            if (readyForSave)
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// "CloseScope" defaults to an empty string, and the editor's answer decides the result.
        /// </summary>
        private void DoHandlePrepareForClose(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string closeScope = action.GetActionDataValue("CloseScope", "") as string;
            if (this.DocumentEditor.PrepareForClose(closeScope))
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Works like DoHandlePrepareForClose but asks the editor about closing its group.
        /// </summary>
        private void DoHandlePrepareForGroupClose(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string closeScope = action.GetActionDataValue("CloseScope", "") as string;
            if (this.DocumentEditor.PrepareForCloseGroup(closeScope))
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Only notifies the editor. No Result is set here, so the response keeps the default it
        /// had after base.Do.
        /// </summary>
        private void DoHandleSaveComplete(IDSPluginAction action, IDSPluginActionResponse response)
        {
            bool saveAs = (bool)action.GetActionDataValue("SaveAs", false);
            if (saveAs)
            {
                this.DocumentEditor.HandleSaveAsComplete();
            }
            else
            { 
                this.DocumentEditor.HandleSaveComplete();
            }
        }

        /// <summary>
        /// Flattens both owned-item lists into indexed response keys. For example, two owned items
        /// give OwnedInformationItemCount = 2 with OwnedInformationItemGuid0 and
        /// OwnedInformationItemGuid1. Failure is returned only when both lists are null, so empty
        /// lists still succeed with a count of 0.
        /// </summary>
        private void DoGetOwnedInformationItemGuids(IDSPluginAction action, IDSPluginActionResponse response)
        {
            bool gotItem = false;
            IList<IInformationItem> owned = this.DocumentEditor.OwnedInformationItems;
            IList<IInformationItem> ownedSuppressing = this.DocumentEditor.OwnedInformationItemsSuppressingChildren;

            if (owned != null)
            {
                response.SetResponseDataValue("OwnedInformationItemCount", owned.Count);
                int index = 0;
                foreach (IInformationItem item in owned)
                {
                    // The post-increment makes the first key end in 0 and the last end in Count -
                    // 1.
                    response.SetResponseDataValue("OwnedInformationItemGuid" + index++, item.Guid);
                }
                gotItem = true;
            }

            if (ownedSuppressing != null)
            {
                response.SetResponseDataValue("OwnedInformationItemSuppressingChildrenCount", ownedSuppressing.Count);
                int index = 0;
                foreach (IInformationItem item in ownedSuppressing)
                {
                    response.SetResponseDataValue("OwnedInformationItemSuppressingChildrenGuid" + index++, item.Guid);
                }
                gotItem = true;
            }

            if (gotItem)
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// "UnMerging" is passed to the menu request only. Command bindings are always requested
        /// with false.
        /// </summary>
        protected virtual void DoGetMenusForMerging(IDSPluginAction action, IDSPluginActionResponse response)
        {
            bool unMerging = (bool)action.GetActionDataValue("UnMerging", false);
            IList<ContextMenu> menus = this.DocumentEditor.GetMenusForMerging(unMerging);
            IList<CommandBinding> bindings = this.DocumentEditor.GetCommandBindingsForMerging(false);
            response.SetResponseDataValue("Menus", menus);
            response.SetResponseDataValue("CommandBindings", bindings);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Replaces all six related-item guids, and any key the host omits becomes Guid.Empty. It
        /// also turns off InitialiseRelatedItemsFromActiveItems. Because it creates the editor on
        /// demand, it may run before Initialise.
        /// </summary>
        protected virtual void DoSetRelatedInformationItems(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();
            this.DocumentEditor.InitialiseRelatedItemsFromActiveItems = false;
            this.DocumentEditor.RelatedCompanyItemGuid = (Guid)action.GetActionDataValue("Company", Guid.Empty);
            this.DocumentEditor.RelatedPatientItemGuid = (Guid)action.GetActionDataValue("Patient", Guid.Empty);
            this.DocumentEditor.RelatedDeviceItemGuid = (Guid)action.GetActionDataValue("Device", Guid.Empty);
            this.DocumentEditor.RelatedJobItemGuid = (Guid)action.GetActionDataValue("Job", Guid.Empty);
            this.DocumentEditor.RelatedGroupItemGuid = (Guid)action.GetActionDataValue("Group", Guid.Empty);
            this.DocumentEditor.RelatedContentDefinitionItemGuid = (Guid)action.GetActionDataValue("ContentDefinition", Guid.Empty);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Reads the key "ContentDefinitionItemGuid", not the "ContentDefinition" key used by the
        /// set, update and get handlers. An absent key sets Guid.Empty.
        /// </summary>
        protected virtual void DoUpdateRelatedContentDefinitionItem(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();
            this.DocumentEditor.InitialiseRelatedItemsFromActiveItems = false;
            this.DocumentEditor.RelatedContentDefinitionItemGuid = (Guid)action.GetActionDataValue("ContentDefinitionItemGuid", Guid.Empty);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Unlike DoSetRelatedInformationItems, each omitted key keeps the editor's current guid,
        /// so a partial update is possible. When the editor is active, the new related items are
        /// made active straight away.
        /// </summary>
        protected virtual void DoUpdateRelatedInformationItems(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();
            this.DocumentEditor.InitialiseRelatedItemsFromActiveItems = false;
            this.DocumentEditor.RelatedCompanyItemGuid = (Guid)action.GetActionDataValue("Company", this.DocumentEditor.RelatedCompanyItemGuid);
            this.DocumentEditor.RelatedPatientItemGuid = (Guid)action.GetActionDataValue("Patient", this.DocumentEditor.RelatedPatientItemGuid);
            this.DocumentEditor.RelatedDeviceItemGuid = (Guid)action.GetActionDataValue("Device", this.DocumentEditor.RelatedDeviceItemGuid);
            this.DocumentEditor.RelatedJobItemGuid = (Guid)action.GetActionDataValue("Job", this.DocumentEditor.RelatedJobItemGuid);
            this.DocumentEditor.RelatedGroupItemGuid = (Guid)action.GetActionDataValue("Group", this.DocumentEditor.RelatedGroupItemGuid);
            this.DocumentEditor.RelatedContentDefinitionItemGuid = (Guid)action.GetActionDataValue("ContentDefinition", this.DocumentEditor.RelatedContentDefinitionItemGuid);
            if (this.DocumentEditor.IsActive)
            {
                this.DocumentEditor.MakeRelatedInformationItemsActive();
            }
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Creates the editor if needed so the host can query related items before Initialise. The
        /// keys match those read by the set and update handlers.
        /// </summary>
        protected virtual void DoGetRelatedInformationItems(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();
            response.SetResponseDataValue("Company", this.DocumentEditor.RelatedCompanyItemGuid);
            response.SetResponseDataValue("Patient", this.DocumentEditor.RelatedPatientItemGuid);
            response.SetResponseDataValue("Device", this.DocumentEditor.RelatedDeviceItemGuid);
            response.SetResponseDataValue("Job", this.DocumentEditor.RelatedJobItemGuid);
            response.SetResponseDataValue("Group", this.DocumentEditor.RelatedGroupItemGuid);
            response.SetResponseDataValue("ContentDefinition", this.DocumentEditor.RelatedContentDefinitionItemGuid);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Only creates the editor and does not wire it. Clearing the flag makes the next
        /// DoInitialise copy Language and ID and attach the event handlers to the new instance.
        /// </summary>
        protected virtual void EnsureDocumentEditorInstanceCreated()
        {
            if (this.DocumentEditor == null)
            {
                this.CreateDocumentEditorInstance();
				this.documentEditorInstanceInitialsed = false;
			}
		}

		/// <summary>
		/// CanClose is checked here with the fixed scope "Plugin", whereas GetStatus passes the
		/// host's "CloseScope".
		/// </summary>
		private void DoGetPluginNavigationLayoutOptions(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("CanClose", this.DocumentEditor.CheckCanClose("Plugin"));
            response.SetResponseDataValue("PadAfter", this.DocumentEditor.PadNavigationItemAfter);
            response.SetResponseDataValue("PadBefore", this.DocumentEditor.PadNavigationItemBefore);
            response.SetResponseDataValue("LeftArrow", this.DocumentEditor.ArrowBeforeNavigationItem);
            response.SetResponseDataValue("RightArrow", this.DocumentEditor.ArrowAfterNavigationItem);
            response.SetResponseDataValue("Icon", this.DocumentEditor.Icon);
            response.SetResponseDataValue("ShowValidationIcon", this.DocumentEditor.ShowValidationIcon);
            response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// IsActive, IsInitialised and UseExplicitDirtyCheck are always returned, and each Check*
        /// flag the host sets adds its own keys. For example, CheckCanSave with SaveAs true adds
        /// "CanSave" from CheckCanSaveAs. Without an editor only IsInitialised = false is returned,
        /// with Failure.
        /// </summary>
        protected virtual void DoGetStatus(IDSPluginAction action, IDSPluginActionResponse response)
        {
            if (this.DocumentEditor != null)
            {
                response.SetResponseDataValue("IsActive", this.DocumentEditor.IsActive);
                response.SetResponseDataValue("IsInitialised", this.DocumentEditor.IsInitialisedPlugin);
                response.SetResponseDataValue("UseExplicitDirtyCheck", this.DocumentEditor.UseExplicitDirtyCheck);

                if ((bool)action.GetActionDataValue("CheckEditorValidity", false))
                {
                    this.StatusCheckEditorValidity(action, response);
                }

                if ((bool)action.GetActionDataValue("CheckJobValidity", false))
                {
                    response.SetResponseDataValue("JobValidity", this.DocumentEditor.JobDataValid());
                }

                if ((bool)action.GetActionDataValue("CheckDataValidity", false))
                {
                    this.StatusCheckDataValidity(action, response);
                }

                // Both branches write the same "CanSave" key, so the host reads one key whichever
                // save mode it asked about.
                if ((bool)action.GetActionDataValue("CheckCanSave", false))
                {
                    bool saveAs = (bool)action.GetActionDataValue("SaveAs", false);
                    if (saveAs)
                    {
                        this.StatusCheckCanSaveAs(action, response);
                    }
                    else
                    {
                        this.StatusCheckCanSave(action, response);
                    }
                }

                if ((bool)action.GetActionDataValue("CheckCanSign", false))
                {
                    this.StatusCheckCanSign(action, response);
                }

                if ((bool)action.GetActionDataValue("CheckCanClose", false))
                {
                    this.StatusCheckCanClose(action, response);
                }

                if ((bool)action.GetActionDataValue("CheckEditorAvailability", false))
                {
                    this.StatusCheckEditorAvailability(action, response);
                }

                if ((bool)action.GetActionDataValue("CheckDirtyExplicit", false))
                {
                    this.StatusCheckEditorIsDirtyExplicit(action, response);
                }

                if ((bool)action.GetActionDataValue("CheckWhetherDirtyIndicatorShown", false))
                {
                    this.StatusCheckWhetherDirtyIndicatorShown(action, response);
                }

                if ((bool)action.GetActionDataValue("CheckStatusBarSuppressed", false))
                {
                    response.SetResponseDataValue("SuppressStatusBar", this.SuppressStatusBar);
                }

                if ((bool)action.GetActionDataValue("CheckDataLocked", false))
                {
                    response.SetResponseDataValue("DataLockedByAnotherClient", this.DocumentEditor.DataLockedByAnotherClient);
                    response.SetResponseDataValue("CustomLockUserMessage", this.DocumentEditor.CustomLockUserMessage);
                }

                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.SetResponseDataValue("IsInitialised", false);
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Reports the editor's explicit dirty flag, which GetStatus requests through
        /// CheckDirtyExplicit.
        /// </summary>
        private void StatusCheckEditorIsDirtyExplicit(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("IsDirtyExplicit", this.DocumentEditor.IsDirtyExplicit);
        }

        /// <summary>
        /// Overridable so a subclass can change what is reported under "ShowDirtyIndicator".
        /// </summary>
        protected virtual void StatusCheckWhetherDirtyIndicatorShown(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("ShowDirtyIndicator", this.DocumentEditor.ShowDirtyIndicator);
        }

        /// <summary>
        /// Returns the two values that DoSetAvailability writes.
        /// </summary>
        private void StatusCheckEditorAvailability(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("EditorAvailable", this.DocumentEditor.EditorAvailable);
            response.SetResponseDataValue("EditorEnabled", this.DocumentEditor.EditorEnabled);
        }

        /// <summary>
        /// The host's "CloseScope" string, empty if absent, is passed to the editor's close check.
        /// </summary>
        private void StatusCheckCanClose(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string closeScope = action.GetActionDataValue("CloseScope", "") as string;
            bool canClose = this.DocumentEditor.CheckCanClose(closeScope);
            response.SetResponseDataValue("CanClose", canClose);
        }

        private void StatusCheckCanSave(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string saveScope = action.GetActionDataValue("SaveScope", "") as string;
            bool canSave = this.DocumentEditor.CheckCanSave(saveScope);
            response.SetResponseDataValue("CanSave", canSave);
        }

        private void StatusCheckCanSaveAs(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string saveScope = action.GetActionDataValue("SaveScope", "") as string;
            bool canSave = this.DocumentEditor.CheckCanSaveAs(saveScope);
            response.SetResponseDataValue("CanSave", canSave);
        }

        /// <summary>
        /// Signing eligibility is asked with the "SaveScope" value. There is no separate sign-scope
        /// key.
        /// </summary>
        private void StatusCheckCanSign(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string saveScope = action.GetActionDataValue("SaveScope", "") as string;
            bool canSign = this.DocumentEditor.CheckCanSign(saveScope);
            response.SetResponseDataValue("CanSign", canSign);
        }

        /// <summary>
        /// Each guid in "ItemGuidsToValidate" is looked up in the editor's InformationManager, and
        /// guids it does not return are skipped. When the list is absent an empty item list is
        /// validated. ValidateForSaveAs is raised only around the CheckDataValid call and then set
        /// back to false.
        /// </summary>
        private void StatusCheckDataValidity(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IList<IInformationItem> itemsToCheck = new List<IInformationItem>();
            // The explicit cast requires the value to be an IList<Guid>. A missing key casts null,
            // which the next check handles.
            IList<Guid> guidsToCheck = (IList<Guid>)action.GetActionDataValue("ItemGuidsToValidate", null);
            if (guidsToCheck != null)
            {
                foreach (Guid itemToValidate in guidsToCheck)
                {
                    IInformationItem item = this.DocumentEditor.InformationManager.GetItem(itemToValidate);
                    if (item != null)
                    {
                        itemsToCheck.Add(item);
                    }
                }
            }

            IUserMessages messages = action.GetActionDataValue("UserMessages", null) as IUserMessages;
            bool quickCheck = (bool)action.GetActionDataValue("QuickCheck", false);
            bool validateForSaveAs = (bool)action.GetActionDataValue("ValidateForSaveAs", false);
            this.DocumentEditor.ValidateForSaveAs = validateForSaveAs;
            response.SetResponseDataValue("DataValidity", this.DocumentEditor.CheckDataValid(itemsToCheck, messages, quickCheck));
            this.DocumentEditor.ValidateForSaveAs = false;
        }

        /// <summary>
        /// Validates everything the editor owns by appending the items from
        /// OwnedInformationItemsSuppressingChildren to the list returned by OwnedInformationItems.
        /// The result is written under "EditorValidity" rather than "DataValidity".
        /// ValidateForSaveAs is handled as in StatusCheckDataValidity.
        /// </summary>
        private void StatusCheckEditorValidity(IDSPluginAction action, IDSPluginActionResponse response)
        {
            OBLogger.WriteOBLog("Check Data Valid", this.DocumentEditor.EditorName + " Automatically validating Editor's owned items.", -1);
            IList<IInformationItem> itemsToCheck = this.DocumentEditor.OwnedInformationItems;
            foreach (IInformationItem item in this.DocumentEditor.OwnedInformationItemsSuppressingChildren)
            {
                itemsToCheck.Add(item);
            }

            IUserMessages messages = action.GetActionDataValue("UserMessages", null) as IUserMessages;
            bool quickCheck = (bool)action.GetActionDataValue("QuickCheck", false);
            bool validateForSaveAs = (bool)action.GetActionDataValue("ValidateForSaveAs", false);
            this.DocumentEditor.ValidateForSaveAs = validateForSaveAs;
            response.SetResponseDataValue("EditorValidity", this.DocumentEditor.CheckDataValid(itemsToCheck, messages, quickCheck));
            this.DocumentEditor.ValidateForSaveAs = false;
        }

        /// <summary>
        /// The plugin that was active before is passed to the editor, or null when absent or not an
        /// IDSPlugin. The editor's answer becomes the result.
        /// </summary>
        protected virtual void DoSetActive(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IDSPlugin previouslyActive = action.GetActionDataValue("PreviouslyActive", null) as IDSPlugin;
            if (this.DocumentEditor.SetActive(previouslyActive))
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Passes the plugin about to become active, or null, and maps the editor's answer onto
        /// Success or Failure.
        /// </summary>
        protected virtual void DoSetInactive(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IDSPlugin nextActive = action.GetActionDataValue("NextActive", null) as IDSPlugin;
            if (this.DocumentEditor.SetInactive(nextActive))
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
            }
            else
            {
                response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Runs in three stages: create the editor if missing, wire it once, then configure and
        /// initialise it when forced or not yet initialised. A second Initialise without
        /// ForceInitialisation reports AlreadyInitialised = true, reconfigures nothing and returns
        /// Success.
        /// </summary>
        protected virtual void DoInitialise(IDSPluginAction action, IDSPluginActionResponse response)
        {
            MELTAZA.ELNOREN.Plugins.ActionResult result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;

            if (this.DocumentEditor == null)
            {
                this.CreateDocumentEditorInstance();
				this.documentEditorInstanceInitialsed = false;
				// CreateDocumentEditorInstance is expected to assign DocumentEditor. If it leaves
				// it null, initialisation stops here with an exception.
				if (this.DocumentEditor == null)
                {
                    throw new MELTAZA.ELNOREN.Plugins.PluginFunctionalityException("CreateDocumentEditorInstance() did not correctly create an instance of the target Document Editor type.",
                        action);
                }
            }

            if (!this.documentEditorInstanceInitialsed)
            {
                this.DocumentEditor.LanguageOB = this.Language;
                this.DocumentEditor.ID = this.ID;
                this.DocumentEditor.ActionOccurred += DocumentEditor_ActionOccurred;
                this.DocumentEditor.RequestBroadcast += DocumentEditor_RequestBroadcast;
                this.DocumentEditor.RequestBroadcastToAppInfoPlugins += DocumentEditor_RequestBroadcastToAppInfoPlugins;
                this.DocumentEditor.PropertyChanged += DocumentEditor_PropertyChanged;
                this.documentEditorInstanceInitialsed = true;
            }

            bool forceInitialisation = (bool)action.GetActionDataValue("ForceInitialisation", false);
            // The value is captured before configuration, so it reflects the editor's state before
            // this call. After a forced re-initialisation it reads true.
            response.SetResponseDataValue("AlreadyInitialised", this.DocumentEditor.IsInitialisedPlugin);
            if (forceInitialisation || !this.DocumentEditor.IsInitialisedPlugin)
            {
                // The InformationManager is the one value Initialise cannot do without. A missing
                // value or one of the wrong type throws instead of returning Failure.
                IInformationManager informationManager = action.GetActionDataValue("InformationManager") as IInformationManager;
                if (informationManager == null)
                {
                    throw new MELTAZA.ELNOREN.Plugins.PluginFunctionalityException("Error retrieving 'InformationManager' data value from Initialise action.",
                        action);
                }

                this.DocumentEditor.InformationManager = informationManager;

                // The authoriser and task pane manager are assigned even when the as casts yield
                // null.
                this.DocumentEditor.Authoriser = action.GetActionDataValue("Authoriser", null) as IOBAuth;
                IOBTaskPaneManager taskPaneManager = action.GetActionDataValue("TaskPaneManager") as IOBTaskPaneManager;
                this.DocumentEditor.TaskPaneManager = taskPaneManager;
                this.DocumentEditor.IsPrintMode = (bool)action.GetActionDataValue("IsPrintMode", false);
                // "IsEvvoDorUser" defaults to true when absent, while "IsPrintMode" defaults to
                // false.
                this.DocumentEditor.IsEvvoDorUser = (bool)action.GetActionDataValue("IsEvvoDorUser", true);
                // The existing handler is the fallback here, so a handler set earlier through
                // SetTranslationHandler survives an Initialise that omits the key.
                this.DocumentEditor.ProvidedTranslationHandler = (ITranslationsBindableWrapper)action.GetActionDataValue("TranslationHandler", this.DocumentEditor.ProvidedTranslationHandler);

                // Only the value "List" changes anything, turning HideWhenInactive off. A missing
                // key defaults to "Container" and leaves the editor as it is.
                string hostType = action.GetActionDataValue("ControlHostType", "Container") as string;
                if (hostType == "List")
                {
                    this.DocumentEditor.HideWhenInactive = false;
                }

                // The order matters: translation handling and the subclass hook run while the
                // editor is configured but not yet initialised, and the editor's own Initialise
                // comes last. Whatever DoAdditionalInitialisation returns becomes the response
                // Result.
                this.InitialiseTranslationHandling();

                result = this.DoAdditionalInitialisation(action, result);

                this.DocumentEditor.Initialise();
             }
             response.Result = result;
        }

        /// <summary>
        /// Hook for subclasses, which receive the result so far and return it possibly changed. The
        /// default returns it unchanged.
        /// </summary>
        protected virtual MELTAZA.ELNOREN.Plugins.ActionResult DoAdditionalInitialisation(IDSPluginAction action, MELTAZA.ELNOREN.Plugins.ActionResult currentResult)
        {
            return currentResult;
        }

        /// <summary>
        /// Implementations must assign DocumentEditor. DoInitialise checks for this, but
        /// EnsureDocumentEditorInstanceCreated does not.
        /// </summary>
        protected abstract void CreateDocumentEditorInstance();

        /// <summary>
        /// Re-raises only the editor's DisplayName and GroupDisplayName changes, because the
        /// plugin's properties of those names read through to the editor. Other property changes
        /// are ignored.
        /// </summary>
        private void DocumentEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayName")
            {
                this.OnPropertyChanged("DisplayName");
            }
            else if (e.PropertyName == "GroupDisplayName")
            {
                this.OnPropertyChanged("GroupDisplayName");
            }
        }

        /// <summary>
        /// Passes editor-originated actions straight to the plugin's own ActionOccurred path
        /// unchanged.
        /// </summary>
        private void DocumentEditor_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            this.OnActionOccurred(e);
        }

        private void DocumentEditor_RequestBroadcast(object sender, DSPluginActionEventArgs e)
        {
            this.RequestBroadcast(e.Action);
        }

        /// <summary>
        /// Routes to the "AppInfo" target type instead of "Current".
        /// </summary>
        private void DocumentEditor_RequestBroadcastToAppInfoPlugins(object sender, DSPluginActionEventArgs e)
        {
            this.RequestBroadcast("AppInfo", e.Action);
        }

        /// <summary>
        /// Shorthand for broadcasting to the "Current" target type.
        /// </summary>
        protected IDSPluginActionResponse RequestBroadcast(IDSPluginAction action)
        {
            return this.RequestBroadcast("Current", action);
        }

        /// <summary>
        /// Wraps the action in a "RequestBroadcast" action carrying the action and its target type,
        /// and raises it through OnActionOccurred. The response read afterwards is whatever the
        /// handling has placed on the wrapper by the time OnActionOccurred returns. That response
        /// is also copied onto the inner action, so callers holding either object see the same
        /// result.
        /// </summary>
        protected IDSPluginActionResponse RequestBroadcast(string targetPluginsType, IDSPluginAction action)
        {
            IDSPluginAction broadcast = this.CreatePluginAction("RequestBroadcast");
            broadcast.SetActionDataValue("Action", action);
            broadcast.SetActionDataValue("TargetPluginsType", targetPluginsType);
            this.OnActionOccurred(new DSPluginActionEventArgs(broadcast));
            action.Response = broadcast.Response;
            return broadcast.Response;
        }

        /// <summary>
        /// Like RequestBroadcast, this raises a request action and reads its response once
        /// OnActionOccurred returns, but it returns only the Result.
        /// </summary>
        protected virtual MELTAZA.ELNOREN.Plugins.ActionResult ShowDeviceSelector()
        {
            IDSPluginAction showDeviceSelector = this.CreatePluginAction("RequestShowDeviceSelector");
            this.OnActionOccurred(new DSPluginActionEventArgs(showDeviceSelector));
            return showDeviceSelector.Response.Result;
        }

        /// <summary>
        /// The control is taken from the overridable GetDocumentEditorInstance rather than the
        /// DocumentEditor property.
        /// </summary>
        protected virtual void DoGetControl(IDSPluginAction action, IDSPluginActionResponse response)
        {
			response.SetResponseDataValue("Control", this.GetDocumentEditorInstance());
			response.Result = MELTAZA.ELNOREN.Plugins.ActionResult.Success;
        }

        /// <summary>
        /// Reads through to the editor and is an empty string before one exists. Changes reach
        /// listeners through DocumentEditor_PropertyChanged.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (this.DocumentEditor != null)
                {
                    return this.DocumentEditor.DisplayName;
                }
                return "";
            }
        }

        /// <summary>
        /// The plugin's Name is the editor's EditorName, or an empty string when there is no
        /// editor.
        /// </summary>
        public override string Name
        {
            get
            {
                if (this.DocumentEditor != null)
                {
                    return this.DocumentEditor.EditorName;
                }
                return "";
            }
        }

        /// <summary>
        /// Reads through to the editor. Its changes are relayed by DocumentEditor_PropertyChanged
        /// like DisplayName.
        /// </summary>
        public override string GroupDisplayName
        {
            get
            {
                if (this.DocumentEditor != null)
                {
                    return this.DocumentEditor.GroupDisplayName;
                }
                return "";
            }
        }

        /// <summary>
        /// Unlike the other name properties, the fallback here is the fixed group
        /// "DocumentEditorGroup" rather than an empty string.
        /// </summary>
        public override string GroupName
        {
            get
            {
                if (this.DocumentEditor != null)
                {
                    return this.DocumentEditor.GroupName;
                }
                return "DocumentEditorGroup";
            }
        }

        /// <summary>
        /// A constant here, not taken from the editor.
        /// </summary>
        public override double GroupIndex
        {
            get
            {
                return 100;
            }
        }
    }
}
