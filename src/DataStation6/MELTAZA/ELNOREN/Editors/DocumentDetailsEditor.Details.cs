using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The details view shared by the company, patient, device and job details editors: the
    /// editor's item (DetailsItem) with a row for each of its fields (DetailsFields), and a task
    /// pane context with the actions on that item.
    /// </summary>
    public partial class DocumentDetailsEditor
    {
        public DocumentDetailsEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The item the editor shows; each details editor names one of its related items.
        /// </summary>
        protected virtual IInformationItem DetailsItem
        {
            get { return null; }
        }

        /// <summary>
        /// The fields of the item: property name and label.
        /// </summary>
        protected virtual IList<KeyValuePair<string, string>> DetailsFields
        {
            get { return new List<KeyValuePair<string, string>>(); }
        }

        public override IList<IInformationItem> OwnedInformationItems
        {
            get
            {
                IInformationItem item = DetailsItem;
                return item == null ? new List<IInformationItem>() : new List<IInformationItem> { item };
            }
        }

        public override IList<IOBPrintableControl> PrintableControls
        {
            get { return new List<IOBPrintableControl> { CreatePrintableControl(pnlDetails) }; }
        }

        protected override bool InitialiseAdditional()
        {
            bool result = base.InitialiseAdditional();
            ShowDetails();
            return result;
        }

        public override bool SetActive(IDSPlugin previousActivePlugin)
        {
            bool result = base.SetActive(previousActivePlugin);
            ShowDetails();
            UpdateDetailsTaskPane();
            return result;
        }

        /// <summary>
        /// Fills the view from the item: text for text fields, a date picker for dates and a check
        /// box for flags. The fields are read-only in print mode, for a deleted item and for a user
        /// who may not see the item's details.
        /// </summary>
        protected void ShowDetails()
        {
            grdDetails.Children.Clear();
            grdDetails.RowDefinitions.Clear();
            IInformationItem item = DetailsItem;
            txtHeader.Text = item == null ? string.Empty : item.SimpleDisplayString;
            if (item == null)
            {
                return;
            }

            IInformationItemBindableWrapper wrapper = item.GetBindableInformationItemWrapper();
            bool readOnly = IsPrintMode || item.IsDeleted || !CheckCanShowAdminDetailsForItem(item);
            foreach (KeyValuePair<string, string> field in DetailsFields)
            {
                object value = item.GetValue(field.Key, null);
                Binding binding = new Binding("Value") { Source = wrapper[field.Key], Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                Control editor;
                if (value is DateTime)
                {
                    editor = new DatePicker { IsEnabled = !readOnly };
                    editor.SetBinding(DatePicker.SelectedDateProperty, binding);
                }
                else if (value is bool)
                {
                    editor = new CheckBox { IsEnabled = !readOnly, VerticalAlignment = VerticalAlignment.Center };
                    editor.SetBinding(CheckBox.IsCheckedProperty, binding);
                }
                else
                {
                    editor = new TextBox { IsReadOnly = readOnly };
                    editor.SetBinding(TextBox.TextProperty, binding);
                }
                editor.Margin = new Thickness(2);
                editor.Name = "field" + field.Key;

                Label label = new Label { Content = field.Value };
                int row = grdDetails.RowDefinitions.Count;
                grdDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(label, row);
                Grid.SetRow(editor, row);
                Grid.SetColumn(editor, 1);
                grdDetails.Children.Add(label);
                grdDetails.Children.Add(editor);
            }
        }

        protected static KeyValuePair<string, string> Field(string propertyName, string label)
        {
            return new KeyValuePair<string, string>(propertyName, label);
        }

        /// <summary>
        /// The editor's task pane context: add the sub item the item takes (for a company also a
        /// company or group), view or create its notes, export, print the details page (the host's
        /// print of this editor), delete, quick create and calendar.
        /// </summary>
        protected virtual void UpdateDetailsTaskPane()
        {
            IOBTaskPaneContext context = TaskPaneContext;
            IInformationItem item = DetailsItem;
            if (context == null || item == null)
            {
                return;
            }
            context.RootItem.Items.Clear();

            IOBTaskPaneItem section = context.RootItem.Add("Details", TaskPaneItemDisplayType.Parent, item.SimpleDisplayString);
            section.IsExpanded = true;
            switch (item.ItemType.Name)
            {
                case "Company":
                    section.Add("Details:AddPatient", TaskPaneItemDisplayType.Task, GetTranslation(10112, "Add Patient")).Clicked += taskPanePatientAdd_Clicked;
                    section.Add("Details:AddCompany", TaskPaneItemDisplayType.Task, GetTranslation(10101, "Add Company")).Clicked += taskPaneCompanyAdd_Clicked;
                    section.Add("Details:AddGroup", TaskPaneItemDisplayType.Task, GetTranslation(10100, "Add Group")).Clicked += taskPaneGroupAdd_Clicked;
                    break;
                case "Patient":
                    section.Add("Details:AddDevice", TaskPaneItemDisplayType.Task, GetTranslation(10106, "Add Device")).Clicked += taskPaneDeviceAdd_Clicked;
                    break;
                case "Device":
                    section.Add("Details:AddJob", TaskPaneItemDisplayType.Task, GetTranslation(10107, "Add Job")).Clicked += taskPaneJobAdd_Clicked;
                    break;
            }
            if (CheckCanShowNoteForItem(item))
            {
                AddItemTask(section, "Details:ViewNotes", GetTranslation(10108, "View Notes"), item).Clicked += taskPaneNotesView_Clicked;
                AddItemTask(section, "Details:CreateNote", GetTranslation(10109, "Create Note"), item).Clicked += taskPaneNotesCreate_Clicked;
                AddItemTask(section, "Details:Reminder", GetTranslation(10115, "Job Reminder"), item).Clicked += taskPaneJobReminder_Clicked;
            }
            AddItemTask(section, "Details:Export", GetTranslation(10116, "Export"), item).Clicked += taskPaneItemExport_Clicked;
            AddItemTask(section, "Details:Print", GetTranslation(1005, "Print"), item).Clicked += (sender, e) => RequestPrint(null);
            AddItemTask(section, "Details:Delete", GetTranslation(20016, "Delete Item"), item).Clicked += taskPaneItemDelete_Clicked;

            if (QuickCreateSupportedByInstalledApplications)
            {
                AddQuickCreateTaskPaneSection(context);
            }
            AddCalendarTaskPaneSection(context);
            TaskPaneManager.SetCurrent(context);
        }

        private static IOBTaskPaneItem AddItemTask(IOBTaskPaneItem section, string key, string text, IInformationItem item)
        {
            IOBTaskPaneItem task = section.Add(key, TaskPaneItemDisplayType.Task, text);
            task.AssociatedData = item;
            return task;
        }
    }
}
