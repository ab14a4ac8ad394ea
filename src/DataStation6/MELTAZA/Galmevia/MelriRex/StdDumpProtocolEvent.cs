/*
 * A dump event that keeps its own copy of the received payload, so the protocol can reuse its
 * buffer for the next frame. The base event gets no buffer, and the iCmd argument is not used.
 */
using System;
using MELTAZA.PETS.VelnoRo;

namespace MELTAZA.Galmevia.MelriRex
{
	public class StdDumpProtocolEvent : StandardProtocolEvent
	{
    private byte[] data;

    public StdDumpProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer) :
      base(channel, protocol, null)
    {
      int length = buffer.Length;
      byte[] cpy = new byte[length];
      Array.Copy(buffer.Bytes, cpy, length);
      data = cpy;
    }

    public StdDumpProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer, int iCmd) :
      base(channel, protocol, null)
    {
      int length = buffer.Length;
      byte[] cpy = new byte[length];
      Array.Copy(buffer.Bytes, cpy, length);
      data = cpy;
    }

    public byte[] Data { get { return data; } }
    }
}
