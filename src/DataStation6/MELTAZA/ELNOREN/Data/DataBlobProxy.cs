using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Soap;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Wraps an internal <see cref="DataBlob"/> and forwards its members, while adding the ability to store and
    /// retrieve the blob data to and from an <see cref="IInformationManager"/> hierarchy.
    /// </summary>
    /// <remarks>
    /// Job and order values are stored below the <see cref="RelatedInformationItem"/> in legacy blob data items,
    /// using the SERIALISED_BY_PROXY_ prefix for serialised values. Parent data (job, patient, company, order and
    /// address details) is built from and written back to the related job, patient and company items.
    /// </remarks>
    public class DataBlobProxy : IDataBlobProxy, IDataInspectable, IDataStorable, IDataAccessible
    {
        readonly DataBlob dataBlob;
        bool orderIdSetExplicitly;
        int orderId;
        readonly DateTime legacyMinDate = new DateTime(1850, 1, 1);

        const int DefaultRegisteredEdition = 20;
        const int ImportDateEdition = 22;

        /// <summary>
        /// Create a new proxy blob object.
        /// </summary>
        public DataBlobProxy()
        {
            dataBlob = new DataBlob();
            orderId = 99;
            orderIdSetExplicitly = false;
            dataBlob.JobDataChanged += dataBlob_JobDataChanged;
            dataBlob.StateDataChanged += dataBlob_StateDataChanged;
            dataBlob.JobDataChangeProposed += dataBlob_JobDataChangeProposed;
            dataBlob.StateDataChangeProposed += dataBlob_StateDataChangeProposed;
        }

        public bool ReturnHistoricalBlobsAsRealBlobs { get; set; }

        /// <summary>
        /// Makes the DataBlobProxy pretend that the Job level is merged into and replaced by the Device level for outward-facing operations like GetInformationTree
        /// Needed so that NetDEF can get the right details, but we still need access to Medusa's JOB-level stuff.
        /// </summary>
        public bool HideJobsLevel
        {
            get;
            set;
        }

        public bool InitialiseLegacyBlobParentData(IDataStorable dataBlobStorable)
        {
            DataSet blobParentData = new DataSet("BlobParentData")
            {
                Locale = CultureInfo.InvariantCulture
            };

            DataTable companyDetailsTable = new DataTable("CompanyDetails");
            companyDetailsTable.Columns.Add("CompanyID",typeof(int));
            companyDetailsTable.Columns.Add("CompanyName",typeof(string));
            companyDetailsTable.Columns.Add("CountryID",typeof(string));
            companyDetailsTable.Columns.Add("CustomerNumber",typeof(string));
            companyDetailsTable.Columns.Add("BusinessUnitID",typeof(string));
            companyDetailsTable.Columns.Add("Notes",typeof(string));
            companyDetailsTable.Columns.Add("CompanyGUID",typeof(Guid));
            companyDetailsTable.Columns.Add("AddressID",typeof(int));
            companyDetailsTable.Columns.Add("ImportID",typeof(int));
            companyDetailsTable.Columns.Add("ImportGUID",typeof(Guid));

            DataTable patientDetailsTable = new DataTable("PatientDetails");
            patientDetailsTable.Columns.Add("PatientID",typeof(int));
            patientDetailsTable.Columns.Add("DateOfBirth",typeof(DateTime));
            patientDetailsTable.Columns.Add("FirstName",typeof(string));
            patientDetailsTable.Columns.Add("LastName",typeof(string));
            patientDetailsTable.Columns.Add("Notes",typeof(string));
            patientDetailsTable.Columns.Add("ImportedPatientID",typeof(int));
            patientDetailsTable.Columns.Add("CompanyID",typeof(int));
            patientDetailsTable.Columns.Add("PatientGUID",typeof(Guid));
            patientDetailsTable.Columns.Add("AddressID",typeof(int));
            patientDetailsTable.Columns.Add("Gender",typeof(short));
            patientDetailsTable.Columns.Add("ImportID",typeof(int));
            patientDetailsTable.Columns.Add("Photo", typeof(byte[]));
            patientDetailsTable.Columns.Add("InsuranceNumber",typeof(string));
            patientDetailsTable.Columns.Add("LastAccess", typeof(DateTime));
            patientDetailsTable.Columns.Add("ImportGUID",typeof(Guid));


            DataTable jobIndexTable = new DataTable("JobIndex");
            jobIndexTable.Columns.Add("Application",typeof(string));
            jobIndexTable.Columns.Add("AppVersion",typeof(string));
            jobIndexTable.Columns.Add("JobID",typeof(int));
            jobIndexTable.Columns.Add("ImportedJobID",typeof(int));
            jobIndexTable.Columns.Add("CustomersJobRef",typeof(string));
            jobIndexTable.Columns.Add("DateCreated",typeof(DateTime));
            jobIndexTable.Columns.Add("DateSaved",typeof(DateTime));
            jobIndexTable.Columns.Add("ImportDate",typeof(DateTime));
            jobIndexTable.Columns.Add("JobType",typeof(string));
            jobIndexTable.Columns.Add("PatientID",typeof(int));
            jobIndexTable.Columns.Add("JobGUID",typeof(Guid));
            jobIndexTable.Columns.Add("ImportID",typeof(int));
            jobIndexTable.Columns.Add("Notes",typeof(string));
            jobIndexTable.Columns.Add("Deliverables",typeof(int));
            jobIndexTable.Columns.Add("Status",typeof(int));
            jobIndexTable.Columns.Add("ImportGUID",typeof(Guid));
            jobIndexTable.Columns.Add("FileType",typeof(string));

            DataTable orderDetailsTable = new DataTable("Orders");
            orderDetailsTable.Columns.Add("OrderID",typeof(int));
            orderDetailsTable.Columns.Add("AddressID",typeof(int));
            orderDetailsTable.Columns.Add("TechnicianID",typeof(int));
            orderDetailsTable.Columns.Add("DateRequired",typeof(DateTime));
            orderDetailsTable.Columns.Add("DateSent",typeof(DateTime));
            orderDetailsTable.Columns.Add("ToolPathDate",typeof(DateTime));
            orderDetailsTable.Columns.Add("ForwardingContactPersonEmail",typeof(string));
            orderDetailsTable.Columns.Add("DateForwarded",typeof(DateTime));
            orderDetailsTable.Columns.Add("DateToBeDispached",typeof(DateTime));
            orderDetailsTable.Columns.Add("FileName",typeof(string));
            orderDetailsTable.Columns.Add("FileType",typeof(string));
            orderDetailsTable.Columns.Add("CustomerOrderRef",typeof(string));
            orderDetailsTable.Columns.Add("JobID",typeof(int));
            orderDetailsTable.Columns.Add("OrderCreatedDate",typeof(DateTime));
            orderDetailsTable.Columns.Add("DateClosed",typeof(DateTime));
            orderDetailsTable.Columns.Add("PartDelivery",typeof(bool));
            orderDetailsTable.Columns.Add("ImportID",typeof(int));
            orderDetailsTable.Columns.Add("CustomerLanguage",typeof(string));
            orderDetailsTable.Columns.Add("OrderGUID",typeof(string));
            orderDetailsTable.Columns.Add("ImportGUID",typeof(Guid));
            orderDetailsTable.Columns.Add("OrderNote",typeof(string));

            DataTable addressDetailsTable = new DataTable("AddressDetails");
            addressDetailsTable.Columns.Add("AddressID",typeof(int));
            addressDetailsTable.Columns.Add("Address",typeof(string));
            addressDetailsTable.Columns.Add("Email",typeof(string));
            addressDetailsTable.Columns.Add("City",typeof(string));
            addressDetailsTable.Columns.Add("StateCounty",typeof(string));
            addressDetailsTable.Columns.Add("Fax",typeof(string));
            addressDetailsTable.Columns.Add("Phone",typeof(string));
            addressDetailsTable.Columns.Add("PostCode",typeof(string));
            addressDetailsTable.Columns.Add("Mobile",typeof(string));
            addressDetailsTable.Columns.Add("AddressGUID",typeof(Guid));
            addressDetailsTable.Columns.Add("ImportID",typeof(int));
            addressDetailsTable.Columns.Add("CompanyID",typeof(int));
            addressDetailsTable.Columns.Add("Country",typeof(string));
            addressDetailsTable.Columns.Add("ContactName",typeof(string));
            addressDetailsTable.Columns.Add("AddressType",typeof(int));
            addressDetailsTable.Columns.Add("ImportGUID",typeof(Guid));

            IInformationItem jobInfoItem = RelatedInformationItem;
            if (jobInfoItem != null)
            {
                jobInfoItem.GetItem("LegacyJobData","LegacyBlobData", false);
            }

            DataRow companyDataRow = companyDetailsTable.NewRow();
            companyDataRow["CompanyID"] = 99;
            companyDataRow["AddressID"] = 98;
            companyDetailsTable.Rows.Add(companyDataRow);

            DataRow patientDataRow = patientDetailsTable.NewRow();
            patientDataRow["CompanyID"] = 99;
            patientDataRow["PatientID"] = 99;
            patientDataRow["AddressID"] = 99;
            patientDetailsTable.Rows.Add(patientDataRow);

            DataRow jobDataRow = jobIndexTable.NewRow();
            jobDataRow["PatientID"] = 99;
            jobDataRow["JobID"] = 99;
            jobIndexTable.Rows.Add(jobDataRow);

            DataRow orderDataRow = orderDetailsTable.NewRow();
            orderDataRow["JobID"] = 99;
            orderDataRow["OrderID"] = OrderID;
            orderDataRow["AddressID"] = 97;
            orderDetailsTable.Rows.Add(orderDataRow);

            // Patient Address
            DataRow addrDataRow = addressDetailsTable.NewRow();
            addrDataRow["AddressID"] = 99;
            addressDetailsTable.Rows.Add(addrDataRow);

            // Customer Address
            addrDataRow = addressDetailsTable.NewRow();
            addrDataRow["AddressID"] = 98;
            addressDetailsTable.Rows.Add(addrDataRow);

            // Delivery Address
            addrDataRow = addressDetailsTable.NewRow();
            addrDataRow["AddressID"] = 97;
            addressDetailsTable.Rows.Add(addrDataRow);

            blobParentData.Tables.Add(companyDetailsTable);
            blobParentData.Tables.Add(patientDetailsTable);
            blobParentData.Tables.Add(jobIndexTable);
            blobParentData.Tables.Add(orderDetailsTable);
            blobParentData.Tables.Add(addressDetailsTable);

            // Add relationships
            AddLegacyParentRelation(blobParentData,"CP",companyDetailsTable.Columns["CompanyID"],patientDetailsTable.Columns["CompanyID"]);
            AddLegacyParentRelation(blobParentData,"PJ",patientDetailsTable.Columns["PatientID"],jobIndexTable.Columns["PatientID"]);
            AddLegacyParentRelation(blobParentData,"JO",jobIndexTable.Columns["JobID"],orderDetailsTable.Columns["JobID"]);
            AddLegacyParentRelation(blobParentData,"AP",addressDetailsTable.Columns["AddressID"],patientDetailsTable.Columns["AddressID"]);
            AddLegacyParentRelation(blobParentData,"AC",addressDetailsTable.Columns["AddressID"],companyDetailsTable.Columns["AddressID"]);
            AddLegacyParentRelation(blobParentData,"AO",addressDetailsTable.Columns["AddressID"],orderDetailsTable.Columns["AddressID"]);

            dataBlobStorable.SetParentDataRelationshipName(ParentDataLevel.Patient,ParentDataLevel.Job,"PJ");
            dataBlobStorable.SetParentDataRelationshipName(ParentDataLevel.Company,ParentDataLevel.Patient,"CP");
            dataBlobStorable.SetParentDataRelationshipName(ParentDataLevel.Job,ParentDataLevel.Order,"JO");
            dataBlobStorable.SetParentDataRelationshipName(ParentDataLevel.Address,ParentDataLevel.Patient,"AP");
            dataBlobStorable.SetParentDataRelationshipName(ParentDataLevel.Address,ParentDataLevel.Company,"AC");
            dataBlobStorable.SetParentDataRelationshipName(ParentDataLevel.Address,ParentDataLevel.Order,"AO");

            dataBlobStorable.SetParentDataView(blobParentData,99);

            return true;
        }

        /// <summary>
        /// Returns a reference to the "real" data blob used by the proxy blob.
        /// </summary>
        /// <returns>The wrapped DataBlob object.</returns>
        public IDataAccessible GetRealDataBlob()
        {
            return dataBlob;
        }

        /// <summary>
        /// Reference to the <see cref="IInformationItem"/> that this <c>DataBlobProxy</c> wraps.
        /// </summary>
        public IInformationItem RelatedInformationItem
        {
            get;
            set;
        }

        /// <summary>
        /// Writes the blob owners, job data, order data and parent data to the registered InformationManager.
        /// </summary>
        public bool UpdateInformationManager(bool suppressDS6OrderUpdate=false)
        {
            bool success = true;
            success &= UpdateInformationManagerBlobOwners();
            success &= UpdateInformationManagerJobData();
            success &= UpdateInformationManagerOrderData(suppressDS6OrderUpdate);
            success &= UpdateInformationManagerParentData();
            return success;

        }

        /// <summary>
        /// Calls UpdateFromInformationManager with acceptDatablobChanges = true
        /// </summary>
        /// <returns>true if successful, false otherwise.</returns>
        public bool UpdateFromInformationManager()
        {
            return UpdateFromInformationManager(true);
        }

        /// <summary>
        /// Updates the Data Blob with information from the registered InformationManager.
        /// </summary>
        /// <param name="acceptDatablobChanges">Whether the changes made to the blob should be accepted afterwards.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool UpdateFromInformationManager(bool acceptDatablobChanges)
        {
            bool success = true;
            success &= UpdateFromInformationManagerJobData();
            success &= UpdateFromInformationManagerOrderData();
            success &= UpdateParentFromInformationManagerData();

            if (acceptDatablobChanges)
            {
                dataBlob.AcceptChanges();
            }

            return success;
        }

        #region Events

        /// <summary>
        /// Signifies the keys or values of job data being changed.
        /// </summary>
        public event DataChangedEventHandler JobDataChanged;

        /// <summary>
        /// Signifies the keys or values of state data being changed.
        /// </summary>
        public event DataChangedEventHandler StateDataChanged;

        /// <summary>
        /// Signifies the job data is about to be changed.
        /// </summary>
        public event DataChangedEventHandler JobDataChangeProposed;

        /// <summary>
        /// Signifies the state data is about to be changed.
        /// </summary>
        public event DataChangedEventHandler StateDataChangeProposed;

        #endregion

        #region Job Value Management

        /// <summary>
        /// Gets a job value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        public object GetJobValue(string key) { return dataBlob.GetJobValue(key); }

        /// <summary>
        /// Gets a job value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob</param>
        public object GetJobValue(string key,object defaultValue) { return dataBlob.GetJobValue(key,defaultValue); }

        /// <summary>
        /// Gets a job value of a package from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="packageGroupName">Name of the package group.</param>
        /// <param name="packageName">Name of the package within the package group.</param>
        public object GetJobValue(string key,string packageGroupName,string packageName) { return dataBlob.GetJobValue(key,packageGroupName,packageName); }

        /// <summary>
        /// Gets a job value of a package from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob</param>
        /// <param name="packageGroupName">Name of the package group.</param>
        /// <param name="packageName">Name of the package within the package group.</param>
        public object GetJobValue(string key,object defaultValue,string packageGroupName,string packageName) { return dataBlob.GetJobValue(key,defaultValue,packageGroupName,packageName); }

        /// <summary>
        /// Gets a job value of a package from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob</param>
        /// <param name="package">Reference to the target package.</param>
        public object GetJobValue(string key,object defaultValue,IPackage package) { return dataBlob.GetJobValue(key,defaultValue,package); }

        /// <summary>
        /// Sets a job value in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="newValue">Value to set in the blob</param>
        /// <param name="cat"><c>Category</c> of the value</param>
        /// <param name="editor">Name of the editor</param>
        public bool SetJobValue(string key,object newValue,Category cat,string editor) { return dataBlob.SetJobValue(key,newValue,cat,editor); }

        /// <summary>
        /// Sets a job value of a package in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="value">Value to set in the blob</param>
        /// <param name="cat"><c>Category</c> of the value</param>
        /// <param name="editorName">Name of the editor</param>
        /// <param name="package">Reference to the target package.</param>
        public bool SetJobValue(string key,object value,Category cat,string editorName,IPackage package) { return dataBlob.SetJobValue(key,value,cat,editorName,package); }

        /// <summary>
        /// Sets a versioned job value of a package in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="value">Value to set in the blob</param>
        /// <param name="cat"><c>Category</c> of the value</param>
        /// <param name="editorName">Name of the editor</param>
        /// <param name="versionLabel">Version label of the value.</param>
        /// <param name="package">Reference to the target package.</param>
        public bool SetJobValue(string key,object value,Category cat,string editorName,string versionLabel,IPackage package) { return dataBlob.SetJobValue(key,value,cat,editorName,versionLabel,package); }

        /// <summary>
        /// Sets a job value of a package in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="value">Value to set in the blob</param>
        /// <param name="cat"><c>Category</c> of the value</param>
        /// <param name="editorName">Name of the editor</param>
        /// <param name="packageGroupName">Name of the package group</param>
        /// <param name="package">Name of the package within the package group.</param>
        public bool SetJobValue(string key,object value,Category cat,string editorName,string packageGroupName,string package) { return dataBlob.SetJobValue(key,value,cat,editorName,packageGroupName,package); }

        /// <summary>
        /// Checks if a job value exists in the Data Blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        public bool JobValueExists(string key) { return dataBlob.JobValueExists(key); }

        /// <summary>
        /// Checks if a job value exists in a package of the Data Blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="package">Reference to the target package.</param>
        public bool JobValueExists(string key,IPackage package) { return dataBlob.JobValueExists(key,package); }

        /// <summary>
        /// Checks if a versioned job value exists in a package of the Data Blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="versionLabel">Version label of the value.</param>
        /// <param name="package">Reference to the target package.</param>
        public bool JobValueExists(string key,string versionLabel,IPackage package) { return dataBlob.JobValueExists(key,versionLabel,package); }

        /// <summary>
        /// Checks if a versioned job value exists in a package of the Data Blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="timestamp">Timestamp of target version.</param>
        /// <param name="package">Reference to the target package.</param>
        public bool JobValueExists(string key,DateTime timestamp,IPackage package) { return dataBlob.JobValueExists(key,timestamp,package); }

        /// <summary>
        /// Checks if a job value exists in a package of the Data Blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="packageGroupName">Name of the package group.</param>
        /// <param name="packageName">Name of the package within the package group.</param>
        public bool JobValueExists(string key,string packageGroupName,string packageName) { return dataBlob.JobValueExists(key,packageGroupName,packageName); }

        /// <summary>
        /// Deletes the job value in the Data Blob pointed to by the key.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        public bool DeleteJobValue(string key) { return dataBlob.DeleteJobValue(key); }

        /// <summary>
        /// Deletes the job value of a package in the Data Blob pointed to by the key.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="package">Reference to the target package.</param>
        public bool DeleteJobValue(string key,IPackage package) { return dataBlob.DeleteJobValue(key,package); }

        /// <summary>
        /// Deletes the order value in the blob pointed to by the key.
        /// </summary>
        /// <param name="key">String containing the name of the key.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        public bool DeleteOrderValue(string key,int orderID) { return dataBlob.DeleteOrderValue(key,orderID); }

        /// <summary>
        /// Deletes the order value of a package in the blob pointed to by the key.
        /// </summary>
        /// <param name="key">String containing the name of the key.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="package">Reference to the target package.</param>
        public bool DeleteOrderValue(string key,int orderID,IPackage package) { return dataBlob.DeleteOrderValue(key,orderID,package); }

        /// <summary>
        /// Removes the job values associated with the specified package.
        /// </summary>
        /// <param name="package">Reference to the target package.</param>
        public bool ClearJobValuesForPackage(IPackage package) { return dataBlob.ClearJobValuesForPackage(package); }

        /// <summary>
        /// Removes the job values associated with the specified package, except the listed properties.
        /// </summary>
        /// <param name="package">Reference to the target package to clear.</param>
        /// <param name="exceptProperties">Job values that should not be deleted.</param>
        public bool ClearJobValuesForPackage(IPackage package,ArrayList exceptProperties) { return dataBlob.ClearJobValuesForPackage(package,exceptProperties); }

        /// <summary>
        /// Removes the state values associated with the specified package.
        /// </summary>
        /// <param name="package">Reference to the target package to clear.</param>
        public bool ClearStateValuesForPackage(IPackage package) { return dataBlob.ClearStateValuesForPackage(package); }

        /// <summary>
        /// Removes the state values associated with the specified package, except the listed properties.
        /// </summary>
        /// <param name="package">Reference to the target package to clear.</param>
        /// <param name="exceptProperties">State values that should not be deleted.</param>
        public bool ClearStateValuesForPackage(IPackage package,ArrayList exceptProperties) { return dataBlob.ClearStateValuesForPackage(package,exceptProperties); }

        /// <summary>
        /// Removes the order values associated with the specified package.
        /// </summary>
        /// <param name="package">Reference to the target package to clear.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        public bool ClearOrderValuesForPackage(IPackage package,int orderID) { return dataBlob.ClearOrderValuesForPackage(package,orderID); }

        /// <summary>
        /// Removes the order values associated with the specified package.
        /// </summary>
        /// <param name="package">Reference to the target package to clear.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="removePackageIfEmpty">Whether to remove the package if it is empty afterwards.</param>
        public bool ClearOrderValuesForPackage(IPackage package,int orderID,bool removePackageIfEmpty) { return dataBlob.ClearOrderValuesForPackage(package,orderID,removePackageIfEmpty); }

        #endregion

        #region State Value Management

        /// <summary>
        /// Gets a state value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        public object GetStateValue(string key) { return dataBlob.GetStateValue(key); }

        /// <summary>
        /// Gets a state value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob</param>
        public object GetStateValue(string key,object defaultValue) { return dataBlob.GetStateValue(key,defaultValue); }

        /// <summary>
        /// Gets a state value of a package from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob</param>
        /// <param name="package">Reference to the target package.</param>
        public object GetStateValue(string key,object defaultValue,IPackage package) { return dataBlob.GetStateValue(key,defaultValue,package); }

        /// <summary>
        /// Sets a state value in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="newValue">Value to set in the blob</param>
        /// <param name="cat"><c>Category</c> of the value</param>
        /// <param name="editor">Name of the editing application</param>
        public bool SetStateValue(string key,object newValue,Category cat,string editor) { return dataBlob.SetStateValue(key,newValue,cat,editor); }

        /// <summary>
        /// Checks if a state value exists in the Data Blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        public bool StateValueExists(string key) { return dataBlob.StateValueExists(key); }

        /// <summary>
        /// Checks whether a state value exists in the specified package.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="package">Reference to the target package.</param>
        public bool StateValueExists(string key,IPackage package) { return dataBlob.StateValueExists(key,package); }

        /// <summary>
        /// Checks whether a state value exists in the specified package.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="packageGroup">Name of the package group.</param>
        /// <param name="packageName">Name of the package within the package group.</param>
        public bool StateValueExists(string key,string packageGroup,string packageName) { return dataBlob.StateValueExists(key,packageGroup,packageName); }

        /// <summary>
        /// Deletes the state value in the Data Blob pointed to by the key.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        public bool DeleteStateValue(string key) { return dataBlob.DeleteStateValue(key); }

        /// <summary>
        /// Deletes the state value of a package in the Data Blob pointed to by the key.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="package">Reference to the target package.</param>
        public bool DeleteStateValue(string key,IPackage package) { return dataBlob.DeleteStateValue(key,package); }

        #endregion

        #region Parent Value Management

        /// <summary>
        /// Gets a parent value of the specified level from the wrapped blob.
        /// </summary>
        /// <param name="level">Specifies the level of the parent item to get the value from.</param>
        /// <param name="key">String containing the name of the key.</param>
        public object GetParentValue(ParentDataLevel level,string key) { return dataBlob.GetParentValue(level,key); }

        /// <summary>
        /// Gets a parent value of the specified level from the wrapped blob.
        /// </summary>
        /// <param name="level">Specifies the level of the parent item to get the value from.</param>
        /// <param name="key">String containing the name of the key.</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob.</param>
        public object GetParentValue(ParentDataLevel level,string key,object defaultValue) { return dataBlob.GetParentValue(level,key,defaultValue); }

        /// <summary>
        /// Gets a parent order value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        public object GetParentOrderValue(string key,int orderID) { return dataBlob.GetParentOrderValue(key,orderID); }

        /// <summary>
        /// Gets a parent order value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob.</param>
        public object GetParentOrderValue(string key,int orderID,object defaultValue) { return dataBlob.GetParentOrderValue(key,orderID,defaultValue); }

        /// <summary>
        /// Gets a parent address value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="addressID">Numerical ID of the address.</param>
        public object GetParentAddressValue(string key,int addressID) { return dataBlob.GetParentAddressValue(key,addressID); }

        /// <summary>
        /// Gets a parent address value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="addressID">Numerical ID of the address.</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob.</param>
        public object GetParentAddressValue(string key,int addressID,object defaultValue) { return dataBlob.GetParentAddressValue(key,addressID,defaultValue); }

        /// <summary>
        /// Checks if a parent order value exists in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        public bool ParentOrderValueExists(string key,int orderID) { return dataBlob.ParentOrderValueExists(key,orderID); }

        /// <summary>
        /// Gets an additional value from the wrapped blob.
        /// </summary>
        /// <param name="tableName">String representing the name of the table.</param>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob.</param>
        public object GetAdditionalValue(string tableName,string key,object defaultValue) { return dataBlob.GetAdditionalValue(tableName,key,defaultValue); }

        /// <summary>
        /// Gets an additional value from the wrapped blob.
        /// </summary>
        /// <param name="tableName">String representing the name of the table.</param>
        /// <param name="key">String containing the name of the key</param>
        public object GetAdditionalValue(string tableName,string key) { return dataBlob.GetAdditionalValue(tableName,key); }

        /// <summary>
        /// Gets an additional value of a row from the wrapped blob.
        /// </summary>
        /// <param name="rowID">Unique rowID that identifies the datarow to retrieve information from.</param>
        /// <param name="tableName">String representing the name of the table.</param>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob.</param>
        public object GetAdditionalValue(object rowID,string tableName,string key,object defaultValue) { return dataBlob.GetAdditionalValue(rowID,tableName,key,defaultValue); }

        // Setters for Parent Order and Additional

        /// <summary>
        /// Sets a parent order value in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="newValue">Value to set in the blob</param>
        public bool SetParentOrderValue(string key,int orderID,object newValue) { return dataBlob.SetParentOrderValue(key,orderID,newValue); }

        /// <summary>
        /// Sets a parent address value in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="addressID">Numerical ID of the address.</param>
        /// <param name="newValue">Value to set in the blob</param>
        public bool SetParentAddressValue(string key,int addressID,object newValue) { return dataBlob.SetParentAddressValue(key,addressID,newValue); }

        /// <summary>
        /// Gets a parent address value of the specified level from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="whichAddressLevel">Specifies the address level to get the value from.</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob.</param>
        public object GetParentAddressValue(string key,ParentDataLevel whichAddressLevel,object defaultValue) { return dataBlob.GetParentAddressValue(key,whichAddressLevel,defaultValue); }

        /// <summary>
        /// Gets a parent address value of the specified level and order from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="whichAddressLevel">Specifies the address level to get the value from.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="defaultValue">Value to return if <paramref name="key"/> not present in current blob.</param>
        public object GetParentAddressValue(string key,ParentDataLevel whichAddressLevel,int orderID,object defaultValue) { return dataBlob.GetParentAddressValue(key,whichAddressLevel,orderID,defaultValue); }

        /// <summary>
        /// Sets a parent address value of the specified level in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="whichAddressLevel">Specifies the address level to set the value for.</param>
        /// <param name="value">Value to set in the blob</param>
        public bool SetParentAddressValue(string key,ParentDataLevel whichAddressLevel,object value) { return dataBlob.SetParentAddressValue(key,whichAddressLevel,value); }

        /// <summary>
        /// Sets a parent address value of the specified level and order in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="whichAddressLevel">Specifies the address level to set the value for.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="value">Value to set in the blob</param>
        public bool SetParentAddressValue(string key,ParentDataLevel whichAddressLevel,int orderID,object value) { return dataBlob.SetParentAddressValue(key,whichAddressLevel,orderID,value); }

        /// <summary>
        /// Sets a parent value of the specified level in the wrapped blob.
        /// </summary>
        /// <param name="level">Specifies the level of the parent item to set the value for.</param>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="newValue">Value to set in the blob</param>
        public bool SetParentValue(ParentDataLevel level,string key,object newValue) { return dataBlob.SetParentValue(level,key,newValue); }

        /// <summary>
        /// Sets an additional value in the wrapped blob.
        /// </summary>
        /// <param name="tableName">String representing the name of the table.</param>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="value">Value to set in the blob</param>
        public bool SetAdditionalValue(string tableName,string key,object value) { return dataBlob.SetAdditionalValue(tableName,key,value); }

        /// <summary>
        /// Sets an additional value of a row in the wrapped blob.
        /// </summary>
        /// <param name="rowID">Unique rowID that identifies the datarow.</param>
        /// <param name="tableName">String representing the name of the table.</param>
        /// <param name="key">String containing the name of the key</param>
        /// <param name="value">Value to set in the blob</param>
        public bool SetAdditionalValue(object rowID,string tableName,string key,object value) { return dataBlob.SetAdditionalValue(rowID,tableName,key,value); }

        /// <summary>
        /// Checks if a parent value of the specified level exists in the wrapped blob.
        /// </summary>
        /// <param name="level">Specifies the level of the parent item.</param>
        /// <param name="key">String containing the name of the key.</param>
        public bool ParentValueExists(ParentDataLevel level,string key) { return dataBlob.ParentValueExists(level,key); }

        #endregion

        #region Print Value Management

        /// <summary>
        /// Gets a print value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the print key.</param>
        public object GetPrintValue(string key) { return dataBlob.GetPrintValue(key); }

        /// <summary>
        /// Gets a print value from the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the print key.</param>
        /// <param name="defaultValue">Value to return if not present in the blob.</param>
        public object GetPrintValue(string key,object defaultValue) { return dataBlob.GetPrintValue(key,defaultValue); }

        /// <summary>
        /// Clears the print values of the wrapped blob.
        /// </summary>
        public void ClearPrintValues() { dataBlob.ClearPrintValues(); }

        /// <summary>
        /// Sets a print value in the wrapped blob.
        /// </summary>
        /// <param name="key">String containing the name of the print key.</param>
        /// <param name="newValue">Value for the print key.</param>
        public bool SetPrintValue(string key,object newValue) { return dataBlob.SetPrintValue(key,newValue); }

        /// <summary>Checks if a print value exists in the wrapped blob.</summary>
        /// <param name="key">String containing the name of the print key.</param>
        public bool PrintValueExists(string key) { return dataBlob.PrintValueExists(key); }

        #endregion

        #region Versioned Value Management

        /// <summary>
        /// Sets a job value in the version identified by <paramref name="versionLabel"/>.
        /// </summary>
        /// <param name="key">The key to set the value for.</param>
        /// <param name="value">The value to store.</param>
        /// <param name="versionLabel">The version label which will identify the version of the value to update.</param>
        /// <param name="cat">The category of the value.</param>
        /// <param name="editor">The name of the editor updating the value.</param>
        public bool SetVersionedJobValue(string key,object value,string versionLabel,Category cat,string editor) { return dataBlob.SetVersionedJobValue(key,value,versionLabel,cat,editor); }

        /// <summary>
        /// Sets a job value in the version identified by <paramref name="versionTimestamp"/>.
        /// </summary>
        /// <param name="key">The key to set the value for.</param>
        /// <param name="value">The value to store.</param>
        /// <param name="versionTimestamp">The timestamp that identifies the version to update.</param>
        /// <param name="cat">The category of the value.</param>
        /// <param name="editor">The name of the editor updating the value.</param>
        public bool SetVersionedJobValue(string key,object value,DateTime versionTimestamp,Category cat,string editor) { return dataBlob.SetVersionedJobValue(key,value,versionTimestamp,cat,editor); }

        /// <summary>
        /// Retrieves a job value from the version identified by <paramref name="versionLabel"/>.
        /// </summary>
        /// <param name="key">The key to retrieve the value for.</param>
        /// <param name="versionLabel">The version label which will identify the version of the value.</param>
        public object GetVersionedJobValue(string key,string versionLabel) { return dataBlob.GetVersionedJobValue(key,versionLabel); }

        /// <summary>
        /// Retrieves a versioned job value.
        /// </summary>
        /// <param name="key">The key to retrieve the value for.</param>
        public object GetVersionedJobValue(string key) { return dataBlob.GetVersionedJobValue(key); }

        /// <summary>
        /// Retrieves a job value from the version identified by <paramref name="timestamp"/>.
        /// </summary>
        /// <param name="key">The key to retrieve the value for.</param>
        /// <param name="timestamp">Determines the version to search for the value.</param>
        public object GetVersionedJobValue(string key,DateTime timestamp) { return dataBlob.GetVersionedJobValue(key,timestamp); }

        /// <summary>
        /// Sets a state value in the version identified by <paramref name="versionLabel"/>.
        /// </summary>
        /// <param name="key">The key to set the value for.</param>
        /// <param name="value">The value to store.</param>
        /// <param name="versionLabel">The version label which will identify the version of the value to update.</param>
        /// <param name="cat">The category of the value.</param>
        /// <param name="editor">The name of the editor updating the value.</param>
        public bool SetVersionedStateValue(string key,object value,string versionLabel,Category cat,string editor) { return dataBlob.SetVersionedStateValue(key,value,versionLabel,cat,editor); }

        /// <summary>
        /// Sets a state value in the version identified by <paramref name="versionTimestamp"/>.
        /// </summary>
        /// <param name="key">The key to set the value for.</param>
        /// <param name="value">The value to store.</param>
        /// <param name="versionTimestamp">The timestamp that identifies the version to update.</param>
        /// <param name="cat">The category of the value.</param>
        /// <param name="editor">The name of the editor updating the value.</param>
        public bool SetVersionedStateValue(string key,object value,DateTime versionTimestamp,Category cat,string editor) { return dataBlob.SetVersionedStateValue(key,value,versionTimestamp,cat,editor); }

        /// <summary>
        /// Retrieves a state value from the version identified by <paramref name="versionLabel"/>.
        /// </summary>
        /// <param name="key">The key to retrieve the value for.</param>
        /// <param name="versionLabel">The version label which will identify the version of the value.</param>
        public object GetVersionedStateValue(string key,string versionLabel) { return dataBlob.GetVersionedStateValue(key,versionLabel); }

        /// <summary>
        /// Retrieves a state value from the version identified by <paramref name="timestamp"/>.
        /// </summary>
        /// <param name="key">The key to retrieve the value for.</param>
        /// <param name="timestamp">Determines the version to search for the value.</param>
        public object GetVersionedStateValue(string key,DateTime timestamp) { return dataBlob.GetVersionedStateValue(key,timestamp); }

        /// <summary>
        /// Retrieves a versioned state value.
        /// </summary>
        /// <param name="key">The key to retrieve the value for.</param>
        public object GetVersionedStateValue(string key) { return dataBlob.GetVersionedStateValue(key); }

        #endregion

        #region Package Management

        /// <summary>
        /// Returns the packages of the specified package group.
        /// </summary>
        /// <param name="packageGroupName">String containing the name of the package group.</param>
        public ArrayList QueryPackages(string packageGroupName) { return dataBlob.QueryPackages(packageGroupName) ; }

        /// <summary>
        /// Returns the order level packages of the specified package group.
        /// </summary>
        /// <param name="packageGroupName">String containing the name of the package group.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        public ArrayList QueryOrderPackages(string packageGroupName,int orderID) { return dataBlob.QueryOrderPackages(packageGroupName,orderID); }

        /// <summary>
        /// Returns the state level packages of the specified package group.
        /// </summary>
        /// <param name="packageGroupName">String containing the name of the package group.</param>
        public ArrayList QueryStatePackages(string packageGroupName) { return dataBlob.QueryStatePackages(packageGroupName); }

        /// <summary>
        /// Copies an order package group to another package group.
        /// </summary>
        /// <param name="sourcePackageGroupName">String containing the name of the source package group.</param>
        /// <param name="targetPackageGroupName">String containing the name of the target package group.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        public bool CopyOrderPackageGroup(string sourcePackageGroupName,string targetPackageGroupName,int orderID) { return dataBlob.CopyOrderPackageGroup(sourcePackageGroupName,targetPackageGroupName,orderID); }

        /// <summary>
        /// Copies an order package group to another package group in the given section.
        /// </summary>
        /// <param name="sourcePackageGroupName">String containing the name of the source package group.</param>
        /// <param name="targetPackageGroupName">String containing the name of the target package group.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="targetSection">Identifies the section to copy to.</param>
        public bool CopyOrderPackageGroup(string sourcePackageGroupName,string targetPackageGroupName,int orderID,BlobSection targetSection) { return dataBlob.CopyOrderPackageGroup(sourcePackageGroupName,targetPackageGroupName,orderID,targetSection); }

        /// <summary>
        /// Returns the versions of the job value with the key <paramref name="key"/>.
        /// </summary>
        /// <param name="key">The key to retrieve the versions for.</param>
        public ArrayList QueryVersionsOfJobValue(string key) { return dataBlob.QueryVersionsOfJobValue(key); }

        /// <summary>
        /// Returns the timestamped versions of the job value with the key <paramref name="key"/>.
        /// </summary>
        /// <param name="key">The key to retrieve the versions for.</param>
        public ArrayList QueryTimestampedVersionsOfJobValue(string key) { return dataBlob.QueryTimestampedVersionsOfJobValue(key); }

        /// <summary>
        /// Gets a <see cref="IPackage">Package</see> by <paramref name="packageGroupName"/>,
        /// <paramref name="packageName"/>, <paramref name="versionLabel"/> and <paramref name="timestamp"/>.
        /// </summary>
        public IPackage GetPackage(string packageGroupName,string packageName,string versionLabel,DateTime timestamp) { return dataBlob.GetPackage(packageGroupName,packageName,versionLabel,timestamp); }

        /// <summary>
        /// Gets a <see cref="IPackage">Package</see> by <paramref name="packageGroupName"/>,
        /// <paramref name="packageName"/> and <paramref name="versionLabel"/>.
        /// </summary>
        public IPackage GetPackage(string packageGroupName,string packageName,string versionLabel) { return dataBlob.GetPackage(packageGroupName,packageName,versionLabel); }

        /// <summary>
        /// Gets a package by <paramref name="packageGroupName"/>, <paramref name="packageName"/>
        /// and <paramref name="timestamp"/>.
        /// </summary>
        public IPackage GetPackage(string packageGroupName,string packageName,DateTime timestamp) { return dataBlob.GetPackage(packageGroupName,packageName,timestamp); }

        /// <summary>
        /// Gets a package by <paramref name="packageGroupName"/> and <paramref name="packageName"/>.
        /// </summary>
        public IPackage GetPackage(string packageGroupName,string packageName) { return dataBlob.GetPackage(packageGroupName,packageName); }

        #endregion

        #region Type Assemblies

        /// <summary>
        /// Registers an assembly with the wrapped blob as a type assembly.
        /// </summary>
        /// <param name="typeAssembly">Assembly to register.</param>
        public void AddTypeAssembly(Assembly typeAssembly) { dataBlob.AddTypeAssembly(typeAssembly); }

        #endregion

        #region Blob Details Management

        /// <summary>
        /// Returns a list of the Owners in the blob.
        /// </summary>
        /// <returns>An <c>ArrayList</c> list of owner objects.</returns>
        public ArrayList GetOwnersList() { return dataBlob.GetOwnersList(); }

        /// <summary>
        /// Adds an owner to the owners list of the blob.
        /// </summary>
        /// <param name="ownerName">Name of the owner to add to the owners list.</param>
        /// <param name="ownerVersion">Version of the owner to add to the owners list.</param>
        /// <param name="ownerGUID">GUID of the owner to add to the owners list.</param>
        /// <returns>The added owner.</returns>
        public DataBlobOwner AddOwner(string ownerName,string ownerVersion,Guid ownerGUID) { return dataBlob.AddOwner(ownerName,ownerVersion,ownerGUID); }

        /// <summary>
        /// Clears the owners list of the blob.
        /// </summary>
        public void ClearOwnersList() { dataBlob.ClearOwnersList(); }

        /// <summary>
        /// Verifies if an ownerName has been added to the owners list.
        /// </summary>
        /// <param name="ownerName">Name of the owner to check in the owners list.</param>
        public bool OwnerNameExists(string ownerName) { return dataBlob.OwnerNameExists(ownerName); }

        #endregion

        #region Order Management

        /// <summary>
        /// Gets all the order sections of the blob.
        /// </summary>
        /// <returns>An <c>ArrayList</c> of <c>IDataBlobOrderSection</c> objects.</returns>
        public ArrayList GetAllOrderSections()
        {
            return dataBlob.GetAllOrderSections();
        }

        /// <summary>
        /// Retrieves an order value of the order with ID <paramref name="orderID"/>.
        /// </summary>
        /// <param name="propertyName">The key to retrieve the value for.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="defaultValue">Value to return if <paramref name="propertyName"/> not present in current blob</param>
        public object GetOrderValue(string propertyName,int orderID,object defaultValue) { return dataBlob.GetOrderValue(propertyName,orderID,defaultValue); }

        /// <summary>
        /// Retrieves an order value of the order with ID <paramref name="orderID"/>.
        /// </summary>
        /// <param name="propertyName">The key to retrieve the value for.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        public object GetOrderValue(string propertyName,int orderID) { return dataBlob.GetOrderValue(propertyName,orderID); }

        /// <summary>
        /// Retrieves an order value of a package of the order with ID <paramref name="orderID"/>.
        /// </summary>
        /// <param name="propertyName">The key to retrieve the value for.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="defaultValue">Value to return if <paramref name="propertyName"/> not present in current blob</param>
        /// <param name="package">Reference to the target package.</param>
        public object GetOrderValue(string propertyName,int orderID,object defaultValue,IPackage package) { return dataBlob.GetOrderValue(propertyName,orderID,defaultValue,package); }

        /// <summary>
        /// Retrieves an order value of a package of the order with ID <paramref name="orderID"/>.
        /// </summary>
        /// <param name="propertyName">The key to retrieve the value for.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="package">Reference to the target package.</param>
        public object GetOrderValue(string propertyName,int orderID,IPackage package) { return dataBlob.GetOrderValue(propertyName,orderID,package); }

        /// <summary>
        /// Sets an order value of the order with ID <paramref name="orderID"/>.
        /// </summary>
        /// <param name="propertyName">The key to set the value for.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="value">The value to set.</param>
        public bool SetOrderValue(string propertyName,int orderID,object value) { return dataBlob.SetOrderValue(propertyName,orderID,value); }

        /// <summary>
        /// Sets an order value of a package of the order with ID <paramref name="orderID"/>.
        /// </summary>
        /// <param name="propertyName">The key to set the value for.</param>
        /// <param name="orderID">Numerical ID of the order.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="package">Reference to the target package.</param>
        public bool SetOrderValue(string propertyName,int orderID,object value,IPackage package) { return dataBlob.SetOrderValue(propertyName,orderID,value,package); }

        /// <summary>
        /// Returns a versioned order value.
        /// </summary>
        public object GetVersionedOrderValue(string propertyName,int orderID,string versionLabel,DateTime timestamp,IPackage package) { return dataBlob.GetVersionedOrderValue(propertyName,orderID,versionLabel,timestamp,package); }

        /// <summary>
        /// Returns a versioned order value.
        /// </summary>
        public object GetVersionedOrderValue(string propertyName,int orderID,string versionLabel,DateTime timestamp) { return dataBlob.GetVersionedOrderValue(propertyName,orderID,versionLabel,timestamp); }

        /// <summary>
        /// Returns a versioned order value.
        /// </summary>
        public object GetVersionedOrderValue(string propertyName,int orderID,string versionLabel) { return dataBlob.GetVersionedOrderValue(propertyName,orderID,versionLabel); }

        /// <summary>
        /// Returns a versioned order value.
        /// </summary>
        public object GetVersionedOrderValue(string propertyName,int orderID,DateTime timestamp) { return dataBlob.GetVersionedOrderValue(propertyName,orderID,timestamp); }

        /// <summary>
        /// Sets a versioned order value.
        /// </summary>
        public bool SetVersionedOrderValue(string propertyName,int orderID,object value,string versionLabel,DateTime timestamp,IPackage package) { return dataBlob.SetVersionedOrderValue(propertyName,orderID,value,versionLabel,timestamp,package); }

        /// <summary>
        /// Sets a versioned order value.
        /// </summary>
        public bool SetVersionedOrderValue(string propertyName,int orderID,object value,string versionLabel,DateTime timestamp) { return dataBlob.SetVersionedOrderValue(propertyName,orderID,value,versionLabel,timestamp); }

        /// <summary>
        /// Sets a versioned order value.
        /// </summary>
        public bool SetVersionedOrderValue(string propertyName,int orderID,object value,string versionLabel) { return dataBlob.SetVersionedOrderValue(propertyName,orderID,value,versionLabel); }

        /// <summary>
        /// Sets a versioned order value.
        /// </summary>
        public bool SetVersionedOrderValue(string propertyName,int orderID,object value,DateTime timestamp) { return dataBlob.SetVersionedOrderValue(propertyName,orderID,value,timestamp); }

        /// <summary>
        /// This procedure creates another Order section and returns it.
        /// </summary>
        /// <returns>An <c>IDataBlobOrderSection</c> that represents the Order section that was created</returns>
        public IDataBlobOrderSection CreateOrder() { return dataBlob.CreateOrder(); }

        /// <summary>
        /// This procedure returns the most recent order section as an <c>IDataBlobOrderSection</c> object
        /// </summary>
        public IDataBlobOrderSection GetMostRecentOrder() { return dataBlob.GetMostRecentOrder(); }

        /// <summary>
        /// This procedure returns the Order section as an IDataBlobOrderSection object
        /// </summary>
        /// <param name="orderID">Numerical ID of the desired order section.</param>
        public IDataBlobOrderSection GetOrderSection(int orderID){ return dataBlob.GetOrderSection(orderID); }

        #endregion

        /// <summary>
        /// Sets the additional data set of the wrapped blob.
        /// </summary>
        /// <param name="data">The dataset to set.</param>
        public bool SetAdditionalDataSet(DataSet data) { return dataBlob.SetAdditionalDataSet(data); }

        /// <summary>
        /// Returns the dataset stored in the <i>Additional</i> section of the blob
        /// </summary>
        public DataSet GetAdditionalDataSet() { return dataBlob.GetAdditionalDataSet(); }

        #region IDataInspectable members

        /// <summary>
        /// Gets or sets the recent job blob of the wrapped blob.
        /// </summary>
        public IDataAccessible RecentJobBlob
        {
            get { return dataBlob.RecentJobBlob; }
            set { dataBlob.RecentJobBlob = value; }
        }

        /// <summary>
        /// Returns an <c>ArrayList</c> of the "historical" versions of the blob.
        /// </summary>
        /// <value>
        /// When <see cref="ReturnHistoricalBlobsAsRealBlobs"/> is set, the real blobs wrapped by the historical proxies;
        /// otherwise the historical blobs of the wrapped blob.
        /// </value>
        public ArrayList HistoricalJobBlobs
        {
            get
            {
                if (ReturnHistoricalBlobsAsRealBlobs)
                {
                    var realBlobs = new ArrayList();

                    foreach (IDataBlobProxy blob in dataBlob.HistoricalJobBlobs)
                    {
                        realBlobs.Add(blob.GetRealDataBlob());
                    }

                    return realBlobs;
                }

                return dataBlob.HistoricalJobBlobs;
            }
        }

        /// <summary>
        /// Gets or sets whether this blob represents a new job.
        /// </summary>
        public bool NewJob
        {
            get { return dataBlob.NewJob; }
            set { dataBlob.NewJob = value; }
        }
        
        /// <summary>
        /// Returns a summary of the data in the blob.
        /// </summary>
        public String SummaryString { get { return dataBlob.SummaryString; } }

        /// <summary>
        /// Returns whether the job data has been changed.
        /// </summary>
        /// <remarks>
        /// Returns <c>true</c> if the job data table has modified, added or deleted rows, otherwise the
        /// wrapped blob's flag.
        /// </remarks>
        public bool JobDataDirty
        {
            get
            {
                DataSet ds = dataBlob.GetJobDataSet();
                if (ds.Tables["BlobDataTable"].Select("", "", DataViewRowState.ModifiedCurrent).Length > 0)
                {
                    return true;
                }
                if (ds.Tables["BlobDataTable"].Select("", "", DataViewRowState.Added).Length > 0)
                {
                    return true;
                }
                if (ds.Tables["BlobDataTable"].Select("", "", DataViewRowState.Deleted).Length > 0)
                {
                    return true;
                }

                return dataBlob.JobDataDirty;
            }
        }

        /// <summary>
        /// Returns whether the order data has been changed.
        /// </summary>
        public bool OrderDataDirty { get { return dataBlob.OrderDataDirty; } }

        /// <summary>
        /// Returns whether the parent data has been changed.
        /// </summary>
        public bool ParentDataDirty { get { return dataBlob.ParentDataDirty; } }

        #endregion

        #region IDataStorable members

        #region DataSet Manipulation

        /// <summary>
        /// Returns a <c>DataSet</c> representing the job data.
        /// </summary>
        public DataSet GetJobDataSet()
        {
            return dataBlob.GetJobDataSet();
        }

        /// <summary>
        /// Returns a <c>DataSet</c> representing the job data.
        /// </summary>
        /// <param name="sMode">Serialisation mode of the returned data.</param>
        public DataSet GetJobDataSet(SerialiseMode sMode)
        {
            return dataBlob.GetJobDataSet(sMode);
        }

        /// <summary>
        /// Updates the job data with the passed dataset.
        /// </summary>
        /// <param name="data"><c>DataSet</c> containing the new job data.</param>
        public bool SetJobDataSet(DataSet data)
        {
            return dataBlob.SetJobDataSet(data);
        }

        /// <summary>
        /// Updates the data of an order with the passed dataset.
        /// </summary>
        /// <param name="orderID">Identifies the order.</param>
        /// <param name="orderDS">The order data.</param>
        public bool SetOrderDataSet(int orderID,DataSet orderDS)
        {
            return dataBlob.SetOrderDataSet(orderID,orderDS);
        }

        #endregion

        #region ParentDataView Management

        /// <summary>
        /// Returns a new <c>DataSet</c> that is compatible with the blob parent data view.
        /// </summary>
        public DataSet CreateParentDataSet()
        {
            return dataBlob.CreateParentDataSet();
        }

        /// <summary>
        /// Sets the parent data view of the wrapped blob.
        /// </summary>
        /// <param name="data">The data to apply to the blob.</param>
        public bool SetParentDataView(DataView data) { return dataBlob.SetParentDataView(data); }

        public bool SetParentDataView(DataSet data) { return dataBlob.SetParentDataView(data); }

        public bool SetParentDataView(DataSet data, int currentJobID)
        {
            return dataBlob.SetParentDataView(data, currentJobID);
        }

        /// <summary>
        /// Retrieves the data table name of the parent data corresponding to the level passed.
        /// </summary>
        /// <param name="level">The level of parent data.</param>
        public string GetParentDataTableName(ParentDataLevel level)
        {
            return dataBlob.GetParentDataTableName(level);
        }

        /// <summary>
        /// Registers the name of the data table in the parent dataset for the level passed.
        /// </summary>
        /// <param name="level">The level of parent data.</param>
        /// <param name="tableName">Table name to register for parent data of the specified <c>level</c>.</param>
        public void SetParentDataTableName(ParentDataLevel level,string tableName)
        {
            dataBlob.SetParentDataTableName(level,tableName);
        }

        /// <summary>
        /// Returns the name of the ID field in the data table corresponding to the level passed.
        /// </summary>
        /// <param name="level">The level of parent data.</param>
        public string GetParentDataIDFieldName(ParentDataLevel level)
        {
            return dataBlob.GetParentDataIDFieldName(level);
        }

        /// <summary>
        /// Sets the name of the ID field in the data table corresponding to the level passed.
        /// </summary>
        /// <param name="level">The level of parent data.</param>
        /// <param name="tableName">The name of the field.</param>
        public void SetParentDataIDFieldName(ParentDataLevel level,string tableName)
        {
            dataBlob.SetParentDataIDFieldName(level,tableName);
        }

        /// <summary>
        /// Retrieves the name of the <c>DataRelation</c> in the parent <c>DataSet</c> between the levels passed.
        /// </summary>
        /// <param name="parentLevel">The parent level.</param>
        /// <param name="childLevel">The child level.</param>
        public string GetParentDataRelationshipName(ParentDataLevel parentLevel,ParentDataLevel childLevel)
        {
            return dataBlob.GetParentDataRelationshipName(parentLevel,childLevel);
        }

        /// <summary>
        /// Registers the name of the <c>DataRelation</c> in the parent <c>DataSet</c> between the levels passed.
        /// </summary>
        /// <param name="parentLevel">The parent level.</param>
        /// <param name="childLevel">The child level.</param>
        /// <param name="relationshipName">Name of the relation between the tables.</param>
        public void SetParentDataRelationshipName(ParentDataLevel parentLevel,ParentDataLevel childLevel,string relationshipName)
        {
            dataBlob.SetParentDataRelationshipName(parentLevel,childLevel,relationshipName);
        }

        #endregion

        /// <summary>
        /// Adds a historical version of the blob.
        /// </summary>
        /// <param name="historicalJobBlob">A previous version of the blob.</param>
        public void AddHistoricalJobBlob(IDataAccessible historicalJobBlob)
        {
            dataBlob.AddHistoricalJobBlob(historicalJobBlob);
        }

        /// <summary>
        /// This method explicitly creates an Order section in the blob
        /// </summary>
        /// <param name="orderID">The ID of the new Order</param>
        /// <returns> An IDataBlobOrderSection that represents the Order section that was created</returns>
        public IDataBlobOrderSection CreateOrder(int orderID) { return dataBlob.CreateOrder(orderID); }
 
        /// <summary>
        /// This procedure returns the Order Section of the indicated ID as a <c>DataSet</c>.
        /// </summary>
        /// <param name="orderID">The ID of the order.</param>
        public DataSet GetOrderDataSet(int orderID) { return dataBlob.GetOrderDataSet(orderID); }

        /// <summary>
        /// This procedure returns the Order Section of the indicated ID as a <c>DataSet</c>.
        /// </summary>
        /// <param name="orderID">The ID of the order.</param>
        /// <param name="sMode">Serialisation mode of the returned data.</param>
        public DataSet GetOrderDataSet(int orderID,SerialiseMode sMode) { return dataBlob.GetOrderDataSet(orderID,sMode); }

        /// <summary>
        /// Changes the OrderID of a given Order in the blob
        /// </summary>
        /// <param name="existingOrderID">The existing OrderID</param>
        /// <param name="newOrderID">The new OrderID</param>        
        public bool ChangeOrderID(int existingOrderID, int newOrderID)
        {
            return dataBlob.ChangeOrderID(existingOrderID, newOrderID);
        }

        /// <summary>
        /// Returns a DataSet representing the state data.
        /// </summary>
        public DataSet GetStateDataSet() { return dataBlob.GetStateDataSet(); }

        /// <summary>
        /// Returns a DataSet representing the state data.
        /// </summary>
        /// <param name="sMode">Serialisation mode of the returned data.</param>
        public DataSet GetStateDataSet(SerialiseMode sMode) { return dataBlob.GetStateDataSet(sMode); }

        /// <summary>
        /// Returns a <c>DataSet</c> representing the print data.
        /// </summary>
        public DataSet GetPrintDataSet() { return dataBlob.GetPrintDataSet(); }

        /// <summary>
        /// Returns a DataSet representing the print data. 
        /// </summary>
        /// <param name="sMode">Serialisation mode of the returned data.</param>
        public DataSet GetPrintDataSet(SerialiseMode sMode) { return dataBlob.GetPrintDataSet(sMode); }

        /// <summary>
        /// Returns a DataSet representing the parent data.
        /// </summary>
        public DataSet GetParentDataSet() { return dataBlob.GetParentDataSet(); }

        /// <summary>
        /// Deserialises all serialised data of the wrapped blob.
        /// </summary>
        public void DeserialiseAll() { dataBlob.DeserialiseAll(); }

        /// <summary>
        /// Forwards to the wrapped blob's ApplyDataTypesToData.
        /// </summary>
        public void ApplyDataTypesToData()
        {
            dataBlob.ApplyDataTypesToData();
        }

        /// <summary>
        /// Forwards to the wrapped blob's UpdateDataTypesFromData.
        /// </summary>
        public void UpdateDataTypesFromData()
        {
            dataBlob.UpdateDataTypesFromData();
        }

        /// <summary>
        /// Accepts the changes made to the wrapped blob.
        /// </summary>
        public void AcceptChanges() { dataBlob.AcceptChanges(); }
        #endregion

        public IInformationManager InformationManager
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the OrderID of the blob
        /// </summary>
        public int OrderID
        {
            get
            {
                return orderId;
            }
            set
            {
                orderId = value;
                orderIdSetExplicitly = true;
            }
        }
        /// <summary>
        /// Overrides object.ToString() to return the summary of the wrapped blob.
        /// </summary>
        /// <returns>A String containing the respective output.</returns>
        public override string ToString()
        {
            if (dataBlob != null)
            {
                return SummaryString;
            }
            else
            {
                return base.ToString();
            }
        }

        #region Initialisation

        /// <summary>
        /// Initialises the Blob
        /// </summary>
        public bool Initialise()
        {
            bool success = true;

            success &= InitialiseOrderId();
            success &= InitialiseInformationItemTypes();
            success &= InitialiseLegacyBlobParentData(dataBlob);

            return success;
        }

        #endregion

        #region Helper Methods

        static bool AddLegacyParentRelation(DataSet ds,string name,DataColumn parentColumn,DataColumn childColumn)
        {
            bool success = true;

            try
            {
                DataRelation r = new DataRelation(name,parentColumn,childColumn);
                ds.Relations.Add(r);
            }
            catch(Exception)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Converts the old string storage of the patient gender to Enum values
        /// </summary>
        /// <param name="genderString">String containing the name of the gender.</param>
        /// <returns>The gender value.</returns>
        static int GenderToInt(string genderString)
        {
            int genderCode = (int)PatientGender.notKnown;
            if (!String.IsNullOrEmpty(genderString))
            {
                if (String.Compare(genderString,"female",StringComparison.OrdinalIgnoreCase) == 0)
                {
                    genderCode = (int)PatientGender.female;
                }
                else if (String.Compare(genderString,"male",StringComparison.OrdinalIgnoreCase) == 0)
                {
                    genderCode = (int)PatientGender.male;
                }
            }

            return genderCode;
        }

        string ConcatenatePhoneNumbers(IEnumerable<KeyValuePair<string,string>> phones)
        {
            string concatenatedString = "";
            foreach (KeyValuePair<string, string> phone in phones)
            {
                string phoneNumber = phone.Value;
                string description = phone.Key;
                if (!String.IsNullOrEmpty(phoneNumber))
                {
                    string labelledPhoneNumber;
                    if (description != null && !String.IsNullOrEmpty(description))
                    {
                        labelledPhoneNumber = description + ":" + phoneNumber;
                    }
                    else
                    {
                        labelledPhoneNumber = phoneNumber;
                    }
                    if (String.IsNullOrEmpty(concatenatedString))
                    {
                        concatenatedString = labelledPhoneNumber;
                    }
                    else
                    {
                        concatenatedString = concatenatedString + " / " + labelledPhoneNumber;
                    }
                }
            }
            return concatenatedString;
        }

        int CurrentEdition()
        {
            int edition = DefaultRegisteredEdition;

            if(InformationManager != null)
            {
                edition = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false).GetValueAsInt("RegisteredEdition", DefaultRegisteredEdition);
            }

            return edition;
        }

        static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        void DeleteRemovedPackages(DataTable packageTable,IInformationItem legacyDataItem)
        {
            foreach (IInformationItem packageGroupItem in legacyDataItem.FindMatchingItems(null, "LegacyBlobDataPackageGroup", false))
            {
                foreach (IInformationItem packageItem in packageGroupItem.FindMatchingItems(null, "LegacyBlobDataPackage", false))
                {
                    foreach (IInformationItem versionItem in packageItem.FindMatchingItems(null, "LegacyBlobDataPackageVersion", false))
                    {
                        if (packageTable.Select(@"PackageGroup='" + EscapeFilterValue(packageGroupItem.ID) + "' AND PackageName='" + EscapeFilterValue(packageItem.ID) + "' AND VersionLabel='" + EscapeFilterValue(versionItem.ID) + "'").Length == 0)
                        {
                            packageItem.DeleteItem(versionItem.Guid, false);
                        }
                    }
                    if (packageTable.Select(@"PackageGroup='" + EscapeFilterValue(packageGroupItem.ID) + "' AND PackageName='" + EscapeFilterValue(packageItem.ID) + "'").Length == 0)
                    {
                        packageGroupItem.DeleteItem(packageItem.Guid, false);
                    }
                }
            }
        }

        object DeserialiseIfNecessary(ref string key,object value)
        {
            if (key.StartsWith("SERIALISED_BY_PROXY_"))
            {
                key = key.Replace("SERIALISED_BY_PROXY_","");
                if (value is string)
                {
                    value = DeserialiseSoap((string)value);
                }
            }
            return value;
        }

        object DeserialiseSoap(string soap)
        {
            MemoryStream memoryStream = new MemoryStream();
            StreamWriter stream = new StreamWriter(memoryStream);
            SoapFormatter fmt = new SoapFormatter();
            fmt.Binder = new DataBlob.ValueBinder();

            //prepare the input stream for deserialisation
            stream.AutoFlush = true;
            stream.Write(soap);
            memoryStream.Position = 0;

            return fmt.Deserialize(memoryStream);
        }

        IInformationItem GetOrCreateLegacyBlobDataItem(IInformationItem parentItem,string legacyItemId,string legacyItemType)
        {
            IInformationItem item = parentItem.GetItem(legacyItemId, legacyItemType, false);
            if (item == null)
            {
                item = InformationManager.AddItem(parentItem, legacyItemId, legacyItemType);
            }
            return item;
        }

        IPackage GetPackageWithIdFromPackageTable(int packageId, DataTable packageTable)
        {
            IPackage package = null;
            DataRow[] packageRows = packageTable.Select("PackageID = " + packageId);
            if (packageRows.Length == 1)
            {
                string pgName = packageRows[0]["PackageGroup"] as string;
                string pName = packageRows[0]["PackageName"] as string;
                string vLabel = packageRows[0]["VersionLabel"] as string;

                if (!string.IsNullOrEmpty(vLabel))
                {
                    package = dataBlob.GetPackage(pgName, pName, vLabel);
                }
                else
                {
                    package = dataBlob.GetPackage(pgName, pName);
                }
            }
            return package;
        }

        IInformationItem GetRelatedAncestorJobInfoItem()
        {
            if (RelatedInformationItem == null)
            {
                return null;
            }
            
            IInformationItem jobItem;
            if (RelatedInformationItem.ItemType.Name == "Job")
            {
                jobItem = RelatedInformationItem;
            }
            else
            {
                jobItem = RelatedInformationItem.FindAncestorOfType("Job");
            }
            return jobItem;
        }

        bool InitialiseInformationItemTypes()
        {
            if(InformationManager == null)
            {
                throw new Exception("InformationManager property should be set before initialising.");
            }

            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("25083108-E486-4A85-9786-61DD2D5BBB25"),"LegacyBlobData");
            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("54FCC2E0-F324-4AFF-94A2-953223AA3396"),"LegacyBlobDataPackageGroup");
            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("A1138F0B-804D-4390-962F-83F4BFD5F08C"),"LegacyBlobDataPackage");
            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("C8A951FC-3D34-4790-8E99-0011012EFDF2"),"LegacyBlobDataPackageVersion");
            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("BF5804EE-2798-49E8-9DA8-348B3111E189"),"LegacyOrderDefinition");
            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("80FBC2C7-D12A-4D36-A65E-8DC916A9127F"),"LegacyBlobOwners");
            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("ADB576B8-2759-4F94-81C3-5912DA2B2E2B"),"LegacyBlobOwner");
            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("A6E67079-0C51-48D2-86E5-DDBF838F62AC"),"LegacyContent");
            // New item for having multiple orders
            InformationManager.InformationTypeProvider.AddInformationItemType
                (new Guid("5BC77AA0-8EA5-4C0C-9DB2-99293EF851D1"), "Order");
            return true;
        }

        bool InitialiseOrderId()
        {
            // This should only run if OrderID has never been explicitly set
            if(!orderIdSetExplicitly && RelatedInformationItem != null)
            {
                IInformationItem jobItem = GetRelatedAncestorJobInfoItem();
                if(jobItem != null)
                {
                    //  Get the the first item in the orders list
                    IList<IInformationItem> orderSetList = jobItem.FindMatchingItems(null,"Order", false);
                    if(orderSetList != null && orderSetList.Count > 0)
                    {
                        int orderSetId;
                        if(Int32.TryParse(orderSetList[0].ID, out orderSetId))
                        {
                            //  We found something that looks like an Id
                            orderId = orderSetId;
                        }
                    }
                }
            }

            return true;
        }

        #region Event Firing
        /// <summary>
        /// Raises the <see cref="JobDataChangeProposed"/> event.
        /// </summary>
        /// <param name="dataChangedEventArgs">Data parameters associated with the event.</param>
        void OnJobDataChangeProposed(DataChangedEventArgs dataChangedEventArgs)
        {
            DataChangedEventHandler handler = JobDataChangeProposed;
            if (handler != null)
            {
                handler(this,dataChangedEventArgs);
            }
        }

        /// <summary>
        /// Raises the <see cref="JobDataChanged"/> event.
        /// </summary>
        /// <param name="dataChangedEventArgs">Data parameters associated with the event.</param>
        void OnJobDataChanged(DataChangedEventArgs dataChangedEventArgs)
        {
            DataChangedEventHandler handler = JobDataChanged;
            if (handler != null)
            {
                handler(this,dataChangedEventArgs);
            }
        }

        /// <summary>
        /// Raises the <see cref="StateDataChangeProposed"/> event.
        /// </summary>
        /// <param name="dataChangedEventArgs">Data parameters associated with the event.</param>
        void OnStateDataChangeProposed(DataChangedEventArgs dataChangedEventArgs)
        {
            DataChangedEventHandler handler = StateDataChangeProposed;
            if (handler != null)
            {
                handler(this,dataChangedEventArgs);
            }
        }

        /// <summary>
        /// Raises the <see cref="StateDataChanged"/> event.
        /// </summary>
        /// <param name="dataChangedEventArgs">Data parameters associated with the event.</param>
        void OnStateDataChanged(DataChangedEventArgs dataChangedEventArgs)
        {
            DataChangedEventHandler handler = StateDataChanged;
            if (handler != null)
            {
                handler(this,dataChangedEventArgs);
            }
        }
        #endregion

        void SetParentAddressFromInformationItem(IInformationItem addressItem,ParentDataLevel parentDataLevel)
        {
            // Set the address components
            string address = addressItem.GetValueAsString("AddressLine1","");
            string address2 = addressItem.GetValueAsString("AddressLine2","");

            // Only set the value if the address is not empty
            if (!string.IsNullOrEmpty(address) && !string.IsNullOrEmpty(address2))
            {
                SetParentAddressValue("Address",parentDataLevel,address + ", " + address2);
            }
            else if (!string.IsNullOrEmpty(address))
            {
                SetParentAddressValue("Address",parentDataLevel,address);
            }
            else if (!string.IsNullOrEmpty(address2))
            {
                SetParentAddressValue("Address",parentDataLevel,address2);
            }

            SetParentAddressValue("City",parentDataLevel,addressItem.GetValueAsString("City",""));
            SetParentAddressValue("StateCounty",parentDataLevel,addressItem.GetValueAsString("StateCounty",""));
            SetParentAddressValue("PostCode",parentDataLevel,addressItem.GetValueAsString("PostcodeZIP",""));

            // The Country property is read if no CountryID is set
            SetParentAddressValue("Country",parentDataLevel,addressItem.GetValueAsString("CountryID",addressItem.GetValueAsString("Country","")));

            // Combine the phone numbers
            List<KeyValuePair<string, string>> phoneNumbers = new List<KeyValuePair<string, string>>();
            string phone1 = addressItem.GetValueAsString("PhoneBusiness","");
            phoneNumbers.Add(new KeyValuePair<string, string>("", phone1));
            string phone2 = addressItem.GetValueAsString("PhonePrivate", "");
            phoneNumbers.Add(new KeyValuePair<string, string>("", phone2));
            string phone3 = addressItem.GetValueAsString("Phone1", "");
            string descpiption3 = addressItem.GetValueAsString("Phone1Description", "");
            phoneNumbers.Add(new KeyValuePair<string, string>(descpiption3, phone3));
            string phone4 = addressItem.GetValueAsString("Phone2", "");
            string descpiption4 = addressItem.GetValueAsString("Phone2Description", "");
            phoneNumbers.Add(new KeyValuePair<string, string>(descpiption4, phone4));
            string phone5 = addressItem.GetValueAsString("Phone3", "");
            string descpiption5 = addressItem.GetValueAsString("Phone3Description", "");
            phoneNumbers.Add(new KeyValuePair<string, string>(descpiption5, phone5));
            string phone6 = addressItem.GetValueAsString("Phone4", "");
            string descpiption6 = addressItem.GetValueAsString("Phone4Description", "");
            phoneNumbers.Add(new KeyValuePair<string, string>(descpiption6, phone6));

            string phones = ConcatenatePhoneNumbers(phoneNumbers);
            SetParentAddressValue("Phone", parentDataLevel, phones);
            
            SetParentAddressValue("Mobile",parentDataLevel,addressItem.GetValueAsString("PhoneMobile",""));
            SetParentAddressValue("Fax",parentDataLevel,addressItem.GetValueAsString("PhoneFax",""));

            SetParentAddressValue("Email",parentDataLevel,addressItem.GetValueAsString("Email",""));
            SetParentAddressValue("ContactName", parentDataLevel, addressItem.GetValueAsString("ContactName", ""));
        }

        void SetParentOrderAddressFromInformationItem(IInformationItem addressItem,ParentDataLevel parentDataLevel,int orderID)
        {
            // Set the address components
            string address = addressItem.GetValueAsString("AddressLine1","");
            string address2 = addressItem.GetValueAsString("AddressLine2","");

            // Only set the value if the address is not empty
            if (!string.IsNullOrEmpty(address) && !string.IsNullOrEmpty(address2))
            {
                SetParentAddressValue("Address",parentDataLevel,orderID,address + ", " + address2);
            }
            else if (!string.IsNullOrEmpty(address))
            {
                SetParentAddressValue("Address",parentDataLevel,orderID,address);
            }
            else if (!string.IsNullOrEmpty(address2))
            {
                SetParentAddressValue("Address",parentDataLevel,orderID,address2);
            }

            SetParentAddressValue("City",parentDataLevel,orderID,addressItem.GetValueAsString("City",""));
            SetParentAddressValue("StateCounty",parentDataLevel,orderID,addressItem.GetValueAsString("StateCounty",""));
            SetParentAddressValue("PostCode",parentDataLevel,orderID,addressItem.GetValueAsString("PostcodeZIP",""));
            SetParentAddressValue("Country",parentDataLevel,orderID,addressItem.GetValueAsString("CountryID",addressItem.GetValueAsString("Country","")));
            
            SetParentAddressValue("ContactName", parentDataLevel, orderID, addressItem.GetValueAsString("ContactName", ""));

            string phoneBusiness = addressItem.GetValueAsString("PhoneBusiness", "");
            string phonePrivate = addressItem.GetValueAsString("PhonePrivate", "");
            string phone;
            if (!string.IsNullOrEmpty(phoneBusiness))
            {
                if (!string.IsNullOrEmpty(phonePrivate))
                {
                    phone = phoneBusiness + " / " + phonePrivate;
                }
                else
                {
                    phone = phoneBusiness;
                }
            }
            else
            {
                phone = phonePrivate;
            }
            SetParentAddressValue("Phone", parentDataLevel, orderID, phone);               

            SetParentAddressValue("Mobile",parentDataLevel,orderID,addressItem.GetValueAsString("PhoneMobile",""));
            SetParentAddressValue("Fax",parentDataLevel,orderID,addressItem.GetValueAsString("PhoneFax",""));

            SetParentAddressValue("Email",parentDataLevel,orderID,addressItem.GetValueAsString("Email",""));
        }

        /// <summary>
        /// Update the Order item of the job to match the passed Data Blob <c>Order</c> properties
        /// </summary>
        void UpdateDs6OrderDefinition(IDataBlobOrderSection orderSection,DataTable orderData,DataTable orderPackageTable)
        {
            DateTime DateSent = (DateTime)dataBlob.GetParentOrderValue("DateSent",orderSection.OrderID,DateTime.MinValue);
            DateTime DateClosed = (DateTime)dataBlob.GetParentOrderValue("DateClosed",orderSection.OrderID,DateTime.MinValue);
            DateTime ToolpathDate = (DateTime)dataBlob.GetParentOrderValue("ToolpathDate",orderSection.OrderID,DateTime.MinValue);
            string OrderCustomerRef = dataBlob.GetParentOrderValue("CustomerOrderRef",orderSection.OrderID,orderSection.OrderRef) as string;

            IInformationItem jobItem = GetRelatedAncestorJobInfoItem();
            if(jobItem != null)
            {
                IInformationItem orderItem = GetOrCreateLegacyBlobDataItem(jobItem, orderSection.OrderID.ToString(CultureInfo.InvariantCulture), "Order");
                orderItem.SetValue("OrderCreationDate", orderSection.OrderDate);
                orderItem.SetValue("DateSent", DateSent);
                orderItem.SetValue("DateClosed", DateClosed);
                orderItem.SetValue("ManufactureDate", ToolpathDate);
                orderItem.SetValue("Reference", OrderCustomerRef);
                
                IInformationItem appStateItem = InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);
                if(appStateItem != null)
                {
                    appStateItem.SetValue("OrderImportGUID", orderItem.Guid);
                }
            }
        }

        bool UpdateFromInformationManagerJobData()
        {
            IInformationItem legacyDataItem = RelatedInformationItem.GetItem("LegacyJobData","LegacyBlobData", false);
            if (legacyDataItem == null)
            {
                NewJob = true;
            }
            else
            {
                legacyDataItem.EnsurePropertiesArePopulated();

                foreach (IItemProperty property in legacyDataItem.Properties.Values)
                {
                    string propertyKey = property.Name;
                    object propertyValue = property.Value;
                    bool setValue = true;

                    string modKey = propertyKey.Replace("SERIALISED_BY_PROXY_","");
                    if (propertyKey.StartsWith("SERIALISED_BY_PROXY_") && dataBlob.JobValueExists(modKey))
                        setValue = false;

                    propertyValue = DeserialiseIfNecessary(ref propertyKey,propertyValue);
                    try
                    {
                        if (setValue)
                        {
                            dataBlob.SetJobValue(propertyKey,propertyValue,
                                Category.Object,"DataBlobProxy");
                        }
                    }
                    catch (NullReferenceException) //null parameter exceptions
                    {
                        if (propertyValue == null)
                        {
                            // assume that we're trying to update an object that is gone.                             
                            DeleteJobValue(propertyKey);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                foreach (IInformationItem propertyGroupItem in legacyDataItem.FindMatchingItems(null,"LegacyBlobDataPackageGroup", false))
                {
                    propertyGroupItem.EnsurePropertiesArePopulated();

                    foreach (IInformationItem propertyItem in propertyGroupItem.FindMatchingItems(null,"LegacyBlobDataPackage", false))
                    {
                        propertyItem.EnsurePropertiesArePopulated();                        
                        foreach (IItemProperty property in propertyItem.Properties.Values)
                        {
                            string propertyKey = property.Name;
                            object propertyValue = property.Value;

                            propertyValue = DeserialiseIfNecessary(ref propertyKey,propertyValue);
                            try
                            {
                                // default version label
                                dataBlob.SetJobValue(
                                    propertyKey,
                                    propertyValue,
                                    Category.Object,"DataBlobProxy",
                                    propertyGroupItem.ID,
                                    propertyItem.ID);
                            }
                            catch (NullReferenceException) //null parameter exceptions
                            {
                                // assume that we're trying to update an object that is gone.   
                                if (propertyValue == null)
                                    DeleteJobValue(propertyKey,GetPackage(propertyGroupItem.ID,propertyItem.ID));
                                else
                                {
                                    throw;
                                }
                            }
                        }

                        foreach (IInformationItem propertyVersionItem in propertyItem.FindMatchingItems(null,"LegacyBlobDataPackageVersion", false))
                        {
                            propertyVersionItem.EnsurePropertiesArePopulated();

                            foreach (IItemProperty property in propertyVersionItem.Properties.Values)
                            {
                                string propertyKey = property.Name;
                                object propertyValue = property.Value;

                                propertyValue = DeserialiseIfNecessary(ref propertyKey,propertyValue);
                                IPackage package = dataBlob.GetPackage(propertyGroupItem.ID,propertyItem.ID,propertyVersionItem.ID);
                                dataBlob.SetJobValue(
                                    propertyKey,
                                    propertyValue,
                                    Category.Object,"DataBlobProxy",package);
                            }
                        }
                    }
                }
            }
            return true;
        }

        bool UpdateFromInformationManagerOrderData()
        {
            foreach (IInformationItem orderParentItem in RelatedInformationItem.FindMatchingItems(null,"LegacyOrderDefinition", false))
            {
                orderParentItem.EnsurePropertiesArePopulated();

                // Update Order Properties
                string refer = orderParentItem.GetValueAsString("OrderRef","");
                DateTime creation = (DateTime)orderParentItem.GetValue("OrderCreationDate", DateTime.MinValue);
                DateTime sent = (DateTime)orderParentItem.GetValue("DateSent",DateTime.MinValue);
                DateTime closed = (DateTime)orderParentItem.GetValue("DateClosed",DateTime.MinValue);
                DateTime required = (DateTime)orderParentItem.GetValue("DateRequired",DateTime.MinValue);
                DateTime promised = (DateTime)orderParentItem.GetValue("PromisedDate",DateTime.MinValue);
                DateTime manuf = (DateTime)orderParentItem.GetValue("ManufactureDate",DateTime.MinValue);
                Guid orderGuid = (Guid)orderParentItem.GetValue("OrderGUID",Guid.Empty);

                // Add the order section if it doesn't already exist
                IDataBlobOrderSection orderSection = dataBlob.GetOrderSection(OrderID);
                if (orderSection == null)
                {
                    orderSection = dataBlob.CreateOrder(OrderID);
                }

                orderSection.OrderRef = refer;
                orderSection.OrderDate = creation;

                dataBlob.SetParentOrderValue("DateSent",OrderID,sent);
                dataBlob.SetParentOrderValue("DateClosed",OrderID,closed);

                if (required == DateTime.MinValue)
                {
                    dataBlob.SetParentOrderValue("DateRequired",OrderID,legacyMinDate);
                }
                else
                {
                    dataBlob.SetParentOrderValue("DateRequired",OrderID,required);
                }

                dataBlob.SetParentOrderValue("ToolpathDate",OrderID,manuf);
                dataBlob.SetParentOrderValue("DateToBeDispached",OrderID,promised);
                dataBlob.SetParentOrderValue("OrderGUID",OrderID,orderGuid.ToString());
                dataBlob.SetParentOrderValue("JobID",OrderID,99);

                // Imports the order data normally
                IInformationItem orderItem = orderParentItem.GetItem("LegacyOrderData","LegacyBlobData", false);
                if (orderItem != null)
                {
                    orderItem.EnsurePropertiesArePopulated();
                    foreach (IItemProperty property in orderItem.Properties.Values)
                    {
                        string propertyKey = property.Name;
                        object propertyValue = property.Value;

                        propertyValue = DeserialiseIfNecessary(ref propertyKey,propertyValue);
                        dataBlob.SetOrderValue(propertyKey,OrderID,propertyValue);
                    }

                    foreach (IInformationItem propertyGroupItem in orderItem.FindMatchingItems(null,"LegacyBlobDataPackageGroup", false))
                    {
                        propertyGroupItem.EnsurePropertiesArePopulated();

                        foreach (IInformationItem propertyItem in propertyGroupItem.FindMatchingItems(null,"LegacyBlobDataPackage", false))
                        {
                            propertyItem.EnsurePropertiesArePopulated();
                            foreach (IItemProperty property in propertyItem.Properties.Values)
                            {
                                string propertyKey = property.Name;
                                object propertyValue = property.Value;

                                propertyValue = DeserialiseIfNecessary(ref propertyKey,propertyValue);
                                
                                IPackage package = dataBlob.GetPackage(propertyGroupItem.ID, propertyItem.ID);
                                dataBlob.SetOrderValue(propertyKey,OrderID,propertyValue,package);
                            }

                            propertyItem.EnsurePropertiesArePopulated();
                            foreach (IInformationItem propertyVersionItem in propertyItem.FindMatchingItems(null,"LegacyBlobDataPackageVersion", false))
                            {
                                propertyVersionItem.EnsurePropertiesArePopulated();
                                foreach (IItemProperty property in propertyVersionItem.Properties.Values)
                                {
                                    string propertyKey = property.Name;
                                    object propertyValue = property.Value;

                                    propertyValue = DeserialiseIfNecessary(ref propertyKey,propertyValue);

                                    IPackage package = dataBlob.GetPackage(propertyGroupItem.ID, propertyItem.ID, propertyVersionItem.ID);
                                    dataBlob.SetOrderValue(propertyKey,OrderID,propertyValue,package);
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Update the IM with the Blob owners
        /// </summary>
        bool UpdateInformationManagerBlobOwners()
        {
            if (RelatedInformationItem == null)
            {
                throw new Exception("Job Information Item not specified for Data Blob Proxy");
            }

            IInformationItem blobOwners = GetOrCreateLegacyBlobDataItem(RelatedInformationItem, "LegacyBlobOwners", "LegacyBlobOwners");
            var touchedOwners = new HashSet<Guid>();
            foreach (DataBlobOwner owner in dataBlob.GetOwnersList())
            {
                IInformationItem item = blobOwners.GetItem(owner.Name, "LegacyBlobOwner", false);
                IInformationItem writeableItem;
                if (item == null)
                {
                    writeableItem = InformationManager.AddItem(blobOwners,owner.Name,"LegacyBlobOwner");
                }
                else
                {
                    writeableItem = item;
                }
                
                writeableItem.SetValue("EditorName",owner.Name);
                writeableItem.SetValue("EditorGUID",owner.GUID);
                writeableItem.SetValue("EditorVersion",owner.Version);
                touchedOwners.Add(writeableItem.Guid);
            }

            // Remove the Editor references from the IM which are no longer 'alive'
            foreach(IInformationItem item in blobOwners.FindMatchingItems(null,"LegacyBlobOwner"))
            {
                if(!touchedOwners.Contains(item.Guid))
                {
                    blobOwners.DeleteItem(item.Guid,false);
                }
            }
            return true;
        }

        /// <summary>
        /// Update the IM with any JOB DataBlob changes
        /// </summary>
        bool UpdateInformationManagerJobData()
        {
            DataSet ds = dataBlob.GetJobDataSet();
            if (RelatedInformationItem == null)
            {
                throw new Exception("Job Information Item not specified for Data Blob Proxy");
            }

            DataTable propertyTable = ds.Tables["BlobDataTable"];
            DataTable packageTable = ds.Tables["BlobPackageTable"];
            IInformationItem legacyDataItem = GetOrCreateLegacyBlobDataItem(RelatedInformationItem, "LegacyJobData", "LegacyBlobData");

            foreach (DataRow row in propertyTable.Rows)
            {
                string key;
                object value = null;
                bool serialize = false;
                int packageId;

                if (row.RowState == DataRowState.Deleted)
                {
                    key = row["Key", DataRowVersion.Original] as string;
                    packageId = (int)row["PackageID", DataRowVersion.Original];
                }
                else
                {
                    key = row["Key"] as string;
                    value = row["Value"];
                    packageId = (int)row["PackageID"];
                    serialize = (bool)row["IsSerialised"];
                }

                if (serialize)
                {
                    key = "SERIALISED_BY_PROXY_" + key;
                }

                if (packageId > -1)
                {
                    IPackage package = GetPackageWithIdFromPackageTable(packageId, packageTable);
                    if (package != null)
                    {
                        IInformationItem packageGroup = GetOrCreateLegacyBlobDataItem(legacyDataItem, package.PackageGroupName,"LegacyBlobDataPackageGroup");
                        IInformationItem packageDefinition = GetOrCreateLegacyBlobDataItem(packageGroup, package.PackageName, "LegacyBlobDataPackage");

                        if (!string.IsNullOrEmpty(package.VersionLabel))
                        {
                            IInformationItem versionItem = GetOrCreateLegacyBlobDataItem(packageDefinition, package.VersionLabel, "LegacyBlobDataPackageVersion");
                            versionItem.SetValue(key, value);
                        }
                        else
                        {
                            packageDefinition.SetValue(key, value);
                        }
                    }
                }
                else
                {
                    bool skipProperty = false;
                    if (serialize)
                    {
                        // -- if we're serialised, check if we have a de-serialised value, if so, don't store this one since it's outdated.
                        string keyName = key.Replace("SERIALISED_BY_PROXY_", "");
                        if (legacyDataItem.Properties.ContainsKey(keyName))
                        {
                            skipProperty = true;
                        }
                    }

                    if (!skipProperty)
                    {
                        legacyDataItem.SetValue(key, value);
                    }
                }
            }
            
            // Check the IM for any packages that were deleted in the blob or other editors and clean them out..
            DeleteRemovedPackages(packageTable,legacyDataItem);

            return true;
        }

        /// <summary>
        /// Update the IM with the order sections of the Blob
        /// </summary>
        bool UpdateInformationManagerOrderData(bool suppressDs6OrderUpdate = false)
        {
            if (RelatedInformationItem == null)
            {
                throw new Exception("Job Information Item not specified for Data Blob Proxy");
            }

            foreach (IDataBlobOrderSection orderSection in dataBlob.GetAllOrderSections())
            {
                DataSet orderDs = dataBlob.GetOrderDataSet(orderSection.OrderID);
                DataTable orderTable = orderDs.Tables["BlobDataTable"];
                DataTable orderPackageTable = orderDs.Tables["BlobPackageTable"];

                // Legacy Blob Data Items
                UpdateLegacyOrderDefinition(orderSection, orderTable, orderPackageTable);

                // New Order Section item structure
                if (!suppressDs6OrderUpdate)
                {
                    UpdateDs6OrderDefinition(orderSection, orderTable, orderPackageTable);
                }
            }

            return true;
        }

        /// <summary>
        /// Update the IM with any proxy changes to the Parent data
        /// </summary>
        bool UpdateInformationManagerParentCompanyData(IInformationItem companyItem)
        {
            // I think only the businessUnitId makes sense here, since the rest will be generated from the IM tree itself

            if (companyItem != null)
                companyItem.SetValue("LegacyBusinessUnitID",GetParentValue(ParentDataLevel.Company,"BusinessUnitID",
                    companyItem.GetValueAsString("BusinessUnitID")));
            return true;
        }

        /// <summary>
        /// Update the IM with any proxy changes to the Parent data
        /// </summary>
        bool UpdateInformationManagerParentData()
        {
            bool success = true;
            //update job level
            IInformationItem itemToEdit = RelatedInformationItem;
            if (itemToEdit != null)
            {
                IInformationItem jobItem;
                if (itemToEdit.ItemType.Name == "Job")
                {
                    jobItem = itemToEdit;
                }
                else
                {
                    jobItem = itemToEdit.FindAncestorOfType("Job");
                }

                IInformationItem patientItem;
                if (itemToEdit.ItemType.Name == "Patient")
                {
                    patientItem = itemToEdit;
                }
                else
                {
                    patientItem = itemToEdit.FindAncestorOfType("Patient");
                }
                
                success &= UpdateInformationManagerParentJobData(jobItem);
                success &= UpdateInformationManagerParentPatientData(patientItem);
                success &= UpdateInformationManagerParentCompanyData(itemToEdit.ItemType.Name == "Company" ? itemToEdit : itemToEdit.FindAncestorOfType("Company"));
            }
            return success;
        }

        bool UpdateInformationManagerParentJobData(IInformationItem jobItem)
        {
            if (jobItem != null)
            {
                jobItem.ID = GetParentValue(ParentDataLevel.Job, "CustomersJobRef", jobItem.ID) as string;
                jobItem.SetValue("LegacyDeliverables",GetParentValue(ParentDataLevel.Job,"Deliverables",0));
                jobItem.SetValue("LegacyJobType",GetParentValue(ParentDataLevel.Job,"JobType", ""));
                
                if (!String.IsNullOrEmpty(GetItemProperty(jobItem, "FileType")))
                {
                    // don't store a blank value - only store if there's an existing non-empty value here
                    jobItem.SetValue("FileType", GetParentValue(ParentDataLevel.Job, "FileType", ""));
                }

                if (jobItem.Properties.ContainsKey("ImportDate") && jobItem.GetValue("ImportDate") == null)
                {
                    jobItem.SetValue("ImportDate", GetParentValue(ParentDataLevel.Job, "ImportDate", DateTime.MinValue));
                }
            }
            
            return true;
        }

        private static string GetItemProperty(IInformationItem jobItem, string propertyName)
        {
            var fileType = string.Empty;
            if (jobItem.Properties.ContainsKey(propertyName) && jobItem.Properties[propertyName].Value != null)
            {
                fileType = jobItem.Properties[propertyName].Value.ToString();
            }
            return fileType;
        }

        bool UpdateInformationManagerParentPatientData(IInformationItem patientItem)
        {
            if(patientItem != null && !(bool) GetStateValue("DummyPatient", false))
            {
                patientItem.SetValue("LastName", GetParentValue(ParentDataLevel.Patient, "LastName", patientItem.GetValueAsString("LastName")));
                patientItem.SetValue("FirstName", GetParentValue(ParentDataLevel.Patient, "FirstName", patientItem.GetValueAsString("FirstName")));
            }
            
            return true;
        }

        /// <summary>
        /// Update the legacy order definition to match the passed Data Blob <c>Order</c> properties
        /// </summary>
        void UpdateLegacyOrderDefinition(IDataBlobOrderSection orderSection,DataTable orderData,DataTable orderPackageTable)
        {
            IInformationItem legacyOrderItem = GetOrCreateLegacyBlobDataItem(RelatedInformationItem, orderSection.OrderID.ToString(CultureInfo.InvariantCulture), "LegacyOrderDefinition");

            // Update Order Properties
            legacyOrderItem.SetValue("OrderID", orderSection.OrderID);
            legacyOrderItem.SetValue("OrderRef", orderSection.OrderRef);
            legacyOrderItem.SetValue("OrderCreationDate", orderSection.OrderDate);
            
            DateTime DateSent = (DateTime)dataBlob.GetParentOrderValue("DateSent",orderSection.OrderID,DateTime.MinValue);
            DateTime DateRequired = (DateTime)dataBlob.GetParentOrderValue("DateRequired",orderSection.OrderID,DateTime.MinValue);
            DateTime DateClosed = (DateTime)dataBlob.GetParentOrderValue("DateClosed",orderSection.OrderID,DateTime.MinValue);

            legacyOrderItem.SetValue("DateSent", DateSent);
            legacyOrderItem.SetValue("DateClosed", DateClosed);

            if (DateRequired == legacyMinDate)
            {
                legacyOrderItem.SetValue("DateRequired",DateTime.MinValue);
            }
            else
            {
                legacyOrderItem.SetValue("DateRequired",DateRequired);
            }

            // Set the order GUID
            string val = dataBlob.GetParentOrderValue("OrderGUID", orderSection.OrderID, null) as string;
            if (val != null)
            {
                Guid x;
                Guid.TryParse(val, out x);
                legacyOrderItem.SetValue("OrderGUID", x);
            }

            // Update the order details to be imported as normal
            IInformationItem legacyOrderDataItem = GetOrCreateLegacyBlobDataItem(legacyOrderItem, "LegacyOrderData", "LegacyBlobData");
            foreach (DataRow row in orderData.Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    string key = row["Key"] as string;
                    object value = row["Value"];

                    if ((bool)row["IsSerialised"])
                    {
                        key = "SERIALISED_BY_PROXY_" + key;
                    }

                    int packageId = (int)row["PackageID"];

                    if (packageId > -1)
                    {
                        IPackage package = GetPackageWithIdFromPackageTable(packageId, orderPackageTable);
                        if (package != null)
                        {
                            IInformationItem packageGroup = GetOrCreateLegacyBlobDataItem(legacyOrderDataItem, package.PackageGroupName, "LegacyBlobDataPackageGroup");
                            IInformationItem packageDefinition = GetOrCreateLegacyBlobDataItem(packageGroup, package.PackageName, "LegacyBlobDataPackage");
                           
                            if (!string.IsNullOrEmpty(package.VersionLabel))
                            {
                                IInformationItem versionItem = GetOrCreateLegacyBlobDataItem(packageDefinition, package.VersionLabel, "LegacyBlobDataPackageVersion");
                                versionItem.SetValue(key, value);
                            }
                            else
                            {
                                packageDefinition.SetValue(key, value);
                            }
                        }
                    }
                    else
                    {
                        legacyOrderDataItem.SetValue(key, value);
                    }
                }
            }
        }

        void UpdateParentFromInformationManagerCompanyData()
        {
            IInformationItem companyItem;
            if (RelatedInformationItem.ItemType.Name == "Company")
            {
                companyItem = RelatedInformationItem;
            }
            else
            {
                companyItem = RelatedInformationItem.FindAncestorOfType("Company");
            }

            if(companyItem != null)
            {
                SetParentValue(ParentDataLevel.Company,"CompanyName",companyItem.GetValueAsString("Name"));
                SetParentValue(ParentDataLevel.Company,"CustomerNumber",companyItem.ID);
                SetParentValue(ParentDataLevel.Company,"CompanyGUID",companyItem.Guid);

                SetParentValue(ParentDataLevel.Company,"BusinessUnitID",companyItem.GetValueAsString("LegacyBusinessUnitID"));

                IInformationItem addressItem = companyItem.GetItem("CompanyAddress","Address", false);
                if (addressItem != null)
                {
                    SetParentAddressFromInformationItem(addressItem,ParentDataLevel.Company);
                    SetParentValue(ParentDataLevel.Company,"CountryID", addressItem.GetValueAsString("CountryID", addressItem.GetValueAsString("Country", "")));
                    SetParentAddressValue("Email", ParentDataLevel.Company, companyItem.GetValueAsString("Email", ""));
                }
            }
        }

        bool UpdateParentFromInformationManagerData()
        {
            if (RelatedInformationItem != null)
            {
                UpdateParentFromInformationManagerJobData();
                UpdateParentFromInformationManagerOrderData();
                UpdateParentFromInformationManagerPatientData();
                UpdateParentFromInformationManagerCompanyData();
            }
            return true;
        }

        void UpdateParentFromInformationManagerJobData()
        {
            IInformationItem jobItem;
            if (HideJobsLevel == true)
            {
                if (RelatedInformationItem.ItemType.Name == "Device")
                {
                    jobItem = RelatedInformationItem;
                }
                else
                {
                    jobItem = RelatedInformationItem.FindAncestorOfType("Device");
                }
            }
            else
            {
                if (RelatedInformationItem.ItemType.Name == "Job")
                {
                    jobItem = RelatedInformationItem;
                }
                else
                {
                    jobItem = RelatedInformationItem.FindAncestorOfType("Job");
                }
            }

            if (jobItem != null)
            {
                SetParentValue(ParentDataLevel.Job, "CustomersJobRef", jobItem.ID);
                if (jobItem.Properties.ContainsKey("FileType"))
                {
                    SetParentValue(ParentDataLevel.Job, "FileType", jobItem.Properties["FileType"].Value);
                }

                if (jobItem.Properties.ContainsKey("ImportDate"))
                {
                    SetParentValue(ParentDataLevel.Job, "ImportDate", jobItem.Properties["ImportDate"].Value);
                }

                object dateCreated = null;
                IInformationItem metadataItem = jobItem.GetItem("Metadata", "Metadata", false);
                if (metadataItem != null)
                {
                    if (CurrentEdition() == ImportDateEdition)
                    {
                        dateCreated = metadataItem.GetValue("DateImported");
                        if(dateCreated == null)
                        {
                            dateCreated = metadataItem.GetValue("DateCreated");
                            if(dateCreated == null)
                            {
                                dateCreated = jobItem.GetValue("InitialCreationDate");
                            }
                        }
                    }
                    else
                    {
                        dateCreated = metadataItem.GetValue("DateCreated");
                    }
                }

                if (dateCreated != null)
                {
                    SetParentValue(ParentDataLevel.Job, "DateCreated", dateCreated);
                }
            }

            if (RelatedInformationItem.ItemType.Name == "Job")
            {
                jobItem = RelatedInformationItem;
            }
            else
            {
                jobItem = RelatedInformationItem.FindAncestorOfType("Job");
            }

            if (jobItem != null)
            {
                SetParentValue(ParentDataLevel.Job, "Deliverables", jobItem.GetValueAsInt("LegacyDeliverables", 0));
                SetParentValue(ParentDataLevel.Job, "JobType", jobItem.GetValueAsString("LegacyJobType", ""));
            }
        }

        void UpdateParentFromInformationManagerOrderData()
        {
            IInformationItem jobItem = GetRelatedAncestorJobInfoItem();
            if (jobItem != null)
            {
                IList<IInformationItem> orderSetList = jobItem.FindMatchingItems(null,"Order", false);
                if (orderSetList != null && orderSetList.Count > 0)
                {
                    IInformationItem orderItem = orderSetList[0];

                    DateTime forwarded = orderItem.GetValueAsDateTime("DateForwarded",DateTime.MinValue);
                    if (forwarded > DateTime.MinValue)
                    {
                        SetParentOrderValue("DateForwarded",OrderID,forwarded);
                    }

                    string forwardingPersonEmail = orderItem.GetValueAsString("ForwardingContactPersonEmail",null);
                    if (!string.IsNullOrEmpty(forwardingPersonEmail))
                    {
                        SetParentOrderValue("ForwardingContactPersonEmail",OrderID,forwardingPersonEmail);
                    }

                    DateTime sent = orderItem.GetValueAsDateTime("DateSent",DateTime.MinValue);
                    if (sent > DateTime.MinValue)
                    {
                        SetParentOrderValue("DateSent",OrderID,sent);
                        SetParentOrderValue("orderGUID",OrderID,orderItem.Guid);
                    }

                    DateTime delivery = orderItem.GetValueAsDateTime("PromisedDate",DateTime.MinValue);
                    if (delivery > DateTime.MinValue)
                    {
                        SetParentOrderValue("DateToBeDispached",OrderID,delivery);
                    }
                    
                    DateTime manuf = orderItem.GetValueAsDateTime("ManufactureDate",DateTime.MinValue);
                    if (manuf > DateTime.MinValue)
                    {
                        SetParentOrderValue("ToolPathDate",OrderID,manuf);
                    }
                    
                    DateTime required = DateTime.MinValue;
                    try
                    {
                        required = orderItem.GetValueAsDateTime("ShippingDate",DateTime.MinValue);
                    }
                    catch (FormatException)
                    {
                        // the value may be stored as a string that does not convert to a valid date, so parse it here
                        DateTime t;
                        if (DateTime.TryParse(orderItem.GetValueAsString("ShippingDate", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
                        {
                            required = t;
                        }
                    }
                    if (required == DateTime.MinValue)
                    {
                        SetParentOrderValue("DateRequired",OrderID,legacyMinDate);
                    }
                    else
                    {
                        SetParentOrderValue("DateRequired",OrderID,required);
                    }
                    
                    SetParentOrderAddressFromInformationItem(orderItem,ParentDataLevel.Order,OrderID);

                    string orderRef = orderItem.GetValueAsString("Reference",GetParentOrderValue("CustomerOrderRef",OrderID) as string);
                    SetParentOrderValue("CustomerOrderRef",OrderID,orderRef);
                    SetParentOrderValue("OrderNote", OrderID, orderItem.GetValueAsString("OrderNote",GetParentOrderValue("OrderNote", OrderID) as string));
                    SetParentOrderValue("PartDelivery", OrderID, !orderItem.GetValueAsBool("CompleteDelivery", false));
                    var order = GetOrderSection(OrderID);
                    if (order != null)
                    {
                        order.OrderRef = orderRef;
                    }
                }
            }
        }

        void UpdateParentFromInformationManagerPatientData()
        {
            IInformationItem patientItem;
            if (RelatedInformationItem.ItemType.Name == "Patient")
            {
                patientItem = RelatedInformationItem;
            }
            else
            {
                patientItem = RelatedInformationItem.FindAncestorOfType("Patient");
            }

            if (patientItem != null)
            {
                SetParentValue(ParentDataLevel.Patient, "LastName", patientItem.GetValueAsString("LastName"));
                SetParentValue(ParentDataLevel.Patient, "FirstName", patientItem.GetValueAsString("FirstName"));
                SetParentValue(ParentDataLevel.Patient, "DateOfBirth", patientItem.GetValueAsDateTime("DOB", DateTime.MinValue));
                SetParentValue(ParentDataLevel.Patient, "PatientGUID", patientItem.Guid);
                SetParentValue(ParentDataLevel.Patient, "Gender", GenderToInt(patientItem.GetValueAsString("Gender", String.Empty)));
                SetParentValue(ParentDataLevel.Patient, "InsuranceNumber", patientItem.GetValueAsString("InsuranceNumber"));

                bool isDummyItem = patientItem.GetValueAsBool("IsDummyItem", false);
                SetStateValue("DummyPatient", isDummyItem, Category.program, "UpdateFromInformationManager");

                IInformationItem addressItem = patientItem.GetItem("PatientAddress", "Address", false);
                if (addressItem != null)
                {
                    SetParentAddressFromInformationItem(addressItem,ParentDataLevel.Patient);                    
                }

            }
        }
        #endregion

        #region DataBlob event handlers
        void dataBlob_JobDataChangeProposed(object sender,DataChangedEventArgs e)
        {
            OnJobDataChangeProposed(e);
        }

        void dataBlob_JobDataChanged(object sender,DataChangedEventArgs e)
        {
            OnJobDataChanged(e);
        }

        void dataBlob_StateDataChangeProposed(object sender,DataChangedEventArgs e)
        {
            OnStateDataChangeProposed(e);
        }

        void dataBlob_StateDataChanged(object sender,DataChangedEventArgs e)
        {
            OnStateDataChanged(e);
        }
        #endregion
    }
}
