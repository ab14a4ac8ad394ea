using System.Collections;

namespace MELTAZA.Galmevia.RalleRex
{
    /// <summary>
    /// Base of the legacy typed lists (editors of an application, programs): derived classes add their
    /// own typed Add into m_aData; callers enumerate, index and count.
    /// </summary>
    public class EnumTempl : IEnumerable
    {
        protected ArrayList m_aData = new ArrayList();

        public int Count
        {
            get { return m_aData.Count; }
        }

        public object this[int nIndex]
        {
            get { return (nIndex >= 0 && nIndex < m_aData.Count) ? m_aData[nIndex] : null; }
        }

        public void Clear()
        {
            m_aData.Clear();
        }

        public void Remove(object oItem)
        {
            m_aData.Remove(oItem);
        }

        public int IndexOf(object oItem)
        {
            return m_aData.IndexOf(oItem);
        }

        public IEnumerator GetEnumerator()
        {
            return m_aData.GetEnumerator();
        }
    }
}
