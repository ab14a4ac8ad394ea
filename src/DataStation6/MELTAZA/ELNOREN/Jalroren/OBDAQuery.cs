using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections;

namespace MELTAZA.ELNOREN.Jalroren
{
    #region OBDAQuery Class
    /// <summary>
    /// Klasse zur Konstruierung von SQL Befehlen
    /// </summary>
    public class OBDAQuery
    {
        #region public enums
        /// <summary>
        /// Type Of Join
        /// </summary>
        public enum JoinType
        {
            /// <summary>
            /// Linker Outer  Join links vollständig,rechts nicht = rightSide
            /// </summary>
            left,
            /// <summary>
            /// Rechter Outer join rechts vollständig,links nicht = leftSide
            /// </summary>
            right,
            /// <summary>
            /// Innerer Join
            /// </summary>
            inner,
            /// <summary>
            /// Nix wird nicht verwendet
            /// </summary>
            nothing
        }
        /// <summary>
        /// Sortierreihenfolge
        /// </summary>
        public enum SortDirection
        {
            /// <summary>
            /// Aufsteigend A->Z
            /// </summary>
            ascending,
            /// <summary>
            /// Absteigend Z->A
            /// </summary>
            descending
        }
        /// <summary>
        /// Suchkriterium (or/and)
        /// </summary>
        public enum SearchCondition
        {
            /// <summary>
            /// and-Verknüpfung
            /// </summary>
            and,    //AND
            /// <summary>
            /// or-Verknüpfung
            /// </summary>
            or,     //Or
            /// <summary>
            /// wird nicht verwendet
            /// </summary>
            nothing
        }
        /// <summary>
        /// Vergleichsoperator
        /// </summary>
        public enum WhereOperator
        {
            /// <summary>
            /// Gleich
            /// </summary>
            equal,   // =
            /// <summary>
            /// Ungleich
            /// </summary>
            notEqual,// <>
            /// <summary>
            /// Größer
            /// </summary>
            greater,	// >
            /// <summary>
            /// Kleiner
            /// </summary>
            smaller,	// <
            /// <summary>
            /// Ähnlich Vergleich mit Prozentzeichen
            /// </summary>
            like,//LIKE
            /// <summary>
            /// Wird nicht verwendet
            /// </summary>
            nothing
        }
        #endregion
        #region data declarations
        /// <summary>
        /// Speicherort der Felder
        /// </summary>
        ArrayList fieldList;
        /// <summary>
        /// Speicherort der Bedingungen
        /// </summary>
        ArrayList whereList;
        /// <summary>
        /// from-Join
        /// </summary>
        string joinList;
        /// <summary>
        /// Sortierkriterium
        /// </summary>
        string orderByList;
        /// <summary>
        /// Jetoperatoren
        /// </summary>
        string[] opListJet;
        /// <summary>
        /// Sqloperatoren
        /// </summary>
        string[] opListSql;
        /// <summary>
        /// Liste der SuchBedingungen
        /// </summary>
        string[] searchList;
        /// <summary>
        /// Liste der Jointypen
        /// </summary>
        string[] joinTypeList;
        /// <summary>
        /// Der SQLBefehl
        /// </summary>
        string sql;
        #endregion
        #region ctor
        /// <summary>
        /// Konstruktor weist den OperatorenArrys die Textoperatoren zu
        /// </summary>
        public OBDAQuery()
        {
            this.fieldList	= new ArrayList();
            this.whereList	= new ArrayList();
            this.joinList	= string.Empty;
            this.orderByList= string.Empty;
            this.searchList = new string[] {"AND", "OR","" };

            this.opListJet = new string[] { "=", "<>", ">", "<", "LIKE", "" };
            this.opListSql = new string[] { "=", "!=", ">", "<", "LIKE", "" };
            this.joinTypeList = new string[] { "LEFT JOIN", "RIGHT JOIN", "INNER JOIN", "" };
            this.sql = string.Empty;

        }
        #endregion
        #region public methods
        /// <summary>
        /// das Feld aus der Tabelle field
        /// </summary>
        /// <param name="table"></param>
        /// <param name="field"></param>
        public void AddField(String table, String field)
        {
            String[] str = new String[] { table, field };
            this.fieldList.Add(str);
        }
        /// <summary>
        /// Hinzufügen einer where-Bedingung
        /// </summary>
        /// <param name="expr1"></param>
        /// <param name="op"></param>
        /// <param name="expr2"></param>
        /// <param name="cond"></param>
        /// <param name="whereObj"></param>
        public object AddWhere(string expr1, WhereOperator op, string expr2, SearchCondition cond, object whereObj)
        {
            WhereCondition subWhere = null;

