using System;
using System.Collections;
using System.Collections.Generic;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.Galmevia.OBComParser
{
    /// <summary>What the FAPI com layer tells the editor that owns it, for every device kind.</summary>
    public interface ICommonCustomComLayer
    {
        /// <summary>The Bluetooth device connected last, to be tried first next time.</summary>
        void LastBluetoothDeviceSave(string strLastBTDeviceName, string strLastBTDeviceAddress);

        /// <summary>A command of a stack was answered.</summary>
        void CmdFeedbackReceived(FeedbExpected oFeedback);
    }

    /// <summary>One signal of a dump block: its name (EMG1, EMG2, BATT, SPEED, WRC, WRCINFO), value and whether the device sends it.</summary>
    public class DumpValue
    {
        public string m_strIdent;
        public int m_nValue;
        public bool m_bActivated;

        public DumpValue(string strIdent, int nValue, bool bActivated)
        {
            m_strIdent = strIdent;
            m_nValue = nValue;
            m_bActivated = bActivated;
        }
    }

    /// <summary>
    /// The values of one dump block. It is its own enumerator, as the legacy list was: Reset goes
    /// back before the first value.
    /// </summary>
    public class DumpValues : IEnumerable, IEnumerator
    {
        private readonly List<DumpValue> _lstValues = new List<DumpValue>();
        private int _nPos = -1;

        public void Add(DumpValue oValue)
        {
            _lstValues.Add(oValue);
        }

        public int Count
        {
            get { return _lstValues.Count; }
        }

        public DumpValue this[string strIdent]
        {
            get { return _lstValues.Find(v => v.m_strIdent == strIdent); }
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }

        public object Current
        {
            get { return _lstValues[_nPos]; }
        }

        public bool MoveNext()
        {
            return ++_nPos < _lstValues.Count;
        }

        public void Reset()
        {
            _nPos = -1;
        }

        /// <summary>
        /// Reads a dump answer: byte 0 the format, then EMG1 and EMG2 (16 bit, low byte first), the
        /// battery state, the speed and the wrist rotation value (16 bit) and the wrist rotation info.
        /// A channel switched off in the device comes with the format's bit (1 = EMG1, 2 = EMG2).
        /// </summary>
        public static DumpValues Parse(byte[] byaDump)
        {
            DumpValues oValues = new DumpValues();
            if (byaDump == null || byaDump.Length < 11) return oValues;
            byte byOff = byaDump[0];
            oValues.Add(new DumpValue("EMG1", byaDump[1] | (byaDump[2] << 8), (byOff & 1) == 0));
            oValues.Add(new DumpValue("EMG2", byaDump[3] | (byaDump[4] << 8), (byOff & 2) == 0));
            oValues.Add(new DumpValue("BATT", byaDump[5], true));
            oValues.Add(new DumpValue("SPEED", (short)(byaDump[6] | (byaDump[7] << 8)), true));
            oValues.Add(new DumpValue("WRC", byaDump[8] | (byaDump[9] << 8), true));
            oValues.Add(new DumpValue("WRCINFO", byaDump[10], true));
            return oValues;
        }
    }
}
