/*
 * Collection of phsEdBASE editors built on EnumTempl; Add stores an editor in the inherited
 * m_aData and returns what that call returns.
 */
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.ELNOREN.Editors
{
    public class phsEditors : EnumTempl
    {
        public phsEditors()
            : base()
        {
            Clear();
        }
        public int Add(phsEdBASE oPhsEditor)
        {
            return m_aData.Add(oPhsEditor);
        }
    }//EoC
}//eon
