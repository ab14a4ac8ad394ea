/*
 * Wraps the native OBR6RUNT.dll registration library in a managed class, exposing its exports as
 * properties and methods that pass strings through StringBuilder buffers and translate integer
 * result codes. The constructors probe the library once by calling GetAppName, and the outcome is
 * kept in a static flag that DLLloaded reports. Most members consult that flag first and return an
 * empty string, zero, false or a default enum when the library is unavailable. Non-zero result
 * codes usually flow into ShowError, which raises ErrorEvent with the library's own error text.
 * When the instance was built with throwing enabled, ShowError then throws the exception chosen by
 * GetException. A few members, such as DoValidateRegistration and ExpiryData, map result codes
 * themselves without passing them to ShowError.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MELTAZA.Galmevia.Registration
{
    /// <summary>
    /// Every instance shares the static load flag with all other instances, but keeps its own throw
    /// setting and its own ErrorEvent subscribers.
    /// </summary>
    public class WOBR6RUNT : MELTAZA.ELNOREN.Registration.IWOBR6RUNT
    {
        #region constants
        /// <summary>
        /// These lengths are used as StringBuilder capacities, and the capacity sets the size of
        /// the buffer handed to the native function for output strings.
        /// </summary>
        public const int MIN_APPCODE_STRLEN = 128;
        public const int MIN_USERDATA_STRLEN = 2048;
        public const int MIN_APPNAME_STRLEN = 256;
        public const int MIN_ERROR_STRINGLEN = 2048;
        public const int OBTEST_PREII_LIST = 5;
        public const int OBTEST_RUNNINGAPP_LIST = 45;
        public const int OB_DATE_STRLEN = 11;
        /// <summary>
        /// ExpiryFlag compares only against OB_EXPIRYFLAG_WARNONEXPIRY, so any other raw value
        /// reads as quit-on-expiry.
        /// </summary>
        public const byte OB_EXPIRYFLAG_QUITONEXPIRY = 0;
        public const byte OB_EXPIRYFLAG_WARNONEXPIRY = 1;
        public const int OB_LC_STRLEN = 36;
        public const int OB_MIN_TEST_STRING = 1024;
        public const int OB_PC_STRLEN = 18;
        public const int OB_UC_STRLEN = 9;
        public const int OB_VERSION_STRLEN = 12;
        #endregion

        #region DLL Imports
        /// <summary>
        /// Every import binds by name to OBR6RUNT.dll, and the runtime resolves the library on the
        /// first call. A missing file or export therefore surfaces as an exception at that call,
        /// which DLLinitialize catches.
        /// </summary>
        [DllImport("OBR6RUNT.dll")]
        public static extern int CheckLicense();

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetAppCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetAppName([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetCurrentEdition(ref int nValue);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetErrorString(int lValue, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetExpiryDate([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetExpiryFlag(ref int nValue);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetLicenseKey([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetProductCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetProductID([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer, ref int nValue);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetUnfinishedRegistration([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetUserCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int GetUserDataValue([MarshalAs(UnmanagedType.LPStr)] StringBuilder szKey,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

        [DllImport("OBR6RUNT.dll")]
        public static extern int HasExpiryData(ref int nValue);

        /// <summary>
        /// EntryPoint binds each MyDll-prefixed managed name to the export with the bare name. This
        /// leaves names such as ALVH_GetCount free for the instance wrappers further down.
        /// </summary>
        [DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetCount")]
        public static extern int MyDllALVH_GetCount(int nProductId, ref int nValue);

        [DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetLicenseKey")]
        public static extern int MyDllALVH_GetLicenseKey(int nProductId, int nZbInd,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLicenseKey);

        [DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetLicenseKeyEx")]
        public static extern int MyDllALVH_GetLicenseKeyEx(int nProductId,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLicenseKey);

        [DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetProductCode")]
        public static extern int MyDllALVH_GetProductCode(int nProductId, int nZbInd,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szProductCode);

        [DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetProductCodeEx")]
        public static extern int MyDllALVH_GetProductCodeEx(int nProductId,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szProductCode);

        [DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetVersion")]
        public static extern int MyDllALVH_GetVersion(int nProductId, int nZbInd,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion);

        [DllImport("OBR6RUNT.dll", EntryPoint = "AL_AppName")]
        public static extern int MyDllAL_AppName(int nProductId,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szAppName);

        [DllImport("OBR6RUNT.dll", EntryPoint = "AL_ExpiryDate")]
        public static extern int MyDllAL_ExpiryDate(int nProductId,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szExpiryDate);

        [DllImport("OBR6RUNT.dll", EntryPoint = "AL_ExpiryFlags")]
        public static extern int MyDllAL_ExpiryFlags(int nProductId, ref int nValue);

        [DllImport("OBR6RUNT.dll", EntryPoint = "AL_GetCount")]
        public static extern int MyDllAL_GetCount(ref int nValue);

        [DllImport("OBR6RUNT.dll", EntryPoint = "AL_IsCurrentEdition")]
        public static extern int MyDllAL_IsCurrentEdition(int nProductId, ref int nValue);

        [DllImport("OBR6RUNT.dll", EntryPoint = "AL_ProductID")]
        public static extern int MyDllAL_ProductID(int nZbInd, ref int nProductId);

        [DllImport("OBR6RUNT.dll", EntryPoint = "AL_UserCode")]
        public static extern int MyDllAL_UserCode(int nProductId,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szUserCode);

        [DllImport("OBR6RUNT.dll", EntryPoint = "AL_VoluntaryReg")]
        public static extern int MyDllAL_VoluntaryReg(int nProductId, ref int nValue);

        [DllImport("OBR6RUNT.dll")]
        public static extern int PreviewRegistration();

        /// <summary>
        /// The instance method SaveProductCode(string) overloads this import. A call with a
        /// StringBuilder reaches the native function, while a call with a string reaches the
        /// wrapper.
        /// </summary>
        [DllImport("OBR6RUNT.dll")]
        public static extern int SaveProductCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SendRegistration2Clipboard();

        [DllImport("OBR6RUNT.dll")]
        public static extern int SendRegistration2Printer();

        [DllImport("OBR6RUNT.dll")]
        public static extern int SendRegistrationByEmail();

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetAppCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetAppName([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetEditions([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetLanguage([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetLogfile([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetPCversion([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetPath([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetProductID(int lValue);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetUserDataValue([MarshalAs(UnmanagedType.LPStr)] StringBuilder szKey,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

        [DllImport("OBR6RUNT.dll")]
        public static extern int SetVersion([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

        [DllImport("OBR6RUNT.dll")]
        public static extern int Test(int lValue,
		    [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

        [DllImport("OBR6RUNT.dll")]
        public static extern int ValidateRegistration([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);
        #endregion

        #region UserDataKeys
        /// <summary>
        /// Key names passed by the ud-prefixed properties to udGetUserDataValue and
        /// udSetUserDataValue. Each property uses exactly one of these keys.
        /// </summary>
        private const string UDKEY_COMPANYNAME = "CompanyName";
        private const string UDKEY_ADDRESS = "Address";
        private const string UDKEY_CITY = "City";
        private const string UDKEY_ZIP = "PostcodeZIP";
        private const string UDKEY_COUNTRYCODE = "CountryCode";
        private const string UDKEY_ATTENTION = "Attention";
        private const string UDKEY_STATECOUNTY = "StateCounty";
        private const string UDKEY_TELEPHONE = "Telephone";
        private const string UDKEY_FAX = "Fax";
        private const string UDKEY_EMAIL = "eMail";
        private const string UDKEY_CUSTOMERNO = "OBcustomerNo";
        #endregion

        #region Events
        //--------------------------------------------------------------------------------
        public event EventHandler<Wobr6runtEventArgs> ErrorEvent;
        #endregion

        #region property
        /// <summary>
        /// Because this field is static, one successful probe by any instance marks the library as
        /// loaded for every instance in the process. Nothing in this class sets it back to false.
        /// </summary>
        private static bool mBDllLoaded;

        /// <summary>
        /// Set only by the boolean constructor. The parameterless constructor leaves it false, so
        /// errors on such instances are reported solely through ErrorEvent.
        /// </summary>
        private readonly bool mBThrowExceptionOnDllError;

        public bool DLLloaded
        {
			get
			{
                // Each read while the library is unloaded raises ErrorEvent again with code -1, so
                // every guarded wrapper call on an unloaded library fires the event once.
                if (!mBDllLoaded)
                {
                    OnErrorEvent(-1, "ERROR: Couldn't load the OBR6RUNT.dll");
                    // With throwing enabled, the read throws instead of returning false. The
                    // unloaded fallbacks in the members below are therefore reached only on
                    // instances built without throwing.
                    if (mBThrowExceptionOnDllError)
                    {
                        throw (new OBRegistrationException(-1, "Could not load OBR6RUNT.dll"));
                    }
                }
                return (mBDllLoaded);
			}
        }

        /// <summary>
        /// Same file name as in every DllImport attribute and in the load error text above.
        /// </summary>
        public string Filename { get { return ("OBR6RUNT.dll"); } }
        #endregion

    //--------------------------------------------------------------------------------
    public string ErrorString(int lErrCode) {
      // The Insert of an empty string leaves the builder empty before the call. GetErrorString's
      // own result code is ignored, so a failed lookup never reaches ShowError, which itself calls
      // this method.
      StringBuilder szBuffer = new StringBuilder(MIN_ERROR_STRINGLEN);
      szBuffer.Insert(0, "");
      GetErrorString(lErrCode, szBuffer);
      return(szBuffer.ToString());
    }
    //--------------------------------------------------------------------------------
        public OBRegistrationException GetException(int errorCode)
        {
            OBRegistrationException ex;
            // Chooses an OBRegistrationException subclass by exact code, and any unlisted code
            // gets the base class. Every branch fetches the message through ErrorString, so
            // building the exception makes one more native call.
            switch (errorCode)
            {
                    case -2147483597:
                        ex = new OBRegistrationLicenceFailedWrongLicenceCodeException(errorCode, ErrorString(errorCode));
                        break;
                    // -2146434880 is the signed form of 0x801000C0. That hex value is 2148532416
                    // unsigned, and subtracting 4294967296 gives -2146434880. The code
                    // DoCheckLicense maps to eLcrExpired therefore lands in this case after
                    // ShowError(uint) casts it to int.
                    case -2146434880:
                        ex = new OBRegistrationLicenceExpiredException(errorCode, ErrorString(errorCode));
                        break;
                    case -2146434975:	    // Wrong Product Code
                        ex = new OBRegistrationLicenceInvalidProductCodeException(errorCode, ErrorString(errorCode));
                        break;
                    case -2146434538:	    // Products registration failed
                        ex = new OBRegistrationProductNotRegisteredException(errorCode, ErrorString(errorCode));
                        break;
                    default:
                        ex = new OBRegistrationException(errorCode, ErrorString(errorCode));
                        break;
            }

            return ex;
        }
    //--------------------------------------------------------------------------------
    public string Version   {
    // As in the other setters below, the value is copied whole into a StringBuilder sized by its
    // content. A null value throws NullReferenceException at Substring. When the library is
    // unloaded, the assignment does nothing after DLLloaded has reported it.
    set {
      if (DLLloaded) {
        var szBuffer = new StringBuilder();
        szBuffer.Insert(0, value.Substring(0, value.Length));
        ShowError(SetVersion(szBuffer));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public string PCversion   {
    // Passed to SetPCversion. The result code goes through ShowError, as with every setter here.
    set {
      if (DLLloaded) {
        var szBuffer = new StringBuilder();
        szBuffer.Insert(0, value.Substring(0, value.Length));
        ShowError(SetPCversion(szBuffer));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public string UserCode   {
    // Like the other buffer getters, ShowError runs before the return. With throwing enabled, a
    // failed call throws and the buffer is never returned; without it, the buffer content is
    // returned even after a failure.
    get {
      if (!DLLloaded) {
        return("");
      }
      // The buffer capacity is OB_UC_STRLEN, which is 9, the same size AL_UserCode uses.
      var szBuffer = new StringBuilder(OB_UC_STRLEN);
      szBuffer.Insert(0, '\0');
      ShowError(GetUserCode(szBuffer));
      return(szBuffer.ToString());
    }
    }
    //--------------------------------------------------------------------------------
    public string Editions   {
    // Passed whole to SetEditions, following the same null and unloaded behaviour as Version.
    set {
      if (DLLloaded) {
        var szBuffer = new StringBuilder();
        szBuffer.Insert(0, value.Substring(0, value.Length));
        ShowError(SetEditions(szBuffer));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public string Language   {
    // Passed whole to SetLanguage.
    set {
      if (DLLloaded) {
        var szBuffer = new StringBuilder();
        szBuffer.Insert(0, value.Substring(0, value.Length));
        ShowError(SetLanguage(szBuffer));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public string ApplicationName   {
    get {
      if (!DLLloaded) {
        return("");
      }
      // Uses MIN_APPNAME_STRLEN (256), the same size as the probe buffer in DLLinitialize.
      var szBuffer = new StringBuilder(MIN_APPNAME_STRLEN);
      szBuffer.Insert(0, '\0');
      ShowError(GetAppName(szBuffer));
      return(szBuffer.ToString());
    }
    set {
      if (DLLloaded) {
        var szBuffer = new StringBuilder();
        // Passed whole to SetAppName, with no truncation to MIN_APPNAME_STRLEN.
        szBuffer.Insert(0, value.Substring(0, value.Length));
        ShowError(SetAppName(szBuffer));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public string ApplicationCode   {
    get {
      if (!DLLloaded) {
        return("");
      }
      // The getter uses a 128-character buffer, while the setter sends the value at whatever
      // length it has.
      var szBuffer = new StringBuilder(MIN_APPCODE_STRLEN);
      szBuffer.Insert(0, '\0');
      ShowError( GetAppCode(szBuffer));
      return(szBuffer.ToString());
    }
    set {
      if (DLLloaded) {
        var szBuffer = new StringBuilder();
        szBuffer.Insert(0, value.Substring(0, value.Length));
        ShowError(SetAppCode(szBuffer));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public string ProductCode   {
    get {
      if (!DLLloaded) {
        return("");
      }
      // Sized with MIN_APPCODE_STRLEN (128), which is larger than the OB_PC_STRLEN (18) used by
      // UnfinishedRegistration and ALVH_GetProductCode.
      var szBuffer = new StringBuilder(MIN_APPCODE_STRLEN);
      szBuffer.Insert(0, '\0');
      ShowError(GetProductCode(szBuffer));
      return(szBuffer.ToString());
    }
    }
    //--------------------------------------------------------------------------------
    public string LicenseKey   {
    get {
      if (!DLLloaded) {
        return("");
      }
      // Sized with MIN_APPCODE_STRLEN (128), whereas ALVH_GetLicenseKey uses OB_LC_STRLEN (36).
      var szBuffer = new StringBuilder(MIN_APPCODE_STRLEN);
      szBuffer.Insert(0, '\0');
      ShowError(GetLicenseKey(szBuffer));
      return(szBuffer.ToString());
    }
    }
    //--------------------------------------------------------------------------------
    public int ProductID  {
    // Write-only. The id is passed to SetProductID by value, with no buffer involved.
    set {
      if (DLLloaded) {
        ShowError(SetProductID(value));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public int CurrentEdition  {
    get {
      // Starts at 0, so an unloaded library yields 0. A failed call on a non-throwing instance
      // returns whatever nValue holds afterwards.
      int nValue = 0;
      if (DLLloaded) {
        ShowError(GetCurrentEdition(ref nValue));
      }
      return(nValue);
    }
    }
    //--------------------------------------------------------------------------------
    public DateTime ExpiryDate {
    // Splits the native text on '.' and reads the parts as year, month and day in that order. For
    // example, a text A.B.C becomes new DateTime(A, B, C). Fewer than three parts throws
    // IndexOutOfRangeException, a non-numeric or empty part throws FormatException, and an
    // impossible combination throws ArgumentOutOfRangeException.
    get {
      if ( !DLLloaded ) {
        // Convert.ToDateTime parses this fallback text with the current culture, so the resulting
        // value follows that culture's date order.
        return( Convert.ToDateTime("1.1.1900") );
      }
      // This buffer uses MIN_APPNAME_STRLEN, not the OB_DATE_STRLEN that AL_ExpiryDate uses.
      var szBuffer = new StringBuilder(MIN_APPNAME_STRLEN);
      szBuffer.Insert(0, '\0');
      ShowError( GetExpiryDate(szBuffer));
      string[] strDate = szBuffer.ToString().Split('.');
      return( new DateTime(Convert.ToInt32(strDate[0]), Convert.ToInt32(strDate[1]), Convert.ToInt32(strDate[2])) );
    }
    }
    //--------------------------------------------------------------------------------
    public eOBexpiryFlag ExpiryFlag   {
    get {
      // Defaults to quit-on-expiry. Only a raw value of 1 switches the result to warn, so 0,
      // unknown values and an untouched nValue after a failed call all read as quit.
      eOBexpiryFlag eExpiryFlag = eOBexpiryFlag.eObefQuitOnExpiry;
      if (DLLloaded) {
        int nValue = 0;
        int nResult = GetExpiryFlag(ref nValue);
        ShowError(nResult);
        if (nValue == OB_EXPIRYFLAG_WARNONEXPIRY) {
          eExpiryFlag = eOBexpiryFlag.eObefWarnOnExpiry;
        }
      }
      return(eExpiryFlag);
    }
    }
    //--------------------------------------------------------------------------------
    public bool ExpiryData   {
    get {
      int nValue = 0;
      if (!DLLloaded) {
        return(false);
      }
      // This result code bypasses ShowError, so any non-zero code silently yields false. On
      // success only the value 1 yields true, meaning 2 would also read as false.
      if ( HasExpiryData(ref nValue) == 0 ) {
        if (nValue == 1) {
   	      return(true);
        }
      }
      return(false);
    }
    }
    //--------------------------------------------------------------------------------
    public string UnfinishedRegistration   {
    get {
      if (!DLLloaded) {
        return("");
      }
      // Sized with OB_PC_STRLEN (18).
      var szBuffer = new StringBuilder(OB_PC_STRLEN);
      szBuffer.Insert(0, '\0');
      ShowError( GetUnfinishedRegistration(szBuffer));
      return(szBuffer.ToString());
    }
    }
    //--------------------------------------------------------------------------------
    public int AL_GetCount   {
    get {
      // Starts at 0, so an unloaded library reports a count of zero.
      int nValue = 0;
      if (DLLloaded) {
        ShowError(MyDllAL_GetCount(ref nValue));
      }
      return(nValue);
    }
    }
    //--------------------------------------------------------------------------------
       public string udCompanyName
       {
           // Like every ud-prefixed property below, the getter returns an empty string when
           // unloaded and the setter does nothing. Both delegate to the generic helpers, which
           // repeat the DLLloaded check.
           get { return DLLloaded ? udGetUserDataValue(UDKEY_COMPANYNAME) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_COMPANYNAME, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udAddress
       {
           get { return DLLloaded ? udGetUserDataValue(UDKEY_ADDRESS) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_ADDRESS, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udCity
       {
           get { return DLLloaded ? udGetUserDataValue(UDKEY_CITY) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_CITY, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udZIP
       {
           // Uses the key PostcodeZIP, which differs from the property name.
           get { return DLLloaded ? udGetUserDataValue(UDKEY_ZIP) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_ZIP, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udCountryCode
       {
           get { return DLLloaded ? udGetUserDataValue(UDKEY_COUNTRYCODE) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_COUNTRYCODE, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udAttention
       {
           get { return DLLloaded ? udGetUserDataValue(UDKEY_ATTENTION) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_ATTENTION, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udStateCounty
       {
           get { return DLLloaded ? udGetUserDataValue(UDKEY_STATECOUNTY) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_STATECOUNTY, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udTelephone
       {
           get { return DLLloaded ? udGetUserDataValue(UDKEY_TELEPHONE) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_TELEPHONE, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udFax
       {
           get { return DLLloaded ? udGetUserDataValue(UDKEY_FAX) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_FAX, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udEMail
       {
           // Uses the key eMail.
           get { return DLLloaded ? udGetUserDataValue(UDKEY_EMAIL) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_EMAIL, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
       public string udCustomerNo
       {
           // Uses the key OBcustomerNo.
           get { return DLLloaded ? udGetUserDataValue(UDKEY_CUSTOMERNO) : ""; }
           set
           {
               if (DLLloaded)
               {
                   udSetUserDataValue(UDKEY_CUSTOMERNO, value);
               }
           }
       }
    //--------------------------------------------------------------------------------
    public string TestInternalFunc(int lValue, string strValue) {
      if (!DLLloaded) {
        return("");
      }
      var szBuffer = new StringBuilder(OB_MIN_TEST_STRING);
      // Input is cut to at most OB_MIN_TEST_STRING - 1 characters. A 1500-character string keeps
      // its first 1023, a 1024-character one also keeps 1023, and a 10-character one is kept
      // whole. Because the same builder is marshaled in and out, the return value is the text Test
      // left in it.
      szBuffer.Insert(0, strValue.Substring(0, (strValue.Length < OB_MIN_TEST_STRING ? strValue.Length : OB_MIN_TEST_STRING - 1)));
      ShowError(Test(lValue, szBuffer));
      return(szBuffer.ToString());
    }
    //--------------------------------------------------------------------------------
    public string Path4RegistrationFiles  {
    set {
      if (DLLloaded) {
        var szBuffer = new StringBuilder();
        // Passed whole to SetPath.
        szBuffer.Insert(0, value.Substring(0, value.Length));
        ShowError(SetPath(szBuffer));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public string SetPathAndLogFileName  {
    set {
      if (DLLloaded) {
        var szBuffer = new StringBuilder();
        // Although this is a property, assigning it calls SetLogfile with the whole value.
        szBuffer.Insert(0, value.Substring(0, value.Length));
        ShowError(SetLogfile(szBuffer));
      }
    }
    }
    //--------------------------------------------------------------------------------
    public string udGetUserDataValue(string strKey) {
      if ( !DLLloaded )
      {
        return "";
      }
      var szKey = new StringBuilder(MIN_USERDATA_STRLEN);
      // The key is cut to at most 2047 characters to fit the 2048-character buffer. A null key
      // throws NullReferenceException at Substring.
      szKey.Insert(0, strKey.Substring(0, (strKey.Length < MIN_USERDATA_STRLEN ? strKey.Length : MIN_USERDATA_STRLEN - 1)));
      var szValue = new StringBuilder(MIN_USERDATA_STRLEN);
      szValue.Insert(0, '\0');
      // The value buffer starts as a single '\0', so the returned text comes from whatever
      // GetUserDataValue writes into it.
      ShowError(GetUserDataValue(szKey, szValue));
      return(szValue.ToString());
    }
    //--------------------------------------------------------------------------------
    public void udSetUserDataValue(string strKey, string strValue) {
      if ( !DLLloaded )
      {
        return;
      }
      var szKey = new StringBuilder(MIN_USERDATA_STRLEN);
      szKey.Insert(0, strKey.Substring(0, (strKey.Length < MIN_USERDATA_STRLEN ? strKey.Length : MIN_USERDATA_STRLEN - 1)));
      var szValue = new StringBuilder(MIN_USERDATA_STRLEN);
      // Key and value are each cut to at most MIN_USERDATA_STRLEN - 1 (2047) characters, so a
      // 3000-character value is stored as its first 2047 characters.
      szValue.Insert(0, strValue.Substring(0, (strValue.Length < MIN_USERDATA_STRLEN ? strValue.Length : MIN_USERDATA_STRLEN - 1)));
      ShowError(SetUserDataValue(szKey, szValue));
    }
    //--------------------------------------------------------------------------------
    public eLicenseCheckResult DoCheckLicense() {
      // Unlike most members, this does not consult DLLloaded before the native call. The cast to
      // uint allows comparison with the hex literal, and ShowError(uint) casts it back so the same
      // code reaches GetException.
      var uiResult = (uint)CheckLicense();
      ShowError(uiResult);
      // With throwing enabled, any non-zero code throws inside ShowError, so only eLcrOK can be
      // returned. The expired and failed results reach callers only on non-throwing instances.
      if (uiResult == 0u) {
        return(eLicenseCheckResult.eLcrOK);
      }
      if (uiResult == 0x801000C0u) {
        return(eLicenseCheckResult.eLcrExpired);
      }
      return(eLicenseCheckResult.eLcrFailed4AnyReason);
    }
    //--------------------------------------------------------------------------------
    public int GetProductIDfromPC(string strProductCode) {
      int nResult = 0;
      if (DLLloaded) {
        var szProductCode = new StringBuilder();
        szProductCode.Insert(0, strProductCode.Substring(0, strProductCode.Length));
        int nProductId = 0;
        // Returns the native product id only when the result is zero. A failure and an unloaded
        // library both yield 0.
        nResult = GetProductID(szProductCode, ref nProductId);
        ShowError(nResult);
        if (0 == nResult) {
          return(nProductId);
        }
      }
        return (0);
    }
    //--------------------------------------------------------------------------------
    public bool SaveProductCode(string strProductCode) {
      if (DLLloaded) {
        var szProductCode = new StringBuilder();
        szProductCode.Insert(0, strProductCode.Substring(0, strProductCode.Length));
        // The StringBuilder argument selects the extern overload rather than this wrapper, and
        // true means a zero result code.
        int nResult = SaveProductCode(szProductCode);
        ShowError(nResult);
        return (nResult == 0);
      }
      return(false);
    }
    //--------------------------------------------------------------------------------
    public bool DoSendRegistration2Printer() {
      if (DLLloaded) {
        // Same pattern as the clipboard, email and preview senders below. True means a zero
        // result, while false covers both an unloaded library and a non-zero code reported without
        // throwing.
        int nResult = SendRegistration2Printer();
        ShowError(nResult);
          return (nResult == 0);
      }
      return(false);
    }
    //--------------------------------------------------------------------------------
    public bool DoSendRegistration2Clipboard() {
      if (DLLloaded) {
        int nResult = SendRegistration2Clipboard();
        ShowError(nResult);
          return (nResult == 0);
      }
        return (false);
    }
    //--------------------------------------------------------------------------------
    public bool DoSendRegistrationByEmail() {
      if (DLLloaded) {
        int nResult = SendRegistrationByEmail();
        ShowError(nResult);
          return (nResult == 0);
      }
        return (false);
    }
    //--------------------------------------------------------------------------------
    public bool DoPreviewRegistration() {
      if (DLLloaded) {
        int nResult = PreviewRegistration();
        ShowError(nResult);
          return (nResult == 0);
      }
        return (false);
    }
    //--------------------------------------------------------------------------------
    public eRegValidationResult DoValidateRegistration(string strLicenseKey) {
      if (DLLloaded) {
        var szLicenseKey = new StringBuilder();
        szLicenseKey.Insert(0, strLicenseKey.Substring(0, strLicenseKey.Length));
        // Maps the three codes 0x801000C0, 0x801000C1 and 0x801000C2 to separate expiry results,
        // and maps every other non-zero code, as well as an unloaded library, to
        // eRvrRegistrationFailed. The code never reaches ShowError, so it neither raises
        // ErrorEvent nor throws.
        var uiResult = (uint)ValidateRegistration(szLicenseKey);
        if (uiResult == 0u) {
          return(eRegValidationResult.eRvrRegistrationOK);
        }
        if (uiResult == 0x801000C0u) {
          return(eRegValidationResult.eRvrRegistrationDSAndAppExpired);
        }
        if (uiResult == 0x801000C1u) {
          return(eRegValidationResult.eRvrRegistrationAppExpired);
        }
        if (uiResult == 0x801000C2u) {
          return(eRegValidationResult.eRvrRegistrationDSExpired);
        }
      }
        return (eRegValidationResult.eRvrRegistrationFailed);
    }
    //--------------------------------------------------------------------------------
    public int AL_ProductID(int nZbIndex) {
      // Unlike the other AL_ wrappers, this does not check DLLloaded. nZbIndex is passed through
      // unchanged, and the id the call writes is returned, starting from 0.
      int nProductId = 0;
      ShowError(MyDllAL_ProductID(nZbIndex, ref nProductId));
      return(nProductId);
    }
    //--------------------------------------------------------------------------------
    public string AL_AppName(int nProductId) {
      if ( !DLLloaded ) {
        return("");
      }
      // Sized with MIN_APPNAME_STRLEN (256), like ApplicationName.
      var szAppName = new StringBuilder(MIN_APPNAME_STRLEN);
      szAppName.Insert(0, '\0');
      ShowError(MyDllAL_AppName(nProductId, szAppName));
      return(szAppName.ToString());
    }
    //--------------------------------------------------------------------------------
    public string AL_UserCode(int nProductId)     {
      if ( !DLLloaded ) {
        return("");
      }
      // Sized with OB_UC_STRLEN (9), like UserCode.
      var szUserCode = new StringBuilder(OB_UC_STRLEN);
      szUserCode.Insert(0, '\0');
      ShowError(MyDllAL_UserCode(nProductId, szUserCode));
      return(szUserCode.ToString());
    }
    //--------------------------------------------------------------------------------
    public string AL_ExpiryDate(int nProductId) {
      if ( !DLLloaded ) {
        return("");
      }
      // Returns the raw text in an OB_DATE_STRLEN (11) buffer without parsing it, unlike the
      // ExpiryDate property.
      var szExpiryDate = new StringBuilder(OB_DATE_STRLEN);
      szExpiryDate.Insert(0, '\0');
      ShowError(MyDllAL_ExpiryDate(nProductId, szExpiryDate));
      return(szExpiryDate.ToString());
    }
    //--------------------------------------------------------------------------------
    public bool AL_IsCurrentEdition(int nProductId)     {
      int nValue = 0;
      if ( !DLLloaded ) {
        return(false);
      }
      ShowError(MyDllAL_IsCurrentEdition(nProductId, ref nValue));
      // Any non-zero value counts as true, unlike ExpiryData, which requires exactly 1.
      return(nValue != 0);
    }
    //--------------------------------------------------------------------------------
    public bool AL_VoluntaryReg(int nProductId) {
      int nValue = 0;
      if ( !DLLloaded ) {
        return(false);
      }
      ShowError(MyDllAL_VoluntaryReg(nProductId, ref nValue));
      // As with AL_IsCurrentEdition, any non-zero value reads as true.
      return(nValue != 0);
    }
    //--------------------------------------------------------------------------------
    public int AL_ExpiryFlags(int nProductId) {
      int nValue = 0;
      if ( DLLloaded ) {
        ShowError(MyDllAL_ExpiryFlags(nProductId, ref nValue));
      }
      // Returns the raw integer without mapping it to eOBexpiryFlag as the ExpiryFlag property
      // does.
      return(nValue);
    }
    //--------------------------------------------------------------------------------
    public int ALVH_GetCount(int nProductId) {
      int nCount = 0;
      if ( DLLloaded ) {
        // nCount starts at 0, so an unloaded library or an unwritten value reports zero entries.
        ShowError(MyDllALVH_GetCount(nProductId, ref nCount));
      }
      return(nCount);
    }
    //--------------------------------------------------------------------------------
    public string ALVH_GetVersion(int nProductId, int nZbInd) {
      if ( !DLLloaded ) {
        return("");
      }
      // Sized with OB_VERSION_STRLEN (12).
      var szVersion = new StringBuilder(OB_VERSION_STRLEN);
      szVersion.Insert(0, '\0');
      ShowError(MyDllALVH_GetVersion(nProductId, nZbInd, szVersion));
      return(szVersion.ToString());
    }
    //--------------------------------------------------------------------------------
    public string ALVH_GetLicenseKey(int nProductId, int nZbInd) {
      if ( !DLLloaded ) {
        return("");
      }
      // Sized with OB_LC_STRLEN (36).
      var szLicenseKey = new StringBuilder(OB_LC_STRLEN);
      szLicenseKey.Insert(0, '\0');
      ShowError(MyDllALVH_GetLicenseKey(nProductId, nZbInd, szLicenseKey));
      return(szLicenseKey.ToString());
    }
    //--------------------------------------------------------------------------------
    public string ALVH_GetProductCode(int nProductId, int nZbInd) {
      if ( !DLLloaded ) {
        return("");
      }
      // Sized with OB_PC_STRLEN (18).
      var szProductCode = new StringBuilder(OB_PC_STRLEN);
      szProductCode.Insert(0, '\0');
      ShowError(MyDllALVH_GetProductCode(nProductId, nZbInd, szProductCode));
      return(szProductCode.ToString());
    }
    //--------------------------------------------------------------------------------
    public string ALVH_GetLicenseKeyEx(int nProductId, string strVersion) {
      if ( !DLLloaded ) {
        return("");
      }
      // The length is always below nVersionStrLen, so the whole version string is copied. The
      // extra slot in the capacity leaves room for the terminator. A null version throws
      // NullReferenceException at Length.
      int nVersionStrLen = strVersion.Length + 1;
      var szVersion = new StringBuilder(nVersionStrLen);
      szVersion.Insert(0, strVersion.Substring(0, (strVersion.Length < nVersionStrLen ? strVersion.Length : nVersionStrLen - 1)));
      var szLicenseKey = new StringBuilder(OB_LC_STRLEN);
      szLicenseKey.Insert(0, '\0');
      ShowError(MyDllALVH_GetLicenseKeyEx(nProductId, szVersion, szLicenseKey));
      return(szLicenseKey.ToString());
    }
    //--------------------------------------------------------------------------------
    public string ALVH_GetProductCodeEx(int nProductId, string strVersion) {
      if ( !DLLloaded ) {
        return("");
      }
      // Same sizing as ALVH_GetLicenseKeyEx: capacity is the version length plus one, and the
      // whole string is copied.
      int nVersionStrLen = strVersion.Length + 1;
      var szVersion = new StringBuilder(nVersionStrLen);
      szVersion.Insert(0, strVersion.Substring(0, (strVersion.Length < nVersionStrLen ? strVersion.Length : nVersionStrLen - 1)));
      var szProductCode = new StringBuilder(OB_PC_STRLEN);
      szProductCode.Insert(0, '\0');
      ShowError(MyDllALVH_GetProductCodeEx(nProductId, szVersion, szProductCode));
      return(szProductCode.ToString());
    }
    //--------------------------------------------------------------------------------
    #region constructor
      public WOBR6RUNT()
      {
          // Probes the library before any subscriber can attach to ErrorEvent, so a load failure
          // is not reported by event here. It surfaces on the first read of DLLloaded.
          DLLinitialize();
      }
      //--------------------------------------------------------------------------------
      public WOBR6RUNT(bool bThrowExceptionOnDllErrors)
      {
          // Stored before the probe. DLLinitialize itself never throws, so even a throwing
          // instance is constructed successfully when the library is missing.
          mBThrowExceptionOnDllError = bThrowExceptionOnDllErrors;
          DLLinitialize();
      }
      #endregion
    //--------------------------------------------------------------------------------
    private void DLLinitialize() {
      // Uses GetAppName as the probe: a successful call shows the library and that export can be
      // called, and its result code is ignored.
      var szAppName = new StringBuilder(MIN_APPNAME_STRLEN);
      szAppName.Insert(0, '\0');
      try {
        GetAppName(szAppName);
        mBDllLoaded = true;
      } catch(Exception e) {
        Console.WriteLine(e.Message);
      }
    }
    //--------------------------------------------------------------------------------
    private void OnErrorEvent(long lErrCode, string strErrString) {
      // The null check skips raising the event when nobody has subscribed. The code widens to long
      // for Wobr6runtEventArgs.
      if (ErrorEvent != null) {
        ErrorEvent(this, new Wobr6runtEventArgs(lErrCode, strErrString));
      }
    }
    //--------------------------------------------------------------------------------
    private void ShowError(uint lErrCode) {
      // This cast runs unchecked, so a code above int.MaxValue such as 0x801000C0u becomes
      // -2146434880, matching the signed literals in GetException.
      var lErrCode1 = (int)lErrCode;
      ShowError(lErrCode1);
    }
    //--------------------------------------------------------------------------------
    private void ShowError(int lErrCode) {
      // Zero means success and does nothing. For any other code the event fires first, so
      // subscribers see the error text even when an exception follows.
      if (lErrCode != 0) {
        OnErrorEvent(lErrCode, ErrorString(lErrCode));
          if (mBThrowExceptionOnDllError)
          {
              throw GetException(lErrCode);
          }
      }

    }
    //--------------------------------------------------------------------------------
  }
}
