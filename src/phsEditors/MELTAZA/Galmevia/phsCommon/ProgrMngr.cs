/*
 * Manages the hand-controller programs: seven built-in standard programs and a user list of
 * favorits that is stored as a library value set. It tracks which program is currently selected by
 * UID, where 0 means none, and finds that program by matching a snapshot of the current UI or
 * device values against both lists. It copies values between programs and the shared
 * AdjustableControls in both directions. It also saves and restores the last settings in the
 * DataBlob, as one SOAP-serialized program plus a few separate keys. Selection changes update the
 * caption, the combo editor and the TMEM program fields.
 */
namespace MELTAZA.Galmevia.phsCommon
{
//#####################################################################################################
using System;
using System.Runtime.Serialization.Formatters.Soap;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.OBComParser;



[Serializable()]
public class ProgrMngr : phsLibraryValueSet, IProgram
{
	#region _______private_members______________________________________________________________________

	/// <summary>
	/// Built-in programs created in the constructor; searched before the favorits in every lookup,
	/// so a standard program wins over a favorit with the same UID or name.
	/// </summary>
	private Programs _oStdPrograms;
	/// <summary>
	/// User favorits; each change made here is mirrored into _oLVS with LVS_CopyToLVS and then
	/// persisted with LVS_SaveToDB.
	/// </summary>
	private Programs _oFavorits;
	/// <summary>
	/// UID of the selected program in either list; 0 means no program is selected, and
	/// FavoritOverwriteEx refuses UID 0 for that reason.
	/// </summary>
	private ulong    _ulCurrentProgram;
	/// <summary>
	/// Standard program number from the last saved or loaded settings; TransferUIvalues2Program
	/// restores it offline when asked for an offline name.
	/// </summary>
	private int      _nLastUsedStdProgram;
	/// <summary>
	/// True while LastSettingsLoadFromDataBlob pushes stored values into the UI; during that time
	/// LastSettingsSaveToDataBlob returns false without writing anything.
	/// </summary>
	private bool     _bLastSettingsCurrentlyLoading;
	/// <summary>
	/// Program name from the last saved or loaded settings, used offline in the same way as
	/// _nLastUsedStdProgram.
	/// </summary>
	private string   _strLastUsedProgramName = "";

	#endregion private_members

	#region _______public_methods_______________________________________________________________________

	public ProgrMngr( IProgrMngr IEditor, int nTabCode  )	:	base( IEditor, nTabCode )
	{
		// The library value set that the favorits are copied into and persisted from; type and
		// name are taken from the base-class constants.
		_oLVS = new LibraryValueSet();
		_oLVS.LibraryValueSetType = LVSTYPE;
		_oLVS.LibraryValueSetName = LVSNAME;

		// instantiate the OBProgram objects of the standard programs
		_oStdPrograms = new Programs();
		_oFavorits    = new Programs();

		// a few steps to achieve more readibility, and a better maintainability   
		short ND320 = 1024;
		short THD   = 1024;
		short BST   = 271;
				
		// Standard number n (1 to 7) is paired with translation index 197+n, matching
		// StandardProgramNameGet. Each entry gets a fresh UID from ProgMngrUIDget. The entries
		// differ only in the name, the two numbers after it and the three values after the two
		// ND320 arguments.
		_oStdPrograms.Add( new OBProgram( _IEditor, "StdProg1=DMC",					1, 198, phsLibraryValueSet.ProgMngrUIDget(), 
										    ND320, ND320, 1, 1024, 1024, eMotionDirection.Lo, THD, BST ) );
		
		_oStdPrograms.Add( new OBProgram( _IEditor, "StdProg2=DMC LowInput",		2, 199, phsLibraryValueSet.ProgMngrUIDget(),
											ND320, ND320, 1, 484, 484, eMotionDirection.Lo, THD, BST ) );
		
		_oStdPrograms.Add( new OBProgram( _IEditor,	"StdProg3=AutoControl LowInput",3, 200, phsLibraryValueSet.ProgMngrUIDget(), 
											ND320, ND320, 1, 484, 0,   eMotionDirection.Lo, THD, BST ) );
		
		_oStdPrograms.Add( new OBProgram( _IEditor, "StdProg4=Digital",				4, 201, phsLibraryValueSet.ProgMngrUIDget(),  
											ND320, ND320, 1,   0, 0,   eMotionDirection.Lo, THD, BST ) );
	
		_oStdPrograms.Add( new OBProgram( _IEditor, "StdProg5=VarioControl",		5, 202, phsLibraryValueSet.ProgMngrUIDget(),  
											ND320, ND320, 3, 1024, 1024, eMotionDirection.Lo, THD, BST ) );

		_oStdPrograms.Add( new OBProgram( _IEditor, "StdProg6=Dual",				6, 203, phsLibraryValueSet.ProgMngrUIDget(),  
											ND320, ND320, 2,   0,   0, eMotionDirection.Lo, THD, BST ) );

		_oStdPrograms.Add( new OBProgram( _IEditor, "StdProg7=EVO Digital", 		7, 204, phsLibraryValueSet.ProgMngrUIDget(),  
											ND320, ND320, 4,   0,   0, eMotionDirection.Lo, THD, BST ) );

	}


	public Programs Favorits
	{
		get	{ return _oFavorits; }
	}

	public Programs StdPrograms
	{
		get	{ return _oStdPrograms; }
	}

	public ulong CurrentlySelectedProgramUID
	{
		get	{ return _ulCurrentProgram; }
	}


