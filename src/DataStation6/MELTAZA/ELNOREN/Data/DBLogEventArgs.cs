/*
 * Delegate signature for handlers that receive a database log message string from a sender.
 */
namespace MELTAZA.ELNOREN.Data
{
    public delegate void DBLogEventHandler(object sender, string message);
}
