using System.Collections;

namespace MELTAZA.Galmevia.RalleRex
{
    /// <summary>
    /// Base of the legacy typed lists (editors of an application, programs): derived classes add their
    /// own typed Add into m_aData, which their owners also read and replace directly; callers count,
    /// index and enumerate. The list is also its own cursor (Reset, MoveNext, Current), as the legacy
    /// lists were; foreach takes a fresh enumerator, so loops over one list may nest.
    /// </summary>
    public class EnumTempl : IEnumerable, IEnumerator
    {
        public ArrayList m_aData = new ArrayList();
        private int m_nPos = -1;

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
            m_nPos = -1;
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

        public object Current
        {
            get { return this[m_nPos]; }
        }

        public bool MoveNext()
        {
            return ++m_nPos < m_aData.Count;
        }

        public void Reset()
        {
            m_nPos = -1;
        }
    }
}
