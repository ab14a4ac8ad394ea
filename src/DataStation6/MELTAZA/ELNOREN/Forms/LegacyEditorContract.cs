/*
 * Defines the contract between the shell and the legacy WinForms editors. IEditor lists what the
 * shell calls on an editor (moving data between its job blob and its controls, validating,
 * activating, saving, closing) and the events through which the editor asks the shell for
 * something, each carrying one of the argument classes here. Several of those classes have
 * settable or fillable answer parts (StatusFound, ValidityMessage, ValidStatus, ValidityStatusees,
 * OrderItems, LibraryValueSetsReturned, ProcessedSuccessfully) that a handler can fill for the
 * raising editor to read once the event returns. The enums carry the legacy values: ValidStatus
 * for validity, SaveData bits for save requests and SuccessFlags for a save's outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms
{
    /// <summary>
    /// The legacy (DS5) editors' validity levels; LegacyEditorWrapper maps them to ValidityStatus.
    /// </summary>
    public enum ValidStatus
    {
        /// <summary>
        /// First member, so it is 0 and the default of any unset ValidStatus.
        /// </summary>
        NotSpecified,
        Valid,
        Warn1,
        Error,
        ErrorContinue
    }

    /// <summary>
    /// The legacy save flags; their values are those of SaveMode, as the wrapper casts one to the other.
    /// </summary>
    [Flags]
    public enum SaveData : short
    {
        /// <summary>
        /// Each member is a single bit, so they combine with |; e.g. smSaveNormal | smEmailNow is
        /// 0x05. No member is 0, so a default SaveData names no flag, and the short base type
        /// leaves room for bits up to 0x4000.
        /// </summary>
        smSaveNormal = 0x01,
        smSaveAsNew = 0x02,
        smEmailNow = 0x04,
        smSaveXML = 0x08,
        smDsShutDown = 0x10,
        smUserInteract = 0x20,
        smChangJobRef = 0x40,
        smSavePrint = 0x80,
        smSaveManufacture = 0x100
    }

    /// <summary>
    /// Not a [Flags] enum despite its name: the values are 0, 1 and 2 and a result is one of them,
    /// with Success as the default.
    /// </summary>
    public enum SuccessFlags
    {
        Success,
        Failure,
        FailureWithPromptShown
    }

    /// <summary>
    /// One control of a legacy editor whose value is not valid, with the message to show.
    /// </summary>
    public interface IInvalidElement
    {
        string ValidationMessage { get; }
        ValidStatus ValidityStatus { get; }
    }

    /// <summary>
    /// The editor adds one entry per failing control here while ControlValuesValid works out its
    /// overall ValidStatus.
    /// </summary>
    public interface IInvalidElementCollection
    {
        int Count { get; }
        IInvalidElement this[int index] { get; }
        void Add(IInvalidElement element);
    }

    /// <summary>
    /// The list a legacy editor fills from ControlValuesValid.
    /// </summary>
    public class LegacyInvalidElements : IInvalidElementCollection
    {
        /// <summary>
        /// Keeps insertion order and accepts duplicates and null; the indexer throws
        /// ArgumentOutOfRangeException outside 0 to Count - 1, as List does.
        /// </summary>
        private readonly List<IInvalidElement> elements = new List<IInvalidElement>();

        public int Count { get { return elements.Count; } }

        public IInvalidElement this[int index] { get { return elements[index]; } }

        public void Add(IInvalidElement element)
        {
            elements.Add(element);
        }
    }

    /// <summary>
    /// A WinForms menu item of a legacy editor that the shell merges into its own menus.
    /// </summary>
    public interface IOBLinkableMenu
    {
        string Text { get; set; }
        string GlobalMenuName { get; }
        int MergeIndex { get; }
        bool Available { get; set; }
        object OwnerItem { get; }
        void PerformClick();
    }

    /// <summary>
    /// A report a legacy editor can print: the editor, the report's ID and its display name.
    /// </summary>
    public class PrintableReportDetails
    {
        /// <summary>
        /// The arguments are stored as given, with no null checks.
        /// </summary>
        public PrintableReportDetails(object editor, string reportID, string displayName)
        {
            Editor = editor;
            ReportID = reportID;
            DisplayName = displayName;
        }

        public object Editor { get; private set; }
        public string ReportID { get; private set; }
        public string DisplayName { get; private set; }
    }

    public class StatusStringUpdateEventArgs : EventArgs
    {
        public StatusStringUpdateEventArgs(string statusString, bool visible)
        {
            this.statusString = statusString;
            this.visible = visible;
        }

        /// <summary>
        /// Public fields rather than properties, so any handler can change them after the args are
        /// built.
        /// </summary>
        public string statusString;
        public bool visible;
    }

    public delegate void StatusStringUpdateEventHandler(object sender, StatusStringUpdateEventArgs e);

    public class SaveMyDataEventArgs : EventArgs
    {
        public SaveMyDataEventArgs(SaveData saveDataFlags)
        {
            SaveDataFlags = saveDataFlags;
        }

        public SaveData SaveDataFlags { get; private set; }
    }

    /// <summary>
    /// The handler returns a result; with several handlers attached, invoking the delegate yields
    /// only the last handler's SuccessFlags.
    /// </summary>
    public delegate SuccessFlags SaveMyDataEventHandler(object sender, SaveMyDataEventArgs e);

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int current, int total)
        {
            // Stored as given; nothing checks that Current lies between 0 and Total or that Total
            // is above 0.
            Current = current;
            Total = total;
        }

        public int Current { get; private set; }
        public int Total { get; private set; }
    }

    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    public class ValidityStatusChangedEventArgs : EventArgs
    {
        public ValidityStatusChangedEventArgs(ValidStatus newStatus)
        {
            NewStatus = newStatus;
        }

        public ValidStatus NewStatus { get; private set; }
    }

    /// <summary>
    /// A legacy editor (the report editor) asks for the validity of another editor of its job.
    /// </summary>
    public class ValidityStatusRequestedEventArgs : EventArgs
    {
        public ValidityStatusRequestedEventArgs(string editorName)
        {
            EditorName = editorName;
            // StatusFound starts false and ValidityMessage null, so a request no handler answers
            // reads as not found with status NotSpecified.
            ValidStatus = ValidStatus.NotSpecified;
        }

        public string EditorName { get; private set; }
        public bool StatusFound { get; set; }
        public string ValidityMessage { get; set; }
        public ValidStatus ValidStatus { get; set; }
    }

    public class OverallValidityStatusRequestedEventArgs : EventArgs
    {
        public OverallValidityStatusRequestedEventArgs()
        {
            // The list starts empty and its setter is private, so handlers add their answers to
            // this same list instead of replacing it.
            ValidityStatusees = new List<ValidityStatusRequestedEventArgs>();
        }

        public IList<ValidityStatusRequestedEventArgs> ValidityStatusees { get; private set; }
    }

    /// <summary>
    /// The order lines (IOrderLine) of the legacy job's most recent order, for the order summary.
    /// </summary>
    public class OrderSummaryRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// OrderItems is an untyped IList that cannot be swapped after construction, so a handler
        /// answers by adding items to the list the editor passed in.
        /// </summary>
        public OrderSummaryRequestedEventArgs(IDataAccessible jobDataBlob, IList orderItems)
        {
            JobDataBlob = jobDataBlob;
            OrderItems = orderItems;
        }

        public IDataAccessible JobDataBlob { get; private set; }
        public IList OrderItems { get; private set; }
    }

    public delegate void OrderSummaryRequestedEventHandler(object sender, OrderSummaryRequestedEventArgs e);

    public class PrintJobEventArgs : EventArgs
    {
        public PrintJobEventArgs(PrintableReportDetails[] reports)
        {
            // The array reference is kept, not copied, so the raiser and every handler see the
            // same elements.
            Reports = reports;
        }

        public PrintableReportDetails[] Reports { get; private set; }
    }

    public delegate void PrintMyDataEventHandler(object sender, PrintJobEventArgs e);

    public class EmailReplyRequestEventArgs : EventArgs
    {
        public EmailReplyRequestEventArgs(IDataAccessible dataBlob, EmailReplyRequestType emailReplyRequest)
        {
            DataBlob = dataBlob;
            EmailReplyRequest = emailReplyRequest;
        }

        public IDataAccessible DataBlob { get; private set; }
        public EmailReplyRequestType EmailReplyRequest { get; private set; }
    }

    public delegate void EmailReplyRequestEventHandler(object sender, EmailReplyRequestEventArgs e);

    public class ContextHelpRequestEventArgs : EventArgs
    {
        public ContextHelpRequestEventArgs(string baseHelpFilename, string helpTopic)
        {
            BaseHelpFilename = baseHelpFilename;
            HelpTopic = helpTopic;
        }

        public string BaseHelpFilename { get; private set; }
        public string HelpTopic { get; private set; }
    }
}

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Library value sets a legacy editor wants saved, deleted or loaded (LibraryValueSetsToProcess),
    /// or all sets of one type (LibraryValueSetDefinition); the host fills LibraryValueSetsReturned.
    /// </summary>
    public class LibraryValueSetQueryEventArgs : EventArgs
    {
        public LibraryValueSetQueryEventArgs()
        {
            // Both lists start empty, but their setters are public, so a handler may replace them;
            // the raiser should read them from the args after the event returns.
            LibraryValueSetsToProcess = new List<ILibraryValueSet>();
            LibraryValueSetsReturned = new List<ILibraryValueSet>();
        }

        public ILibraryValueSetDefinition LibraryValueSetDefinition { get; set; }
        public IList<ILibraryValueSet> LibraryValueSetsToProcess { get; set; }
        public IList<ILibraryValueSet> LibraryValueSetsReturned { get; set; }
        public bool ProcessedSuccessfully { get; set; }
    }
}

namespace MELTAZA.ELNOREN.Editors
{
    using MELTAZA.ELNOREN.Forms;

    /// <summary>A tab switch asked by a legacy editor; the editors name it in MELTAZA.ELNOREN.Editors.</summary>
    public class TabSwitchRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Chains to the two-argument constructor with saveCurrentTab true, so a plain request also
        /// saves the tab being left.
        /// </summary>
        public TabSwitchRequestedEventArgs(string targetTabName) : this(targetTabName, true)
        {
        }

        public TabSwitchRequestedEventArgs(string targetTabName, bool saveCurrentTab)
        {
            TargetTabName = targetTabName;
            SaveCurrentTab = saveCurrentTab;
        }

        public string TargetTabName { get; private set; }
        public bool SaveCurrentTab { get; private set; }
    }

    public delegate void TabSwitchRequestedEventHandler(object sender, TabSwitchRequestedEventArgs e);

    /// <summary>
    /// A legacy (DS5) WinForms editor as the shell's LegacyEditorWrapper drives it: the editor is a
    /// Control that reads and writes its job's data blob.
    /// </summary>
    public interface IEditor : IDisposable
    {
        string MyName { get; }
        string MyDisplayName { get; }
        string Language { get; set; }
        bool IndicateProgressFromPreviousTab { get; }
        bool IndicateProgressToNextTab { get; }
        bool ShowBeforeBecomeActive { get; }
        bool EditorTabVisible { get; }
        bool EditorTabEnabled { get; }
        bool UseDefaultValidationIcons { get; }
        System.Drawing.Image CustomValidationIcon { get; }

        ICollection<string> GetValidLanguagesForEditor();
        /// <summary>
        /// The returned status sums up the editor; the details go into the given collection, such
        /// as a LegacyInvalidElements.
        /// </summary>
        ValidStatus ControlValuesValid(IInvalidElementCollection invalidElements);
        bool JobDataToControlValues();
        bool ControlValuesToJobData();
        void BecomeActive(string previousEditorName);
        void BecomeInactive(string nextEditorName);
        void RefreshDueToMainWindowChange();
        ArrayList GetRequiredMenus();
        bool PrepareForClose();
        bool CheckSaveAllowed();
        void PrepareForSave();
        void BlobDataRefreshed();
        PrintableReportDetails[] GetPrintableReportDetails();
        ArrayList HistoricalPropertiesRequired();
        ArrayList RecentPropertiesRequired();

        event StatusStringUpdateEventHandler UpdateStatusString;
        event SaveMyDataEventHandler SaveMyData;
        event ProgressEventHandler LoadingProgress;
        event TabSwitchRequestedEventHandler TabSwitchRequested;
        /// <summary>
        /// CancelEventArgs lets a handler set Cancel to true, which the raising editor can read
        /// after the call to learn the close was refused.
        /// </summary>
        event CancelEventHandler RequestCloseJob;
        event CancelEventHandler RequestCloseJobImmediately;
        event EventHandler<ValidityStatusChangedEventArgs> ValidityStatusChanged;
        event EventHandler EditorAvailabilityChanged;
        event EventHandler<ValidityStatusRequestedEventArgs> ValidityStatusRequested;
        event EventHandler<OverallValidityStatusRequestedEventArgs> OverallValidityStatusRequested;
        event OrderSummaryRequestedEventHandler OrderSummaryRequested;
        event PrintMyDataEventHandler PrintMyData;
        event EmailReplyRequestEventHandler EmailReplyRequest;
        event EventHandler<ContextHelpRequestEventArgs> ContextHelpRequest;
        /// <summary>
        /// The four library events share one argument type: the query by type uses
        /// LibraryValueSetDefinition, while load, save and deletion pass their sets in
        /// LibraryValueSetsToProcess.
        /// </summary>
        event EventHandler<LibraryValueSetQueryEventArgs> LibraryValueSetQueryOfType;
        event EventHandler<LibraryValueSetQueryEventArgs> LibraryValueSetLoadRequired;
        event EventHandler<LibraryValueSetQueryEventArgs> LibraryValueSetSaveRequired;
        event EventHandler<LibraryValueSetQueryEventArgs> LibraryValueSetDeletionRequired;
    }
}
