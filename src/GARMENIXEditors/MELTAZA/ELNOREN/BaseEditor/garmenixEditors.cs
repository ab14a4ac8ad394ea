using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.ELNOREN.BaseEditor

{
    /// <summary>
    /// Clas to enumerate the garmenix-editors
    /// </summary>
    public class garmenixEditors : EnumTempl
    {
        /// <summary>
        /// Starts empty so a new list never carries editors over from the base storage.
        /// </summary>
        public garmenixEditors()
        {
            Clear();
        }
        /// <summary>
        /// Adds an Editor to the enumerated explorers
        /// </summary>
        public int Add(GARMENIXEdBASE oGarmenixEditor)
        {
            // Returns the index the editor was stored at; duplicates are not checked and are added
            // again.
            return m_aData.Add(oGarmenixEditor);
        }

        /// <summary>
        /// Starts the enumeration of the editors over; each foreach takes a fresh enumerator of the
        /// list, so there is no position to rewind.
        /// </summary>
        public void Reset()
        {
        }
    }
}
