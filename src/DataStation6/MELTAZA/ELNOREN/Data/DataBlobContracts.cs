using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Identifies the package (group and name, with version label and timestamp) a blob value
    /// belongs to.
    /// </summary>
    public interface IPackage
    {
        string PackageName { get; }
        string PackageGroupName { get; }
        string VersionLabel { get; }
        DateTime Timestamp { get; }
    }

    /// <summary>
    /// The levels of the parent data above a job blob. The short names are the same levels under
    /// the spelling newer callers use; Account is the company and LevelTwo the patient.
    /// </summary>
    public enum ParentDataLevel
    {
        pdlCompany,
        pdlPatient,
        pdlJob,
        pdlOrder,
        pdlAddress,
        pdlTechnician,
        Company = pdlCompany,
        Account = pdlCompany,
        Patient = pdlPatient,
        LevelTwo = pdlPatient,
        Job = pdlJob,
        Order = pdlOrder,
        Address = pdlAddress,
        Technician = pdlTechnician
    }

    /// <summary>
    /// What a blob value is; JobPublic and StatePublic values raise the data changed events.
    /// </summary>
    [Flags]
    public enum Category
    {
        Other = 0,
        JobPublic = 1,
        StatePublic = 2,
        Device = 4,
        Serialized = 8,
        Configuration = 16,
        Data = 32,
        Global = 64,
        Report = 128,
        Object = 256,
        Design = 512,
        program = 1024,
        Root = 2048,
        JobDataStateChanged = 4096,
        All = 8191
    }

    /// <summary>
    /// The value sections of a data blob.
    /// </summary>
    public enum BlobSection
    {
        Job,
        State,
        Print,
        Order
    }

    /// <summary>
    /// Which stored objects are serialised when a blob data set is handed out.
    /// </summary>
    public enum SerialiseMode
    {
        smSerialiseNoElements,
        smSerialiseComplexElementsOnly,
        smSerialiseAllElements
    }

    /// <summary>
    /// An editor that has written sections of a blob.
    /// </summary>
    public class DataBlobOwner
    {
        public DataBlobOwner(string name, string version, Guid guid)
        {
            Name = name;
            Version = version;
            GUID = guid;
        }

        public string Name { get; set; }
        public string Version { get; set; }
        public Guid GUID { get; set; }

        public override string ToString()
        {
            return Name + " " + Version;
        }
    }

    public class DataChangedEventArgs : EventArgs
    {
        public DataChangedEventArgs(string key, object newValue, object oldValue, Category category, string editorName)
        {
            Key = key;
            NewValue = newValue;
            OldValue = oldValue;
            Category = category;
            EditorName = editorName;
        }

        public string Key { get; private set; }
        public object NewValue { get; private set; }
        public object OldValue { get; private set; }
        public Category Category { get; private set; }
        public string EditorName { get; private set; }

        /// <summary>
        /// Set by a JobDataChangeProposed/StateDataChangeProposed handler to refuse the change.
        /// </summary>
        public bool CancelProposedChange { get; set; }
    }

    public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);

    /// <summary>
    /// State of a blob: its history and what has changed.
    /// </summary>
    public interface IDataInspectable
    {
        IDataAccessible RecentJobBlob { get; set; }
        ArrayList HistoricalJobBlobs { get; }
        bool NewJob { get; set; }
        string SummaryString { get; }
        bool JobDataDirty { get; }
        bool OrderDataDirty { get; }
        bool ParentDataDirty { get; }
    }

    /// <summary>
    /// The data sets behind a blob, used to store and restore it.
    /// </summary>
    public interface IDataStorable
    {
        DataSet GetJobDataSet();
        DataSet GetJobDataSet(SerialiseMode sMode);
        bool SetJobDataSet(DataSet data);
        bool SetOrderDataSet(int orderID, DataSet orderDS);
        DataSet CreateParentDataSet();
        bool SetParentDataView(DataView data);
        bool SetParentDataView(DataSet data);
        bool SetParentDataView(DataSet data, int currentJobID);
        string GetParentDataTableName(ParentDataLevel level);
        void SetParentDataTableName(ParentDataLevel level, string tableName);
        string GetParentDataIDFieldName(ParentDataLevel level);
        void SetParentDataIDFieldName(ParentDataLevel level, string fieldName);
        string GetParentDataRelationshipName(ParentDataLevel parentLevel, ParentDataLevel childLevel);
        void SetParentDataRelationshipName(ParentDataLevel parentLevel, ParentDataLevel childLevel, string relationshipName);
        void AddHistoricalJobBlob(IDataAccessible historicalJobBlob);
        IDataBlobOrderSection CreateOrder(int orderID);
        DataSet GetOrderDataSet(int orderID);
        DataSet GetOrderDataSet(int orderID, SerialiseMode sMode);
        bool ChangeOrderID(int existingOrderID, int newOrderID);
        DataSet GetStateDataSet();
        DataSet GetStateDataSet(SerialiseMode sMode);
        DataSet GetPrintDataSet();
        DataSet GetPrintDataSet(SerialiseMode sMode);
        DataSet GetParentDataSet();
        void DeserialiseAll();
        void ApplyDataTypesToData();
        void UpdateDataTypesFromData();
        void AcceptChanges();
    }

    /// <summary>
    /// One order of a job blob.
    /// </summary>
    public interface IDataBlobOrderSection
    {
        int OrderID { get; set; }
        string OrderRef { get; set; }
        DateTime OrderDate { get; set; }
    }

    public class DataBlobOrderSection : IDataBlobOrderSection
    {
        internal DataBlob.BlobDataSet orderData = new DataBlob.BlobDataSet();

        public int OrderID { get; set; }
        public string OrderRef { get; set; }
        public DateTime OrderDate { get; set; }

        internal DataBlob.BlobDataSet OrderData
        {
            get { return orderData; }
        }
    }

    public interface ILibraryValue
    {
        string Key { get; set; }
        object Value { get; set; }
        IPackage Package { get; set; }
    }

    /// <summary>
    /// The name and type that identify a library value set.
    /// </summary>
    public interface ILibraryValueSetDefinition
    {
        string LibraryValueSetType { get; set; }
        string LibraryValueSetName { get; set; }
        string LibraryValueSetListDisplayName { get; }
        bool ReadOnly { get; set; }
    }

    /// <summary>
    /// A named set of library values, each kept per package.
    /// </summary>
    public interface ILibraryValueSet : ILibraryValueSetDefinition
    {
        IList<ILibraryValue> AllLibraryValues { get; }
        bool SetValue(string key, object value);
        bool SetValue(string key, object value, string packageGroupName, string packageName);
        bool SetValue(string key, object value, IPackage package);
        object GetValue(string key, object defaultValue, string packageGroupName, string packageName);
        object GetValue(string key, object defaultValue, IPackage package);
        object GetValue(string key, object defaultValue);
        object GetValue(string key, IPackage package);
        object GetValue(string key);
        void DeleteValue(string valueKey);
        void DeleteValue(string valueKey, string packageGroupName, string packageName);
        void DeleteValue(string valueKey, IPackage package);
    }
}
