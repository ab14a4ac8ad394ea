using MELTAZA.PETS.VelnoRo;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Standard driver whose device protocol and dump reception can be switched off while the
    /// Bluetooth adapter is in command mode.
    /// </summary>
    public class CLegDriver : StandardDriver
    {
        private StandardProtocol ActiveProtocol
        {
            get { return Channel != null ? Channel.Protocols[activeProt] as StandardProtocol : null; }
        }

        public bool CLegProtocolEnabled
        {
            get { return ActiveProtocol != null && ActiveProtocol.Enabled; }
            set
            {
                if (ActiveProtocol != null)
                    ActiveProtocol.Enabled = value;
            }
        }

        /// <summary>
        /// On: dump frames go to the dump queue instead of being received as commands.
        /// </summary>
        public bool CLegDumpProtocolEnabled
        {
            get { return !DumpDirectReceive; }
            set
            {
                DumpDirectReceive = !value;
                if (ActiveProtocol != null)
                    ActiveProtocol.DumpDirectReceive = !value;
            }
        }
    }
}
