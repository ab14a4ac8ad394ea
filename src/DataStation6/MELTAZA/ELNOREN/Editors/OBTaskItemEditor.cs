/*
 * A WPF dialog for editing a task item's description and remarks and choosing a due date. The item
 * is bound as the grid's DataContext. On OK, the dialog builds a new state record from the item's
 * current state, stamps it with the current time and exposes it through NewStateItem for the
 * caller. The caller reads DialogResult: true after OK and false after Cancel.
 */
using System;
using System.Windows;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for ObTaskItemEditor.xaml
    /// </summary>
    public partial class ObTaskItemEditor : Window
    {
        #region Fields

        private readonly ITranslationsBindableWrapper translations;

        /// <summary>
        /// The current task list item being modified
        /// </summary>
        private readonly IObTasklistItem taskListItem;

        private DateTime expiryDate;

        #endregion

        /// <summary>
        /// Default ctor
        /// </summary>
        public ObTaskItemEditor()
        {
            InitializeComponent();
        }

        public ObTaskItemEditor(IObTasklistItem taskListItem, ITranslationsBindableWrapper translations)
            : this()
        {
            this.translations = translations;
            this.taskListItem = taskListItem;

            // Bindings in the grid resolve against the task item itself, so edits made through
            // them go straight to that item.
            this.Grid.DataContext = this.taskListItem;

            if (this.translations != null)
            {
                // Each caption is looked up by number, with the English text given as the second
                // argument; nothing is set when no translations are passed.
                this.ButtonOK.Content = this.translations[107, "OK"].Text; //Ok
                this.ButtonCancel.Content = this.translations[104, "Cancel"].Text; //Cancel
                this.Title = string.Empty; //Jobbeskrivelse
            }
        }

        /// <summary>
        /// Returns the new state item
        /// </summary>
        public IObTasklistItemState NewStateItem { get; private set; }

        public string DefaultHeader
        {
            get { return this.TextDescription.Text; }

            set
            {
                // A default header fills the description box only when the item has no description
                // yet, so existing text is never replaced.
                if (this.taskListItem != null && string.IsNullOrEmpty(this.taskListItem.Description))
                {
                    this.TextDescription.Text = value;
                }
            }
        }

        public DateTime ExpiryDate
        {
            get { return this.expiryDate; }
            set
            {
                this.expiryDate = value;
                // DateTime.MinValue, which is also default(DateTime), means no date and leaves the
                // picker's current selection untouched.
                if (this.expiryDate > DateTime.MinValue)
                {
                    this.DatePickerDueDate.SelectedDate = this.expiryDate;
                }
            }
        }

        #region Handlers

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // State
            this.NewStateItem = ObTaskListItemBuilder.NewObTasklistItemState(this.taskListItem.CurrentState);
            // Stamping the current time makes this normally the newest record, so it becomes
            // CurrentState once added to the item, unless another state has a later date.
            this.NewStateItem.StateDate = DateTime.Now;

            // Due date
            if (this.DatePickerDueDate.SelectedDate is DateTime)
            {
                // ReSharper disable once PossibleInvalidOperationException
                this.NewStateItem.DueDate = (DateTime)this.DatePickerDueDate.SelectedDate;
            }

            // Meta data
            this.taskListItem.Remarks = this.TextRemarks.Text;
            // Remarks and description are written to the item directly, while the state record is
            // only handed back through NewStateItem.
            this.taskListItem.Description = this.TextDescription.Text;
            
            // In a WPF window shown as a dialog, setting DialogResult also closes it.
            this.DialogResult = true;
        }
        #endregion
    }
}
