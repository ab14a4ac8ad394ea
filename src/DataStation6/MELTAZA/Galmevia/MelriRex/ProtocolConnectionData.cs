/*
 * Declares two handler signatures for protocol errors and received protocol events, each taking a
 * sender and its own args type.
 */
namespace MELTAZA.Galmevia.MelriRex
{
    public delegate void ProtocolErrorEventHandler(object sender, ProtocolErrorEventArgs ev);

    public delegate void ProtocolReceivedEventHandler(object sender, ProtocolReceivedEventArgs e);
}
