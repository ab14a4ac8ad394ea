/*
 * Lets the user pick, or create, a Company, Patient, Device and Job to move a set of information
 * items under, and then merges those items' matching ancestors into the chosen targets. The caller
 * sets InformationManager, Translations and ItemsToReparent and then calls Initialise. Initialise
 * finds the Company/Patient/Device/Job shared by all the items, decides which levels to show and
 * fills the company list. After that, each Selected* property's change callback repopulates the
 * level below it, so one choice cascades downward. On OK the form is validated, placeholder
 * selections become real items, and each item's nearest typed ancestor is merged into the selected
 * item of the same type. ReplacedItems, SubstitutedItemsToSave and PendingReplacementTypes carry
 * that merge state across the items being reparented.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Utilities;

namespace MELTAZA.ELNOREN.Forms.WPF
{
	public partial class QuickSaveWindow : Window
	{
		/// <summary>
		/// Must be set before Initialise, which uses its InformationTypeProvider, SiteRootItem and
		/// Authoriser at once; most list and save methods dereference it without a null check.
		/// </summary>
		public IInformationManager InformationManager
		{
			get;
			set;
		}

		/// <summary>
		/// Raised through OnActionOccurred. CheckItemIDUnique reads the action's Response right
		/// after raising it, so a handler has to fill in the response during the call for the
		/// duplicate-ID check to see any matches.
		/// </summary>
		public event EventHandler<DSPluginActionEventArgs> ActionOccurred;

		/// <summary>
		/// When no wrapper is set, GetTranslation returns marked-up default texts instead of
		/// translations.
		/// </summary>
		protected static readonly DependencyProperty TranslationsProperty = DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(QuickSaveWindow));

		public ITranslationsBindableWrapper Translations
		{
			get
			{
				return (ITranslationsBindableWrapper)base.GetValue(QuickSaveWindow.TranslationsProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.TranslationsProperty, value);
			}
		}

		/// <summary>
		/// Read only by PopulateCompanies, where it lets the DefaultDS6 permission offer a
		/// new-company entry.
		/// </summary>
		public static readonly DependencyProperty IsProductionModeProperty = DependencyProperty.Register("IsProductionMode", typeof(bool), typeof(QuickSaveWindow));

		public bool IsProductionMode
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.IsProductionModeProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.IsProductionModeProperty, value);
			}
		}

		/// <summary>
		/// Initialise does nothing when this is null or empty. Common-root detection, ID proposals,
		/// content-definition collection and the OK handler all iterate this list.
		/// </summary>
		public static readonly DependencyProperty ItemsToReparentProperty = DependencyProperty.Register("ItemsToReparent", typeof(IList<IInformationItem>), typeof(QuickSaveWindow));

		public IList<IInformationItem> ItemsToReparent
		{
			get
			{
				return (IList<IInformationItem>)base.GetValue(QuickSaveWindow.ItemsToReparentProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ItemsToReparentProperty, value);
			}
		}

		/// <summary>
		/// Set once by InitialiseDescription from the deepest common root item.
		/// </summary>
		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(QuickSaveWindow));

		public string Description
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.DescriptionProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.DescriptionProperty, value);
			}
		}

		/// <summary>
		/// Each Populate* method assigns a fresh collection to these lists rather than editing the
		/// existing one. A null value means the parent level has nothing selected or the Companies
		/// container is missing.
		/// </summary>
		public static readonly DependencyProperty CompanyItemsProperty = DependencyProperty.Register("CompanyItems", typeof(ObservableCollection<IInformationItem>), typeof(QuickSaveWindow));

		public ObservableCollection<IInformationItem> CompanyItems
		{
			get
			{
				return (ObservableCollection<IInformationItem>)base.GetValue(QuickSaveWindow.CompanyItemsProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.CompanyItemsProperty, value);
			}
		}

		public static readonly DependencyProperty DeviceItemsProperty = DependencyProperty.Register("DeviceItems", typeof(ObservableCollection<IInformationItem>), typeof(QuickSaveWindow));

		public ObservableCollection<IInformationItem> DeviceItems
		{
			get
			{
				return (ObservableCollection<IInformationItem>)base.GetValue(QuickSaveWindow.DeviceItemsProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.DeviceItemsProperty, value);
			}
		}

		public static readonly DependencyProperty JobItemsProperty = DependencyProperty.Register("JobItems", typeof(ObservableCollection<IInformationItem>), typeof(QuickSaveWindow));

		public ObservableCollection<IInformationItem> JobItems
		{
			get
			{
				return (ObservableCollection<IInformationItem>)base.GetValue(QuickSaveWindow.JobItemsProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.JobItemsProperty, value);
			}
		}

		public static readonly DependencyProperty PatientItemsProperty = DependencyProperty.Register("PatientItems", typeof(ObservableCollection<IInformationItem>), typeof(QuickSaveWindow));

		public ObservableCollection<IInformationItem> PatientItems
		{
			get
			{
				return (ObservableCollection<IInformationItem>)base.GetValue(QuickSaveWindow.PatientItemsProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.PatientItemsProperty, value);
			}
		}

		/// <summary>
		/// Choosing a device rebuilds the job list below it and shows or hides the new-device
		/// fields. The full cascade runs company to patients, patient to devices, and device to
		/// jobs.
		/// </summary>
		public static readonly DependencyProperty SelectedDeviceProperty = DependencyProperty.Register("SelectedDevice", typeof(IInformationItem), typeof(QuickSaveWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(QuickSaveWindow.SelectedDeviceProperty_PropertyChanged)));
		private static void SelectedDeviceProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuickSaveWindow quickSaveWindow = d as QuickSaveWindow;
			if (quickSaveWindow != null)
			{
				quickSaveWindow.PopulateJobs();
				quickSaveWindow.UpdateNewDeviceVisibility();
			}
		}

		public IInformationItem SelectedDevice
		{
			get
			{
				return (IInformationItem)base.GetValue(QuickSaveWindow.SelectedDeviceProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.SelectedDeviceProperty, value);
			}
		}

		/// <summary>
		/// The job is the lowest level, so a change here only toggles the new-job fields and
		/// repopulates nothing.
		/// </summary>
		public static readonly DependencyProperty SelectedJobProperty = DependencyProperty.Register("SelectedJob", typeof(IInformationItem), typeof(QuickSaveWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(QuickSaveWindow.SelectedJobProperty_PropertyChanged)));
		private static void SelectedJobProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuickSaveWindow quickSaveWindow = d as QuickSaveWindow;
			if (quickSaveWindow != null)
			{
				quickSaveWindow.UpdateNewJobVisibility();
			}
		}

		public IInformationItem SelectedJob
		{
			get
			{
				return (IInformationItem)base.GetValue(QuickSaveWindow.SelectedJobProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.SelectedJobProperty, value);
			}
		}

		/// <summary>
		/// A patient change rebuilds the device list, which can in turn auto-select a device and
		/// rebuild the jobs.
		/// </summary>
		public static readonly DependencyProperty SelectedPatientProperty = DependencyProperty.Register("SelectedPatient", typeof(IInformationItem), typeof(QuickSaveWindow), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(QuickSaveWindow.SelectedPatientPropertyChanged)));

		public IInformationItem SelectedPatient
		{
			get
			{
				return (IInformationItem)base.GetValue(QuickSaveWindow.SelectedPatientProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.SelectedPatientProperty, value);
			}
		}

		private static void SelectedPatientPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuickSaveWindow quickSaveWindow = d as QuickSaveWindow;
			if (quickSaveWindow != null)
			{
				quickSaveWindow.PopulateDevices();
				quickSaveWindow.UpdateNewPatientVisibility();
			}
		}

		/// <summary>
		/// A company change rebuilds patients first, which can cascade all the way down to jobs.
		/// </summary>
		public static readonly DependencyProperty SelectedCompanyProperty = DependencyProperty.Register("SelectedCompany", typeof(IInformationItem), typeof(QuickSaveWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(QuickSaveWindow.SelectedCompanyProperty_PropertyChanged)));
		private static void SelectedCompanyProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuickSaveWindow quickSaveWindow = d as QuickSaveWindow;
			if (quickSaveWindow != null)
			{
				quickSaveWindow.PopulatePatients();
				quickSaveWindow.UpdateNewCompanyVisibility();
			}
		}

		public IInformationItem SelectedCompany
		{
			get
			{
				return (IInformationItem)base.GetValue(QuickSaveWindow.SelectedCompanyProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.SelectedCompanyProperty, value);
			}
		}

		/// <summary>
		/// Each filter text rebuilds only its own level's list. If that leaves exactly one entry,
		/// the entry is selected, and its own callback continues the cascade.
		/// </summary>
		public static readonly DependencyProperty CompanyFilterTextProperty = DependencyProperty.Register("CompanyFilterText", typeof(string), typeof(QuickSaveWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(QuickSaveWindow.CompanyFilterTextProperty_PropertyChanged)));
		private static void CompanyFilterTextProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuickSaveWindow quickSaveWindow = d as QuickSaveWindow;
			if (quickSaveWindow != null)
			{
				quickSaveWindow.PopulateCompanies();
			}
		}

		public string CompanyFilterText
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.CompanyFilterTextProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.CompanyFilterTextProperty, value);
			}
		}

		public static readonly DependencyProperty PatientFilterTextProperty = DependencyProperty.Register("PatientFilterText", typeof(string), typeof(QuickSaveWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(QuickSaveWindow.PatientFilterTextProperty_PropertyChanged)));
		private static void PatientFilterTextProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuickSaveWindow quickSaveWindow = d as QuickSaveWindow;
			if (quickSaveWindow != null)
			{
				quickSaveWindow.PopulatePatients();
			}
		}

		public string PatientFilterText
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.PatientFilterTextProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.PatientFilterTextProperty, value);
			}
		}

		public static readonly DependencyProperty DeviceFilterTextProperty = DependencyProperty.Register("DeviceFilterText", typeof(string), typeof(QuickSaveWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(QuickSaveWindow.DeviceFilterTextProperty_PropertyChanged)));
		private static void DeviceFilterTextProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuickSaveWindow quickSaveWindow = d as QuickSaveWindow;
			if (quickSaveWindow != null)
			{
				quickSaveWindow.PopulateDevices();
			}
		}

		public string DeviceFilterText
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.DeviceFilterTextProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.DeviceFilterTextProperty, value);
			}
		}

		public static readonly DependencyProperty JobFilterTextProperty = DependencyProperty.Register("JobFilterText", typeof(string), typeof(QuickSaveWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(QuickSaveWindow.JobFilterTextProperty_PropertyChanged)));
		private static void JobFilterTextProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuickSaveWindow quickSaveWindow = d as QuickSaveWindow;
			if (quickSaveWindow != null)
			{
				quickSaveWindow.PopulateJobs();
			}
		}

		public string JobFilterText
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.JobFilterTextProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.JobFilterTextProperty, value);
			}
		}

		/// <summary>
		/// True only while the selected item at this level is a NewItemPlaceholder.
		/// InitialisePendingItemTypes reads the job and device flags before CreateNewItems swaps
		/// the placeholders out.
		/// </summary>
		public static readonly DependencyProperty ShowNewCompanyFieldProperty = DependencyProperty.Register("ShowNewCompanyField", typeof(bool), typeof(QuickSaveWindow));

		public bool ShowNewCompanyField
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.ShowNewCompanyFieldProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ShowNewCompanyFieldProperty, value);
			}
		}

		public static readonly DependencyProperty ShowNewPatientFieldProperty = DependencyProperty.Register("ShowNewPatientField", typeof(bool), typeof(QuickSaveWindow));

		public bool ShowNewPatientField
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.ShowNewPatientFieldProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ShowNewPatientFieldProperty, value);
			}
		}

		public static readonly DependencyProperty ShowNewDeviceFieldProperty = DependencyProperty.Register("ShowNewDeviceField", typeof(bool), typeof(QuickSaveWindow));

		public bool ShowNewDeviceField
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.ShowNewDeviceFieldProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ShowNewDeviceFieldProperty, value);
			}
		}

		public static readonly DependencyProperty ShowNewJobFieldProperty = DependencyProperty.Register("ShowNewJobField", typeof(bool), typeof(QuickSaveWindow));

		public bool ShowNewJobField
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.ShowNewJobFieldProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ShowNewJobFieldProperty, value);
			}
		}

		/// <summary>
		/// Proposed by PopulateNewIDs. CreateNewItems and ValidateForm read the txtNew*ID text
		/// boxes directly, not these properties.
		/// </summary>
		public static readonly DependencyProperty NewDeviceIDProperty = DependencyProperty.Register("NewDeviceID", typeof(string), typeof(QuickSaveWindow));

		public string NewDeviceID
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.NewDeviceIDProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.NewDeviceIDProperty, value);
			}
		}

		public static readonly DependencyProperty NewJobIDProperty = DependencyProperty.Register("NewJobID", typeof(string), typeof(QuickSaveWindow));

		/// <summary>
		/// Besides PopulateNewIDs, NewJobIdFromDeviceId overwrites this whenever a real device is
		/// picked in the device combo box.
		/// </summary>
		public string NewJobID
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.NewJobIDProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.NewJobIDProperty, value);
			}
		}

		/// <summary>
		/// Created by Initialise. It collects every newly created item and every existing selected
		/// item that received merged content. The public getter keeps the set readable after the
		/// dialog closes.
		/// </summary>
		public HashSet<IInformationItem> SubstitutedItemsToSave
		{
			get;
			private set;
		}

		public static readonly DependencyProperty NewPatientIDProperty = DependencyProperty.Register("NewPatientID", typeof(string), typeof(QuickSaveWindow));

		public string NewPatientID
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.NewPatientIDProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.NewPatientIDProperty, value);
			}
		}

		public static readonly DependencyProperty NewCompanyIDProperty = DependencyProperty.Register("NewCompanyID", typeof(string), typeof(QuickSaveWindow));

		public string NewCompanyID
		{
			get
			{
				return (string)base.GetValue(QuickSaveWindow.NewCompanyIDProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.NewCompanyIDProperty, value);
			}
		}

		/// <summary>
		/// These flags are true when a common root of that type was found. They decide which levels
		/// are shown, validated and filled with new items.
		/// </summary>
		public static readonly DependencyProperty ShowCompanyLevelProperty = DependencyProperty.Register("ShowCompanyLevel", typeof(bool), typeof(QuickSaveWindow));

		public bool ShowCompanyLevel
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.ShowCompanyLevelProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ShowCompanyLevelProperty, value);
			}
		}

		public static readonly DependencyProperty ShowPatientLevelProperty = DependencyProperty.Register("ShowPatientLevel", typeof(bool), typeof(QuickSaveWindow));

		public bool ShowPatientLevel
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.ShowPatientLevelProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ShowPatientLevelProperty, value);
			}
		}

		public static readonly DependencyProperty ShowDeviceLevelProperty = DependencyProperty.Register("ShowDeviceLevel", typeof(bool), typeof(QuickSaveWindow));

		public bool ShowDeviceLevel
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.ShowDeviceLevelProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ShowDeviceLevelProperty, value);
			}
		}

		public static readonly DependencyProperty ShowJobLevelProperty = DependencyProperty.Register("ShowJobLevel", typeof(bool), typeof(QuickSaveWindow));

		public bool ShowJobLevel
		{
			get
			{
				return (bool)base.GetValue(QuickSaveWindow.ShowJobLevelProperty);
			}
			set
			{
				base.SetValue(QuickSaveWindow.ShowJobLevelProperty, value);
			}
		}

		/// <summary>
		/// Set by FindCommonRootItems to the single item of each type shared by all items to
		/// reparent, or to null when there is none or there are conflicting ones.
		/// </summary>
		private IInformationItem CommonRootCompany
		{
			get;
			set;
		}

		private IInformationItem CommonRootPatient
		{
			get;
			set;
		}

		private IInformationItem CommonRootDevice
		{
			get;
			set;
		}

		private IInformationItem CommonRootJob
		{
			get;
			set;
		}

		/// <summary>
		/// Every ContentDefinition item found among or under the items to reparent. PopulateJobs
		/// uses it to hide jobs that already hold a content definition with the same ID.
		/// </summary>
		private HashSet<IInformationItem> ContentDefinitions
		{
			get;
			set;
		}

		/// <summary>
		/// Original items already merged into a selected item. Together with
		/// SubstitutedItemsToSave, it stops a shared ancestor from being merged twice when several
		/// items to reparent sit under it.
		/// </summary>
		private HashSet<IInformationItem> ReplacedItems
		{
			get;
			set;
		}

		/// <summary>
		/// Only builds the XAML tree; Initialise must be called afterwards, once the input
		/// properties are set.
		/// </summary>
		public QuickSaveWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The order here matters. The placeholder type is registered before any Populate call
		/// creates placeholders. The sets exist before the Find methods fill them. The common roots
		/// are known before visibility and description are set. PopulateCompanies comes last
		/// because it can trigger the whole selection cascade.
		/// </summary>
		public void Initialise()
		{
			if (this.ItemsToReparent != null && this.ItemsToReparent.Count > 0)
			{
				this.InitialiseInformationItemTypes();
				this.PopulateNewIDs();
				this.SubstitutedItemsToSave = new HashSet<IInformationItem>();
				this.ReplacedItems = new HashSet<IInformationItem>();
				this.ContentDefinitions = new HashSet<IInformationItem>();
				this.FindContentDefinitions();
				this.FindCommonRootItems();
				this.SetVisibilityOfSaveLevels();
				this.InitialiseDescription();
				this.PopulateCompanies();
				this.PendingReplacementTypes = new HashSet<string>();
			}
		}

		/// <summary>
		/// Collects each item that is itself a ContentDefinition, plus whatever FindMatchingItems
		/// returns for that type with its third argument true. The HashSet drops an item reached
		/// from more than one of the items to reparent.
		/// </summary>
		private void FindContentDefinitions()
		{
			foreach (IInformationItem informationItem in this.ItemsToReparent)
			{
				if (informationItem.ItemTypeName == "ContentDefinition")
				{
					this.ContentDefinitions.Add(informationItem);
				}
				foreach (IInformationItem current in informationItem.FindMatchingItems(null, "ContentDefinition", true))
				{
					this.ContentDefinitions.Add(current);
				}
			}
			// Logging of this kind runs only when OBLogger.LogSeverityLevel is below 1, the level
			// these detail messages are written at (0).
			if (OBLogger.LogSeverityLevel < 1)
			{
				foreach (IInformationItem current2 in this.ContentDefinitions)
				{
					OBLogger.WriteOBLog("Content Definition Found", "Content definition found in quick save items list: " + current2, 0);
				}
			}
		}

		/// <summary>
		/// Uses the deepest common root available: job, then device, then patient, then company. If
		/// all are null, %data% becomes an empty string.
		/// </summary>
		private void InitialiseDescription()
		{
			string str = "";
			if (this.CommonRootJob != null)
			{
				str = this.CommonRootJob.SimpleDisplayString;
			}
			else
			{
				if (this.CommonRootDevice != null)
				{
					str = this.CommonRootDevice.SimpleDisplayString;
				}
				else
				{
					if (this.CommonRootPatient != null)
					{
						str = this.CommonRootPatient.SimpleDisplayString;
					}
					else
					{
						if (this.CommonRootCompany != null)
						{
							str = this.CommonRootCompany.SimpleDisplayString;
						}
					}
				}
			}
			if (OBLogger.LogSeverityLevel < 1)
			{
				string text = "";
				foreach (IInformationItem current in this.ItemsToReparent)
				{
					text = text + Environment.NewLine + "\t" + this.GetItemDescription(current);
				}
				OBLogger.WriteOBLog("Reparent Items", "Items to be reparented: " + text, 0);
			}
			// 31012 is the translation text ID. For a common root job whose display string is
			// "J1", this yields "Where do you want to save J1 to?" when no translation overrides
			// the default.
			this.Description = this.GetTranslation(31012, "Where do you want to save %data% to?").Replace("%data%", str);
		}

		private void SetVisibilityOfSaveLevels()
		{
			this.ShowCompanyLevel = (this.CommonRootCompany != null);
			this.ShowPatientLevel = (this.CommonRootPatient != null);
			this.ShowDeviceLevel = (this.CommonRootDevice != null);
			this.ShowJobLevel = (this.CommonRootJob != null);
		}

		private void FindCommonRootItems()
		{
			this.CommonRootCompany = this.FindCommonRootItem("Company");
			this.CommonRootPatient = this.FindCommonRootItem("Patient");
			this.CommonRootDevice = this.FindCommonRootItem("Device");
			this.CommonRootJob = this.FindCommonRootItem("Job");
			if (OBLogger.LogSeverityLevel < 1)
			{
				OBLogger.WriteOBLog("QuickCreate Save", "Common Root Company Found: " + this.CommonRootCompany, 0);
				OBLogger.WriteOBLog("QuickCreate Save", "Common Root Patient Found: " + this.CommonRootPatient, 0);
				OBLogger.WriteOBLog("QuickCreate Save", "Common Root Device Found: " + this.CommonRootDevice, 0);
				OBLogger.WriteOBLog("QuickCreate Save", "Common Root Job Found: " + this.CommonRootJob, 0);
			}
		}

		/// <summary>
		/// Each item contributes itself if it has the requested type, or else its only ancestor of
		/// that type. An item with no such ancestor is skipped and does not veto the result. More
		/// than one such ancestor, or two items giving different candidates, returns null at once.
		/// Example: items under Job J1 and Job J2 give no common Job, but if both jobs sit under
		/// Device D, the Device result is D.
		/// </summary>
		private IInformationItem FindCommonRootItem(string typeName)
		{
			IInformationItem informationItem = null;
			foreach (IInformationItem current in this.ItemsToReparent)
			{
				IInformationItem informationItem2 = null;
				if (current.ItemTypeName == typeName)
				{
					informationItem2 = current;
				}
				else
				{
					IList<IInformationItem> list = current.FindAncestorsOfType(typeName);
					if (list != null)
					{
						if (list.Count == 1)
						{
							informationItem2 = list[0];
						}
						else
						{
							if (list.Count > 1)
							{
								// Several ancestors of the same type make the root ambiguous, so
								// the level is dropped even if a candidate was already found.
								informationItem = null;
								break;
							}
						}
					}
				}
				if (informationItem2 != null)
				{
					if (informationItem == null)
					{
						informationItem = informationItem2;
					}
					else
					{
						if (informationItem != informationItem2)
						{
							informationItem = null;
							break;
						}
					}
				}
			}
			return informationItem;
		}

		/// <summary>
		/// Pre-fills the new-ID fields so that creating an item at a level proposes the ID of the
		/// existing item of that type.
		/// </summary>
		private void PopulateNewIDs()
		{
			this.NewCompanyID = this.GetNewIDProposal("Company");
			this.NewPatientID = this.GetNewIDProposal("Patient");
			this.NewDeviceID = this.GetNewIDProposal("Device");
			this.NewJobID = this.GetNewIDProposal("Job");
		}

		/// <summary>
		/// Scans all items and keeps the last match, so with items under different devices the
		/// device of the final item wins. Returns an empty string when no item has that type or
		/// such an ancestor.
		/// </summary>
		private string GetNewIDProposal(string itemType)
		{
			string result = "";
			foreach (IInformationItem current in this.ItemsToReparent)
			{
				if (current.ItemTypeName == itemType)
				{
					result = current.ID;
				}
				else
				{
					IInformationItem informationItem = current.FindAncestorOfType(itemType);
					if (informationItem != null)
					{
						result = informationItem.ID;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Registers the NewItemPlaceholder type under a fixed GUID. Its display name pattern is
		/// filled from the DisplayType property that GetNewItemPlaceholder sets, giving entries
		/// such as "New Company...".
		/// </summary>
		private void InitialiseInformationItemTypes()
		{
			this.InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("A8E46648-A46E-48A4-832E-CBEFECC2993A"), "NewItemPlaceholder", false).SetSimpleDisplayNamePattern(this.GetTranslation(31013, "New %1%..."), "DisplayType");
		}

		/// <summary>
		/// Lists the Company items under the site root's Companies container. A new-company
		/// placeholder is added for CreateCompany, or for DefaultDS6 in production mode. Dummy
		/// items are removed, and the rest are filtered by ID or display string without regard to
		/// case. A single remaining entry is selected automatically.
		/// </summary>
		private void PopulateCompanies()
		{
			IInformationItem informationItem = this.InformationManager.SiteRootItem.GetItem("Companies", "Companies", false);
			if (informationItem != null)
			{
				IList<IInformationItem> list = informationItem.FindMatchingItems(null, "Company", false);
				if (this.InformationManager.Authoriser.IsAuthorisedTo("CreateCompany") || (this.InformationManager.Authoriser.IsAuthorisedTo("DefaultDS6") && this.IsProductionMode))
				{
					list.Add(this.GetNewItemPlaceholder("Company", "Company"));
				}
				IEnumerable<IInformationItem> source = from x in list
				where !x.GetValueAsBool("IsDummyItem", false)
				select x;
				string companyFilterText = this.CompanyFilterText;
				if (!string.IsNullOrEmpty(companyFilterText))
				{
					source = from x in source
					where StringUtilities.Contains(x.ID, companyFilterText, StringComparison.InvariantCultureIgnoreCase) || StringUtilities.Contains(x.SimpleDisplayString, companyFilterText, StringComparison.InvariantCultureIgnoreCase)
					select x;
				}
				// A fresh placeholder object is created on each call, so the list never reuses an
				// earlier placeholder instance.
				this.CompanyItems = new ObservableCollection<IInformationItem>(source);
				if (this.CompanyItems != null && this.CompanyItems.Count == 1)
				{
					this.SelectedCompany = this.CompanyItems[0];
					return;
				}
			}
			else
			{
				this.CompanyItems = null;
			}
		}

		/// <summary>
		/// False for a null item, a missing authoriser or a missing current user. Otherwise the
		/// item decides whether the user's GUID is associated with it.
		/// </summary>
		protected virtual bool UserIsAssociatedWithItem(IInformationItem informationItem)
		{
			bool result = false;
			if (informationItem != null && this.InformationManager.Authoriser != null && this.InformationManager.Authoriser.User != null && informationItem.HasAssociatedUser(this.InformationManager.Authoriser.User.Guid))
			{
				result = true;
			}
			return result;
		}

		protected bool UserIsAuthorisedTo(string permission)
		{
			// A missing authoriser counts as not authorised rather than throwing.
			return this.InformationManager.Authoriser != null && this.InformationManager.Authoriser.IsAuthorisedTo(permission);
		}

		/// <summary>
		/// Both conditions are required: the permission and an association with the given item (the
		/// selected company or patient in the callers).
		/// </summary>
		protected virtual bool UserIsAuthorisedToWhenAssociated(string permission, IInformationItem itemToCheckForAssociation)
		{
			bool result = false;
			if (this.UserIsAuthorisedTo(permission) && this.UserIsAssociatedWithItem(itemToCheckForAssociation))
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Patients come from the selected company. A placeholder is offered with the all-companies
		/// permission, with the own-company permission when the user is associated with that
		/// company, or with DefaultDS6. With no company selected, the list is cleared.
		/// </summary>
		private void PopulatePatients()
		{
			IInformationItem selectedCompany = this.SelectedCompany;
			if (selectedCompany != null)
			{
				IList<IInformationItem> list = selectedCompany.FindMatchingItems(null, "Patient", false);
				// Unlike the device and job checks, this reads Authoriser directly, so it assumes
				// Authoriser is not null.
				if (this.InformationManager.Authoriser.IsAuthorisedTo("CreatePatient-AllCompanies") || (this.InformationManager.Authoriser.IsAuthorisedTo("CreatePatient-OwnCompany") && this.UserIsAssociatedWithItem(this.SelectedCompany)) || this.InformationManager.Authoriser.IsAuthorisedTo("DefaultDS6"))
				{
					list.Add(this.GetNewItemPlaceholder("Patient", "Patient"));
				}
				IEnumerable<IInformationItem> source = from x in list
				where !x.GetValueAsBool("IsDummyItem", false)
				select x;
				string patientFilterText = this.PatientFilterText;
				if (!string.IsNullOrEmpty(patientFilterText))
				{
					source = from x in source
					where StringUtilities.Contains(x.ID, patientFilterText, StringComparison.InvariantCultureIgnoreCase) || StringUtilities.Contains(x.SimpleDisplayString, patientFilterText, StringComparison.InvariantCultureIgnoreCase)
					select x;
				}
				this.PatientItems = new ObservableCollection<IInformationItem>(source);
				if (this.PatientItems != null && this.PatientItems.Count == 1)
				{
					this.SelectedPatient = this.PatientItems[0];
					return;
				}
			}
			else
			{
				this.PatientItems = null;
			}
		}

		/// <summary>
		/// Devices come from the selected patient and are filtered like the other levels. When the
		/// reparented items share a device with a DeviceType, only devices of that same type stay,
		/// plus the placeholder.
		/// </summary>
		private void PopulateDevices()
		{
			IInformationItem selectedPatient = this.SelectedPatient;
			if (selectedPatient != null)
			{
				IList<IInformationItem> list = selectedPatient.FindMatchingItems(null, "Device", false);
				IInformationItem informationItem = null;
				if (this.UserIsAuthorisedTo("CreateDevice-AllPatients") || this.UserIsAuthorisedToWhenAssociated("CreateDevice-AllPatients-OwnCompany", this.SelectedCompany) || this.UserIsAuthorisedToWhenAssociated("CreateDevice-OwnPatient", this.SelectedPatient) || this.UserIsAuthorisedTo("DefaultDS6"))
				{
					informationItem = this.GetNewItemPlaceholder("Device", "Device");
					list.Add(informationItem);
				}
				IEnumerable<IInformationItem> source = from x in list
				where !x.GetValueAsBool("IsDummyItem", false)
				select x;
				string deviceFilterText = this.DeviceFilterText;
				if (!string.IsNullOrEmpty(deviceFilterText))
				{
					source = from x in source
					where StringUtilities.Contains(x.ID, deviceFilterText, StringComparison.InvariantCultureIgnoreCase) || StringUtilities.Contains(x.SimpleDisplayString, deviceFilterText, StringComparison.InvariantCultureIgnoreCase)
					select x;
				}
				// Example: a common root device with DeviceType "X" keeps only devices whose
				// DeviceType is "X". A missing value reads as "" and is dropped, while the
				// placeholder survives through its type name.
				if (this.CommonRootDevice != null)
				{
					string valueAsString = this.CommonRootDevice.GetValueAsString("DeviceType");
					if (!string.IsNullOrEmpty(valueAsString))
					{
						OBLogger.WriteOBLog("Reparenting Items", "Filtering out devices that don't have device type matching: " + valueAsString, 0);
						source = from x in source
						where x.GetValueAsString("DeviceType", "") == valueAsString || x.ItemTypeName == "NewItemPlaceholder"
						select x;
					}
				}
				this.DeviceItems = new ObservableCollection<IInformationItem>(source);
				if (this.DeviceItems != null && this.DeviceItems.Count == 1)
				{
					this.SelectedDevice = this.DeviceItems[0];
					return;
				}
				// If the list has more than one entry and nothing is selected, the placeholder is
				// preselected. It stays null when the user may not create devices.
				if (this.SelectedDevice == null)
				{
					this.SelectedDevice = informationItem;
					return;
				}
			}
			else
			{
				this.DeviceItems = null;
			}
		}

		/// <summary>
		/// Mirrors PopulateDevices one level down, with the same permission chain using Job
		/// permissions. It also drops jobs whose content definitions clash with those being saved.
		/// </summary>
		private void PopulateJobs()
		{
			IInformationItem selectedDevice = this.SelectedDevice;
			if (selectedDevice != null)
			{
				IList<IInformationItem> list = selectedDevice.FindMatchingItems(null, "Job", false);
				IInformationItem informationItem = null;
				if (this.UserIsAuthorisedTo("CreateJob-AllPatients") || this.UserIsAuthorisedToWhenAssociated("CreateJob-AllPatients-OwnCompany", this.SelectedCompany) || this.UserIsAuthorisedToWhenAssociated("CreateJob-OwnPatient", this.SelectedPatient) || this.UserIsAuthorisedTo("DefaultDS6"))
				{
					informationItem = this.GetNewItemPlaceholder("Job", "Job");
					list.Add(informationItem);
				}
				IEnumerable<IInformationItem> source = from x in list
				where !x.GetValueAsBool("IsDummyItem", false)
				select x;
				string jobFilterText = this.JobFilterText;
				if (!string.IsNullOrEmpty(jobFilterText))
				{
					source = from x in source
					where StringUtilities.Contains(x.ID, jobFilterText, StringComparison.InvariantCultureIgnoreCase) || StringUtilities.Contains(x.SimpleDisplayString, jobFilterText, StringComparison.InvariantCultureIgnoreCase)
					select x;
				}
				source = this.FilterOutJobItemsWithClashingExistingContentDefinitions(source);
				this.JobItems = new ObservableCollection<IInformationItem>(source);
				if (this.JobItems != null && this.JobItems.Count == 1)
				{
					this.SelectedJob = this.JobItems[0];
					return;
				}
				// Preselects the placeholder only when no job is already selected, so an existing
				// choice survives filtering unless the list shrinks to one entry.
				if (this.SelectedJob == null)
				{
					this.SelectedJob = informationItem;
					return;
				}
			}
			else
			{
				// With no device, the job selection is cleared, and its callback hides the new-job
				// fields.
				this.SelectedJob = null;
			}
		}

		/// <summary>
		/// A job is kept only if none of its direct ContentDefinition children has the same ID as
		/// any content definition being saved. Example: saving a definition with ID "CD1" hides any
		/// job that already contains a "CD1". The result is a materialised list, so the filter runs
		/// once.
		/// </summary>
		private IEnumerable<IInformationItem> FilterOutJobItemsWithClashingExistingContentDefinitions(IEnumerable<IInformationItem> sourceJobItems)
		{
			List<IInformationItem> list = new List<IInformationItem>();
			foreach (IInformationItem current in sourceJobItems)
			{
				bool flag = true;
				foreach (IInformationItem current2 in current.FindMatchingItems(null, "ContentDefinition", false))
				{
					foreach (IInformationItem current3 in this.ContentDefinitions)
					{
						if (current3.ID == current2.ID)
						{
							flag = false;
							break;
						}
					}
					if (!flag)
					{
						break;
					}
				}
				if (flag)
				{
					list.Add(current);
				}
				else
				{
					OBLogger.WriteOBLog("Job Excluded From Save List", "Job " + current + " already has a clashing content definition", 0);
				}
			}
			return list;
		}

		/// <summary>
		/// Creates a throwaway item with an ID such as "NewItemPlaceholder-Job". The Type and
		/// DisplayType values drive the "New %1%..." label. CreateNewItems later replaces it with a
		/// real item.
		/// </summary>
		private IInformationItem GetNewItemPlaceholder(string placeholderType, string displayType)
		{
			IInformationItem newItem = this.InformationManager.CreateNewItem("NewItemPlaceholder-" + placeholderType, "NewItemPlaceholder");
			newItem.SetValue("Type", placeholderType);
			newItem.SetValue("DisplayType", displayType);
			return newItem;
		}

		/// <summary>
		/// These four methods compare ItemType.Name, unlike most of the class, which uses
		/// ItemTypeName. A null selection hides the fields.
		/// </summary>
		private void UpdateNewCompanyVisibility()
		{
			IInformationItem selectedCompany = this.SelectedCompany;
			bool showNewCompanyField = false;
			if (selectedCompany != null && selectedCompany.ItemType.Name == "NewItemPlaceholder")
			{
				showNewCompanyField = true;
			}
			this.ShowNewCompanyField = showNewCompanyField;
		}

		private void UpdateNewPatientVisibility()
		{
			IInformationItem selectedPatient = this.SelectedPatient;
			bool showNewPatientField = false;
			if (selectedPatient != null && selectedPatient.ItemType.Name == "NewItemPlaceholder")
			{
				showNewPatientField = true;
			}
			this.ShowNewPatientField = showNewPatientField;
		}

		private void UpdateNewDeviceVisibility()
		{
			IInformationItem selectedDevice = this.SelectedDevice;
			bool showNewDeviceField = false;
			if (selectedDevice != null && selectedDevice.ItemType.Name == "NewItemPlaceholder")
			{
				showNewDeviceField = true;
			}
			this.ShowNewDeviceField = showNewDeviceField;
		}

		private void UpdateNewJobVisibility()
		{
			IInformationItem selectedJob = this.SelectedJob;
			bool showNewJobField = false;
			if (selectedJob != null && selectedJob.ItemType.Name == "NewItemPlaceholder")
			{
				showNewJobField = true;
			}
			this.ShowNewJobField = showNewJobField;
		}

		/// <summary>
		/// Used only for the debug log of items to reparent; returns an empty string for null.
		/// </summary>
		private string GetItemDescription(IInformationItem itemToReparent)
		{
			if (itemToReparent != null)
			{
				return itemToReparent.SimpleDisplayString;
			}
			return "";
		}

		/// <summary>
		/// The order is required. Pending types are captured while the ShowNew*Field flags still
		/// reflect placeholder selections, because CreateNewItems assigns real items to the
		/// Selected* properties and the callbacks then reset those flags. New items must exist
		/// before ReparentItem can merge into them.
		/// </summary>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (this.ValidateForm())
			{
				this.InitialisePendingItemTypes();
				this.CreateNewItems();
				using (IEnumerator<IInformationItem> enumerator = this.ItemsToReparent.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IInformationItem current = enumerator.Current;
						this.ReparentItem(current);
					}
				}
				this.DialogResult = new bool?(true);
				base.Close();
			}
		}

		/// <summary>
		/// Only new jobs and devices are tracked. These are the levels where FindParentsToReplace
		/// may also climb to an ancestor so the newly created item receives the original's
		/// properties.
		/// </summary>
		private void InitialisePendingItemTypes()
		{
			this.PendingReplacementTypes = new HashSet<string>();
			if (this.ShowNewJobField)
			{
				this.PendingReplacementTypes.Add("Job");
			}
			if (this.ShowNewDeviceField)
			{
				this.PendingReplacementTypes.Add("Device");
			}
		}

		/// <summary>
		/// Merges every item returned by FindParentsToReplace into the selected item of the same
		/// type. An item with no typed ancestor is only logged at level 1.
		/// </summary>
		private void ReparentItem(IInformationItem itemToReparent)
		{
			OBLogger.WriteOBLog("Reparenting Item", "Looking for replaceable parent of: " + itemToReparent, 0);
			IList<IInformationItem> list = this.FindParentsToReplace(itemToReparent);
			if (list != null && list.Count > 0)
			{
				foreach (IInformationItem current in list)
				{
					OBLogger.WriteOBLog("Reparenting Item", string.Concat(new string[]
					{
						"Found replaceable '",
						current.ItemTypeName,
						"' item: ",
						current.ToString()
					}), 0);
					this.ReplaceItemWithSelectedItemAtSameLevel(current);
				}
				return;
			}
			OBLogger.WriteOBLog("Reparenting Item", "Did not find replaceable parent item for " + itemToReparent, 1);
		}

		/// <summary>
		/// Skips items already merged, and items that are themselves merge targets. That can happen
		/// when the selected item is the original ancestor, or when several items to reparent share
		/// an ancestor.
		/// </summary>
		private void ReplaceItemWithSelectedItemAtSameLevel(IInformationItem itemToReplace)
		{
			if (this.ReplacedItems.Contains(itemToReplace) || this.SubstitutedItemsToSave.Contains(itemToReplace))
			{
				return;
			}
			IInformationItem selectedItemOfType = this.GetSelectedItemOfType(itemToReplace.ItemTypeName);
			if (selectedItemOfType != null)
			{
				// A property is copied unless the target already has a non-null value that
				// differs. Example: original Name "A" over target Name "B" keeps "B" and logs a
				// warning, while a target without Name receives "A".
				foreach (IItemProperty current in itemToReplace.Properties.Values)
				{
					if (selectedItemOfType.ValueExists(current.Name) && selectedItemOfType.GetValue(current.Name) != null && selectedItemOfType.GetValue(current.Name) != current.Value)
					{
						OBLogger.WriteOBLog("Reparenting Item Partially Failed", string.Concat(new object[]
						{
							"Could not copy property: ",
							current,
							" -- already exists in target with different value: ",
							selectedItemOfType.GetValue(current.Name)
						}), 1);
					}
					else
					{
						if (OBLogger.LogSeverityLevel < 1)
						{
							OBLogger.WriteOBLog("Reparenting Item", "Copying property: " + current, 0);
						}
						selectedItemOfType.SetValue(current.Name, current.Value);
					}
				}
				// Children are gathered before moving because removing them while enumerating
				// itemToReplace would change the collection being iterated. A child whose GUID
				// already exists under the target stays behind and is logged.
				List<IInformationItem> list = new List<IInformationItem>();
				foreach (IInformationItem current2 in itemToReplace)
				{
					if (selectedItemOfType.GetItem(current2.Guid, false) == null)
					{
						list.Add(current2);
					}
					else
					{
						OBLogger.WriteOBLog("Reparenting Item Partially Failed", "Could not copy subItem: " + current2 + " -- item with same GUID already exists as child of target.", 1);
					}
				}
				foreach (IInformationItem current3 in list)
				{
					OBLogger.WriteOBLog("Reparenting Item", string.Concat(new object[]
					{
						"Moving item ",
						current3.Guid,
						" from ",
						itemToReplace.Guid,
						" to ",
						selectedItemOfType.Guid
					}), 0);
					itemToReplace.RemoveItem(current3);
					this.InformationManager.AddItem(selectedItemOfType, current3);
				}
				// The target is recorded for saving, and the emptied original is detached from its
				// parent so it no longer appears in the tree.
				this.SubstitutedItemsToSave.Add(selectedItemOfType);
				this.ReplacedItems.Add(itemToReplace);
				if (itemToReplace.Parent != null)
				{
					itemToReplace.Parent.RemoveItem(itemToReplace);
					return;
				}
			}
			else
			{
				OBLogger.WriteOBLog("Reparenting Item failed", "Could not find matching selected item for " + itemToReplace, 1);
			}
		}

		/// <summary>
		/// Maps a type name to the user's selection at that level. Other types give null, which
		/// makes the merge log a failure.
		/// </summary>
		private IInformationItem GetSelectedItemOfType(string itemTypeName)
		{
			switch (itemTypeName)
			{
			case "Job":
				return this.SelectedJob;
			case "Device":
				return this.SelectedDevice;
			case "Patient":
				return this.SelectedPatient;
			case "Company":
				return this.SelectedCompany;
			default:
				return null;
			}
		}

		/// <summary>
		/// Starts from the nearest Company, Patient, Device or Job, either the item itself or its
		/// first such ancestor. It then adds ancestors whose type is still pending replacement.
		/// Example: a reading under Job J under Device D, with new job and new device chosen,
		/// yields [J, D].
		/// </summary>
		private IList<IInformationItem> FindParentsToReplace(IInformationItem itemToReparent)
		{
			List<IInformationItem> list = new List<IInformationItem>();
			IInformationItem informationItem = null;
			HashSet<string> hashSet = new HashSet<string>
			{
				"Company",
				"Patient",
				"Device",
				"Job"
			};
			if (hashSet.Contains(itemToReparent.ItemType.Name))
			{
				informationItem = itemToReparent;
			}
			else
			{
				for (IInformationItem informationItem2 = itemToReparent.Parent; informationItem2 != null; informationItem2 = informationItem2.Parent)
				{
					if (hashSet.Contains(informationItem2.ItemType.Name))
					{
						informationItem = informationItem2;
						break;
					}
				}
			}
			if (informationItem != null)
			{
				list.Add(informationItem);
				// The nearest item's type is removed from the pending set, so later items under
				// other ancestors of that type do not climb to it again.
				this.RemovePendingReplacementType(informationItem.ItemTypeName);
				for (IInformationItem informationItem3 = informationItem.Parent; informationItem3 != null; informationItem3 = informationItem3.Parent)
				{
					if (this.PendingReplacementTypes.Contains(informationItem3.ItemTypeName))
					{
						OBLogger.WriteOBLog("Reparenting Item", string.Concat(new string[]
						{
							"Additionally jumping up from ",
							informationItem.ItemTypeName,
							" to ancestore ",
							informationItem3.ItemTypeName,
							" as newly-created ",
							informationItem3.ItemTypeName,
							" needs to have appropriate properties copied across"
						}), 0);
						list.Add(informationItem3);
						this.RemovePendingReplacementType(informationItem.ItemTypeName);
					}
				}
			}
			return list;
		}

		private void RemovePendingReplacementType(string itemTypeName)
		{
			this.PendingReplacementTypes.Remove(itemTypeName);
		}

		/// <summary>
		/// Set of item type names (only "Job" and "Device") whose newly created selection still
		/// needs an original ancestor merged into it. It is rebuilt on each OK click.
		/// </summary>
		private HashSet<string> PendingReplacementTypes
		{
			get;
			set;
		}

		/// <summary>
		/// Creates real items for placeholder selections, top-down, so each new item is added under
		/// the already resolved parent. Assigning each one to its Selected property runs that
		/// property's callback, which repopulates the level below and can change its selection
		/// before the next check runs. Nothing is created if the Companies container is missing.
		/// </summary>
		private void CreateNewItems()
		{
			IInformationItem informationItem = this.InformationManager.SiteRootItem.GetItem("Companies", "Companies", false);
			if (informationItem != null)
			{
				if (this.ShowCompanyLevel && this.SelectedCompany != null && this.SelectedCompany.ItemType.Name == "NewItemPlaceholder")
				{
					// The typed ID and name come straight from the text boxes; ValidateForm has
					// already required a non-empty ID.
					IInformationItem informationItem2 = this.InformationManager.CreateNewItem(this.txtNewCompanyID.Text, "Company");
					informationItem2.SetValue("Name", this.txtNewCompanyName.Text);
					this.InformationManager.AddItem(informationItem, informationItem2);
					this.SelectedCompany = informationItem2;
					this.SubstitutedItemsToSave.Add(informationItem2);
				}
				if (this.ShowPatientLevel && this.SelectedPatient != null && this.SelectedPatient.ItemType.Name == "NewItemPlaceholder")
				{
					IInformationItem informationItem3 = this.InformationManager.CreateNewItem(this.txtNewPatientID.Text, "Patient");
					informationItem3.SetValue("LastName", this.txtNewPatientLastName.Text);
					informationItem3.SetValue("FirstName", this.txtNewPatientFirstName.Text);
					this.InformationManager.AddItem(this.SelectedCompany, informationItem3);
					this.SelectedPatient = informationItem3;
					this.SubstitutedItemsToSave.Add(informationItem3);
				}
				if (this.ShowDeviceLevel && this.SelectedDevice != null && this.SelectedDevice.ItemType.Name == "NewItemPlaceholder")
				{
					IInformationItem informationItem4 = this.InformationManager.CreateNewItem(this.txtNewDeviceID.Text, "Device");
					this.InformationManager.AddItem(this.SelectedPatient, informationItem4);
					this.SelectedDevice = informationItem4;
					this.SubstitutedItemsToSave.Add(informationItem4);
				}
				if (this.ShowJobLevel && this.SelectedJob != null && this.SelectedJob.ItemType.Name == "NewItemPlaceholder")
				{
					IInformationItem informationItem5 = this.InformationManager.CreateNewItem(this.txtNewJobID.Text, "Job");
					this.InformationManager.AddItem(this.SelectedDevice, informationItem5);
					this.SelectedJob = informationItem5;
					this.SubstitutedItemsToSave.Add(informationItem5);
				}
			}
		}

		/// <summary>
		/// Checks only the visible levels, top-down. The first failure shows a message box and
		/// returns false, so the dialog stays open. Duplicate-ID checks are skipped for users with
		/// the matching AllowDuplicate* permission or DefaultDS6.
		/// </summary>
		private bool ValidateForm()
		{
			if (this.ShowCompanyLevel)
			{
				if (this.SelectedCompany == null)
				{
					MessageBox.Show(this.GetTranslation(31014, "Select a company"));
					return false;
				}
				if (this.SelectedCompany.ItemType.Name == "NewItemPlaceholder" && string.IsNullOrEmpty(this.txtNewCompanyID.Text))
				{
					MessageBox.Show(this.GetTranslation(31015, "Specify an ID for the new company"));
					return false;
				}
			}
			if (this.ShowPatientLevel)
			{
				if (this.SelectedPatient == null)
				{
					MessageBox.Show(this.GetTranslation(31016, "Select a patient"));
					return false;
				}
				// A dummy patient is treated like a placeholder here and needs both a new ID and a
				// last name. When both are missing, only the ID message is shown.
				if ((this.SelectedPatient.ItemType.Name == "NewItemPlaceholder" || this.SelectedPatient.GetValueAsBool("IsDummyItem", false)) && (string.IsNullOrEmpty(this.txtNewPatientID.Text) || string.IsNullOrEmpty(this.txtNewPatientLastName.Text)))
				{
					if (string.IsNullOrEmpty(this.txtNewPatientID.Text))
					{
						MessageBox.Show(this.GetTranslation(31017, "Specify an ID for the new patient"));
					}
					else
					{
						if (string.IsNullOrEmpty(this.txtNewPatientLastName.Text))
						{
							MessageBox.Show(this.GetTranslation(31018, "Specify a last name for the new patient"));
						}
					}
					return false;
				}
				if ((this.SelectedPatient.ItemType.Name == "NewItemPlaceholder" || this.SelectedPatient.GetValueAsBool("IsDummyItem", false)) && !this.UserIsAuthorisedTo("AllowDuplicatePatientID") && !this.UserIsAuthorisedTo("DefaultDS6") && !this.CheckItemIDUnique(this.txtNewPatientID.Text, this.SelectedPatient, "Patient"))
				{
					MessageBox.Show(this.GetTranslation(50001, "'%ID%' already exists").Replace("%ID%", this.txtNewPatientID.Text));
					return false;
				}
			}
			if (this.ShowDeviceLevel)
			{
				if (this.SelectedDevice == null)
				{
					MessageBox.Show(this.GetTranslation(31019, "Select a device"));
					return false;
				}
				if (this.SelectedDevice.ItemType.Name == "NewItemPlaceholder" && string.IsNullOrEmpty(this.txtNewDeviceID.Text))
				{
					MessageBox.Show(this.GetTranslation(31020, "Specify an ID for the new device"));
					return false;
				}
				if (this.SelectedDevice.ItemType.Name == "NewItemPlaceholder" && !this.UserIsAuthorisedTo("AllowDuplicateDeviceID") && !this.UserIsAuthorisedTo("DefaultDS6") && !this.CheckItemIDUnique(this.txtNewDeviceID.Text, this.SelectedDevice, "Device"))
				{
					MessageBox.Show(this.GetTranslation(50001, "'%ID%' already exists").Replace("%ID%", this.txtNewDeviceID.Text));
					return false;
				}
			}
			if (this.ShowJobLevel)
			{
				if (this.SelectedJob == null)
				{
					MessageBox.Show(this.GetTranslation(31021, "Select a job"));
					return false;
				}
				if (this.SelectedJob.ItemType.Name == "NewItemPlaceholder" && string.IsNullOrEmpty(this.txtNewJobID.Text))
				{
					MessageBox.Show(this.GetTranslation(31022, "Specify an ID for the new job"));
					return false;
				}
				if (this.SelectedJob.ItemType.Name == "NewItemPlaceholder" && !this.UserIsAuthorisedTo("AllowDuplicateJobID") && !this.UserIsAuthorisedTo("DefaultDS6") && !this.CheckItemIDUnique(this.txtNewJobID.Text, this.SelectedJob, "Job"))
				{
					MessageBox.Show(this.GetTranslation(50001, "'%ID%' already exists").Replace("%ID%", this.txtNewJobID.Text));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Asks plugins, via ActionOccurred, to search for items of the given type matching the ID.
		/// The ID counts as taken only if a returned item under the site root has exactly that ID
		/// and a different GUID from infoItem. It returns true when the site root is missing, the
		/// search does not succeed, or no matches dictionary comes back.
		/// </summary>
		private bool CheckItemIDUnique(string itemID, IInformationItem infoItem, string itemTypeName)
		{
			bool result = true;
			if (this.InformationManager.SiteRootItem != null)
			{
				IDSPluginAction iDSPluginAction = this.CreatePluginAction("RequestSearchMatchingItems");
				iDSPluginAction.SetActionDataValue("ItemType", itemTypeName);
				iDSPluginAction.SetActionDataValue("SearchText", itemID);
				// A population depth of 0 is passed with the request.
				iDSPluginAction.SetActionDataValue("PopulationDepth", 0);
				this.OnActionOccurred(new DSPluginActionEventArgs(iDSPluginAction));
				if (iDSPluginAction.Response.Result == ActionResult.Success)
				{
					Dictionary<Guid, IInformationItem> dictionary = iDSPluginAction.Response.GetResponseDataValue("MatchingItems", null) as Dictionary<Guid, IInformationItem>;
					if (dictionary != null)
					{
						foreach (IInformationItem current in dictionary.Values)
						{
							if (current.IsDescendantOf(this.InformationManager.SiteRootItem) && current.ID == itemID && current.Guid != infoItem.Guid)
							{
								result = false;
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Marks requests as coming from this window; the method is virtual so that derived classes
		/// can supply another action.
		/// </summary>
		protected virtual IDSPluginAction CreatePluginAction(string actionType)
		{
			return new DSPluginAction(actionType)
			{
				Source = "QuickSaveWindow"
			};
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = new bool?(false);
			base.Close();
		}

		/// <summary>
		/// Example without Translations: GetTranslation(31014, "Select a company") returns
		/// "!31014:Select a company".
		/// </summary>
		protected string GetTranslation(int textID, string defaultText)
		{
			return this.GetTranslation(textID, defaultText, false);
		}

		protected string GetTranslation(int textID, string defaultText, bool stripAccessCharacters)
		{
			string text = "";
			if (this.Translations != null)
			{
				text = this.Translations[textID, defaultText].Text;
				if (stripAccessCharacters && text != null)
				{
					// Removes the "&" and "_" access-key markers when the caller asks for them to
					// be stripped.
					text = text.Replace("&", "");
					text = text.Replace("_", "");
				}
			}
			else
			{
				text = "!" + textID + ":" + defaultText;
			}
			return text;
		}

		/// <summary>
		/// Recomputes the proposed job ID on every device combo-box change.
		/// </summary>
		private void CmbDevice_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if (comboBox != null)
			{
				this.NewJobIdFromDeviceId(comboBox.SelectedItem as IInformationItem);
			}
		}

		/// <summary>
		/// Takes the highest trailing job number across all jobs of all devices under the patient
		/// chosen in cmbPatient, and proposes the picked device's ID plus "-J" and the next number.
		/// Example: jobs "D1-J3" and "D2-J7" give device "D1" the proposal "D1-J8". Placeholder
		/// devices and a missing patient leave NewJobID unchanged.
		/// </summary>
		private void NewJobIdFromDeviceId(IInformationItem deviceItem)
		{
			if (deviceItem != null && deviceItem.ItemTypeName != "NewItemPlaceholder")
			{
				IInformationItem informationItem = this.cmbPatient.SelectedItem as IInformationItem;
				if (informationItem != null)
				{
					int i = 0;
					foreach (IInformationItem current in informationItem.FindMatchingItems(null, "Device"))
					{
						foreach (IInformationItem current2 in current.FindMatchingItems(null, "Job"))
						{
							int num = this.JobNumber(current2.ID);
							if (num > i)
							{
								i = num;
							}
						}
					}
					this.NewJobID = deviceItem.ID + "-J" + (i + 1).ToString(CultureInfo.CurrentCulture);
				}
			}
		}

		/// <summary>
		/// Reads the run of digits at the end of the ID. They are collected backwards and then
		/// restored by DSTools.ReverseString: "D1-J12" collects "21", reverses to "12" and returns
		/// 12. No trailing digit, or a number too large for int, makes TryParse fail and returns 0.
		/// </summary>
		private int JobNumber(string jobId)
		{
			int result = 0;
			if (!string.IsNullOrEmpty(jobId))
			{
				List<char> list = jobId.ToCharArray().ToList<char>();
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (!char.IsDigit(list[i]))
					{
						break;
					}
					stringBuilder.Append(list[i]);
				}
				int num;
				if (int.TryParse(DSTools.ReverseString(stringBuilder.ToString()), out num))
				{
					result = num;
				}
			}
			return result;
		}

		protected virtual void OnActionOccurred(DSPluginActionEventArgs eventArgs)
		{
			// The handler is copied to a local first, so a subscriber removed between the null
			// check and the call cannot cause a null invocation.
			EventHandler<DSPluginActionEventArgs> actionOccurred = this.ActionOccurred;
			if (actionOccurred != null)
			{
				actionOccurred(this, eventArgs);
			}
		}
	}
}
