/*
 * Forwards received and sent byte buffers to one optional observer, which is registered through a
 * static write-only property; while no observer is set, both forwarding calls do nothing.
 */
namespace MELTAZA.Port.Monitor
{
    public sealed class CPortMonitor
    {
        private static IPortMonitor iPortMonitor;

        internal static void ProcessData(byte[] bytes, uint uiSize)
        {
            if (iPortMonitor != null)
            {
                iPortMonitor.ProcessData(bytes, uiSize);
            }
        }

        /// <summary>
        /// Assigning null turns forwarding off, and each assignment replaces the previous observer
        /// for all callers.
        /// </summary>
        public static IPortMonitor PortMonitor
        {
            set
            {
                iPortMonitor = value;
            }
        }

        internal static void SendBytes(byte[] bytes, uint uiSize, object info)
        {
            if (iPortMonitor != null)
            {
                iPortMonitor.SendBytes(bytes, uiSize, info);
            }

        }
    }    // End of Class

    public interface IPortMonitor
    {
        void ProcessData(byte[] bytes, uint uiSize);
        /// <summary>
        /// The info object is handed on unchanged.
        /// </summary>
        void SendBytes(byte[] bytes, uint uiSize, object info);
    }
}    // End of Namespace
