using System.Windows.Forms;
using MELTAZA.Galmevia.ElbSftCommon;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.ZalmeZa;
using MELTAZA.Galmevia.OBFileUtilities;
using MELTAZA.Galmevia.ElbUIConnProgCtrl;

namespace MELTAZA.ELNOREN.Editors
{
	// ======================================== ToolStripMnuMngr =================================================
	internal class ToolStripMnuMngr
	{
		// ---- C O N S T ----
        public const int MAXLEVELSUBMENU = 5;
		
		// ---- M E M B E R ----
		private int _nMaxSubMnus;
		
		// ----------- M E T H O D S --------------	
		public ToolStripMenuItem MenuItemFindByTag(ToolStripItemCollection oTSIC, string strTag)
		{
			// The depth counter restarts with every search, since the recursive part only ever
			// raises it.
			_nMaxSubMnus = 0;
			return MenuItemFindByTagInternal(oTSIC, strTag);
		}
		
		// used for recursive searching of Menu Items
		protected ToolStripMenuItem MenuItemFindByTagInternal(ToolStripItemCollection oTSIC, string strTag)
		{
			ToolStripMenuItem  oTSMITmp;

			// Recursive call!
			++_nMaxSubMnus;

			// Items in the collection that are not a ToolStripMenuItem, such as separators, are skipped.
			foreach(ToolStripItem oTSIIn in oTSIC)
			{
				ToolStripMenuItem oTSMIn = oTSIIn as ToolStripMenuItem;
				if (oTSMIn != null)
				{
					// The search goes depth first and returns the first match, so for duplicate
					// tags an item earlier in the tree wins over later siblings.
					if ((string)oTSMIn.Tag == strTag)
					{
						return oTSMIn;
					}
					else
					{
						oTSMITmp = MenuItemFindByTagInternal(oTSMIn.DropDownItems, strTag);
						if (oTSMITmp != null)
						{
							return oTSMITmp;
						}
					}
				}
			} // foreach(ToolStripMenuItem oTSMIn in oTSIC)
			
			return null;
		} // protected ToolStripMenuItem MenuItemFindByTagInternal(ToolStripItemCollection oTSIC, string strTag)
	}
}