	/// <summary>
	/// Returns the first program with this UID, searching the standard programs and then the
	/// favorits and skipping null entries; returns null when no program has the UID.
	/// </summary>
	public OBProgram ProgramGetByUID( ulong ulUID )
	{
		_oStdPrograms.Reset();
		foreach (OBProgram oProgramCurr in _oStdPrograms)
			if ( (oProgramCurr != null) && (oProgramCurr._ulUID == ulUID) )
				return oProgramCurr;
		_oFavorits.Reset();
		foreach (OBProgram oProgramCurr in _oFavorits)
			if ( (oProgramCurr != null) && (oProgramCurr._ulUID == ulUID) )
				return oProgramCurr;
			
		return null;
	}
	

	/// <summary>
	/// Exact, case-sensitive name match over the favorits only; null when nothing matches.
	/// </summary>
	public OBProgram FavoritGetByName( string strProgName )
	{
		_oFavorits.Reset();
		foreach (OBProgram oProgramCurr in _oFavorits)
			if ( (oProgramCurr != null) && (oProgramCurr.InternalProgramName == strProgName ) )
				return oProgramCurr;
			
		return null;
	}


    /// <summary>
    /// Replaces the favorit with the given UID by oProgramNew, which takes over the old UID so that
    /// _ulCurrentProgram and other UID references still resolve. Returns false for a null program,
    /// for UID 0 or when no favorit has the UID. Nothing is persisted here.
    /// </summary>
    public bool FavoritOverwriteEx(ulong _ulUID, OBProgram oProgramNew)
	{
		if( (oProgramNew != null) && ( _ulUID>0 ) )
		{
			for( int i =0; i<_oFavorits.m_aData.Count; i++)
			{
				OBProgram oProgramCurr = (OBProgram)_oFavorits.m_aData[i];
				if( oProgramCurr._ulUID == _ulUID)
				{
					oProgramNew._ulUID    = oProgramCurr._ulUID;
					_oFavorits.m_aData[i] = oProgramNew;
					return true;
				}
			}
		}
		return false;
	}


	public void DebugProgramList()
	{
		DebugProgramList( true, true );
	}

	/// <summary>
	/// Writes each non-null program of the chosen lists to the log, and nothing at all when the
	/// ProgrMngr log level is off.
	/// </summary>
	public void DebugProgramList( bool bListStdPrograms, bool bListFavorits )
	{
		// early break
		if ( LogLevelProgrMngr == false )
			return; 
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
		if ( bListStdPrograms == true )
		{
			Log( "ProgrMngr: Listing of all the currently existing StandardPrograms" );
			for ( int i=0; i < _oStdPrograms.m_aData.Count; i++)
			{	
				OBProgram oProgramCurr = (OBProgram) _oStdPrograms.m_aData[i];
				if (oProgramCurr != null)
					oProgramCurr.LogContent( this );
			}
		}
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
		if ( bListFavorits == true )
		{
			Log( "ProgrMngr: Listing of all the currently existing FAVORITS" );
			for ( int i=0; i < _oFavorits.m_aData.Count; i++)
			{	
				OBProgram oProgramCurr = (OBProgram) _oFavorits.m_aData[i];
				if (oProgramCurr != null)
					oProgramCurr.LogContent( this );
			}
		}
	}


	/// <summary>
	/// Selects a program only if the UID resolves in one of the lists. Otherwise _ulCurrentProgram
	/// is left unchanged, an error is logged and null is returned.
	/// </summary>
	public OBProgram CurrentlySelectedProgramSet( ulong ulUID )
	{
		OBProgram oProgram = ProgramGetByUID( ulUID );
		if( oProgram != null )
		{
			if ( LogLevelProgrMngr == true )
				Log("ProgrMngr: assigned as CURRENTLY SELECTED PROGram: " + 
					(( oProgram._nStandardProgramNo > 0 ) ? "standard program" : "favorit (program)") +
					" '" + oProgram.InternalProgramName + "'." );

			_ulCurrentProgram = ulUID;

			
			
			return oProgram;
		}

		if (LogAnyEnabled == true)
			LogAny("ERROR: ProgrMngr.AssignProgramToCurrentlySelectedByUID() - internal UID " 
					+ ulUID.ToString() + " doesn't represent an existing program object!");
		return null;
	}


	/// <summary>
	/// Shortcut that always treats the program as selected online, with no customizing-level
	/// difference.
	/// </summary>
	public void CaptionDisplay( string strProgramName, int nStdProgrNo, eProgramMatchResult ePmr )
	{
		bool bDiffAtCustSet = false;
		CaptionDisplay( strProgramName, nStdProgrNo, ePmr, false, ref bDiffAtCustSet );
	}

	/// <summary>
	/// Builds the three caption parts from translation texts. A Different result with
	/// bDiffAtCustSet set blanks everything. Otherwise a standard number above 0 replaces the name;
	/// for example, 3 gives text 312, then "3", then the standard name. Comment 1 is picked by
	/// connection state and bOfflineSelected, and comment 2 by match result. An empty name leaves
	/// both comments empty.
	/// </summary>
	public void CaptionDisplay( string strProgramName, int nStdProgrNo, eProgramMatchResult ePmr, 
								bool bOfflineSelected, ref bool bDiffAtCustSet )
	{
		string strCmnt1 = "";
		string strCmnt2 = "";
		
		// Programm ist gar nicht mehr definiert - alles löschen! 
		if ( (ePmr == eProgramMatchResult.Different) && (bDiffAtCustSet != false) )
		{
			strProgramName = "";
		}
		else
		{
			// Name des Standardprogramms holen.
			if ( nStdProgrNo > 0 )
				strProgramName = _IEditor.Editor.translate( 312 ) + " " + nStdProgrNo.ToString() 
					+ " " + StandardProgramNameGet( nStdProgrNo );

			// *** hier entsprechende Caption anzeigen
			if( strProgramName.Length > 0 )
			{
				if ( _IEditor.Editor.SynchronizationState == eConnectionState.Online )
					strCmnt1 = _IEditor.Editor.translate( 218 );
				else
				if (bOfflineSelected == true )
					strCmnt1 = _IEditor.Editor.translate( 223 );
				else
					strCmnt1 = _IEditor.Editor.translate( 221 );
			
				switch( ePmr )
				{
					case eProgramMatchResult.Equal:		    break;
					case eProgramMatchResult.Different:		strCmnt2 = "( " +  _IEditor.Editor.translate( 222 ) + " )";	break;
					case eProgramMatchResult.EqualByName:	strCmnt2 = "( " +  _IEditor.Editor.translate( 219 ) + " )";	break;
				}
			}
		}

		_IEditor.Editor.CaptionSet( strCmnt1, strCmnt2, strProgramName );
	}
	


