/*
 * Defines a node for a bindable tree of text entries: each node holds a description, two flags and
 * a collection of child nodes of the same type, so nodes can nest to any depth. All four values
 * are WPF dependency properties, so bindings see changes made through the setters, and adding or
 * removing children raises collection-change notifications through the ObservableCollection.
 */
using MELTAZA.ELNOREN.Tools;
using System;
using System.Windows;
using System.Collections.ObjectModel;

namespace MELTAZA.ELNOREN.Forms.WPF
    {
    public class ChangedDataItem : DependencyObject
        {
        #region Dependency properties

        public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register("Description", typeof(String), typeof(ChangedDataItem));

        public String Description
            {
            get
                {
                return (String)GetValue(DescriptionProperty);
                }
            set
                {
                SetValue(DescriptionProperty, value);
                }
            }

        /// <summary>
        /// Registered without metadata, so IsHeader and CanShow start as false and Description as
        /// null until they are set.
        /// </summary>
        public static readonly DependencyProperty IsHeaderProperty =
            DependencyProperty.Register("IsHeader", typeof(Boolean), typeof(ChangedDataItem));

        public Boolean IsHeader
            {
            get
                {
                return (Boolean)GetValue(IsHeaderProperty);
                }
            set
                {
                SetValue(IsHeaderProperty, value);
                }
            }

        public static readonly DependencyProperty CanShowProperty =
            DependencyProperty.Register("CanShow", typeof(Boolean), typeof(ChangedDataItem));

        public Boolean CanShow
            {
            get
                {
                return (Boolean)GetValue(CanShowProperty);
                }
            set
                {
                SetValue(CanShowProperty, value);
                }
            }

        public static readonly DependencyProperty SubChangesProperty =
            DependencyProperty.Register("SubChanges", typeof(ObservableCollection<ChangedDataItem>), typeof(ChangedDataItem));

        public ObservableCollection<ChangedDataItem> SubChanges
            {
            get
                {
                return (ObservableCollection<ChangedDataItem>)GetValue(SubChangesProperty);
                }
            set
                {
                SetValue(SubChangesProperty, value);
                }
            }
        #endregion

        /// <summary>
        /// Each instance gets its own empty child collection here, because a collection placed in
        /// the registration's default metadata would be shared by every node. Since it is set as a
        /// local value, SubChanges is not null after construction unless a caller later assigns
        /// null.
        /// </summary>
        public ChangedDataItem():base()
            {
                     SubChanges = new ObservableCollection<ChangedDataItem>();
            }
        }
    }
