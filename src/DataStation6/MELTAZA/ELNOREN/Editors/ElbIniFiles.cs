using System;
using System.Collections;			// for ArrayList support
using MELTAZA.Galmevia.ElbSftCommon;
using MELTAZA.Internationalisation.Translation;	// To get access to the translated strings through ITranslatable.

using ElbowSoft;

using System.Globalization;			// Needed for GetCult
using MELTAZA.Galmevia.RalleRex;		   // To get access to the OBConverter


namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Contents of the [Programs] section in the ElbowSoft.ini file
	/// </summary>
	public class ElbIniFiles 
	{
		// -------------------- M e m b e r s ---------------------
		private ElbowSoft.WOBElbSft	m_oWrapper2CppDll;

		public EIF_Programs	m_oAllPrograms;
		private int			m_nCount;
		/// <summary>
		/// -1 means no program is known to be loaded; Initialize sets this value.
		/// </summary>
		private int			m_nZbCurrIniProg;	// Program which is loaded to the prosthesis
		private String		m_csCurrElbProgName;	// Name of the program which is loaded to the prosthesis

		// ------------------ C o n s t r u c t o r -------------------
		public ElbIniFiles(WOBElbSft oWrapper2CppDll)
		{
			// Set the pointer to the managed Elbsoft_CppToCs_Wrapper DLL
			m_oWrapper2CppDll = oWrapper2CppDll;
			m_oAllPrograms = new  EIF_Programs();
            Initialize();
		}

		// ------------------ P r o p e r t i e s -------------
		public String CurrElbProgname
		{
			get { return m_csCurrElbProgName; }
			set { m_csCurrElbProgName = value; }
		}

		public int CurrIniProgram
		{
			get { return m_nZbCurrIniProg; }
			set { m_nZbCurrIniProg = value; }
		}

		// ------------------ M e t h o d s -------------
		//**************************************************************************
		//! Return 0 based ZbIndex of logical program name
		//**************************************************************************
		public int GetZbInd4StdProgram(int StdProgramNo)
		{
			// Reset is required because the collection is its own enumerator and shares one
			// position with every other loop over it.
			m_oAllPrograms.Reset();		// Reset resets the enumerator
			foreach (EIF_Program oProgram in m_oAllPrograms)
			{
				if ((oProgram.m_bIsStdProg)&&(oProgram.m_nStdProgramNo == StdProgramNo)) 
				{
					return oProgram.m_nZbInd;
				}
			}
			// When no standard program matches, 0 is returned, which is also a valid index, so
			// callers cannot tell "not found" from the first program.
			return 0;
		}

		public EIF_Program  GetProgramByZbIndex(int nZbInd)
		{
			m_oAllPrograms.Reset();		// Reset resets the enumerator
			foreach (EIF_Program oProgram in m_oAllPrograms)
			{
				if (oProgram.m_nZbInd  == nZbInd)  
				{
					return oProgram;		
				}
			}
			// Returns null when no program has this index.
			return null;
		}

		public void Initialize()
		{
			m_nCount = 0;
			m_oAllPrograms.Clear();
			m_csCurrElbProgName = "";
			m_nZbCurrIniProg = -1;
		}

		public void ContentRead()
		{
			String csProgName;
			bool bIsProgStandard, bIsGenerallyLockedProgram;
			int nProgramNo;
			int nZbInd;

			// Initialize clears the list first, so a repeated read replaces the old contents
			// instead of appending to them.
			Initialize();
			
			int nIniProgCount = m_oWrapper2CppDll.IniProgramGetCount();	//***** act. program Nr
			if (nIniProgCount > 0)
			{
				csProgName = "";
				bIsProgStandard = false;
				bIsGenerallyLockedProgram = false;
				nProgramNo = 0;
				for (int nCount = 0; nCount < nIniProgCount; nCount++) 
				{
					// Count is raised for every slot the wrapper reports, even when reading that
					// slot fails, so Count can be larger than the number of programs in the list.
					++m_nCount;
					// -1 is preset so a failed read leaves no index from the previous slot in the
					// variable.
					nZbInd = -1;
					// read one program
					if (m_oWrapper2CppDll.IniProgramGetAt(nCount, ref nZbInd, ref csProgName,
						ref bIsProgStandard, ref nProgramNo, ref bIsGenerallyLockedProgram))
					{
						// add to list
						m_oAllPrograms.AddProgram(nZbInd, csProgName, bIsProgStandard, nProgramNo);
					}
				}
			}
		}

		public int Count
		{
			get { return m_nCount; }
		}
	}

	//-------------------------------------------------------------
	// Single program
	//  Equivalent to one section in ZBINIPROGRAMS
	public class EIF_Program
	{
		// -------------------- M e m b e r s ---------------------

		public string			m_csName = "";
		public int				m_nZbInd = -1;
		public bool				m_bIsStdProg;
		public int				m_nStdProgramNo;

		// ------------------ C o n s t r u c t o r -------------------
		public EIF_Program(int nZbInd, string strName, bool bIsStandard, int nProgramNo)
		{
			m_nZbInd    = nZbInd;
			m_csName    = strName; 
			m_bIsStdProg = bIsStandard;
			// The standard number is kept only for standard programs; otherwise it stays 0, which
			// is why lookups by standard number also check the flag.
			if (m_bIsStdProg)
			{
				m_nStdProgramNo = nProgramNo;
			}
		}
	} // class EIF_Program


	//-------------------------------------------------------------
	// Programs generic list
	//	Handling collections of objects of type "EIF_Program"
	public class EIF_Programs : IEnumerable, IEnumerator
	{
		// ------------------- M e m b e r s -------------------------
		// Data Storage.
		private ArrayList m_aData;
		// Current position: index in "aData"
		private int m_nPosition = -1;

		// ----------------C o n s t r u c t o r ------------------
		public EIF_Programs()
		{
			m_aData = new  ArrayList();
			InitializeAll();
		}

		// -------------- I n i t i a l i z a t i o n --------------------
		//! Add one program
		public void AddProgram(int nZbInd, String strProgName, bool bIsStandard, int nProgramNo)
		{
			EIF_Program oProg = new EIF_Program(nZbInd, strProgName, bIsStandard, nProgramNo);
			m_aData.Add(oProg);
		}

		//! Initialize everything
		private void InitializeAll()
		{
			m_aData.Clear();
			m_nPosition = -1;
		}

		// -------------- E n u m e r a t i o n --------------------
		// this function: A Must be public for enumarator and must return IEnumerator, otherwise will not work
		public IEnumerator GetEnumerator()
		{
			// The collection returns itself as the enumerator, so two loops over it at the same
			// time move one shared position and disturb each other.
			return (this);
		}

		// IEnumerator support
		public void Reset()
		{
			m_nPosition = -1;
		}

		public bool MoveNext()
		{
			if (++m_nPosition < m_aData.Count)
			{
				return true;
			}
			else
			{
				// Resetting at the end lets the next foreach start from the first element, because
				// GetEnumerator hands out this same object again.
				Reset(); // Attention: if this reset was not added, the enumerator was always starting from the same element...
				return false;
			}
		} // MoveNext

		public object Current
		{
			get
			{ 
				// Before the first MoveNext, or after the end, the position is out of range and
				// null is returned instead of throwing.
				if (m_nPosition >= 0 && m_nPosition < m_aData.Count)
				{
					return (EIF_Program) m_aData[m_nPosition];
				}
				else
				{
					return null;
				}
			}
		} // Current

		public void Clear()
		{
			InitializeAll();
		} // Clear
	} // class EIF_Programs
} // namespace MELTAZA.ELNOREN.Editors
