/*
 * Wraps the native OBR6RUNT64.dll registration library behind the IWOBR6RUNT interface. Each
 * wrapper turns a C-style call that fills a character buffer or an int into a .NET string, int,
 * bool, enum or DateTime. Construction probes the DLL once and records the outcome in a static
 * flag. Nearly every wrapper reads DLLloaded first and returns a neutral value ("", 0 or false)
 * when the library is absent. Nonzero status codes go through ShowError, which raises ErrorEvent
 * with the DLL's own message text and, if the instance was built with exception mode on, throws a
 * typed exception chosen by GetException.
 */
namespace MELTAZA.Galmevia.Registration
{
	using System;
	using System.Runtime.InteropServices;
	using System.Text;

	public class WOBR6RUNT64 : MELTAZA.ELNOREN.Applications.IWOBR6RUNT
	{
		/// <summary>
		/// Leaves exception mode off, so DLL errors only raise ErrorEvent and the wrapper returns
		/// whatever the DLL left in its buffers or out values.
		/// </summary>
		public WOBR6RUNT64()
		{
			DLLinitialize();
		}

		/// <summary>
		/// Creates the wrapper. If requested, errors returned by the DLL are thrown as exceptions.
		/// </summary>
		/// <param name="bThrowExceptionOnDllErrors">true to throw an exception on DLL errors</param>
		public WOBR6RUNT64(bool bThrowExceptionOnDllErrors)
		{
			// This flag is per instance while the loaded flag is static, so two wrappers can
			// differ in whether they throw but always share the same load status.
			m_bThrowExceptionOnDllError = bThrowExceptionOnDllErrors;
			DLLinitialize();
		}


		/// <summary>
		/// Raised by ShowError for every nonzero DLL status, and by DLLloaded on every read while
		/// the library is missing. Handlers run before any exception is thrown.
		/// </summary>
		public event EventHandler<Wobr6runtEventArgs> ErrorEvent;


		[DllImport("kernel32.dll")]
		private static extern IntPtr LoadLibrary(string dllname);
		[DllImport("kernel32.dll")]
		private static extern int FreeLibrary(IntPtr hModule);



		#region externs and constants

		/// <summary>
		/// Only the warn value is compared, in ExpiryFlag; any other raw value falls back to quit.
		/// </summary>
		public const byte OB_EXPIRYFLAG_QUITONEXPIRY = 0;
		public const byte OB_EXPIRYFLAG_WARNONEXPIRY = 1;
		/// <summary>
		/// Capacities for the StringBuilder buffers handed to the DLL. The marshaller sizes the
		/// native buffer from the capacity, so these bound how much text the DLL can write back.
		/// </summary>
		public const int MIN_USERDATA_STRLEN = 2048;
		public const int MIN_ERROR_STRINGLEN = 2048;
		public const int MIN_APPNAME_STRLEN = 256;
		public const int MIN_APPCODE_STRLEN = 128;
		public const int OB_MIN_TEST_STRING = 1024;
		public const int OB_UC_STRLEN = 9;
		public const int OB_PC_STRLEN = 18;
		public const int OB_LC_STRLEN = 36;
		public const int OB_DATE_STRLEN = 11;
		public const int OBTEST_PREII_LIST = 5;
		public const int OBTEST_RUNNINGAPP_LIST = 45;
		public const int OB_VERSION_STRLEN = 12;

		/// <summary>
		/// Key names the ud* properties pass unchanged to udGetUserDataValue and
		/// udSetUserDataValue.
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

