using System;
using System.Collections;			// for ArrayList support
using MELTAZA.Galmevia.ElbSftCommon;
using MELTAZA.Internationalisation.Translation;	// To get access to the translated strings through ITranslatable.

using ElbowSoft;

using System.Globalization;			// Needed for GetCult
using System.Windows.Forms;
using MELTAZA.Galmevia.RalleRex;		   // To get access to the OBConverter

namespace ElbowSoft
{
	public class ProgramComboBox: ComboBox
	{
		String m_strParent;

		public ProgramComboBox(String strParent)
		{
	        m_strParent = strParent;
		}
		
		public void SetItems()
		{
			// Three empty entries are added; each call adds three more to the items already there.
			Items.AddRange(new Object[]
				                    {"",
									"",
									""});

		}
	}

}
