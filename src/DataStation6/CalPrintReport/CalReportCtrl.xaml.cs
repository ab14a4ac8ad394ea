/*
 * Fills one printable card with the details of a single calendar appointment: status text and
 * icon, date, subject, start and end time, duration in hours, participants and resources. A caller
 * builds it with the appointment, sets Translations and optionally the Tanslate* captions, then
 * calls Initialise, which copies the appointment's data into the card's text fields. Translations
 * has to be set before Initialise, because FillControl reads status texts from it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;

namespace CalPrintReport
{
  using System;
  using System.Globalization;
  using System.Text;
  using System.Windows;
  using System.Windows.Controls;

  using MELTAZA.ELNOREN.Calendar;
  using MELTAZA.ELNOREN.Extensions;

  using MindFusion.Scheduling;

  using CalPrintReport.Properties;

  /// <summary>
  /// Interaktionslogik für CalReportCtrl.xaml
  /// </summary>
  public partial class CalReportCtrl : UserControl
  {
    /// <summary>
    /// Appointment shown by this card. Only the second constructor sets it, and Initialise reads
    /// it.
    /// </summary>
    private readonly CalAppointment item;

    public CalReportCtrl() =>
      this.InitializeComponent();

    public CalReportCtrl(CalAppointment item)
      : this() =>
      this.item = item;

    /// <summary>
    /// The Tanslate* properties read and write the caption TextBlocks (lbl*) directly, so a caller
    /// can replace the XAML captions. The values themselves go into the txt* fields in FillControl.
    /// </summary>
    public string TanslateEndTime
    {
      get => this.lblEndTime.Text;

      set => this.lblEndTime.Text = value;
    }

    public string TanslateHours
    {
      get => this.lblHours.Text;

      set => this.lblHours.Text = value;
    }

    public string TanslateParticipants
    {
      get => this.lblParticipants.Text;

      set => this.lblParticipants.Text = value;
    }

    public string TanslateResources
    {
      get => this.lblResources.Text;

      set => this.lblResources.Text = value;
    }

    public string TanslateStartTime
    {
      get => this.lblStartTime.Text;

      set => this.lblStartTime.Text = value;
    }

    public string TanslateSubject
    {
      get => this.lblSubject.Text;

      set => this.lblSubject.Text = value;
    }

    public ITranslationsBindableWrapper Translations { get; set; }

    public void Initialise() => this.FillControl(this.item);

    private void FillControl(CalAppointment appointmentItem)
    {
      // Only the icon for the matching status is made visible; the others keep their XAML
      // visibility. Undefined clears the status text and shows no icon, and a status not listed
      // here leaves both unchanged.
      switch (appointmentItem.CalAppointmentStatus)
      {
        case AppointmentStatus.Canceled:
          this.imgStatusCanceled.Visibility = Visibility.Visible;
          this.txtStatus.Text = Translations[46, "cancelled"].Text;
          break;
        case AppointmentStatus.Confirmed:
          this.imgStatusConfirmed.Visibility = Visibility.Visible;
          this.txtStatus.Text = Translations[44, "confirmed"].Text;
          break;
        case AppointmentStatus.Deferred:
          this.imgStatusDeferred.Visibility = Visibility.Visible;
          this.txtStatus.Text = Translations[45, "deferred"].Text;
          break;
        case AppointmentStatus.Offered:
          this.imgStatusOffered.Visibility = Visibility.Visible;
          this.txtStatus.Text = Translations[43, "offered"].Text;
          break;
        case AppointmentStatus.Undefined:
          this.txtStatus.Text = string.Empty;
          break;
      }
      // Only the start date is shown, so for an appointment that runs past midnight the date of
      // its end is not displayed.
      this.txtDate.Text = appointmentItem.StartTime.ToLongDateString();
      this.txtSubject.Text = appointmentItem.HeaderText;
      this.txtStartTime.Text = appointmentItem.StartTime.ToShortTimeString();
      this.txtEndTime.Text = appointmentItem.EndTime.ToShortTimeString();
      // Duration in fractional hours, formatted by the current culture: 09:00 to 10:30 gives 1.5,
      // shown as "1,5" in a German culture.
      TimeSpan statusBegin = appointmentItem.EndTime - appointmentItem.StartTime;
      this.txtHours.Text = statusBegin.TotalHours.ToString(CultureInfo.CurrentCulture);
      StringBuilder participants = new StringBuilder();
      // Joins participants as "FirstName LastName" separated by ", ". A missing first name leaves
      // only the last name, so Anna Berg and a contact with only Smith give "Anna Berg, Smith".
      foreach (Contact participant in appointmentItem.Contacts)
      {
        string participantName = string.Empty;
        if (!string.IsNullOrEmpty(participant.FirstName))
        {
          participantName = participant.FirstName + " ";
        }
        participantName += participant.LastName;

        if (participants.Length > 0)
        {
          participants.Append(", " + participantName);
        }
        else
        {
          participants.Append(participantName);
        }
      }
      this.txtParticipants.Text = participants.ToString();
      string resources = string.Empty;
      // Resource names are joined with ", " in the order the appointment lists them.
      foreach (Resource resource in appointmentItem.Resources)
      {
        if (string.IsNullOrEmpty(resources))
        {
          resources = resource.Name;
        }
        else
        {
          resources += ", " + resource.Name;
        }
      }
      this.txtResources.Text = resources;
    }
  }
}
