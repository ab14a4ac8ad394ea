/*
 * Turns named plugin actions into calls on a home document editor that the plugin creates, and
 * writes the outcome back into the action's response. Do always lets the base class try an action
 * first and only looks at the action type when the base reports NotHandled. Handlers that never
 * set Result leave the response as NotHandled. The DocumentEditor from the base class and the
 * ApplicationInformationPluginManager property are the shared state. The manager can arrive before
 * or after the editor exists: creation copies the current value in, and a later set action pushes
 * the new value onto an existing editor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms.Controls.WPF;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Plugin whose editor is a StandardHomeDocumentEditor; most handlers cast DocumentEditor to
	/// that type or to HomeDocumentEditor and call one method on it.
	/// </summary>
	public class HomeDocumentEditorPlugin : DocumentEditorPlugin
	{
		/// <summary>
		/// Copies the manager held at this moment into the new editor, so a manager set before
		/// creation is not lost. Later changes go through DoSetApplicationInformationPluginManager.
		/// </summary>
		protected override void CreateDocumentEditorInstance() {
			DocumentEditor = new StandardHomeDocumentEditor() { ApplicationInformationPluginManager = this.ApplicationInformationPluginManager };
			DocumentEditor.AllowDrop = true;
		}

		public override double PluginIndex {
			get { return -100d; }
		}
		public override double GroupIndex {
			get { return -100d; }
		}
		public override string GroupName {
			get { return "HomeGroup"; }
		}

		/// <summary>
		/// Filled by the SetApplicationInformationPluginManager action and handed out by
		/// RequestAppInfoPluginManager; it stays null until that action runs.
		/// </summary>
		protected ApplicationInformationPluginManager ApplicationInformationPluginManager { get; set; }

		/// <summary>
		/// An action type not in the switch, or one the base already handled, returns the base
		/// response unchanged. Some action names differ from their handlers: for example,
		/// "AddDevice" goes to DoCreateDevice and "Reminder" goes to DoEnableReminder.
		/// </summary>
		protected override IDSPluginActionResponse Do(IDSPluginAction action) {
			IDSPluginActionResponse response = base.Do(action);

			if (response.Result == ActionResult.NotHandled) {
				switch (action.ActionType) {
					case "SetApplicationInformationPluginManager":
						DoSetApplicationInformationPluginManager(action, response);
						break;
					case "SelectItem":
						DoSelectItem(action, response);
						break;
					case "RefreshLists":
						DoRefreshLists(action, response);
						break;
					case "RefreshItem":
						DoRefreshItem(action, response);
						break;
					case "RepopulateGroups":
						DoRepopulateGroups(action, response);
						break;
					case "RepopulateCompanies":
						DoRepopulateCompanies(action, response);
						break;
					case "CheckUnattachedDevices":
						DoCheckUnattachedDevices(action, response);
						break;
					case "RemoveUnattachedDevices":
						DoRemoveUnattachedDevices(action, response);
						break;
					case "RefreshHomeCompanySelection":
						DoRefreshHomeCompanySelection(action, response);
						break;
					case "AddDevice":
						DoCreateDevice(action, response);
						break;
					case "RequestPatientsForMailing":
						DoGetPatientsForMailing(action, response);
						break;
					case "Reminder":
						DoEnableReminder(action, response);
						break;
					case "MainWindowLoaded":
						DoMainWindowLoaded(action, response);
						break;
					case "SelectHomeCompanyItem":
						DoSelectHomeCompanyItem(action, response);
						break;
					case "AddJob":
						DoCreateJob(action, response);
						break;
					case "AddPatient":
						DoCreatePatient(action, response);
						break;
					case "AddCompany":
						DoCreateCompany(action, response);
						break;
					case "AddGroup":
						DoCreateGroup(action, response);
						break;
					case "ViewCalendar":
						DoViewCalendar(action, response);
						break;
					case "LaunchQuickCreate":
						DoLaunchQuickCreate(action, response);
						break;
					case "RequestAppInfoPluginManager":
						DoRequestAppInfoPluginManager(action, response);
						break;
					default:
						break;
				}
			}

			return response;
		}

		/// <summary>
		/// Uses an unchecked as-cast and does not touch the response, so the result stays
		/// NotHandled.
		/// </summary>
		private void DoMainWindowLoaded(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as StandardHomeDocumentEditor;
			edtr.MainWindowLoaded();
		}

		/// <summary>
		/// Chooses the creation path from PatientGUID. A non-empty patient goes to
		/// PluginRequestAddDevice. A missing PatientGUID defaults to Guid.Empty and takes the
		/// AddDevice path, which uses SelectedDevice, the short display name and the parameter
		/// list.
		/// </summary>
		private void DoCreateDevice(IDSPluginAction action, IDSPluginActionResponse response) {
			Guid patientGuid = (Guid)action.GetActionDataValue("PatientGUID", Guid.Empty);
			string selectedDevice = action.GetActionDataValue("SelectedDevice") as string;
			string desc = action.GetActionDataValue("DeviceTypeDisplayName") as string;
			string shortDesc = action.GetActionDataValue("DeviceTypeShortDisplayName") as string;
			IList<string> parameters = action.GetActionDataValue("DeviceTypeParameters", null) as IList<string>;

			Guid newDeviceGuid = Guid.Empty;
			if (patientGuid != Guid.Empty) {
				newDeviceGuid = ((StandardHomeDocumentEditor)DocumentEditor).PluginRequestAddDevice(patientGuid);
			}
			else {
				newDeviceGuid = ((StandardHomeDocumentEditor)DocumentEditor).AddDevice(selectedDevice, shortDesc, parameters).Guid;
			}

			// Only a non-empty new GUID marks the response OK and returns it as DeviceGUID.
			// Otherwise the result stays NotHandled.
			if (newDeviceGuid != Guid.Empty) {
				response.Result = ActionResult.OK;
				response.ResponseDetail = "Device created: " + newDeviceGuid.ToString();
				response.SetResponseDataValue("DeviceGUID", newDeviceGuid);
			}
		}

		/// <summary>
		/// Needs ItemGuid. If it is missing or empty, the response reports
		/// RequiredParameterNotFound instead of calling the editor.
		/// </summary>
		private void DoRefreshItem(IDSPluginAction action, IDSPluginActionResponse response) {
			Guid selectGUID = (Guid)action.GetActionDataValue("ItemGuid", Guid.Empty);
			if (selectGUID != Guid.Empty) {
				var edtr = DocumentEditor as StandardHomeDocumentEditor;
				edtr.RefreshItem(selectGUID);

				response.Result = ActionResult.OK;
			}
			else {
				response.Result = ActionResult.RequiredParameterNotFound;
				response.ResponseDetail = "No ItemGuid provided";
			}
		}

		private void DoRefreshLists(IDSPluginAction action, IDSPluginActionResponse response) {			
			var edtr = DocumentEditor as StandardHomeDocumentEditor;
			edtr.RefreshLists();
		}

		/// <summary>
		/// These wrappers cast to HomeDocumentEditor without a null check and set no result.
		/// </summary>
		private void DoRepopulateGroups(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as HomeDocumentEditor;
			edtr.RepopulateGroups();
		}

		private void DoRepopulateCompanies(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as HomeDocumentEditor;
			edtr.RepopulateCompanies();
		}

		private void DoRemoveUnattachedDevices(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as HomeDocumentEditor;
			edtr.RemoveUnattachedDevices();
		}

		private void DoCheckUnattachedDevices(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as HomeDocumentEditor;
			edtr.CheckUnattachedDevices();
		}

		/// <summary>
		/// Passes the whole action, so the editor reads whatever parameters it needs from it.
		/// </summary>
		private void DoGetPatientsForMailing(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as HomeDocumentEditor;
			edtr.RetrievePatientsForMailing(action);
		}

		private void DoRefreshHomeCompanySelection(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as HomeDocumentEditor;
			edtr.RefreshHomeCompanySelection();
		}

		/// <summary>
		/// Skips the call when the editor is not a HomeDocumentEditor, and leaves the response
		/// untouched either way.
		/// </summary>
		private void DoEnableReminder(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as HomeDocumentEditor;
			if (edtr != null)
				edtr.EnableReminder(action);
		}

		private void DoSelectHomeCompanyItem(IDSPluginAction action, IDSPluginActionResponse response) {
			var edtr = DocumentEditor as StandardHomeDocumentEditor;
			if (edtr != null)
				edtr.SelectHomeCompany();
		}

		/// <summary>
		/// ForceReselect defaults to false. An empty ItemGuid leaves the response as NotHandled,
		/// whereas DoRefreshItem reports RequiredParameterNotFound in that case. A selection
		/// attempt sets OK or Failed from the editor's bool.
		/// </summary>
		private void DoSelectItem(IDSPluginAction action, IDSPluginActionResponse response) {
			Guid selectGUID = (Guid)action.GetActionDataValue("ItemGuid", Guid.Empty);
			bool forceReSelect = (bool)action.GetActionDataValue("ForceReselect", false);
			if (selectGUID != Guid.Empty) {
				var success = ((StandardHomeDocumentEditor)DocumentEditor).SelectItem(selectGUID, forceReSelect);
				if (success) {
					response.Result = ActionResult.OK;
				}
				else {
					response.Result = ActionResult.Failed;
				}
			}
		}

		/// <summary>
		/// If the value is missing or of another type, the as-cast yields null and clears the
		/// stored manager. The value is pushed to the editor only if the editor already exists;
		/// otherwise creation picks it up.
		/// </summary>
		private void DoSetApplicationInformationPluginManager(IDSPluginAction action, IDSPluginActionResponse response) {
			ApplicationInformationPluginManager = action.GetActionDataValue("ApplicationInformationPluginManager", null) as ApplicationInformationPluginManager;
			if (DocumentEditor != null)
				((StandardHomeDocumentEditor)DocumentEditor).ApplicationInformationPluginManager = ApplicationInformationPluginManager;
		}

		/// <summary>
		/// UserExplicityAdded defaults to true. DeviceGUID is unboxed to Guid directly. The GUID
		/// returned by PluginRequestAddJob is reported under the key JobGUID.
		/// </summary>
		private void DoCreateJob(IDSPluginAction action, IDSPluginActionResponse response) {
			var UserExplicityAdded = action.GetActionDataValue("UserExplicityAdded", true);
			var DeviceGUID = action.GetActionDataValue("DeviceGUID");

			var newDeviceGuid = ((StandardHomeDocumentEditor)DocumentEditor).PluginRequestAddJob((Guid)DeviceGUID, (bool)UserExplicityAdded);
			if (newDeviceGuid != Guid.Empty) {
				response.Result = ActionResult.OK;
				response.ResponseDetail = "Job created: " + newDeviceGuid.ToString();
				response.SetResponseDataValue("JobGUID", newDeviceGuid);
			}
		}
		/// <summary>
		/// Acts only when CompanyGUID is non-empty. It reports OK and PatientGUID only when the
		/// editor returns a non-empty GUID.
		/// </summary>
		private void DoCreatePatient(IDSPluginAction action, IDSPluginActionResponse response) {
			Guid CompanyGUID = (Guid)action.GetActionDataValue("CompanyGUID", Guid.Empty);
			if (CompanyGUID != Guid.Empty) {
				Guid newGuid = Guid.Empty;
				newGuid = ((StandardHomeDocumentEditor)DocumentEditor).PluginRequestAddPatient(CompanyGUID);

				if (newGuid != Guid.Empty) {
					response.Result = ActionResult.OK;
					response.ResponseDetail = "Patient created: " + newGuid.ToString();
					response.SetResponseDataValue("PatientGUID", newGuid);
				}
			}
		}

		/// <summary>
		/// Company, group, calendar and quick-create requests set no result, so the caller sees
		/// NotHandled.
		/// </summary>
		private void DoCreateCompany(IDSPluginAction action, IDSPluginActionResponse response) {
			((StandardHomeDocumentEditor)DocumentEditor).PluginRequestAddCompany();
		}
		private void DoCreateGroup(IDSPluginAction action, IDSPluginActionResponse response) {
			((StandardHomeDocumentEditor)DocumentEditor).PluginRequestAddGroup();
		}
		private void DoViewCalendar(IDSPluginAction action, IDSPluginActionResponse response) {
			((StandardHomeDocumentEditor)DocumentEditor).PluginRequestViewCalendar();
		}

		private void DoLaunchQuickCreate(IDSPluginAction action, IDSPluginActionResponse response) {
			((StandardHomeDocumentEditor)DocumentEditor).PluginRequestQuickCreate();
		}

		/// <summary>
		/// Returns the stored manager under the key "AppInfoPluginManager", which is not the key
		/// the set action reads. The result is Failed while no manager has been set.
		/// </summary>
		private void DoRequestAppInfoPluginManager(IDSPluginAction action, IDSPluginActionResponse response) {
			if (ApplicationInformationPluginManager != null) {
				response.Result = ActionResult.OK;
				response.SetResponseDataValue("AppInfoPluginManager", ApplicationInformationPluginManager);
			}
			else
				response.Result = ActionResult.Failed;
		}
	}
}