		/// <summary>
		/// The wrappers below treat each import's int return as a status, with 0 as success. Text
		/// is marshalled as ANSI C strings, and output strings are written into the StringBuilder
		/// passed in.
		/// </summary>
		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetLogfile([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetErrorString(int lValue, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int Test(int lValue, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetPath([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetUserDataValue([MarshalAs(UnmanagedType.LPStr)] StringBuilder szKey, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetUserDataValue([MarshalAs(UnmanagedType.LPStr)] StringBuilder szKey, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetUserCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetVersion([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetPCversion([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetEditions([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetAppName([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetAppName([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetProductCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetLicenseKey([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetAppCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetAppCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetProductID(int lValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int CheckLicense();

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetCurrentEdition(ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SetLanguage([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int HasExpiryData(ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetProductID([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer, ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetExpiryDate([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetExpiryFlag(ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int GetUnfinishedRegistration([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SaveProductCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SendRegistration2Printer();

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SendRegistration2Clipboard();

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int SendRegistrationByEmail();

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int PreviewRegistration();

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi)]
		public static extern int ValidateRegistration([MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer);

		/// <summary>
		/// EntryPoint maps the native AL_ and ALVH_ exports to MyDll-prefixed C# names, which
		/// leaves the plain names free for the public wrapper methods further down.
		/// </summary>
		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "AL_GetCount")]
		public static extern int MyDllAL_GetCount(ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "AL_ProductID")]
		public static extern int MyDllAL_ProductID(int nZbInd, ref int nProductID);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "AL_AppName")]
		public static extern int MyDllAL_AppName(int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szAppName);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "AL_UserCode")]
		public static extern int MyDllAL_UserCode(int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szUserCode);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "AL_ExpiryDate")]
		public static extern int MyDllAL_ExpiryDate(int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szExpiryDate);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "AL_VoluntaryReg")]
		public static extern int MyDllAL_VoluntaryReg(int nProductID, ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "AL_ExpiryFlags")]
		public static extern int MyDllAL_ExpiryFlags(int nProductID, ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "AL_IsCurrentEdition")]
		public static extern int MyDllAL_IsCurrentEdition(int nProductID, ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "ALVH_GetCount")]
		public static extern int MyDllALVH_GetCount(int nProductID, ref int nValue);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "ALVH_GetVersion")]
		public static extern int MyDllALVH_GetVersion(int nProductID, int nZbInd, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "ALVH_GetLicenseKey")]
		public static extern int MyDllALVH_GetLicenseKey(int nProductID, int nZbInd, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLicenseKey);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "ALVH_GetLicenseKeyEx")]
		public static extern int MyDllALVH_GetLicenseKeyEx(int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLicenseKey);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "ALVH_GetProductCode")]
		public static extern int MyDllALVH_GetProductCode(int nProductID, int nZbInd, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szProductCode);

		[DllImport("OBR6RUNT64.dll", CharSet = CharSet.Ansi, EntryPoint = "ALVH_GetProductCodeEx")]
		public static extern int MyDllALVH_GetProductCodeEx(int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szProductCode);
		#endregion

		#region Callbacks
		/// <summary>
		/// The code is a long, so both the -1 from DLLloaded and any int status fit. Nothing
		/// happens when no handler is attached.
		/// </summary>
		private void OnErrorEvent(long lErrCode, string strErrString)
		{
			if (ErrorEvent != null)
				ErrorEvent(this, new Wobr6runtEventArgs(lErrCode, strErrString));
		}


		#endregion


		#region Properties

		/// <summary>
		/// Reading this has side effects: when the probe failed, each read raises ErrorEvent and,
		/// in exception mode, throws instead of returning false. Since wrappers read it first,
		/// every call on a missing DLL reports once.
		/// </summary>
		public bool DLLloaded
		{
			get
			{
				if (!m_bDLLLoaded)
				{
					OnErrorEvent(-1L, "ERROR: Couldn't load the OBR6RUNT64.dll");
					if (m_bThrowExceptionOnDllError)
						throw new OBRegistrationException(-1, "Could not load OBR6RUNT64.dll");
				}
				return m_bDLLLoaded;
			}
		}

		private bool m_bThrowExceptionOnDllError = false;
		#endregion


		#region Methods
		/// <summary>
		/// Probes by calling GetAppName. If the DLL or the export cannot be found, P/Invoke throws,
		/// the catch swallows it and the flag stays false. The status code is ignored, so a DLL
		/// that loads but returns an error still counts as loaded. Because the flag is static and
		/// only ever set to true, once any instance succeeds, later instances see true.
		/// </summary>
		private void DLLinitialize()
		{
			StringBuilder szBuffer = new StringBuilder(MIN_APPNAME_STRLEN);

			szBuffer.Insert(0, '\0');		// cleanup strings
			try
			{
				GetAppName(szBuffer);		// check if we can load the obr6runt64.dll
				m_bDLLLoaded = true;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns the DLL's message for a code, starting from an empty buffer. GetErrorString's
		/// own status is discarded and not passed to ShowError, so looking up a message can never
		/// raise ErrorEvent or throw.
		/// </summary>
		public string ErrorString(int lErrCode)
		{
			StringBuilder szBuffer = new StringBuilder(MIN_ERROR_STRINGLEN);
			szBuffer.Insert(0, "");

			GetErrorString(lErrCode, szBuffer);
			return szBuffer.ToString();
		}
        /// <summary>
        /// Four specific codes get dedicated subclasses. Every other code, positive or negative,
        /// gets the base OBRegistrationException. Each carries the ErrorString text for its code.
        /// </summary>
        public OBRegistrationException GetException(int errorCode)
        {
            OBRegistrationException exception = null;

            switch (errorCode)
            {
                case -2147483597:	// wrong licence code
                    exception = new OBRegistrationLicenceFailedWrongLicenceCodeException(errorCode, ErrorString(errorCode));
                    break;
                case -2146434880:	// licence expired
                    exception = new OBRegistrationLicenceExpiredException(errorCode, ErrorString(errorCode));
                    break;
                case -2146434975:	// invalid product code
                    exception = new OBRegistrationLicenceInvalidProductCodeException(errorCode, ErrorString(errorCode));
                    break;
                case -2146434538:	// product not registered
                    exception = new OBRegistrationProductNotRegisteredException(errorCode, ErrorString(errorCode));
                    break;
                default:
                    exception = new OBRegistrationException(errorCode, ErrorString(errorCode));
                    break;
            }

            return exception;
        }
		/// <summary>
		/// Reinterprets the unsigned status bit for bit. For example, 2148532416u becomes
		/// -2146434880 (2148532416 − 4294967296), so GetException picks the expired exception for
		/// it.
		/// </summary>
		private void ShowError(UInt32 lErrCode)
		{
            int err = unchecked((int) lErrCode);
            ShowError(err);
        }
        /// <summary>
        /// Zero is success and is ignored. The event fires before the throw, so handlers see every
        /// error even in exception mode.
        /// </summary>
        private void ShowError(int lErrCode)
		{
			if (lErrCode != 0)
			{
				OnErrorEvent(lErrCode, ErrorString(lErrCode));

                if (m_bThrowExceptionOnDllError)
                {
                    throw GetException(lErrCode);
                }
			}
		}

		/// <summary>
		/// Setters return silently when the DLL is missing. Otherwise they copy the whole value
		/// into a fresh StringBuilder; a null value throws NullReferenceException at Substring
		/// before the DLL is reached.
		/// </summary>
		public string Version
		{
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				StringBuilder szBuffer = new StringBuilder();
				szBuffer.Insert(0, value.Substring(0, value.Length));
				ShowError(SetVersion(szBuffer));
			}
		}

		public string PCversion
		{
			set
			{
                if (!DLLloaded)
                    return;	// could not load OBR6RUNT64.dll

                StringBuilder szBuffer = new StringBuilder();
				szBuffer.Insert(0, value.Substring(0, value.Length));
				ShowError(SetPCversion(szBuffer));
			}
		}

		public string UserCode
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				// Capacity OB_UC_STRLEN (9) bounds the user code the DLL can return.
				StringBuilder szBuffer = new StringBuilder(OB_UC_STRLEN);
				szBuffer.Insert(0, '\0');		// cleanup strings
				ShowError(GetUserCode(szBuffer));
				return szBuffer.ToString();
			}
		}

		public string Editions
		{
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				StringBuilder szBuffer = new StringBuilder();
				szBuffer.Insert(0, value.Substring(0, value.Length));
				ShowError(SetEditions(szBuffer));
			}
		}

		public string Language
		{
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				StringBuilder szBuffer = new StringBuilder();
				szBuffer.Insert(0, value.Substring(0, value.Length));
				ShowError(SetLanguage(szBuffer));
			}
		}

		public string ApplicationName
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				// The getter's buffer is MIN_APPNAME_STRLEN (256) wide; the setter's buffer is
				// sized by the value itself.
				StringBuilder szBuffer = new StringBuilder(MIN_APPNAME_STRLEN);
				szBuffer.Insert(0, '\0');		// cleanup strings
				ShowError(GetAppName(szBuffer));
				return szBuffer.ToString();
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				StringBuilder szBuffer = new StringBuilder();
				szBuffer.Insert(0, value.Substring(0, value.Length));
				ShowError(SetAppName(szBuffer));
			}
		}

		public string ApplicationCode
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				StringBuilder szBuffer = new StringBuilder(MIN_APPCODE_STRLEN);
				szBuffer.Insert(0, '\0');		// cleanup strings
				ShowError(GetAppCode(szBuffer));
				return szBuffer.ToString();
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				StringBuilder szBuffer = new StringBuilder();
				szBuffer.Insert(0, value.Substring(0, value.Length));
				ShowError(SetAppCode(szBuffer));
			}
		}


		public string ProductCode
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				// The buffer uses MIN_APPCODE_STRLEN (128), not OB_PC_STRLEN.
				StringBuilder szBuffer = new StringBuilder(MIN_APPCODE_STRLEN);
				szBuffer.Insert(0, '\0');		// cleanup strings
				ShowError(GetProductCode(szBuffer));
				return szBuffer.ToString();
			}
		}


		public string LicenseKey
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				// The buffer uses MIN_APPCODE_STRLEN (128), not OB_LC_STRLEN.
				StringBuilder szBuffer = new StringBuilder(MIN_APPCODE_STRLEN);
				szBuffer.Insert(0, '\0');		// cleanup strings
				ShowError(GetLicenseKey(szBuffer));
				return szBuffer.ToString();
			}
		}

