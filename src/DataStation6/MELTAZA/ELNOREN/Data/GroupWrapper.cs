/*
 * Wraps an information item that stands for a group as a WPF dependency object, with its Name and
 * Guid exposed as dependency properties for binding. Group membership is stored as child items of
 * type GroupedPatient, each holding a PatientGuid value. AddPatient creates such a child through
 * the information manager and RemovePatient deletes matching ones. Both set GroupContentChanged so
 * callers can tell the group's contents were edited.
 */
using System;
using System.Linq;
using System.Windows;
using MELTAZA.ELNOREN.Data;


namespace MELTAZA.ELNOREN.Data
{
    // Basic wrapper class to support quick handling of groups, included as part of WrapperClasses.cs as these are tightly related to allow
    // easy deletion of them later as required
    public class GroupWrapper : DependencyObject
    {
        public IInformationItem WrappedGroupItem { get; set; }
        
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(String), typeof(GroupWrapper));
        public String Name
        {
            get { return (String)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        
        public static readonly DependencyProperty GuidProperty = DependencyProperty.Register("Guid", typeof(Guid), typeof(GroupWrapper));
        public Guid Guid
        {
            get { return (Guid)GetValue(GuidProperty); }
            set { SetValue(GuidProperty, value); }
        } 
        
        /// <summary>
        /// Deletes each GroupedPatient child whose PatientGuid equals patientGuid; WrappedGroupItem
        /// must be set before calling.
        /// </summary>
        public void RemovePatient(Guid patientGuid)
        {
			var unassignablePtItems =
                from p in WrappedGroupItem
                where p.ItemType.Name == "GroupedPatient"
                select p;

			foreach(var item in unassignablePtItems)
			{
				if(item.GetValueAsGuid("PatientGuid") == patientGuid)
				{
					WrappedGroupItem.DeleteItem(item.Guid, false);
				}
				GroupContentChanged = true;
			}
        }
        /// <summary>
        /// The new child is named after the patient's Guid string and added under WrappedGroupItem
        /// through the given manager.
        /// </summary>
        public void AddPatient(Guid patientGuid,IInformationManager informationManager)
        {
            var newItem = informationManager.CreateNewItem(patientGuid.ToString(), "GroupedPatient");
            newItem.SetValue("PatientGuid", patientGuid);
            informationManager.AddItem(this.WrappedGroupItem, newItem);
            GroupContentChanged = true;
        }
        
        public Boolean GroupContentChanged { get; set; }
    }
}
