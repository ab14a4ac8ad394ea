using System;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Timeout of the simple key exchange: the driver resends the key on each tick and counts
    /// the ticks in TimeOutCnt.
    /// </summary>
    internal class SimpleAuthCmd
    {
        public const int SIMPLE_AUTH_TIMEOUT = 1000;

        public System.Windows.Forms.Timer CmdTimeoutTimer;
        public int TimeOutCnt;

        public event EventHandler CmdTimeoutTick
        {
            add { CmdTimeoutTimer.Tick += value; }
            remove { CmdTimeoutTimer.Tick -= value; }
        }

        public SimpleAuthCmd()
        {
            CmdTimeoutTimer = new System.Windows.Forms.Timer();
            CmdTimeoutTimer.Interval = SIMPLE_AUTH_TIMEOUT;
        }
    }
}
