/*
 * Models one printable section as a WPF dependency object that holds a display name, an
 * identifier, and two flags: whether the section is selected for printing and whether users may
 * change that choice. Each CLR property reads and writes through a dependency property registered
 * below, so bindings and code share one stored value.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    using System.Windows;

    public class OBPrintableSection : DependencyObject, IOBPrintableSection
    {
        public string PrintableSectionDisplayName 
        { 
            get { return (string)GetValue(PrintableSectionDisplayNameProperty); }
            set { SetValue(PrintableSectionDisplayNameProperty, value); }
        }

        public Guid PrintableSectionGUID 
        {
            get { return (Guid)GetValue(PrintableSectionGUIDProperty); }
            set { SetValue(PrintableSectionGUIDProperty, value); }
        }

        /// <summary>
        /// IsSelected represents the state of whether this section has been selected to print
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// SelectionChangeable represents whether the IsSelected property can be changed by users
        /// </summary>
        public bool SelectionChangeable
        {
            get { return (bool)GetValue(SelectionChangeableProperty); }
            set { SetValue(SelectionChangeableProperty, value); }
        }

        public OBPrintableSection()
        {
            // Both flags are registered without metadata, so their default is false; setting them
            // here makes each new section start selected and changeable.
            IsSelected = true;
            SelectionChangeable = true;
        }

        /// <summary>
        /// None of these registrations pass metadata, so each property gets its type's default
        /// value and no change callback.
        /// </summary>
        public static readonly DependencyProperty PrintableSectionDisplayNameProperty = DependencyProperty.Register(
            "PrintableSectionDisplayName", typeof(string), typeof(OBPrintableSection));

        public static readonly DependencyProperty PrintableSectionGUIDProperty = DependencyProperty.Register(
            "PrintableSectionGUID", typeof(Guid), typeof(OBPrintableSection));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(OBPrintableSection));

        public static readonly DependencyProperty SelectionChangeableProperty = DependencyProperty.Register(
            "SelectionChangeable", typeof(bool), typeof(OBPrintableSection));

    }
}
