/*
 * Carries row-update progress as a count of rows done and rows still to do, both settable after
 * construction. Gives adapter subclasses a shared property-name constant and a case-insensitive
 * string comparison.
 */
using MELTAZA.ELNOREN.Tools;
using System;

namespace MELTAZA.ELNOREN.Jalroren
{
    public class RowUpdateEventArgs: EventArgs
    {
        private int rowsDone;
        private int rowsTodo;

        public RowUpdateEventArgs(int rowsDone, int rowsTodo)
        {
            this.rowsDone = rowsDone;
            this.rowsTodo = rowsTodo;
        }

        public int RowsDone
        {
            get { return this.rowsDone; }
            set { this.rowsDone = value; }
        }
        public int RowsToDo
        {
            get { return this.rowsTodo; }
            set { this.rowsTodo = value; }
        }
    }

    public class OBDataAdapterBase
    {
        #region public constants
        public const string DoNotUpdatePropertyName = "OBDoNotUpdate";
        
        #endregion
        #region protectedfunctions
        /// <summary>
        /// Compares 2 Strings without case sensitive
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        protected static bool StrEq(string s1, string s2)
        {
            bool retVal = false;
            // The ordinal comparison ignores culture, so the result is the same on any locale; two
            // null strings compare as equal, while null against non-null does not.
            if (String.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0)
            {
                retVal = true;
            }
            return retVal;
        }
        #endregion
    }
}
