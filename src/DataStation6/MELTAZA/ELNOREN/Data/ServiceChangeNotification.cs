/*
 * Polls a database client for changes on a timer and raises Notify with the identifiers it
 * reports. The constructor builds a disabled five-second timer, and StartTimer and StopTimer
 * switch it on and off. Each tick or CheckNow call runs the same query-and-notify step. That step
 * pauses the timer while the client is queried, then restarts it.
 */
using System;
using System.Data;
using System.Timers;
using System.Collections.Generic;


namespace MELTAZA.ELNOREN.Data
{
    public class ServiceChangeNotification : IChangeNotification
    {
        private IOBDBClient client;
        private System.Timers.Timer notificationTimer;
        public event EventHandler<ChangeNotificationEventArgs> Notify;


        public ServiceChangeNotification(IOBDBClient client)
        {
            this.client = client;
            InitChangeNotification();
        }

        public bool CanConnect
        {
            // False when there is no client; otherwise whatever calling Open on the client
            // returns.
            get { return (client != null) && client.Open(); }
        }
        
        public string DatabaseName
        {
            get { return ""; }
        }

        public string ServerName
        {
            get { return client.GetServiceAddress(); }
        }

        public bool StartTimer()
        {
            notificationTimer.Enabled = true;
            return notificationTimer.Enabled;
        }

        public bool StopTimer()
        {
            notificationTimer.Enabled = false;
            return notificationTimer.Enabled;
        }

        public Guid SessionID { get; set; }

        public double NotificationInterval
        {
            get
            {
                return notificationTimer.Interval;
            }
            set
            {
                // The interval is in milliseconds, and the Timer class rejects zero or negative
                // values.
                notificationTimer.Interval = value;
            }
        }


        public void CheckNow()
        {
            CheckAndNotify();
        }


        private void InitChangeNotification()
        {
            InitTimer();
        }

        private void InitTimer()
        {
            // Polls every five seconds until NotificationInterval is set; it starts disabled, so
            // polling begins only after StartTimer.
            notificationTimer = new System.Timers.Timer(5000);
            notificationTimer.Elapsed += new ElapsedEventHandler(notificationTimer_Elapsed);
            notificationTimer.Enabled = false;
        }

        void notificationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so Notify handlers may run off the caller's
            // thread.
            CheckAndNotify();
        }


        private void CheckAndNotify()
        {
            // Stopping first keeps a slow query from overlapping the next tick; the finally
            // restarts the timer even if the query throws, and also after a CheckNow call made
            // while it was stopped.
            notificationTimer.Stop();
            try
            {
            IList<Guid> changedInformationItemGuids;
            IList<Guid> informationItemsWithChangedSubItemsGuids;

            client.QueryChangesSinceLastAccess(out changedInformationItemGuids, out informationItemsWithChangedSubItemsGuids);

            // Either list being non-null is enough to notify, and the other may be passed on as
            // null.
            if ((changedInformationItemGuids != null) || (informationItemsWithChangedSubItemsGuids != null))
            {
                OnNotify(changedInformationItemGuids, informationItemsWithChangedSubItemsGuids);
            }
            }
            finally
            {
            notificationTimer.Start();
            }
        }

        private void OnNotify(IList<Guid> changedInformationItemGuids, IList<Guid> informationItemsWithChangedSubItemsGuids)
        {
            if (Notify != null)
            {
                // No tables are carried, so subscribers get only the two identifier lists.
                ChangeNotificationEventArgs e = new ChangeNotificationEventArgs((List<DataTable>)null, changedInformationItemGuids);
                e.InformationItemsWithChangedSubItemsGuids = informationItemsWithChangedSubItemsGuids;
                Notify(this, e);
            }
        }

    }
}