            if (whereObj != null)
            {
                subWhere = (WhereCondition)whereObj;
                WhereCondition wC = new WhereCondition();
                wC.Expression1 = expr1;
                wC.Expression2 = expr2;
                wC.Op = op;
                wC.Cond = cond;
                subWhere.AddObject = wC;
            }
            else
            {
                subWhere = new WhereCondition();
                subWhere.Expression1 = expr1;
                subWhere.Expression2 = expr2;
                subWhere.Op = op;
                subWhere.Cond = cond;
                this.whereList.Add(subWhere);
            }
            return subWhere;
        }
        /// <summary>
        /// Hinzufügen einer From-Bedingung
        /// </summary>
        /// <param name="table1"></param>
        /// <param name="field1"></param>
        /// <param name="table2"></param>
        /// <param name="field2"></param>
        /// <param name="join"></param>
        public void AddFrom(string table1, string field1, string table2, string field2, JoinType join)
        {
            this.joinList = JoinedTable(table1, field1, table2, field2, join, this.joinList);
        }
        /// <summary>
        /// Hinzufügen einer From-Bedingung (einfach nur die Tabelle)
        /// </summary>
        /// <param name="table"></param>
        public void AddFrom(string table)
        {
            this.joinList = table;
        }
        /// <summary>
        /// Hinzufügen der OrderBy-Bedingung
        /// </summary>
        /// <param name="field"></param>
        /// <param name="direction"></param>
        public void AddOrderBy(string field, SortDirection direction)
        {
            string str;

            if (direction == SortDirection.ascending)
            {
                str ="ASC";
            }
            else
            {
                str ="DESC";
            }

            if (this.orderByList.Length > 0)
            {
                this.orderByList = this.orderByList + ", " + field + " " + str;
            }
            else
            {
                this.orderByList = field + " " + str;
            }
        }
        /// <summary>
        /// generieren des Sql-SELECT-Strings
        /// </summary>
        /// <param name="databaseType"></param>
        /// <returns></returns>
        public string BuildSqlQuery(string databaseType)
        {
            sql = string.Empty;
            foreach (string[] fields in this.fieldList)
            {
                if (sql.Length == 0)
                {
                    if (fields[1] == "*")
                    {
                        sql = "[" + fields[0] + "]." + fields[1];
                    }
                    else
                    {
                        sql = "[" + fields[0] + "].[" + fields[1] + "]";
                    }
                }
                else
                {
                    if (fields[1] == "*")
                    {
                        sql = sql + ", [" + fields[0] + "]." + fields[1];
                    }
                    else
                    {
                        sql = sql + ", [" + fields[0] + "].[" + fields[1] + "]";
                    }
                }
            }
            sql = "SELECT " + sql + this.BuildFrom() + this.BuildWhere() + this.BuildOrderBy();
            return sql;
        }
        #endregion
        #region private methods
        private string BuildFrom()
        {
            return " FROM " + this.joinList;
        }
        private string BuildOrderBy()
        {
            if (this.orderByList.Length > 0)
            {
                return " ORDER BY " + this.orderByList;
            }
            return "";
        }
        private string JoinedTable(string table1, string field1, string table2, string field2, JoinType join, string joinList)
        {
            string strResult = string.Empty;

            if (joinList.Length == 0)
            {
                strResult = "([" + table2 + "] " + this.joinTypeList[(int)join] + " [" + table1 + "] ON [" + table2 + "].[" + field2 + "]  = [" + table1 + "].[" + field1 + "])";
            }
            else
            {
                strResult = "([" + table2 + "] " + this.joinTypeList[(int)join] + " " + joinList + " ON [" + table2 + "].[" + field2 + "]  = [" + table1 + "].[" + field1 + "])";
            }
            return strResult;
        }
        private string BuildWhere()
        {
            string strResult = string.Empty;
            if (this.whereList.Count > 0)
            {
                foreach (WhereCondition wh in this.whereList)
                {
                    if (strResult.Length == 0)
                    {
                        strResult = "((" + wh.Expression1 + " " + this.opListSql[(int)wh.Op] + " " + wh.Expression2+ ") ";
                    }
                    else
                    {
                        strResult = strResult + ") " + this.searchList[(int)wh.Cond] + " ((" + wh.Expression1 + " " + this.opListSql[(int)wh.Op] + " " + wh.Expression2 + ") ";
                    }
                    foreach (WhereCondition subWh in wh)
                    {
                        strResult = strResult + " " + this.searchList[(int)subWh.Cond] + " (" + subWh.Expression1 + " " + this.opListSql[(int)subWh.Op] + " " + subWh.Expression2 + ") ";
                    }
                }
                strResult = " WHERE (" + strResult + "))";
            }
            return strResult;
       }
        #endregion
        #region overridden-object
        /// <summary>
        /// override of ToString-Method of object class
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            return this.sql;
        }
        #endregion
    }
    #endregion
}
