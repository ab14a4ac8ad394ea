// Folder: Custom
// Date:   Nov 12, 07

using System;
using System.Windows.Forms;
using System.Reflection;


using MELTAZA.ELNOREN.Data;		// we are the facade type stuff
using MELTAZA.ELNOREN.Editors;	// ITranslation
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.OBAppCtrl;

using System.Runtime.Serialization.Formatters.Soap;


namespace MELTAZA.Galmevia.phsCommon
{
	public class phsLibraryValueSet
	{
		protected static MELTAZA.ELNOREN.Data.ILibraryValueSet _oLVS;		// pointer to the design-definition lvs object
		
		protected IProgrMngr	_IEditor;			// pointer to the editor
		private	bool			_bLE;				// true if log level is switched on
		private bool            _bLEequal;          // true if log-level shall not be switched 
		private int				_nTabCode = -1;		// tab this object belongs to
	
		public const string DBKEY_LASTPROGRAM = "LASTPROGRAM";

		// LValue-set parameters
		public const string LVSTYPE    = "PHS_FAVORITS_V1.0.0";
		public const string LVSNAME    = "Favorits of the Pediatric Child System";

		public const string EDITORSCMNID = "phsEdBASE";

        private static UInt64 _gUIDprogMngr;
	
	
		public phsLibraryValueSet(IProgrMngr IEditor, int nTabCode) { // constructor 
			_IEditor = IEditor;
			_nTabCode = nTabCode;
			if (_IEditor != null) {
				_bLE = ((OBLogLevels)_IEditor.Log).LogLevelIsSwitchedOn(eLogLevel.prog_mngr);
				_bLEequal = ((OBLogLevels)_IEditor.Log).LogLevelIsSwitchedOn(eLogLevel.prog_mngr_think);
			}
		}



		protected bool LVS_LoadFromDB() {

			// ... check in the db if the LValueSets exists ...

			LibraryValueSetQueryEventArgs qeLVSaTask = new LibraryValueSetQueryEventArgs();	// the event we will call to query the values
			qeLVSaTask.LibraryValueSetDefinition = new LibraryValueSet();
			qeLVSaTask.LibraryValueSetDefinition.LibraryValueSetType = phsLibraryValueSet.LVSTYPE;

			//.................................................................................play
			_IEditor.OnLibraryValueSetQueryOfTypeEx(qeLVSaTask);
			//.................................................................................play

			if (qeLVSaTask.ProcessedSuccessfully) {
				// we have the definition of what we were looking for -> let's do a second query to return the lvs with the values

				_oLVS = new LibraryValueSet();	
				_oLVS.LibraryValueSetType = phsLibraryValueSet.LVSTYPE;
				_oLVS.LibraryValueSetName = phsLibraryValueSet.LVSNAME;

				LibraryValueSetQueryEventArgs lvsqea = new LibraryValueSetQueryEventArgs();
				lvsqea.LibraryValueSetsToProcess.Add(_oLVS);								// add the lvs we have

				_IEditor.OnLibraryValueSetLoadRequiredEx(lvsqea);							// raise the query lvs event

				if ((lvsqea.ProcessedSuccessfully) && (lvsqea.LibraryValueSetsReturned != null) && (lvsqea.LibraryValueSetsReturned.Count > 0)) {
					_oLVS = lvsqea.LibraryValueSetsReturned[0];
					return true;
				}
				LogAny("ERROR occurred at ProgrMngr: failed to query LVS.");
				
			} else { // <= end: if (qeLVSaTask.ProcessedSuccessfully) {
				if (LogLevelProgrMngr) Log("No favorite programs found at DB for current job.");
			}
			
			return false;
		}


		protected bool LVS_SaveToDB() { // === LVS_SaveToDB() ===
			LibraryValueSet lvsDel = new LibraryValueSet();
			lvsDel.LibraryValueSetType = phsLibraryValueSet.LVSTYPE;
			lvsDel.LibraryValueSetName = phsLibraryValueSet.LVSNAME;

			LibraryValueSetQueryEventArgs ldelqea = new LibraryValueSetQueryEventArgs();
			ldelqea.LibraryValueSetsToProcess.Add(lvsDel);								// add the lvs we want to delete

			_IEditor.OnLibraryValueSetDeletionRequiredEx(ldelqea);						// raise the delete the lvs event
			
			LibraryValueSetQueryEventArgs lvsqea = new LibraryValueSetQueryEventArgs();
			lvsqea.LibraryValueSetsToProcess.Add(_oLVS);								// add the lvs we want to save

			_IEditor.OnLibraryValueSetSaveRequiredEx(lvsqea);							// raise the save lvs event

			bool bSuccess = lvsqea.ProcessedSuccessfully;

			if (bSuccess) {
				if (LogLevelProgrMngr) Log("ProgrMngr: Successfully saved favorit list to the DB.");
			} else {
				LogAny("ERROR occurred at ProgrMngr: Could not save LVS");
			}
			return bSuccess;
		} // === LVS_SaveToDB() ===


