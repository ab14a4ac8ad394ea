using System;
using System.Collections.Generic;
using System.Windows;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Custom wrapper section of the StaffMember information
    /// </summary>
    public class StaffWrapper : DependencyObject
    {
        // Note - we're not binding to the full wrapper class so don't bother with dependant properties (which will need binding explicitly else updates won't happen), they're not really needed in this class
        // but left in for info if used elsewhere

        public static readonly DependencyProperty IDProperty = DependencyProperty.Register("ID", typeof(String), typeof(StaffWrapper));
        /// <summary>
        /// Values are held in dependency properties, but the class itself is not bound, so changes
        /// are not pushed anywhere automatically.
        /// </summary>
        public String ID
        {
            get { return (String)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(String), typeof(StaffWrapper));
        public String Name
        {
            get { return (String)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty StaffRolesProperty = DependencyProperty.Register("StaffRoles", typeof(IList<StaffRole>), typeof(StaffWrapper));
        /// <summary>
        /// The list is stored as given, so edits to it in place raise no property change.
        /// </summary>
        public IList<StaffRole> StaffRoles
        {
            get { return (IList<StaffRole>)GetValue(StaffRolesProperty); }
            set { SetValue(StaffRolesProperty, value); }
        }
        
        public static readonly DependencyProperty MappedUserGuidProperty = DependencyProperty.Register("MappedUserGuid", typeof(Guid), typeof(StaffWrapper));
        /// <summary>
        /// Reads back Guid.Empty until a value is set, since that is the default for the registered
        /// Guid type.
        /// </summary>
        public Guid MappedUserGuid
        {
            get { return (Guid)GetValue(MappedUserGuidProperty); }
            set { SetValue(MappedUserGuidProperty, value); }

        }

        public static readonly DependencyProperty MappedUserNameProperty = DependencyProperty.Register("MappedUserName", typeof(String), typeof(StaffWrapper));
        public String MappedUserName
        {
            get { return (string)GetValue(MappedUserNameProperty); }
            set { SetValue(MappedUserNameProperty, value); }
        }


        /// <summary>
        /// This is a plain property and not a dependency property, so it has no change
        /// notification.
        /// </summary>
        public IInformationItem WrappedStaffMemberItem { get; set; }

    }
}
