/*
 * Declares a ProtocolEvent subtype with no members of its own; its constructor passes channel,
 * protocol and buffer to the base unchanged.
 */
using MELTAZA.PETS.VelnoRo;

namespace MELTAZA.Galmevia.MelriRex
{
    internal class HandDumpProtocolEvent : ProtocolEvent
    {
        public HandDumpProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
            : base(channel, protocol, buffer)
        {
        }
    }
}
