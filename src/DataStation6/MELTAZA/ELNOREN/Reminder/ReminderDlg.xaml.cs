/*
 * Lists reminder items in a modeless window. The constructor and Refresh bind the list and show
 * the window, and Show asks subscribers to select the chosen item's owner in the navigation. Done
 * marks the chosen task as done, saves it and drops it from the shown list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Reminder
{
    /// <summary>
    /// Asks for an item found by the reminder to be selected in the navigation.
    /// </summary>
    public class ReminderDialogEventArgs : EventArgs
    {
        public ReminderDialogEventArgs(Guid itemGuid)
        {
            ItemGuid = itemGuid;
        }

        public Guid ItemGuid { get; private set; }
    }

    /// <summary>
    /// Lists the items the reminder found. Show selects the item the task is about, Done adds a
    /// done state to the task (saved by the owner when the dialog closes).
    /// </summary>
    public partial class ReminderDlg : Window
    {
        private ITranslationsBindableWrapper translations;

        public ReminderDlg(IList<ReminderItem> list)
        {
            InitializeComponent();
            Refresh(list);
        }

        public event EventHandler<ReminderDialogEventArgs> RequestSelectItemInNavigation;

        public IList<ReminderItem> ReminderItemList { get; private set; }

        /// <summary>
        /// Setting the wrapper retitles the window and the Close button at once; a null wrapper
        /// leaves both texts as they are.
        /// </summary>
        public ITranslationsBindableWrapper Translations
        {
            get { return translations; }
            set
            {
                translations = value;
                if (translations != null)
                {
                    Title = translations[99216, "Reminder"].Text;
                    ButtonClose.Content = translations[104, "Cancel"].Text;
                }
            }
        }

        public void Refresh(IList<ReminderItem> list)
        {
            ReminderItemList = list;
            // Clearing ItemsSource first makes the list rebuild even when the same list instance
            // is passed again.
            ListReminders.ItemsSource = null;
            ListReminders.ItemsSource = list;
            // The constructor's call opens the window before Translations can be set, and later
            // calls on an open window only rebind the list.
            if (!IsVisible)
            {
                Show();
            }
        }

        public void CloseWindow()
        {
            Close();
        }

        private void ButtonShow_Click(object sender, RoutedEventArgs e)
        {
            ReminderItem item = ListReminders.SelectedItem as ReminderItem;
            // The delegate is copied so that a subscriber leaving between the check and the call
            // cannot cause a call on null.
            EventHandler<ReminderDialogEventArgs> handler = RequestSelectItemInNavigation;
            if (item != null && item.InformationItem != null && handler != null)
            {
                // The navigation is asked to select the item's "OwnerGuid" value, not the reminder
                // item itself.
                Guid ownerGuid = item.InformationItem.GetValueAsGuid("OwnerGuid", Guid.Empty);
                handler(this, new ReminderDialogEventArgs(ownerGuid));
            }
        }

        private void ButtonDone_Click(object sender, RoutedEventArgs e)
        {
            ReminderItem item = ListReminders.SelectedItem as ReminderItem;
            if (item != null && item.InformationItem != null)
            {
                // Each static InformationManager is filled only when it is empty, and an empty
                // loader takes the builder's manager.
                if (ObTaskListItemBuilder.InformationManager == null)
                {
                    ObTaskListItemBuilder.InformationManager = InformationManager.GetInstance();
                }
                if (OBTasklistLoader.InformationManager == null)
                {
                    OBTasklistLoader.InformationManager = ObTaskListItemBuilder.InformationManager;
                }
                IObTasklistItem task = ObTaskListItemBuilder.LoadTasklistItemFromInfoItem(item.InformationItem);
                if (task != null)
                {
                    // The new state starts from the task's current state and is appended with Done
                    // set and the current time. The task is then saved against its information
                    // item.
                    IObTasklistItemState state = ObTaskListItemBuilder.NewObTasklistItemState(task.CurrentState);
                    state.Done = true;
                    state.StateDate = DateTime.Now;
                    task.AddState(state);
                    OBTasklistLoader.SaveTasklistItem(task, item.InformationItem);
                }
                // The item leaves the shown list even when no task could be loaded. Removal works
                // on a copy, so ReminderItemList still holds the item.
                List<ReminderItem> remaining = new List<ReminderItem>(ReminderItemList);
                remaining.Remove(item);
                ListReminders.ItemsSource = remaining;
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
