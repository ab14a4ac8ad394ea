/*
 * Subclasses ProtocolEvent without adding state, passing channel, protocol and buffer unchanged to
 * the base constructor.
 */
using MELTAZA.PETS.VelnoRo;

namespace MELTAZA.Galmevia.MelriRex
{
    public class CsErrorProtocolEvent : ProtocolEvent
    {
        public CsErrorProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
            : base(channel, protocol, buffer)
        {
            
        }
    }
}
