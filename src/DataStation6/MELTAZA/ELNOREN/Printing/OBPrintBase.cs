/*
 * Builds a printable fixed document for a report. A plugin is initialised in print mode and asked
 * for its printable controls. Those controls are filtered by the selected sections, packed into
 * page-height groups, and each group is handed to the fixed document as one template. FinishReport
 * then walks the pages in order: it adds header and footer sub-reports, fills the header from the
 * patient, device, job and ApplicationState items, and advances page numbers and dates; the plugin
 * overload then recolours measurement panels and marks failing fields. PrintReport must be
 * assigned before the printer, related items or sub-reports are used, and Initialise must run
 * before translations are read.
 */
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.CI;

namespace MELTAZA.ELNOREN.Printing
{
  /// <summary>
  /// Derived reports customise behaviour by overriding TextDBPath, InitialiseAdditional and the
  /// virtual grouping, page and header methods; the members here supply the defaults.
  /// </summary>
  public class OBPrintBase
  {
    /// <summary>
    /// Backing field for PrintReport; SetRelatedItems reads it directly, so it stays null until
    /// PrintReport is assigned.
    /// </summary>
    IOBPrintReport printReport;
    /// <summary>
    /// Created on first Printer access from the report's queue and ticket; AddControlsToDocument
    /// reads this field directly, after Printer has already been touched in the same branch.
    /// </summary>
    DSPrinter printer;
    /// <summary>
    /// Cached site localisation item filled by LocalisationSiteWideItem; while it is null, every
    /// setting read retries the lookup.
    /// </summary>
    IInformationItem siteLocalisationSettings;
    /// <summary>
    /// Backing field for InformationManager; when nothing is supplied, the getter falls back to the
    /// shared instance.
    /// </summary>
    IInformationManager informationManager;

    /// <summary>
    /// Empty hook for derived reports; nothing in this class calls it.
    /// </summary>
    public virtual void PrepareReport()
    {
    }

    int defaultPageWidth = 800;
    /// <summary>
    /// Subtracted, together with the header and footer heights, from the imageable page height in
    /// both GroupControls and AddControlsToDocument, so changing it moves the page breaks and the
    /// point at which a single control is scaled down.
    /// </summary>
    double extraTopAndBottomMargin = 120.0; // we need enough room for, say, headers and footers.

    /// <summary>
    /// Leaves PrintReport unset, so the caller must assign it before any member that reads it, such
    /// as Printer, the related items or GetSubReport.
    /// </summary>
    public OBPrintBase()
    {
    }

    /// <summary>
    /// Assigning PrintReport runs its setter, which creates the printer and the report's documents.
    /// </summary>
    public OBPrintBase(IInformationManager informationManager, IOBPrintReport printReport)
    {
      this.InformationManager = informationManager;
      this.PrintReport = printReport;
    }

    /// <summary>
    /// Null means there is no translation database; InitialiseTranslationHandling then loads
    /// nothing and GetTranslation returns tagged defaults.
    /// </summary>
    protected virtual string TextDBPath
    {
      get { return null; }
    }

    protected Translations Translations { get; set; }
    public string Language { get; set; }

    /// <summary>
    /// Resolved on every access from the report's related GUID, so each read in FillHeader queries
    /// the information manager again.
    /// </summary>
    public IInformationItem PatientItem
    {
      get { return InformationManager.GetItem(PrintReport.RelatedPatientItemGuid); }
    }

    public IInformationItem CompanyItem
    {
      get { return InformationManager.GetItem(PrintReport.RelatedCompanyItemGuid); }
    }

    public IInformationItem DeviceItem
    {
      get { return InformationManager.GetItem(PrintReport.RelatedDeviceItemGuid); }
    }

    public IInformationItem JobItem
    {
      get { return InformationManager.GetItem(PrintReport.RelatedJobItemGuid); }
    }

    /// <summary>
    /// Read as a double from the site localisation settings; a value stored with another runtime
    /// type falls back to 0.0, because GetSiteWideSetting checks the exact type.
    /// </summary>
    public double LeftMargin
    {
      get
      {
        return GetSiteWideSetting<double>("PrintLeftMargin", 0.0);
      }
    }

    public double TopMargin
    {
      get
      {
        return GetSiteWideSetting<double>("PrintTopMargin", 0.0);
      }
    }

    /// <summary>
    /// Passed with the margins to every fixed page; it is an empty string when the setting is
    /// absent or not a string.
    /// </summary>
    public string ResourcesRoot
    {
      get
      {
        return GetSiteWideSetting<string>("PrintResourcesRoot", "");
      }
    }

    /// <summary>
    /// The queue and ticket are copied from the report at first access only; assigning a different
    /// report later keeps this printer.
    /// </summary>
    public DSPrinter Printer
    {
      get
      {
        if (printer == null)
        {
          printer = new DSPrinter();
          printer.PrintQueue = this.PrintReport.PrintQueue;
          printer.PrintTicket = this.PrintReport.PrintTicket;
        }

        return printer;
      }
    }

    public IOBPrintReport PrintReport
    {
      get { return printReport; }
      set
      {
        // Must be stored before the Printer access below, because Printer takes its queue and
        // ticket from PrintReport.
        printReport = value;

        // Be careful to put this thing inside a condition unless it's an
        // attempt to reinitialise it with the existing object...
        if (printReport.PrintDocument == null)
        {
          // The fixed document takes the printer's ticket so that its page settings follow the
          // printer; the flow document is created in the same step, and only when no fixed
          // document exists yet.
          printReport.PrintDocument = DSFixedDocument.CreateFixedDocument(Printer);
          printReport.PrintDocument.PrintTicket = Printer.PrintTicket;
          printReport.PrintFlowDocument = DSFixedDocument.CreateFlowDocument(Printer);
        }
      }
    }

    /// <summary>
    /// Gets or sets the information manager.
    /// </summary>
    /// <value>The information manager.</value>
    public IInformationManager InformationManager
    {
      get
      {
        if (informationManager == null)
        {
          // Falls back to the shared instance so that an object built with the parameterless
          // constructor still has an information manager.
          informationManager = MELTAZA.ELNOREN.Data.InformationManager.GetInstance();
        }

        return informationManager;
      }
      set { informationManager = value; }
    }

