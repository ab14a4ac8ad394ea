using System.IO;
using System;
using System.Data;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace MELTAZA.ELNOREN.Data
{
	public class DataBlob : IDataInspectable, IDataStorable, IDataAccessible
	{
		#region DataBlob Events
		public event DataChangedEventHandler JobDataChanged;
		public event DataChangedEventHandler StateDataChanged;

        /// <summary>
        /// Indicates to a JobManagerInstance that the value is about to be changed.  The JobManagerInstance
        /// is assumed to have to option to cancell the data change, but others (such as custom DataBlob-derived
        /// classes) need not abide by this confirmation, nor reply to this event.  If called outside a JobManagerInstance
        /// context, this event will never fire
        /// </summary>
        public event DataChangedEventHandler JobDataChangeProposed;

        /// <summary>
        /// Indicates to a JobManagerInstance that state data is about to be changed.  The JobManagerInstance
        /// is assumed to have to option to cancel the data change, but others (such as custom DataBlob-derived
        /// classes) need not abide by this confirmation, nor reply to this event.  If called outside a JobManagerInstance
        /// context, this event will never fire
        /// </summary>
        public event DataChangedEventHandler StateDataChangeProposed;

		#endregion

		private bool newJob;
		private MELTAZA.ELNOREN.Data.DataBlob.BlobDataSet jobData;
		private MELTAZA.ELNOREN.Data.DataBlob.BlobDataSet stateData;
		private DataView parentData;
		private MELTAZA.ELNOREN.Data.DataBlob.BlobDataSet printData;
		private DataSet additionalData;
		private Hashtable orderCollection;
		private ArrayList historicalJobBlobs;
		private IDataAccessible recentJobBlob;

		/// <summary>
		/// Lists the specifications of the owners who have created sections of this blob.
		/// Note that these records are not serialised with the rest of the DataBlob, since
		/// the intent is for the data to be transported in the event of subsequent updates (to allow
		/// the object creator to re-intatiate its objects should they be deserialised from the
		/// data blob).
		/// </summary>
		private ArrayList owners;

		#region DataBlob Member variables: _ParentData
		//These member variables are built from the parentData object for ease of access when
		//editing / viewing
		private string parentDataCompanyTableName;
		private string parentDataPatientTableName;
		private string parentDataJobIndexTableName;
		private string parentDataOrderTableName;

		//these store the ID field names of the normal data tables
		private string parentDataCompanyIDFieldName;
		private string parentDataPatientIDFieldName;
		private string parentDataJobIndexIDFieldName;
		private string parentDataOrderIDFieldName;
		
		//these store the relationship names so that parent / child access can be obtained
		private string parentDataCompanyPatientRelationshipName;
		private string parentDataPatientJobRelationshipName;
		private string parentDataJobOrderRelationshipName;

		private string parentDataAddressTableName;
        private string parentDataTechnicianTableName;
		private string parentDataAddressIDFieldName;
        private string parentDataTechnicianIDFieldName;
		private string parentDataAddressCompanyRelationshipName;
		private string parentDataAddressPatientRelationshipName;
        private string parentDataAddressOrderRelationshipName;
        private string parentDataTechnicianOrderRelationshipName;
		#endregion

		public DataBlob()
		{
			jobData = new MELTAZA.ELNOREN.Data.DataBlob.BlobDataSet();
			stateData = new MELTAZA.ELNOREN.Data.DataBlob.BlobDataSet();
			printData = new MELTAZA.ELNOREN.Data.DataBlob.BlobDataSet();
			orderCollection = new Hashtable();

			//Initialise parentData management member variables
			parentDataCompanyTableName = "Companies";
			parentDataPatientTableName = "Patients";
			parentDataJobIndexTableName = "JobIndex";
			parentDataOrderTableName = "Orders";
			parentDataCompanyIDFieldName = "CompanyID";
			parentDataPatientIDFieldName = "PatientID";
			parentDataJobIndexIDFieldName = "JobID";
			parentDataOrderIDFieldName = "OrderID";
			parentDataCompanyPatientRelationshipName = "CompanyPatient";
			parentDataPatientJobRelationshipName = "PatientJobIndex";
			parentDataJobOrderRelationshipName = "JobIndexOrder";

			parentDataAddressTableName = "AddressDetails"; //this is a temporary table name
            parentDataTechnicianTableName = "TechnicianDetails"; //this is a temporary table name
			parentDataAddressIDFieldName = "AddressID";
            parentDataTechnicianIDFieldName = "TechnicianID";
			parentDataAddressCompanyRelationshipName = "AddressCompany";
			parentDataAddressPatientRelationshipName = "AddressPatient";
            parentDataAddressOrderRelationshipName = "AddressOrder";
            parentDataTechnicianOrderRelationshipName = "TechnicianOrder";

			newJob = false;

			historicalJobBlobs = new ArrayList();
			owners = new ArrayList();
		}

		#region DataBlob Properties
		/// <summary>
		/// Job Data in the BlobDataSet has changed
		/// </summary>
		public bool JobDataDirty
		{
			get
			{
                return jobData.IsDirty;
			}
		}

		/// <summary>
		/// Job Data in the various ParentDataSets has changed
		/// </summary>
		public bool ParentDataDirty
		{
			get
			{
				bool retVal = false;

				DataSet ds = GetParentDataSet();
				if (ds != null)
				{

					DataRow[] rows;

					foreach(DataTable table in ds.Tables)
					{
						//if there are any rows in the data table that are modified, added or deleted then the data is dirty
						rows = table.Select("", "", DataViewRowState.ModifiedCurrent);
						if (rows != null)
						{
							if (rows.Length > 0)
							{
								retVal = true;
								break;
							}
						}
						rows = table.Select("", "", DataViewRowState.Added);
						if (rows != null)
						{
							if (rows.Length > 0)
							{
								retVal = true;
								break;
							}
						}
						rows = table.Select("", "", DataViewRowState.Deleted);
						if (rows != null)
						{
							if (rows.Length > 0)
							{
								retVal = true;
								break;
							}
						}
					}
				}

				return retVal;
			}
		}

		/// <summary>
		/// Job Data in any BlobDataSets has changed
		/// </summary>
		public bool OrderDataDirty
		{
			get
			{
				foreach(DataBlobOrderSection order in orderCollection.Values)
				{
					if (order.OrderData.IsDirty == true)
					{
						return true;
					}
				}
				return false;
			}
		}

		#endregion

		#region DataBlob Accessor methods
		#region DataBlob Job Value Methods
		public object GetJobValue(string key)
		{
			return jobData.getValue(key);
		}

		/// <summary>
		/// Deletes the default value with the stated key
		/// </summary>
		/// <param name="key">Key of the value to delete</param>
		/// <returns></returns>
		public bool DeleteJobValue(string key)
		{
			return jobData.DeleteValue(key);
		}
		/// <summary>
		/// Deletes the specific value with the stated key
		/// </summary>
		/// <param name="key">Key of the value to delete</param>
		/// <returns></returns>
		public bool DeleteJobValue(string key, IPackage package)
		{
			return jobData.DeleteValue(key, package);
		}
		public bool DeleteOrderValue(string key, int orderID)
		{
			DataBlobOrderSection order = (DataBlobOrderSection) GetOrderSection(orderID);
			if (order != null) return order.OrderData.DeleteValue(key);
			else return false;
		}
		public bool DeleteOrderValue(string key, int orderID, IPackage package)
		{
			DataBlobOrderSection order = (DataBlobOrderSection) GetOrderSection(orderID);
			if (order != null) return order.OrderData.DeleteValue(key, package);
			else return false;
		}
		public object GetJobValue(string key, object defaultValue)
		{
			return GetValue(BlobSection.Job, key, defaultValue, null);
		}

		/// <summary>
		/// Sets a value to the specific property key in the default job data section
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="newValue">New value for key</param>
		/// <param name="cat">Category of the Value</param>
		/// <param name="editorName">Name of Job Editor calling DataBlob.SetJobValue</param>
		/// <returns></returns>
		public bool SetJobValue(string key, object newValue, Category cat, string editor)
		{
            return SetValue(BlobSection.Job, key, newValue, cat, editor);
		}

		public bool JobValueExists(string key)
		{
            return ValueExists(BlobSection.Job, key, null);
		}
		#endregion

		#region DataBlob State Data Access Methods
		/// <summary>
		/// Gets a value to the specific property key in the default job data section
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <returns></returns>
		public object GetStateValue(string key)
		{
			return stateData.getValue(key);
		}
		public object GetStateValue(string key, object defaultValue)
		{
			return GetValue(BlobSection.State, key, defaultValue, null);
		}
		public object GetStateValue(string key, object defaultValue, IPackage package)
		{
			return GetValue(BlobSection.State, key, defaultValue, package);
		}

		public bool DeleteStateValue(string key)
		{
			return stateData.DeleteValue(key);
		}
		public bool DeleteStateValue(string key, IPackage package)
		{
			return stateData.DeleteValue(key, package);
		}
		
		/// <summary>
		/// Sets a value to the specific property key in the default job data section
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="newValue">New value for key</param>
		/// <param name="cat">Category of the Value</param>
		/// <param name="editorName">Name of Job Editor calling DataBlob.SetJobValue</param>
		/// <returns></returns>
		public bool SetStateValue(string key, object newValue, Category cat, string editor)
		{
            return SetValue(BlobSection.State, key, newValue, cat, editor);
		}

		public bool StateValueExists(string key)
		{
            return ValueExists(BlobSection.State, key, null);
		}
		public bool StateValueExists(string key, IPackage package)
		{
			return ValueExists(BlobSection.State, key, package);
		}
		public bool StateValueExists(string key, string packageGroup, string packageName)
		{
			return ValueExists(BlobSection.State, key, new PropertyPackage(packageGroup, packageName));
		}
		#endregion

        #region DataBlob Additional Values
        public object GetAdditionalValue(string tableName, string key, object defaultValue)
        {
            return GetAdditionalValue(null, tableName, key, defaultValue);
        }
        public object GetAdditionalValue(string tableName, string key)
        {
            return GetAdditionalValue(null, tableName, key, null);
        }
        public object GetAdditionalValue(object rowID, string tableName, string key, object defaultValue)
        {
            //gets a value from the addtional values table, as follows:
            // - tableName should be unambiguous to identify the table in the addtional data set
            // - key indicates the key of the column to return
            // - rowID indicates the value which is used to select which row to read.  It is 
            //   advised that the calling program know the field(s) of the additionalData table's
            //   primary key in order that this value be passed appropriately.
            //   Note:  If the primary key is a single column, then passing the value into
            //   rowID should obtain a match.  
            //      - If the primary key of the table does not have exactly one column, passing
            //   a rowID raises an ArgumentException.
            //      - If rowID is null, the first row of the data set table is used.  If the table
            //   has no rows or the value is null, then the default value supplied will be returned
            
            object obj = null;
            if (additionalData != null)
            {
                if (additionalData.Tables.Contains(tableName))
                {
                    DataTable additionalTable = additionalData.Tables[tableName];
                    if (additionalTable.Columns.Contains(key))
                    {
                        DataRow tableRow = null;
                        if (rowID != null)
                        {
                            //try to locate a matching row by the criteria of row id
                            if (additionalTable.PrimaryKey != null && additionalTable.PrimaryKey.Length == 1)
                            {
                                tableRow = additionalTable.Rows.Find(rowID);
                            }
                            else throw new ArgumentException("Primary key of additional table [" + tableName + "] does not contain a single column, but value " + key + " is being queried from a row identified with: " + rowID.ToString());
                        }
                        else if (additionalTable.Rows.Count > 0)
                        {
                            tableRow = additionalTable.Rows[0];
                        }
                        if (tableRow != null)
                        {
                            obj = tableRow[key];
                        }
                    }
                    else throw new ArgumentException("Additional data table [" + tableName + "] does not include a column " + key, "key");
                }
                else throw new ArgumentException("Additional data table [" + tableName + "] does not exist", "tableName");
            }else throw new NullReferenceException("No Additional data in datablob.  Can't retrieve value " + tableName + ":" + key);

            if (obj == null || obj is System.DBNull)
            {
                obj = defaultValue;
            }
            return obj;
        }
        #endregion

        #region DataBlob Parent Data Access Methods
		/// <summary>
		/// Obtains a parent value for a particular level.
		/// </summary>
		/// <param name="level">Which level of the parent data hierarchy to use</param>
		/// <param name="key">Key to use</param>
		/// <returns>For pdlJob, pdlPatient and pdlCompany level it returns the key value (null if non-existant, or dbnull if Company/Patient row is not associated with a Job/Patient respectively).  
		/// For pdlOrder return the last encoded environmental data record's order value (which should be the most recent order).  
		/// For pdlAddress, return the address (by priority: company, patient) of the most recent order specific enviro settings value for a populated address of its own.
		/// -retrieves a value when more order-specific addresses are yet to be created (pdlAddress level ignore location regardless of its settings).  Not yet handled (newly created addresses have null values.  Note this that this may change
		/// for a newly created job, since the relationships are defined based on the original parent data set (before any new addresses have been added), so not even the
		/// necessary relationship exists to pull up order specific data (in the spirit of "newness" they shouldn't).  While you could devise some way of 
		/// changing the way this works in the event of a new job, it would be far and away easier to simply create an empty address when the new job is created - each
		/// new job linking to a new address ID.  Consider that DataBlobOrderSection should probably take a parent address data key to avoid the need to re-perform
		/// the lookup by way of parentDataAddressIDFieldName.
		///		- uses ParentDataSet
		///		- retrieve environmental specific (thus order-specific) value for address
		/// </returns>
        public object GetParentValue(ParentDataLevel level, string key)
        {
            //pdlJob, pdlPatient and pdlCompany level should return the key value (null if non-existant, or dbnull if 
			//Company/Patient row is not associated with a Job/Patient respectively)
			//
			//pdlOrder should return the most recent encoded environmental data record's order value (which should 
			//be the most recent order).  (optional enhancement: adapt orderID and pass up through to used to select
            //appropriate row from device logging table)
			//
			//pdlAddress should return the address (by priority: company, patient) of the order specific environmental 
			//settings value for a populated address
			//
            System.Data.DataRow row = GetParentDataRow(level);
			object retVal = null;
			if (row != null)
            {
                try
                {
                    retVal = row[key];
                }
                catch (System.ArgumentException)
                {
                }
            }
			return retVal;
		}
		/// <summary>
		/// Obtains a parent value for a particular level.  If the value cannot be obtained it returns the default value specified
		/// </summary>
		/// <param name="level">Which level of the parent data hierarchy to use</param>
		/// <param name="key">Key to use</param>
		/// <param name="defaultValue">Value to return if the data requested doesn't exist </param>
		/// <returns></returns>
		public object GetParentValue(ParentDataLevel level, string key, object defaultValue)
		{
			object pVal = GetParentValue(level, key);
			if (pVal == null || (pVal != null && pVal is System.DBNull))
			{
				return defaultValue;
			}
			else
			{
				return pVal;
			}
		}
		
		/// <summary>
		/// Obtains a parent address value for a particular level of address - note that if the address row doesn't exist, it returns null - so you must check for this condition
		/// </summary>
        /// <param name="key">Key to use</param>
		/// <param name="addressID">Address ID to use</param>
        public object GetParentAddressValue(string key, int addressID)
        {
			return GetParentAddressValue(key, addressID, null);
		}

		/// <summary>
		/// Obtains a parent address value for a particular level of address - note that if the address row doesn't exist, the value returned will be the default value supplied
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="addressID">Address ID to use</param>
		/// <param name="defaultValue">Value to return if the data requested doesn't exist </param>
		/// <returns></returns>
		public object GetParentAddressValue(string key, int addressID, object defaultValue)
		{
			DataRow row = GetParentDataRow(ParentDataLevel.pdlAddress, addressID);
            object retVal = null;
			if (row != null)
			{
				retVal = row[key];
			}
			
			if (!(retVal == null || retVal is System.DBNull))
				return retVal;
			else 
				return defaultValue;
		}
		/// <summary>
		/// Obtains the parent address value of the address of the specified level.  It uses the most recent order.
		/// This overload is provided to help simplify the calling code, particularly in the case of pdlAddress.
		/// </summary>
		/// <param name="key">Name of parent address field to read</param>
		/// <param name="whichAddressLevel">Parent Data Address level to read</param>
		/// <param name="defaultValue">Default value to return if no value exists</param>
		/// <returns>Value read from named parameter of parent address data set</returns>
		public object GetParentAddressValue(string key, ParentDataLevel whichAddressLevel, object defaultValue)
		{
			if (whichAddressLevel == ParentDataLevel.pdlOrder)
			{
				IDataBlobOrderSection mostRecent = GetMostRecentOrder();
				return mostRecent == null ? defaultValue : GetParentAddressValue(key, whichAddressLevel, mostRecent.OrderID, defaultValue);
			}
			else
			{
				return GetParentAddressValue(key, whichAddressLevel, 0, defaultValue);
			}
		}
		
		/// <summary>
		/// Obtains the parent address value of the address of the specified level.
		/// This overload is provided to help simplify the calling code and allow specification of a specific order when working with whichAddressLevel == pdlOrder.
		/// </summary>
		/// <param name="key">Name of parent address field to read</param>
		/// <param name="whichAddressLevel">Parent Data Address level to read</param>
		/// <param name="orderID">Specific order id to read, ignored when reading any other address</param>
		/// <param name="defaultValue">Default value to return if no value exists</param>
		/// <returns>Value read from named parameter of parent address data set</returns>
		public object GetParentAddressValue(string key, ParentDataLevel whichAddressLevel, int orderID, object defaultValue)
		{
			DataRow tempRow;
			if (whichAddressLevel == ParentDataLevel.pdlOrder)
				tempRow = GetParentDataRow(whichAddressLevel, orderID);
			else tempRow = GetParentDataRow(whichAddressLevel);

            object retVal = null;
			if (tempRow != null)
			{
				DataRow addRow = tempRow.GetParentRow(GetParentDataRelationshipName(ParentDataLevel.pdlAddress, whichAddressLevel));
                if (addRow != null)
                {
                    retVal = addRow[key];
                }
			}
			
			if (!(retVal == null || retVal is System.DBNull))
				return retVal;
			else 
				return defaultValue;
		}

		/// <summary>
		/// Sets the parent address value of the address of the specified level.  It uses the most recent order.
		/// This overload is provided to help simplify the calling code, particularly in the case of pdlAddress.
		/// </summary>
		/// <param name="key">Name of the value to set</param>
		/// <param name="whichAddressLevel">Level of address to set</param>
		/// <param name="value">Value to set to</param>
		public bool SetParentAddressValue(string key, ParentDataLevel whichAddressLevel, object value)
		{
			if (whichAddressLevel == ParentDataLevel.pdlOrder)
			{
				IDataBlobOrderSection mostRecent = GetMostRecentOrder();
				return mostRecent != null && SetParentAddressValue(key, whichAddressLevel, mostRecent.OrderID, value);
			}
			else
			{
				return SetParentAddressValue(key, whichAddressLevel, 0, value);
			}
		}

		/// <summary>
		/// Sets the parent address value of the address of the specified level.
		/// This overload is provided to help simplify the calling code and allow specification of a specific order when working with whichAddressLevel == pdlOrder.
		/// </summary>
		/// <param name="key">Name of the value to set</param>
		/// <param name="whichAddressLevel">Level of address to set</param>
		/// <param name="orderID">Specific order id to read, ignored when reading any other address</param>
		/// <param name="value">Value to set to</param>
		public bool SetParentAddressValue(string key, ParentDataLevel whichAddressLevel,  int orderID, object value)
		{
			DataRow tempRow;
			if (whichAddressLevel == ParentDataLevel.pdlOrder)
				tempRow = GetParentDataRow(whichAddressLevel, orderID);
			else tempRow = GetParentDataRow(whichAddressLevel);

			if (tempRow != null)
			{
				DataRow addRow = tempRow.GetParentRow(GetParentDataRelationshipName(ParentDataLevel.pdlAddress, whichAddressLevel));

				if (addRow != null)
				{
					addRow[key] = value;
					return true;
				}
				else
				{
					//the row we are trying to update doesn't yet exist in the database (very odd)
					//this is a really stupid approach, but apparently necessary: go through all the address records and find the 
					//lowest unused negative address id in the set of all of them.  (This address id will become associated 
					//with the server-side address table too).
					int useAddressID = -1;
					DataSet dSet = parentData.Table.DataSet;
					DataRow[] rows = dSet.Tables[parentDataAddressTableName].Select("", parentDataAddressIDFieldName + " ASC");
					if (rows.Length > 0 )
					{
						useAddressID = (int) rows[0][parentDataAddressIDFieldName] - 1;
					}

					//create a new row in the address data table
					addRow = dSet.Tables[parentDataAddressTableName].NewRow();
					addRow[parentDataAddressIDFieldName] = useAddressID;
					addRow[key] = value;
					System.Console.WriteLine("Creating new address entry automatically: " + useAddressID);
					dSet.Tables[parentDataAddressTableName].Rows.Add(addRow);

					//associate the address row with this order already
					tempRow[parentDataAddressIDFieldName] = useAddressID;
					return true;
				}
			}
			else return false;
		}
		/// <summary>
		/// Obtains a parent order value for an order
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="orderID">Order ID to use</param>
		/// <returns></returns>
		public object GetParentOrderValue(string key, int orderID)
		{
			return GetParentOrderValue(key, orderID, null);
		}
		/// <summary>
		/// Obtains a parent order value for an order.  If the value doesn't exist it will return the default value supplied.
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="orderID">Order ID to use</param>
		/// <param name="defaultValue">Value to use if the value required doesn't exist</param>
		/// <returns></returns>
		public object GetParentOrderValue(string key, int orderID, object defaultValue)
		{
			DataRow row = GetParentDataRow(ParentDataLevel.pdlOrder, orderID);
            object retVal = null;
			if (row != null)
			{
				retVal = row[key];
			}
			
            if (!(retVal is System.DBNull || retVal == null))
				return retVal;
			else 
				return defaultValue;
		}
		public bool ParentValueExists(ParentDataLevel level, string key)
		{
			DataRow row = GetParentDataRow(level);
			bool retVal = false;
			if (row != null)
			{
				retVal = row.Table.Columns.Contains(key);
			}
			return retVal;
		}
		public bool ParentOrderValueExists(string key, int orderID)
		{
			DataRow row = GetParentDataRow(ParentDataLevel.pdlOrder, orderID);
			bool retVal = false;
			if (row != null)
			{
				retVal = row.Table.Columns.Contains(key);
			}
			return retVal;
		}
		#endregion

		#region DataBlob Print Data Access Methods

		/// <summary>
		/// Gets a value from the Print Data Set
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public object GetPrintValue(string key)
		{
			return printData.getValue(key);
		}
		/// <summary>
		/// Gets a value from the Print Data Set
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="defaultValue">Default value to use if value doesn't exist</param>
		/// <returns></returns>
		public object GetPrintValue(string key, object defaultValue)
		{
            return GetValue(BlobSection.Print, key, defaultValue, null);
		}
		/// <summary>
		/// Deletes all the print values (remove all the previously printed values, in preparation for the next print)
		/// </summary>
		public void ClearPrintValues()
		{
			printData.ClearAllValues();
		}

		/// <summary>
		/// Sets a value in the Print Data Set
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool SetPrintValue(string key, object newValue)
		{
			return SetValue(BlobSection.Print, key, newValue, Category.Other, "");
		}
		public bool PrintValueExists(string key)
		{
			return ValueExists(BlobSection.Print, key, null);
		}

		#endregion

        public void DeserialiseAll()
        {
            if (jobData != null)
            {
                jobData.DeserialiseAll();
            }
        }

		#endregion

		#region DataBlob Public Properties
        #region DataBlob Public Properties 1. Old Notation
		#region DataBlob Public Properties 1. Old Notation - ADO, Ptl, Ordr
		//all job properties are exposed through generic access methods

		/// <summary>
		/// Indicates whether this job blob represents a new job that has not yet been created in the database, or if false, that it represents an existing job
		/// </summary>
		public bool NewJob
		{
			set
			{
				newJob = value;
			}
			get
			{
				return newJob;
			}
		}
		#endregion
		#region DataBlob Public Properties 1. Old Notation - Cust, and other stuffs

        #region DataBlob Property SummaryString
        /// <summary>
		/// Obtains a summary string of the current job, based on a few of the important job parameters such as Customer reference
		/// </summary>
		public string SummaryString
		{
			get
			{
				string retVal = "";
				
				object dateCal = GetParentValue(ParentDataLevel.pdlJob, "DateCreated", null);
				if (dateCal != null)
				{
                    retVal = ((DateTime)dateCal).ToShortDateString() + " " + ((DateTime)dateCal).ToShortTimeString() + " - ";
				}
				string custJobRef = (string) GetParentValue(ParentDataLevel.pdlJob, "CustomersJobRef", null);
				if (custJobRef != null && custJobRef.Length > 0)
				{
					retVal += custJobRef;
				}
				
				return retVal;
			}
		}
		#endregion
		#endregion

		//ORDER ACCESS METHODS
		//For order access methods, rather than sending the orderID as a parameter, you now need to
		//obtain the order section object first.  By isolating these values, you can then access this
		//data.  Multiple order objects may be held in memory simultaneously, and the calling program
		//can cache orders itself should it wish to save them to be able to access the data again
		//rather than needing to load them from external storage.
		#region Order Methods - Managing order sections
		/// <summary>
		/// Obtains an IDataBlobOrderSection object that uniquely represents a specific order.  If the order doesn't 
		/// yet exist, a new one is created, otherwise the existing order instance is returned.
		/// </summary>
		/// <param name="orderID">Id of the order to retrieve the object for</param>
		public IDataBlobOrderSection GetOrderSection(int orderID)
		{
            IDataBlobOrderSection retVal;
            if(orderCollection.ContainsKey(orderID))
			{
				retVal = (DataBlobOrderSection) orderCollection[orderID];
			}
			else
			{
                retVal = new DataBlobOrderSection();
				retVal.OrderID = orderID;
				orderCollection.Add(orderID, retVal);
			}
			return retVal;
		}

		/// <summary>
		/// Obtains an IDataBlobOrderSection object that uniquely represents the most recent order (using the date 
		/// encapsulated in the order), not necessarily order id.
		/// If the order is null, the most recent order will not be returned
		/// </summary>
		public IDataBlobOrderSection GetMostRecentOrder()
		{
            DataBlobOrderSection retVal = null;
			foreach (DataBlobOrderSection dbOrder in orderCollection.Values)
			{
				if (retVal == null || dbOrder.OrderDate > retVal.OrderDate)
				{
					retVal = dbOrder;
				}
			}
			
			return retVal;
		}

		/// <summary>
		/// Changes the order ID of the specified order.  If the new order ID is a duplicate of an existing order ID,
		/// the operation will return false and make no changes (as the internal data structure does not allow duplicate
		/// keys).
		/// </summary>
		/// <param name="existingOrderID"></param>
		/// <param name="newOrderID"></param>
		/// <returns></returns>
		public bool ChangeOrderID(int existingOrderID, int newOrderID)
		{
			bool retVal = false;
			if (orderCollection.ContainsKey(existingOrderID))
			{
				IDataBlobOrderSection dbOrder = (DataBlobOrderSection) orderCollection[existingOrderID];
				if (!orderCollection.ContainsKey(newOrderID))
				{
					dbOrder.OrderID = newOrderID;
					orderCollection.Remove(existingOrderID);
					orderCollection.Add(newOrderID, dbOrder);
					retVal = true;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Updates the available orders in the orderCollection, based on the number of orders 
		/// reported in the parentData.The jobIndex(jobID)[orderIndex(orderID)] table as above
		/// </summary>
		private void UpdateAvailableOrders()
		{
			if (parentData != null && parentData.Count > 0)
			{
				
				if (parentData.Table.ChildRelations.Contains(parentDataJobOrderRelationshipName))
				{
					foreach (DataRow orderRow in parentData[0].Row.GetChildRows(parentDataJobOrderRelationshipName))
					{
						//Add an ID to the orderCollection if it doesn't already exist
						if (orderRow["orderID"] != null && orderRow["orderID"] != System.DBNull.Value)
						{
							GetOrderSection((int) orderRow["orderID"]);
						}
					}
				}
				
			}
		}
		/// <summary>
		/// Creates an  order section starting with an ID .  Sets in memory.
		/// </summary>
		/// <returns></returns>
		public IDataBlobOrderSection CreateOrder()
		{
			return CreateOrder(GetNextOrderID());
		}

		private int GetNextOrderID()
		{
			bool idInvalid;
			int limitA = -1;

			do
			{
				idInvalid = false;

				foreach (DataBlobOrderSection order in orderCollection.Values)
				{
					if (order.OrderID == limitA)
					{
						idInvalid = true;
						limitA--;
						break;
					}

				}

			} while (idInvalid == true);
			
			return limitA;
		}

		public IDataBlobOrderSection CreateOrder(int orderID)
		{                         
			DataBlobOrderSection retVal = new DataBlobOrderSection();
			
			retVal.OrderID = orderID;
			
			orderCollection.Add(orderID, retVal);
			return retVal;
		}
		
		#endregion

		#region DataBlob Order Accessor methods
		public ArrayList GetAllOrderSections()
		{
			return new ArrayList(orderCollection.Values);
		}

		/// <summary>
		/// Provides a read-only datatable indicating the current context of the selected order in the blob.  For other methods provided by the design to be
		/// utilised, you should first use GetOrderSection(int) 
		/// </summary>
		/// <param name="orderID"></param>
		/// <returns></returns>
		public DataSet GetOrderDataSet(int orderID)
		{
            DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
            BlobDataSet tDS = tOrder.OrderData;
            return tDS.getDataSet(SerialiseMode.smSerialiseComplexElementsOnly);
        }

        public bool SetOrderDataSet(int orderID, DataSet orderDS)
        {
            DataBlobOrderSection tOrder = (DataBlobOrderSection)GetOrderSection(orderID);
            BlobDataSet tDS = tOrder.OrderData;
            return tDS.setDataSet(orderDS);
        }

        public DataSet GetOrderDataSet(int orderID, SerialiseMode sMode)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.getDataSet(sMode);
		}
		public object GetOrderValue(string propertyName, int orderID, object defaultValue)
		{
			object val = GetOrderValue(propertyName, orderID);
			if (val == null) return defaultValue;
			else return val;
		}

		public bool OrderValueExists(string propertyName, int orderID)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.valueExists(propertyName);
		}

		public bool OrderValueExists(string propertyName, int orderID, IPackage package)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.valueExists(propertyName, package);
		}
		
		/// <summary>
		/// Gets the value of the given property name from the specified order 
		/// (in the default package, default version - which is the current version)
		/// </summary>
		public object GetOrderValue(string propertyName, int orderID)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.getValue(propertyName);
		}

		/// <summary>
		/// Gets the value of the given property name from the specified order 
		/// (in the default package, default version - which is the current version)
		/// </summary>
		public object GetVersionedOrderValue(string propertyName, int orderID, string versionLabel, DateTime timestamp, IPackage package)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.getValue(propertyName, versionLabel, timestamp, package);
		}

		/// <summary>
		/// Gets the value of the given property name from the specified order 
		/// (in the default package, default version - which is the current version)
		/// </summary>
		public object GetVersionedOrderValue(string propertyName, int orderID, string versionLabel, DateTime timestamp)
		{
			return GetVersionedOrderValue(propertyName, orderID, versionLabel, timestamp, null);
		}
		
		/// <summary>
		/// Gets the value of the given property name from the specified order 
		/// (in the default package, default version - which is the current version)
		/// </summary>
		public object GetVersionedOrderValue(string propertyName, int orderID, string versionLabel)
		{
			return GetVersionedOrderValue(propertyName, orderID, versionLabel, DateTime.MinValue, null);
		}

		/// <summary>
		/// Gets the value of the given property name from the specified order 
		/// (in the default package, most recent version).
		/// </summary>
		public object GetVersionedOrderValue(string propertyName, int orderID, DateTime timestamp)
		{
			return GetVersionedOrderValue(propertyName, orderID, "", timestamp, null);
		}

		/// <summary>
		/// Gets the value of the given property name from the specified order 
		/// (in the default package, default version - which is the current version) with a default value
		/// </summary>
		public object GetOrderValue(string propertyName, int orderID, object defaultValue, IPackage package)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			object val = tDS.getValue(propertyName, "", DateTime.MinValue, package);
			if (val == null) return defaultValue;
			else return val;
		}
		/// <summary>
		/// Gets the value of the given property name from the specified order 
		/// (in the specified package, default version - which is the current version).
		/// </summary>
		public object GetOrderValue(string propertyName, int orderID, IPackage package)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.getValue(propertyName, "", DateTime.MinValue, package);
		}

		/// <summary>
		/// Sets the value of the given property name for the specified order 
		/// (in the default package, default version - which is the current version)
		/// </summary>
		public bool SetOrderValue(string propertyName, int orderID, object value)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.setValue(propertyName, value);
		}

		/// <summary>
		/// Sets the value of the given property name for the specified order 
		/// (in the specified package, default version - which is the current version)
		/// </summary>
		public bool SetOrderValue(string propertyName, int orderID, object value, IPackage package)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.setValue(propertyName, value, "", DateTime.MinValue, package);
		}

		/// <summary>
		/// Sets the value of the given property name for the specified order 
		/// (in the specified package & version) 
		/// </summary>
		public bool SetVersionedOrderValue(string propertyName, int orderID, object value, string versionLabel, DateTime timestamp, IPackage package)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.setValue(propertyName, value, versionLabel, timestamp, package);
		}

		/// <summary>
		/// Sets the value of the given property name for the specified order 
		/// (in the specified package & version) 
		/// </summary>
		public bool SetVersionedOrderValue(string propertyName, int orderID, object value, string versionLabel, DateTime timestamp)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet tDS = tOrder.OrderData;
			return tDS.setValue(propertyName, value, versionLabel, timestamp);
		}


		/// <summary>
		/// Sets the value of the given property name for the specified order 
		/// (in the default package, version as given) 
		/// </summary>
		public bool SetVersionedOrderValue(string propertyName, int orderID, object value, string versionLabel)
		{
			return SetVersionedOrderValue(propertyName, orderID, value, versionLabel, DateTime.MinValue);
		}
		
		/// <summary>
		/// Sets the value of the given property name for the specified order 
		/// (in the given package, default version - which is the current version)
		/// </summary>
		public bool SetVersionedOrderValue(string propertyName, int orderID, object value, DateTime timestamp)
		{
			return SetVersionedOrderValue(propertyName, orderID, value, "", timestamp);
		}

		#endregion

		#region DataBlob Packaged Data Value Methods
		public object GetJobValue(string key, object defaultValue, string packageGroupName, string packageName)
		{
			return GetJobValue(key, defaultValue, new PropertyPackage(packageGroupName, packageName));
		}
		public object GetJobValue(string key, object defaultValue, IPackage package)
		{
            return GetValue(BlobSection.Job, key, defaultValue, package);
		}
		public object GetJobValue(string key, string packageGroupName, string packageName)
		{
			return GetJobValue(key, null, packageGroupName, packageName);
		}
        public bool JobValueExists(string key, string packageGroupName, string packageName)
		{
            return JobValueExists(key, new PropertyPackage(packageGroupName, packageName));
		}
		public bool JobValueExists(string key, IPackage package)
		{
            return ValueExists(BlobSection.Job, key, package);
		}
        public bool JobValueExists(string key, string versionLabel, IPackage package)
		{
			return ValueExists(BlobSection.Job, key, versionLabel, DateTime.MinValue, package);
		}
		public bool JobValueExists(string key, DateTime timestamp, IPackage package)
		{
			return ValueExists(BlobSection.Job, key, "", timestamp, package);
		}
		#endregion
		#region DataBlob Versioned Data Value Methods
		public object GetVersionedJobValue(string key, string versionLabel)
		{
            return GetValue(BlobSection.Job, key, null, versionLabel, DateTime.MinValue, null);
		}
		public object GetVersionedJobValue(string key, string versionLabel, IPackage package)
		{
			return GetValue(BlobSection.Job, key, null, versionLabel, DateTime.MinValue, package);
		}
		public object GetVersionedJobValue(string key, DateTime timestamp, IPackage package)
		{
			return GetValue(BlobSection.Job, key, null, "", timestamp, package);
		}
		public object GetVersionedJobValue(string key, DateTime timestamp)
		{
			return GetValue(BlobSection.Job, key, null, "", timestamp, null);
		}
		public object GetVersionedJobValue(string key)
		{
			return null;
		}

		public bool SetVersionedJobValue(string key, object value, DateTime versionTimestamp, Category cat, string editor)
		{
			return SetJobValue(key, value, cat, editor, "", "", "", versionTimestamp);
		}
		public bool SetVersionedJobValue(string key, object value, string versionLabel, Category cat, string editor)
		{
			return SetJobValue(key, value, cat, editor, "", "", versionLabel, DateTime.MinValue);
		}
		
		#region private SetJobValue overloads
		private bool SetJobValue(string key, object value, Category cat, string editorName, string packageGroupName, string packageName, string versionLabel, DateTime timestamp)
		{
            return SetJobValue(key, value, cat, editorName, versionLabel, timestamp, new PropertyPackage(packageGroupName, packageName));
		}
		private bool SetJobValue(string key, object value, Category cat, string editorName, string versionLabel, DateTime timestamp, IPackage package)
		{
            return SetValue(BlobSection.Job, key, value, cat, editorName, versionLabel, timestamp, package);
		}
		#endregion
		public bool SetJobValue(string key, object value, Category cat, string editorName, string versionLabel, IPackage package)
		{
			return SetValue(BlobSection.Job, key, value, cat, editorName, versionLabel, DateTime.MinValue, package);
		}


		#endregion
            #endregion

		#region DataBlob Private Variables Access Methods
        private BlobDataSet GetBlobDataSet(BlobSection section)
        {
            switch (section)
            {
                case BlobSection.Job:
                    return jobData;
                case BlobSection.State:
                    return stateData;
                case BlobSection.Print:
                    return printData;
                default:
                    return null;
            }
        }

        #region DataBlob Get / Set Value Methods
        #region DataBlob Get / Set Value Methods - Publicly Accessible
        #region DataBlob Get / Set Value Methods - Publicly Accessible - Value Exists
        #endregion

        #endregion
        #region DataBlob Get / Set Value Methods - Private

        #region DataBlob Get / Set Value Methods - Private - Value Exists

        #region DataBlob Get / Set Value Methods - Privae - Value Exists - Job Section
        private bool ValueExists(BlobSection section, string key, IPackage package)
        {
            BlobDataSet tDS = GetBlobDataSet(section);
            return tDS.valueExists(key, package);
        }

        private bool ValueExists(BlobSection section, string key, string versionLabel, DateTime timestamp, IPackage package)
        {
            BlobDataSet tDS = GetBlobDataSet(section);
            return tDS.valueExists(key, versionLabel, timestamp, package);
        }
        #endregion
        #endregion //DataBlob Get / Set Value Methods - Private - Value Exists

        #region DataBlob Get / Set Value Methods - Private - Set Value

        #region DataBlob Get / Set Value Methods - Private - Set Value - Job Section
        private bool SetValue(BlobSection section, string key, object value, Category cat, string editorName)
        {
            return SetValue(section, key, value, cat, editorName, "", DateTime.MinValue, null);
        }

        private bool SetValue(BlobSection section, string key, object value, Category cat, string editorName, IPackage package)
        {
            return SetValue(section, key, value, cat, editorName, "", DateTime.MinValue, package);
        }

        private bool SetValue(BlobSection section, string key, object value, Category cat, string editorName, string versionLabel, DateTime timestamp, IPackage package)
        {
            bool retVal = true;
            object currentValue;

            BlobDataSet tDS = GetBlobDataSet(section);
            currentValue = tDS.getValue(key, versionLabel, timestamp, package);

            if ((cat & Category.JobPublic) == Category.JobPublic || (cat & Category.StatePublic) == Category.StatePublic)
            {
                DataChangedEventArgs e = new DataChangedEventArgs(key, value, currentValue, cat, editorName);
                if (section == BlobSection.Job) OnJobDataChanged(e);
                else if (section == BlobSection.State) OnStateDataChanged(e);
                retVal = !e.CancelProposedChange;
            }

            if (retVal) retVal = tDS.setValue(key, value, versionLabel, timestamp, package);

            return retVal;
        }
        #endregion
        #endregion //DataBlob Get / Set Value Methods - Private - Set Value

        #region DataBlob Get / Set Value Methods - Private - Get Value
        private object GetValue(BlobSection section, string key, object defaultValue, IPackage package)
        {
            return GetValue(section, key, defaultValue, "", DateTime.MinValue, package);
        }

        private object GetValue(BlobSection section, string key, object defaultValue, string versionLabel, DateTime timestamp, IPackage package)
        {
            BlobDataSet tDS = GetBlobDataSet(section);
            object value = tDS.getValue(key, versionLabel, timestamp, package);

            if (value == null)
            {
                value = defaultValue;
            }
            else if (value == System.DBNull.Value)
            {
                value = defaultValue;
            }

            return value;
        }
        #endregion
        #endregion


        #endregion
        #endregion
        #region DataBlob Complex Packages Methods
        /// <summary>
		/// Sets a value to the specific property key in the named data section.  All overloads eventually route through here.
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="newValue">New value for key</param>
        /// <param name="cat">Category of the Value indicating whether the data is public and what level of security / access is required</param>
		/// <param name="editorName">Name of Job Editor calling DataBlob.SetJobValue</param>
		/// <param name="packageGroupName">Name of the package group that the variable relates to</param>
		/// <param name="packageName">Name of the package that the variable is used in</param>
		/// <param name="VersionLabel">Identifier for the current version of this package</param>
		/// <param name="Timestamp">Precise timestamp at which the associated value is stored</param>
		/// <returns></returns>
		public bool SetJobValue(string key, object value, Category cat, string editorName, string packageGroupName, string packageName)
		{
			return SetValue(BlobSection.Job, key, value, cat, editorName, new PropertyPackage(packageGroupName, packageName));
		}
		/// <summary>
		/// Sets a value to the specific property key in the named data section
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="newValue">New value for key</param>
		/// <param name="cat">Category of the Value</param>
		/// <param name="editorName">Name of Job Editor calling DataBlob.SetJobValue</param>
		/// <param name="packageGroupName">Name of the package group that the variable relates to</param>
		/// <param name="packageName">Name of the package that the variable is used in</param>
		/// <param name="VersionLabel">Identifier for the current version of this package</param>
		/// <param name="Timestamp">Precise timestamp at which the associated value is stored</param>
		/// <returns></returns>
		public bool SetJobValue(string key, object value, Category cat, string editorName, IPackage package)
		{
			return SetValue(BlobSection.Job, key, value, cat, editorName, package);
		}
		/// <summary>
		/// Lists the packages of the named package group in the job data section
		/// </summary>
		/// <param name="packageGroupName">Name of the package group</param>
		/// <returns></returns>
		public ArrayList QueryPackages(string packageGroupName)
		{
			return jobData.QueryPackages(packageGroupName);
		}
		public ArrayList QueryStatePackages(string packageGroupName)
		{
			return stateData.QueryPackages(packageGroupName);
		}
		public ArrayList QueryOrderPackages(string packageGroupName, int orderID)
		{
			DataBlobOrderSection tOrder = (DataBlobOrderSection) GetOrderSection(orderID);
			if (tOrder != null && tOrder.OrderData != null)
				return tOrder.OrderData.QueryPackages(packageGroupName);
			else
				return new ArrayList();
		}
		#region Some Legacy Methods that can still be active (for now)
		//single value set methods
		private bool SetStateValue(string key, object newValue, Category cat, string editor, string versionLabel, DateTime timestamp)
		{
            return SetValue(BlobSection.State, key, newValue, cat, editor, versionLabel, timestamp, null);
		}
		/// <summary>
		/// Sets a versioned value in the default state data package
		/// </summary>
		/// <param name="key">Key of value to set</param>
		/// <param name="value">Value to set</param>
		/// <param name="versionTimestamp">Timestamp as it appears in the dataset</param>
		/// <param name="cat">Also set the category to indicate whether the data is viewable through the data inspector interface</param>
		/// <param name="editor">Editor ID indicating the type of data this value represents</param>
		/// <returns></returns>
		public bool SetVersionedStateValue(string key, object value, DateTime versionTimestamp, Category cat, string editor)
		{
			return SetStateValue(key, value, cat, editor, "", versionTimestamp);
		}
		/// <summary>
		/// Sets a versioned value in the default state data package
		/// </summary>
		/// <param name="key">Key of value to set</param>
		/// <param name="value">Value to set</param>
		/// <param name="versionLabel">Version label as it appears in the dataset</param>
		/// <param name="cat">Also set the category to indicate whether the data is viewable through the data inspector interface</param>
		/// <param name="editor">Editor ID indicating the type of data this value represents</param>
		/// <returns></returns>
		public bool SetVersionedStateValue(string key, object value, string versionLabel, Category cat, string editor)
		{
			return SetStateValue(key, value, cat, editor, versionLabel, DateTime.MinValue);
		}
		#region DataBlob Versioned State Values Access Methods
		/// <summary>
		/// Sets the parent value for a particular level and key.
		/// </summary>
		/// <param name="level">Which level of the parent data hierarchy to use</param>
		/// <param name="key">Key to use</param>
		/// <param name="newValue">Value to set</param>
		/// <returns>For pdlJob, pdlPatient and pdlCompany level it attempts to set the existing offset of the specific key value.  
		/// For pdlOrder it sets the order specific environmental data record's order value (which should be the most recent order).  
		/// For pdlAddress, it updates the offset with it's most recent order specific setting.</returns>
		public bool SetParentValue(ParentDataLevel level, string key, object newValue)
		{
			//pdlJob, pdlPatient and pdlCompany level should set the key value
			//pdlOrder should set the most recent encoded environmental data record's order value (which should be the most recent order)
			//pdlAddress should return the address (by priority: company, patient) of the order specific environmental settings value for a populated address
			DataRow row = GetParentDataRow(level);
			bool retVal = false;
			if (row!=null)
			{
				
				bool setIt = row.Table.Columns.Contains(key);
				if (setIt)
				{
					setIt = ValueChanged(row[key], newValue);
					if (setIt)
					{
						row[key] = newValue;
						retVal = true;
						if (key == parentDataJobIndexIDFieldName && level == ParentDataLevel.pdlJob)
							parentData.RowFilter = parentDataJobIndexIDFieldName +" = " + newValue.ToString();
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Determines whether the current value changed.  This little function was necessary to avoid marking datarow values dirty wnen a dbNull was assigned to a value
		/// that was already a dbNull.  (This is essentially how some additional values brought from elnoren_get_joblist were marked dirty in an early version)
		/// </summary>
		/// <param name="currentValue"></param>
		/// <param name="newValue"></param>
		/// <returns></returns>
		private bool ValueChanged(object currentValue, object newValue)
		{
			bool retVal = true;
			if (currentValue != null && currentValue != System.DBNull.Value) //if the current value is not null
			{
				if (currentValue.Equals(newValue)) //and the new value is the same as the current value
				{
					retVal = false; //it hasn't actually changed
				}
			}
			else
			{
				if (currentValue == null && newValue == null)
					retVal = false; //we mean nulld out twice in a row ergo it's not changing

				else if (currentValue == System.DBNull.Value && newValue == System.DBNull.Value)
					retVal = false; //we mean nulld out twice in a row ergo it's not changing
			}
			return retVal;
		}

		/// <summary>
		/// Sets a parent order value for an order
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="orderID">Order ID to use</param>
		/// <param name="newValue">New value</param>
		/// <returns></returns>
		public bool SetParentOrderValue(string key, int orderID, object newValue)
		{
			DataRow row = GetParentDataRow(ParentDataLevel.pdlOrder, orderID);
			bool retVal = false;
			if (row != null)
			{
				row[key] = newValue;
				retVal = true;
			}
			return retVal;
		}
		/// <summary>
		/// Sets a parent address value for an order specific address
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="addressID">Address ID to use</param>
		/// <param name="newValue">New value</param>
		/// <returns></returns>
		public bool SetParentAddressValue(string key, int addressID, object newValue)
		{
			DataRow row = GetParentDataRow(ParentDataLevel.pdlAddress, addressID);
			bool retVal = false;
			if (row != null)
			{
				row[key] = newValue;
				retVal = true;
			}
			return retVal;
		}
		#endregion
        #region DataBlob Additional Value Methods
        /// <summary>
        /// Sets a value from the addtional values table, as follows:
        /// - tableName should be unambiguous to identify the table in the addtional data set
        /// - key indicates the key of the column to set
        /// - rowID indicates the value which is used to select which row to set.  It is 
        ///   advised that the calling program know the field(s) of the additionalData table's
        ///   primary key in order that this value be passed appropriately.
        ///   Note:  If the primary key is a single column, then passing the value into
        ///   rowID should obtain a match.  
        ///   - If the primary key of the table has more than one column then an
        ///   attempt to match a single value to one of the multiple key columns is likely to fail.
        ///   - If the primary key doesn't exist or isn't populated, then rowID is ignored (since
        ///   there is no known way of matching a row).  The first row of the data set table will
        ///   be set, or if the table has no rows, a new row may be added
        /// </summary>
        /// <param name="tableName">Name of table to add data to</param>
        /// <param name="key">Key (column name)</param>
        /// <param name="value">value to set</param>
        /// <returns></returns>
        public bool SetAdditionalValue(string tableName, string key, object value)
        {
            return SetAdditionalValue(null, tableName, key, value);
        }
        /// <summary>
        /// Sets a value from the addtional values table, as follows:
        /// </summary>
        /// <param name="rowID">Unique identifier for the row that the data should be added to.</param>
        /// <param name="tableName">Name of table to add data to</param>
        /// <param name="key">Key (column name)</param>
        /// <param name="value">value to set</param>
        /// <returns></returns>
        public bool SetAdditionalValue(object rowID, string tableName, string key, object value)
        {
            if (rowID is object[] && rowID != null)
            {
                return SetAdditionalValue((object[])rowID, tableName, key, value);
            }
            else
            {
                object[] rowIDArr = rowID != null ? new object[] { rowID } : null;
                return SetAdditionalValue(rowIDArr, tableName, key, value);
            }
        }
        /// <summary>
        /// Sets a particular value in the Additional Data Table
        /// </summary>
        /// <param name="rowID"></param>
        /// <param name="tableName"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetAdditionalValue(object[] rowID, string tableName, string key, object value)
         {
            //sets a value in the additional data table, as follows:
            // - tableName should be unambiguous to identify the table in the addtional data set
            // - key indicates the key (column name) of the column to set
            // - rowID indicates the value which is used to select which row to set.  It is 
            //   advised that the calling program know the field(s) of the additionalData table's
            //   primary key in order that this value be passed appropriately.
            //   Note:  If the primary key is a single column, then passing the value into
            //   rowID should obtain a match.  
            //      - If the primary key of the table has more than one column then an
            //   attempt to match a single value to one of the multiple key columns is likely to fail.
            //      - If the primary key doesn't exist or isn't populated, then rowID is ignored (since
            //   there is no known way of matching a row).  The first row of the data set table will
            //   be set, or if the table has no rows, a new row may be added

            bool retVal = false;
            if (additionalData != null)
            {
                if (additionalData.Tables.Contains(tableName))
                {
                    DataTable additionalTable = additionalData.Tables[tableName];
                    if (additionalTable.Columns.Contains(key))
                    {
                        DataRow tableRow = null;
                        bool addNewRow = false;
                        if (rowID != null && rowID.Length == additionalTable.PrimaryKey.Length)
                        {
                            //try to locate a matching row by the criteria of row id
                            tableRow = additionalTable.Rows.Find(rowID);
                        }
                        else if (additionalTable.Rows.Count > 0)
                        {
                            tableRow = additionalTable.Rows[0];
                        }

                        if (tableRow != null)
                        {
                            tableRow[key] = value;
                            retVal = true;
                        }
                        else
                        {
                            //if there are no rows, but there was a row id passed in, we need 
                            //a new row
                            if (rowID != null && rowID.Length > 0)
                            {
                                addNewRow = true;
                            }
                            else
                            {
                                //if there are no rows, and there was no row id passed in, 
                                //if it's a single key and we're setting on the key value, then we'll 
                                //use it too
                                if (additionalTable.PrimaryKey != null && additionalTable.PrimaryKey.Length == 1)
                                {
                                    if (key == additionalTable.PrimaryKey[0].ColumnName)
                                    {
                                        addNewRow = true;
                                    }
                                }
                            }

                        }

                        if (addNewRow)
                        {
                            tableRow = additionalTable.NewRow();
                            tableRow[key] = value;
                            if (additionalTable.PrimaryKey != null && additionalTable.PrimaryKey.Length > 0 &&
                                rowID != null && rowID.Length == additionalTable.PrimaryKey.Length)
                            {
                                int itemIndex = 0;
                                foreach (DataColumn col in additionalTable.PrimaryKey)
                                {
                                    tableRow[col] = rowID[itemIndex];
                                    itemIndex++;
                                }
                            }
                            additionalTable.Rows.Add(tableRow);
                            retVal = true;
                        }
                    }
                    else retVal = false;
                }
                else retVal = false;
            }
            else retVal = false;
            return retVal;
        }
        #endregion
        public object GetVersionedStateValue(string key)
		{
			return null;
		}
		
		public object GetVersionedStateValue(string key, DateTime timestamp)
		{
			return GetValue(BlobSection.State, key, null, "", timestamp, null);
		}
		
		public object GetVersionedStateValue(string key, string versionLabel)
		{
			return GetValue(BlobSection.State, key, null, versionLabel, DateTime.MinValue, null);
		}
		
		//query versions methods
		public ArrayList QueryVersionsOfJobValue(string key)
		{
			return jobData.QueryVersionsOfValue(key);
		}
        #endregion
		public IPackage GetPackage(string packageGroupName, string packageName, string versionLabel)
		{
			return new PropertyPackage(packageGroupName, packageName, versionLabel);
		}
		public IPackage GetPackage(string packageGroupName, string packageName, DateTime timestamp)
		{
			return new PropertyPackage(packageGroupName, packageName, timestamp);
		}
		public IPackage GetPackage(string packageGroupName, string packageName)
		{
			return new PropertyPackage(packageGroupName, packageName);
		}
		public IPackage GetPackage(string packageGroupName, string packageName, string versionLabel, DateTime timestamp)
		{
			return new PropertyPackage(packageGroupName, packageName, versionLabel, timestamp);
		}
		public bool ClearJobValuesForPackage(IPackage package)
		{
			return ClearJobValuesForPackage(package, null, true);
		}

        public bool ClearJobValuesForPackage(IPackage package, bool removePackageIfEmpty)
        {
            return jobData.ClearValuesForPackage(package, null, removePackageIfEmpty);
        }
        public bool ClearStateValuesForPackage(IPackage package)
		{
            return ClearStateValuesForPackage(package, null, true);
        }
        public bool ClearStateValuesForPackage(IPackage package, bool removePackageIfEmpty)
        {
            return stateData.ClearValuesForPackage(package, null, removePackageIfEmpty);
        }
        public bool ClearStateValuesForPackage(IPackage package, ArrayList exceptProperties)
        {
            return ClearStateValuesForPackage(package, exceptProperties, true);
        }
        private bool ClearStateValuesForPackage(IPackage package, ArrayList exceptProperties, bool removePackageIfEmpty)
		{
			return stateData.ClearValuesForPackage(package, exceptProperties, removePackageIfEmpty);
		}
        public bool ClearJobValuesForPackage(IPackage package, ArrayList exceptProperties)
        {
            return ClearJobValuesForPackage(package, exceptProperties, true);
        }
        public bool ClearJobValuesForPackage(IPackage package, ArrayList exceptProperties, bool removePackageIfEmpty)
        {
            return jobData.ClearValuesForPackage(package, exceptProperties, removePackageIfEmpty);
        }
		public bool ClearOrderValuesForPackage(IPackage package, int orderID)
		{
			return ClearOrderValuesForPackage(package, orderID, true);
		}
        /// <summary>
        /// Deletes all values in the order of a particular package.
        /// </summary>
        /// <param name="package"></param>
        /// <param name="orderID"></param>
        /// <param name="removePackageIfEmpty">If true, will attempt to remove the package ID so that the package 
        /// no longer appears in any list of packages in the dataset.  If false, the package will 
        /// remain in the package list even if all its values have been cleared</param>
        /// <returns></returns>
        public bool ClearOrderValuesForPackage(IPackage package, int orderID, bool removePackageIfEmpty)
		{
			DataBlobOrderSection tOrderSection = (DataBlobOrderSection) GetOrderSection(orderID);
			if (tOrderSection != null)
			{
				BlobDataSet tOrder = tOrderSection.OrderData;
				if (tOrder != null)
				{
					return tOrder.ClearValuesForPackage(package, null, removePackageIfEmpty);
				}
			}
			return false;
		}
		/// <summary>
		/// Copies a group of packages (and all properties within them) from the source packageGroupName to the target packageGroupName for a specific order.
		/// This is suitable in the event a macro is being applied to a device, and you want to copy standard macro properties 
		/// to the device.  Only use this method for copying packages in the same section - it won't convert from state into job or into 
		/// order or between orders etc.
		/// </summary>
		/// <param name="sourcePackageGroupName">Full name of source package group.</param>
		/// <param name="targetPackageGroupName">Full name of target package group.</param>
		/// <param name="orderID">OrderID of source package - no matter what the orderID is of their respective prototype packages, 
		/// both the source and target values are for the identical order</param>
		public bool CopyOrderPackageGroup(string sourcePackageGroupName, string targetPackageGroupName, int orderID)
		{
			bool retVal = true;

			ArrayList packages = QueryOrderPackages(sourcePackageGroupName, orderID);
			DataBlobOrderSection order = (DataBlobOrderSection) GetOrderSection(orderID);

			foreach (IPackage sourcePackage in packages)
			{
				IPackage targetPackage = GetPackage(targetPackageGroupName, sourcePackage.PackageName, sourcePackage.VersionLabel, sourcePackage.Timestamp);
				order.OrderData.CopyPackageValues(sourcePackage, targetPackage, null);
			}

			return retVal;
		}
		/// <summary>
		/// Copies a group of packages (and all properties within them) from the source packageGroupName to the target packageGroupName for a specific order.
		/// This is suitable in the event a macro is being applied to a device, and you want to copy standard macro properties 
		/// to the device.  This method may be used when moving values between State, Job and Order.
		/// </summary>
		/// <param name="sourcePackageGroupName">Full name of source package group.</param>
		/// <param name="targetPackageGroupName">Full name of target package group.</param>
		/// <param name="orderID">OrderID If target is an order, this OrderID and timestamp will be assigned to each key / value retrieved from the source blob section, and added to the target blob</param>
		/// <param name="targetSection">targetSection Section of blob that the target package should be created in</param>
		public bool CopyOrderPackageGroup(string sourcePackageGroupName, string targetPackageGroupName, int orderID, BlobSection targetSection)
		{
			bool retVal = true;

			ArrayList packages = QueryOrderPackages(sourcePackageGroupName, orderID);
			DataBlobOrderSection order = (DataBlobOrderSection) GetOrderSection(orderID);
			BlobDataSet targetData = null;
			if (targetSection != BlobSection.Order)
			{
				targetData = GetBlobDataSet(targetSection);
			}
			foreach (IPackage sourcePackage in packages)
			{
				IPackage targetPackage = GetPackage(targetPackageGroupName, sourcePackage.PackageName, sourcePackage.VersionLabel, sourcePackage.Timestamp);
				order.OrderData.CopyPackageValues(sourcePackage, targetPackage, targetData);
			}

			return retVal;
		}

        #region DataBlob Publicly Accessible Methods
        #region DataBlob Other methods

        #region Query & Exists Methods
        //query methods
        public ArrayList QueryTimestampedVersionsOfJobValue(string key)
        {
            return jobData.QueryTimestampedVersionsOfValue(key);
        }
        #endregion


        #region File Access - Getting, Setting, Saving, Loading
        public System.Data.DataSet GetJobDataSet()
        {
            return jobData.getDataSet(SerialiseMode.smSerialiseComplexElementsOnly);
        }
        public System.Data.DataSet GetJobDataSet(SerialiseMode sMode)
        {
            return jobData.getDataSet(sMode);
        }
        public void AcceptChanges()
        {
            DataSet ds = GetParentDataSet();
            if (ds != null) ds.AcceptChanges();
            jobData.AcceptChanges();

            if (orderCollection != null)
            {
                foreach (DataBlobOrderSection order in orderCollection.Values)
                {
                    order.OrderData.AcceptChanges();
                }
            }
        }


        public bool SetJobDataSet(System.Data.DataSet data)
        {
            return jobData.setDataSet(data);
        }

        public System.Data.DataSet GetStateDataSet()
        {
            return stateData.getDataSet(SerialiseMode.smSerialiseComplexElementsOnly);
        }
        public System.Data.DataSet GetStateDataSet(SerialiseMode sMode)
        {
            return stateData.getDataSet(sMode);
        }

        public void ApplyDataTypesToData()
        {
            jobData.ApplyDataTypesToData();
            stateData.ApplyDataTypesToData();
            printData.ApplyDataTypesToData();
        }
        public void UpdateDataTypesFromData()
        {
            jobData.UpdateDataTypesFromData();
            stateData.UpdateDataTypesFromData();
            printData.UpdateDataTypesFromData();
        }
        public System.Data.DataSet GetPrintDataSet()
        {
            return printData.getDataSet(SerialiseMode.smSerialiseComplexElementsOnly);
        }
        public System.Data.DataSet GetPrintDataSet(SerialiseMode sMode)
        {
            return printData.getDataSet(sMode);
        }

        public System.Data.DataSet GetParentDataSet()
        {
            if (parentData == null) return null;
            else return parentData.Table.DataSet;
        }
        #endregion

        #region ParentData Data Access Methods
		private System.Data.DataRow GetParentDataRow(ParentDataLevel whichLevel)
		{
			int orderID = 0;
			if (whichLevel == ParentDataLevel.pdlOrder)
			{
				IDataBlobOrderSection mostRecent = GetMostRecentOrder( );
				if (mostRecent != null)
					orderID = mostRecent.OrderID;
			}
            else if (whichLevel == ParentDataLevel.pdlAddress)
            {
                throw new Exception("For ParentDataLevel.pdlAddress, the GetParentDataRow(ParentDataLevel whichLevel, int itemID)  override should be used");
            }
			return GetParentDataRow(whichLevel, orderID);
		}

		private System.Data.DataRow GetParentDataRow(ParentDataLevel whichLevel, int itemID)
		{
			System.Data.DataRow retVal = null;
			if (parentData != null)
			{
                if (parentData.Count > 0)
                {
                    switch (whichLevel)
                    {
                        case ParentDataLevel.pdlJob:
                            retVal = parentData[0].Row;
                            break;
                        case ParentDataLevel.pdlPatient:
                            retVal = parentData[0].Row.GetParentRow(parentDataPatientJobRelationshipName);
                            break;
                        case ParentDataLevel.pdlCompany:
                            retVal = parentData[0].Row.GetParentRow(parentDataPatientJobRelationshipName)?.GetParentRow(parentDataCompanyPatientRelationshipName);
                            break;
                        case ParentDataLevel.pdlOrder:
                            System.Data.DataRow[] orderRows = parentData[0].Row.GetChildRows(parentDataJobOrderRelationshipName);
                            foreach (System.Data.DataRow orderRow in orderRows)
                            {
                                if ((int)orderRow[parentDataOrderIDFieldName] == itemID)
                                {
                                    retVal = orderRow;
                                    break;
                                }
                            }
                            break;
                        case ParentDataLevel.pdlAddress:
                            DataSet ds = parentData.Table.DataSet;
                            if (ds.Tables.Contains(parentDataAddressTableName))
                            {
                                DataRow[] addressRows =
                                    ds.Tables[parentDataAddressTableName].Select(parentDataAddressIDFieldName + "=" + itemID);
                                if (addressRows.Length == 1)
                                    retVal = addressRows[0];
                            }
                            break;
                    }
                }
			}
			return retVal;
		}
		public DataSet CreateParentDataSet()
		{
			DataSet ds = new DataSet();
			DataTable companyTable = ds.Tables.Add(parentDataCompanyTableName);
			DataTable patientTable = ds.Tables.Add(parentDataPatientTableName);
			DataTable jobIndexTable = ds.Tables.Add(parentDataJobIndexTableName);
			DataTable orderTable = ds.Tables.Add(parentDataOrderTableName);

			companyTable.Columns.Add(parentDataCompanyIDFieldName, typeof(int));
			patientTable.Columns.Add(parentDataPatientIDFieldName, typeof(int));
			patientTable.Columns.Add(parentDataCompanyIDFieldName, typeof(int));
			jobIndexTable.Columns.Add(parentDataPatientIDFieldName, typeof(int));
			jobIndexTable.Columns.Add(parentDataJobIndexIDFieldName, typeof(int));
			orderTable.Columns.Add(parentDataJobIndexIDFieldName, typeof(int));
			orderTable.Columns.Add(parentDataOrderIDFieldName, typeof(int));

			DataRelation r = new DataRelation(parentDataPatientJobRelationshipName, patientTable.Columns[parentDataPatientIDFieldName], jobIndexTable.Columns[parentDataPatientIDFieldName]);
			ds.Relations.Add(r);
			
			r = new DataRelation(parentDataCompanyPatientRelationshipName, companyTable.Columns[parentDataCompanyIDFieldName], patientTable.Columns[parentDataCompanyIDFieldName]);
			ds.Relations.Add(r);
			
			r = new DataRelation(parentDataJobOrderRelationshipName, jobIndexTable.Columns[parentDataJobIndexIDFieldName], orderTable.Columns[parentDataJobIndexIDFieldName]);
			ds.Relations.Add(r);

			DataTable addressTable = ds.Tables.Add(parentDataAddressTableName);
            DataTable technicianTable = ds.Tables.Add(parentDataTechnicianTableName);
			
			addressTable.Columns.Add(parentDataAddressIDFieldName, typeof(int));
			companyTable.Columns.Add(parentDataAddressIDFieldName, typeof(int));
			patientTable.Columns.Add(parentDataAddressIDFieldName, typeof(int));
			orderTable.Columns.Add(parentDataAddressIDFieldName, typeof(int));
            technicianTable.Columns.Add(parentDataTechnicianIDFieldName, typeof(int));
            orderTable.Columns.Add(parentDataTechnicianIDFieldName, typeof(int));

			r = new DataRelation(parentDataAddressCompanyRelationshipName, addressTable.Columns[parentDataAddressIDFieldName], companyTable.Columns[parentDataAddressIDFieldName]);
			ds.Relations.Add(r);

			r = new DataRelation(parentDataAddressPatientRelationshipName, addressTable.Columns[parentDataAddressIDFieldName], patientTable.Columns[parentDataAddressIDFieldName]);
			ds.Relations.Add(r);

			r = new DataRelation(parentDataAddressOrderRelationshipName, addressTable.Columns[parentDataAddressIDFieldName], orderTable.Columns[parentDataAddressIDFieldName]);
			ds.Relations.Add(r);

			r = new DataRelation(parentDataTechnicianOrderRelationshipName, technicianTable.Columns[parentDataTechnicianIDFieldName], orderTable.Columns[parentDataTechnicianIDFieldName]);
			ds.Relations.Add(r);

			return ds;
		}
		public bool SetParentDataView(DataView data)
		{
			parentData = data;
			UpdateAvailableOrders();
			return true;
		}

		public bool SetParentDataView(DataSet data)
		{
			DataView tmpDataView = new DataView(data.Tables[parentDataJobIndexTableName], "", "", DataViewRowState.CurrentRows);
			return SetParentDataView(tmpDataView);
		}

		public bool SetParentDataView(DataSet data, int currentJobID)
		{
			DataView tmpDataView = new DataView(data.Tables[parentDataJobIndexTableName], parentDataJobIndexIDFieldName + " = " + currentJobID.ToString(), "", DataViewRowState.CurrentRows);
			return SetParentDataView(tmpDataView);
		}

        public bool SetAdditionalDataSet(System.Data.DataSet data)
        {
            additionalData = data;

            return true;
        }
        /// <summary>
        /// Retrieves a DataSet encapsulating all addtional data that has been included with the blob.
        /// This DataSet is technically read/write, but the data stored within it cannot be guarranteed stable.  
        /// </summary>
        /// <returns></returns>
        public System.Data.DataSet GetAdditionalDataSet()
        {
            return additionalData;
        }
		/// <summary>
		/// Gets the name of the parent data table for the stated level in the parent data hierarchy.
		/// </summary>
		/// <param name="level">the level of the parent data hierarchy (pdlJob, pdlPatient, pdlCompany)</param>
		/// <returns>Name of the data table.</returns>
		public string GetParentDataTableName(ParentDataLevel level)
		{
			switch (level)
			{
				case ParentDataLevel.pdlCompany:
					return parentDataCompanyTableName;
				case ParentDataLevel.pdlPatient:
					return parentDataPatientTableName;
				case ParentDataLevel.pdlJob:
					return parentDataJobIndexTableName;
				case ParentDataLevel.pdlOrder:
					return parentDataOrderTableName ;
				case ParentDataLevel.pdlAddress:
					return parentDataAddressTableName;
                case ParentDataLevel.pdlTechnician:
                    return parentDataTechnicianTableName;
				default:
					return "";
			}
		}
		/// <summary>
		/// Sets the name of the parent data table
		/// </summary>
		/// <param name="level">the level of the parent data hierarchy (pdlJob, pdlPatient, pdlCompany)</param>
		/// <param name="tableName">Name to set the table to (note; case sensitive)</param>
		public void SetParentDataTableName(ParentDataLevel level, string tableName)
		{
			switch (level)
			{
				case ParentDataLevel.pdlCompany:
					parentDataCompanyTableName = tableName;
					break;
				case ParentDataLevel.pdlPatient:
					parentDataPatientTableName = tableName;
					break;
				case ParentDataLevel.pdlJob:
					parentDataJobIndexTableName = tableName;
					break;
				case ParentDataLevel.pdlOrder:
					parentDataOrderTableName = tableName;
					break;
				case ParentDataLevel.pdlAddress:
					parentDataAddressTableName = tableName;
					break;
                case ParentDataLevel.pdlTechnician:
                    parentDataTechnicianTableName = tableName;
                    break;
			}
		}
		
		/// <summary>
		/// Gets the name of the field in the data tables which uniquely identifies a level in the 
		/// parent data hierarchy (pdlJob, pdlPatient, pdlCompany)
		/// </summary>
		/// <param name="level">the level of the parent data hierarchy (pdlJob, pdlPatient, pdlCompany)</param>
		/// <returns>Name of the field containing the primary key column</returns>
		public string GetParentDataIDFieldName(ParentDataLevel level)
		{
			switch (level)
			{
				case ParentDataLevel.pdlCompany:
					return parentDataCompanyIDFieldName;
				case ParentDataLevel.pdlPatient:
					return parentDataPatientIDFieldName;
				case ParentDataLevel.pdlJob:
					return parentDataJobIndexIDFieldName;
				case ParentDataLevel.pdlOrder:
					return parentDataOrderIDFieldName;
				case ParentDataLevel.pdlAddress:
					return parentDataAddressIDFieldName;
                case ParentDataLevel.pdlTechnician:
                    return parentDataTechnicianIDFieldName;
				default:
					return "";
			}
		}

		/// <summary>
		/// Sets the name of the field which uniquely identifies a level in the parent data hierarchy (pdlJob, pdlPatient, pdlCompany)
		/// </summary>
		/// <param name="level">the level of the parent data hierarchy (pdlJob, pdlPatient, pdlCompany)</param>
		/// <param name="fieldName">Name to set the field containing the primary key to</param>
		public void SetParentDataIDFieldName(ParentDataLevel level, string fieldName)
		{
			switch (level)
			{
				case ParentDataLevel.pdlCompany:
					parentDataCompanyIDFieldName = fieldName;
					break;
				case ParentDataLevel.pdlPatient:
					parentDataPatientIDFieldName = fieldName;
					break;
				case ParentDataLevel.pdlJob:
					parentDataJobIndexIDFieldName = fieldName;
					break;
				case ParentDataLevel.pdlOrder:
					parentDataOrderIDFieldName = fieldName;
					break;
				case ParentDataLevel.pdlAddress:
					parentDataAddressIDFieldName = fieldName;
					break;
                case ParentDataLevel.pdlTechnician:
                    parentDataTechnicianIDFieldName = fieldName;
                    break;
			}
            
		}

		/// <summary>
		/// Gets the name of the relationship that exists between 2 levels in the parent data hierarchy.
		/// </summary>
		/// <param name="parentLevel">Level name of the parent data table (any parent data level name)</param>
		/// <param name="childLevel">Level name of the child data table</param>
		/// <returns>Name of the relationship - identifies the name of the column used to access the child data in the relationship</returns>
		public string GetParentDataRelationshipName(ParentDataLevel parentLevel, ParentDataLevel childLevel)
		{
			if (parentLevel == ParentDataLevel.pdlCompany && childLevel == ParentDataLevel.pdlPatient) return parentDataCompanyPatientRelationshipName;
			if (parentLevel == ParentDataLevel.pdlPatient && childLevel == ParentDataLevel.pdlJob) return parentDataPatientJobRelationshipName;
			if (parentLevel == ParentDataLevel.pdlJob && childLevel == ParentDataLevel.pdlOrder) return parentDataJobOrderRelationshipName;
			if (parentLevel == ParentDataLevel.pdlAddress && childLevel == ParentDataLevel.pdlCompany) return parentDataAddressCompanyRelationshipName;
			if (parentLevel == ParentDataLevel.pdlAddress && childLevel == ParentDataLevel.pdlPatient) return parentDataAddressPatientRelationshipName;
			if (parentLevel == ParentDataLevel.pdlAddress && childLevel == ParentDataLevel.pdlOrder) return parentDataAddressOrderRelationshipName;
            if (parentLevel == ParentDataLevel.pdlTechnician && childLevel == ParentDataLevel.pdlOrder) return parentDataTechnicianOrderRelationshipName;
			return "";
		}
		/// <summary>
		/// Sets the name of the relationship that exists between 2 levels in the parent data hierarchy.
		/// </summary>
		/// <param name="parentLevel">Level name of the parent data table (any parent data level name)</param>
		/// <param name="childLevel">Level name of the child data table</param>
		/// <param name="relationshipName">Name of the relationship - identifies the name of the column used to access the child data in the relationship</param>
		public void SetParentDataRelationshipName(ParentDataLevel parentLevel, ParentDataLevel childLevel, string relationshipName)
		{
			if (parentLevel == ParentDataLevel.pdlCompany && childLevel == ParentDataLevel.pdlPatient) parentDataCompanyPatientRelationshipName = relationshipName;
			else if (parentLevel == ParentDataLevel.pdlPatient && childLevel == ParentDataLevel.pdlJob) parentDataPatientJobRelationshipName = relationshipName;
			else if (parentLevel == ParentDataLevel.pdlJob && childLevel == ParentDataLevel.pdlOrder) 
			{
				parentDataJobOrderRelationshipName = relationshipName;
				UpdateAvailableOrders();
			}
			else if (parentLevel == ParentDataLevel.pdlCompany && childLevel == ParentDataLevel.pdlAddress) parentDataAddressCompanyRelationshipName = relationshipName;
			else if (parentLevel == ParentDataLevel.pdlPatient && childLevel == ParentDataLevel.pdlAddress) parentDataAddressPatientRelationshipName = relationshipName;
			else if (parentLevel == ParentDataLevel.pdlOrder && childLevel == ParentDataLevel.pdlAddress) parentDataAddressOrderRelationshipName = relationshipName;
			
			else if (childLevel == ParentDataLevel.pdlCompany && parentLevel == ParentDataLevel.pdlAddress) parentDataAddressCompanyRelationshipName = relationshipName;
			else if (childLevel == ParentDataLevel.pdlPatient && parentLevel == ParentDataLevel.pdlAddress) parentDataAddressPatientRelationshipName = relationshipName;
			else if (childLevel == ParentDataLevel.pdlOrder && parentLevel == ParentDataLevel.pdlAddress) parentDataAddressOrderRelationshipName = relationshipName;
		}

		#endregion

		#endregion

		public ArrayList GetOwnersList()
		{
			return owners;
		}
		public void ClearOwnersList()
		{
			if (owners != null)
				owners.Clear();
			else
				owners = new ArrayList();
		}
		/// <summary>
		/// Adds an owner specification (name, version, GUID) to the DataBlob for management purposes (to allow
		/// applications to be able to identify what code created the sections, and to check for updates if 
		/// available)
		/// </summary>
		/// <param name="ownerName">Name of the owner</param>
		/// <param name="ownerVersion">Version of the owners project in a dll or executable</param>
		/// <param name="ownerGUID">Specified GUID to identify the object</param>
		/// <returns>Returns the DataBlobOwner object that was created</returns>
		public DataBlobOwner AddOwner(string ownerName, string ownerVersion, Guid ownerGUID)
		{
			DataBlobOwner newOwner = new DataBlobOwner(ownerName, ownerVersion, ownerGUID);
			owners.Add(newOwner);
			return newOwner;
		}
		/// <summary>
		/// Checks whether the stated owner name has registered with the databcke
		/// </summary>
		/// <param name="ownerName">Name of the owner</param>
		/// <returns>Returns whether the owner has registered with the databcke</returns>
		public bool OwnerNameExists(string ownerName)
		{
			foreach(DataBlobOwner owner in owners)
			{
				if (owner.Name == ownerName)
					return true;
			}
			return false;
		}

		#region Recent Job Blob Accessors
		/// <summary>
		/// Gets or sets a datablob representing a previously closed instance of a job associated with this datablob, possibly changed by this datablob.
		/// </summary>
		public IDataAccessible RecentJobBlob
		{
			set { recentJobBlob = value; }
			get { return recentJobBlob; }
		}
		/// <summary>
		/// Gets all datablobs that represent a previously closed instance of a job associated with this datablob, available and in a suitable condition for
		/// accessing if any values from this datablob might not exist (or might be out of date).
		/// </summary>
		public ArrayList HistoricalJobBlobs
		{
			get { return historicalJobBlobs; }
		}
		/// <summary>
		/// Adds a datablob to the list of datablobs representing historical instances of the job, which can be referenced if required.
		/// </summary>
		/// <param name="historicalJobBlob"></param>
		public void AddHistoricalJobBlob(IDataAccessible historicalJobBlob)
		{
			historicalJobBlobs.Add(historicalJobBlob);
		}
		#endregion

		/// <summary>
		/// Adds an external type definition to the list of assemblies that the datablobs will search in order to find custom data types to deserialise.
		/// Supplied as a required convenience measure, since this list doesn't get serialised with the datablob and may need to be revised in the event
		/// of being passed over the wire to a remote client.
		/// </summary>
		/// <param name="typeAssembly">Assembly containing custom classes used in the datablobs</param>
		public void AddTypeAssembly(System.Reflection.Assembly typeAssembly)
		{
			jobData.AddTypeAssembly(typeAssembly);
			stateData.AddTypeAssembly(typeAssembly);
		}
        #endregion

		#region DataBlob protected methods
		/// <summary>
		/// Allows inheriting classes to hook into the event
		/// </summary>
		/// <param name="e">The event describing what is to occur</param>
		protected virtual void OnJobDataChanged(DataChangedEventArgs e)
		{
			if (JobDataChanged != null)
			{
                if (JobDataChangeProposed != null) JobDataChangeProposed(this, e);
                
                if (!e.CancelProposedChange)
                {
                    JobDataChanged(this, e);
                }
			}
		}

		/// <summary>
		/// Allows inheriting classes to hook into the event
		/// </summary>
		/// <param name="e">The event describing what is to occur</param>
		protected virtual void OnStateDataChanged(DataChangedEventArgs e)
		{
			if (StateDataChanged != null)
			{
                if (StateDataChangeProposed != null) StateDataChangeProposed(this, e);
				if (!e.CancelProposedChange)
				{
					StateDataChanged(this, e);
				}
			}
		}
		#endregion

        /// <summary>
        /// Limits the types read from serialised blob values to those the blob writes: the simple data and
        /// program types of <see cref="MELTAZA.Galmevia.ARCHIVE.MyoDlg.InfoBinder"/>, and DBNull (a value set
        /// to null), which is written as a System.UnitySerializationHolder.
        /// </summary>
        internal sealed class ValueBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == "System.UnitySerializationHolder")
                    return typeof(DBNull).Assembly.GetType(typeName);
                return new MELTAZA.Galmevia.ARCHIVE.MyoDlg.InfoBinder().BindToType(assemblyName, typeName);
            }
        }

        #region DataBlob Nested BlobDataSet Class
        [Serializable]
		internal class BlobDataSet
		{
            // Note:  BlobDataSet Must never become public.  (Since
            // it represents a fixed data structure, and exposing it 
            // to the public would break the ability to dynamically
            // vary the table structure freely.

			#region Class Constants - String Values for all table names, column names, and package table column names
			private const string BlobDataSetName = "BlobDataSet";
			private const string BlobDataTableName = "BlobDataTable";
			
			//field names used in the BlobDataTable of the BlobDataSet
			//Maintenance of this table could be made considerably easier by providing a type list 
			//which stored informationa about standard (common) data types so that they don't need to be
			//serialised (though this would require reconstruction at the other end, so it's not necessarily a 
			//think that should be implemented.  (Though there could be some nasty performance hits associated with loading huge datasets with values already serialised)
			private const string BlobColumn_Key = "Key";
			private const string BlobColumn_Value = "Value";
			private const string BlobColumn_PackageID = "PackageID";
			private const string BlobColumn_VersionLabel = "VersionLabel";
			private const string BlobColumn_Timestamp = "Timestamp";
			private const string BlobColumn_IsSerialised = "IsSerialised";

			//field names used in the package table
			private const string BlobPackageTableName = "BlobPackageTable";
			private const string BlobColumnPackages_PackageGroup = "PackageGroup";
			private const string BlobColumnPackages_PackageName = "PackageName";
			#endregion

			#region BlobDataSet Member variables: data
			private DataSet data;
            private Hashtable typeAssemblies;
			#endregion

			#region BlobDataSet Constructors and Related Initialisers
			public BlobDataSet()
			{
                typeAssemblies = new Hashtable();
                initTables();
			}



			/// <summary>
			/// Initialises the structure of the blob data set to empty for use in storing data
			/// </summary>
			private void initTables()
			{
				data = new DataSet(BlobDataSetName);
				DataColumn tempColumn;

				DataTable value = new DataTable(BlobDataTableName);
				value.Columns.Add(new DataColumn(BlobColumn_Key));
				value.Columns.Add(new DataColumn(BlobColumn_Value, typeof(object)));
				tempColumn = new DataColumn(BlobColumn_PackageID, typeof(int));
				value.Columns.Add(tempColumn);
				value.Columns.Add(new DataColumn(BlobColumn_VersionLabel, typeof(string)));
				value.Columns.Add(new DataColumn(BlobColumn_Timestamp, typeof(DateTime)));
				value.Columns.Add(new DataColumn(BlobColumn_IsSerialised, typeof(bool)));
				value.PrimaryKey = new DataColumn[] {value.Columns[BlobColumn_Key], value.Columns[BlobColumn_PackageID], value.Columns[BlobColumn_VersionLabel], value.Columns[BlobColumn_Timestamp]};
				
				data.Tables.Add(value);

				DataTable packages = new DataTable(BlobPackageTableName);

				tempColumn = new DataColumn(BlobColumn_PackageID, typeof(int));
				tempColumn.AutoIncrement = true;
				packages.Columns.Add(tempColumn);
				packages.Columns.Add(new DataColumn(BlobColumnPackages_PackageGroup, typeof(string)));
				packages.Columns.Add(new DataColumn(BlobColumnPackages_PackageName, typeof(string)));
				packages.Columns.Add(new DataColumn(BlobColumn_VersionLabel, typeof(string)));
				packages.Columns.Add(new DataColumn(BlobColumn_Timestamp, typeof(DateTime)));
				packages.PrimaryKey = new DataColumn[] {packages.Columns[BlobColumnPackages_PackageGroup], packages.Columns[BlobColumnPackages_PackageName], packages.Columns[BlobColumn_VersionLabel], packages.Columns[BlobColumn_Timestamp]};
				
				data.Tables.Add(packages);
			}
			#endregion

			#region BlobDataSet Value Access Overloads - remains mostly compliant with the API restrictions, except for where it must coerce to keys in the new scheme
			public object getValue(string key)
			{
				return getValue(key, "", ""); //route through the simplest getValue overload.
			}
            /// <summary>
            ///  Overload
            /// </summary>
			/// <param name="key"></param>
			/// <param name="packageGroupName"></param>
			/// <param name="packageName"></param>
			/// <returns></returns>
			public object getValue(string key, string packageGroupName, string packageName)
			{
				return getValue(key, packageGroupName, packageName, "", DateTime.MinValue);
			}
			/// <summary>
			/// overload
			/// </summary>
			/// <param name="key"></param>
			/// <param name="packageGroupName"></param>
			/// <param name="packageName"></param>
			/// <param name="versionLabel"></param>
			/// <returns></returns>
			public object getValue(string key, string packageGroupName, string packageName, string versionLabel)
			{
				return getValue(key, packageGroupName, packageName, versionLabel, DateTime.MinValue);
			}
			/// <summary>
			/// overload
			/// </summary>
			/// <param name="key"></param>
			/// <param name="packageGroupName"></param>
			/// <param name="packageName"></param>
			/// <param name="timestamp"></param>
			/// <returns></returns>
			public object getValue(string key, string packageGroupName, string packageName, DateTime timestamp)
			{
				return getValue(key, packageGroupName, packageName, "", timestamp);
			}
			/// <summary>
			/// overload
			/// </summary>
			/// <param name="key"></param>
			/// <param name="versionLabel"></param>
			/// <returns></returns>
			public object getValue(string key, string versionLabel)
			{
				return getValue(key, "", "", versionLabel, DateTime.MinValue);
			}
			/// <summary>
			/// overload
			/// </summary>
			/// <param name="key"></param>
			/// <param name="timestamp"></param>
			/// <returns></returns>
			public object getValue(string key, DateTime timestamp)
			{
				return getValue(key, "", "", "", timestamp);
			}
			#endregion
			
			#region Refined Data Access for API Implementation
			public object getValue(string key, string versionLabel, DateTime timestamp, IPackage package)
			{
				object retVal = null;
				int packageID = -1;
				object[] keyValues = new object[4];

				packageID = getPackageID(package);

				DataRowCollection dataTable = data.Tables[BlobDataTableName].Rows;
	
				
				if (valueExists(key, versionLabel, timestamp, package)) //exclude packageGroupName / packageName from the argument list - since they are unnecessary ( - we are not looking up a package (really, we could be...))
				{          
					
					keyValues[0] = key;
					if (packageID > -1) keyValues[1] = packageID;
					else //if there is no package, look up a value where no package ID is specified (so an appropriate match will still be obtained, since the default argument is -1)
						keyValues[1] = -1;
					keyValues[2] = versionLabel;
					keyValues[3] = timestamp;
					
					DataRow row = dataTable.Find(keyValues);
					bool isSerialised = (bool)row[BlobColumn_IsSerialised];

					if (isSerialised)
					{
						retVal = null;
						retVal = DeserialiseSoap((string)row[BlobColumn_Value]);
					}
					else
					{
						retVal = row[BlobColumn_Value];
					}

				}
				else retVal = null;
				return retVal;
			}
			/// <overloads>
			///  Overload
			/// </overloads>
			/// <param name="key"></param>
			/// <param name="packageGroupName"></param>
			/// <param name="packageName"></param>
			/// <param name="versionLabel"></param>
			/// <param name="timestamp"></param>
			/// <returns></returns>
			public object getValue(string key, string packageGroupName, string packageName, string versionLabel, DateTime timestamp)
			{
				return getValue(key, versionLabel, timestamp, new PropertyPackage(packageGroupName, packageName));
			}
			#endregion
			#region Deleting Data Access
			/// <summary>
			/// Deletes the default value with the stated key
			/// </summary>
			/// <param name="key">Key of the value to delete</param>
			/// <returns></returns>
			public bool DeleteValue(string key)
			{
				return DeleteValue(key, "", DateTime.MinValue, null);
			}
			/// <summary>
			/// Deletes the specific value with the stated key
			/// </summary>
			/// <param name="key">Key of the value to delete</param>
			/// <returns></returns>
			public bool DeleteValue(string key, IPackage package)
			{
				return DeleteValue(key, "", DateTime.MinValue, package);
			}
	
			public bool DeleteValue(string key, string versionLabel, DateTime timestamp, IPackage package)
			{
				int packageID = -1;
				object[] keyValues = new object[4];

				packageID = getPackageID(package);

				DataRowCollection dataRows = data.Tables[BlobDataTableName].Rows;
				
				keyValues[0] = key;
				if (packageID > -1) keyValues[1] = packageID;
				else //if there is no package, look up a value where no package ID is specified (so an appropriate match
					// will still be obtained, since the default argument is -1)
					keyValues[1] = -1;
				keyValues[2] = versionLabel;
				keyValues[3] = timestamp;

				DataRow row = dataRows.Find(keyValues);
				
				if (row != null)
				{
					row.Delete();
					RemovePackageIfEmpty(packageID);
				}

				return true;
			}
			/// <summary>
			/// Determines whether a group of data still exists for a package, and if not, it removes that package from the package table
			/// </summary>
			/// <param name="packageID"></param>
			private void RemovePackageIfEmpty(int packageID)
			{
                DataRow[] keys = data.Tables[BlobDataTableName].Select("PackageID = " + packageID.ToString());
                if (keys == null || !(keys.Length > 0))
                {
                    //there are no more data rows that use this package - so we can remove the package row
                    DataRow[] plist =
                        data.Tables[BlobPackageTableName].Select("PackageID = " + packageID);

                    if (plist.Length > 0)
                    {
                        data.Tables[BlobPackageTableName].Rows.Remove(plist[0]);
                    }
                }
			}
			#endregion

			#region Storage of objects
			/// <summary>
			/// Deserialises all serialised values
			/// </summary>
			public void DeserialiseAll()
			{
				//the active program may not have queried every existing value, but we need to make sure that all complex objects 
				//are deserialised should someone want to serialise the dataset

				foreach (DataRow row in data.Tables[BlobDataTableName].Rows)
				{
					bool isSerialised = (bool)row[BlobColumn_IsSerialised];
					if (isSerialised)
					{
						row[BlobColumn_Value] = DeserialiseSoap((string)row[BlobColumn_Value]);
						row[BlobColumn_IsSerialised] = false;
					}
				}
			}
			#endregion

			#region Setting of data
			/// <overloads>
			/// Set a value in the BlobDataSet
			/// </overloads>
			/// <summary>
			/// Set a value in the BlobDataSet.  Replaces the existing value if one exists with the same key.
			/// </summary>
			/// <param name="key">The key by which the value is identified.</param>
			/// <param name="newValue">The (new) value, replacing any existing one.</param>
			/// <returns>Returns true.</returns>
			public bool setValue(string key, object newValue)
			{
				return setValue(key, newValue, "", "");
			}
			/// <summary>
			/// Set a value in the BlobDataSet.  Replaces the existing value if one exists with the same key.
			/// </summary>
			/// <param name="key"></param>
			/// <param name="newValue"></param>
			/// <param name="packageGroupName"></param>
			/// <param name="packageName"></param>
			/// <returns></returns>
			public bool setValue(string key, object newValue, string packageGroupName, string packageName)
			{
				return setValue(key, newValue, packageGroupName, packageName, "", DateTime.MinValue);
			}
		
			private string SerialiseObject(object obj)
			{
				System.IO.MemoryStream m = new MemoryStream();
				SoapFormatter bf = new SoapFormatter();
				bf.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
				bf.Serialize(m, obj);
				m.Position = 0;
				System.IO.StreamReader sr = new System.IO.StreamReader(m);

				return sr.ReadToEnd();
			}

			private object DeserialiseSoap(string soap)
			{
				System.IO.MemoryStream m= new MemoryStream();

                System.IO.StreamWriter stream = new System.IO.StreamWriter(m);
                SoapFormatter formatter = new SoapFormatter();
                formatter.Binder = new ValueBinder();
				
				stream.AutoFlush = true;
				stream.Write(soap);
				m.Position=0;

                ResolveEventHandler assemblyResolveHandler = new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                System.AppDomain.CurrentDomain.AssemblyResolve += assemblyResolveHandler;
                object retVal = formatter.Deserialize(m);
                System.AppDomain.CurrentDomain.AssemblyResolve -= assemblyResolveHandler;

                return retVal;
			}


			public bool setValue(string key, object newValue, string versionLabel, DateTime timestamp, IPackage package)
			{
				int packageID = -1;
				object[] keyValues = new object[4];

				string tempVal = "";
				bool serialised = false;

				if (getValue(key, versionLabel, timestamp, package) == null) //means there isn't an exact match on the key value timestamp and package
				{
					//drop a row to add the new value
					DataRow newRow = data.Tables[BlobDataTableName].NewRow();
					newRow[BlobColumn_Key] = key;

					if (serialised)
						newRow[BlobColumn_Value] = tempVal;
					else
					{
						if (newValue == null) //since there are some dbnull instances around, we take that into account here by checking if the new value is null
						{
							newRow[BlobColumn_Value] = System.DBNull.Value;
						}
						else
						{
							newRow[BlobColumn_Value] = newValue;
						}
					}
					packageID = setPackage(package);
					if (packageID > -1)
						newRow[BlobColumn_PackageID] = packageID;
					else
						newRow[BlobColumn_PackageID] = -1; //or we need to use another -1 value
					newRow[BlobColumn_VersionLabel] = versionLabel;
					newRow[BlobColumn_Timestamp] = timestamp;
					newRow[BlobColumn_IsSerialised] = serialised;
					data.Tables[BlobDataTableName].Rows.Add(newRow);
				}
				else
				{
					packageID = getPackageID(package);

					DataRowCollection dataTable = data.Tables[BlobDataTableName].Rows;
	
					keyValues[0] = key;
					if (packageID > -1) keyValues[1] = packageID;
					else //if there is no package, find a row where no package ID is specified (so an appropriate match
						// will still be obtained, since the default argument supplied in getPackageID is -1)
						keyValues[1] = -1;
					keyValues[2] = versionLabel;
					keyValues[3] = timestamp;

					DataRow row = dataTable.Find(keyValues);

					if (serialised) newValue = tempVal;

					if (row != null)
					{
						if (!Object.Equals(row[BlobColumn_Value], System.DBNull.Value) || newValue != null)
						{ 
							if (!(row[BlobColumn_Value] == null || row[BlobColumn_Value] == DBNull.Value))
							{
								if (newValue == null)
								{
									row[BlobColumn_Value] = System.DBNull.Value;
								}
								else if (!Object.Equals(row[BlobColumn_Value].GetType(), newValue.GetType()))
								{
									row[BlobColumn_Value] = newValue;
								}
								else
								{
									if (!Object.Equals(row[BlobColumn_Value], newValue))
									{
										row[BlobColumn_Value] = newValue;
									}
								}
							}
							else //if the value was null
							{
								//set the new value outright (serialised if required)
								row[BlobColumn_Value] = newValue;
							}
						}
					}
					if ((bool)row[BlobColumn_IsSerialised] != serialised)
						row[BlobColumn_IsSerialised] = serialised;
				}
				return true;
			}

			public bool setValue(string key, object newValue, string packageGroupName, string packageName, string versionLabel, DateTime timestamp)
			{
				return setValue(key, newValue, versionLabel, timestamp, new PropertyPackage(packageGroupName, packageName));
			}
			public bool setValue(string key, object newValue, string versionLabel)
			{
				return setValue(key, newValue, "", "", versionLabel, DateTime.MinValue);
			}
			public bool setValue(string key, object newValue, DateTime timestamp)
			{
				return setValue(key, newValue, "", "", "", timestamp);
			}
			public bool setValue(string key, object newValue, string versionLabel, DateTime timestamp)
			{
				return setValue(key, newValue, "", "", versionLabel, timestamp);
			}
			#endregion

			#region Value Existance Checks
			public bool valueExists(string key)
			{
				return valueExists(key, "", "");
			}
			/// <summary>
			/// Determines whether a particular key value, package group, and package exist
			/// </summary>
			/// <param name="key"></param>
			/// <param name="packageGroupName"></param>
			/// <param name="packageName"></param>
			/// <returns></returns>
			public bool valueExists(string key, string packageGroupName, string packageName)
			{
				//either package group or package name can be empty strings
				return valueExists(key, packageGroupName, packageName, "", DateTime.MinValue);
			}
			/// <summary>
			/// Determines whether a particular key value and package group name / name pair exists.
			/// </summary>
			/// <param name="key"></param>
			/// <param name="package"></param>
			/// <returns></returns>
			public bool valueExists(string key, IPackage package)
			{
				return valueExists(key, "", DateTime.MinValue, package);
			}
			/// <overloads>
			/// Determines whether a particular key value and package group name / name pair exists.
			/// </overloads>
			/// <param name="key"></param>
			/// <param name="packageGroupName"></param>
			/// <param name="packageName"></param>
			/// <param name="versionLabel"></param>
			/// <param name="timestamp"></param>
			/// <returns></returns>
			public bool valueExists(string key, string packageGroupName, string packageName, string versionLabel, DateTime timestamp)
			{
				return valueExists(key, versionLabel, timestamp, new PropertyPackage(packageGroupName, packageName));
			}
			public bool valueExists(string key, string versionLabel, DateTime timestamp, IPackage package)
			{
				int packageID = -1;
				object[] keyValues = new object[4];
				DataRowCollection jobInfo;
				if (package != null)
				{
					if (package.PackageGroupName.Length > 0 || package.PackageName.Length > 0) //only look up specified value if one supplied
					{
						packageID = getPackageID(package);
						if (packageID < 0) return false;
					}
				}

				keyValues[0] = key;
				if (packageID > -1) keyValues[1] = packageID;
				else //if there is no package, find a row where no package ID is specified (so an appropriate match
					// will still be obtained, since the default argument supplied in getPackageID is -1)
					keyValues[1] = -1;
				keyValues[2] = versionLabel;
				keyValues[3] = timestamp;

				jobInfo = data.Tables[BlobDataTableName].Rows;
				return jobInfo.Contains(keyValues);
			}
			#endregion

			public void AcceptChanges()
			{
				data.AcceptChanges();
			}

			#region File access - Getting Set Saving Loading
			public DataSet getDataSet(SerialiseMode sMode)
			{
				UpdateDataTypesFromData();

				if (sMode != SerialiseMode.smSerialiseNoElements)
					SerialiseObjects(sMode);
				return data;
			}

			private void SerialiseObjects(SerialiseMode sMode)
			{
				string soap = "";
				foreach (DataRow row in data.Tables[BlobDataTableName].Rows)
				{
					if (row.RowState != DataRowState.Deleted)
					{
						object obj = row[BlobColumn_Value];

						if (!(bool)row[BlobColumn_IsSerialised] && (sMode == SerialiseMode.smSerialiseAllElements || (obj.GetType().IsClass &&
							obj.GetType() != typeof(string) && obj.GetType().IsSerializable)))
						{
							soap = SerialiseObject(obj);
							row[BlobColumn_IsSerialised] = true;
							row[BlobColumn_Value] = soap;
							row.AcceptChanges();
						}
					}
				}
			}

			public bool setDataSet(DataSet dataSet)
			{
				data.Dispose();
				data = dataSet;
				ApplyDataTypesToData();
				return true;

			}
			#endregion

			#region Package Managment methods
			//package management methods
			private int setPackage(string packageGroup, string packageName)
			{
				return setPackage(new PropertyPackage(packageGroup, packageName));
			}

			private int setPackage(IPackage package)
			{
				int packageID = -1;
				DataRow packageRow;
				DataRowCollection dataTable;
				object[] keyValues = new object[4];

				DataRow newRow;

				if (package!=null)
				{
					if (package.PackageGroupName.Length > 0 || package.PackageName.Length > 0)
					{
						dataTable = data.Tables[BlobPackageTableName].Rows;
				

						keyValues[0] = package.PackageGroupName;
						keyValues[1] = package.PackageName;
						keyValues[2] = package.VersionLabel;
						keyValues[3] = package.Timestamp;

						packageRow = dataTable.Find(keyValues);
		
						if (packageRow != null)
						{
							packageID = (int)packageRow[BlobColumn_PackageID];
						}
						else
						{
							//create the row
							newRow = data.Tables[BlobPackageTableName].NewRow();
							newRow[BlobColumnPackages_PackageGroup] = package.PackageGroupName;
							newRow[BlobColumnPackages_PackageName] = package.PackageName;
							newRow[BlobColumn_VersionLabel] = package.VersionLabel;
							newRow[BlobColumn_Timestamp] = package.Timestamp;
							data.Tables[BlobPackageTableName].Rows.Add(newRow);
							packageID = (int)newRow[BlobColumn_PackageID];
						}
					}
				}
				return packageID;
			}


			private int getPackageID(IPackage package)
			{
				object[] keyValues = new object[4];
				int returnValue = -1;
				DataRow packageRow;

				if (package != null)
				{
					keyValues[0] = package.PackageGroupName;
					keyValues[1] = package.PackageName;
					keyValues[2] = package.VersionLabel;
					keyValues[3] = package.Timestamp;
	
					packageRow = data.Tables[BlobPackageTableName].Rows.Find(keyValues);
	
					if (packageRow != null)
					{
						returnValue = (int)packageRow[BlobColumn_PackageID];
					}
				}
				return returnValue;
			}
			private int getPackageID(string packageGroupName, string packageName)
			{
				return getPackageID(new PropertyPackage(packageGroupName, packageName));
			}

			/// <summary>
			/// Escapes a value for use inside a quoted DataTable filter expression
			/// </summary>
			private static string EscapeFilterValue(string value)
			{
				return value == null ? "" : value.Replace("'", "''");
			}

			//package view methods
			public System.Collections.ArrayList QueryPackages(string packageGroupName)
			{
				DataRow[] validPackages;
                string lastPackageName = "";

				validPackages = data.Tables[BlobPackageTableName].Select("PackageGroup='"+ EscapeFilterValue(packageGroupName) + "'", "PackageName ASC");

				PropertyPackage p;
				System.Collections.ArrayList vPackages = new System.Collections.ArrayList();

				foreach (DataRow row in validPackages)
				{
                    if ((string)row[BlobColumnPackages_PackageName] != lastPackageName)
                    {
                        lastPackageName = (string)row[BlobColumnPackages_PackageName];

                        string versionLabel = (string)row[BlobColumn_VersionLabel];
                        DateTime timestamp = (DateTime)row[BlobColumn_Timestamp];
                        p = new PropertyPackage(packageGroupName, lastPackageName, versionLabel, timestamp);
                        vPackages.Add(p);
                    }

				}
				return vPackages;
			}

			public bool ClearValuesForPackage(IPackage package, ArrayList exceptProperties)
			{
				return ClearValuesForPackage(package, exceptProperties, true);
			}

			public bool ClearValuesForPackage(IPackage package, ArrayList exceptProperties, bool removePackageIfEmpty)
			{
				//retrieve the package id for the package
				int packageID = getPackageID(package);
				DataRow[] values;

				//if a package ID is listed for the package, then it exists
				if (packageID > -1)
				{
					//retrieve a group of values that use that packageID
					values = data.Tables[BlobDataTableName].Select("PackageID=" + packageID);
					foreach (DataRow row in values)
					{
						if (!(exceptProperties != null && exceptProperties.Contains(row[BlobColumn_Key])))
							row.Delete();
					}
					if (removePackageIfEmpty)
						RemovePackageIfEmpty(packageID);
				}

				return true;
			}
			#endregion

			#region Versioning accessor methods
			public ArrayList QueryVersionsOfValue(string key)
			{
				DataRow[] validRows;
				ArrayList vPackages = new ArrayList();
				string lastVersion = "";

				validRows = data.Tables[BlobDataTableName].Select("Key='"+ EscapeFilterValue(key) + "'", "VersionLabel ASC");
				foreach (DataRow row in validRows)
				{
                    if (((string) row[BlobColumn_VersionLabel]) != lastVersion)
                    {
                        lastVersion = (string) row[BlobColumn_VersionLabel];
                        vPackages.Add(row[BlobColumn_VersionLabel]);
                    }
				}
				
				return vPackages;
			}
			public ArrayList QueryTimestampedVersionsOfValue(string key)
			{
				DataRow[] validRows;
				ArrayList vPackages = new ArrayList();
				DateTime lastVersion = DateTime.MinValue;

				validRows = data.Tables[BlobDataTableName].Select("Key='"+ EscapeFilterValue(key) + "'", "Timestamp ASC");
				foreach (DataRow row in validRows)
				{
                    if (((DateTime)row[BlobColumn_Timestamp]) != lastVersion)
                    {
                        lastVersion = (DateTime)row[BlobColumn_Timestamp];
                        vPackages.Add(row[BlobColumn_Timestamp]);
                    }
				}
				
				return vPackages;
			}

			#endregion

			//---------------------------
			/// <summary>
			/// Empties the complex data (DataSet) that this SDataBlobType encapsulates, removing all existing values.
			/// </summary>
			public void ClearAllValues()
			{
				typeAssemblies.Clear();
				//create a new data set
				initTables();
			}

			/// <summary>
			/// Gets a value indicating the dirty status of the underlying dataset
			/// </summary>
			public bool IsDirty
			{
				get
				{
					DataRow[] rows = data.Tables[BlobDataTableName].Select("", "", DataViewRowState.ModifiedCurrent);
					if (rows != null)
					{
						if (rows.Length > 0)
						{
							return true;
						}
					}
					rows = data.Tables[BlobDataTableName].Select("", "", DataViewRowState.Added);
					if (rows != null)
					{
						if (rows.Length > 0)
						{
							return true;
						}
					}
					rows = data.Tables[BlobDataTableName].Select("", "", DataViewRowState.Deleted);
					if (rows != null)
					{
						if (rows.Length > 0)
						{
							return true;
						}
					}
					return false;
				}
			}

			#region BlobDataSet Type Serialisation and Deserialisation methods
			public void UpdateDataTypesFromData()
			{
				if (!data.Tables[BlobDataTableName].Columns.Contains("DataType"))
				{
					data.Tables[BlobDataTableName].Columns.Add("DataType", typeof(System.String));
				}
				
				Type myType;
				foreach (DataRow row in data.Tables[BlobDataTableName].Rows)
				{
					if (row.RowState != DataRowState.Deleted)
					{
						bool isSerialised = (bool)row[BlobColumn_IsSerialised];
						if (!isSerialised)
						{
							bool acceptFirst = false;
							if (!(row.RowState == DataRowState.Unchanged)) //so that changes are not chagned when serialisation changes - or this results in all rows being marked dirty when saved
								acceptFirst = true;
							myType = row[BlobColumn_Value].GetType();
							row["DataType"] = myType.ToString();
							if (!acceptFirst)
								row.AcceptChanges();
						}
					}
				}
			}
			public void ApplyDataTypesToData()
			{
				if (data.Tables[BlobDataTableName].Columns.Contains("DataType"))
				{
					Type myType;
					foreach (DataRow row in data.Tables[BlobDataTableName].Rows)
					{
						if (row.RowState != DataRowState.Deleted)
						{
							bool isSerialised = (bool)row[BlobColumn_IsSerialised];
							if (!isSerialised) //only manipulate non serialised data
							{
								bool acceptFirst = false;
								if (!(row.RowState == DataRowState.Unchanged)) //so that changes are not chagned when serialisation changes - or this results in all rows being marked dirty when saved
									acceptFirst = true;
								
								myType = System.Type.GetType((string)row["DataType"]);
								if (myType != null)
								{
									row[BlobColumn_Value] = Convert.ChangeType(row[BlobColumn_Value], myType);
								}
								if (!acceptFirst)
									row.AcceptChanges();
							}
						}
					}
				}
			}
			#endregion

			public void CopyPackageValues(IPackage sourcePackage, IPackage targetPackage, BlobDataSet targetSection)
			{
				if (sourcePackage != null && targetPackage != null)
				{
					int sourcePackageID = getPackageID(sourcePackage);

					//retrieve a group of values that use this packageID
					DataRow[] rows = data.Tables[BlobDataTableName].Select("PackageID = " + sourcePackageID);

					if (rows != null)
					{
						foreach (DataRow row in rows)
						{
							string sourceKey = (string)row[BlobColumn_Key];
							object sourceValue = row[BlobColumn_Value];
							string sourceVersionLabel = (string) row[BlobColumn_VersionLabel];
							DateTime sourceTimestamp = (DateTime) row[BlobColumn_Timestamp];

							if (targetSection != null)
								targetSection.setValue(sourceKey, sourceValue, sourceVersionLabel, sourceTimestamp, targetPackage);
							else
							{
								setValue(sourceKey, sourceValue, sourceVersionLabel, sourceTimestamp, targetPackage);
							}
						}
					}
				}
			}
            #region BlobDataSet Internal Events
            /// <summary>
            /// Occurs when the Dataset encounters a datatype that it doesn't recognise.  Attempts to look it up in any 
            /// external assemblies that the caller has supplied to the dataset.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="args"></param>
            /// <returns></returns>
            private Assembly CurrentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
            {
                Console.WriteLine("Unresolved name: " + args.Name);
                return (Assembly) typeAssemblies[args.Name];
            }

            #endregion
            #region BlobDataSet Type Assembly Access Methods
            public void AddTypeAssembly(System.Reflection.Assembly typeAssembly)
            {
                typeAssemblies.Add(typeAssembly.GetName().Name, typeAssembly);
            }
            #endregion
		}
        #endregion
        #endregion
        #endregion
	}
}
