/*
 * Wraps rows of the AddressDetails table as read-only address objects, with each property reading
 * one column from the row held by the base class. The static FindAddress and ContactAddresses
 * methods run parameterised queries through a DS5DataAdapter, but only while its connection is
 * open, and wrap each returned row. AddressItem turns an address into an information item of the
 * manager's "Address" type and caches it on the object. ContactAddress wraps a row and exposes
 * only a TechnicianID column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace MELTAZA.ELNOREN.Data
{
    class DS5Address : DS5ImportBase
    {
        /// <summary>
        /// Cache for AddressItem. It is built on the first call and reused afterwards, so later
        /// calls ignore their manager argument.
        /// </summary>
        private IInformationItem addressItem;

        public DS5Address()
        {
        }

        /// <summary>
        /// Obda is not set here. Callers that need further queries assign it afterwards, as
        /// FindAddress does.
        /// </summary>
        public DS5Address(DataRow row)
        {
            Row = row;
        }

        public int AddressID
        {
            get { return RowValue<int>(Row, "AddressID"); }
        }

        public string AddressLine
        {
            get { return RowValue<string>(Row, "Address"); }
        }   

        public string Email
        {
            get { return RowValue<string>(Row, "Email"); }
        }

        public string City
        {
            get { return RowValue<string>(Row, "City"); }
        }

        public string StateCounty
        {
            get { return RowValue<string>(Row, "StateCounty"); }
        }

        public string Fax
        {
            get { return RowValue<string>(Row, "Fax"); }
        }

        public string Phone
        {
            get { return RowValue<string>(Row, "Phone"); }
        }

        public string PostCode
        {
            get { return RowValue<string>(Row, "PostCode"); }
        }

    	public string Mobile
	        {
	            get {return RowValue<string>(Row, "Mobile");}
	        }

    	public Guid AddressGUID
	        {
	            get {return RowValue<Guid>(Row, "AddressGUID");}
	        }

    	public string Country
	        {
	            get {return RowValue<string>(Row, "Country");}
	        }

        public string ContactName
	        {
	            get {return RowValue<string>(Row, "ContactName");}
	        }

	    /// <summary>
	    /// ContactAddresses selects only rows where this column equals 1.
	    /// </summary>
	    public int AddressType
	        {
	            get {return RowValue<int>(Row, "AddressType");}
        }

        public IInformationItem AddressItem(IInformationManager informationManager)
        {
            if (addressItem == null)
            {
                addressItem = new InformationItem(System.Guid.NewGuid(),
                    "CustomOrderAddress",
                    informationManager.InformationTypeProvider.GetInformationItemType("Address"));
                addressItem.SetValue("AddressLine1", AddressLine);
                addressItem.SetValue("AddressLine2", string.Empty);
                addressItem.SetValue("City", City);
                addressItem.SetValue("StateCounty", StateCounty);
                addressItem.SetValue("Country", Country);
                addressItem.SetValue("PostcodeZIP", PostCode);
            }
            return addressItem;
        }


        /// <summary>
        /// Returns null when the connection is closed, the query returns null or no row matches. If
        /// several rows share the id, the loop overwrites the result each time, so the last row
        /// wins. Obda is attached so the result can run its own queries.
        /// </summary>
        public static DS5Address FindAddress(DS5DataAdapter obda, int addressId)
        {
            DS5Address address = null;
            if (obda.IsConnectionOpen())
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.CommandText = string.Format("select * from AddressDetails where AddressID=@AddressID");
                sqlCommand.Parameters.AddWithValue("@AddressID", addressId);
                // get a table with all rows
                DataTable dtAdresses = obda.QueryDT(sqlCommand);
                if (dtAdresses != null)
                {
                    foreach (DataRow row in dtAdresses.Rows)
                    {
                        address = new DS5Address(row);
                        address.Obda = obda;
                    }
                }
            }

            return address;
        }

        /// <summary>
        /// Returns an empty list rather than null when the connection is closed or nothing is
        /// found. Unlike FindAddress, it does not set Obda on the returned objects.
        /// </summary>
        public static List<DS5Address> ContactAddresses(DS5DataAdapter obda)
        {
            List<DS5Address> addresses = new List<DS5Address>();
            if (obda.IsConnectionOpen())
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.CommandText = string.Format("select * from AddressDetails where AddressType=@addresstype");
                // The literal 1 is the only type selected, so addresses of any other type are
                // never returned here.
                sqlCommand.Parameters.AddWithValue("@addresstype", 1);

                // get a table with all addresses of this type
                DataTable dtAdresses = obda.QueryDT(sqlCommand);
                if (dtAdresses != null)
                {
                    foreach (DataRow row in dtAdresses.Rows)
                    {
                        DS5Address address = new DS5Address(row);
                        addresses.Add(address);
                    }
                }

            }

            return addresses;

        }
    }

    /// <summary>
    /// Wraps a single row and exposes only its TechnicianID column.
    /// </summary>
    public class ContactAddress : DS5ImportBase
    {
        public ContactAddress(DataRow row)
        {
            Row = row;
        }

        public int TechnicianID
        {
            get { return RowValue<int>(Row, "TechnicianID"); }
            }
    }
}