	public void SelectProgramByDeviceInformation()
	{
		// UID 0 marks a temporary snapshot that belongs to neither list; it only carries the
		// current UI values into the match.
		OBProgram oProgram = new OBProgram(0);
		TransferUIvalues2Program( ref oProgram );
		SelectProgramByMatchingProgram( oProgram, "SettingsAtDevice" );
	}


	// typeless programm passed, because variegated objects plugg in here .... 
	public void SelectProgramByMatchingProgram( OBProgram oProgram2MatchWith, string strDebugInfoProgr)
	{
		// Both start as the no-match state, so a failed search leaves Different and no customizing
		// difference.
		eProgramMatchResult ePmr2Compare = eProgramMatchResult.Different;
		bool bDiffAtCustSet = false;

		// first determine the program matching the passed program settings
		OBProgram oFoundPgm	= FindProgramMatching( oProgram2MatchWith, ref ePmr2Compare, ref bDiffAtCustSet, strDebugInfoProgr );
		ulong ulOld = _ulCurrentProgram;
		// Only an Equal or EqualByName match selects; any other outcome deselects by setting the
		// UID to 0.
		if ( (oFoundPgm != null) & ((ePmr2Compare == eProgramMatchResult.Equal) || (ePmr2Compare == eProgramMatchResult.EqualByName)) )
			CurrentlySelectedProgramSet( oFoundPgm._ulUID );
		else
			_ulCurrentProgram = 0;
		
		// inform editors that selected program has changed!!!
		if (ulOld != _ulCurrentProgram)
		{
			phsEdBASE oEditor = _IEditor.Editor.EditorByTabCodeGet( (int)eTabDesignations.EdCmb );
			if (oEditor != null)
				oEditor.ProgramSelectionControl_UpdateSelectedItem();

			// if no program is selected anymore, the program name at the tmem is erased
			if( _ulCurrentProgram == 0 ) 
			{
				phsEdBASE._oTMEM.ProgramName	   = "";
				phsEdBASE._oTMEM.StandardProgramNo = 0;

				// When the user data in the TMEM differs, the whole TMEM is rewritten with
				// company, user and Bluetooth name; otherwise only sections 1 and 2, which were
				// just cleared above, are written.
				if( _IEditor.Editor.TMEMuserDataDiffer() )
				{
					if ( ((OBLogLevels) _IEditor.Log).LogLevelIsSwitchedOn( eLogLevel.TMEM ) == true )
						Log( "TMEM: writing entire TMEM (including user name and company) caus the program has been reset." );
					phsEdBASE._oTMEM.CompanyName	 = phsEdBASE._strCompanyName;	
					phsEdBASE._oTMEM.UserName		 = phsEdBASE._strUserName;
					phsEdBASE._oTMEM.BluetoothID	 = ((StdComLayer) phsEdBASE._oPHScom).BluetoothName;	
					_IEditor.Editor.ConnProgrCtrlsAssignState();
					_IEditor.Editor.CmdStackWriteTMEMinvoke( null, true );
				}
				else
				{
					if ( ((OBLogLevels) _IEditor.Log).LogLevelIsSwitchedOn( eLogLevel.TMEM ) == true )
						Log( "TMEM: writing TMEM section 1+2 caus the program has been reset." );
					_IEditor.Editor.CmdStackWriteTMEMinvoke( new byte[] {1,2}, false );
				}
			}
		}

		// The caption always shows the incoming program's name and number with the match result,
		// whether or not a program was selected.
		CaptionDisplay( oProgram2MatchWith.InternalProgramName, oProgram2MatchWith._nStandardProgramNo, ePmr2Compare, false, ref bDiffAtCustSet );
		
	}

	/// <summary>
	/// Tries the standard programs first and then the favorits, and returns the first entry whose
	/// result is not Different, with ePmr set to that result. When nothing matches it returns null
	/// and ePmr stays Different.
	/// </summary>
	public OBProgram FindProgramMatching( OBProgram oProgram2MatchWith, 
										  ref eProgramMatchResult ePmr, ref bool bDiffAtCustSet, string strDebugInfoProgr2MatchWith )
	{
		ePmr = eProgramMatchResult.Different;
		
		// check the standard program list first - here the execution time of a 'compare' doesn't matter
		_oStdPrograms.Reset();
		foreach (OBProgram oProgramCurr in _oStdPrograms)
		{
			// bDiffAtCustSet is shared by reference across all candidates, so the value left by
			// one comparison is what the next one starts with.
			ePmr = FindProgramMatching( oProgram2MatchWith, oProgramCurr, ref bDiffAtCustSet, strDebugInfoProgr2MatchWith );
			if ( ePmr != eProgramMatchResult.Different)
				return oProgramCurr;
		}
		// now check all the favorits which name differs from the standarprogram names
		_oFavorits.Reset();
		foreach (OBProgram oProgramCurr in _oFavorits)
		{
			ePmr = FindProgramMatching( oProgram2MatchWith, oProgramCurr, ref bDiffAtCustSet, strDebugInfoProgr2MatchWith );
			if ( ePmr != eProgramMatchResult.Different)
				return oProgramCurr;
		}

		return null;	// there'll be no program found
	}