		public int ProductID
		{
			set
			{
				// Has no early return; the DLL call and error reporting happen only when the
				// library is loaded.
				if (DLLloaded) ShowError(SetProductID(value));
			}
		}

		public int CurrentEdition
		{
			get
			{
				if (!DLLloaded) return 0;	// could not load OBR6RUNT64.dll
				int nValue = 0;
				// On failure without exception mode, nValue keeps its initial 0.
				ShowError(GetCurrentEdition(ref nValue));
				return nValue;
			}
		}

		public DateTime ExpiryDate
		{
			get
			{
				if (!DLLloaded) return Convert.ToDateTime("1.1.1900");	// could not load OBR6RUNT64.dll
				// The buffer uses MIN_APPNAME_STRLEN (256) even though the text is a date.
				StringBuilder szBuffer = new StringBuilder(MIN_APPNAME_STRLEN);
				szBuffer.Insert(0, '\0');		// cleanup strings
				ShowError(GetExpiryDate(szBuffer));
				string strAux = szBuffer.ToString();
				string[] requiredDate;
				// Parts 0, 1 and 2 become year, month and day, in that order, for the DateTime
				// constructor. Fewer than three parts throws IndexOutOfRangeException. An empty or
				// non-numeric part, as when the DLL wrote nothing, throws FormatException.
				// Out-of-range numbers throw ArgumentOutOfRangeException.
				requiredDate = strAux.Split('.');
				DateTime dtmAux = new DateTime(Convert.ToInt32(requiredDate[0]), Convert.ToInt32(requiredDate[1]), Convert.ToInt32(requiredDate[2]));
				return dtmAux;
			}
		}

