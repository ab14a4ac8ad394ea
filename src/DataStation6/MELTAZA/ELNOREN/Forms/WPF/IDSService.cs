namespace MELTAZA.ELNOREN.Forms.WPF
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// The service contract offered by the Ds server to its clients.
    /// </summary>
    [ServiceContract(Namespace = "http://MELTAZA.ELNOREN.Services", CallbackContract = typeof(IDSServiceCallback))]
    public interface IDSService
    {
        /// <summary>
        /// Checks if service is active
        /// </summary>
        bool ServiceAvailable
        {
            // WCF allows OperationContract only on property accessors, not on the property itself,
            // so each getter and setter is exposed as its own operation.
            [OperationContract]
            get;
        }

        /// <summary>
        /// Gets the last exception message.
        /// </summary>
        string LastExceptionMessage
        {
            // Clients can read the last exception message from here or receive it through
            // ReportLastException.
            [OperationContract]
            get;
        }

        /// <summary>
        /// The mode string is passed as is; this contract places no rule on its values.
        /// </summary>
        [OperationContract]
        void NewSession(string mode);

        /// <summary>
        /// Run returns bool, so callers can check success instead of relying on a fault.
        /// </summary>
        [OperationContract]
        bool Run();

        /// <summary>
        /// Opens the content with the specificed content definition GUID.
        /// </summary>
        /// <param name="contentDefinitionGUID">The content definition GUID.</param>
        /// <param name="showImmediately">if set to <c>true</c> [show immediately].</param>
        [OperationContract]
        bool OpenContent(Guid contentDefinitionGUID, bool showImmediately);

        /// <summary>
        /// Opening the content at specific version number.
        /// </summary>
        /// <param name="contentDefinitionGUID">The content definition GUID.</param>
        /// <param name="showImmediately">if set to <c>true</c> [show immediately].</param>
        /// <param name="versionNumber">The content version number.</param>
        [OperationContract]
        bool OpenContentAtSpecificVersion(Guid contentDefinitionGUID, bool showImmediately, int versionNumber);

        /// <summary>
        /// Causes the Ds Server to close all content that it has open.
        /// </summary>
        /// <param name="forceCloseWithoutSaving">if set to <c>true</c> [force close without saving].</param>
        [OperationContract]
        bool CloseAllContent(bool forceCloseWithoutSaving);

        /// <summary>
        /// Brings the Ds Server windows to the front
        /// </summary>
        [OperationContract]
        bool BringToFront();

        /// <summary>
        /// Sends the server windows to back.
        /// </summary>
        [OperationContract]
        bool SendToBack();

        /// <summary>
        /// UpdateStatus also reports success as a bool, like the window commands.
        /// </summary>
        [OperationContract]
        bool UpdateStatus(string statusMessage);

        /// <summary>
        /// Gets or sets a value indicating whether [home tab visible].
        /// </summary>
        bool HomeTabVisible
        {
            // Getter and setter are separate operations, so a client changes the value in one call
            // and reads it in another.
            [OperationContract]
            get;
            [OperationContract]
            set;
        }

        /// <summary>
        /// Sets or returns the mode
        /// </summary>
        string Mode
        {
            // Mode can be set here or given when calling NewSession.
            [OperationContract]
            get;
            // A client setting Mode remotely changes the server's state for all connected clients.
            [OperationContract]
            set;
        }

        /// <summary>
        /// Sets the value stored under the key in the category.
        /// </summary>
        /// <param name="category">The category the value belongs to</param>
        /// <param name="key">The key in the category</param>
        /// <param name="value">The new value</param>
        [OperationContract]
        object SetValue(string category, string key, object value);

        /// <summary>
        /// Creates the content inside the job item.
        /// </summary>
        /// <param name="jobGuid">The GUID of the job to create into.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="contentTypeIndication">The content type indication.</param>
        /// <param name="openContent">if set to <c>true</c> [open content].</param>
        /// <param name="showImmediately">if set to <c>true</c> [show immediately].</param>
        /// <returns>The new content's GUID</returns>
        [OperationContract]
        Guid CreateContent(Guid jobGuid, string contentType, string contentTypeIndication, bool openContent, bool showImmediately);

        /// <summary>
        /// Check if a patient exists
        /// </summary>
        [OperationContract]
        bool PatientExists(Guid patientGuid);

        /// <summary>
        /// Check if a device exists
        /// </summary>
        [OperationContract]
        bool DeviceExists(Guid deviceGuid);

        /// <summary>
        /// Check if a company exists
        /// </summary>
        [OperationContract]
        bool CompanyExists(Guid companyGuid);

        /// <summary>
        /// Check if a job exists
        /// </summary>
        [OperationContract]
        bool JobExists(Guid jobGuid);

        /// <summary>
        /// Create a job with a specified GUID
        /// </summary>
        [OperationContract]
        bool CreateJobWithGuid(Guid deviceGuid, Guid jobGuid, string jobID);

        /// <summary>
        /// Create a job with a specified job ID; the GUID is generated and returned
        /// </summary>
        [OperationContract]
        Guid CreateJob(Guid deviceGuid, string jobID);

        /// <summary>
        /// Create a device with a specified GUID
        /// </summary>
        [OperationContract]
        bool CreateDeviceWithGuid(Guid patientGuid, Guid deviceGuid, string deviceID, string deviceType);

        /// <summary>
        /// Creates a device with a specified device ID and type; the GUID is generated and returned
        /// </summary>
        [OperationContract]
        Guid CreateDevice(Guid patientGuid, string deviceID, string deviceType);

        /// <summary>
        /// Create a patient with a specified patient ID and GUID
        /// </summary>
        [OperationContract]
        bool CreatePatientWithGuid(Guid companyGuid, Guid patientGuid, string patientID, string lastName, string firstName);

        /// <summary>
        /// Creates the patient with a specific patient ID and names; the GUID is generated and returned
        /// </summary>
        [OperationContract]
        Guid CreatePatient(Guid companyGuid, string patientID, string lastName, string firstName);

        /// <summary>
        /// Create a company with a specified GUID
        /// </summary>
        [OperationContract]
        bool CreateCompanyWithGuid(Guid companyGuid, string companyID, string companyName);

        /// <summary>
        /// Creates a company with a specific company ID and name; the GUID is generated and returned
        /// </summary>
        [OperationContract]
        Guid CreateCompany(string companyID, string companyName);

        /// <summary>
        /// Checks whether the content is open.
        /// </summary>
        [OperationContract]
        bool IsContentOpen(Guid contentDefinition);

        /// <summary>
        /// Gets the Ds instance data.
        /// </summary>
        [OperationContract]
        DSReturnData GetDSInstanceData();

        /// <summary>
        /// Sets the additional data.
        /// </summary>
        [OperationContract]
        bool SetAdditionalData(DSDataGroupCollection dsDataGroups);

        /// <summary>
        /// Gets the additional data.
        /// </summary>
        [OperationContract]
        DSDataGroupCollection GetAdditionalData();

        /// <summary>
        /// Gets or sets the target file.
        /// </summary>
        string TargetFile
        {
            // The target file path is set remotely by the client.
            [OperationContract]
            get;
            [OperationContract]
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hide when closed by user].
        /// </summary>
        bool HideWhenClosedByUser
        {
            // This mirrors the HideWhenClosedByUser setting that OnClosing reads; when it is true,
            // a user close hides the window instead of ending the application.
            [OperationContract]
            get;
            [OperationContract]
            set;
        }
    }

    /// <summary>
    /// The callbacks the Ds server makes to its clients.
    /// </summary>
    public interface IDSServiceCallback
    {
        /// <summary>
        /// One-way callbacks let the server notify a client without waiting on it, so a slow or
        /// dead client cannot block the server.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ContentClosed(Guid contentDefinitionGUID, string pluginName, string pluginID, string pluginDisplayName, Guid[] contentStillOpen, DSReturnData data);

        /// <summary>
        /// Plugin name, ID and display name are all sent so the client can identify which editor
        /// saved the content.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ContentSaved(Guid contentDefinitionGUID, string pluginName, string pluginID, string pluginDisplayName);

        /// <summary>
        /// The server calls ClientAlive to probe the connection; since it is one-way, no reply is
        /// awaited.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ClientAlive();

        /// <summary>
        /// This pushes the same text that LastExceptionMessage returns on request.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReportLastException(string lastExceptionMessage);

        /// <summary>
        /// The shutdown reason and final instance data travel together, because no further calls
        /// are possible after this one.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ServiceShutdown(string reason, DSReturnData data);
    }
}
