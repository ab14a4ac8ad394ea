/*
 * Describes one WHERE clause term as two expressions joined by an operator plus a search
 * condition, all starting empty or at nothing. It also collects arbitrary objects and serves as
 * its own enumerator over them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
namespace MELTAZA.ELNOREN.Jalroren
{
    class WhereCondition : IEnumerator, IEnumerable
    {

        #region PRIVATE_MEMBERS
        string expr1;
        OBDAQuery.WhereOperator op;
        string expr2;
        OBDAQuery.SearchCondition cond;
        /// <summary>
        /// Minus one means before the first item. Because GetEnumerator returns this same object,
        /// every enumeration shares this position, and a new foreach starts where the last one
        /// stopped until Reset is called.
        /// </summary>
        int position = -1;
        ArrayList objectList;
        #endregion

        #region PUBLICMETHODS
        public WhereCondition()
        {
            expr1 = string.Empty;
            expr2 = string.Empty;
            op = OBDAQuery.WhereOperator.nothing;
            cond = OBDAQuery.SearchCondition.nothing;
            objectList = new ArrayList();
        }

        public string Expression1
        {
            get { return expr1; }
            set { expr1 = value; }
        }
        public OBDAQuery.WhereOperator Op
        {
            get { return op; }
            set { op = value; }
        }
        public string Expression2
        {
            get { return expr2; }
            set { expr2 = value; }
        }
        public OBDAQuery.SearchCondition Cond
        {
            get { return cond; }
            set { cond = value; }
        }

        /// <summary>
        /// Set-only, so each assignment appends: assigning x and then y leaves two items.
        /// </summary>
        public object AddObject
        {
            set { objectList.Add(value); }
        }

        public object Current
        {
            get
            {
                try
                {
                    return objectList[this.position];
                }
                catch
                {
                    // Reading before MoveNext or after the end hits an out-of-range index, which
                    // is rethrown as InvalidOperationException.
                    throw new InvalidOperationException();
                }
            }
        }


        public IEnumerator GetEnumerator()
        {
            return this;
        }

        public bool MoveNext()
        {
            position++;
            return (position < objectList.Count);
        }

        public void Reset()
        {
            position = -1;
        }

        #endregion


      

    }
}
