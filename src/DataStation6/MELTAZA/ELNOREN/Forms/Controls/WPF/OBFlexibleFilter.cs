using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// A set of filters shown one under the other, each with its label and its own control.
    /// FilterChanged is raised whenever one of the filters changes; GetActiveFilters gives those
    /// that hold a value.
    /// </summary>
    public class OBFlexibleFilter : UserControl
    {
        private readonly List<IFlexibleFilterItem> filterItems = new List<IFlexibleFilterItem>();
        private readonly Grid grid = new Grid();

        public OBFlexibleFilter()
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Content = grid;
        }

        public event EventHandler<EventArgs> FilterChanged;

        public IList<IFlexibleFilterItem> FilterItems
        {
            get { return filterItems; }
        }

        public FlexibleFilterTextItem CreateTextFilter(string filterName, string displayLabel)
        {
            return new FlexibleFilterTextItem(filterName) { DisplayLabel = displayLabel, FilterValue = "" };
        }

        public FlexibleFilterComboItem CreateComboFilter(string filterName, string displayLabel)
        {
            return new FlexibleFilterComboItem(filterName) { DisplayLabel = displayLabel };
        }

        public void AddFilterItem(IFlexibleFilterItem filterItem)
        {
            filterItems.Add(filterItem);
            filterItem.FilterChanged += (sender, e) => OnFilterChanged();

            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Label label = new Label { Content = filterItem.DisplayLabel };
            FrameworkElement control = filterItem.GetFilterControl();
            control.Margin = new Thickness(2);
            Grid.SetRow(label, row);
            Grid.SetRow(control, row);
            Grid.SetColumn(control, 1);
            grid.Children.Add(label);
            grid.Children.Add(control);
        }

        public IList<IFlexibleFilterItem> GetActiveFilters()
        {
            return filterItems.Where(x => x.HasValue).ToList();
        }

        protected virtual void OnFilterChanged()
        {
            EventHandler<EventArgs> handler = FilterChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The common part of the filter items: name, label, value and the change event.
    /// </summary>
    public abstract class FlexibleFilterItem : IFlexibleFilterItem
    {
        private object filterValue;

        protected FlexibleFilterItem(string filterName)
        {
            FilterName = filterName;
            FilterCost = 1.0;
        }

        public event EventHandler<EventArgs> FilterChanged;

        public string DisplayLabel { get; set; }

        public string FilterName { get; set; }

        public object FilterValue
        {
            get { return filterValue; }
            set
            {
                if (!Equals(filterValue, value))
                {
                    filterValue = value;
                    EventHandler<EventArgs> handler = FilterChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// A value counts once it is neither null nor blank.
        /// </summary>
        public bool HasValue
        {
            get { return filterValue != null && !string.IsNullOrWhiteSpace(Convert.ToString(filterValue)); }
        }

        /// <summary>
        /// A relative weight: the dearer filters are the slower ones to check.
        /// </summary>
        public double FilterCost { get; set; }

        public abstract FrameworkElement GetFilterControl();
    }

    /// <summary>
    /// A filter on text the user types.
    /// </summary>
    public class FlexibleFilterTextItem : FlexibleFilterItem
    {
        public FlexibleFilterTextItem(string filterName) : base(filterName)
        {
        }

        public override FrameworkElement GetFilterControl()
        {
            TextBox textBox = new TextBox { Text = Convert.ToString(FilterValue) };
            textBox.TextChanged += (sender, e) => FilterValue = textBox.Text;
            return textBox;
        }
    }

    /// <summary>
    /// A filter on one of a list of values (key and display text); the empty first entry means
    /// no filter.
    /// </summary>
    public class FlexibleFilterComboItem : FlexibleFilterItem
    {
        private readonly List<KeyValuePair<string, string>> possibleValues = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("", "") };

        public FlexibleFilterComboItem(string filterName) : base(filterName)
        {
        }

        public IList<KeyValuePair<string, string>> PossibleValues
        {
            get { return possibleValues; }
        }

        public void AddPossibleValue(string key, string displayText)
        {
            possibleValues.Add(new KeyValuePair<string, string>(key, displayText));
        }

        public override FrameworkElement GetFilterControl()
        {
            ComboBox comboBox = new ComboBox { ItemsSource = possibleValues, DisplayMemberPath = "Value", SelectedValuePath = "Key", SelectedValue = FilterValue ?? "" };
            comboBox.SelectionChanged += (sender, e) => FilterValue = comboBox.SelectedValue;
            return comboBox;
        }
    }
}
