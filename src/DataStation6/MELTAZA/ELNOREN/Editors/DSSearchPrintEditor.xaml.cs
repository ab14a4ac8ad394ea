/*
 * Builds a printable copy of a search result grid for a document editor. Reading PrintableControls
 * fills the layout grid in a fixed order: a search options block, then a gray header row made from
 * the grid's column headers, then one row per result. It then wraps each child as a printable
 * control. The element type of the result list decides which fields go into which cells of a row.
 * InitialisePrintMode sizes everything to its preferred size before printing, and every step reads
 * from the print arguments passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DSSearchPrint;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.DSSearch;

namespace MELTAZA.ELNOREN.Editors
{
    public partial class DSSearchPrintEditor : DocumentEditor
    {
        /// <summary>
        /// Holds the data grid, time period and search options text that every print step reads;
        /// the parameterless constructor leaves it null.
        /// </summary>
        private SearchResultPrintEventArgs printItems;
        public DSSearchPrintEditor()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only stores the print arguments; nothing is built until PrintableControls is read.
        /// </summary>
        public DSSearchPrintEditor(SearchResultPrintEventArgs args)
            : this()
        {
            printItems = args;
        }

        /// <summary>
        /// The "Search Result" string for the heading of the printed document.
        /// </summary>
        public override string PrintHeadingText
        {
            get
            {
                // The heading comes from the editor's translations, with the key and the English
                // text passed together to the indexer.
                return Translations[6016, "Search Result"].Text;
            }
        }

        public override IList<IOBPrintableControl> PrintableControls
        {
            get
            {
                // The order of these three calls sets the order of children in grdLayout, and so
                // the printed order: options first, then the column header row, then the result
                // rows.
                PrintSearchOptions();
                PrintColumnHeader(printItems.DataGrid);
                PrintSearchResults(printItems.DataGrid);
                IList<IOBPrintableControl> tempList = new List<IOBPrintableControl>();

                // Each child is wrapped in turn, so the returned list keeps the same order as the
                // layout grid.
                foreach (FrameworkElement element in grdLayout.Children)
                    tempList.Add(CreatePrintableControl(element));

                foreach (IOBPrintableControl printElement in tempList)
                {
                    // Makes each printed control a shared-size scope, so grid columns marked with
                    // a SharedSizeGroup inside it get matching widths within that control.
                    printElement.Control.SetValue(Grid.IsSharedSizeScopeProperty, true);

                    //Black background follows the controls background in the same way as DSPlanner.
                    var control = printElement.Control as Control;
                    // Only Control subclasses have a Background; other framework elements are left
                    // unchanged.
                    if (control != null)
                        control.Background = Brushes.Transparent;
                }

                return tempList;
            }
        }

        /// <summary>
        /// Picks the row builder by testing ItemsSource against each result list type in turn, and
        /// the first match wins. If ItemsSource is none of these lists or is null, no result rows
        /// are added and only the options and the header are printed.
        /// </summary>
        private void PrintSearchResults(DataGrid currentData)
        {
            // we have to identify what type of search result we need to print
            if (currentData.ItemsSource as List<SearchPatient> != null)
                SearchPatient(currentData);

            else if (currentData.ItemsSource as List<SearchDevice> != null)
                SearchDevice(currentData);

            else if (currentData.ItemsSource as List<SearchJob> != null)
                SearchJob(currentData);

            else if (currentData.ItemsSource as List<SearchNote> != null)
                SearchNote(currentData);

            else if (currentData.ItemsSource as List<SearchAttachment> != null)
                SearchAttachment(currentData);

            else if (currentData.ItemsSource as List<SearchComponent> != null)
                SearchComponent(currentData);
        }

        private void PrintSearchOptions()
        {
            // An empty time period or empty options text collapses that line, so only the values
            // that were supplied appear in print.
            var searchOptionUserControl = new DSSearchOptions(Translations);
            searchOptionUserControl.TimePeriodText = printItems.TimePeriod;
            searchOptionUserControl.SearchOptionsText = printItems.SearchOptions;
            grdLayout.Children.Add(searchOptionUserControl);
        }

        private void PrintColumnHeader(DataGrid currentData)
        {
            var dssri = new DSSearchResultItem();
            // One header cell per data grid column, by index: a grid with five columns fills cells
            // 0 to 4 of the row.
            for (int i = 0; i < currentData.Columns.Count; i++)
            {
                // Header is typed as object, so a header that is not a string gives null text for
                // that cell.
                string columnHeader = currentData.Columns[i].Header as string;
                dssri[i].Text = columnHeader;
                dssri[i].Foreground = Brushes.White;
                dssri[i].FontWeight = FontWeights.Bold;
            }

            dssri.GridBackground = Brushes.Gray;
            grdLayout.Children.Add(dssri);
        }

        /// <summary>
        /// Writes one row per patient, five cells from ID to company, in the column order of the
        /// patient grid. An empty or null list adds no rows.
        /// </summary>
        private void SearchPatient(DataGrid currentData)
        {
            var result = currentData.ItemsSource as List<SearchPatient>;

            if (result != null && result.Count > 0)
            {
                DSSearchResultItem item = null;

                foreach (SearchPatient searchResult in result)
                {
                    // A new item is needed for each result: WPF will not add an element that
                    // already has a parent to grdLayout a second time.
                    item = new DSSearchResultItem();
                    item[0].Text = searchResult.ID;
                    item[1].Text = searchResult.LastName;
                    item[2].Text = searchResult.FirstName;
                    item[3].Text = searchResult.Address;
                    item[4].Text = searchResult.Company;
                    grdLayout.Children.Add(item);
                }
            }
        }

        private void SearchComponent(DataGrid currentData)
        {
            var result = currentData.ItemsSource as List<SearchComponent>;

            if (result != null && result.Count > 0)
            {
                DSSearchResultItem item = null;

                foreach (SearchComponent searchResult in result)
                {
                    item = new DSSearchResultItem();
                    // The component grid may or may not have a session date column, and the column
                    // count tells which layout it has. With seven columns, SessionDate goes in
                    // cell 2 and the remaining fields shift right, ending at cell 6. With six or
                    // fewer columns, Job takes cell 2 and CompanyName ends at cell 5.
                    if (currentData.Columns.Count > 6)
                    {
                        item[0].Text = searchResult.ArticleName;
                        item[1].Text = searchResult.ArticleNumber;
                        item[2].Text = searchResult.SessionDate;
                        item[3].Text = searchResult.Job;
                        item[4].Text = searchResult.Device;
                        item[5].Text = searchResult.PatientName;
                        item[6].Text = searchResult.CompanyName;
                    }
                    else
                    {
                        item[0].Text = searchResult.ArticleName;
                        item[1].Text = searchResult.ArticleNumber;
                        item[2].Text = searchResult.Job;
                        item[3].Text = searchResult.Device;
                        item[4].Text = searchResult.PatientName;
                        item[5].Text = searchResult.CompanyName;
                    }

                    grdLayout.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Device rows have five cells, with the item id first and the company last, matching the
        /// device grid columns.
        /// </summary>
        private void SearchDevice(DataGrid currentData)
        {
            var result = currentData.ItemsSource as List<SearchDevice>;

            if (result != null && result.Count > 0)
            {
                DSSearchResultItem item = null;

                foreach (SearchDevice searchResult in result)
                {
                    item = new DSSearchResultItem();
                    item[0].Text = searchResult.DeviceItemId;
                    item[1].Text = searchResult.ReportingSubGroup;
                    item[2].Text = searchResult.Device;
                    item[3].Text = searchResult.Patient;
                    item[4].Text = searchResult.Company;
                    grdLayout.Children.Add(item);
                }
            }
         }

        /// <summary>
        /// Attachment rows use eight cells, 0 to 7, the widest row built here. The header row fills
        /// only as many cells as the grid has columns.
        /// </summary>
        private void SearchAttachment(DataGrid currentData)
        {
            var result = currentData.ItemsSource as List<SearchAttachment>;

            if (result != null && result.Count > 0)
            {
                DSSearchResultItem item = null;

                foreach (SearchAttachment searchResult in result)
                {
                    item = new DSSearchResultItem();
                    item[0].Text = searchResult.Name;
                    item[1].Text = searchResult.NoteCategory;
                    item[2].Text = searchResult.NoteContent;
                    item[3].Text = searchResult.SignedBy;
                    item[4].Text = searchResult.Job;
                    item[5].Text = searchResult.Device;
                    item[6].Text = searchResult.Patient;
                    item[7].Text = searchResult.Company;
                    grdLayout.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Note rows put the note content first and the job last, seven cells in all.
        /// </summary>
        private void SearchNote(DataGrid currentData)
        {
            var result = currentData.ItemsSource as List<SearchNote>;

            if (result != null && result.Count > 0)
            {
                DSSearchResultItem item = null;

                foreach (SearchNote searchResult in result)
                {
                    item = new DSSearchResultItem();
                    item[0].Text = searchResult.NoteContent;
                    item[1].Text = searchResult.NoteCategory;
                    item[2].Text = searchResult.SignedBy;
                    item[3].Text = searchResult.Company;
                    item[4].Text = searchResult.Patient;
                    item[5].Text = searchResult.Device;
                    item[6].Text = searchResult.Job;
                    grdLayout.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Job rows have five cells, from the job id to the company.
        /// </summary>
        private void SearchJob(DataGrid currentData)
        {
            var result = currentData.ItemsSource as List<SearchJob>;

            if (result != null && result.Count > 0)
            {
                DSSearchResultItem item = null;

                foreach (SearchJob searchResult in result)
                {
                    item = new DSSearchResultItem();
                    item[0].Text = searchResult.ID;
                    item[1].Text = searchResult.JobType;
                    item[2].Text = searchResult.DeviceCode;
                    item[3].Text = searchResult.Patient;
                    item[4].Text = searchResult.Company;
                    grdLayout.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Force all the controls to be their preferred size. 
        /// This ensures that the SearchOptionUserControl is in correct size. (the lines are the same size)
        /// </summary>
        protected override bool InitialisePrintMode()
        {
            // Runs the base setup first and keeps its result, which is returned after sizing.
            bool status = base.InitialisePrintMode();
            DetermineInformationVisibility(false);
            // Measuring with infinite space lets each child report its full preferred size instead
            // of being limited to the window.
            Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            // Arranging at the desired size applies the measured sizes to the layout used for
            // printing.
            Arrange(new Rect(0, 0, DesiredSize.Width, DesiredSize.Height));
            return status;
        }



    }

}
