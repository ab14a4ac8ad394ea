using System.Collections;	//Attention: We use the "collections" namespace! (with Contains)
using MELTAZA.Galmevia.ElbSftCommon;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Contains references to single editor objects
	/// </summary>
	public class ElbSftEditors : EnumTempl
	{
		public ElbSftEditors()
		{
			// MUST be added!! (destructor is not always called by ElbSft DEtach function)
			// calls Clear() which kills the Data Access object
			Clear();
		}

		public int Add(EdElbBASE oElbSftEditor)
		{
			return m_aData.Add(oElbSftEditor);
		}
	}
}
