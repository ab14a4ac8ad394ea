/*
 * Subclasses ProtocolEvent to carry an extra integer command, exposed read-only through Cmd.
 */
using MELTAZA.PETS.VelnoRo;

namespace MELTAZA.Galmevia.MelriRex
{
    public class StandardProtocolEvent : ProtocolEvent
    {
        private int iCmd;
        /// <summary>
        /// Leaves iCmd at its default, so Cmd returns 0 for events built here.
        /// </summary>
        public StandardProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
           : base(channel, protocol, buffer)
        {

        }

        /// <summary>
        /// Only this constructor sets iCmd, so Cmd keeps this value afterwards.
        /// </summary>
        public StandardProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer, int iCmd)
           : base(channel, protocol, buffer)
        {
            this.iCmd = iCmd;
        }

        public int Cmd
        {
            get { return this.iCmd; }
        }
    }
}
