/*
 * Adapts a NoteEditor to the plugin action system. The base DocumentEditorPlugin handles an
 * incoming action first, and Do only sends the action to one of the note handlers here when the
 * base reports DidNotPerform. Each handler first calls EnsureDocumentEditorInstanceCreated, then
 * casts the shared DocumentEditor to NoteEditor. It then reads or writes one editor property or
 * calls one editor operation, and fills the response passed in with a result, detail or data
 * values.
 */
using MELTAZA.ELNOREN.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Editors
{
    public class NoteEditorPlugin : DocumentEditorPlugin
    {
        /// <summary>
        /// creates the note editor instance used by this plugin
        /// </summary>
        protected override void CreateDocumentEditorInstance()
        {
            // Every handler below casts DocumentEditor to NoteEditor, so assigning any other
            // editor type here would make each handler throw InvalidCastException.
            DocumentEditor = new NoteEditor();
        }

        /// <summary>
        /// plugin index used for ordering
        /// </summary>
        public override double PluginIndex
        {
            // A fixed value that does not depend on any editor state.
            get { return 0; }
        }

        /// <summary>
        /// action processing method for dealing with plugin actions
        /// </summary>
        /// <param name="action">action to perform</param>
        /// <returns>response</returns>
        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            // The base class gets the first chance at every action, so an action type it already
            // performs never reaches the note handlers below.
            IDSPluginActionResponse response = base.Do(action);

            // The note handlers run only when the base left the action unperformed.
            if (response.Result == ActionResult.DidNotPerform)
            {
                // Action types are matched as exact, case-sensitive strings. An unknown type
                // matches no case, and the response keeps the DidNotPerform result from the base.
                switch (action.ActionType)
                {
                    case "SetCurrentNote":
                        DoSetCurrentNote(action, response);
                        break;
                    case "GetCurrentNote":
                        DoGetCurrentNote(action, response);
                        break;
                    case "SignNote":
                        DoSignNote(action, response);
                        break;
                    case "GetNoteOwner":
                        DoGetNoteOwner(action, response);
                        break;
                    case "DeleteUnsignedNoteVersion":
                        DoDeleteUnsignedNoteVersion(action, response);
                        break;
                    case "SetAvailableNoteCategories":
                        DoSetAvailableNoteCategories(action, response);
                        break;
                    case "ForceShowAttachments":
                        DoForceShowAttachments(action, response);
                        break;
                }
            }

            return response;
        }

        /// <summary>
        /// Like the other handlers this calls EnsureDocumentEditorInstanceCreated before setting
        /// the property.
        /// </summary>
        private void DoForceShowAttachments(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();

            // A missing "ForceShow" value defaults to false, so an action sent without data turns
            // forced showing off. A value that is not a boxed bool throws when it is unboxed.
            bool toForceShow = (bool)action.GetActionDataValue("ForceShow", false);

            ((NoteEditor)DocumentEditor).ForceShowAttachments = toForceShow;
            
            // Always reports Performed, because setting the property has no failure path here.
            response.Result = ActionResult.Performed;
        }

        private void DoDeleteUnsignedNoteVersion(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();

            // The editor's boolean result alone decides between Performed and Failed.
            if(((NoteEditor)DocumentEditor).DeleteUnsignedNoteVersion())
            {
                response.Result = ActionResult.Performed;
            }
            else
            {
                response.Result = ActionResult.Failed;

                // The detail text is set only when no note GUID is set. Any other failure returns
                // Failed and leaves ResponseDetail as the base left it.
                if(((NoteEditor)DocumentEditor).RelatedNoteItemGuid == Guid.Empty)
                {
                    response.ResponseDetail = "No related note set for editor.";
                }
            }
        }

        private void DoSignNote(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();

            // Follows the same pattern as the delete handler: the boolean from SignNote picks
            // Performed or Failed.
            if(((NoteEditor)DocumentEditor).SignNote())
            {
                response.Result = ActionResult.Performed;
            }
            else
            {
                response.Result = ActionResult.Failed;

                // An empty GUID is the only failure cause that gets an explanation here.
                if(((NoteEditor)DocumentEditor).RelatedNoteItemGuid == Guid.Empty)
                {
                    response.ResponseDetail = "No related note set for editor.";
                }
            }
        }

        /// <summary>
        /// sets the current note for the editor from the provided note GUID
        /// </summary>
        /// <param name="action">action details</param>
        /// <param name="response">response to populate</param>
        private void DoSetCurrentNote(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();

            // A missing "NoteGuid" defaults to Guid.Empty, which clears the related note. Later
            // sign or delete failures then report "No related note set for editor." A value that
            // is not a Guid throws when it is unboxed.
            Guid provideNoteGuid = (Guid)action.GetActionDataValue("NoteGuid", Guid.Empty);
            
            ((NoteEditor)DocumentEditor).RelatedNoteItemGuid = provideNoteGuid;

            response.Result = ActionResult.Performed;
        }

        private void DoSetAvailableNoteCategories(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // All three category lists are overwritten on every call. An action that supplies only
            // "GeneralCategories" sets the device and job lists to null. Each supplied value must
            // implement IList<CategoryWrapper>, or the cast throws.
            EnsureDocumentEditorInstanceCreated();

            ((NoteEditor)DocumentEditor).ProvidedGeneralCategories = (IList<CategoryWrapper>)action.GetActionDataValue("GeneralCategories", null);
            ((NoteEditor)DocumentEditor).ProvidedDeviceCategories = (IList<CategoryWrapper>)action.GetActionDataValue("DeviceCategories", null);
            ((NoteEditor)DocumentEditor).ProvidedJobCategories = (IList<CategoryWrapper>)action.GetActionDataValue("JobCategories", null);

            response.Result = ActionResult.Performed;
        }

        /// <summary>
        /// gets the current note being displayed
        /// also returns some additional information about the note that may be helpful
        /// </summary>
        /// <param name="action">action details</param>
        /// <param name="response">response to populate</param>
        private void DoGetCurrentNote(IDSPluginAction action, IDSPluginActionResponse response)
        {
            EnsureDocumentEditorInstanceCreated();

            // Returns five values read from the editor at the moment of the call, even when no
            // note has been set.
            response.SetResponseDataValue("NoteGuid", ((NoteEditor)DocumentEditor).RelatedNoteItemGuid);
            response.SetResponseDataValue("HasUnsignedVersion", ((NoteEditor)DocumentEditor).NoteHasUnsignedVersion);
            response.SetResponseDataValue("InitialCreationDate", ((NoteEditor)DocumentEditor).InitialNoteCreationDate);
            response.SetResponseDataValue("HasAttachments", ((NoteEditor)DocumentEditor).HasAttachments);
            // IsShown is true only for Visibility.Visible, so both Hidden and Collapsed report
            // false.
            response.SetResponseDataValue("IsShown", ((NoteEditor)DocumentEditor).Visibility == System.Windows.Visibility.Visible);

            response.Result = ActionResult.Performed;
        }

        /// <summary>
        /// gets the note owner
        /// </summary>
        /// <param name="action">action details</param>
        /// <param name="response">response to populate</param>
        private void DoGetNoteOwner(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // This reads through BindableItem_NoteOwner and its InformationItem after creating
            // the editor; if no owner is loaded the action reports Failed.
            EnsureDocumentEditorInstanceCreated();

            var noteOwner = ((NoteEditor)DocumentEditor).BindableItem_NoteOwner;
            if (noteOwner == null || noteOwner.InformationItem == null)
            {
                response.Result = ActionResult.Failed;
                response.ResponseDetail = "No note owner loaded for editor.";
                return;
            }

            // Only the owner item's Guid is returned, not the owner object itself.
            response.SetResponseDataValue("NoteOwner", noteOwner.InformationItem.Guid);

            response.Result = ActionResult.Performed;
        }
    }
}
