using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Reminder
{
    /// <summary>
    /// Manages the reminder and reminder tasks.
    /// </summary>
    public class ReminderManager
    {
        /// <summary>
        /// Gets or sets the Reminder, if it exists  <see cref="ReminderTLP"/>.
        /// </summary>
        /// <value>
        /// The Reminder instance.
        /// </value>
        public static ReminderTLP Reminder { get; set; }
        private static System.EventHandler<ReminderTPLEventArgs> foundReminderHandler;

        /// <summary>
        /// Gets or sets the authoriser.
        /// </summary>
        /// <value>
        /// The authoriser.
        /// </value>
        public static IOBAuth Authoriser { get; set; }

        /// <summary>
        /// Starts reminder.
        /// </summary>
        /// <param name="siteRootItem">The site root item.</param>
        /// <param name="foundReminder">Handles a found reminder.</param>
        /// <param name="whichTasks">The which tasks to search.</param>
        public static void StartReminder(IInformationItem siteRootItem, System.EventHandler<ReminderTPLEventArgs> foundReminder, string whichTasks)
        {
            // The reminder is created once; later calls reuse it, so the root item, tasks filter
            // and handler from the first call stay in place even when other values are passed.
            if (Reminder == null)
            {
                Reminder = new ReminderTLP(siteRootItem, whichTasks);
                foundReminderHandler = foundReminder;

                // The authoriser is copied to ReminderTasks here, so setting Authoriser after the
                // first start does not reach the work callback.
                ReminderTasks.Authoriser = Authoriser;
                Reminder.MyCallback.Add(new ReminderTLP.DoWork(ReminderTasks.DoWork));
            }

            // Starting only when disabled keeps the handler from being subscribed twice;
            // StopReminder removes it again so a restart adds it once.
            if (!Reminder.IsEnabled)
            {
                if (foundReminderHandler != null)
                {
                    Reminder.FoundReminder += foundReminderHandler;
                }
                Reminder.Start(whichTasks);
            }
        }

        /// <summary>
        /// Stops the reminder.
        /// </summary>
        public static void StopReminder()
        {
            // Does nothing when the reminder was never started or is already stopped.
            if (Reminder != null)
            {
                if (Reminder.IsEnabled)
                {
                    if (foundReminderHandler != null)
                    {
                        Reminder.FoundReminder -= foundReminderHandler;
                    }
                    Reminder.Stop();
                }
            }
        }
    }


}
