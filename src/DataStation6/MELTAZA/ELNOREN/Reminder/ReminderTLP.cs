/*
 * Runs a list of scan callbacks on a background task at once and then after each Interval, and
 * raises FoundReminder with their merged results. Start stores the task filter, creates a fresh
 * cancellation source and hands its token to Run. Each pass calls every callback with the root
 * item, that token and whichTasks, then waits on the token's wait handle. Stop cancels that token,
 * which ends the wait early and stops the loop. An exception in a pass is logged and the loop goes
 * on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Reminder
{
    /// <summary>
    /// Data of a reminder scan that found items.
    /// </summary>
    public class ReminderTPLEventArgs : EventArgs
    {
        public ReminderTPLEventArgs(IList<ReminderItem> list, IInformationManager informationManager)
        {
            List = list;
            InformationManager = informationManager;
        }

        public IList<ReminderItem> List { get; private set; }

        public IInformationManager InformationManager { get; private set; }
    }

    /// <summary>
    /// A background worker (Task Parallel Library) that runs its callbacks on the site root item at
    /// once and then every Interval, and raises FoundReminder when they find anything.
    /// </summary>
    public class ReminderTLP
    {
        /// <summary>
        /// A callback's list is appended to the pass's results; a null return makes AddRange throw,
        /// which abandons that pass.
        /// </summary>
        public delegate IList<ReminderItem> DoWork(IInformationItem searchRootItem, CancellationToken token, string whichTasks);

        private readonly IInformationItem siteRootItem;
        /// <summary>
        /// Start replaces it, and Run reads the field on each pass.
        /// </summary>
        private string whichTasks;
        private CancellationTokenSource cancellation;

        public ReminderTLP(IInformationItem siteRootItem, string whichTasks)
        {
            this.siteRootItem = siteRootItem;
            this.whichTasks = whichTasks;
            MyCallback = new List<DoWork>();
            // Run reads Interval at every wait, so a change applies from the next wait.
            Interval = TimeSpan.FromMinutes(5);
        }

        public event EventHandler<ReminderTPLEventArgs> FoundReminder;

        public IList<DoWork> MyCallback { get; private set; }

        public bool IsEnabled { get; private set; }

        public TimeSpan Interval { get; set; }

        public void Start(string whichTasks)
        {
            this.whichTasks = whichTasks;
            // Each Start gets its own source, and Run keeps this start's token even if a later
            // Start replaces the field.
            cancellation = new CancellationTokenSource();
            CancellationToken token = cancellation.Token;
            IsEnabled = true;
            // With the token passed here, a task cancelled before it starts never runs.
            Task.Factory.StartNew(() => Run(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Stop()
        {
            IsEnabled = false;
            if (cancellation != null)
            {
                // Cancel signals the token's wait handle, so Run's pending wait returns true and
                // the loop ends; a pass already running ends only when its callbacks return.
                cancellation.Cancel();
            }
        }

        private void Run(CancellationToken token)
        {
            // The do-while runs the first pass at once; WaitOne returns false on timeout, which
            // starts the next pass.
            do
            {
                try
                {
                    List<ReminderItem> found = new List<ReminderItem>();
                    foreach (DoWork work in MyCallback)
                    {
                        found.AddRange(work(siteRootItem, token, whichTasks));
                    }
                    // The local copy keeps the check and the call on the same delegate even if
                    // handlers change on another thread.
                    EventHandler<ReminderTPLEventArgs> handler = FoundReminder;
                    if (found.Count > 0 && !token.IsCancellationRequested && handler != null)
                    {
                        // Handlers run on this background thread.
                        handler(this, new ReminderTPLEventArgs(found, InformationManager.GetInstance()));
                    }
                }
                catch (Exception ex)
                {
                    OBLogger.WriteOBLog("ReminderTLP", ex.ToString(), OBLoggerSeverity.Error);
                }
            }
            while (!token.WaitHandle.WaitOne(Interval));
        }
    }
}
