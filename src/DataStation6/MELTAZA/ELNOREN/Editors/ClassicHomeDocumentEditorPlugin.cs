/*
 * Connects a home-screen document editor to the plugin action protocol.
 * CreateDocumentEditorInstance builds the editor, hands it the plugin's current
 * ApplicationInformationPluginManager and enables drop. Do lets the base class try each action
 * first. Only when the base reports NotHandled does it route the action type string to a handler,
 * which casts DocumentEditor and calls the matching editor method. Handlers that never set a
 * result leave the response at NotHandled, as the base returned it.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;

using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Editors
{
	public class ClassicHomeDocumentEditorPlugin : DocumentEditorPlugin
	{
		protected override void CreateDocumentEditorInstance()
		{
			// The editor gets whatever manager the property holds at this moment; later changes
			// reach it only through DoSetApplicationInformationPluginManager.
			DocumentEditor = new ClassicHomeDocumentEditor()
			{
				ApplicationInformationPluginManager = ApplicationInformationPluginManager
			};
			DocumentEditor.AllowDrop = true;
		}
		protected override IDSPluginActionResponse Do(IDSPluginAction action)
		{
			IDSPluginActionResponse response = base.Do(action);
			// Action types the switch does not list fall through, so the base response is returned
			// unchanged.
			if (response.Result == ActionResult.NotHandled)
			{
				switch (action.ActionType)
				{
					case "SetApplicationInformationPluginManager":
						DoSetApplicationInformationPluginManager(action, response);
						break;
					case "SelectItem":
						DoSelectItem(action, response);
						break;
					case "RefreshLists":
						DoRefreshLists(action, response);
						break;
					case "AddDevice":
						DoCreateDevice(action, response);
						break;
					case "RepopulateGroups":
						DoRepopulateGroups(action, response);
						break;
					case "RepopulateCompanies":
						DoRepopulateCompanies(action, response);
						break;
					case "RefreshHomeCompanySelection":
						DoRefreshHomeCompanySelection(action, response);
						break;
					case "MainWindowLoaded":
						DoMainWindowLoaded(action, response);
						break;
					case "CheckUnattachedDevices":
						DoCheckUnattachedDevices(action, response);
						break;
					case "RemoveUnattachedDevices":
						DoRemoveUnattachedDevices(action, response);
						break;
				}
			}
			return response;
		}
		private void DoMainWindowLoaded(IDSPluginAction action, IDSPluginActionResponse response)
		{
			((ClassicHomeDocumentEditor)DocumentEditor).MainWindowLoaded();
		}
		private void DoRemoveUnattachedDevices(IDSPluginAction action, IDSPluginActionResponse response)
		{
			((HomeDocumentEditor)DocumentEditor).RemoveUnattachedDevices();
		}
		private void DoCheckUnattachedDevices(IDSPluginAction action, IDSPluginActionResponse response)
		{
			((HomeDocumentEditor)DocumentEditor).CheckUnattachedDevices();
		}

		private void DoCreateDevice(IDSPluginAction action, IDSPluginActionResponse response)
		{
			// Without a PatientGUID entry this defaults to Guid.Empty, which selects the
			// current-patient path below; the cast expects a boxed Guid.
			Guid patientGuid = (Guid)action.GetActionDataValue("PatientGUID", Guid.Empty);
			string deviceGuidString = action.GetActionDataValue("SelectedDevice") as string;
			string deviceDisplayName = action.GetActionDataValue("DeviceTypeDisplayName") as string;
			string deviceShortDisplayName = action.GetActionDataValue("DeviceTypeShortDisplayName") as string;
			IList<string> deviceTypeParameters = action.GetActionDataValue("DeviceTypeParameters", null) as IList<string>;
			string documentType = action.GetActionDataValue("DocumentType", null) as string;

			IDevice newDevice = null;
			// A device is created only when no patient GUID is given. A non-empty GUID leaves
			// newDevice null, so the response stays NotHandled.
			if (patientGuid == Guid.Empty)
			{
				newDevice = ((ClassicHomeDocumentEditor)DocumentEditor).AddDeviceForCurrentPatient(deviceGuidString, deviceShortDisplayName, deviceTypeParameters, false, documentType);
			}

			// When a device is created, its Guid, read through IInformationItemFillable, is
			// reported twice: in the detail text and as the DeviceGUID data value.
			if (newDevice != null)
			{
				response.Result = ActionResult.Success;
				response.ResponseDetail = "Device created: " + (newDevice as IInformationItemFillable).Guid;
				response.SetResponseDataValue("DeviceGUID", (newDevice as IInformationItemFillable).Guid);
			}
		}

		private void DoRefreshLists(IDSPluginAction action, IDSPluginActionResponse response)
		{
			((HomeDocumentEditor)DocumentEditor).RefreshLists();
		}
		private void DoSelectItem(IDSPluginAction action, IDSPluginActionResponse response)
		{
			Guid iGuid = (Guid)action.GetActionDataValue("ItemGuid", Guid.Empty);
			// Defaults to false when absent; the unboxing cast expects a bool.
			bool forceReselect = (bool)action.GetActionDataValue("ForceReselect", false);
			// A missing or empty ItemGuid leaves the result at NotHandled. Otherwise Success or
			// Failure mirrors the bool that SelectItem returns.
			if (iGuid != Guid.Empty)
			{
				var selected = ((HomeDocumentEditor)DocumentEditor).SelectItem(iGuid, forceReselect);
				if (selected)
				{
					response.Result = ActionResult.Success;
				}
				else
				{
					response.Result = ActionResult.Failure;
				}
			}
		}

		private void DoRepopulateGroups(IDSPluginAction action, IDSPluginActionResponse response)
		{
			((HomeDocumentEditor)DocumentEditor).RepopulateGroups();
		}

		private void DoRefreshHomeCompanySelection(IDSPluginAction action, IDSPluginActionResponse response)
		{
			((HomeDocumentEditor)DocumentEditor).RefreshHomeCompanySelection();
		}

		private void DoRepopulateCompanies(IDSPluginAction action, IDSPluginActionResponse response)
		{
			((HomeDocumentEditor)DocumentEditor).RepopulateCompanies();
		}

		private void DoSetApplicationInformationPluginManager(IDSPluginAction action, IDSPluginActionResponse response)
		{
			// A missing or wrongly typed value sets the property to null, and that null is also
			// pushed into an existing editor.
			ApplicationInformationPluginManager = action.GetActionDataValue("ApplicationInformationPluginManager", null) as ApplicationInformationPluginManager;
			// The check allows this action to arrive before the editor exists; in that case
			// CreateDocumentEditorInstance picks up the stored manager later.
			if (DocumentEditor != null)
			{
				((ClassicHomeDocumentEditor)DocumentEditor).ApplicationInformationPluginManager = ApplicationInformationPluginManager;
			}
		}

		public override double PluginIndex
		{
			get { return -100; }
		}

		public override double GroupIndex
		{
			get { return -100; }
		}
		public override string GroupName
		{
			get { return "HomeGroup"; }
		}
		/// <summary>
		/// The manager is held on the plugin rather than only on the editor, so it can be set
		/// before the editor is created and copied into it on creation.
		/// </summary>
		protected ApplicationInformationPluginManager ApplicationInformationPluginManager { get; set; }
	}
}