    /// <summary>
    /// Raised when a plugin performs an action which is not handled internally.
    /// </summary>
    public event EventHandler<DSPluginActionEventArgs> ActionOccurred;

    /// <summary>
    /// The non-short-circuit &amp; makes both initialisation steps run even when the first returns
    /// false; the result is true only when both return true.
    /// </summary>
    public virtual bool Initialise()
    {
      bool result = true;
      return result
             & InitialiseTranslationHandling()
             & InitialiseAdditional();
    }

    protected virtual bool InitialiseAdditional()
    {
      return true;
    }

    /// <summary>
    /// Always returns true. A failing Translations load is only logged and leaves Translations as
    /// it was, so GetTranslation falls back to tagged defaults.
    /// </summary>
    protected virtual bool InitialiseTranslationHandling()
    {
      bool result = true;

      if (!string.IsNullOrEmpty(TextDBPath))
      {
        try
        {
          Translations = new Translations(TextDBPath, Language);
        }
        catch (Exception ex)
        {
          OBLogger.WriteOBLog("Print Translation Error", ex.Message, 2);
        }
      }

      return result;
    }

    /// <summary>
    /// With no translations loaded, the ID is prefixed so untranslated text stands out: ID 42 with
    /// "Height" gives "#42: Height".
    /// </summary>
    protected string GetTranslation(int textID, string defaultStr)
    {
      bool found;
      string str;

      if (Translations != null)
      {
        str = Translations.GetTranslation(textID, defaultStr, out found);
      }
      else
      {
        str = "#" + textID + ": " + defaultStr;
      }

      return str;
    }

    /// <summary>
    /// CRLF pairs are removed, then the string is split on commas and empty entries are dropped:
    /// "A,\r\nB,,C" gives A, B and C. Spaces around names are kept, and null or empty input returns
    /// null rather than an empty array.
    /// </summary>
    protected static string[] FieldNames(string fieldNames)
    {
      string[] resFieldNames = null;

      if (!string.IsNullOrEmpty(fieldNames))
      {
        fieldNames = fieldNames.Replace("\r\n", string.Empty);
        char[] charsToSplit = new char[] {','};
        resFieldNames = fieldNames.Split(charsToSplit, StringSplitOptions.RemoveEmptyEntries);
      }

      return resFieldNames;
    }

    /// <summary>
    /// Looks up the job's sub-item with this ID and type EditorData, then its PatientMeasurements
    /// item; returns null when the editor data is missing. JobItem itself must not be null.
    /// </summary>
    protected IInformationItem Measurements(string id)
    {
      IInformationItem result = null;
      var editorData = JobItem.GetItem(id, "EditorData", false);
      if (editorData != null)
      {
        result = editorData.GetItem("PatientMeasurements", "Measurements", false);
      }
      return result;
    }

    /// <summary>
    /// Asks the plugin for GetPrintInfo to get the header texts and date. It falls back to empty
    /// texts and DateTime.MinValue when there is no plugin or the action is not handled, then
    /// decorates the pages and finally restyles the controls of every group.
    /// </summary>
    protected virtual void FinishReport(IOBPrintReport printReport, IDSPlugin plugin,
      IList<OBPrintableGroup> printableGroups)
    {
      string headingText = "";
      string subheadingText = "";
      string responsiblePersonText = "";
      DateTime date = DateTime.MinValue;

      if (plugin != null)
      {
        IDSPluginActionResponse resp = plugin.PerformAction("GetPrintInfo");

        if (resp.Result == ActionResult.ACTION_RESULT_HANDLED)
        {
          headingText = resp.GetResponseDataValue("Heading", "") as string;
          subheadingText = resp.GetResponseDataValue("SubHeading", "") as string;
          responsiblePersonText = resp.GetResponseDataValue("ResponsiblePerson", "") as string;
          // The Date value is unboxed directly, so a handled response must hold a DateTime;
          // MinValue later suppresses the header date.
          date = (DateTime) resp.GetResponseDataValue("Date", DateTime.MinValue);
        }
      }

      this.FinishReport(printReport,
        headingText, subheadingText, responsiblePersonText, date, printableGroups);

      // These two steps work on the controls inside the groups, not on the page headers and
      // footers added above.
      SetMeasurementBackground(printableGroups);
      HighlightMustField(printableGroups);
    }

    /// <summary>
    /// Walks each printable control's visual tree and gives a red 1.0 border to fields whose bound
    /// validation rules fail.
    /// </summary>
    protected virtual void HighlightMustField(IList<OBPrintableGroup> printableGroups)
    {
      foreach (OBPrintableGroup group in printableGroups)
      {
        foreach (IOBPrintableControl printableControl in group.PrintableControls)
        {
          if (printableControl.Control != null)
          {
            FindControlWithValidationRule(printableControl.Control);
          }
        }
      }
    }

    /// <summary>
    /// False when there is no information manager or ApplicationState item; otherwise this flag
    /// decides the measurement panel colour and the header fonts.
    /// </summary>
    protected bool IsEvvoDorUser()
    {
      bool result = false;

      if (InformationManager != null)
      {
        IInformationItem appStateItem = InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);
        if (appStateItem != null)
        {
          result = appStateItem.GetValueAsBool("IsEvvoDorUser");
        }
      }

      return result;
    }

