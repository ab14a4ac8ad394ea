using System;
using System.Drawing;

namespace MELTAZA.Galmevia.RalleRex
{
    /// <summary>
    /// Converts between the device's ADC counts, volts and the slider scale (RSV, 0..1023 of the
    /// 0..Factor*1023 volt range): Voltage = (ADC - Offset) * Factor.
    /// </summary>
    public class Transformer
    {
        public const int RSV_MAX = 1023;
        private double _dFactor = 5.0 / 1023.0;
        private double _dOffset = 0;
        private int _nADC = 0;

        public double Factor
        {
            get { return _dFactor; }
            set { _dFactor = value; }
        }

        public double Offset
        {
            get { return _dOffset; }
            set { _dOffset = value; }
        }

        public int ADC
        {
            get { return _nADC; }
            set { _nADC = value; }
        }

        public double Voltage
        {
            get { return (_nADC - _dOffset) * _dFactor; }
            set { _nADC = (int)Math.Round(value / _dFactor + _dOffset); }
        }

        /// <summary>The value on the slider scale: the ADC count above the offset.</summary>
        public int RSV
        {
            get { return Math.Max(0, Math.Min(RSV_MAX, (int)Math.Round(_nADC - _dOffset))); }
            set { _nADC = (int)Math.Round(Math.Max(0, Math.Min(RSV_MAX, value)) + _dOffset); }
        }
    }

    /// <summary>
    /// What the com layer expects back for one command it sent: the command, its bytes and the
    /// feedback the device returned.
    /// </summary>
    public class FeedbExpected
    {
        public int m_nCommandIdentification;
        public string m_strCommandName = "";
        public byte[] m_byaCommand;
        public byte[] m_byaFeedback;

        public int FeedbSize
        {
            get { return m_byaFeedback == null ? 0 : m_byaFeedback.Length; }
        }

        /// <summary>Copies the source buffer into the destination, sizing it to the source.</summary>
        public static void CopyByteBuffer(byte[] byaSource, ref byte[] byaDest)
        {
            if (byaSource == null)
            {
                byaDest = null;
                return;
            }
            if (byaDest == null || byaDest.Length != byaSource.Length) byaDest = new byte[byaSource.Length];
            Array.Copy(byaSource, byaDest, byaSource.Length);
        }
    }

    /// <summary>Values shared by the FAPI editors.</summary>
    public static class FAPICommon
    {
        public static Color CLR_CTRLBKGR = Color.FromArgb(229, 229, 242);

        /// <summary>1 for channel 1, 2 for channel 2.</summary>
        public static int ChannelGetNumber(eChannel eChannel)
        {
            return eChannel == eChannel.CH2 ? 2 : 1;
        }
    }

    /// <summary>Product data of the legacy applications.</summary>
    public static class Tools
    {
        /// <summary>The licence product ID of MyolinoSoft (PHS).</summary>
        public const int PHS_ProductID = 54;
        public const string PHS_ArticleNumber = "PHS-54";
    }

    /// <summary>The legacy name of 055 LegacyCrypto (user name and password of the data blob).</summary>
    public class Crypto : MELTAZA.ELNOREN.Tools.LegacyCrypto
    {
    }
}

namespace MELTAZA.Galmevia.RalleRex.Encryption
{
    public class Crypto : MELTAZA.Galmevia.RalleRex.Crypto
    {
    }
}