		public eOBexpiryFlag ExpiryFlag
		{
			get
			{
				eOBexpiryFlag EOBexpiryFlag;
				if (!DLLloaded) return eOBexpiryFlag.eObefQuitOnExpiry;	// could not load OBR6RUNT64.dll
				EOBexpiryFlag = eOBexpiryFlag.eObefQuitOnExpiry;
				int nValue = 0;
				int nResult = 0;
                nResult = GetExpiryFlag(ref nValue);
                ShowError(nResult);
				// A failed call leaves nValue at 0, so the result then stays at quit.
				if (nValue == OB_EXPIRYFLAG_WARNONEXPIRY)
					EOBexpiryFlag = eOBexpiryFlag.eObefWarnOnExpiry;

				return EOBexpiryFlag;
			}
		}

		/// <summary>
		/// Bypasses ShowError: a failing call neither raises ErrorEvent nor throws. It returns true
		/// only when the status is 0 and the flag is exactly 1.
		/// </summary>
		public bool ExpiryData
		{
			get
			{
				if (!DLLloaded) return false;	// could not load OBR6RUNT64.dll
				int nValue, nResult;
				nValue = 0;
				nResult = 0;
				nResult = HasExpiryData(ref nValue);
				if (nResult == 0 && nValue == 1)
					return true;
				return false;
			}
		}

