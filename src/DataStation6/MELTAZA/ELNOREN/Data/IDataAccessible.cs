/*
 * Declares value access to a data blob, grouped by section. It covers job and state values with
 * optional package and version, parent values by ParentDataLevel, order values by order ID, print
 * values and additional values by table name. It also declares the change events, package, owner
 * and version queries, and the history and dirty flags. Most groups offer overloads that add a
 * default value, a package given as an IPackage or as a group and name, a version label or a
 * timestamp. IDataBlobProxy extends it with the link to an information manager.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Value access to a data blob: job, state, parent, order, print and additional values, with
    /// their packages, versions and owners. Held by DataBlob and DataBlobProxy.
    /// </summary>
    public interface IDataAccessible
    {
        /// <summary>
        /// All four events share DataChangedEventArgs, which carries the key, new and old value,
        /// category and editor name. The Proposed pair adds the flag a handler uses to refuse.
        /// </summary>
        event DataChangedEventHandler JobDataChanged;
        event DataChangedEventHandler StateDataChanged;
        event DataChangedEventHandler JobDataChangeProposed;
        event DataChangedEventHandler StateDataChangeProposed;
        /// <summary>
        /// Job value getters take a key alone, or add a default value, a package by group and name,
        /// or both.
        /// </summary>
        object GetJobValue(string key);
        object GetJobValue(string key,object defaultValue);
        object GetJobValue(string key,string packageGroupName,string packageName);
        object GetJobValue(string key,object defaultValue,string packageGroupName,string packageName);
        object GetJobValue(string key,object defaultValue,IPackage package);
        /// <summary>
        /// Every job setter needs a Category and an editor name, the same fields a
        /// DataChangedEventArgs reports. The returned bool is the only result given back.
        /// </summary>
        bool SetJobValue(string key,object newValue,Category cat,string editor);
        bool SetJobValue(string key,object value,Category cat,string editorName,IPackage package);
        bool SetJobValue(string key,object value,Category cat,string editorName,string versionLabel,IPackage package);
        bool SetJobValue(string key,object value,Category cat,string editorName,string packageGroupName,string package);
        /// <summary>
        /// Existence checks can be narrowed to a package, and within it to a version label or a
        /// timestamp.
        /// </summary>
        bool JobValueExists(string key);
        bool JobValueExists(string key,IPackage package);
        bool JobValueExists(string key,string versionLabel,IPackage package);
        bool JobValueExists(string key,DateTime timestamp,IPackage package);
        bool JobValueExists(string key,string packageGroupName,string packageName);
        bool DeleteJobValue(string key);
        bool DeleteJobValue(string key,IPackage package);
        /// <summary>
        /// Order values are removed by key and order ID, optionally within one package.
        /// </summary>
        bool DeleteOrderValue(string key,int orderID);
        bool DeleteOrderValue(string key,int orderID,IPackage package);
        /// <summary>
        /// Clearing works per package and per section. Overloads add an exceptProperties list, and
        /// for orders an order ID and a removePackageIfEmpty flag.
        /// </summary>
        bool ClearJobValuesForPackage(IPackage package);
        bool ClearJobValuesForPackage(IPackage package,ArrayList exceptProperties);
        bool ClearStateValuesForPackage(IPackage package);
        bool ClearStateValuesForPackage(IPackage package,ArrayList exceptProperties);
        bool ClearOrderValuesForPackage(IPackage package,int orderID);
        bool ClearOrderValuesForPackage(IPackage package,int orderID,bool removePackageIfEmpty);
        /// <summary>
        /// State getters accept a package only as an IPackage, although StateValueExists also takes
        /// a group and name.
        /// </summary>
        object GetStateValue(string key);
        object GetStateValue(string key,object defaultValue);
        object GetStateValue(string key,object defaultValue,IPackage package);
        bool SetStateValue(string key,object newValue,Category cat,string editor);
        bool StateValueExists(string key);
        bool StateValueExists(string key,IPackage package);
        bool StateValueExists(string key,string packageGroup,string packageName);
        bool DeleteStateValue(string key);
        bool DeleteStateValue(string key,IPackage package);
        /// <summary>
        /// Parent values are addressed by level and key, while order and address parent values are
        /// addressed by a numeric ID.
        /// </summary>
        object GetParentValue(ParentDataLevel level,string key);
        object GetParentValue(ParentDataLevel level,string key,object defaultValue);
        object GetParentOrderValue(string key,int orderID);
        object GetParentOrderValue(string key,int orderID,object defaultValue);
        object GetParentAddressValue(string key,int addressID);
        object GetParentAddressValue(string key,int addressID,object defaultValue);
        bool ParentOrderValueExists(string key,int orderID);
        /// <summary>
        /// Additional values are addressed by table name and key, optionally with a row ID passed
        /// as an object.
        /// </summary>
        object GetAdditionalValue(string tableName,string key,object defaultValue);
        object GetAdditionalValue(string tableName,string key);
        object GetAdditionalValue(object rowID,string tableName,string key,object defaultValue);
        bool SetParentOrderValue(string key,int orderID,object newValue);
        bool SetParentAddressValue(string key,int addressID,object newValue);
        /// <summary>
        /// A second form picks the address by ParentDataLevel, optionally with an order ID.
        /// </summary>
        object GetParentAddressValue(string key,ParentDataLevel whichAddressLevel,object defaultValue);
        object GetParentAddressValue(string key,ParentDataLevel whichAddressLevel,int orderID,object defaultValue);
        bool SetParentAddressValue(string key,ParentDataLevel whichAddressLevel,object value);
        bool SetParentAddressValue(string key,ParentDataLevel whichAddressLevel,int orderID,object value);
        bool SetParentValue(ParentDataLevel level,string key,object newValue);
        bool SetAdditionalValue(string tableName,string key,object value);
        bool SetAdditionalValue(object rowID,string tableName,string key,object value);
        bool ParentValueExists(ParentDataLevel level,string key);
        /// <summary>
        /// Print values take only a key, with no package, version or category.
        /// </summary>
        object GetPrintValue(string key);
        object GetPrintValue(string key,object defaultValue);
        void ClearPrintValues();
        bool SetPrintValue(string key,object newValue);
        bool PrintValueExists(string key);
        /// <summary>
        /// A versioned value is tagged by a version label or a timestamp, and the getters also have
        /// a form with neither.
        /// </summary>
        bool SetVersionedJobValue(string key,object value,string versionLabel,Category cat,string editor);
        bool SetVersionedJobValue(string key,object value,DateTime versionTimestamp,Category cat,string editor);
        object GetVersionedJobValue(string key,string versionLabel);
        object GetVersionedJobValue(string key);
        object GetVersionedJobValue(string key,DateTime timestamp);
        bool SetVersionedStateValue(string key,object value,string versionLabel,Category cat,string editor);
        bool SetVersionedStateValue(string key,object value,DateTime versionTimestamp,Category cat,string editor);
        object GetVersionedStateValue(string key,string versionLabel);
        object GetVersionedStateValue(string key,DateTime timestamp);
        object GetVersionedStateValue(string key);
        /// <summary>
        /// Package queries return an untyped ArrayList, so callers must cast its elements.
        /// </summary>
        ArrayList QueryPackages(string packageGroupName);
        ArrayList QueryOrderPackages(string packageGroupName,int orderID);
        ArrayList QueryStatePackages(string packageGroupName);
        /// <summary>
        /// Copies one package group to another name within a single order. The second form adds a
        /// BlobSection as the target.
        /// </summary>
        bool CopyOrderPackageGroup(string sourcePackageGroupName,string targetPackageGroupName,int orderID);
        bool CopyOrderPackageGroup(string sourcePackageGroupName,string targetPackageGroupName,int orderID,BlobSection targetSection);
        /// <summary>
        /// Versions of a job value can be listed by label or by timestamp.
        /// </summary>
        ArrayList QueryVersionsOfJobValue(string key);
        ArrayList QueryTimestampedVersionsOfJobValue(string key);
        /// <summary>
        /// Package lookups narrow by version label, timestamp, both or neither.
        /// </summary>
        IPackage GetPackage(string packageGroupName,string packageName,string versionLabel,DateTime timestamp);
        IPackage GetPackage(string packageGroupName,string packageName,string versionLabel);
        IPackage GetPackage(string packageGroupName,string packageName,DateTime timestamp);
        IPackage GetPackage(string packageGroupName,string packageName);
        void AddTypeAssembly(Assembly typeAssembly);
        /// <summary>
        /// AddOwner takes the three fields of a DataBlobOwner and returns one.
        /// </summary>
        ArrayList GetOwnersList();
        DataBlobOwner AddOwner(string ownerName,string ownerVersion,Guid ownerGUID);
        void ClearOwnersList();
        bool OwnerNameExists(string ownerName);
        ArrayList GetAllOrderSections();
        /// <summary>
        /// Order values use a property name and accept a package only as an IPackage.
        /// </summary>
        object GetOrderValue(string propertyName,int orderID,object defaultValue);
        object GetOrderValue(string propertyName,int orderID);
        object GetOrderValue(string propertyName,int orderID,object defaultValue,IPackage package);
        object GetOrderValue(string propertyName,int orderID,IPackage package);
        bool SetOrderValue(string propertyName,int orderID,object value);
        bool SetOrderValue(string propertyName,int orderID,object value,IPackage package);
        /// <summary>
        /// The full versioned form takes a label, a timestamp and a package. Shorter forms drop the
        /// package or one of the two version tags.
        /// </summary>
        object GetVersionedOrderValue(string propertyName,int orderID,string versionLabel,DateTime timestamp,IPackage package);
        object GetVersionedOrderValue(string propertyName,int orderID,string versionLabel,DateTime timestamp);
        object GetVersionedOrderValue(string propertyName,int orderID,string versionLabel);
        object GetVersionedOrderValue(string propertyName,int orderID,DateTime timestamp);
        bool SetVersionedOrderValue(string propertyName,int orderID,object value,string versionLabel,DateTime timestamp,IPackage package);
        bool SetVersionedOrderValue(string propertyName,int orderID,object value,string versionLabel,DateTime timestamp);
        bool SetVersionedOrderValue(string propertyName,int orderID,object value,string versionLabel);
        bool SetVersionedOrderValue(string propertyName,int orderID,object value,DateTime timestamp);
        /// <summary>
        /// Takes no order ID here, unlike IDataStorable.CreateOrder.
        /// </summary>
        IDataBlobOrderSection CreateOrder();
        IDataBlobOrderSection GetMostRecentOrder();
        IDataBlobOrderSection GetOrderSection(int orderID);
        bool SetAdditionalDataSet(DataSet data);
        DataSet GetAdditionalDataSet();
        /// <summary>
        /// These members repeat IDataInspectable one by one, and AddHistoricalJobBlob and
        /// AcceptChanges also appear in IDataStorable. One public member of a class implements the
        /// same signature in each interface, yet IDataAccessible does not inherit IDataInspectable.
        /// </summary>
        IDataAccessible RecentJobBlob { get; set; }
        ArrayList HistoricalJobBlobs { get; }
        void AddHistoricalJobBlob(IDataAccessible historicalJobBlob);
        bool NewJob { get; set; }
        string SummaryString { get; }
        bool JobDataDirty { get; }
        bool OrderDataDirty { get; }
        bool ParentDataDirty { get; }
        void AcceptChanges();
    }

    /// <summary>
    /// A data blob kept in step with the item tree of an information manager.
    /// </summary>
    public interface IDataBlobProxy : IDataAccessible
    {
        bool ReturnHistoricalBlobsAsRealBlobs { get; set; }
        bool HideJobsLevel { get; set; }
        bool InitialiseLegacyBlobParentData(IDataStorable dataBlobStorable);
        /// <summary>
        /// Returns the underlying blob through the same access interface the proxy offers.
        /// </summary>
        IDataAccessible GetRealDataBlob();
        IInformationItem RelatedInformationItem { get; set; }
        /// <summary>
        /// The false default is compiled into each call site, so changing it takes effect only when
        /// callers are rebuilt.
        /// </summary>
        bool UpdateInformationManager(bool suppressDS6OrderUpdate = false);
        bool UpdateFromInformationManager();
        /// <summary>
        /// The second form adds an acceptDatablobChanges flag to the same update.
        /// </summary>
        bool UpdateFromInformationManager(bool acceptDatablobChanges);
        IInformationManager InformationManager { get; set; }
        int OrderID { get; set; }
        bool Initialise();
    }
}
