/*
 * Event data for printing search results: the DataGrid to print, plus search-option and
 * time-period text and an untyped special action. All of these can be set after construction.
 */
using System;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class SearchResultPrintEventArgs : EventArgs
    {
        public SearchResultPrintEventArgs()
        {
        }

        public SearchResultPrintEventArgs(DataGrid dataGrid)
        {
            DataGrid = dataGrid;
        }

        public DataGrid DataGrid { get; set; }
        public string SearchOptions { get; set; }
        public string TimePeriod { get; set; }
        public object SpecialAction { get; set; }
    }
}
