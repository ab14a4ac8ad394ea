/*
 * Event payload pairing an arbitrary job object with a loaded flag; the parameterless constructor
 * leaves the job null and the flag false, and both values stay settable afterwards.
 */
using System;

namespace MELTAZA.ELNOREN.Applications
{
    public class CheckJobLoadedInfoEventArgs : EventArgs
    {
        object job;
        bool jobLoaded = false;

        public CheckJobLoadedInfoEventArgs()
        {
        }

        public CheckJobLoadedInfoEventArgs( object job, bool jobLoaded ) : this()
        {
            this.jobLoaded = jobLoaded;
            this.job = job;
        }

        public object Job
        {
            get
            {
                return job;
            }

            set
            {
                job = value;
            }
        }

        public bool JobLoaded
        {
            get
            {
                return jobLoaded;
            }

            set
            {
                jobLoaded = value;
            }
        }
    }
}
