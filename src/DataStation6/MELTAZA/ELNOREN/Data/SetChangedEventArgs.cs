using System;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Event args that are passed to event subscribers when the CurrentSetChanged event is raised.
    /// </summary>
    public class SetChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The new set version
        /// </summary>
        public ISignableSet NewSetVersion { get; private set; }
        /// <summary>
        /// The previous set version
        /// </summary>
        public ISignableSet PreviousSetVersion { get; private set; }
        /// <summary>
        /// Whether this was the first time (this session) that the target set is active
        /// </summary>
        public bool TargetSetWasAlreadyActiveThisSession { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="newSetVersion"></param>
        /// <param name="previousSetVersion"></param>
        public SetChangedEventArgs(ISignableSet newSetVersion, ISignableSet previousSetVersion, bool targetSetWasAlreadyActiveThisSession)
        {
            // The flag is stored as passed, so the caller decides its meaning; despite the summary
            // wording, true means the target set had already been active this session.
            this.NewSetVersion = newSetVersion;
            this.PreviousSetVersion = previousSetVersion;
            this.TargetSetWasAlreadyActiveThisSession = targetSetWasAlreadyActiveThisSession;
        }
    }
}