    /// <summary>
    /// Applies only when that user flag is set. Every StackPanel whose name starts with
    /// DotMatrixPanel gets the OBColor blue background, and the text inside it is made transparent
    /// so that the panel colour shows through.
    /// </summary>
    protected virtual void SetMeasurementBackground(IList<OBPrintableGroup> printableGroups)
    {
      if (IsEvvoDorUser())
      {
        foreach (OBPrintableGroup group in printableGroups)
        {
          foreach (IOBPrintableControl printableControl in group.PrintableControls)
          {
            if (printableControl.Control != null)
            {
              List<FrameworkElement> dotMatrixControls = new List<FrameworkElement>();
              FindChildControlByName(printableControl.Control, "DotMatrixPanel", dotMatrixControls);
              foreach (FrameworkElement ele in dotMatrixControls)
              {
                StackPanel sp = ele as StackPanel;
                if (sp != null)
                {
                  OBColor obc = new OBColor();
                  sp.Background = obc.OboBlue20Background;
                  SetTextBackground(sp, obc);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Recurses through the whole subtree, so nested TextBlocks and Labels also become transparent;
    /// children that are not FrameworkElements are skipped along with their descendants.
    /// </summary>
    private void SetTextBackground(FrameworkElement parentControl, OBColor obc)
    {
      if (parentControl != null)
      {
        int childCount = VisualTreeHelper.GetChildrenCount(parentControl);
        for (int i = 0; i < childCount; i++)
        {
          FrameworkElement child = VisualTreeHelper.GetChild(parentControl, i) as FrameworkElement;
          if (child is TextBlock)
          {
            ((TextBlock)child).Background = Brushes.Transparent;
          }
          else if (child is Label)
          {
            ((Label)child).Background = Brushes.Transparent;
          }
          if (child != null)
          {
            SetTextBackground(child, obc);
          }
        }
      }
    }

    /// <summary>
    /// Looks up the template part named "border"; any exception is written to the console and gives
    /// null, so the caller simply skips the highlight.
    /// </summary>
    private static Border FindBorderInTemplate(NumericTextBox ntb)
    {
      Border result = null;

      try
      {
        result = ntb.Template.FindName("border", ntb) as Border;
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
      }

      return result;
    }

    // Step 1: this will find NumericTextBox control and highlight its border with red colour.
    private void FindControlWithValidationRule(FrameworkElement parentControl)
    {
      // The element itself is checked first and then every FrameworkElement child is visited, so
      // fields at any nesting depth are found.
      int childCount = VisualTreeHelper.GetChildrenCount(parentControl);

      if (parentControl is NumericTextBox)
      {
        Binding bd = BindingOperations.GetBinding(parentControl, NumericTextBox.ValueProperty);
        // Only MeasurementValidationRule entries are evaluated, against the box's Value with the
        // current culture. The visible border lives in the control template, so it is fetched by
        // name rather than set on the control.
        if (bd != null && bd.ValidationRules.Count > 0)
        {
          NumericTextBox ntb = parentControl as NumericTextBox;

          if (ntb != null)
          {
            foreach (ValidationRule vr in bd.ValidationRules)
            {
              if (vr is MeasurementValidationRule)
              {
                System.Windows.Controls.ValidationResult rs = vr.Validate(ntb.Value, CultureInfo.CurrentCulture);

                if (!rs.IsValid)
                {
                  Border ntbBorder = FindBorderInTemplate(ntb);

                  if (ntbBorder != null)
                  {
                    ntbBorder.BorderBrush = Brushes.Red;
                    ntbBorder.BorderThickness = new Thickness(1.0);
                  }
                }
              }
            }
          }
        }
      }
      else if (parentControl is TextBox)
      {
        // Tested after NumericTextBox, so a control matching both takes the first branch. Here
        // only SimpleValidationRule is evaluated, and the border is set on the control itself.
        Binding bd = BindingOperations.GetBinding(parentControl, TextBox.TextProperty);
        if (bd != null && bd.ValidationRules.Count > 0)
        {
          TextBox tb = (TextBox) parentControl;
          foreach (ValidationRule vr in bd.ValidationRules)
          {
            if (vr is SimpleValidationRule)
            {
              System.Windows.Controls.ValidationResult rs = vr.Validate(tb.Text, CultureInfo.CurrentCulture);

              if (!rs.IsValid)
              {
                tb.BorderBrush = Brushes.Red;
                tb.BorderThickness = new Thickness(1.0);
              }
            }
          }
        }
      }
      else if (parentControl is SideSelector)
      {
        // SideSelector is checked through SideValidationRule on its Side binding, and the border
        // is set directly on the selector.
        Binding bd = BindingOperations.GetBinding(parentControl, SideSelector.SideProperty);
        if (bd != null && bd.ValidationRules.Count > 0)
        {
          SideSelector sed = (SideSelector) parentControl;
          foreach (ValidationRule vr in bd.ValidationRules)
          {
            if (vr is SideValidationRule)
            {
              System.Windows.Controls.ValidationResult rs = ((SideValidationRule) vr).Validate(sed.Side, CultureInfo.CurrentCulture);

              if (!rs.IsValid)
              {
                sed.BorderBrush = Brushes.Red;
                sed.BorderThickness = new Thickness(1.0);
              }
            }
          }
        }
      }

      for (int i = 0; i < childCount; i++)
      {
        FrameworkElement child = VisualTreeHelper.GetChild(parentControl, i) as FrameworkElement;
        if (child != null)
        {
          FindControlWithValidationRule(child);
        }
      }
    }

    /// <summary>
    /// Collects every element in the subtree, root included, whose name starts with controlName,
    /// ignoring case; "DotMatrixPanel" matches "dotmatrixpanelLeft". A match does not stop the
    /// search below it.
    /// </summary>
    private void FindChildControlByName(FrameworkElement parentControl, string controlName,
      List<FrameworkElement> childControls)
    {
      FrameworkElement foundChild = null;

      if (string.Compare(controlName, 0,
        parentControl.Name, 0, controlName.Length, true) == 0)
      {
        childControls.Add(parentControl);
      }

      int childCount = VisualTreeHelper.GetChildrenCount(parentControl);

      for (int i = 0; i < childCount && foundChild == null; i++)
      {
        FrameworkElement child = VisualTreeHelper.GetChild(parentControl, i) as FrameworkElement;
        if (child != null)
        {
          FindChildControlByName(child, controlName, childControls);
        }
      }
    }

    /// <summary>
    /// With no groups, the page headers are chosen from the ApplicationState flags instead of group
    /// header IDs.
    /// </summary>
    protected virtual void FinishReport(IOBPrintReport printReport,
      string headingText, string subheadingText, string responsiblePersonText, DateTime date)
    {
      this.FinishReport(printReport, headingText, subheadingText, responsiblePersonText, date, null);
    }

    /// <summary>
    /// The counter starts at 1 and is advanced by DSPrintTools.PageNumber after each page. With
    /// groups, counter N selects group N-1's header and footer, and pages past the last group get
    /// neither. Without groups, page 1 gets an order, calendar, search or standard header by flag,
    /// later pages a calendar or short header, and every page gets StandardFooter.
    /// </summary>
    protected virtual void FinishReport(IOBPrintReport printReport,
      string headingText, string subheadingText, string responsiblePersonText, DateTime date,
      IList<OBPrintableGroup> printableGroups)
    {
      if (printReport != null && printReport.PrintDocument != null)
      {
        int pageNumber = 1;

        foreach (PageContent pageContent in printReport.PrintDocument.Pages)
        {
          // Header and footer elements are requested through GetSubReport separately for each
          // page.
          FrameworkElement pageElement = DSPrintTools.PageTemplate(pageContent);

          FrameworkElement headerElement = null;
          FrameworkElement footerElement = null;

          if (printableGroups != null)
          {
            if (printableGroups.Count > pageNumber - 1)
            {
              OBPrintableGroup obPrintableGroup = printableGroups[pageNumber - 1];
              headerElement = GetSubReport(obPrintableGroup.HeaderID);
              footerElement = GetSubReport(obPrintableGroup.FooterID);
            }
          }
          else
          {
            if (pageNumber == 1)
            {
              if (this.IsOrder || IsOrderCopy)
              {
                headerElement = GetSubReport("OrderHeader");
              }
              else if (IsCalendarSchedule)
              {
                headerElement = GetSubReport("CalendarScheduleHeader");
              }
              else if (IsSearchResult)
              {
                headerElement = GetSubReport("ShortHeader");
              }
              else
              {
                headerElement = GetSubReport("StandardHeader");
              }
            }
            else
            {
              if (IsCalendarSchedule)
              {
                headerElement = GetSubReport("CalendarScheduleHeader");
              }
              else
              {
                headerElement = GetSubReport("ShortHeader");
              }
            }

            footerElement = GetSubReport("StandardFooter");
          }

          // Auto-replace text is applied to both elements before FillHeader sets the header
          // fields.
          ReplaceAutoText(headerElement);
          ReplaceAutoText(footerElement);

          if (headerElement != null)
          {
            FillHeader(headerElement, headingText, subheadingText, responsiblePersonText, date);

            // The header goes into the page panel named StandardHeader whichever sub-report it
            // came from; the footer likewise goes into StandardFooter.
            DSPrintTools.AddControlToPanel(pageElement,
              "StandardHeader", headerElement);
          }

          if (footerElement != null)
          {
            DSPrintTools.AddControlToPanel(pageElement,
              "StandardFooter", footerElement);
          }

          // The returned value becomes the counter for the next page, and so the index of the next
          // group.
          pageNumber = DSPrintTools.PageNumber(pageNumber, printReport, pageElement);
          DSPrintTools.PrintDate(pageElement);

          // Updates the page layout so that the inserted header, footer and texts take effect.
          pageContent.UpdateLayout();
        }
      }
    }

    /// <summary>
    /// Each of these four flags re-reads the ApplicationState item on every access and is false
    /// when the manager or the item is absent.
    /// </summary>
    protected bool IsOrderCopy
    {
      get
      {
        bool result = false;

        if (this.InformationManager != null)
        {
          IInformationItem appStateItem = this.InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);
          if (appStateItem != null)
          {
            result = appStateItem.GetValueAsBool("PrintingCopyOfOrder");
          }
        }

        return result;
      }
    }

    protected bool IsOrder
    {
      get
      {
        bool result = false;

        if (this.InformationManager != null)
        {
          IInformationItem appStateItem = this.InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);
          if (appStateItem != null)
          {
            result = appStateItem.GetValueAsBool("PrintingOrder");
          }
        }

        return result;
      }
    }

    protected bool IsSearchResult
    {
      get
      {
        bool result = false;

        if (this.InformationManager != null)
        {
          IInformationItem appStateItem = this.InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);
          if (appStateItem != null)
          {
            result = appStateItem.GetValueAsBool("PrintDSSearchResults");
          }
        }

        return result;
      }
    }

    protected bool IsCalendarSchedule
    {
      get
      {
        bool result = false;

        if (this.InformationManager != null)
        {
          IInformationItem appStateItem = this.InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);
          if (appStateItem != null)
          {
            result = appStateItem.GetValueAsBool("PrintingCalendarSchedule");
          }
        }

        return result;
      }
    }

    /// <summary>
    /// Used for footers as well as headers; each AutoReplaceText key names a text element and its
    /// value is the text written into it.
    /// </summary>
    private void ReplaceAutoText(FrameworkElement headerElement)
    {
      foreach (KeyValuePair<string, string> pair in PrintReport.AutoReplaceText)
      {
        DSPrintTools.SetTextBlockText(headerElement, pair.Key, pair.Value);
      }
    }

    /// <summary>
    /// Fills the header from the patient, device and job items, the caller's heading texts and the
    /// order details in ApplicationState, then sets the fonts.
    /// </summary>
    protected virtual void FillHeader(FrameworkElement headerElement,
      string headingText, string subheadingText, string responsiblePersonText,
      DateTime date)
    {
      bool isEvvoDorUser = IsEvvoDorUser();

      // Set header texts
      if (PatientItem != null)
      {
        string lastName = PatientItem.GetValueAsString("LastName");
        string firstName = PatientItem.GetValueAsString("FirstName");

        // Builds the display name: first "Ann" and last "Lee" give "Ann Lee", while an empty first
        // name gives just "Lee".
        if (string.IsNullOrEmpty(firstName))
        {
          firstName = lastName;
        }
        else
        {
          firstName = firstName + " " + lastName;
        }

        DSPrintTools.SetTextBlockText(headerElement, "Patient", firstName);
        DSPrintTools.SetTextBlockText(headerElement, "ID", PatientItem.ID);
      }

      if (DeviceItem != null)
      {
        DSPrintTools.SetTextBlockText(headerElement, "Hilfsmittel", DeviceItem.ID);
      }

      if (JobItem != null)
      {
        DSPrintTools.SetTextBlockText(headerElement, "JobNo", JobItem.ID);
      }

      DSPrintTools.SetTextBlockText(headerElement, "AmputationOf", subheadingText);
      DSPrintTools.SetTextBlockText(headerElement, "Technician", responsiblePersonText);
      DSPrintTools.SetTextBlockText(headerElement, "MeasurementChart", headingText);

      // Default fonts; the calendar schedule font only reaches the main heading and labels when
      // the IsEvvoDorUser flag is set.
      string font = "Arial";
      string calScheduleFont = "Georgia";

      // For this one language value, both fonts switch to YaHei.
      if (Language == "中文")
      {
        font = "YaHei";
        calScheduleFont = "YaHei";
      }

      DSPrintTools.SetTextFont(headerElement, "AmputationOf", font, 20);
      DSPrintTools.SetTextFont(headerElement, "calSubHeader", font, 20);
      DSPrintTools.SetTextFont(headerElement, "calSubHeaderTime", font, 20);
      DSPrintTools.SetTextFont(headerElement, "calAttendant", font, 20);

      if (isEvvoDorUser)
      {
        DSPrintTools.SetTextFont(headerElement, "calScheduleMainHeader", calScheduleFont, 32);
        DSPrintTools.SetTextFont(headerElement, "MeasurementChart", calScheduleFont, 32);
        DSPrintTools.SetTextFont(headerElement, "lblTherapistName", calScheduleFont, 11);
        DSPrintTools.SetTextFont(headerElement, "lblPatientName", calScheduleFont, 11);
        DSPrintTools.SetTextFont(headerElement, "lblDeviceNumber", calScheduleFont, 11);
        DSPrintTools.SetTextFont(headerElement, "lblDate", calScheduleFont, 11);
        DSPrintTools.SetTextFont(headerElement, "lblPatientID", calScheduleFont, 11);
        DSPrintTools.SetTextFont(headerElement, "lblJobNumber", calScheduleFont, 11);
      }
      else
      {
        DSPrintTools.SetTextFont(headerElement, "calScheduleMainHeader", font, 32);
        DSPrintTools.SetTextFont(headerElement, "MeasurementChart", font, 32);
        DSPrintTools.SetTextFont(headerElement, "lblTherapistName", font, 11);
        DSPrintTools.SetTextFont(headerElement, "lblPatientName", font, 11);
        DSPrintTools.SetTextFont(headerElement, "lblDeviceNumber", font, 11);
        DSPrintTools.SetTextFont(headerElement, "lblDate", font, 11);
        DSPrintTools.SetTextFont(headerElement, "lblPatientID", font, 11);
        DSPrintTools.SetTextFont(headerElement, "lblJobNumber", font, 11);
      }

      if (InformationManager != null)
      {
        IInformationItem appstateItem = InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);

        if (appstateItem != null)
        {
          DSPrintTools.SetTextBlockText(headerElement, "ShippingAddress",
            appstateItem.GetValueAsString("Order_ShippingAddress", ""));
          DSPrintTools.SetTextBlockText(headerElement, "ContactName",
            appstateItem.GetValueAsString("Order_ContactName", ""));
          DSPrintTools.SetTextBlockText(headerElement, "OrderReference",
            appstateItem.GetValueAsString("Order_Reference", ""));

          DateTime shippingDate = appstateItem.GetValueAsDateTime("Order_ShippingDate", DateTime.MinValue);
          // MinValue is the default for an unset date, so an unset shipping or creation date
          // leaves the template text as it is.
          if (shippingDate != DateTime.MinValue)
          {
            DSPrintTools.SetTextBlockText(headerElement,
              "ShippingDate", shippingDate.ToShortDateString());
          }

          DateTime creationDate = appstateItem.GetValueAsDateTime("Order_CreationDate", DateTime.MinValue);
          if (creationDate != DateTime.MinValue)
          {
            DSPrintTools.SetTextBlockText(headerElement,
              "OrderCreationDate", creationDate.ToShortDateString());
          }

          string note = appstateItem.GetValueAsString("Order_Note", "");
          // An empty note hides both the label element and the value element.
          if (!string.IsNullOrEmpty(note))
          {
            DSPrintTools.SetTextBlockText(headerElement,
              "OrderNote", note);
          }
          else
          {
            DSPrintTools.HideElement(headerElement, "lblOrderNote");
            DSPrintTools.HideElement(headerElement, "OrderNote");
          }
        }
      }

      // The GetPrintInfo date is printed with its time; MinValue, the default when the plugin
      // gives none, skips it.
      if (date > DateTime.MinValue)
      {
        DSPrintTools.SetTextBlockText(headerElement,
          "Date", date.ToShortDateString() + " " + date.ToShortTimeString());
      }
    }

    /// <summary>
    /// Returns the default when the settings item is missing, the name is absent, the entry is not
    /// an ItemProperty, or its value is not of type T. For example, a margin stored as the int 10
    /// yields 0.0, not 10.0.
    /// </summary>
    protected T GetSiteWideSetting<T>(string settingName, T defaultValue)
    {
      T setting = defaultValue;
      LocalisationSiteWideItem();

      if (siteLocalisationSettings != null &&
          siteLocalisationSettings.Properties.ContainsKey(settingName))
      {
        ItemProperty itemProperty = siteLocalisationSettings.Properties[settingName] as ItemProperty;
        if (itemProperty != null && itemProperty.Value is T)
        {
          setting = (T) itemProperty.Value;
        }
      }

      return setting;
    }

    /// <summary>
    /// Ordinal and case-insensitive; two nulls compare equal, so StrEq(null, null) is true.
    /// </summary>
    protected static bool StrEq(string s1, string s2)
    {
      bool result = false;

      if (string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0)
      {
        result = true;
      }

      return result;
    }
    
    /// <summary>
    /// Writes nothing when the item, the value or its string form is null or empty, so the template
    /// keeps its own content. The property name doubles as the element name.
    /// </summary>
    protected static void FillNumericTextBoxField(FrameworkElement template, 
      IInformationItem item, string propertyName)
    {
      if (item != null)
      {
        if (item.GetValue(propertyName) != null)
        {
          string valueStr = item.GetValueAsString(propertyName);
          if (!string.IsNullOrEmpty(valueStr))
          {
            DSPrintTools.SetNumericTextBox(template, propertyName, valueStr);
          }
        }
      }
    }

    /// <summary>
    /// DateTime values print as short dates; other values are written through their string form
    /// unless that is empty. The property name is also the element name.
    /// </summary>
    protected static void FillTextField(FrameworkElement template,
      IInformationItem item, string propertyName)
    {
      if (item != null)
      {
        object val = item.GetValue(propertyName);
        if (val != null)
        {
          if (val is DateTime)
          {
            DateTime theDate = (DateTime) val;
            DSPrintTools.SetTextBlockText(template, propertyName, theDate.ToShortDateString());
          }
          else
          {
            string valueStr = item.GetValueAsString(propertyName);

            if (!string.IsNullOrEmpty(valueStr))
            {
              DSPrintTools.SetTextBlockText(template, propertyName, valueStr);
            }
          }
        }
      }
    }

    /// <summary>
    /// Matches IDs case-insensitively and keeps looping, so when several sub-items match, the last
    /// one in enumeration order is returned. parentItem must not be null.
    /// </summary>
    protected IInformationItem SubItem(IInformationItem parentItem, string itemID)
    {
      IInformationItem result = null;

      foreach (KeyValuePair<Guid, IInformationItem> pair in parentItem.SubItems)
      {
        IInformationItem eachItem = pair.Value;

        if (eachItem != null && StrEq(eachItem.ID, itemID))
        {
          result = eachItem;
        }
      }

      return result;
    }

    /// <summary>
    /// Uses the ActualHeight of the sub-report's info element, which WPF reports as 0 before
    /// layout; an unknown ID gives 0.0, so a missing header or footer takes no space.
    /// </summary>
    protected virtual double GetSubReportHeight(string subReportID)
    {
      double result = 0.0;
      IOBPrintSubReport subReport;

      if (PrintReport.AvailableSubReports.TryGetValue(subReportID, out subReport))
      {
        result = subReport.GetFrameworkElementForInfo().ActualHeight;
      }

      return result;
    }

    /// <summary>
    /// Unknown keys give null, and FinishReport then adds no header or footer for that page.
    /// </summary>
    protected virtual FrameworkElement GetSubReport(string subReportKey)
    {
      IOBPrintSubReport subReport;
      if (PrintReport.AvailableSubReports.TryGetValue(subReportKey, out subReport))
      {
        return subReport.GetFrameworkElementCopy();
      }

      return null;
    }

    /// <summary>
    /// Chooses the first-page header, later-page header and footer IDs from the same
    /// ApplicationState flags that FinishReport uses; the order flags take precedence over the
    /// calendar flag.
    /// </summary>
    protected virtual IList<OBPrintableGroup> GroupControls(
      IList<IOBPrintableControl> printableControls)
    {
      if (IsOrder || IsOrderCopy)
      {
        return GroupControls(printableControls,
          "OrderHeader", "ShortHeader", "StandardFooter");
      }

      if (IsCalendarSchedule)
      {
        return GroupControls(printableControls,
          "CalendarScheduleHeader", "CalendarScheduleHeader", "StandardFooter");  
      }

      return GroupControls(printableControls,
        "StandardHeader", "ShortHeader", "StandardFooter");
    }

    /// <summary>
    /// Greedy packing in list order. A new group starts when the running height plus the next
    /// control reaches the usable height and the current group is not empty, so an oversized
    /// control still gets a group of its own. Usable height is imageable height minus header,
    /// footer and 120: 1056 - 100 - 40 - 120 = 796, so with 500 used, a 300-high control opens a
    /// new group.
    /// </summary>
    protected virtual IList<OBPrintableGroup> GroupControls(
      IList<IOBPrintableControl> printableControls,
      string defaultFirstPageHeaderID,
      string defaultHeaderID,
      string defaultFooterID)
    {
      IList<OBPrintableGroup> groups = new List<OBPrintableGroup>();

      if (printableControls != null)
      {
        // A group is created up front, so a non-null list always yields at least one group, which
        // stays empty if the list is empty; a null list yields no groups.
        OBPrintableGroup currentGroup = new OBPrintableGroup();
        groups.Add(currentGroup);
        double currentGroupHeight = 0.0;

        // Header and footer IDs carry over from control to control: a control's own IDs replace
        // the fallback and remain in effect for the controls after it.
        string fallBackHeaderID = defaultFirstPageHeaderID;
        string fallBackFooterID = defaultFooterID;

        foreach (IOBPrintableControl printableControl in printableControls)
        {
          if (!string.IsNullOrEmpty(printableControl.HeaderID))
          {
            fallBackHeaderID = printableControl.HeaderID;
          }

          if (!string.IsNullOrEmpty(printableControl.FooterID))
          {
            fallBackFooterID = printableControl.FooterID;
          }

          double headerHeight = GetSubReportHeight(fallBackHeaderID);
          double footerHeight = GetSubReportHeight(fallBackFooterID);
          double printableAreaHeight = Printer.DefaultPageImageableArea.Height -
                              headerHeight - footerHeight - extraTopAndBottomMargin;

          double controlHeight;
          if (printableControl.ExplicitHeight.HasValue)
          {
            controlHeight = printableControl.ExplicitHeight.Value;
          }
          else
          {
            // Without an explicit height, the control's ActualHeight is used, which is only
            // meaningful once the control has been laid out.
            controlHeight = printableControl.Control.ActualHeight;
          }

          if (!string.IsNullOrEmpty(printableControl.SectionHeaderText))
          {
            controlHeight = controlHeight + 50.0; // need extra space for the label
          }

          if (currentGroupHeight + controlHeight >= printableAreaHeight && currentGroup.PrintableControls.Count != 0)
          {
            currentGroup = new OBPrintableGroup();
            groups.Add(currentGroup);
            currentGroupHeight = 0.0;
            // A new group resets to the later-page defaults, and then the breaking control's own
            // IDs override them.
            fallBackHeaderID = defaultHeaderID;
            fallBackFooterID = defaultFooterID;

            if (!string.IsNullOrEmpty(printableControl.HeaderID))
            {
              fallBackHeaderID = printableControl.HeaderID;
            }

            if (!string.IsNullOrEmpty(printableControl.FooterID))
            {
              fallBackFooterID = printableControl.FooterID;
            }
          }

          // The group's IDs are rewritten for each control added, so the last control's effective
          // IDs are the ones the group keeps.
          currentGroup.HeaderID = fallBackHeaderID;
          currentGroup.FooterID = fallBackFooterID;

          currentGroup.PrintableControls.Add(printableControl);
          currentGroupHeight = currentGroupHeight + controlHeight;
        }
      }

      return groups;
    }

    /// <summary>
    /// Detaches the control from its current parent and places it alone on the fixed document,
    /// using the site margins and resources root.
    /// </summary>
    protected virtual void AddControlToDocument(IOBPrintableControl printableControl)
    {
      RemoveControlFromParent(printableControl);
      DSFixedDocument.AddTemplateToFixedPage(PrintReport.PrintDocument,
        printableControl.Control, Printer, LeftMargin, TopMargin, ResourcesRoot);
    }

    /// <summary>
    /// A lone control taller than the usable height is wrapped in a Viewbox, with its minimum width
    /// set to the imageable width, so that it is scaled to fit. Several controls are stacked in a
    /// StackPanel. Either way, the whole group becomes one template for the fixed document.
    /// </summary>
    protected virtual void AddControlsToDocument(OBPrintableGroup group)
    {
      IList<IOBPrintableControl> printableControls = group.PrintableControls;

      FrameworkElement parent;

      if (printableControls.Count == 1)
      {
        IOBPrintableControl printableControl = printableControls[0];
        parent = printableControl.Control;

        double headerHeight = GetSubReportHeight(group.HeaderID);
        double footerHeight = GetSubReportHeight(group.FooterID);
        double printableAreaHeight = Printer.DefaultPageImageableArea.Height -
                                    headerHeight - footerHeight - extraTopAndBottomMargin;

        if (printableControl.Control.ActualHeight > printableAreaHeight)
        {
          // Each control is detached before reparenting, because a WPF element that already has a
          // logical parent cannot be added to another one.
          RemoveControlFromParent(printableControl);
          Viewbox viewbox = new Viewbox();
          printableControl.Control.MinWidth = printer.DefaultPageImageableArea.Width;
          viewbox.Child = GetControlForPage(printableControl);
          parent = viewbox;
        }
        else
        {
          RemoveControlFromParent(printableControl);
          parent = GetControlForPage(printableControl);
        }
      }
      else
      {
        StackPanel panel = new StackPanel();

        foreach (IOBPrintableControl printableControl in printableControls)
        {
          RemoveControlFromParent(printableControl);
          panel.Children.Add(GetControlForPage(printableControl));
        }

        parent = panel;
      }

      DSFixedDocument.AddTemplateToFixedPage(PrintReport.PrintDocument,
        parent, Printer, LeftMargin, TopMargin, ResourcesRoot);
    }

    /// <summary>
    /// With a section heading, the control goes below a bold TextBlock docked to the top of a
    /// DockPanel; GroupControls reserves the extra 50 units for this label.
    /// </summary>
    private FrameworkElement GetControlForPage(IOBPrintableControl printableControl)
    {
      if (!string.IsNullOrEmpty(printableControl.SectionHeaderText))
      {
        DockPanel dockPanel = new DockPanel();
        TextBlock textBlock = new TextBlock();
        textBlock.Text = printableControl.SectionHeaderText;
        textBlock.FontWeight = FontWeights.Bold;
        textBlock.Margin = new Thickness(3.0);
        textBlock.SetValue(DockPanel.DockProperty, Dock.Top);
        dockPanel.Children.Add(textBlock);
        dockPanel.Children.Add(printableControl.Control);
        return dockPanel;
      }
      else
      {
        return printableControl.Control;
      }
    }

    /// <summary>
    /// Detaches the element from a ContentControl or Panel parent, keeps its DataContext, and then
    /// merges in the control's resource dictionary.
    /// </summary>
    private void RemoveControlFromParent(IOBPrintableControl printableControl)
    {
      FrameworkElement element = printableControl.Control;
      // DataContext is captured first because an inherited value is lost once the element leaves
      // its parent; setting it back keeps the bindings resolving.
      object dataContext = element.DataContext;
      ContentControl parent = element.Parent as ContentControl;

      if (parent != null)
      {
        parent.Content = null;
      }
      else
      {
        Panel panel = element.Parent as Panel;

        if (panel != null)
        {
          panel.Children.Remove(element);
        }
      }

      element.DataContext = dataContext;

      // Merged so that the detached control still finds these resources. The check skips a
      // dictionary that is already the element's own or already merged, so repeated calls do not
      // add it twice.
      if (printableControl.ResourceDictionary != null &&
        element.Resources != printableControl.ResourceDictionary &&
        !element.Resources.MergedDictionaries.Contains(printableControl.ResourceDictionary))
      {
        element.Resources.MergedDictionaries.Add(printableControl.ResourceDictionary);
      }
    }

    /// <summary>
    /// Order matters: the language and related items are set, then Initialise is sent with the
    /// information manager, authoriser and print-mode flag, and only then are the printable
    /// controls requested. Returns null if that request is not handled or its data is not a list of
    /// printable controls.
    /// </summary>
    protected virtual IList<IOBPrintableControl> LaunchPluginAndGetControls(
      IDSPlugin dsPlugin)
    {
      IList<IOBPrintableControl> printableControls = null;

      dsPlugin.Language = Language;
      SetRelatedItems(dsPlugin);

      IDSPluginAction initAction = dsPlugin.CreateAction("Initialise");
      initAction.SetActionDataValue("InformationManager", InformationManager);
      initAction.SetActionDataValue("Authoriser", InformationManager.Authoriser);
      initAction.SetActionDataValue("IsPrintMode", true);
      // Subscribed before Initialise runs, so requests the plugin raises during initialisation
      // already reach HandlePluginAction.
      dsPlugin.ActionOccurred += (dsPlugin_ActionOccurred);

      dsPlugin.PerformAction(initAction);

      // Call our DSPlugin's GetPrintableControls action
      IDSPluginAction action = dsPlugin.CreateAction("GetPrintableControls");
      IDSPluginActionResponse response = dsPlugin.PerformAction(action);

      // Get the result.
      if (response.Result == ActionResult.ACTION_RESULT_HANDLED)
      {
        printableControls = response.GetResponseDataValue("PrintableControls", null) as IList<IOBPrintableControl>;
      }

      return printableControls;
    }

    /// <summary>
    /// Copies the target plugin's related company, patient, device, job, group and content
    /// definition GUIDs into the given plugin; with no report or target plugin, every GUID is sent
    /// as Guid.Empty.
    /// </summary>
    private void SetRelatedItems(IDSPlugin dsPlugin)
    {
      Guid companyGuid = Guid.Empty;
      Guid patientGuid = Guid.Empty;
      Guid deviceGuid = Guid.Empty;
      Guid jobGuid = Guid.Empty;
      Guid groupGuid = Guid.Empty;
      Guid contentDefinitionGuid = Guid.Empty;

      if (printReport != null && printReport.TargetPlugin != null)
      {
        IDSPluginActionResponse relatedItemsResponse =
          printReport.TargetPlugin.PerformAction("GetRelatedInformationItems");

        // Each value is unboxed to Guid, so the response must hold a Guid or leave the default.
        companyGuid = (Guid) relatedItemsResponse.GetResponseDataValue("Company", Guid.Empty);
        patientGuid = (Guid) relatedItemsResponse.GetResponseDataValue("Patient", Guid.Empty);
        deviceGuid = (Guid) relatedItemsResponse.GetResponseDataValue("Device", Guid.Empty);
        jobGuid = (Guid) relatedItemsResponse.GetResponseDataValue("Job", Guid.Empty);
        groupGuid = (Guid) relatedItemsResponse.GetResponseDataValue("Group", Guid.Empty);
        contentDefinitionGuid = (Guid) relatedItemsResponse.GetResponseDataValue("ContentDefinition", Guid.Empty);
      }

      if (dsPlugin != null)
      {
        IDSPluginAction dsPluginAction = dsPlugin.CreateAction("SetRelatedInformationItems");
        dsPluginAction.SetActionDataValue("Company", companyGuid);
        dsPluginAction.SetActionDataValue("Patient", patientGuid);
        dsPluginAction.SetActionDataValue("Device", deviceGuid);
        dsPluginAction.SetActionDataValue("Job", jobGuid);
        dsPluginAction.SetActionDataValue("Group", groupGuid);
        dsPluginAction.SetActionDataValue("ContentDefinition", contentDefinitionGuid);

        dsPlugin.PerformAction(dsPluginAction);
      }
    }

    /// <summary>
    /// This class gets the first chance to handle the action; anything still marked not handled is
    /// raised again through ActionOccurred, wrapping the same action in new event arguments.
    /// </summary>
    void dsPlugin_ActionOccurred(object sender, DSPluginActionEventArgs e)
    {
      HandlePluginAction(e.Action);

      if (e.Action.Response.Result == ActionResult.ACTION_RESULT_NOT_HANDLED)
      {
        this.OnActionOccurred(new DSPluginActionEventArgs(e.Action));
      }
    }

    /// <summary>
    /// Only RequestPrintableControlInstance is answered here; other action types return the
    /// response unchanged, so the caller forwards them.
    /// </summary>
    protected virtual IDSPluginActionResponse HandlePluginAction(IDSPluginAction action)
    {
      switch (action.ActionType)
      {
        case "RequestPrintableControlInstance":
          HandleRequestPrintableControlInstance(action, action.Response);
          break;
      }

      return action.Response;
    }

    protected virtual void OnActionOccurred(DSPluginActionEventArgs eventArgs)
    {
      EventHandler<DSPluginActionEventArgs> handler = ActionOccurred;
      if (handler != null)
      {
        handler(this, eventArgs);
      }
    }

    /// <summary>
    /// Gives the plugin a new printable control from the report and marks the action handled, so it
    /// is not forwarded.
    /// </summary>
    protected virtual void HandleRequestPrintableControlInstance(IDSPluginAction action, IDSPluginActionResponse response)
    {
      // Get the printable control instance
      IOBPrintableControl printableControl = PrintReport.CreatePrintableControlInstance();
      response.SetResponseDataValue("PrintableControl", printableControl);
      response.Result = ActionResult.ACTION_RESULT_HANDLED;
    }

    /// <summary>
    /// The main build path: launch the plugin, drop controls in deselected sections, group them by
    /// page height and add each group to the document. The returned groups are what FinishReport
    /// uses for per-page headers and footers.
    /// </summary>
    protected virtual IList<OBPrintableGroup> AddPrintableControlsToReportFromPlugin(IDSPlugin plugin)
    {
      IList<IOBPrintableControl> printableControls = this.LaunchPluginAndGetControls(plugin);
      printableControls = RemoveControlsInDeselectedSections(printableControls);

      IList<OBPrintableGroup> groups = GroupControls(printableControls);

      // Add the controls to our document...
      foreach (OBPrintableGroup group in groups)
      {
        AddControlsToDocument(group);
      }

      return groups;
    }

    /// <summary>
    /// Always returns a new list, and a null input gives an empty one. With no sections defined,
    /// every control is kept. Otherwise, controls without a section GUID are kept, and controls
    /// whose GUID matches no section or an unselected section are dropped.
    /// </summary>
    protected IList<IOBPrintableControl> RemoveControlsInDeselectedSections(
      IList<IOBPrintableControl> printableControls)
    {
      IList<IOBPrintableControl> result = new List<IOBPrintableControl>();

      if (printableControls != null)
      {
        if (PrintReport.PrintableSections == null || PrintReport.PrintableSections.Count == 0)
        {
          result = new List<IOBPrintableControl>(printableControls);
        }
        else
        {
          foreach (IOBPrintableControl obPrintableControl in printableControls)
          {
            if (obPrintableControl.PrintableSectionGUID == Guid.Empty)
            {
              result.Add(obPrintableControl);
            }
            else
            {
              IOBPrintableSection obPrintableSection =
                PrintReport.PrintableSections.FirstOrDefault(x =>
                  x.PrintableSectionGUID == obPrintableControl.PrintableSectionGUID);

              if (obPrintableSection != null && obPrintableSection.IsSelected)
              {
                result.Add(obPrintableControl);
              }
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Looks up the general localisation settings under the site root only while the field is null;
    /// a null result leaves it null, so the next call repeats the lookup.
    /// </summary>
    private void LocalisationSiteWideItem()
    {
      if (siteLocalisationSettings == null)
      {
        siteLocalisationSettings = InformationManager.SiteRootItem.GetItemByPath(
          "SiteLocalisationSettings:SiteSettings\\" +
          "SiteLocalisationSettings:Preferences\\" +
          "SiteLocalisationSettings:General", false);
      }
    }
  }
}