	/// <summary>
	/// Two stages. First a candidate is EqualByName if both carry the same standard number above 0,
	/// or else the same non-empty name. Then a full settings comparison upgrades it to Equal. If
	/// that comparison fails and reports a customizing-level difference, the result drops back to
	/// Different. An EqualByName without such a difference stays EqualByName.
	/// </summary>
	private eProgramMatchResult FindProgramMatching( OBProgram oProgram2MatchWith, OBProgram oProgramAtInternalLists,
													 ref bool bDiffAtCustSet, string strDebugInfoProgr2MatchWith )
	{
		eProgramMatchResult ePmr = eProgramMatchResult.Different;

		// at first check if the program is a standard program ... 
		if ( (oProgram2MatchWith._nStandardProgramNo > 0 )  && (oProgram2MatchWith._nStandardProgramNo == oProgramAtInternalLists._nStandardProgramNo ) )
		{	
			ePmr = eProgramMatchResult.EqualByName;
		}
		else
			// .. if it's no standardprogram, look if program name matches a program in the internal favorit list	
			if ( ( oProgram2MatchWith.InternalProgramName.Length > 0 ) &&
				 ( oProgramAtInternalLists.InternalProgramName.Length > 0 ) && 
				 ( oProgram2MatchWith.InternalProgramName == oProgramAtInternalLists.InternalProgramName ) )
			{
				ePmr = eProgramMatchResult.EqualByName;
			}

		// if the equality be proven only by the name of the program, 
		// have a look at the program settings
		if ( ePmr != eProgramMatchResult.Different )
		{
			if ( oProgramAtInternalLists.Equal( oProgram2MatchWith, true, ref bDiffAtCustSet, this, 
													"ProgramFromDB", strDebugInfoProgr2MatchWith ) == true  ) 
				ePmr = eProgramMatchResult.Equal;
			else
				if ( ( ePmr == eProgramMatchResult.EqualByName ) && ( bDiffAtCustSet == true ) )
				{
					if ( ((OBLogLevels) _IEditor.Log).LogLevelIsSwitchedOn( eLogLevel.CustomizingChanges ) == true )
						_IEditor.Log.Log("ProgrMngr: tagging " + ((oProgram2MatchWith._nStandardProgramNo > 0) ?
							  "std.program " + oProgram2MatchWith._nStandardProgramNo.ToString() : 
							  "favorit '" + oProgram2MatchWith.InternalProgramName + "'") +
						      " as UNEQUAL cause modifications had been done at customizing level.");
					ePmr = eProgramMatchResult.Different;
				}
		}
		return ePmr;
	}


	/// <summary>
	/// Resolves _ulCurrentProgram into the program object. Returns null both when nothing is
	/// selected (UID 0) and when the stored UID no longer matches any program; only the second case
	/// is logged as an error.
	/// </summary>
	public OBProgram CurrentlySelectedProgramGet()
	{
		// early break
		if ( _ulCurrentProgram <= 0 )
		{
			if (LogLevelProgrMngr == true)
				LogAny("ProgrMngr.CurrentlySelectedProgramGet() - there is no program currently selected!");
			return null;
		}

		OBProgram oProgram = ProgramGetByUID( _ulCurrentProgram );
		if( oProgram != null )
		{
			if ( LogLevelProgrMngr == true )
				Log("ProgrMngr.CurrentlySelectedProgramGet() - returned : " + 
					(( oProgram._nStandardProgramNo > 0 ) ? "standard program" : "favorit (program)") +
					" '" + oProgram.InternalProgramName + "'." );
			
			return oProgram;
		}

		if (LogAnyEnabled == true)
			LogAny("ERROR: ProgrMngr.CurrentlySelectedProgramGet() - internal UID " 
					+ _ulCurrentProgram.ToString() + " of currently selected program doesn't represent " +
					" an existing program object!");
		return null;
	}



	/// <summary>
	/// Asks the editor, through the deletion event, to delete the stored favorits set and reports
	/// the handler's ProcessedSuccessfully flag. Only the stored set is passed; the in-memory list
	/// is not touched here.
	/// </summary>
	public bool FavoritsDeleteALL()
	{
		LibraryValueSetQueryEventArgs args = new LibraryValueSetQueryEventArgs();
		args.LibraryValueSetsToProcess.Add( _oLVS ); 
		_IEditor.OnLibraryValueSetDeletionRequiredEx( args );
		if ( args.ProcessedSuccessfully)
			return true;
		LogAny( "ERROR occurred at ProgrMngr: Could not delete specified library value set" );
		return false;

	}

	public bool FavoritDelete( ulong ulProgrInd2Delete )
	{
		_oFavorits.Reset();
		// i counts every enumerated entry, null ones included, and is used as the position in
		// m_aData.
		int i=-1;
		foreach (OBProgram oProgramCurr in _oFavorits)
		{
			i++;
			if ( (oProgramCurr != null) && (oProgramCurr._ulUID == ulProgrInd2Delete) )
			{
				 // The method returns right after removing, so enumeration never continues over
				 // the changed list; the shortened list is then persisted.
				 _oFavorits.m_aData.RemoveAt( i );
				 LVS_CopyToLVS( _oFavorits );
				 LVS_SaveToDB();
				 return true;
			}
		}
		LogAny("Favorits: error when trying to find program UID=" + ulProgrInd2Delete.ToString() 
			+ ". Didn't find program at internal list - so it couldn't be deleted.");
		return false;
	}


	/// <summary>
	/// Returns true in every case; the outcome of LVS_SaveToDB is not checked.
	/// </summary>
	public bool FavoritsSaveToDB()
	{
		LVS_CopyToLVS( _oFavorits );
		LVS_SaveToDB();
		return true;
	}


	/// <summary>
	/// Returns 0 when loading from the DB fails, otherwise whatever LVS_CopyToFavorits reports
	/// after filling _oFavorits.
	/// </summary>
	public int FavoritsQueryFromDB()
	{
		if( LVS_LoadFromDB() == false ) 
			return 0;
		return LVS_CopyToFavorits( _oFavorits );
	}


