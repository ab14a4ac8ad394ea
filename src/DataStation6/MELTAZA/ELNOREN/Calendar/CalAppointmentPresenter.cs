using MindFusion.Scheduling;
using MindFusion.Scheduling.Wpf;
using MELTAZA.ELNOREN.Extensions;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Displays the user interface for <b>Appointment</b> items.
    /// </summary>
    public class CalAppointmentPresenter : ItemPresenter, INotifyPropertyChanged
    {
        #region Private Classes

        /// <summary>
        /// Converts an AppointmentStatus into a visibile or hidden thing
        /// </summary>
        /// <remarks>If appointment is not set status it is hidden, else it is visible</remarks>
        private class AppointmentStatusToVisibilityConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // if the appointment is not set it is unknown and so therefore we hide the status
                Visibility visibility = Visibility.Hidden;
                // Anything that is not an AppointmentStatus, including null, leaves the status
                // hidden. Among real statuses only Unknown is hidden.
                if (value is AppointmentStatus && ((AppointmentStatus)value != AppointmentStatus.Undefined))
                {
                    visibility = Visibility.Visible;
                }
                return visibility;
            } // end Convert ()

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The bindings here carry values only from the item to the presenter, so this
                // direction is not requested by them.
                throw new NotImplementedException();
            } // end ConvertBack ()
        } // end private class

        #endregion Private Classes

        #region Public Constructors

        /// <summary>
        /// Initializes the new <see cref="CalAppointmentPresenter"/> class.
        /// </summary>
        /// <param name="calendar"></param>
        public CalAppointmentPresenter(MindFusion.Scheduling.Wpf.Calendar calendar)
            : base(calendar)
        {
            // assing the default style for the control
            DefaultStyleKey = typeof(CalAppointmentPresenter);

            // Both bindings read from this presenter's Item, so they follow whichever item is
            // shown. If the item lacks the property, the path fails and the targets keep their
            // defaults, Hidden and 0.
            Binding binding = new Binding("Item.CalAppointmentStatus")
            {
                Source = this,
                Converter = new AppointmentStatusToVisibilityConverter()
            };
            SetBinding(AppointmentStatusVisibilityProperty, binding);

            Binding binding2 = new Binding("Item.CalAppointmentStatusImageNo")
            {
                Source = this
            };
            SetBinding(AppointmentStatusImageNoProperty, binding2);
        } // end CalAppointmentPresenter ()

        #endregion Public Constructors

        #region Public Events

        /// <summary>
        /// Event fires when a property changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// Called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // call the base version to perform the usual stuff
            base.OnApplyTemplate();

            // Template parts are looked up by name, and the lookups yield null when a part is
            // absent or of another type.
            DeleteButtonClickEvent();

            // handle multi line text editing
            ScrollViewer descriptionEditViewer = GetTemplateChild("DescriptionEditViewer") as ScrollViewer;
            TextBox descriptionEdit = GetTemplateChild("DescriptionEdit") as TextBox;

            DescriptionEditKeyDownEvent(descriptionEditViewer, descriptionEdit);
            DescriptionEditViewerLoadedEvent(descriptionEditViewer, descriptionEdit);
            DescriptionEditGotFocusEvent(descriptionEdit);
            DescriptionEditLostFocusEvent(descriptionEditViewer, descriptionEdit);
            FrameworkElementMouseLeftButtonUpEvent(descriptionEditViewer, descriptionEdit);
        } // end OnApplyTemplate ()

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Executed when the <b>Orientation</b> property changes.
        /// </summary>
        /// <param name="oldOrientation">The old value of the property.</param>
        /// <param name="newOrientation">The new value of the property.</param>
        protected override void OnOrientationChanged(MindFusion.Scheduling.Wpf.Orientation oldOrientation, MindFusion.Scheduling.Wpf.Orientation newOrientation)
        {
            base.OnOrientationChanged(oldOrientation, newOrientation);

            // adjust the margin to have a nice wide
            if (newOrientation == MindFusion.Scheduling.Wpf.Orientation.Horizontal)
            {
                // Horizontal layout pads left and right by 5, while vertical layout pads top and
                // bottom by 5.
                ItemMargin = new Thickness(5, 0, 5, 0);
            }
            else
            {
                ItemMargin = new Thickness(0, 5, 0, 5);
            }
        } // end OnOrientationChanged ()

        /// <summary>
        /// Occurs when the value of a property of this instance changes.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Message has no stored value of its own, so a change of ActualHeight is used as the
            // moment to tell bindings on Message to read it again. The name comparison ignores
            // case.
            if (string.Compare(e.Property.Name, "ActualHeight", StringComparison.OrdinalIgnoreCase) == 0)
            {
                CalAppointmentPresenterPropertyChanged("Message");
            }
        } // end OnPropertyChanged ()

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Raises the property changed event
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void CalAppointmentPresenterPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        } // end CalAppointmentPresenterPropertyChanged ()

        private void DeleteButtonClickEvent()
        {
            Button deleteButton = GetTemplateChild("deleteButton") as Button;
            if (deleteButton != null)
            {
                deleteButton.Click += new RoutedEventHandler(deleteButton_Click);
            }
        } // end DeleteButtonClickEvent ()

        private void DescriptionEditKeyDownEvent(ScrollViewer descriptionEditViewer, TextBox descriptionEdit)
        {
            if (descriptionEdit != null && descriptionEditViewer != null)
            {
                descriptionEdit.KeyDown += (s, e) =>
                {
                    // Return commits the edited text to the item. Return and Escape both close the
                    // editor.
                    if (e.Key == Key.Return)
                    {
                        // update the description
                        Item.DescriptionText = descriptionEdit.Text;
                    }
                    if ((e.Key == Key.Return) || (e.Key == Key.Escape))
                    {
                        // end editing
                        descriptionEditViewer.Visibility = Visibility.Collapsed;
                        // In-place creation stays off while the editor is open. It has to be
                        // switched back on wherever editing ends, here and on lost focus.
                        Calendar.AllowInplaceCreate = true;
                    }
                };
            }
        } // DescriptionEditKeyDownEvent ()

        private void DescriptionEditLostFocusEvent(ScrollViewer descriptionEditViewer, TextBox descriptionEdit)
        {
            if (descriptionEdit != null)
            {
                // Losing focus commits the text, so leaving the box by clicking elsewhere keeps
                // the edit.
                descriptionEdit.LostFocus += (s, e) =>
                {
                    // update the description
                    Item.DescriptionText = descriptionEdit.Text;

                    // end editing
                    descriptionEditViewer.Visibility = Visibility.Collapsed;
                    Calendar.AllowInplaceCreate = true;
                };
            }
        } // DescriptionEditLostFocusEvent ()

        private static void DescriptionEditGotFocusEvent(TextBox descriptionEdit)
        {
            if (descriptionEdit != null)
            {
                descriptionEdit.GotFocus += (s, e) =>
                {
                    // Selecting all lets typing replace the whole description at once.
                    descriptionEdit.SelectAll();
                };
            }
        } // end DescriptionEditGotFocusEvent ()

        /// <summary>
        /// Sets focus to the description box when the edit viewer is loaded and visible.
        /// </summary>
        /// <param name="descriptionEditViewer"></param>
        /// <param name="descriptionEdit"></param>
        private static void DescriptionEditViewerLoadedEvent(ScrollViewer descriptionEditViewer, TextBox descriptionEdit)
        {
            if (descriptionEdit != null && descriptionEditViewer != null)
            {
                descriptionEditViewer.Loaded += (s, e) =>
                {
                    // Focusing only when the viewer is visible keeps a hidden editor from taking
                    // focus when it loads.
                    if (descriptionEditViewer.IsVisible)
                    {
                        descriptionEdit.Focus();
                    }
                };
            }
        } // DescriptionEditViewerLoadedEvent ()

        /// <summary>
        /// Removes the item from information manager.
        /// </summary>
        /// <param name="app">The application.</param>
        private static void RemoveItemFromInformationManager(CalAppointment app)
        {
            // Each link may be null: no item, no linked information item, or one without a parent.
            // Any of them makes this a no-op.
            if ((app != null) && (app.CalInformationItem != null) && (app.CalInformationItem.Parent != null))
            {
                app.CalInformationItem.Parent.DeleteItem(app.CalInformationItem.Guid, false);
            }
        }

        /// <summary>
        /// Removes the item recurrence exceptions.
        /// </summary>
        /// <param name="item">The item.</param>
        private static void RemoveItemRecurrenceExceptions(Item item)
        {
            // Items without a Recurrence are skipped. Only exceptions marked deleted are removed
            // from the store.
            if (item.Recurrence != null)
            {
                foreach (RecurrenceException exception in item.Recurrence.Exceptions)
                {
                    // check if the exceptions is deleted
                    if (exception.IsDeleted)
                    {
                        RemoveItemFromInformationManager(exception.Item as CalAppointment);
                    }
                }
            }
        } // end RemoveItemRecurrenceExceptions ()

        private void FrameworkElementMouseLeftButtonUpEvent(ScrollViewer descriptionEditViewer, TextBox descriptionEdit)
        {
            // handle editing on double click
            ScrollViewer descriptionViewer = GetTemplateChild("DescriptionViewer") as ScrollViewer;
            if (descriptionViewer != null)
            {
                // The viewer's content must be a FrameworkElement, since the cast throws
                // otherwise. The release handler is attached to that content.
                FrameworkElement descriptionText = (FrameworkElement)descriptionViewer.GetValue(ScrollViewer.ContentProperty);
                if (descriptionText != null)
                {
                    // A left button release on the description opens the editor, fills it with the
                    // current description and turns off in-place creation until editing ends.
                    descriptionText.MouseLeftButtonUp += (s, e) =>
                    {
                        if (descriptionEdit != null)
                        {
                            // start editing
                            descriptionEditViewer.Visibility = Visibility.Visible;
                            Calendar.AllowInplaceCreate = false;
                            descriptionEdit.Text = Item.DescriptionText;
                            descriptionEdit.Focus();
                        }
                    };
                }
            }
        } // FrameworkElementMouseLeftButtonUpEvent ()

        /// <summary>
        /// called when a delete button is pressed
        /// Removes Item from Calendar and Information Manager
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Single items and recurrence exceptions are removed on their own. For a master or any
            // occurrence, the series master is removed instead, which takes the whole series off
            // the calendar. Afterwards, exceptions marked deleted are also removed from the
            // information store, read through this presenter's item.
            CalAppointment app = Item as CalAppointment;
            // Nothing happens unless the item is a CalAppointment that allows deletion. Any answer
            // other than Cancel confirms, and with OKCancel closing the box returns Cancel, so it
            // does not delete.
            if ((app != null) && app.AllowDelete)
                if (MessageBox.Show("Are you sure you want to delete this item?", "Confirm Delete", MessageBoxButton.OKCancel) != MessageBoxResult.Cancel)
                {
                    // confirmed delete
                    if ((Item.RecurrenceState == RecurrenceState.NotRecurring) ||
                        (Item.RecurrenceState == RecurrenceState.Exception))
                    {
                        // NOT Recurring or Exception
                        // Remove appointment from Calendar
                        Calendar.Schedule.Items.Remove(Item);
                        // Remove From Information Manager
                        RemoveItemFromInformationManager(Item as CalAppointment);
                    }
                    else if ((Item.RecurrenceState == RecurrenceState.Master) ||
                             (Item.RecurrenceState == RecurrenceState.Occurrence))
                    {
                        // delete all recurrences
                        Item temp = Item.Recurrence.Master;

                        // Remove appointment from Calendar
                        Calendar.Schedule.Items.Remove(temp);
                        // Remove From Information Manager
                        RemoveItemFromInformationManager(temp as CalAppointment);
                    }
                    // Remove recurrence exceptions from information manager
                    RemoveItemRecurrenceExceptions(Item);
                }
        } // end deleteButton_Click ()

        #endregion Private Methods

        #region Public Dependency Properties

        /// <summary>
        /// Handles the status of the associated item
        /// </summary>
        public static readonly DependencyProperty AppointmentStatusImageNoProperty =
            DependencyProperty.Register("AppointmentStatusImageNo", typeof(int), typeof(CalAppointmentPresenter), new PropertyMetadata(0));

        /// <summary>
        /// Bind the visibility of the status to the status of the item
        /// </summary>
        public static readonly DependencyProperty AppointmentStatusVisibilityProperty =
            DependencyProperty.Register("AppointmentStatusVisibility", typeof(Visibility), typeof(CalAppointmentPresenter), new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// This presenter can have a margin around the content, this dependency property controls it.
        /// </summary>
        public static readonly DependencyProperty ItemMarginProperty =
            DependencyProperty.Register("ItemMargin", typeof(Thickness), typeof(CalAppointmentPresenter), new PropertyMetadata(new Thickness(0)));
        #endregion Public Dependency Properties

        #region Public Properties

        /// <summary>
        /// Gets or sets the appointment status image no (Bound)
        /// </summary>
        /// <value>The appointment status image no.</value>
        public int AppointmentStatusImageNo
        {
            get { return (int)GetValue(AppointmentStatusImageNoProperty); }
            // The setter is internal because the value comes from the constructor binding, and
            // setting a local value replaces that binding.
            internal set { SetValue(AppointmentStatusImageNoProperty, value); }
        } // end AppointmentStatusImageNo

        /// <summary>
        /// Gets or sets the appointment status visibility (Bound)
        /// </summary>
        /// <value>The appointment status visibility.</value>
        public Visibility AppointmentStatusVisibility
        {
            get { return (Visibility)GetValue(AppointmentStatusVisibilityProperty); }
            internal set { SetValue(AppointmentStatusVisibilityProperty, value); }
        } // end AppointmentStatusVisibility

        /// <summary>
        /// Gets or sets the margin around the presenter.
        /// </summary>
        /// <value>The item margin.</value>
        public Thickness ItemMargin
        {
            get { return (Thickness)GetValue(ItemMarginProperty); }
            set { SetValue(ItemMarginProperty, value); }
        } // end ItemMargin

        /// <summary>
        /// Gets the message that will bind to ReminderPopup.Message.
        /// </summary>
        /// <remarks>
        /// Builds the reminder message from this presenter's own item: its header text
        /// followed by its start and end times.
        /// </remarks>
        public string Message
        {
            get
            {
                string message;

                // "Reminder" is returned when the item has no reminder or is not a CalAppointment.
                message = "Reminder";
                if (base.Item.Reminder != null)
                {
                    CalAppointment appointment = base.Item as CalAppointment;
                    if (appointment != null)
                    {
                        message = appointment.HeaderText + Environment.NewLine;


                        // Times use the current culture's short format. For example, an
                        // appointment titled "Standup" from 9:00 to 9:30 gives "Standup", a
                        // newline, "9:00 AM - 9:30 AM" and a trailing newline under en-US.
                        string description = appointment.StartTime.ToShortTimeString() + " - " + appointment.EndTime.ToShortTimeString() + Environment.NewLine;

                        message = message + description;


                    }
                }
                return message;
            }
        }
        #endregion Public Properties
    }
}