		public string UnfinishedRegistration
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				// The buffer uses OB_PC_STRLEN (18).
				StringBuilder szBuffer = new StringBuilder(OB_PC_STRLEN);
				szBuffer.Insert(0, '\0');		// cleanup strings
				ShowError(GetUnfinishedRegistration(szBuffer));
				return szBuffer.ToString();
			}
		}

		public int AL_GetCount
		{
			get
			{
				if (!DLLloaded) return 0;	// could not load OBR6RUNT64.dll
				int nValue = 0;
				// Returns 0 both when the DLL is missing and when a failed call left nValue
				// untouched.
				ShowError(MyDllAL_GetCount(ref nValue));
				return nValue;
			}
		}

		/// <summary>
		/// Each ud* property reads or writes one key through the shared helpers below, which repeat
		/// the DLLloaded check and truncate long text.
		/// </summary>
		public string udCompanyName
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_COMPANYNAME);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_COMPANYNAME, value);
			}
		}

		public string udAddress
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_ADDRESS);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_ADDRESS, value);
			}
		}

		public string udCity
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_CITY);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_CITY, value);
			}
		}

		public string udZIP
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_ZIP);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_ZIP, value);
			}
		}

		public string udCountryCode
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_COUNTRYCODE);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_COUNTRYCODE, value);
			}
		}

		public string udAttention
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_ATTENTION);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_ATTENTION, value);
			}
		}

		public string udStateCounty
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_STATECOUNTY);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_STATECOUNTY, value);
			}
		}

		public string udTelephone
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_TELEPHONE);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_TELEPHONE, value);
			}
		}

		public string udFax
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_FAX);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_FAX, value);
			}
		}

		public string udEMail
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_EMAIL);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_EMAIL, value);
			}
		}

		public string udCustomerNo
		{
			get
			{
				if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
				return udGetUserDataValue(UDKEY_CUSTOMERNO);
			}
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				udSetUserDataValue(UDKEY_CUSTOMERNO, value);
			}
		}

		public string TestInternalFunc(int lValue, string strValue)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
			StringBuilder szBuffer = new StringBuilder(OB_MIN_TEST_STRING);
			// Keeps at most 1023 characters so the text fits the 1024 capacity. For example, a
			// 2000-character input sends its first 1023; a 10-character input goes whole. The same
			// buffer returns the DLL's output.
			szBuffer.Insert(0, strValue.Substring(0, (((strValue.Length) < OB_MIN_TEST_STRING) ? (strValue.Length) : (OB_MIN_TEST_STRING - 1))));	// at least 1024
			ShowError(Test(lValue, szBuffer));
			return szBuffer.ToString();
		}

		public string Path4RegistrationFiles
		{
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				StringBuilder szBuffer = new StringBuilder();
				szBuffer.Insert(0, value.Substring(0, value.Length));
				ShowError(SetPath(szBuffer));
			}
		}

		public string SetPathAndLogFileName
		{
			set
			{
				if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
				StringBuilder szBuffer = new StringBuilder();
				szBuffer.Insert(0, value.Substring(0, value.Length));
				ShowError(SetLogfile(szBuffer));
			}
		}

		/// <summary>
		/// Both buffers hold MIN_USERDATA_STRLEN (2048). Keys longer than 2047 characters are cut
		/// to 2047 before the call.
		/// </summary>
		public string udGetUserDataValue(string strKey)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
			int MAX_STRING = MIN_USERDATA_STRLEN;
			StringBuilder strwKey = new StringBuilder(MAX_STRING);
			strwKey.Insert(0, strKey.Substring(0, (((strKey.Length) < MAX_STRING) ? (strKey.Length) : (MAX_STRING - 1))));

			StringBuilder strwValue = new StringBuilder(MIN_USERDATA_STRLEN);
			strwValue.Insert(0, '\0');
			ShowError(GetUserDataValue(strwKey, strwValue));
			return strwValue.ToString();
		}

		/// <summary>
		/// Key and value are each cut to 2047 characters. A 3000-character value, for example, is
		/// stored as its first 2047. A null key or value throws before the DLL is called.
		/// </summary>
		public void udSetUserDataValue(string strKey, string strValue)
		{
			if (!DLLloaded) return;	// could not load OBR6RUNT64.dll
			int MAX_STRING = MIN_USERDATA_STRLEN;
			StringBuilder strwKey = new StringBuilder(MAX_STRING);
			strwKey.Insert(0, strKey.Substring(0, (((strKey.Length) < MAX_STRING) ? (strKey.Length) : (MAX_STRING - 1))));
			StringBuilder strwValue = new StringBuilder(MAX_STRING);
			strwValue.Insert(0, strValue.Substring(0, (((strValue.Length) < MAX_STRING) ? (strValue.Length) : (MAX_STRING - 1))));
			ShowError(SetUserDataValue(strwKey, strwValue));
		}

		public eLicenseCheckResult DoCheckLicense()
		{
            // Cast unchecked so the raw bits can be compared with the unsigned literal below.
            // ShowError runs first, so in exception mode any nonzero result throws and only eLcrOK
            // is ever returned.
            UInt32 lResult = unchecked ((UInt32)CheckLicense());
			ShowError(lResult);

			if (lResult == 0)
				return eLicenseCheckResult.eLcrOK;	// license OK
			// This is the same bit pattern as the expired case in GetException, -2146434880 as an
			// int.
			if (lResult == 2148532416u)
				return eLicenseCheckResult.eLcrExpired;	// License expired
			return eLicenseCheckResult.eLcrFailed4AnyReason;
		}

		/// <summary>
		/// Returns 0 when the DLL is missing or the call fails, so a caller cannot tell those cases
		/// apart from a real ID of 0.
		/// </summary>
		public int GetProductIDfromPC(string strProductCode)
		{
			StringBuilder szProductCode;
			if (DLLloaded)
			{
				szProductCode = new StringBuilder();
				szProductCode.Insert(0, strProductCode.Substring(0, strProductCode.Length));

				int nProductID = 0;
				int lResult = 0;
				lResult = GetProductID(szProductCode, ref nProductID);
				ShowError(lResult);
				if (lResult == 0)
					return nProductID;
			}
			return 0;
		}

		public bool SaveProductCode(string strProductCode)
		{
			StringBuilder szProductCode;
			if (DLLloaded)
			{
				szProductCode = new StringBuilder();
				szProductCode.Insert(0, strProductCode.Substring(0, strProductCode.Length));
				// Overload resolution picks the extern SaveProductCode(StringBuilder), not this
				// string method, so this is a DLL call and not recursion.
				int lResult = SaveProductCode(szProductCode);
				ShowError(lResult);
				if (lResult == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The four Do* send and preview methods share one pattern: true only on status 0, false
		/// otherwise. In exception mode a failure throws through ShowError instead of returning
		/// false.
		/// </summary>
		public bool DoSendRegistration2Printer()
		{
			if (DLLloaded)
			{
                int lResult = SendRegistration2Printer();
				ShowError(lResult);
				if (lResult == 0)
					return true;
			}
			return false;
		}

		public bool DoSendRegistration2Clipboard()
		{
			if (DLLloaded)
			{
                int lResult = SendRegistration2Clipboard();
				ShowError(lResult);
				if (lResult == 0)
					return true;
			}
			return false;
		}

		public bool DoSendRegistrationByEmail()
		{
			if (DLLloaded)
			{
                int lResult = SendRegistrationByEmail();
				ShowError(lResult);
				if (lResult == 0)
					return true;
			}
			return false;
		}

		public bool DoPreviewRegistration()
		{
			if (DLLloaded)
			{
                int lResult = PreviewRegistration();
				ShowError(lResult);
				if (lResult == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Unlike most wrappers, this does not call ShowError: the status is only mapped to the
		/// enum, with no ErrorEvent and no exception. A null key throws NullReferenceException.
		/// </summary>
		public eRegValidationResult DoValidateRegistration(string strLicenseKey)
		{
			UInt32 lResult;
			StringBuilder szLicenseKey;
			if (DLLloaded)
			{
                szLicenseKey = new StringBuilder();
                szLicenseKey.Insert(0, strLicenseKey.Substring(0, strLicenseKey.Length));
                lResult = unchecked ((UInt32)ValidateRegistration(szLicenseKey));

                switch (lResult)
                {
                    case 0:
                        return eRegValidationResult.eRvrRegistrationOK;
                    // Each of these three literals is one above the previous one; any code other
                    // than 0 and these three maps to eRvrRegistrationFailed.
                    case 2148532416u:	// licence expired
                        return eRegValidationResult.eRvrRegistrationDSAndAppExpired;
                    case 2148532417u:	// expiry date passed
                        return eRegValidationResult.eRvrRegistrationAppExpired;
                    case 2148532418u:	// data station licence expiry passed
                        return eRegValidationResult.eRvrRegistrationDSExpired;
                    default:
                        return eRegValidationResult.eRvrRegistrationFailed;
                }
            }
            return eRegValidationResult.eRvrRegistrationFailed;
		}

		/// <summary>
		/// Calls the DLL without reading DLLloaded, so no ErrorEvent fires up front. If the library
		/// is missing, the P/Invoke call itself throws.
		/// </summary>
		public int AL_ProductID(int nZbIndex)
		{
			int nProductID = 0;
			ShowError(MyDllAL_ProductID(nZbIndex, ref nProductID));
			return nProductID;
		}

		public string AL_AppName(int nProductID)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
			StringBuilder szBuffer = new StringBuilder(MIN_APPNAME_STRLEN);
			szBuffer.Insert(0, '\0');		// cleanup strings
			ShowError(MyDllAL_AppName(nProductID, szBuffer));
			return szBuffer.ToString();
		}

		public string AL_UserCode(int nProductID)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
			// The literal 9 equals OB_UC_STRLEN.
			StringBuilder szBuffer = new StringBuilder(9);
			szBuffer.Insert(0, '\0');		// cleanup strings
			ShowError(MyDllAL_UserCode(nProductID, szBuffer));
			return szBuffer.ToString();
		}

		public string AL_ExpiryDate(int nProductID)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
			// Returns the DLL's raw date text without parsing it, unlike ExpiryDate.
			StringBuilder szBuffer = new StringBuilder(OB_DATE_STRLEN);
			szBuffer.Insert(0, '\0');		// cleanup strings
			ShowError(MyDllAL_ExpiryDate(nProductID, szBuffer));
			return szBuffer.ToString();
		}

		public bool AL_IsCurrentEdition(int nProductID)
		{
			if (!DLLloaded) return false;	// could not load OBR6RUNT64.dll
			int nValue = 0;
			ShowError(MyDllAL_IsCurrentEdition(nProductID, ref nValue));
			// Any nonzero value counts as true; a failed call leaves 0 and gives false.
			return nValue == 0 ? false : true;
		}

		public bool AL_VoluntaryReg(int nProductID)
		{
			if (!DLLloaded) return false;	// could not load OBR6RUNT64.dll
			int nValue = 0;
			ShowError(MyDllAL_VoluntaryReg(nProductID, ref nValue));
			// Same mapping as AL_IsCurrentEdition: nonzero is true, and 0 or a failed call is
			// false.
			return nValue == 0 ? false : true;
		}

		public int AL_ExpiryFlags(int nProductID)
		{
			if (!DLLloaded) return 0;	// could not load OBR6RUNT64.dll

			int nValue = 0;
			// Returns the raw flags without mapping them to eOBexpiryFlag.
			ShowError(MyDllAL_ExpiryFlags(nProductID, ref nValue));
			return nValue;
		}

		public int ALVH_GetCount(int nProductID)
		{
			if (!DLLloaded) return 0;	// could not load OBR6RUNT64.dll
			int nValue = 0;
			// Returns 0 when the DLL is missing or the call leaves nValue untouched.
			ShowError(MyDllALVH_GetCount(nProductID, ref nValue));
			return nValue;
		}

		public string ALVH_GetVersion(int nProductID, int nZbInd)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
			// nZbInd is passed through unchanged; the buffer is OB_VERSION_STRLEN (12) wide.
			StringBuilder szBuffer = new StringBuilder(OB_VERSION_STRLEN);
			szBuffer.Insert(0, '\0');		// cleanup strings
			ShowError(MyDllALVH_GetVersion(nProductID, nZbInd, szBuffer));
			return szBuffer.ToString();
		}

		public string ALVH_GetLicenseKey(int nProductID, int nZbInd)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
			// The buffer is OB_LC_STRLEN (36) wide.
			StringBuilder szBuffer = new StringBuilder(OB_LC_STRLEN);
			szBuffer.Insert(0, '\0');		// cleanup strings
			ShowError(MyDllALVH_GetLicenseKey(nProductID, nZbInd, szBuffer));
			return szBuffer.ToString();
		}

		public string ALVH_GetProductCode(int nProductID, int nZbInd)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll
			// The buffer is OB_PC_STRLEN (18) wide.
			StringBuilder szBuffer = new StringBuilder(OB_PC_STRLEN);
			szBuffer.Insert(0, '\0');		// cleanup strings
			ShowError(MyDllALVH_GetProductCode(nProductID, nZbInd, szBuffer));
			return szBuffer.ToString();
		}

		public string ALVH_GetLicenseKeyEx(int nProductID, string strVersion)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll

			// Since MAX_STRING is always length + 1, the length test below always picks the full
			// length. A 5-character version, for example, gets MAX_STRING 6 and is sent whole. A
			// null version throws here.
			int MAX_STRING = strVersion.Length + 1;

			StringBuilder strwVersion = new StringBuilder(MAX_STRING);
			strwVersion.Insert(0, strVersion.Substring(0, (((strVersion.Length) < MAX_STRING) ? (strVersion.Length) : (MAX_STRING - 1))));
			StringBuilder szBuffer = new StringBuilder(OB_LC_STRLEN);
			szBuffer.Insert(0, '\0');		// cleanup strings
			ShowError(MyDllALVH_GetLicenseKeyEx(nProductID, strwVersion, szBuffer));
			return szBuffer.ToString();
		}

		public string ALVH_GetProductCodeEx(int nProductID, string strVersion)
		{
			if (!DLLloaded) return "";	// could not load OBR6RUNT64.dll

			int MAX_STRING = strVersion.Length + 1;

			StringBuilder strwVersion = new StringBuilder(MAX_STRING);
			// Same sizing as ALVH_GetLicenseKeyEx, so the whole version string is passed; only the
			// output buffer differs, at OB_PC_STRLEN.
			strwVersion.Insert(0, strVersion.Substring(0, (((strVersion.Length) < MAX_STRING) ? (strVersion.Length) : (MAX_STRING - 1))));
			StringBuilder szBuffer = new StringBuilder(OB_PC_STRLEN);
			szBuffer.Insert(0, '\0');		// cleanup strings
			ShowError(MyDllALVH_GetProductCodeEx(nProductID, strwVersion, szBuffer));
			return szBuffer.ToString();
		}

        /// <summary>
        /// Static, so the load status is shared by all instances in the process. Only DLLinitialize
        /// writes it, and only to true.
        /// </summary>
        private static bool m_bDLLLoaded = false;

        #endregion
    }
}