	/// <summary>
	/// Appends five unnamed-setting programs and persists them. With 3 existing favorits, i runs
	/// from 2 to 6, giving the names "Tester's favorit 3" to "Tester's favorit 7".
	/// </summary>
	public int FavoritsAddTestFavorits()
	{
		if( _oFavorits != null )	
			{
				int nCount = _oFavorits.Count;
				int nCountAdd = 5;
				for (int i = (nCount-1); i < (nCount-1)+nCountAdd; i++)
				{
					OBProgram oProg = new OBProgram( phsLibraryValueSet.ProgMngrUIDget() );
					oProg.InternalProgramName = "Tester's favorit " + (i+1).ToString();
					_oFavorits.Add( oProg );
				}
				LVS_CopyToLVS( _oFavorits );
				LVS_SaveToDB();
				return nCountAdd;
			}
		return 0;
	}


	/// <summary>
	/// Gives the favorit a fresh UID, overwriting any UID it had, then appends and persists it. A
	/// null argument is ignored, and the return value is -1 either way.
	/// </summary>
	public int FavoritAdd( OBProgram oFavoritNew )
	{
		if (oFavoritNew != null)
		{
			oFavoritNew._ulUID = ProgMngrUIDget();
			_oFavorits.Add( oFavoritNew );
			LVS_CopyToLVS( _oFavorits );
			LVS_SaveToDB();
		}
		return -1;
	}
	


    /// <summary>
    /// Saves the current UI state under DBKEY_LASTPROGRAM as a SOAP-serialized program, then stores
    /// five more values as separate keys. These are the same keys that LastSettingsLoadFromDataBlob
    /// reads and LastSettingsDelete removes. Returns false only while a load is running; the
    /// outcome of each write is logged but not returned.
    /// </summary>
    public bool LastSettingsSaveToDataBlob()
	{
		// early break
		if ( _bLastSettingsCurrentlyLoading == true )
			return false;
		// - - - - - - - - - - - - - 
		// output a logging header, the first time in a row settings are saved
		bool bLogLevel = LogLevelProgrMngr; 
		if ( bLogLevel == true )
		{
			Log ("");
			Log ("---------- 'LAST SETTINGS AND PROGRAM' SAVE to DataBlob ----------");
		}

		if ( bLogLevel == true )
		{
			if ( _IEditor.MyDataBlobEx.JobValueExists( DBKEY_LASTPROGRAM ) == true )
				Log ("Overwriting existing 'LAST SETTINGS AND PROGRAM' at DataBlob ");
			else 
				Log ("Creating new 'LAST SETTINGS AND PROGRAM' at DataBlob ");
		}

		// save the active settings by serializing a program 
		OBProgram oProgram = new OBProgram( 0 );
		TransferUIvalues2Program( ref oProgram );
		string strSerializedProgram = SerialiseObject( oProgram );
		bool   bSavingSucceeded		= SetJobValue( DBKEY_LASTPROGRAM, strSerializedProgram, Category.Configuration,EDITORSCMNID );

		if ( bLogLevel == true )
		{
			Log("SavED settings by serializing ACTIVE program:");
			oProgram.LogContent( this );
			Log("Result of saving process: " + ((bSavingSucceeded==true) ? "SUCCEEDED" : "FAILED" ) );
		}

		// Remembered so that an offline TransferUIvalues2Program with bProvideOfflineName can put
		// the same name and number back.
		_strLastUsedProgramName = oProgram.InternalProgramName;
		_nLastUsedStdProgram    = oProgram._nStandardProgramNo;


		phsEdBASE    oEditorP	= _IEditor.Editor.EditorByTabCodeGet( (int)eTabDesignations.EdCmb );
		

		if ( bLogLevel == true )
		{
			Log("");
			Log("SAVE setting-by-settings (not embedded at a program):");
		}
		// - - - - - - - SAVE values by setting 'em to the DataBlob directly - - - - - - - - 
		bool bChecked = false;
		if ( oEditorP != null )		
			if ( oEditorP.AdjustableControls.ChkShowAll != null ) 
				bChecked = oEditorP.AdjustableControls.ChkShowAll.Checked;
		SetJobValue("ShowAllChecked", bChecked, Category.Configuration, EDITORSCMNID );
		if ( bLogLevel == true )
			Log("  - ShowAll: " + bChecked.ToString() );

		int nIndex = -1;
		if ( oEditorP != null )
			if ( oEditorP.AdjustableControls.ComboSignalStrengthSelCh1 != null )	
				nIndex = oEditorP.AdjustableControls.ComboSignalStrengthSelCh1.SelectedIndex;
		SetJobValue("SignalStrengthCH1SelectedInd", nIndex, Category.Configuration,EDITORSCMNID );
		if ( bLogLevel == true )
			Log("  - signal strength of CH1: " + nIndex.ToString() + " (selected index of combobox)");

		nIndex = -1;
		if ( oEditorP != null )
			if ( oEditorP.AdjustableControls.ComboSignalStrengthSelCh2 != null )	
				nIndex = oEditorP.AdjustableControls.ComboSignalStrengthSelCh2.SelectedIndex;
		SetJobValue("SignalStrengthCH2SelectedInd", nIndex, Category.Configuration,EDITORSCMNID );
		if ( bLogLevel == true )
			Log("  - signal strength of CH2: " + nIndex.ToString() + " (selected index of combobox)");

		SetJobValue("ActiveMode", AdjustableControls._bActiveMode, Category.Configuration, EDITORSCMNID );
		if ( bLogLevel == true )
			Log("  - ActiveMode: " + AdjustableControls._bActiveMode.ToString() );
		SetJobValue("SideOfHand", (int) _IEditor.Editor.PHScom.DeviceInfoHAND, Category.Configuration, EDITORSCMNID );
		if ( bLogLevel == true )
			Log("  - HandSide: " + _IEditor.Editor.PHScom.DeviceInfoHAND.ToString() );
		if ( bLogLevel == true )
			Log("");	// finish off logging entries with line break
		
		return true;
	}



