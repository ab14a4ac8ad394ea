/*
 * Builds a printable schedule document from a list of appointments, placing one CalReportCtrl card
 * per appointment in grdLayout. The constructor stores the translations, then FillGrid creates the
 * cards, sets their captions and initialises them. For printing, PrintableControls wraps every
 * card found in the grid, and InitialisePrintMode runs layout so the document has a size.
 */
namespace MELTAZA.ELNOREN.Editors
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Documents;
  using System.Windows.Media;

  using MELTAZA.ELNOREN.Data;

  using CalPrintReport;

  using MELTAZA.ELNOREN.Calendar;

  /// <summary>
  /// Interaktionslogik für CalReport.xaml
  /// </summary>
  public partial class CalReport : DocumentEditor
  {
    /// <summary>
    /// Shared with every card. It may be null, in which case the cards keep their XAML captions.
    /// </summary>
    private readonly ITranslationsBindableWrapper translations;

    public CalReport() => this.InitializeComponent();

    public CalReport(List<CalAppointment> printItems, ITranslationsBindableWrapper translations)
      : this()
    {
      this.translations = translations;
      // The translations must already be stored here, because FillGrid hands them to each card.
      this.FillGrid(printItems);
    }

    public override string PrintHeadingText => this.GetTranslation(-11, "Schedule");

    public override IList<IOBPrintableControl> PrintableControls
    {
      get
      {
        IList<IOBPrintableControl> returnValue = new List<IOBPrintableControl>();
        // Only CalReportCtrl children are collected and any other grid child is skipped. Each read
        // builds new wrappers.
        foreach (var item in this.grdLayout.Children)
        {
          var calendarReportCtrl = item as CalReportCtrl;
          if (calendarReportCtrl != null)
          {
            returnValue.Add(this.CreatePrintableControl(calendarReportCtrl));
          }
        }

        foreach (IOBPrintableControl element in returnValue)
        {
          // Turns on shared size scope on each wrapped control and makes its background
          // transparent when it is a Control.
          element.Control.SetValue(Grid.IsSharedSizeScopeProperty, true);
          var control = element.Control as Control;
          if (control != null)
          {
            control.Background = Brushes.Transparent;
          }
        }

        return returnValue;
      }
    }

    protected override bool InitialisePrintMode()
    {
      bool initialisePrintMode = base.InitialisePrintMode();

      this.DetermineInformationVisibility(false);

      // this is a call to the invisible api that sets the size of the control to its desired size
      this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
      // Measuring with unlimited space lets the content report its full size, and Arrange then
      // lays it out at that size.
      this.Arrange(new Rect(0, 0, this.DesiredSize.Width, this.DesiredSize.Height));

      return initialisePrintMode;
    }

    private void FillGrid(IEnumerable<CalAppointment> printItems)
    {
      // A null list leaves the grid empty.
      if (printItems == null)
      {
        return;
      }

      foreach (CalAppointment item in printItems)
      {
        var templateCtrl = new CalReportCtrl(item) { Translations = this.translations };

        // Captions are replaced only when translations exist; otherwise the XAML defaults stay.
        if (this.translations != null)
        {
          templateCtrl.TanslateSubject = this.translations[117, "Subject"].TextWithColon;
          templateCtrl.TanslateParticipants = this.translations[118, "Participants"].TextWithColon;
          templateCtrl.TanslateResources = this.translations[119, "Resources"].TextWithColon;
          templateCtrl.TanslateStartTime = this.translations[120, "Start Time"].TextWithColon;
          templateCtrl.TanslateEndTime = this.translations[121, "End Time"].TextWithColon;
          templateCtrl.TanslateHours = this.translations[122, "Hours"].TextWithColon;
        }
        // Called last, after Translations and the captions are set, because it reads Translations
        // for the status text.
        templateCtrl.Initialise();

        // Cards are added in the order of the list.
        this.grdLayout.Children.Add(templateCtrl);
      }
    }
  }
}
