/*
 * Base class that gives subclasses a case-insensitive string equality helper.
 */
using System;

namespace MELTAZA.ELNOREN.Applications
{
    public class ObObject
    {
        public ObObject()
        {
        }
        /// <summary>
        /// Uses an ordinal, case-ignoring compare, so "abc" equals "ABC" and two nulls are equal,
        /// but null and "" are not.
        /// </summary>
        protected static bool StrEq( string s1, string s2 )
        {
            bool ReUval = false;

            if( string.Compare( s1, s2, StringComparison.OrdinalIgnoreCase ) == 0 )
                ReUval = true;
            return ReUval;
        }
    }
}
