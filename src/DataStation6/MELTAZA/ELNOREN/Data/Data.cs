/*
 * Wraps rows of a SQL Server database in read-only objects for jobs, job and order property
 * values, orders, packages, patients, photos, users, technicians and version details, and provides
 * static loaders that fill them. Each loader builds a parameterized SqlCommand, runs it through
 * the adapter's QueryDT and wraps every returned DataRow. The property getters then read their
 * column from that row on each access instead of copying values out. Loaders that test
 * IsConnectionOpen return an empty collection when the connection is closed, while
 * JobDetails.LoadJobDetails opens and closes the connection itself when needed. Job and patient
 * loaders run a second pass that attaches photos from the Images table. The property-value loaders
 * first read the list of value tables from DataTypes and cache it per class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Wraps one JobIndex row held in the base class's Row. AllJobsOfPatient builds these and sets
    /// Obda and Photos on each, so instances made by other means have neither set.
    /// </summary>
    internal class DS5Job : DS5ImportBase
    {

        /// <summary>
        /// Cache for Details. It stays null until the first access, and stays null again if that
        /// load could not open a connection.
        /// </summary>
        private List<JobDetails> details;

        /// <summary>
        /// Leaves Row unset, so every column getter depends on how the base RowValue treats a
        /// missing row.
        /// </summary>
        public DS5Job() : base() { }

        public DS5Job(DataRow row)
        {
            Row = row;
        }

        /// <summary>
        /// Read from Row on every call. It is the key for both the Details lookup and the job photo
        /// query.
        /// </summary>
        public Int32 JobID { get { return RowValue<Int32>(Row, "JobID"); } }

        /// <summary>
        /// Loads lazily through JobDetails.LoadJobDetails using the base class's Da member. A null
        /// result is stored as is, so the next access tries the load again; once a list (even an
        /// empty one) is stored, the database is not read again for this instance.
        /// </summary>
        public List<JobDetails> Details
        {
            get
            {
                if (details == null)
                {
                    details = JobDetails.LoadJobDetails(Da, JobID);
                }
                return details;
            }
        }

        /// <summary>
        /// Filled by AllJobsOfPatient after all jobs are read; null for a job built any other way.
        /// </summary>
        public ObservableCollection<Photo> Photos { get; set; }

        /// <summary>
        /// Selects the Images rows whose Owner is 'JobIndex' and whose OwnerID equals the job's id.
        /// It does not open the connection: when it is closed, or QueryDT returns null, the result
        /// is an empty collection rather than null.
        /// </summary>
        private static ObservableCollection<Photo> AllPhotosForJob(DS5DataAdapter obda, DS5Job job)
        {
            ObservableCollection<Photo> photos = new ObservableCollection<Photo>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT Images.* " +
                                "FROM Images WHERE (Images.OwnerID=@JobID AND Images.Owner='JobIndex')";

            cmd.Parameters.AddWithValue("@JobID", job.JobID);

            if (obda.IsConnectionOpen())
            {
                DataTable dataTables = obda.QueryDT(cmd);
                if (dataTables != null)
                {
                    foreach (DataRow row in dataTables.Rows)
                    {
                        Photo photo = new Photo(row);
                        photos.Add(photo);
                    }
                }
            }

            return photos;
        }

        /// <summary>
        /// TrimString is applied to the text columns here, Notes and JobType, but not to FileType,
        /// Application or AppVersion, which come back exactly as stored.
        /// </summary>
        public String CustomersJobRef { get { return TrimString(RowValue<String>(Row, "CustomersJobRef")); } }

        public DateTime DateCreated { get { return RowValue<DateTime>(Row, "DateCreated"); } }

        public DateTime DateSaved { get { return RowValue<DateTime>(Row, "DateSaved"); } }

        public String JobType { get { return TrimString(RowValue<String>(Row, "JobType")); } }

        public Int32 PatientID { get { return RowValue<Int32>(Row, "PatientID"); } }

        /// <summary>
        /// Stored as text and parsed here instead of being read as a Guid. A null, empty or
        /// unparsable value such as "abc" gives Guid.Empty rather than an exception.
        /// </summary>
        public Guid JobGUID
        {
            get
            {
                Guid guid = Guid.Empty;
                String value = RowValue<String>(Row, "JobGUID");
                Guid result;
                if (!String.IsNullOrEmpty(value))
                {
                    if (Guid.TryParse(value, out result))
                    {
                        guid = result;
                    }
                }
                return guid;
            }
        }

        public String Notes { get { return TrimString(RowValue<String>(Row, "Notes")); } }

        public Int32 Deliverables { get { return RowValue<Int32>(Row, "Deliverables"); } }

        public Int32 Status { get { return RowValue<Int32>(Row, "Status"); } }

        public String FileType { get { return RowValue<String>(Row, "FileType"); } }

        public String Application { get { return RowValue<String>(Row, "Application"); } }
        public String AppVersion { get { return RowValue<String>(Row, "AppVersion"); } }


        /// <summary>
        /// Joins JobIndex to PatientDetails on PatientID and keeps jobs whose patient has the given
        /// GUID. Each job gets the adapter in Obda so its lazy members can query later. With a
        /// closed connection the job list is empty, so the photo pass below does nothing.
        /// </summary>
        public static ObservableCollection<DS5Job> AllJobsOfPatient(DS5DataAdapter obda, Guid patientGuid)
        {
            ObservableCollection<DS5Job> jobs = new ObservableCollection<DS5Job>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT JobIndex.* " +
                                "FROM JobIndex INNER JOIN PatientDetails ON JobIndex.PatientID = PatientDetails.PatientID WHERE (PatientDetails.PatientGUID = @PatientGUID)";
            // AddWithValue infers the SQL type from the Guid argument, so the parameter is sent as
            // a uniqueidentifier.
            cmd.Parameters.AddWithValue("@PatientGUID", patientGuid);

            if (obda.IsConnectionOpen())
            {
                DataTable dataTables = obda.QueryDT(cmd);
                if (dataTables != null)
                {
                    foreach (DataRow row in dataTables.Rows)
                    {
                        DS5Job job = new DS5Job(row);
                        job.Obda = obda;
                        jobs.Add(job);
                    }
                }
            }

            // Runs only after every job row has been wrapped, issuing one Images query per job;
            // three jobs therefore cost four round trips in all.
            foreach (DS5Job job in jobs)
            {
                ObservableCollection<Photo> photos = AllPhotosForJob(obda, job);
                job.Photos = photos;
            }

            return jobs;
        }

    }

    /// <summary>
    /// Wraps one property-value row: a value from one of the tables named in DataTypes, joined with
    /// its PropertyName row. Only the rows whose OrderID is -1 are loaded, unlike OrderData, which
    /// filters on a caller-given order id.
    /// </summary>
    internal class JobDetails : DS5ImportBase
    {
        /// <summary>
        /// Shared by all JobDetails for the life of the process and filled on first use. TableNames
        /// never returns null, so even an empty list is cached and DataTypes is not queried again.
        /// </summary>
        private static List<String> tableNamesList;

        /// <summary>
        /// Separate from the base class's Row, so base members that read Row do not see this row.
        /// </summary>
        private DataRow row;

        /// <summary>
        /// Read as Object, so callers receive whatever .NET type the source table's myValue column
        /// maps to.
        /// </summary>
        public Object MyValue { get { return ImportTools.RowValue<Object>(row, "myValue"); } }

        public String Label { get { return ImportTools.RowValue<String>(row, "Label"); } }

        public Int32 OrderID { get { return ImportTools.RowValue<Int32>(row, "OrderID"); } }

        public Int32 PropertyID { get { return ImportTools.RowValue<Int32>(row, "PropertyID"); } }

        public String PropertyName { get { return ImportTools.RowValue<String>(row, "PropertyName"); } }

        public Int32 PackageID { get { return ImportTools.RowValue<Int32>(row, "PackageID"); } }

        /// <summary>
        /// Comes from the constructor argument, not from a column of the row.
        /// </summary>
        public Int32 JobId { get; set; }

        public JobDetails() { }

        public JobDetails(Int32 jobID, DataRow row)
        {
            JobId = jobID;
            this.row = row;
        }

        /// <summary>
        /// When the connection is closed, it is opened for this read and closed afterwards; if Open
        /// fails, the result is null, not an empty list. An already open connection is used and
        /// left open, so the caller keeps ownership of it.
        /// </summary>
        public static List<JobDetails> LoadJobDetails(DS5DataAdapter obda, Int32 jobID)
        {
            List<JobDetails> jobDetails = null;
            if (!obda.IsConnectionOpen())
            {
                if (obda.Open())
                {
                    jobDetails = ReadJobDetailsFromDatabase(obda, jobID);
                    obda.Close();
                }
            }
            else
            {
                jobDetails = ReadJobDetailsFromDatabase(obda, jobID);
            }
            return jobDetails;
        }

        /// <summary>
        /// Reuses one command for every table: only CommandText changes, and the JobID and OrderID
        /// parameters stay bound. Rows are appended table by table in the order DataTypes returned
        /// the names. A null QueryDT result for one table skips that table without stopping the
        /// loop.
        /// </summary>
        private static List<JobDetails> ReadJobDetailsFromDatabase(DS5DataAdapter obda, Int32 jobID)
        {
            List<JobDetails> details = new List<JobDetails>();
            if (tableNamesList == null)
            {
                tableNamesList = TableNames(obda);
            }

            if (tableNamesList != null)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@JobID", jobID);
                cmd.Parameters.AddWithValue("@OrderID", -1);

                foreach (string tableName in tableNamesList)
                {
                    // Table names are concatenated into the SQL because identifiers cannot be
                    // passed as parameters; the names come from the DataTypes table.
                    cmd.CommandText = "SELECT myValue, Label, OrderID, PropertyName, PropertyName.PropertyID, PackageID " +
                        "FROM " + tableName + " " +
                        "INNER JOIN PropertyName ON " + tableName + ".PropertyID = PropertyName.PropertyID " +
                        "WHERE (" + tableName + ".JobID = @JobID) " +
                        "AND (" + tableName + ".OrderID = @OrderID)";
                    DataTable dataTable = obda.QueryDT(cmd);
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            JobDetails jobDetails = new JobDetails(jobID, dataRow);
                            details.Add(jobDetails);
                        }
                    }
                }
            }
            return details;
        }

        /// <summary>
        /// Returns one entry per DataTypes row and an empty list when QueryDT returns null. Because
        /// "as string" turns a DBNull into null, such rows give null entries.
        /// </summary>
        private static List<string> TableNames(DS5DataAdapter obda)
        {
            List<string> tableNames = new List<string>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "select TableName from DataTypes";

            DataTable dataTable = obda.QueryDT(cmd);
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    tableNames.Add(row["TableName"] as string);
                }
            }

            return tableNames;
        }
    }

    /// <summary>
    /// Wraps one UserDetails row. Unlike most classes here it is public.
    /// </summary>
    public class MedicalDeviceUser : DS5ImportBase
    {
        public MedicalDeviceUser() : base() { }

        public MedicalDeviceUser(DataRow row)
        {
            Row = row;
        }

        public string UserName { get { return RowValue<string>(Row, "UserName"); } }
        public string OBTP { get { return RowValue<string>(Row, "OBTP"); } }
        public string PUP { get { return RowValue<string>(Row, "PUP"); } }
        /// <summary>
        /// AppName and ProgKey both return the EditorID column.
        /// </summary>
        public string AppName { get { return RowValue<string>(Row, "EditorID"); } }
        public string ProgKey { get { return RowValue<string>(Row, "EditorID"); } }

        /// <summary>
        /// Reads every row of UserDetails with no filter and gives each wrapper the adapter in
        /// Obda. With a closed connection, the result is an empty collection.
        /// </summary>
        public static ObservableCollection<MedicalDeviceUser> AllMedicalDeviceUsers(DS5DataAdapter obda)
        {
            ObservableCollection<MedicalDeviceUser> medicalDeviceInfos = new ObservableCollection<MedicalDeviceUser>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT UserDetails.* " +
                                "FROM UserDetails";

            if (obda.IsConnectionOpen())
            {
                DataTable dataTables = obda.QueryDT(cmd);
                if (dataTables != null)
                {
                    foreach (DataRow row in dataTables.Rows)
                    {
                        MedicalDeviceUser info = new MedicalDeviceUser(row);
                        info.Obda = obda;
                        medicalDeviceInfos.Add(info);
                    }
                }
            }

            return medicalDeviceInfos;
        }
    }

    /// <summary>
    /// Same shape as JobDetails, but it filters on a caller-given order id. Its constructor never
    /// sets JobId, so JobId stays 0 unless the caller assigns it.
    /// </summary>
    internal class OrderData : DS5ImportBase
    {

        /// <summary>
        /// A separate cache from JobDetails' cache, so DataTypes is read once for each of the two
        /// classes. An empty list is cached too.
        /// </summary>
        private static List<String> tableNamesList;

        private DataRow row;

        public Object MyValue { get { return ImportTools.RowValue<Object>(row, "myValue"); } }

        public String Label { get { return ImportTools.RowValue<String>(row, "Label"); } }

        public Int32 OrderID { get { return ImportTools.RowValue<Int32>(row, "OrderID"); } }

        public Int32 PropertyID { get { return ImportTools.RowValue<Int32>(row, "PropertyID"); } }

        public String PropertyName { get { return ImportTools.RowValue<String>(row, "PropertyName"); } }

        public Int32 PackageID { get { return ImportTools.RowValue<Int32>(row, "PackageID"); } }

        public Int32 JobId { get; set; }

        public OrderData() : base() { }

        public OrderData(DataRow row)
        {
            this.row = row;
        }

        /// <summary>
        /// Does not check or open the connection, so the caller must have it open. Returns an empty
        /// list when no rows match or every query returns null. Example: with DataTypes naming two
        /// tables, it runs two queries and concatenates their rows, the first table's rows first.
        /// </summary>
        public static List<OrderData> GetOrderData(DS5DataAdapter da, Int32 jobID, Int32 orderID)
        {
            List<OrderData> orderDataList = new List<OrderData>();

            if (tableNamesList == null)
            {
                tableNamesList = TableNames(da);
            }

            if (tableNamesList != null)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                // Typed Int parameters are declared once; their values are set again on every pass
                // of the loop below.
                cmd.Parameters.Add("@OrderID", SqlDbType.Int);
                cmd.Parameters.Add("@JobID", SqlDbType.Int);

                foreach (string tableName in tableNamesList)
                {
                    cmd.CommandText = "SELECT myValue, Label, OrderID, PropertyName, PropertyName.PropertyID, PackageID " +
                        "FROM " + tableName + " " +
                        "INNER JOIN PropertyName ON " + tableName + ".PropertyID = PropertyName.PropertyID " +
                        "WHERE (" + tableName + ".JobID = @JobID) " +
                        "AND (" + tableName + ".OrderID = @OrderID)";
                    cmd.Parameters["@JobID"].Value = jobID;
                    cmd.Parameters["@OrderID"].Value = orderID;

                    DataTable dataTable = da.QueryDT(cmd);
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            OrderData orderData = new OrderData(dataRow);
                            orderDataList.Add(orderData);
                        }
                    }
                }
            }

            return orderDataList;
        }

        /// <summary>
        /// Same query and null handling as JobDetails.TableNames, but it fills this class's own
        /// cache.
        /// </summary>
        private static List<string> TableNames(DS5DataAdapter obda)
        {
            List<string> tableNames = new List<string>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "select TableName from DataTypes";

            DataTable dataTable = obda.QueryDT(cmd);
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    tableNames.Add(row["TableName"] as string);
                }
            }

            return tableNames;
        }
    }

    /// <summary>
    /// Wraps one Orders row kept in a private field, so base members that read Row do not see it.
    /// </summary>
    internal class Orders : DS5ImportBase
    {

        private DataRow row;

        public Orders() : base() { }

        public Orders(DataRow row)
        {
            this.row = row;
        }

        public Int32 AddressID { get { return RowValue<Int32>(row, "AddressID"); } }

        public Int32 TechnicianID { get { return RowValue<Int32>(row, "TechnicianID"); } }

        public DateTime DateRequired { get { return RowValue<DateTime>(row, "DateRequired"); } }

        public DateTime DateSent { get { return RowValue<DateTime>(row, "DateSent"); } }

        public DateTime ToolPathDate { get { return RowValue<DateTime>(row, "ToolPathDate"); } }

        public DateTime DateForwarded { get { return RowValue<DateTime>(row, "DateForwarded"); } }

        public DateTime DateToBeDispached { get { return RowValue<DateTime>(row, "DateToBeDispached"); } }

        public String FileName { get { return RowValue<String>(row, "FileName"); } }

        public String FileType { get { return RowValue<String>(row, "FileType"); } }

        public String CustomerOrderRef { get { return RowValue<String>(row, "CustomerOrderRef"); } }

        public Int32 JobID { get { return RowValue<Int32>(row, "JobID"); } }

        public DateTime OrderCreatedDate { get { return RowValue<DateTime>(row, "OrderCreatedDate"); } }

        public DateTime DateClosed { get { return RowValue<DateTime>(row, "DateClosed"); } }

        public Boolean PartDelivery { get { return RowValue<Boolean>(row, "PartDelivery"); } }

        public Int32 ImportID { get { return RowValue<Int32>(row, "ImportID"); } }

        public String CustomerLanguage { get { return RowValue<String>(row, "CustomerLanguage"); } }

        public Int32 OrderID { get { return RowValue<Int32>(row, "OrderID"); } }

        /// <summary>
        /// Parsed from text like DS5Job.JobGUID, falling back to Guid.Empty. ImportGUID and rowguid
        /// are read directly as Guid instead.
        /// </summary>
        public Guid OrderGUID
        {
            get
            {
                Guid guid = Guid.Empty;
                String value = RowValue<String>(row, "OrderGUID");
                Guid result;
                if (!String.IsNullOrEmpty(value))
                {
                    if (Guid.TryParse(value, out result))
                    {
                        guid = result;
                    }
                }
                return guid;
            }
        }

        public Guid ImportGUID { get { return RowValue<Guid>(row, "ImportGUID"); } }

        public String OrderNote { get { return RowValue<String>(row, "OrderNote"); } }

        public Guid rowguid { get { return RowValue<Guid>(row, "rowguid"); } }

        /// <summary>
        /// Returns the job's orders newest id first because of ORDER BY OrderID DESC. It does not
        /// check the connection, and it returns an empty list when QueryDT returns null.
        /// </summary>
        public static List<Orders> GetOrders(DS5DataAdapter da, Int32 jobID)
        {
            List<Orders> orders = new List<Orders>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT * FROM Orders WHERE JobID=@JobID ORDER BY OrderID DESC";
            cmd.Parameters.AddWithValue("@JobID", jobID);
            DataTable dataTable = da.QueryDT(cmd);
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    Orders order = new Orders(row);
                    orders.Add(order);
                }
            }
            return orders;
        }
    }

    /// <summary>
    /// Wraps a row of Package joined with its PackageGroup, as built by the queries below.
    /// </summary>
    internal class Package : DS5ImportBase
    {
        private DataRow row;

        public Package() : base() { }

        public Package(DataRow row)
        {
            this.row = row;
        }

        public Int32 PackageID { get { return RowValue<Int32>(row, "PackageID"); } }

        public Int32 PackageGroupID { get { return RowValue<Int32>(row, "PackageGroupID"); } }

        public String PackageName { get { return RowValue<String>(row, "PackageName"); } }

        /// <summary>
        /// Filled from Package.TimeStamp, which the query aliases as Time.
        /// </summary>
        public DateTime Time { get { return RowValue<DateTime>(row, "Time"); } }

        public String PackageGroupName { get { return RowValue<String>(row, "PackageGroupName"); } }

        public String VersionLabel { get { return RowValue<String>(row, "VersionLabel"); } }

        /// <summary>
        /// The LEFT OUTER JOIN keeps a package that has no group, leaving the group columns empty.
        /// Only the first row is wrapped; no row, or a null QueryDT result, returns null.
        /// CommandType is not set, so the SqlCommand default of Text applies.
        /// </summary>
        public static Package GetPackageInfo(DS5DataAdapter obda, Int32 packageID)
        {
            string sql = string.Empty;
            Package package = null;
            SqlCommand cmd = new SqlCommand();
            sql += "SELECT Package.PackageID AS PackageID, Package.PackageGroupID, ";
            sql += "Package.PackageName, Package.VersionLabel, Package.TimeStamp AS Time, ";
            sql += "PackageGroup.PackageGroupID AS PackageGroupID, PackageGroup.PackageGroupName ";
            sql += "FROM Package LEFT OUTER JOIN ";
            sql += "PackageGroup ON Package.PackageGroupID = PackageGroup.PackageGroupID ";
            sql += "WHERE (Package.PackageID=@PackageID)";

            cmd.CommandText = sql;
            cmd.Parameters.Add("@PackageID", SqlDbType.Int).Value = packageID;
            DataTable dataTable = obda.QueryDT(cmd);
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    package = new Package(dataTable.Rows[0]);
                }
            }
            return package;
        }

        /// <summary>
        /// Builds the same query as GetPackageInfo and also reads it through QueryDT, so both
        /// return the same result for the same id.
        /// </summary>
        public static Package GetPackageInfoRdr(DS5DataAdapter obda, Int32 packageID)
        {
            string sql = string.Empty;
            Package package = null;
            SqlCommand cmd = new SqlCommand();
            sql += "SELECT Package.PackageID AS PackageID, Package.PackageGroupID, ";
            sql += "Package.PackageName, Package.VersionLabel, Package.TimeStamp AS Time, ";
            sql += "PackageGroup.PackageGroupID AS PackageGroupID, PackageGroup.PackageGroupName ";
            sql += "FROM Package LEFT OUTER JOIN ";
            sql += "PackageGroup ON Package.PackageGroupID = PackageGroup.PackageGroupID ";
            sql += "WHERE (Package.PackageID=@PackageID)";

            cmd.CommandText = sql;
            cmd.Parameters.Add("@PackageID", SqlDbType.Int).Value = packageID;
            DataTable dataTable = obda.QueryDT(cmd);
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    package = new Package(dataTable.Rows[0]);
                }
            }
            return package;
        }
    }

    /// <summary>
    /// Wraps one PatientDetails row held in the base class's Row. AllPatientsOfCompany sets Obda
    /// and Photos on each one.
    /// </summary>
    internal class DS5Patient : DS5ImportBase
    {
        public DS5Patient() : base() { }

        public DS5Patient(DataRow row)
        {
            Row = row;
        }

        public Int32 PatientID { get { return RowValue<Int32>(Row, "PatientID"); } }

        public DateTime DateOfBirth 
        { 
            get { 
                return RowValue<DateTime>(Row, "DateOfBirth"); 
            } 

        }

        /// <summary>
        /// Maps any birth date before 1900-01-01 to DateTime.MinValue. For example, 1899-12-31
        /// becomes MinValue, while 1900-01-01 is returned unchanged.
        /// </summary>
        public DateTime DateOfBirthFiltered
        {
            get
            {
                DateTime val = RowValue<DateTime>(Row, "DateOfBirth");
                DateTime minCompVal = new DateTime(1900, 1, 1);
                if (val < minCompVal)
                {
                    return DateTime.MinValue;
                }
                return val;
            }
        }
        public String FirstName { get { return TrimString(RowValue<String>(Row, "FirstName")); } }
        public String LastName { get { return TrimString(RowValue<String>(Row, "LastName")); } }

        public String Notes { get { return TrimString(RowValue<String>(Row, "Notes")); } }

        public Int32 CompanyID { get { return RowValue<Int32>(Row, "CompanyID"); } }

        public Guid PatientGUID { get { return RowValue<Guid>(Row, "PatientGUID"); } }

        public Int32 AddressID { get { return RowValue<Int32>(Row, "AddressID"); } }

        /// <summary>
        /// Maps 1 to "female" and 2 to "male"; 0 and every other value give an empty string.
        /// </summary>
        public String GenderString 
        { 
            get 
            {
                String genderStr = String.Empty;
                switch (Gender)
                {
                    case 0:
                        genderStr = String.Empty;
                        break;
                    case 1:
                        genderStr = "female";
                        break;
                    case 2:
                        genderStr = "male";
                        break;
                }
                return genderStr;
            } 
        }

        /// <summary>
        /// If the Int32 read gives 0, the column is read again as Int16, so a value stored as a
        /// 16-bit integer can still be returned. A real 0 stays 0 after both reads.
        /// </summary>
        public Int32 Gender 
        {
            get
            {
                Int32 orig = RowValue<Int32>(Row, "Gender");
                if (orig == 0)
                {
                    orig = RowValue<Int16>(Row, "Gender");
                }
                return orig;
            }
        }

        public String InsuranceNumber 
        { 
            get 
            {
                return TrimString(RowValue<String>(Row, "InsuranceNumber"));
            } 
        }

        public Int32 AdditionalPatientID { get { return RowValue<Int32>(Row, "AdditionalPatientID"); } }

        /// <summary>
        /// Runs a DS5Address.FindAddress query through Obda on every access. XmlIgnore keeps
        /// XmlSerializer from calling this getter, and so from querying, during serialization.
        /// </summary>
        [XmlIgnoreAttribute]
        public DS5Address PatientAddress
        {
            get
            {
                return DS5Address.FindAddress(Obda, AddressID);
            }
        }

        /// <summary>
        /// Joins CompanyDetails to PatientDetails on CompanyID and keeps patients of the company
        /// with the given GUID. Each patient gets the adapter in Obda. A second pass then runs one
        /// Images query per patient; with a closed connection, both lists are empty.
        /// </summary>
        public static ObservableCollection<DS5Patient> AllPatientsOfCompany(DS5DataAdapter obda, Guid companyGuid)
        {
            ObservableCollection<DS5Patient> patients = new ObservableCollection<DS5Patient>();

            SqlCommand cmd = new SqlCommand() { CommandType = CommandType.Text, CommandText = "SELECT PatientDetails.* " +
                                "FROM CompanyDetails INNER JOIN PatientDetails ON CompanyDetails.CompanyID = PatientDetails.CompanyID WHERE (CompanyDetails.CompanyGUID=@CompanyGUID)" };

            cmd.Parameters.AddWithValue("@CompanyGUID", companyGuid);

            if (obda.IsConnectionOpen())
            {
                DataTable dataTables = obda.QueryDT(cmd);
                if (dataTables != null)
                {
                    foreach (DataRow row in dataTables.Rows)
                    {
                        DS5Patient patient = new DS5Patient(row) { Obda = obda };
                        patients.Add(patient);
                    }
                }
            }

            foreach (DS5Patient patient in patients)
            {
                ObservableCollection<Photo> photos = AllPhotosForPatient(obda, patient);
                patient.Photos = photos;
            }

            return patients;
        }

        /// <summary>
        /// Excluded from XML serialization; filled only by AllPatientsOfCompany.
        /// </summary>
        [XmlIgnoreAttribute]
        public ObservableCollection<Photo> Photos { get; set; }

        /// <summary>
        /// Same Images table as the job photos, but it matches Owner 'Patient' against the
        /// patient's PatientID. A closed connection or a null result gives an empty collection.
        /// </summary>
        private static ObservableCollection<Photo> AllPhotosForPatient(DS5DataAdapter obda, DS5Patient patient)
        {
            ObservableCollection<Photo> photos = new ObservableCollection<Photo>();

            SqlCommand cmd = new SqlCommand() { CommandType = CommandType.Text, CommandText = "SELECT Images.* " +
                                "FROM Images WHERE (Images.OwnerID=@PatientID AND Images.Owner='Patient')" };

            cmd.Parameters.AddWithValue("@PatientID", patient.PatientID);

            if (obda.IsConnectionOpen())
            {
                DataTable dataTables = obda.QueryDT(cmd);
                if (dataTables != null)
                {
                    foreach (DataRow row in dataTables.Rows)
                    {
                        Photo photo = new Photo(row);
                        photos.Add(photo);
                    }
                }
            }
            return photos;
        }
    }

    /// <summary>
    /// Wraps one Images row. Image returns the stored bytes and Name is trimmed.
    /// </summary>
    internal class Photo : DS5ImportBase
    {
        public Photo() : base() { }

        public Photo(DataRow row)
        {
            Row = row;
        }

        public Int32 ImageID { get { return RowValue<Int32>(Row, "ImageID"); } }
        public Byte[] Image { get { return RowValue<Byte[]>(Row, "Image"); } }
        public String Name { get { return TrimString(RowValue<String>(Row, "Name")); } }
    }

    public class Technician : DS5ImportBase
    {
        /// <summary>
        /// Cache for TechnicianItem, built on first call.
        /// </summary>
        private IInformationItem _technicianItem;

        public Technician(DataRow row)
        {
            Row = row;
        }

        /// <summary>
        /// Builds the item once with a new Guid and the "Contact" item type, copying FirstName and
        /// LastName at that moment. Later calls return the same item, even when a different
        /// informationManager is passed.
        /// </summary>
        public IInformationItem TechnicianItem(IInformationManager informationManager)
        {
            if (_technicianItem == null)
            {
                _technicianItem = new InformationItem(Guid.NewGuid(), "CustomOrderContact",
                                         informationManager.InformationTypeProvider.GetInformationItemType("Contact"));
                _technicianItem.SetValue("FirstName", FirstName);
                _technicianItem.SetValue("LastName", LastName);
            }
            return _technicianItem;
        }

        public Int32 TechnicianID { get { return RowValue<Int32>(Row, "TechnicianID"); } }

        public Int32 AddressID { get { return RowValue<Int32>(Row, "AddressID"); } }

        public Int32 CompanyID { get { return RowValue<Int32>(Row, "CompanyID"); } }

        public String FirstName { get { return RowValue<String>(Row, "FirstName"); } }

        public String LastName { get { return RowValue<String>(Row, "LastName"); } }

        public Guid TechnicianGUID { get { return RowValue<Guid>(Row, "TechnicianGUID"); } }

        /// <summary>
        /// Keeps rows whose CompanyID is -1 or higher; rows with a NULL CompanyID fail the
        /// comparison and are left out. Obda is not set on the results, and a closed connection
        /// gives an empty collection.
        /// </summary>
        public static ObservableCollection<Technician> AllTechnicians(DS5DataAdapter obda)
        {
            ObservableCollection<Technician> technicians = new ObservableCollection<Technician>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT * FROM TechnicianDetails where CompanyID >= -1";

            if (obda.IsConnectionOpen())
            {
                DataTable dataTables = obda.QueryDT(cmd);
                if (dataTables != null)
                {
                    foreach (DataRow row in dataTables.Rows)
                    {
                        Technician technician = new Technician(row);
                        technicians.Add(technician);
                    }
                }
            }

            return technicians;
        }
    }

    /// <summary>
    /// Wraps one VersionDetails row kept in a private field rather than in the base class's Row.
    /// </summary>
    internal class VersionDetails : DS5ImportBase
    {
        private DataRow row;

        public VersionDetails() : base() { }

        public VersionDetails(DataRow row)
        {
            this.row = row;
        }
        public Int32 VersionID { get { return RowValue<Int32>(row, "VersionID"); } }

        public Int32 JobID { get { return RowValue<Int32>(row, "JobID"); } }

        public String OwnerVersion { get { return RowValue<String>(row, "OwnerVersion"); } }

        public String OwnerName { get { return RowValue<String>(row, "OwnerName"); } }

        public Guid OwnerGUID { get { return RowValue<Guid>(row, "OwnerGUID"); } }

        /// <summary>
        /// Returns every VersionDetails row for the job, in no set order. It does not check the
        /// connection, and it returns an empty list when QueryDT returns null.
        /// </summary>
        public static List<VersionDetails> GetVersionDetails(DS5DataAdapter da, Int32 jobID)
        {
            List<VersionDetails> versionDetailsList = new List<VersionDetails>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT * FROM VersionDetails Where JobID=@JobID";
            cmd.Parameters.AddWithValue("@JobID", jobID);
            DataTable dataTable = da.QueryDT(cmd);
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    VersionDetails versionDetails = new VersionDetails(row);
                    versionDetailsList.Add(versionDetails);
                }
            }
            return versionDetailsList;
        }
    }
}
