/*
 * Wraps a native registration library, OBR6RUNT.dll, as one .NET class whose properties and
 * methods marshal strings through StringBuilder buffers and turn the DLL's int status codes into
 * events, exceptions or result enums. The constructor probes the DLL once and stores the outcome
 * in a static flag. Almost every member checks the DLLloaded property before any native call and
 * returns an empty or default value when the DLL is missing. Nonzero codes go through ShowError,
 * which raises ErrorEvent and then throws a typed OBRegistrationException only if the instance was
 * built with the throwing option. The license-check and validation methods map codes to enums
 * themselves.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MELTAZA.Galmevia.Registration
{
	/// <summary>
	/// Wrapper for 'OBR6RUNT.dll'
	///</summary>
	public class WOBR6RUNT : ELNOREN.Applications.IWOBR6RUNT
	{
		/// <summary>
		/// Static, so it is shared by every instance in the process: once any constructor's probe
		/// succeeds it stays true, and nothing here resets it.
		/// </summary>
		private static bool					m_bDLLLoaded							= false;
		public const byte OB_EXPIRYFLAG_QUITONEXPIRY 		= 0;
		public const byte OB_EXPIRYFLAG_WARNONEXPIRY 		= 1;

		/// <summary>
		/// Buffer capacities handed to the native side for output strings; the user data methods
		/// also cap outgoing keys and values at one less than MIN_USERDATA_STRLEN.
		/// </summary>
		public const int MIN_USERDATA_STRLEN 				= 2048;
		public const int MIN_ERROR_STRINGLEN 				= 2048;
		public const int MIN_APPNAME_STRLEN 				= 256;
		public const int MIN_APPCODE_STRLEN 				= 128;
		public const int OB_MIN_TEST_STRING				= 1024;

		/// <summary>
		/// Exact buffer capacities for the short fixed-format fields read back from the DLL; each
		/// getter allocates its StringBuilder with the matching constant.
		/// </summary>
		public const int OB_UC_STRLEN 					= 9;
		public const int OB_PC_STRLEN 					= 18;
		public const int OB_LC_STRLEN 					= 36;
		public const int OB_DATE_STRLEN 					= 11;
		public const int OBTEST_PREII_LIST 				= 5;
		public const int OBTEST_RUNNINGAPP_LIST 			= 45;
		public const int OB_VERSION_STRLEN 				= 12;

		/// <summary>
		/// Key names passed to GetUserDataValue and SetUserDataValue by the ud* properties below.
		/// </summary>
		private const string UDKEY_COMPANYNAME				= "CompanyName";
		private const string UDKEY_ADDRESS					= "Address";
		private const string UDKEY_CITY					= "City";
		private const string UDKEY_ZIP						= "PostcodeZIP";
		private const string UDKEY_COUNTRYCODE				= "CountryCode";
		private const string UDKEY_ATTENTION				= "Attention";
		private const string UDKEY_STATECOUNTY				= "StateCounty";
		private const string UDKEY_TELEPHONE				= "Telephone";
		private const string UDKEY_FAX						= "Fax";
		private const string UDKEY_EMAIL					= "eMail";
		private const string UDKEY_CUSTOMERNO				= "OBcustomerNo";

		[DllImport("kernel32.dll")]
		private static extern IntPtr LoadLibrary( string dllname );

		[DllImport("kernel32.dll")]
		private static extern int FreeLibrary( IntPtr	hModule );

		/// <summary>
		/// Each OBR6RUNT.dll import returns an int status that callers treat as success only when
		/// it is zero; StringBuilder parameters are marshalled as ANSI strings, with the builder's
		/// capacity setting the room the native side can write into.
		/// </summary>
		[DllImport("OBR6RUNT.dll")]
		public static extern int SetLogfile( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetErrorString( int lValue, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int Test( int lValue, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetPath( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetUserDataValue( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szKey, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetUserDataValue( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szKey, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetUserCode( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetVersion( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetPCversion( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetEditions( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetAppName( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetAppName( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetProductCode( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetLicenseKey( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetAppCode( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetAppCode( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetProductID( int lValue );

		[DllImport("OBR6RUNT.dll")]
		public static extern int CheckLicense();

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetCurrentEdition( ref int nValue );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SetLanguage( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int HasExpiryData( ref int nValue );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetProductID( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer, ref int nValue );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetExpiryDate( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetExpiryFlag( ref int nValue );

		[DllImport("OBR6RUNT.dll")]
		public static extern int GetUnfinishedRegistration( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SaveProductCode( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		[DllImport("OBR6RUNT.dll")]
		public static extern int SendRegistration2Printer();

		[DllImport("OBR6RUNT.dll")]
		public static extern int SendRegistration2Clipboard();

		[DllImport("OBR6RUNT.dll")]
		public static extern int SendRegistrationByEmail();

		[DllImport("OBR6RUNT.dll")]
		public static extern int PreviewRegistration();

		[DllImport("OBR6RUNT.dll")]
		public static extern int ValidateRegistration( [MarshalAs(UnmanagedType.LPStr)] StringBuilder szBuffer );

		/// <summary>
		/// These imports give the native AL_ and ALVH_ entry points MyDll-prefixed C# names so the
		/// public wrapper methods further down can reuse the plain names.
		/// </summary>
		[DllImport("OBR6RUNT.dll", EntryPoint = "AL_GetCount")]
		public static extern int MyDllAL_GetCount( ref int nValue );

		[DllImport("OBR6RUNT.dll", EntryPoint = "AL_ProductID")]
		public static extern int MyDllAL_ProductID( int nZbInd, ref int nProductID );

		[DllImport("OBR6RUNT.dll", EntryPoint = "AL_AppName")]
		public static extern int MyDllAL_AppName( int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szAppName );

		[DllImport("OBR6RUNT.dll", EntryPoint = "AL_UserCode")]
		public static extern int MyDllAL_UserCode( int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szUserCode );

		[DllImport("OBR6RUNT.dll", EntryPoint = "AL_ExpiryDate")]
		public static extern int MyDllAL_ExpiryDate( int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szExpiryDate );

		[DllImport("OBR6RUNT.dll", EntryPoint = "AL_VoluntaryReg")]
		public static extern int MyDllAL_VoluntaryReg( int nProductID, ref int nValue );

		[DllImport("OBR6RUNT.dll", EntryPoint = "AL_ExpiryFlags")]
		public static extern int MyDllAL_ExpiryFlags( int nProductID, ref int nValue );

		[DllImport("OBR6RUNT.dll", EntryPoint = "AL_IsCurrentEdition")]
		public static extern int MyDllAL_IsCurrentEdition( int nProductID, ref int nValue );

		[DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetCount")]
		public static extern int MyDllALVH_GetCount( int nProductID, ref int nValue );

		[DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetVersion")]
		public static extern int MyDllALVH_GetVersion( int nProductID, int nZbInd, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion );

		[DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetLicenseKey")]
		public static extern int MyDllALVH_GetLicenseKey( int nProductID, int nZbInd, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLicenseKey );

		[DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetLicenseKeyEx")]
		public static extern int MyDllALVH_GetLicenseKeyEx( int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLicenseKey );

		[DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetProductCode")]
		public static extern int MyDllALVH_GetProductCode( int nProductID, int nZbInd, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szProductCode );

		[DllImport("OBR6RUNT.dll", EntryPoint = "ALVH_GetProductCodeEx")]
		public static extern int MyDllALVH_GetProductCodeEx( int nProductID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szVersion, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szProductCode );

		/// <summary>
		/// Raised by ShowError for every nonzero native status and by DLLloaded whenever the DLL is
		/// found missing, before any exception is thrown.
		/// </summary>
		public event EventHandler<Wobr6runtEventArgs>	ErrorEvent;

		/// <summary>
		/// Gate used by nearly every member: a true result lets the native call proceed. When
		/// false, each read raises ErrorEvent with code -1 and either throws or returns false,
		/// depending on the constructor option.
		/// </summary>
		public bool DLLloaded
		{
			get
			{
				bool bL = m_bDLLLoaded;
				if ( !bL )
				{
					OnErrorEvent( -1, "ERROR: Couldn't load the OBR6RUNT.dll" );
					bL = m_bThrowExceptionOnDllError;
					if ( bL )
					{
						throw new OBRegistrationException(-1, "Could not load OBR6Runt.dll");
					}
				}
				return m_bDLLLoaded;
			}
		}

		/// <summary>
		/// Set only by the constructors; it decides whether DLL load failures and nonzero native
		/// codes throw or are only reported through ErrorEvent.
		/// </summary>
		private bool						m_bThrowExceptionOnDllError = false;

		/// <summary>
		/// Without the flag, failures are reported through ErrorEvent only and never thrown.
		/// </summary>
		public WOBR6RUNT()
		{
			DLLinitialize();
		}

		public WOBR6RUNT( bool bThrowExceptionOnDllErrors )
		{
			// The flag must be stored before the probe, though the probe itself never consults it.
			m_bThrowExceptionOnDllError = bThrowExceptionOnDllErrors;
			DLLinitialize();
		}

		/// <summary>
		/// Takes a long so both int codes and the -1 load-failure code fit; it raises the event
		/// only when a handler is attached, which cannot yet be true during construction.
		/// </summary>
		private void OnErrorEvent( long lErrCode, string strErrString )
		{
		  if( ErrorEvent != null )
		  {
				ErrorEvent( this, new Wobr6runtEventArgs( lErrCode, strErrString) );
		  }
		}

		/// <summary>
		/// Probes the DLL by calling GetAppName into a scratch buffer. Reaching the next line means
		/// the library loaded and the entry point resolved. Any exception, such as the runtime
		/// failing to find the DLL, is swallowed and leaves the static flag as it was.
		/// </summary>
		private void DLLinitialize()
		{
			StringBuilder sb = new StringBuilder(MIN_APPNAME_STRLEN);
			sb.Insert(0, (char)0);
			try
			{
				GetAppName(sb);
				m_bDLLLoaded = true;
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Fetches the native message text for a code into a 2048-character buffer. It does not
		/// consult DLLloaded, so it relies on being called after a native call has already
		/// succeeded in reaching the DLL.
		/// </summary>
		public string ErrorString( int lErrCode )
		{
			StringBuilder sb = new StringBuilder(MIN_ERROR_STRINGLEN);
			sb.Insert( 0, "" );
			GetErrorString( lErrCode, sb );
			return sb.ToString();
		}


		/// <summary>
		/// Chooses an exception subclass by exact status code. Each case passes the code and its
		/// native message text on; any code not listed falls back to the base
		/// OBRegistrationException.
		/// </summary>
		public OBRegistrationException GetException( int errorCode )
		{
			OBRegistrationException oobrEx = null;
			switch( errorCode )
			{
				// The hex literals exceed int.MaxValue, so unchecked casts are needed to turn them
				// into the negative int values the native calls return.
				case unchecked((int)0x80000033):
					oobrEx = new OBRegistrationLicenceFailedWrongLicenceCodeException( errorCode, ErrorString( errorCode ) );
					break;
				case unchecked((int)0x801000C0):
					oobrEx = new OBRegistrationLicenceExpiredException( errorCode, ErrorString( errorCode ) );
					break;
				case unchecked((int)0x80100061):
					oobrEx = new OBRegistrationLicenceInvalidProductCodeException( errorCode, ErrorString( errorCode ) );
					break;
				case unchecked((int)0x80100216):
					oobrEx = new OBRegistrationProductNotRegisteredException( errorCode, ErrorString( errorCode ) );
					break;
				default:
					oobrEx = new OBRegistrationException( errorCode, ErrorString( errorCode ) );
					break;
			}
			return oobrEx;
		}

		/// <summary>
		/// Used where a status was cast to uint for hex comparisons; the cast back keeps the bit
		/// pattern under unchecked arithmetic, so the int case labels in GetException still match.
		/// </summary>
		private void ShowError( uint	lErrCode )
		{
			int lErrCodeInt = (int) lErrCode;
			ShowError( lErrCodeInt );
		}

		private void ShowError( int	lErrCode )
		{
			// Zero is success and produces no event and no exception.
			if( lErrCode != 0 )
			{
				// The event always fires first, so subscribers see the error even when an
				// exception follows.
				OnErrorEvent( lErrCode, ErrorString( lErrCode ) );
				if( m_bThrowExceptionOnDllError )
				{
					string strMessage = "OBR6RUNT.dll returned error code " + lErrCode.ToString() + ": " + ErrorString( lErrCode );
					throw GetException( lErrCode );
				}
			}
		}

		/// <summary>
		/// Version no.of your app
		/// </summary>
		public string Version
		{
			// Substring(0, value.Length) copies the whole string, so a null value throws before
			// any native call. The builder grows to fit and is sent as an ANSI string.
			set{
				if( DLLloaded )
				{
					StringBuilder sb = new StringBuilder();
					sb.Insert( 0, value.Substring( 0, value.Length ) );
					ShowError( SetVersion( sb ) );
				}
			}
		}

		/// <summary>
		/// OB test internal function: Used in OBSM
		/// </summary>
		public string PCversion
		{
			set{
				if( DLLloaded )
				{
					StringBuilder sb = new StringBuilder();
					sb.Insert( 0, value.Substring( 0, value.Length ) );
					ShowError( SetPCversion( sb ) );
				}
			}
		}

		/// <summary>
		/// Returns the user code
		/// </summary>
		public string UserCode
		{
			get
			{
				// A missing DLL gives an empty string instead of a native call.
				if( !DLLloaded ) return "";
				// Capacity OB_UC_STRLEN limits how many characters the native side can write back.
				StringBuilder strUserCode = new StringBuilder(OB_UC_STRLEN);
				strUserCode.Insert(0, (char)0);
				ShowError( GetUserCode( strUserCode ) );
				return strUserCode.ToString();
			}
		}

		/// <summary>
		/// application editions/flavours, as string
		/// </summary>
		public string Editions
		{
			set{
				if( DLLloaded )
				{
					StringBuilder sb = new StringBuilder();
					sb.Insert( 0, value.Substring( 0, value.Length ) );
					ShowError( SetEditions( sb ) );
				}
			}
		}

		/// <summary>
		/// You need to write your own translations for some specific messages
		/// </summary>
		public string Language
		{
			set{
				if( DLLloaded )
				{
					StringBuilder sb = new StringBuilder();
					sb.Insert( 0, value.Substring( 0, value.Length ) );
					ShowError( SetLanguage( sb ) );
				}
			}

		}

		/// <summary>
		/// Application name used for registration
		/// </summary>
		public string ApplicationName		{
			get{
				if( !DLLloaded ) return "";
				// This getter reads the same entry point the constructor uses as its load probe.
				StringBuilder sb = new StringBuilder(MIN_APPNAME_STRLEN);
				sb.Insert(0, (char)0);
				ShowError( GetAppName( sb ) );
				return sb.ToString( );
			}
			set{
				if( DLLloaded )
				{
					StringBuilder sb = new StringBuilder();
					sb.Insert( 0, value.Substring( 0, value.Length ) );
					ShowError( SetAppName( sb ) );
				}
			}

		}

		/// <summary>
		/// Application code used for registration
		/// </summary>
		public string ApplicationCode
		{
			get
			{
				if( !DLLloaded ) return "";
				StringBuilder sb = new StringBuilder(MIN_APPCODE_STRLEN);
				sb.Insert( 0, (char)0);
				ShowError( GetAppCode( sb ) );
				return sb.ToString( );
			}
			set
			{
				if( DLLloaded )
				{
					StringBuilder sb = new StringBuilder();
					sb.Insert( 0, value.Substring( 0, value.Length ) );
					ShowError( SetAppCode( sb ) );
				}
			}
		}

		/// <summary>
		/// Product code (only after registration)
		/// </summary>
		public string ProductCode
		{
			get
			{
				if( !DLLloaded ) return "";
				// Product code and license key reuse the application-code buffer size rather than
				// the shorter OB_PC_STRLEN and OB_LC_STRLEN used by the ALVH methods.
				StringBuilder sb = new StringBuilder(MIN_APPCODE_STRLEN);
				sb.Insert( 0, (char)0);
				ShowError( GetProductCode( sb ) );
				return sb.ToString( );
			}
		}

		/// <summary>
		/// License key returned by OB software depot after registration
		/// </summary>
		public string LicenseKey
		{
			get
			{
				if( !DLLloaded ) return "";
				StringBuilder sb = new StringBuilder(MIN_APPCODE_STRLEN);
				sb.Insert( 0, (char)0);
				ShowError( GetLicenseKey( sb ) );
				return sb.ToString( );
			}
		}

		/// <summary>
		/// ProductID (just numbered from 1 to n)
		/// </summary>
		public int ProductID		{
			set{
				// Passes the integer straight through; the setter does nothing when the DLL is
				// missing.
				if( DLLloaded ) ShowError( SetProductID( value ) );
			}
		}

		/// <summary>
		/// Data: current edition of the application
		/// </summary>
		public int CurrentEdition
		{
			get
			{
				if( !DLLloaded ) return 0;
				int lEdition = 0;
				ShowError( GetCurrentEdition( ref lEdition ) );
				return lEdition;
			}
		}

		/// <summary>
		/// Data: Expirydate retrieved from software depot for this user
		/// </summary>
		public DateTime ExpiryDate
		{
			get
			{
				// Without the DLL, a fixed 1900 date is returned instead of throwing.
				if( !DLLloaded ) return Convert.ToDateTime( "1.1.1900" );
				StringBuilder strExpDate = new StringBuilder(MIN_APPNAME_STRLEN);
				strExpDate.Insert(0, (char)0);
				// With exceptions off, a failing status is only reported, and parsing still runs
				// on whatever the buffer holds.
				ShowError( GetExpiryDate( strExpDate ) );
				string strConvert = strExpDate.ToString();
				string[] strParse;
				DateTime XpDate;
				char[] tokens = new char[1];
				tokens[0]='.';
				// The native text is expected as three dot-separated integers in year, month, day
				// order, because that is how they feed the DateTime constructor. Fewer than three
				// parts throws IndexOutOfRangeException, and a non-numeric part throws
				// FormatException.
				strParse = strConvert.Split( tokens );
				XpDate = new DateTime( Convert.ToInt32( strParse[0] ), Convert.ToInt32( strParse[1] ), Convert.ToInt32( strParse[2] ) );
				return XpDate;
			}
		}

		/// <summary>
		/// Data: ExpiryFlags retrieved from software depot for this user
		/// </summary>
		public eOBexpiryFlag ExpiryFlag
		{
			get
			{
				eOBexpiryFlag	ret;
				if( !DLLloaded ) return eOBexpiryFlag.eObefQuitOnExpiry;
				// Quit-on-expiry is the default; only a native flag exactly equal to
				// OB_EXPIRYFLAG_WARNONEXPIRY (1) switches to warn, so 0 and any other value all
				// map to quit.
				ret = eOBexpiryFlag.eObefQuitOnExpiry;
				int lFlag = 0;
				int nRC = 0;

				nRC = GetExpiryFlag( ref lFlag );
				ShowError( nRC );
				if(lFlag == OB_EXPIRYFLAG_WARNONEXPIRY )	ret = eOBexpiryFlag.eObefWarnOnExpiry;
				return ret;
			}
		}

		/// <summary>
		/// Data: Does the registration file has expiry data for this user?
		/// </summary>
		public bool ExpiryData
		{
			get
			{
				int lData;
				int nRC;
				if( !DLLloaded ) return false;
				lData = 0;
				nRC = 0;
				// The status here bypasses ShowError, so a failing call neither raises ErrorEvent
				// nor throws; it simply yields false.
				nRC = HasExpiryData(ref lData);
				if(nRC == 0)
				{
					// True only when the native value equals 1, the same value as the
					// warn-on-expiry constant; any other value gives false.
					if(lData == OB_EXPIRYFLAG_WARNONEXPIRY ) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Data: Last unfinished registration: reactivate product code
		/// </summary>
		public string UnfinishedRegistration
		{
			get
			{
				if( !DLLloaded ) return "";
				// Sized with OB_PC_STRLEN, the same capacity the ALVH product-code getters use.
				StringBuilder strPC = new StringBuilder(OB_PC_STRLEN);
				strPC.Insert(0, (char)0);
				ShowError( GetUnfinishedRegistration( strPC ) );
				return strPC.ToString( );
			}
		}

		//Access to AL
		public int AL_GetCount		{
			get{
				// Reports how many entries the DLL's AL list holds; ProductCode-style per-entry
				// lookups below take IDs obtained through AL_ProductID.
				if( !DLLloaded ) return 0;
				int nCount = 0;
				ShowError( MyDllAL_GetCount( ref nCount ) );
				return nCount;
			}
		}


		// User data -----------------------------------------

		/// <summary>
		/// CompanyName, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udCompanyName
		{
			// The DLLloaded check here returns before udGetUserDataValue's own check, so a missing
			// DLL raises ErrorEvent only once per access.
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_COMPANYNAME ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_COMPANYNAME, value ); }
		}

		/// <summary>
		/// Address, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udAddress
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_ADDRESS ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_ADDRESS, value ); }
		}

		/// <summary>
		/// City, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udCity
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_CITY ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_CITY, value ); }
		}

		/// <summary>
		/// Postcode, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udZIP
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_ZIP ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_ZIP, value ); }
		}

		/// <summary>
		/// CountryCode, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udCountryCode
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_COUNTRYCODE ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_COUNTRYCODE, value ); }
		}

		/// <summary>
		/// Attention, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udAttention
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_ATTENTION ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_ATTENTION, value ); }
		}

		/// <summary>
		/// StateCounty, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udStateCounty
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_STATECOUNTY ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_STATECOUNTY, value ); }
		}

		/// <summary>
		/// Telephone, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udTelephone
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_TELEPHONE ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_TELEPHONE, value ); }
		}

		/// <summary>
		/// Fax, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udFax
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_FAX ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_FAX, value ); }
		}

		/// <summary>
		/// eMail, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udEMail
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_EMAIL ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_EMAIL, value ); }
		}

		/// <summary>
		/// OBcustomerNo, string, up to 2047 chars (MIN_USERDATA_STRLEN)
		/// </summary>
		public string udCustomerNo
		{
			get { if( !DLLloaded ) return ""; else return udGetUserDataValue( UDKEY_CUSTOMERNO ); }
			set { if( DLLloaded ) udSetUserDataValue( UDKEY_CUSTOMERNO, value ); }
		}

		/// <summary>
		/// OB test internal function: Used in OBSM
		/// </summary>
		public string TestInternalFunc( int lValue, string strValue )
		{
			if( !DLLloaded ) return "";
			StringBuilder szRet=new StringBuilder(OB_MIN_TEST_STRING);
			// The same buffer carries the input and the native result: the input is cut to at most
			// 1023 characters, Test may overwrite it in place, and the builder's final contents
			// are returned.
			szRet.Insert( 0, strValue.Substring( 0, strValue.Length < OB_MIN_TEST_STRING ? strValue.Length : OB_MIN_TEST_STRING-1 ) );
			ShowError(Test( lValue, szRet ));
			return szRet.ToString();
		}

		/// <summary>
		/// OBRUNT.dll saves data to/read from files in this directory (avoid problems with alll kinds of virus scanners and their export, import of files from C:\ directory)
		/// Usage: oOBR6RUNT.Path4RegistrationFiles = Path.GetDirectoryName( am_strAIPath );
		/// </summary>
		public string Path4RegistrationFiles
		{
			set
			{
				if( DLLloaded )
				{
					StringBuilder sb = new StringBuilder();
					// Sends the directory string unchanged; like the other setters, a null value
					// throws and a missing DLL makes this a no-op.
					sb.Insert( 0, value.Substring( 0, value.Length ) );
					ShowError( SetPath( sb ) );
				}
			}
		}

		/// <summary>
		/// OBR6RUNT.dll logfile
		/// Usage: oOBR6RUNT.SetPathAndLogFileName = Path.GetDirectoryName( am_strAIPath ) + "\\" + Path.GetFileNameWithoutExtension( am_strAIPath ) + ".log";
		/// </summary>
		public string SetPathAndLogFileName
		{
			set
			{
				if( DLLloaded )
				{
					StringBuilder sb = new StringBuilder();
					sb.Insert( 0, value.Substring( 0, value.Length ) );
					ShowError( SetLogfile( sb ) );
				}
			}
		}

		/// <summary>
		/// Called by udCompanyName and others in this class
		/// </summary>
		public string udGetUserDataValue( string strKey )
		{
			if( !DLLloaded ) return "";
			// Keys longer than 2047 characters are cut to 2047 so they fit the 2048 capacity. The
			// value buffer has the same capacity, so values read back are limited by the native
			// side to that room.
			int nSize = MIN_USERDATA_STRLEN;
			StringBuilder sb = new StringBuilder(nSize);
			sb.Insert( 0, strKey.Substring( 0, strKey.Length < nSize ? strKey.Length : nSize-1 ) );
			StringBuilder sbValue = new StringBuilder(MIN_USERDATA_STRLEN);
			sbValue.Insert( 0, (char)0);
			ShowError(GetUserDataValue( sb, sbValue ));
			return sbValue.ToString();
		}

		/// <summary>
		/// Called by udCompanyName and others in this class
		/// </summary>
		public void udSetUserDataValue( string strKey, string strValue)
		{
			if( !DLLloaded ) return;
			int nSize = MIN_USERDATA_STRLEN;
			StringBuilder sb = new StringBuilder(nSize);
			// Both key and value are truncated to nSize-1: a 3000-character value sends only its
			// first 2047 characters, and shorter strings go through whole.
			sb.Insert( 0, strKey.Substring( 0, strKey.Length < nSize ? strKey.Length : nSize-1 ) );
			StringBuilder sbValue = new StringBuilder(nSize);
			sbValue.Insert( 0, strValue.Substring( 0, strValue.Length < nSize ? strValue.Length : nSize-1 ) );
			ShowError(SetUserDataValue( sb, sbValue));
		}

		/// <summary>
		/// Do registration check
		/// </summary>
		public eLicenseCheckResult DoCheckLicense()
		{
			// Casting to uint lets the status be compared with an unsuffixed hex literal.
			// ShowError runs first, so with exceptions on, any nonzero code throws before the enum
			// mapping, and the Expired and Failed results are reached only with exceptions off.
			uint rc = (uint) CheckLicense();
			ShowError(rc);
			if( rc == 0 ) return eLicenseCheckResult.eLcrOK;
			if( rc == 0x801000C0 ) return eLicenseCheckResult.eLcrExpired;
			return eLicenseCheckResult.eLcrFailed4AnyReason;
		}

		/// <summary>
		/// Registration check that hands back the native code instead of reporting it (PHS editor, 111).
		/// </summary>
		public eLicenseCheckResult CheckLicense( ref int nError )
		{
			// This overload calls the parameterless native CheckLicense. It skips both ShowError
			// and the DLLloaded gate, so it never raises ErrorEvent or throws for a nonzero code;
			// the raw status is left in nError for the caller.
			nError = CheckLicense();
			if( nError == 0 ) return eLicenseCheckResult.eLcrOK;
			if( (uint) nError == 0x801000C0 ) return eLicenseCheckResult.eLcrExpired;
			return eLicenseCheckResult.eLcrFailed4AnyReason;
		}

		/// <summary>
		/// Only not-finished registrations (product code entered manually). Returns the Product ID if the product code is found, this is always > 0
		/// </summary>
		/// <param name="strProductCode"></param>
		/// <returns></returns>
		public int GetProductIDfromPC(string strProductCode)
		{
			// Returns 0 both when the DLL is missing and when the lookup status is nonzero, so 0
			// is the not-found value. With exceptions on, a nonzero status throws before that
			// return.
			if( DLLloaded )
			{
				StringBuilder sb = new StringBuilder();
				sb.Insert( 0, strProductCode.Substring( 0, strProductCode.Length ) );
				int lProductID = 0;
				int rc = 0;
				rc = GetProductID( sb, ref lProductID );
				ShowError( rc );
				if( rc == 0 ) return( lProductID );
			}
			return 0;
		}

		/// <summary>
		/// Only not-finished registrations (product code entered manually). Returns true if the product code is found, then there was an entry in the log file to move into the registration file
		/// </summary>
		/// <param name="strProductCode"></param>
		/// <returns></returns>
		public bool SaveProductCode(string strProductCode)
		{
			if( DLLloaded )
			{
				StringBuilder sb = new StringBuilder();
				sb.Insert( 0, strProductCode.Substring( 0, strProductCode.Length ) );
				// Overload resolution picks the native SaveProductCode here, because the argument
				// is a StringBuilder rather than a string.
				int rc = SaveProductCode( sb );
				ShowError( rc );
				if( rc == 0 ) return true;
			}
			return false;
		}

		/// <summary>
		/// (Only MS Windows) Scroll to the printer you want to use. This prints the registration information file ("registration.obr") onto the selected printer.
		/// </summary>
		public bool DoSendRegistration2Printer()
		{
			if( DLLloaded )
			{
				// The Do* senders share one shape: skip when the DLL is missing, report a nonzero
				// code through ShowError, then return true only for a zero status.
				int rc = SendRegistration2Printer();
				ShowError( rc );
				if( rc == 0 ) return true;
			}
			return false;
		}

		/// <summary>
		/// Send registration to clipboard
		/// </summary>
		public bool DoSendRegistration2Clipboard()
		{
			if( DLLloaded )
			{
				int rc = SendRegistration2Clipboard();
				ShowError( rc );
				if( rc == 0 ) return true;
			}
			return false;
		}

		/// <summary>
		/// Send registration per mail
		/// </summary>
		public bool DoSendRegistrationByEmail()
		{
			if( DLLloaded )
			{
				int rc = SendRegistrationByEmail();
				ShowError( rc );
				if( rc == 0 ) return true;
			}
			return false;
		}

		/// <summary>
		/// (Only MS Windows) This opens the previewer for the registration information file ("registration.obr")
		/// </summary>
		public bool DoPreviewRegistration()
		{
			if( DLLloaded )
			{
				int rc = PreviewRegistration();
				ShowError( rc );
				if( rc == 0 ) return true;
			}
			return false;
		}

		/// <summary>
		/// Registartion file (registration.obr) can be validated here
		/// </summary>
		public eRegValidationResult DoValidateRegistration(string strLicenseKey)
		{
			if( DLLloaded )
			{
				StringBuilder sb = new StringBuilder();
				sb.Insert( 0, strLicenseKey.Substring( 0, strLicenseKey.Length ) );
				// The status is never passed to ShowError, so validation failures raise no event
				// and no exception. The four listed codes map to specific results, and every other
				// code, including a missing DLL, yields eRvrRegistrationFailed.
				uint rc = (uint) ValidateRegistration(sb);
				if( rc == 0 ) return eRegValidationResult.eRvrRegistrationOK;
				if( rc == 0x801000C0 ) return eRegValidationResult.eRvrRegistrationDSAndAppExpired;
				if( rc == 0x801000C1 ) return eRegValidationResult.eRvrRegistrationAppExpired;
				if( rc == 0x801000C2 ) return eRegValidationResult.eRvrRegistrationDSExpired;
			}
			return eRegValidationResult.eRvrRegistrationFailed;
		}
		//*************************
		//Access to AL
		public int AL_ProductID(int nZbIndex)
		{
			// Unlike its neighbours, this method calls the native side without first consulting
			// DLLloaded, and returns 0 if the call writes nothing.
			int nProdID = 0;
			ShowError( MyDllAL_ProductID( nZbIndex, ref nProdID) );
			return nProdID;
		}
		public string AL_AppName(int nProductID)
		{
			if( !DLLloaded ) return "";
			StringBuilder sb = new StringBuilder(MIN_APPNAME_STRLEN);
			sb.Insert( 0, (char)0);
			ShowError( MyDllAL_AppName( nProductID, sb ) );
			return sb.ToString();
		}
		public string AL_UserCode(int nProductID)
		{
			if( !DLLloaded ) return "";
			StringBuilder strUC = new StringBuilder(OB_UC_STRLEN);
			strUC.Insert(0, (char)0);
			ShowError( MyDllAL_UserCode( nProductID, strUC ) );
			return strUC.ToString();
		}
		public string AL_ExpiryDate(int nProductID)
		{
			if( !DLLloaded ) return "";
			StringBuilder strXD = new StringBuilder(OB_DATE_STRLEN);
			strXD.Insert(0, (char)0);
			ShowError( MyDllAL_ExpiryDate( nProductID, strXD ) );
			return strXD.ToString();
		}
		public bool AL_IsCurrentEdition(int nProductID)
		{
			if( !DLLloaded ) return false;
			int nValue = 0;
			ShowError( MyDllAL_IsCurrentEdition( nProductID, ref nValue) );
			// Any nonzero native value counts as true, not just 1.
			return nValue == 0 ? false : true;
		}
		public bool AL_VoluntaryReg(int nProductID)
		{
			if( !DLLloaded ) return false;
			int nValue = 0;
			ShowError( MyDllAL_VoluntaryReg( nProductID, ref nValue) );
			return nValue == 0 ? false : true;
		}
		public int AL_ExpiryFlags(int nProductID)
		{
			if( !DLLloaded ) return 0;
			int nValue = 0;
			ShowError( MyDllAL_ExpiryFlags(nProductID,ref nValue) );
			return nValue;
		}
		public int ALVH_GetCount(int nProductID)
		{
			if( !DLLloaded ) return 0;
			int nValue = 0;
			ShowError( MyDllALVH_GetCount(nProductID,ref nValue) );
			return nValue;
		}
		public string ALVH_GetVersion(int nProductID, int nZbInd)
		{
			if( !DLLloaded ) return "";
			StringBuilder strValue = new StringBuilder(OB_VERSION_STRLEN);
			strValue.Insert(0, (char)0);
			ShowError(MyDllALVH_GetVersion(nProductID,nZbInd,strValue));
			return strValue.ToString();
		}
		public string ALVH_GetLicenseKey(int nProductID, int nZbInd)
		{
			if( !DLLloaded ) return "";
			StringBuilder strValue = new StringBuilder(OB_LC_STRLEN);
			strValue.Insert(0, (char)0);
			ShowError(MyDllALVH_GetLicenseKey(nProductID,nZbInd,strValue));
			return strValue.ToString();
		}
		public string ALVH_GetProductCode(int nProductID, int nZbInd)
		{
			if( !DLLloaded ) return "";
			StringBuilder strValue = new StringBuilder(OB_PC_STRLEN);
			strValue.Insert(0, (char)0);
			ShowError(MyDllALVH_GetProductCode(nProductID,nZbInd,strValue));
			return strValue.ToString();
		}
		public string ALVH_GetLicenseKeyEx(int nProductID, string strVersion)
		{
			if( !DLLloaded ) return "";
			// Capacity is Length + 1, so the truncation condition always holds and the whole
			// version string is sent. For "1.2", nSize is 4, 3 < 4, and Substring(0, 3) copies all
			// three characters. A null version throws on the Length read.
			int nSize = strVersion.Length + 1;
			StringBuilder strIn = new StringBuilder(nSize);
			strIn.Insert( 0, strVersion.Substring( 0, strVersion.Length < nSize ? strVersion.Length : nSize-1 ) );
			StringBuilder strOut = new StringBuilder(OB_LC_STRLEN);
			strOut.Insert(0, (char)0);
			ShowError(MyDllALVH_GetLicenseKeyEx(nProductID,strIn,strOut));
			return strOut.ToString();
		}
		public string ALVH_GetProductCodeEx(int nProductID, string strVersion)
		{
			if( !DLLloaded ) return "";
			int nSize = strVersion.Length + 1;
			StringBuilder strIn = new StringBuilder(nSize);
			strIn.Insert( 0, strVersion.Substring( 0, strVersion.Length < nSize ? strVersion.Length : nSize-1 ) );
			// The output buffer is OB_PC_STRLEN, the same capacity as the index-based
			// ALVH_GetProductCode, while the input handling matches ALVH_GetLicenseKeyEx exactly.
			StringBuilder strOut = new StringBuilder(OB_PC_STRLEN);
			strOut.Insert(0, (char)0);
			ShowError(MyDllALVH_GetProductCodeEx(nProductID,strIn,strOut));
			return strOut.ToString();
		}
		//End. Func helpers ---------------------------------
	}
}
