/*
 * Event data for a print request: an arbitrary object holding the items to print, plus an
 * attendant name and a start and end date. The items are fixed at construction because the field
 * is readonly and PrintItems has no setter, while the other properties stay settable.
 */
using System;

namespace MELTAZA.ELNOREN.Extensions
{
    public class CalPrintEventArgs : EventArgs
    {
        #region Private fields

        private readonly Object printItems;

        #endregion

        /// <summary>
        /// Leaves Attendant null and both dates at DateTime.MinValue.
        /// </summary>
        public CalPrintEventArgs()
        {
            printItems = null;
        }

        public CalPrintEventArgs(Object itemList)
        {
            printItems = itemList;
        }

        public CalPrintEventArgs(string attendant, Object itemList, DateTime startDate, DateTime endDate)
        {
            printItems = itemList;
            StartDate = startDate;
            EndDate = endDate;
            Attendant = attendant;
        }

        #region Public properties

        public string Attendant { get; set; }

        public DateTime EndDate { get; set; }

        public Object PrintItems
        {
            get { return printItems; }
        }

        public DateTime StartDate { get; set; }

        #endregion
    }
}
