/*
 * Wraps received bytes as event arguments, and adds a dongle protocol event that only passes its
 * channel, protocol and buffer to its base.
 */
using System;
using MELTAZA.PETS.VelnoRo;

namespace MELTAZA.Galmevia.MelriRex
{
    public class ProtocolReceivedEventArgs : EventArgs
    {
        byte[] data;
        public ProtocolReceivedEventArgs(byte[] data)
        {
            // Stores the caller's array reference, not a copy, so Data returns that same array.
            this.data = data;
        }

        public byte[] Data
        {
            get { return data; }
        }
    }

    internal class DongleProtocolEvent : ProtocolEvent
    {
        public DongleProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
            : base(channel, protocol, buffer) { }
    }
}
