using System;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// event args for when a dll index process has finished
    /// </summary>
    public class DllIndexFinishedEventArgs : EventArgs
    {
        #region private variables
        private bool indexFinished;
        #endregion

        #region constructor
        /// <summary>
        /// event args for when a dll index process has finished
        /// </summary>
        /// <param name="indexFinished">was the index finished</param>
        public DllIndexFinishedEventArgs(bool indexFinished)
        {
            // The flag is fixed at construction and no member can change it afterwards.
            this.indexFinished = indexFinished;
        }

        /// <summary>
        /// event args for when a dll index process has finished
        /// </summary>
        public DllIndexFinishedEventArgs()
        {
        }
        #endregion

        #region public properties
        /// <summary>
        /// was the index process finished
        /// </summary>
        public bool IndexingFinished
        {
            // Read-only, so a handler sees the same value that was passed in.
            get
            {
                // Stays false when the parameterless constructor was used.
                return indexFinished;
            }
        }
        #endregion
    }
}
