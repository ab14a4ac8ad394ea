namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Eventargs for an event, that signals the request to close the application.
    /// </summary>
    public class RequestCloseApplicationEventArgs : RequestCloseEventArgs
    {

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="discardChanges"></param>
        public RequestCloseApplicationEventArgs(bool discardChanges)
        {
            // Successful is left false here, so a handler must set it for the close to count as
            // done.
            this.DiscardChanges = discardChanges;
        }
    }
}
