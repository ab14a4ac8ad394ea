using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>A filter whose value is typed as text.</summary>
    public class FlexibleFilterTextItem : IFlexibleFilterItem
    {
        private object filterValue;

        public FlexibleFilterTextItem(string filterName)
        {
            FilterName = filterName;
        }

        public string DisplayLabel { get; set; }
        public string FilterName { get; set; }
        public double FilterCost { get; set; }
        public event EventHandler<EventArgs> FilterChanged;

        public object FilterValue
        {
            get { return filterValue; }
            set
            {
                filterValue = value;
                if (FilterChanged != null)
                    FilterChanged(this, EventArgs.Empty);
            }
        }

        public bool HasValue
        {
            get { return !string.IsNullOrEmpty(filterValue as string); }
        }

        public virtual FrameworkElement GetFilterControl()
        {
            TextBox box = new TextBox() { Text = filterValue as string ?? string.Empty, ToolTip = DisplayLabel };
            box.TextChanged += (s, e) => FilterValue = box.Text;
            return box;
        }
    }

    /// <summary>A filter whose value is picked from a list of keys with display names.</summary>
    public class FlexibleFilterComboItem : FlexibleFilterTextItem
    {
        private readonly List<KeyValuePair<string, string>> possibleValues = new List<KeyValuePair<string, string>>();

        public FlexibleFilterComboItem(string filterName)
            : base(filterName)
        {
        }

        public IList<KeyValuePair<string, string>> PossibleValues
        {
            get { return possibleValues; }
        }

        public void AddPossibleValue(string key, string displayName)
        {
            possibleValues.Add(new KeyValuePair<string, string>(key, displayName));
        }

        public override FrameworkElement GetFilterControl()
        {
            ComboBox box = new ComboBox() { ItemsSource = possibleValues, DisplayMemberPath = "Value", SelectedValuePath = "Key", ToolTip = DisplayLabel };
            box.SelectedValue = FilterValue;
            box.SelectionChanged += (s, e) => FilterValue = box.SelectedValue;
            return box;
        }
    }
}
