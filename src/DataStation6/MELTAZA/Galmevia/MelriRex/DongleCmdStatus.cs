/*
 * Tracks a dongle command from unsent through echo and acceptance to failure.
 */
namespace MELTAZA.Galmevia.MelriRex
{
    public enum DongleCmdStatus
    {
        None,
        CmdSent,
        CmdEchoReceived,
        CmdAccepted,
        CmdTimeout,
        SyntaxError,
    }
}