	/// <summary>
	/// Overwrites the selected program in place with the current UI values. The standard number is
	/// cleared first, so it only comes back if the TMEM supplies one while online; offline the name
	/// ends up empty and the number stays 0.
	/// </summary>
	public bool CurrentlySelectedProgramLoadUIvalues()
	{
		bool bLogLevel = LogLevelProgrMngr; 

		OBProgram oProgram2Load = CurrentlySelectedProgramGet();
		if (oProgram2Load == null)
		{			
			if ( LogAnyEnabled )
				LogAny("ERROR at ProgrMngr.LastSettingsSaveToDataBlob() - couldn't refer to the currently selected program!");
			return false;
		}

		if ( oProgram2Load._nStandardProgramNo > 0 )
			oProgram2Load._nStandardProgramNo = 0;

		TransferUIvalues2Program( ref oProgram2Load ); 
			
		if ( bLogLevel == true )
		{
			Log ("");
			Log ("---------- 'LAST SETTINGS AND PROGRAM' COPIED from UI to ACTIVE PROGRAM ----------");
			Log("Resulting active Program:");
			oProgram2Load.LogContent( this );
			Log("");	// finish off logging entries with line break
		}
		
		return true;
	}


	// WHEN CHANGING THIS, HAVE A LOOK AT 'ProgramGetProgrammedWH()' IN IDLAYER ... 
	public void TransferUIvalues2Program( ref OBProgram oProgram )
	{
		// we pass 'false' as parameter here caus while loading a favorit or a standard program 
		// we don't want to overwrite the standard program name by no offline name. 
		// we need the standard program name especially if working offline !!!
		TransferUIvalues2Program( ref oProgram, false );
	}

	// WHEN CHANGING THIS, HAVE A LOOK AT 'ProgramGetProgrammedWH()' IN IDLAYER ... 
	public void TransferUIvalues2Program( ref OBProgram oProgram, bool bProvideOfflineName )
	{
		// early break
		if( oProgram == null )	
			return;

        if ( _IEditor.Editor.SynchronizationState == eConnectionState.Online )
		{
			oProgram.InternalProgramName = phsEdBASE._oTMEM.ProgramName;
			oProgram._nStandardProgramNo = phsEdBASE._oTMEM.StandardProgramNo;
		}	
		else
		{
			oProgram.InternalProgramName = "";
			if ( bProvideOfflineName == true )
			{
				oProgram.InternalProgramName = _strLastUsedProgramName;
				oProgram._nStandardProgramNo = _nLastUsedStdProgram;
			}
		}


		oProgram._nBoostCh1	        = (short) AdjustableControls._unBoostCh1_1for1024;
		oProgram._nBoostCh2	        = (short) AdjustableControls._unBoostCh2_1for1024;
		oProgram._nHandProgramNo    = (short) AdjustableControls._unDeviceProgramNo;
		oProgram._nWrcHi4Closing    = (short) AdjustableControls._unWRCvalueHiClose1for1024;
		oProgram._nWrcHi4Opening    = (short) AdjustableControls._unWRCvalueHiOpen1for1024;
		oProgram._eMdir		        =        AdjustableControls.MatrixOutputGet();
		oProgram._nMaxGripForce	    = (short) AdjustableControls._unMaxGripForce1for1024;
		oProgram._n2CHthreshold		= (short) AdjustableControls._unEventLevelCh1ADC;  
	}

	

	// !!!!!!!!!!!!!!!!!!!!!!!! THIS IS THE REVERSE OF 'TransferUIvalues2Program'  !!!!!!!!!!!!!!!!!!!!!!!!!!!! 
	// just a few HANDcontoller settings are not written here, how-ever they are
	// used to program to the hand controller, but not needed to transfere to 
	// an UI element ( at the moment working- and signal ranges)
	public void TransferProgramValues2UI( OBProgram oProgram )
	{
		// early break
		if (oProgram == null)	
			return;

		// early break
		if ( _IEditor == null )	
			return;
		// Without an editor or its AdjustableControls there is nothing to write to, so the method
		// stops.
		AdjustableControls oACs = _IEditor.Editor.AdjustableControls;
		if ( oACs == null )	
			return;

		if( oProgram._nHandProgramNo > 0 )
			oACs.OnValRec_DeviceProgramNo( 0, eDeviceCode.Hand, (ushort) oProgram._nHandProgramNo );
			
		if( oProgram._nWrcHi4Opening >= 0 )
			oACs.OnValRec_OperationLevel( 0, eDeviceCode.Hand, eKindOfThreshold.High, eMotionDirection.Hi, (ushort) oProgram._nWrcHi4Opening );
		
		if( oProgram._nWrcHi4Closing >= 0 )
			oACs.OnValRec_OperationLevel( 0, eDeviceCode.Hand, eKindOfThreshold.High, eMotionDirection.Lo, (ushort) oProgram._nWrcHi4Closing );

		// Called after both WRC levels are set, so every editor redraws with the pair together.
		oACs.WRCtrlValuesDisplayAtAllEditors();	// alle Editoren darauf hinweisen !!!!

		if( oProgram._nBoostCh1 > 0 )
			oACs.OnValRec_Boost( 0, eChannel.Ch1, (ushort) oProgram._nBoostCh1 ); 
		if( oProgram._nBoostCh2 > 0 )
			oACs.OnValRec_Boost( 0, eChannel.Ch2, (ushort) oProgram._nBoostCh2 ); 
		if( oProgram._eMdir != eMotionDirection.None ) 
		{
			// MatrixOutputSet fills the static _byaMatrixOutput, which must happen before that
			// array is handed to the handler on the next line.
			AdjustableControls.MatrixOutputSet( oProgram._eMdir );
			oACs.OnValRec_MatrixOutput( 0, AdjustableControls._byaMatrixOutput ); 
		}

		if( oProgram._nMaxGripForce > 0 ) 
			oACs.OnValRec_MaxGripForce( 0, eDeviceCode.Hand, (ushort) oProgram._nMaxGripForce ); 

		// One stored threshold feeds the event level of both channels.
		if( oProgram._n2CHthreshold > 0 ) 
		{
			oACs.OnValRec_EventLevel( 0, eChannel.Ch1, (ushort) oProgram._n2CHthreshold ); 
			oACs.OnValRec_EventLevel( 0, eChannel.Ch2, (ushort) oProgram._n2CHthreshold ); 
		}
	}


	
	/// <summary>
	/// Standard programs report their translated standard name and favorits their internal name.
	/// Returns "" with a warning when no program is selected.
	/// </summary>
	public string ProgramName
	{
	   get
	   {
			OBProgram oProgram = CurrentlySelectedProgramGet();
			if (oProgram != null)
			{
				if ( oProgram._nStandardProgramNo > 0 )
					return StandardProgramNameGet( oProgram._nStandardProgramNo );
				return oProgram.InternalProgramName;
			}
			LogAny( "WARNING: ProgrMngr didn't find current program to determine it's name.");
			return "";
		}

		// 'set'	is impossible here
	}


