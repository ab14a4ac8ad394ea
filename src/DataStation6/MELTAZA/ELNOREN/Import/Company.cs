/*
 * Wraps rows of the CompanyDetails table as DS5Company objects that expose the columns as typed
 * properties. AllCompanies loads every row through a DS5DataAdapter and attaches the adapter to
 * each object. That attached adapter is what CompanyAddress later uses to look up the matching
 * address row on demand.
 */
using MELTAZA.ELNOREN.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace MELTAZA.ELNOREN.Import
{
    class DS5Company : DS5ImportBase
    {
        public DS5Company() { }
                    
        /// <summary>
        /// Obda stays unset here, yet CompanyAddress needs it. Rows wrapped this way must have Obda
        /// assigned by the caller, as AllCompanies does.
        /// </summary>
        public DS5Company(DataRow row)
        {
            Row = row;
        }

        public int  CompanyID
	        {
	            get {return RowValue<int>(Row, "CompanyID");}
	        }

        public string  CompanyName
	        {
	            get {return RowValue<string>(Row, "CompanyName");}
	        }

        public string  CountryID
	        {
	            get {return RowValue<string>(Row, "CountryID");}
	        }

        public string  CustomerNumber
	        {
	            get {return RowValue<string>(Row, "CustomerNumber");}
	        }

        public string  BusinessUnitID
	        {
	            get {return RowValue<string>(Row, "BusinessUnitID");}
	        }

        public string  Notes
	        {
	            get {return RowValue<string>(Row, "Notes");}
	        }

        public Guid CompanyGUID
	        {
	            get {return RowValue<Guid>(Row, "CompanyGUID");}
	        }

    	public int AddressID
	        {
	            get {return RowValue<int>(Row, "AddressID");}
	        }

	    public int ImportID
	        {
	            get {return RowValue<int>(Row, "ImportID");}
	        }

        /// <summary>
        /// Runs a new query on every read, with no caching. It gives null when no address row
        /// matches AddressID or the connection is closed.
        /// </summary>
        public DS5Address CompanyAddress
        {
            get { return DS5Address.FindAddress(Obda, AddressID); }
        }

        /// <summary>
        /// Returns an empty list when the connection is closed or the query returns null. Otherwise
        /// it returns one object per row, in whatever order the database returns them, since the
        /// query has no ORDER BY.
        /// </summary>
        public static List<DS5Company> AllCompanies(DS5DataAdapter da)
        {
            List<DS5Company> companies = new List<DS5Company>();

            if (da.IsConnectionOpen())
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.CommandText = "select * from CompanyDetails";

                DataTable dtCompany = da.QueryDT(sqlCommand);
                if (dtCompany != null)
                {
                    foreach (DataRow row in dtCompany.Rows)
                    {
                        var company = new DS5Company(row);
                        company.Obda = da;
                        companies.Add(company);
                    }
                }

            }

            return companies;
        }
    }
}