		protected int LVS_CopyToFavorits(Programs oFavorits) { // === LVS_CopyToFavorits() ===
			oFavorits.Clear();
			int nProgs = 0;
			if ((_oLVS != null) && (_oLVS.AllLibraryValues.Count  > 0)) {
				
				foreach (MELTAZA.ELNOREN.Data.ILibraryValue oLVout in _oLVS.AllLibraryValues) {
					if (LogLevelProgrMngr) Log("ProgrMngr: found program with key='" + oLVout.Key + "'.");

					OBProgram oProgr = (OBProgram)DeserialiseSoap((string)oLVout.Value);
					if (oProgr != null) {
						oProgr._ulUID = phsLibraryValueSet.ProgMngrUIDget();
						oFavorits.Add(oProgr);
						nProgs++;
					}
				}
			}
			return nProgs;
		} // == LVS_CopyToFavorits() ===


		protected void LVS_CopyToLVS(Programs oFavorits) { // === LVS_CopyToLVS() ===
			_oLVS = null;
			_oLVS = new LibraryValueSet();
			_oLVS.LibraryValueSetType = phsLibraryValueSet.LVSTYPE;
			_oLVS.LibraryValueSetName = phsLibraryValueSet.LVSNAME;
			int nContInd = 0;
			oFavorits.Reset();			// reset the index => we start iteration at 0
			foreach (OBProgram oProgrInd in oFavorits) {
				LVS_FavoritAdd(oProgrInd, nContInd++);
			}
		} // === LVS_CopyToLVS() ===


		protected void LVS_FavoritAdd(OBProgram oProgr, int nZbContInd) { // === LVS_FavoritAdd() ===
			if (oProgr == null) return;
			string strSoap = SerialiseObject(oProgr);
			_oLVS.SetValue("FAVORIT_"+nZbContInd.ToString(), strSoap);
		} // === LVS_FavoritAdd() ===


		protected string SerialiseObject(object obj) { // === SerialiseObject() ===
			System.IO.MemoryStream					stream		= new System.IO.MemoryStream();
			System.Runtime.Serialization.Formatters.Soap.SoapFormatter fmt		= new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
			fmt.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			fmt.Serialize(stream, obj);
			stream.Position = 0;
			System.IO.StreamReader sr = new System.IO.StreamReader(stream);
			return sr.ReadToEnd();
		} // === SerialiseObject() ===



		protected object DeserialiseSoap(string soap) { // === DeserialiseSoap() ===
			// *** Deserialising from string ***
			System.IO.MemoryStream					stream		= new System.IO.MemoryStream();
			System.IO.StreamWriter					sw			= new System.IO.StreamWriter(stream);
			System.Runtime.Serialization.Formatters.Soap.SoapFormatter fmt		= new SoapFormatter();
			fmt.Binder = new MELTAZA.Galmevia.ARCHIVE.MyoDlg.InfoBinder();	// only simple data and program types, as LVS_FavoritAdd writes

			sw.AutoFlush = true;
			sw.Write(soap);
			stream.Position = 0;

			// resolve file assembly version mismatch:
			ResolveEventHandler eHandler = new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			AppDomain.CurrentDomain.AssemblyResolve += eHandler;

			object rval = null;
			try {
				rval = fmt.Deserialize(stream);
			} catch (System.Exception ex) {
				LogAny("Error when trying to deserialize: " + ex.Message);
			}
			// resolve file assembly version mismatch:
			AppDomain.CurrentDomain.AssemblyResolve -= eHandler;

			return rval;
		} // === DeserialiseSoap() ===



		// used when deserialising from a different server or library version than is currently used
		protected Assembly CurrentDomain_AssemblyResolve( object sender, ResolveEventArgs args ) {
			LogAny("Deserialization, unresolved name: " + args.Name);
			Assembly myAssembly = null;

			if (args.Name == "phsCommon") {
				myAssembly = Assembly.GetExecutingAssembly();
				LogAny("  -> explict assignment of reference to phsCommon " + ((myAssembly==null) ? "failed" : "succeeded") + ".");
			}

			return myAssembly;
		} // === CurrentDomain_AssemblyResolve() ===


		// == log helper functions ==
		public OBLog LogObject { // === LogObject, get ===
			get {
				return _IEditor.Log;
			}
		} // === LogObject, get ===

		public void Log(string strMsg) { // === Log() ===
			if (_IEditor != null) {
				_IEditor.Log.Log(strMsg);
			}
		} // === Log() ===

		public void Log(string strMsg, bool bNewLine) { // === Log() ===
			if (_IEditor != null) {
				_IEditor.Log.Log(strMsg, bNewLine);
			}
		} // === Log() ===

		public bool LogLevelProgrMngr { // === LogLevelProgrMngr, get ===
			get {
				return _bLE;
			}
		} // === LogLevelProgrMngr, get ===

		public void LogAny(string strMsg) { // === LogAny() ===
			if (_IEditor != null) {
                if (((OBLogLevels)_IEditor.Log).AnyLogLevelSwitchedON)
                {
                    _IEditor.Log.Log(strMsg);
                }
			}
		} // === LogAny() ===

		public bool LE {
			get {
				return _bLE;
			}
		}
        public bool LEequal
        {
            get
            {
                return _bLEequal;
            }
        }

		public bool LogAnyEnabled { // === LogAnyEnabled, get ===
			get {
                return LogObject == null ? false : ((OBLogLevels)LogObject).AnyLogLevelSwitchedON;
			}
		} // === LogAnyEnabled, get ===

		public static UInt64 ProgMngrUIDget() {
			return (++_gUIDprogMngr);
		}


    } // === phsLibraryValueSet ===
} // === namespace MELTAZA.Galmevia.phsCommon ===