	/// <summary>
	/// Maps standard numbers 1 to 7 onto translation indexes 198 to 204, the same indexes the
	/// constructor pairs with them; any other number gives "".
	/// </summary>
	public string StandardProgramNameGet( int nStdProgramNo )
	{
		int nTranslationTextIndex = -1;
		switch( nStdProgramNo )
		{
			case 1:	nTranslationTextIndex = 198;	break;
			case 2:	nTranslationTextIndex = 199;	break;
			case 3:	nTranslationTextIndex = 200;	break;
			case 4:	nTranslationTextIndex = 201;	break;
			case 5:	nTranslationTextIndex = 202;	break;
			case 6:	nTranslationTextIndex = 203;	break;
			case 7:	nTranslationTextIndex = 204;	break;
			default:	return "";
		}

		return _IEditor.translate( nTranslationTextIndex );
	} 


	/// <summary>
	/// Same mapping as StandardProgramNameGet, onto translation indexes 171 to 177.
	/// </summary>
	public string StandardProgramToolTipGet( int nStdProgramNo )
	{
		int nTranslationTextIndex = -1;
		switch( nStdProgramNo )
		{
			case 1:	nTranslationTextIndex = 171;	break;	
			case 2:	nTranslationTextIndex = 172;	break;
			case 3:	nTranslationTextIndex = 173;	break;
			case 4:	nTranslationTextIndex = 174;	break;
			case 5:	nTranslationTextIndex = 175;	break;
			case 6:	nTranslationTextIndex = 176;	break;
			case 7:	nTranslationTextIndex = 177;	break;
			default:	return "";
		}

		return _IEditor.translate( nTranslationTextIndex );
	}

	/// <summary>
	/// Returns null, not defaultvalue, when the key is absent; defaultvalue is only passed on to
	/// GetJobValue when the key exists.
	/// </summary>
	public object GetJobVal( string key, object defaultvalue )
	{
		// Note that this has to be equal to the similar repetitive secction
		// in the IDlayer - at least there's one section with a similar repetitive 
		// code .... 
		if ( _IEditor.MyDataBlobEx.JobValueExists( key ) == true )
			return _IEditor.MyDataBlobEx.GetJobValue( key, defaultvalue );
		return null;
	}


