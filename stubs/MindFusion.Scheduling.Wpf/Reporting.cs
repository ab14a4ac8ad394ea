// Stand-in for MindFusion.Scheduling.Reporting (a printable table of a schedule's items), which no
// package registry serves. Written from 009 CalReporting: the report lists the items of a period as
// a table (columns by property name, sorted, grouped, filtered and worded through the report's
// events) in a FlowDocument, shown in a preview window that can print it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MindFusion.Scheduling.Reporting
{
    public enum Sort { None, Ascending, Descending }

    public enum ReportGroupType { None, Contacts, Resources, Locations, Tasks }

    public class ReportStyle
    {
        public Brush Background { get; set; }
        public AlignmentX HorizontalContentAlignment { get; set; }
        public Brush TopBorderBrush { get; set; }
        public double TopBorderThickness { get; set; }
        public Brush LeftBorderBrush { get; set; }
        public double LeftBorderThickness { get; set; }
        public Brush BottomBorderBrush { get; set; }
        public double BottomBorderThickness { get; set; }
        public Brush RightBorderBrush { get; set; }
        public double RightBorderThickness { get; set; }
    }

    public class ReportColumn
    {
        public ReportColumn()
        {
            ContentStyle = new ReportStyle();
            AlternativeContentStyle = new ReportStyle();
        }

        public string Property { get; set; }
        public string Header { get; set; }
        public double Width { get; set; }
        public Sort Sort { get; set; }
        public int SortPriority { get; set; }
        public ReportStyle ContentStyle { get; private set; }
        public ReportStyle AlternativeContentStyle { get; private set; }
    }

    public class ReportOptions
    {
        public ReportOptions()
        {
            HeaderStyle = new ReportStyle();
            ContentStyle = new ReportStyle();
            GroupHeaderStyle = new ReportStyle();
            AbsoluteColumnWidth = true;
        }

        public ReportStyle HeaderStyle { get; private set; }
        public ReportStyle ContentStyle { get; private set; }
        public ReportStyle GroupHeaderStyle { get; private set; }
        public bool AbsoluteColumnWidth { get; set; }
        public ReportGroupType GroupType { get; set; }
        public string DocumentName { get; set; }
        public double HeaderSpacing { get; set; }
    }

    public class ReportFilterItemEventArgs : EventArgs
    {
        public ReportFilterItemEventArgs(Item item) { Item = item; }
        public Item Item { get; private set; }
        /// <summary>True leaves the item out of the report.</summary>
        public bool Filter { get; set; }
    }

    public class ReportQueryTextEventArgs : EventArgs
    {
        public ReportQueryTextEventArgs(Item item, ReportColumn column, object value, string representation)
        {
            Item = item; Column = column; Value = value; Representation = representation;
        }
        public Item Item { get; private set; }
        public ReportColumn Column { get; private set; }
        public object Value { get; private set; }
        public string Representation { get; set; }
    }

    public class ReportQueryStyleEventArgs : EventArgs
    {
        public ReportQueryStyleEventArgs(Item item, ReportColumn column, ReportStyle style)
        {
            Item = item; Column = column; Style = style;
        }
        public Item Item { get; private set; }
        public ReportColumn Column { get; private set; }
        public ReportStyle Style { get; set; }
    }

    public class ReportQueryHeaderTextEventArgs : EventArgs
    {
        public ReportQueryHeaderTextEventArgs(ReportColumn column, string text) { Column = column; Text = text; }
        public ReportColumn Column { get; private set; }
        public string Text { get; set; }
    }

    public class Report
    {
        readonly Schedule schedule;
        readonly List<ReportColumn> columns = new List<ReportColumn>();

        public Report(Schedule schedule)
        {
            this.schedule = schedule;
            Options = new ReportOptions();
        }

        public event EventHandler<ReportQueryTextEventArgs> QueryText;
        public event EventHandler<ReportQueryStyleEventArgs> QueryStyle;
        public event EventHandler<ReportFilterItemEventArgs> FilterItem;
        public event EventHandler<ReportQueryHeaderTextEventArgs> QueryHeaderText;

        public ReportOptions Options { get; private set; }
        public IList<ReportColumn> Columns { get { return columns; } }

        public ReportColumn CreateColumn()
        {
            ReportColumn column = new ReportColumn();
            columns.Add(column);
            return column;
        }

        /// <summary>The items of the period that pass FilterItem, sorted by the sorting columns
        /// (lowest SortPriority first), under their group names.</summary>
        public IList<KeyValuePair<string, List<Item>>> GetGroups(DateTime from, DateTime to)
        {
            List<Item> items = new List<Item>();
            foreach (Item item in schedule.GetAllItems(from, to))
            {
                ReportFilterItemEventArgs e = new ReportFilterItemEventArgs(item);
                if (FilterItem != null) FilterItem(this, e);
                if (!e.Filter) items.Add(item);
            }
            IOrderedEnumerable<Item> sorted = items.OrderBy(i => 0);
            foreach (ReportColumn column in columns.Where(c => c.Sort != Sort.None).OrderBy(c => c.SortPriority))
            {
                ReportColumn c = column;
                sorted = c.Sort == Sort.Ascending
                    ? sorted.ThenBy(i => ValueOf(i, c.Property) as IComparable)
                    : sorted.ThenByDescending(i => ValueOf(i, c.Property) as IComparable);
            }
            List<KeyValuePair<string, List<Item>>> groups = new List<KeyValuePair<string, List<Item>>>();
            foreach (Item item in sorted)
            {
                foreach (string group in GroupsOf(item))
                {
                    int index = groups.FindIndex(g => g.Key == group);
                    if (index < 0)
                    {
                        groups.Add(new KeyValuePair<string, List<Item>>(group, new List<Item>()));
                        index = groups.Count - 1;
                    }
                    groups[index].Value.Add(item);
                }
            }
            return groups;
        }

        /// <summary>The cell text: the property value (lists joined by ", "), as QueryText words it.</summary>
        public string GetText(Item item, ReportColumn column)
        {
            object value = ValueOf(item, column.Property);
            string text;
            IEnumerable list = value as IEnumerable;
            if (list != null && !(value is string)) text = string.Join(", ", list.Cast<object>().Select(o => Convert.ToString(o)));
            else text = Convert.ToString(value);
            ReportQueryTextEventArgs e = new ReportQueryTextEventArgs(item, column, value, text);
            if (QueryText != null) QueryText(this, e);
            return e.Representation;
        }

        public FlowDocument CreateDocument(DateTime from, DateTime to)
        {
            FlowDocument document = new FlowDocument { PagePadding = new Thickness(40), FontSize = 11 };
            if (!string.IsNullOrEmpty(Options.DocumentName))
                document.Blocks.Add(new Paragraph(new Run(Options.DocumentName)) { FontSize = 16, FontWeight = FontWeights.Bold });
            Table table = new Table { CellSpacing = Options.HeaderSpacing };
            foreach (ReportColumn column in columns)
                table.Columns.Add(new TableColumn { Width = new GridLength(column.Width, Options.AbsoluteColumnWidth ? GridUnitType.Pixel : GridUnitType.Star) });
            TableRowGroup rows = new TableRowGroup();
            // Only the background of HeaderStyle reaches the header row here. Options.ContentStyle
            // is never read by this stub.
            TableRow header = new TableRow { Background = Options.HeaderStyle.Background };
            foreach (ReportColumn column in columns)
            {
                ReportQueryHeaderTextEventArgs e = new ReportQueryHeaderTextEventArgs(column, column.Header);
                if (QueryHeaderText != null) QueryHeaderText(this, e);
                header.Cells.Add(new TableCell(new Paragraph(new Run(e.Text)) { FontWeight = FontWeights.Bold }));
            }
            rows.Rows.Add(header);
            foreach (KeyValuePair<string, List<Item>> group in GetGroups(from, to))
            {
                if (Options.GroupType != ReportGroupType.None)
                {
                    TableRow groupRow = new TableRow { Background = Options.GroupHeaderStyle.Background };
                    groupRow.Cells.Add(new TableCell(new Paragraph(new Run(group.Key))) { ColumnSpan = Math.Max(1, columns.Count) });
                    rows.Rows.Add(groupRow);
                }
                int n = 0;
                foreach (Item item in group.Value)
                {
                    TableRow row = new TableRow();
                    foreach (ReportColumn column in columns)
                    {
                        ReportQueryStyleEventArgs e = new ReportQueryStyleEventArgs(item, column, n % 2 == 0 ? column.ContentStyle : column.AlternativeContentStyle);
                        if (QueryStyle != null) QueryStyle(this, e);
                        // Of each style, this stub applies only Background. Alignment and border
                        // brushes and thicknesses are kept on ReportStyle but never drawn, whereas
                        // the library's report uses them for cell layout and borders.
                        row.Cells.Add(new TableCell(new Paragraph(new Run(GetText(item, column)))) { Background = e.Style != null ? e.Style.Background : null });
                    }
                    rows.Rows.Add(row);
                    n++;
                }
            }
            table.RowGroups.Add(rows);
            document.Blocks.Add(table);
            return document;
        }

        /// <summary>Shows the report of the period in a window that can print it.</summary>
        public void PrintPreview(DateTime from, DateTime to, string title)
        {
            FlowDocument document = CreateDocument(from, to);
            Window window = new Window { Title = title, Width = 900, Height = 700 };
            window.Content = new FlowDocumentReader { Document = document, ViewingMode = FlowDocumentReaderViewingMode.Page };
            window.ShowDialog();
        }

        IEnumerable<string> GroupsOf(Item item)
        {
            switch (Options.GroupType)
            {
                case ReportGroupType.Contacts:
                    return Names(item.Contacts);
                case ReportGroupType.Resources:
                    return Names(item.Resources);
                case ReportGroupType.Locations:
                    return new[] { item.Location != null ? item.Location.ToString() : string.Empty };
                case ReportGroupType.Tasks:
                    return new[] { item.Task != null ? item.Task.ToString() : string.Empty };
                default:
                    return new[] { string.Empty };
            }
        }

        static IEnumerable<string> Names(IEnumerable resources)
        {
            List<string> names = resources.Cast<object>().Select(r => Convert.ToString(r)).Distinct().ToList();
            if (names.Count == 0) names.Add(string.Empty);
            return names;
        }

        static object ValueOf(Item item, string property)
        {
            if (string.IsNullOrEmpty(property)) return null;
            System.Reflection.PropertyInfo info = item.GetType().GetProperty(property);
            return info != null ? info.GetValue(item, null) : null;
        }
    }
}
