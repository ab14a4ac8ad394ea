using System.Collections.Generic;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.OBComParser;

namespace MELTAZA.Galmevia.OBGlobalObjects
{
    /// <summary>What the legacy editors of one process share: the log the com layer writes when its editor gives none.</summary>
    public static class GlobalObjects
    {
        private static OBLog _oSharedLog;

        public static OBLog SharedLog
        {
            get
            {
                if (_oSharedLog == null) _oSharedLog = new OBLog();
                return _oSharedLog;
            }
        }
    }
}

namespace MELTAZA.Galmevia.OBArchiveData
{
    /// <summary>The EMG samples of the last dump blocks (EMG1, EMG2 pairs), at most Capacity of them, for archiving a signal.</summary>
    public class DumpRecorder
    {
        private readonly List<int[]> _lstSamples = new List<int[]>();

        public DumpRecorder(int nCapacity)
        {
            Capacity = nCapacity;
        }

        public int Capacity { get; private set; }

        public int Count
        {
            get { lock (_lstSamples) return _lstSamples.Count; }
        }

        public void Add(DumpValues oValues)
        {
            DumpValue oEmg1 = oValues["EMG1"];
            DumpValue oEmg2 = oValues["EMG2"];
            int[] anSample = { oEmg1 != null && oEmg1.m_bActivated ? oEmg1.m_nValue : 0, oEmg2 != null && oEmg2.m_bActivated ? oEmg2.m_nValue : 0 };
            lock (_lstSamples)
            {
                _lstSamples.Add(anSample);
                if (_lstSamples.Count > Capacity) _lstSamples.RemoveAt(0);
            }
        }

        public int[][] Samples()
        {
            lock (_lstSamples) return _lstSamples.ToArray();
        }

        public void Clear()
        {
            lock (_lstSamples) _lstSamples.Clear();
        }
    }
}