	/// <summary>
	/// Restores the last settings in this order: the serialized program is pushed into the UI and
	/// then matched to select a program, after which the separate keys are applied. Returns false
	/// when there is no DataBlob, when there is no stored program (the caption is then cleared) or
	/// when any step throws.
	/// </summary>
	public bool LastSettingsLoadFromDataBlob()
	{
		// output a logging header, the first time in a row settings are loaded
		bool bLogLevel = LogLevelProgrMngr; 

		if ( bLogLevel == true )
		{
			Log ("");
			Log ("---------- 'LAST SETTINGS AND PROGRAM' LOAD from DataBlob ----------");
		}

		if ( _IEditor.MyDataBlobEx == null )
		{
			LogAny("ERROR occurred at ProgrMngr.LastSettingsLoadFromDataBlob():  the DataBlob isn't yet set!");
			return false;
		}

		if (!_IEditor.MyDataBlobEx.JobValueExists( DBKEY_LASTPROGRAM )	) 
		{
			if ( bLogLevel == true )
				Log("No 'LAST SETTINGS AND PROGRAM' existent in DataBlob");

			CaptionDisplay( "", 0, eProgramMatchResult.Different );
			return false;
		}

		string strMsgBxText = null;
	
		// now really load the stuff from the DataBlob
		try	
		{
			// load the settings by deserializing an entire program 
			string strSerializedObject  = (string) GetJobVal( DBKEY_LASTPROGRAM, "nil" );
			// A missing or unreadable entry throws here and ends in the catch block, so no later
			// step runs.
			OBProgram oProgram	        = (OBProgram) DeserialiseSoap( strSerializedObject );
			if ( bLogLevel == true )
			{
				Log("LOADING of 'LAST SETTINGS AND PROGRAM' by deserializing to ACTIVE program: SUCCEEDED");
				oProgram.LogContent( this );
				Log("Result of loading: SUCCEEDED");
			}

			TransferProgramValues2UI( oProgram );	// active program has to be set here ....
			// The matching must follow TransferProgramValues2UI, because the caption and the
			// selection are based on the same loaded program.
			SelectProgramByMatchingProgram( oProgram, "LastSettings" );  // active program has to be set here .... 



			// load setting-by-setting
			phsEdBASE    oEditorP	= _IEditor.Editor.EditorByTabCodeGet( (int)eTabDesignations.EdCmb );
			phsEdBASE    oEditorH	= _IEditor.Editor;
		
			if ( bLogLevel == true )
			{
				Log("");
				Log("LOAD setting-by-settings (not embedded at a program):");
			}
			// Set only after the program has been applied, so that only the writes of the separate
			// keys below are shielded from saving.
			_bLastSettingsCurrentlyLoading =  true;
			// - - - - - - - - LOAD the values from DataBlob and set all the values to UI - - - - - - - - - -
			bool bChecked = (bool) GetJobVal("ShowAllChecked", false);
			if ( oEditorP != null )		
				if ( oEditorP.AdjustableControls.ChkShowAll != null ) 
					oEditorP.AdjustableControls.ChkShowAll.Checked = bChecked;
			if ( bLogLevel == true )
				Log("  - ShowAll: " + bChecked.ToString() );


			int nIndex = (int) GetJobVal( "SignalStrengthCH1SelectedInd", -1 );
			if ( oEditorP != null )	
				if ( oEditorP.AdjustableControls.ComboSignalStrengthSelCh1 != null )	
					oEditorP.AdjustableControls.ComboSignalStrengthSelCh1.SelectedIndex = nIndex;
			if ( bLogLevel == true )
				Log("  - signal strength of CH1: " + nIndex.ToString() + " (selected index of combobox)");

			nIndex = (int) GetJobVal( "SignalStrengthCH2SelectedInd", -1 );
			if ( oEditorP != null )	
				if ( oEditorP.AdjustableControls.ComboSignalStrengthSelCh2 != null )	
					oEditorP.AdjustableControls.ComboSignalStrengthSelCh2.SelectedIndex = nIndex;
			if ( bLogLevel == true )
				Log("  - signal strength of CH2: " + nIndex.ToString() + " (selected index of combobox)");


			// the active mode = handcontroller active / not active
			bChecked = (bool) GetJobVal("ActiveMode", false);
			if ( oEditorH != null ) 
            	oEditorH.AdjustableControls.OnValRec_DeviceEnabled(0 , eDeviceCode.Hand, bChecked );
			if ( bLogLevel == true )
				Log("  - ActiveMode: " + bChecked.ToString() );
	

			// Hand- or footcontroller 
			nIndex = (int) GetJobVal( "SideOfHand", (int)eDeviceInfo.Right );
			if ( oEditorH != null )
				oEditorH.AdjustableControls.OnValRec_HandSidePseudo( (eDeviceInfo) nIndex );
			if ( bLogLevel == true )
				Log("  - HandSide: code " + nIndex.ToString() + "=" + ((eDeviceInfo)nIndex).ToString() );

			// Same bookkeeping as in the save path, so that offline naming reflects the settings
			// just loaded.
			_strLastUsedProgramName = oProgram.InternalProgramName;
			_nLastUsedStdProgram    = oProgram._nStandardProgramNo;
			// - - - - - - - - -- - - - - - - - - - - - - - - - - - - - - - - - - - - - -  - - - -

			// loading work is done - finish it off 
			_bLastSettingsCurrentlyLoading =  false;
			return true;
		} 
		catch
		{
			if ( bLogLevel == true )
				Log("LOADING of settings by deserializing to ACTIVE program: FAILED");

			strMsgBxText = "WARNING: DataBlob LAST program doesn't exist";

			// but go ahead using the standard settings ... 
			if ( bLogLevel == true )
				Log( strMsgBxText );
		}
		// loading work is done - finish it off 
		_bLastSettingsCurrentlyLoading =  false;
		return false;
	}

	/// <summary>
	/// Each SetJobValue overload returns false without writing when no DataBlob is attached, and
	/// otherwise returns the DataBlob's own result.
	/// </summary>
	private bool SetJobValue( string strKey, int    nValue, Category category, string editor )
	{
		// early break
		if (_IEditor.MyDataBlobEx == null)	
			return false;
		return _IEditor.MyDataBlobEx.SetJobValue( strKey, nValue, category, editor );
	}

	private bool SetJobValue( string strKey, string SerializedObject, Category category, string editor )
	{
		// early break
		if (_IEditor.MyDataBlobEx == null)	
			return false;
		return _IEditor.MyDataBlobEx.SetJobValue( strKey, SerializedObject, category, editor );
	}

	private bool SetJobValue( string strKey, bool bValue, Category category, string editor )
	{
		// early break
		if (_IEditor.MyDataBlobEx == null)	
			return false;
		return _IEditor.MyDataBlobEx.SetJobValue( strKey, bValue, category, editor );
	}

	/// <summary>
	/// Removes the six keys that LastSettingsSaveToDataBlob writes; the results of the individual
	/// deletes are ignored.
	/// </summary>
	public void LastSettingsDelete()
	{
		DeleteJobValue( DBKEY_LASTPROGRAM);
		DeleteJobValue( "ShowAllChecked");
		DeleteJobValue( "SignalStrengthCH1SelectedInd");
		DeleteJobValue( "SignalStrengthCH2SelectedInd");
		DeleteJobValue( "ActiveMode");
		DeleteJobValue( "SideOfHand");
	}

	/// <summary>
	/// Returns false when no DataBlob is attached, otherwise the DataBlob's result for the delete.
	/// </summary>
	private bool DeleteJobValue( string strKey )
	{
		// early break
		if (_IEditor.MyDataBlobEx == null)
			return false;
		return _IEditor.MyDataBlobEx.DeleteJobValue( strKey );
	}


	#endregion public_methods

}
//#####################################################################################################
}  // MELTAZA.Galmevia.phsCommon
