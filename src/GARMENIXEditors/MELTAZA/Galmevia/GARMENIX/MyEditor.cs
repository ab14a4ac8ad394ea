/*
 * Provides an editor page holding a MyoGraph, a MyoBoy and a battery-state control: OnControlAdded
 * keeps a reference to each as it is added, and OnSizeChanged lays the graph out beneath the
 * MyoBoy. Activation is forwarded to the graph, which is published in the static curGraphCtrl for
 * print preview and the open and save archive dialogs. For the "MyoSignalReport" report the active
 * program's thresholds are converted to percentages and written or removed as job values.
 * ArchiveEx adapts the data blob and graph for the archive dialogs, mapping their text keys to
 * translation ids and writing print settings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Resources;
using System.ComponentModel;

using MELTAZA.Galmevia.UICtrls.MyoBoy;
using MELTAZA.Galmevia.MYOGRAPH;
using MELTAZA.Galmevia.GARMENIX.MYOGRAPH;
using MELTAZA.Galmevia.ARCHIVE;

using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.BaseEditor;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.Galmevia.GARMENIX
{
    /// <summary>
    /// Mit Hilfe dieses Editors können Sie EMG-Elektroden einstellen und beurteilen
    /// </summary>
    [ToolboxItem(false)]
    public class MyEditor : Editor2
    {
        #region membervariables

        private bool _active = false;
        protected static int _DpiX = 0;

        public static byte SizeCounter = 0;
        /// <summary>
        /// Shared by every editor: the graph most recently added or activated, cleared on
        /// deactivation and by each new editor. PrintPreview, OpenMyoSignal and SaveMyoSignal do
        /// nothing useful while it is null.
        /// </summary>
        public static MyoGraph curGraphCtrl = null;

        private MyoGraph myoGraphCtrl = null;
        private MyoBoy _myoBoy = null;


        protected BatteryStateCtrl _oBatteryStateCtrl = null;
        #endregion

        #region contructor
        /// <summary>
        /// Konstruktor
        /// </summary>
        public MyEditor()
            : base()
        {
            _DpiX = 0;
            this.ResizeRedraw = true;
            curGraphCtrl = null;
        }
        #endregion

        #region overrides
        /// <summary>
        /// PrepareForClose
        /// </summary>
        public override bool PrepareForClose()
        {
            // _active is cleared only here, so after this a later BecomeInactive no longer saves
            // the graph's state or clears curGraphCtrl.
            _active = false;
            return base.PrepareForClose();
        }

        protected virtual void StopDump(bool b)
        { }

        /// <summary>
        /// The graph restores its saved zoom, view and running state before the base editor
        /// activates.
        /// </summary>
        public override void BecomeActive()
        {
            _active = true;
            if (myoGraphCtrl != null)
            {
                myoGraphCtrl.BecomeActive();
                curGraphCtrl = myoGraphCtrl;
            }
            base.BecomeActive();
        }
        public override void BecomeInactive()
        {
            // Skipped until the editor has been activated once, so an early deactivation neither
            // saves graph state nor clears curGraphCtrl.
            if (_active)
            {
                if (myoGraphCtrl != null)
                {
                    myoGraphCtrl.BecomeInactive();
                    curGraphCtrl = null;
                }
            }
            base.BecomeInactive();
        }
        protected override void OnControlAdded(ControlEventArgs e)
        {
            // The graph is created and placed at 62 as soon as it is added; OnSizeChanged later
            // recomputes its Top and Height.
            if (e.Control is MyoGraph)
            {
                myoGraphCtrl = e.Control as MyoGraph;
                myoGraphCtrl.Create();
                myoGraphCtrl.Top = 62;
                curGraphCtrl = myoGraphCtrl;
            }
            else if (e.Control is BatteryStateCtrl)
            {
                _oBatteryStateCtrl = e.Control as BatteryStateCtrl;
            }
            else if (e.Control is MyoBoy)
            {
                _myoBoy = e.Control as MyoBoy;
                _myoBoy.Range = eRange.TOP;
                // The ON, LO and HI values match the on/low/high values that MyoGraph.OnSetting
                // passes to SetOnLowHi (30.5, 55.56, 83.33), so both controls mark the same
                // levels.
                _myoBoy.ThresholdHI = 83.33;
                _myoBoy.ThresholdON = 30.5;
                _myoBoy.ThresholdLO = 55.56;
                _myoBoy.TopMargin = 64;
                _myoBoy.VertOffsetOnLoHi = 0;
                // Range is TOP while the thresholds and margins are set and ends as UP.
                _myoBoy.Range = eRange.UP;
            }
            base.OnControlAdded(e);
        }
        protected virtual void ResizeMe(Int32 cx, Int32 cy)
        {
        }
        /// <summary>
        /// Example: a MyoBoy with Top 10, Height 200 and BottomMargin 20, and a ToolHeight of 34,
        /// gives the graph Top 74 and Height 10 + 200 + 34 - 20 - 74 = 150, so it ends 14 pixels
        /// below the MyoBoy.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            ResizeMe(ClientRectangle.Width, ClientRectangle.Height);
            SizeCounter = 20;

            // Layout waits until both children exist; the order in which they were added does not
            // matter.
            if (myoGraphCtrl != null && _myoBoy != null)
            {
                myoGraphCtrl.Top = _myoBoy.Top + 64;
                myoGraphCtrl.Height = _myoBoy.Top + _myoBoy.Height +
                    myoGraphCtrl.ToolHeight - _myoBoy.BottomMargin - myoGraphCtrl.Top;
            }
            base.OnSizeChanged(e);
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        #endregion

        #region printing

        /// <summary>
        /// Interface for printing functionalitiy
        /// </summary>
        protected virtual bool IsPrintaled 
        {
            // False here, so the report is offered only by a subclass that overrides this.
            get { return false; }
        }
        /// <summary>
        /// Returns one entry with id "MyoSignalReport" and the text of id 355 as its title, or null
        /// when printing is off.
        /// </summary>
        public override PrintableReportDetails[] GetPrintableReportDetails()
        {
            if (IsPrintaled)
            {
                PrintableReportDetails[] prd = new PrintableReportDetails[1];
                PrintableReportDetails element = new PrintableReportDetails(this, "MyoSignalReport", translate(355));
                prd[0] = element;
                return prd;
            }
            else
                return null;
        }
        /// <summary>
        ///  Translates a text id with a default fallback
        /// </summary>
        private String translate(int p) 
        {
            // "default" is used as fallback only when GARMENIXEdBASE.UseDefaultTranslationValues
            // is set; see GetTranslation.
            return GetTranslation(p, "default");
        }        
        /// <summary>
        /// Returns false for another report id, a failed base preparation or a preview that is not
        /// OK; otherwise it returns true, whatever bRtn collected from the job-value calls or the
        /// catch.
        /// </summary>
        public override bool PreparePrintableReport(PrintableReportDetails reportDetails)
        {
            if (reportDetails != null && reportDetails.ReportID == "MyoSignalReport")
            {
                bool success = base.PreparePrintableReport(reportDetails);
                if (success)
                {
                    if (!PrintPreview()) return false;
                    bool bRtn = true;
                    string sRev = "EdCommon";
                    double d;
                    try
                    {
                        bRtn &= MyDataBlob.SetPrintValue("HandControlPrgText", GARMENIXEdBASE.strProgramTitle);

                        // Rows 0, 3 and 4 of the transition matrix decide whether the plain
                        // thresholds belong in the report; when all six cells are zero both values
                        // are removed so none from an earlier job remains.
                        if (GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[0, 0] != 0 ||
                                    GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[0, 1] != 0 ||
                                    GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[3, 0] != 0 ||
                                    GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[3, 1] != 0 ||
                                    GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[4, 0] != 0 ||
                                    GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[4, 1] != 0)
                        {
                            // Channel 1 is written when CH1 is ZU or the method uses two or more
                            // electrodes, channel 2 when CH1 is AUF or with the same methods; so
                            // with other methods only one channel is stored and the other is
                            // removed.
                            if ((GARMENIXEdBASE.ACTIVE_PROG.CH1 == GARMENIXEdBASE.AufZu.ZU) ||
                                (GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode == GARMENIXEdBASE.SteeringMethod._2ELE) ||
                                (GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode == GARMENIXEdBASE.SteeringMethod._MULTI))
                            {
                                // Raw value minus offset times factor gives d, stored as a
                                // percentage of 1.8; e.g. raw 150, offset 50 and factor 0.009 give
                                // d = 0.9 and 50.
                                d = (GARMENIXEdBASE.ACTIVE_PROG.Schwelle_2u4CH1 -
                                            GARMENIXEdBASE.ACTIVE_PROG.ADC2Voltage_Offset) *
                                            GARMENIXEdBASE.ACTIVE_PROG.ADC2Voltage_Factor;
                                bRtn &= MyDataBlob.SetJobValue("MyoThresholdCH1", (Single)d * 100.0 / 1.8, Category.Report, sRev);
                            }
                            else if (MyDataBlob.JobValueExists("MyoThresholdCH1"))
                                bRtn &= MyDataBlob.DeleteJobValue("MyoThresholdCH1");
                            if ((GARMENIXEdBASE.ACTIVE_PROG.CH1 == GARMENIXEdBASE.AufZu.AUF) ||
                                (GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode == GARMENIXEdBASE.SteeringMethod._2ELE) ||
                                (GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode == GARMENIXEdBASE.SteeringMethod._MULTI))
                            {
                                d = (GARMENIXEdBASE.ACTIVE_PROG.Schwelle_2u4CH2 -
                                            GARMENIXEdBASE.ACTIVE_PROG.ADC2Voltage_Offset) *
                                            GARMENIXEdBASE.ACTIVE_PROG.ADC2Voltage_Factor;
                                bRtn &= MyDataBlob.SetJobValue("MyoThresholdCH2", (Single)d * 100.0 / 1.8, Category.Report, sRev);
                            }
                            else if (MyDataBlob.JobValueExists("MyoThresholdCH2"))
                                bRtn &= MyDataBlob.DeleteJobValue("MyoThresholdCH2");
                        }
                        else
                        {
                            if (MyDataBlob.JobValueExists("MyoThresholdCH1"))
                                bRtn &= MyDataBlob.DeleteJobValue("MyoThresholdCH1");
                            if (MyDataBlob.JobValueExists("MyoThresholdCH2"))
                                bRtn &= MyDataBlob.DeleteJobValue("MyoThresholdCH2");

                        }
                        // Rows 1 and 2 decide the co-contraction thresholds in the same way, with
                        // the same channel rule and conversion.
                        if (GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[1, 0] != 0 ||
                            GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[1, 1] != 0 ||
                            GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[2, 0] != 0 ||
                            GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[2, 1] != 0)
                        {
                            if ((GARMENIXEdBASE.ACTIVE_PROG.CH1 == GARMENIXEdBASE.AufZu.ZU) ||
                                (GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode == GARMENIXEdBASE.SteeringMethod._2ELE) ||
                                (GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode == GARMENIXEdBASE.SteeringMethod._MULTI))
                            {
                                d = (GARMENIXEdBASE.ACTIVE_PROG.CocoSchwelleCH1 -
                                            GARMENIXEdBASE.ACTIVE_PROG.ADC2Voltage_Offset) *
                                            GARMENIXEdBASE.ACTIVE_PROG.ADC2Voltage_Factor;
                                bRtn &= MyDataBlob.SetJobValue("MyoCoCoThresholdCH1", (Single)d * 100.0 / 1.8, Category.Report, sRev);
                            }
                            else if (MyDataBlob.JobValueExists("MyoCoCoThresholdCH1"))
                                bRtn &= MyDataBlob.DeleteJobValue("MyoCoCoThresholdCH1");
                            if ((GARMENIXEdBASE.ACTIVE_PROG.CH1 == GARMENIXEdBASE.AufZu.AUF) ||
                                (GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode == GARMENIXEdBASE.SteeringMethod._2ELE) ||
                                (GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode == GARMENIXEdBASE.SteeringMethod._MULTI))
                            {
                                d = (GARMENIXEdBASE.ACTIVE_PROG.CocoSchwelleCH2 -
                                            GARMENIXEdBASE.ACTIVE_PROG.ADC2Voltage_Offset) *
                                            GARMENIXEdBASE.ACTIVE_PROG.ADC2Voltage_Factor;
                                bRtn &= MyDataBlob.SetJobValue("MyoCoCoThresholdCH2", (Single)d * 100.0 / 1.8, Category.Report, sRev);
                            }
                            else if (MyDataBlob.JobValueExists("MyoCoCoThresholdCH2"))
                                bRtn &= MyDataBlob.DeleteJobValue("MyoCoCoThresholdCH2");
                        }
                        else
                        {
                            if (MyDataBlob.JobValueExists("MyoCoCoThresholdCH1"))
                                bRtn &= MyDataBlob.DeleteJobValue("MyoCoCoThresholdCH1");
                            if (MyDataBlob.JobValueExists("MyoCoCoThresholdCH2"))
                                bRtn &= MyDataBlob.DeleteJobValue("MyoCoCoThresholdCH2");

                        }
                    }
                    catch
                    {
                        bRtn = false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads 0 when no battery control was added; the setter writes only a changed value. The
        /// control stores its value in a static field, so the value read is the one shared by all
        /// such controls.
        /// </summary>
        public byte BatteryStateCtrlValue
        {
            get
            {
                if (_oBatteryStateCtrl != null)
                    return _oBatteryStateCtrl.Value;
                else
                    return 0;
            }
            set
            {
                if (_oBatteryStateCtrl != null)
                {
                    if (_oBatteryStateCtrl.Value != value)
                    {
                        _oBatteryStateCtrl.Value = value;
                    }
                }
            }
        }

        protected virtual void SetWizardButtonVisibility(bool value)
        {
        }

        /// <summary>
        /// Opens the archive dialog in print mode for the current graph; no graph, a dialog that is
        /// not OK or any exception gives false, which stops PreparePrintableReport before any
        /// threshold is written.
        /// </summary>
        protected virtual bool PrintPreview()
        {
            try
            {
                if (curGraphCtrl != null)
                {
                    MyoArchive a = new MyoArchive(new ArchiveEx(MyDataBlob, curGraphCtrl, ArchiveType.Print));
                    return a.OK;
                }

            }
            catch { }
            return false;
        }
        protected virtual void OpenMyoSignal()
        {
            try
            {
                // Exceptions from the dialog are swallowed, and without a current graph nothing
                // happens.
                if (curGraphCtrl != null) new MyoArchive(new ArchiveEx(MyDataBlob, curGraphCtrl, ArchiveType.Import));
            }
            catch { }
        }
        protected virtual void SaveMyoSignal()
        {
            try
            {
                if (curGraphCtrl != null) new MyoArchive(new ArchiveEx(MyDataBlob, curGraphCtrl, ArchiveType.Export));
            }
            catch { }
        }

        /// <summary>
        /// Line breaks are turned into CR-LF, e.g. "a\nb" becomes "a\r\nb"; a text that already
        /// holds "\r\n" gains an extra "\r".
        /// </summary>
        protected override string GetTranslation(long id, string defaultValue)
        {
            String translation;
            if (GARMENIXEdBASE.UseDefaultTranslationValues)
            {
                translation = base.GetTranslation(id, defaultValue);
            }
            else
            {
                translation = base.GetTranslation(id);
            }
            return translation.Replace("\n", "\r\n");
        }
        protected override void TranslateUI()
        {
            // Sets the static translator used by every ArchiveEx before the base translation runs;
            // until this has run it is null, and Translate then throws for any key that maps to an
            // id.
            ArchiveEx.iTranslator = Translator;
            base.TranslateUI();
        }
        #endregion
    }

    #region ArchiveEx
    /// <summary>
    /// Hands the archive dialogs the data blob, the graph to show and whether the dialog prints,
    /// imports or exports.
    /// </summary>
    [ToolboxItem(false)]
    class ArchiveEx : IArchive
    {
        #region members
        IDataAccessible _db;
        OBMyoGraph _myoGraph;
        ArchiveType _forOpen;

        public static IZalmeZa iTranslator = null;
        #endregion

        #region constructor
        public ArchiveEx(IDataAccessible db, OBMyoGraph myoGraph, ArchiveType forOpen)
        {
            _myoGraph = myoGraph;
            _db = db;
            _forOpen = forOpen;
        }
        #endregion

        #region interfaces

        public void SaveData()
        { }
        public void Printing()
        {
            // Flags the GARMENIX job report for inclusion in the printout; the two-argument
            // overload sets the same flag.
            _db.SetPrintValue("IncludeJobReport-GARMENIX", true);
        }

        public IDataAccessible MyDataBlob { get { return _db; } }
        public OBMyoGraph MyoGraph { set { _myoGraph = value; } get { return _myoGraph; } }
        public ArchiveType ArchiveType { get { return _forOpen; } }

        /// <summary>
        /// The key must be a string, or the cast throws. Known keys map to ids, e.g. "Save" gives
        /// 2022 and "PrinterType" 70001, and the key is passed as the default text; several keys
        /// share an id, such as "Print" and "Ok" (5004). "FileNameTooLongInfo" returns a fixed text
        /// untranslated, and an unknown key such as "Foo" returns "?Foo".
        /// </summary>
        public String Translate(object sender, object key)
        {
            int iKey = -1;
            string stKey = (string)key;
            switch (stKey)
            {
                case "PrinterType": iKey = (4701 - 4700) + 70000; break;
                case "PrintPreview": iKey = (4706 - 4700) + 70000; break;
                case "TimeView": iKey = (4702 - 4700) + 70000; break;
                case "MyoNote": iKey = (4703 - 4700) + 70000; break;
                case "Color": iKey = (4704 - 4700) + 70000; break;
                case "Black": iKey = (4705 - 4700) + 70000; break;
                case "Print": iKey = 5004; break;
                case "Ok": iKey = 5004; break;
                case "Text": iKey = (4707 - 4700) + 70000; break;
                case "Save": iKey = (2022 - 2000) + 2000; break;
                case "Cancel": iKey = (2019 - 2000) + 2000; break;
                case "EleSettings": iKey = (2015 - 2000) + 2000; break;
                case "btnDelete": iKey = (2018 - 2000) + 2000; break;
                case "Rename": iKey = (2016 - 2000) + 2000; break;

                case "ArchiveName":
                    iKey = (2010 - 2000) + 2000;
                    break;
                case "ArchiveType":
                    iKey = (2011 - 2000) + 2000;
                    break;
                case "ArchiveCreatedTime":
                    iKey = (2012 - 2000) + 2000;
                    break;
                case "SignalPreview":
                    iKey = (2009 - 2000) + 2000;
                    break;

                case "btnSave":
                    iKey = (2017 - 2000) + 2000;
                    break;
                case "optLeft":
                    iKey = (2020 - 2000) + 2000;
                    break;
                case "optRight":
                    iKey = (2021 - 2000) + 2000;
                    break;
                case "SideGrp":
                    iKey = (2014 - 2000) + 2000;
                    break;
                case "Open":
                    iKey = (2025 - 2000) + 2000;
                    break;
                case "btnOpen":
                    iKey = (2024 - 2000) + 2000;
                    break;
                case "btnRename":
                    iKey = (2016 - 2000) + 2000;
                    break;
                case "labFileName":
                    iKey = (2013 - 2000) + 2000;
                    break;
                case "DeleteSignal":
                    iKey = (2018 - 2000) + 2000;
                    break;
                case "DeleteConfirmation":
                    iKey = (2023 - 2000) + 2000;
                    break;
                case "FileNameExist":
                case "FileNameTooLong":
                    iKey = (2026 - 2000) + 2000;
                    break;
                case "FileNameTooLongInfo":
                    return "Filenametoolong";
                case "FileNameExistInfo":
                    iKey = (2027 - 2000) + 2000;
                    break;
                default: break;
            }
            if (iKey > 0)
                return iTranslator.GetTranslation(iKey, stKey);
            else
                return "?" + key.ToString();
        }

        /// <summary>
        /// Gives the fixed storage name for each key, and "UNDEF" for any other value.
        /// </summary>
        public string GetDataKey(DataKey key)
        {
            switch (key)
            {
                case DataKey.Editor: return "EDITORID";
                case DataKey.EmgBuffer: return "EMGBUFFERID";
                case DataKey.GROUP: return "GROUP";
                case DataKey.UserData: return "USERDATAID";
                case DataKey.Version: return "VERSION";
                default: return "UNDEF";
            }
        }


        /// <summary>
        /// Chooses the file type text from the tab currently open in GARMENIXEdBASE: tabs 5, 2 and
        /// 4 have their own text, and every other tab gets the user text.
        /// </summary>
        public string FileType
        {
            get
            {
                switch (GARMENIXEdBASE.m_nTabCurrentlyOpened)
                {
                    case 5: return GARMENIXEdBASE.strCustomizingTab;
                    case 2: return GARMENIXEdBASE.strMyoTestTab;
                    case 4: return GARMENIXEdBASE.strSetupTab;
                    default: return GARMENIXEdBASE.strGARMENIXUserText;
                }
            }
        }


        public void Saving(ARCHIVE.SAVE.EMGDialog saveDialog)
        {
            saveDialog["vrs"] = 1.0;
            saveDialog["..."] = "...";
        }


        /// <summary>
        /// Any side other than Links counts as right.
        /// </summary>
        public HandSide HandSide
        {
            get
            {
                if (GARMENIXEdBASE.ACTIVE_PROG.Seite != GARMENIXEdBASE.Side.Links)
                    return HandSide.Right;
                else
                    return HandSide.Left;
            }
        }
        public bool TitleBar { get { return true; } }
        /// <summary>
        /// Two lines, title then subtitle, each with no second value.
        /// </summary>
        public TitleStr[] Title()
        {
            TitleStr[] title = new TitleStr[2];
            title[0] = new TitleStr(GARMENIXEdBASE.strSignalSaveOpenTitle, null);
            title[1] = new TitleStr(GARMENIXEdBASE.strSignalSaveOpenSubTitle, null);
            return title;
        }
        /// <summary>
        /// A channel setting of 0.0005 or less is stored as null, e.g. 0.0004 gives null while
        /// 0.001 is kept. The preview range comes from the dialog, the signal is stored as a copy
        /// of data, and black-and-white mode is set when PrintColor is 1.
        /// </summary>
        public void Printing(ARCHIVE.PRINT.EMGDialog dlg, byte[] data)
        {
            double[] ele = dlg.GetEleSetting();
            int from = 0; int to = 0;

            _db.SetPrintValue("TimePerBlock", dlg.TimePerBlock);

            if (ele[0] > 0.0005)
            {
                _db.SetPrintValue("ch1Setting", ele[0]);
            }
            else{
                _db.SetPrintValue("ch1Setting", null);
            }

            if (ele[1] > 0.0005)
                _db.SetPrintValue("ch2Setting", ele[1]);
            else
                _db.SetPrintValue("ch2Setting", null);

            dlg.GetPreviewIndex(data, ref from, ref to);
            _db.SetPrintValue("fromidx", from);
            _db.SetPrintValue("toidx", to);
            _db.SetPrintValue("signalbuf", data.Clone());
            _db.SetPrintValue("bwmode", dlg.PrintColor == 1);
            _db.SetPrintValue("myoNote", dlg.ToString());
            _db.SetPrintValue("blockSize", dlg.BlockSize);
            _db.SetPrintValue("IncludeJobReport-GARMENIX", true);
        }
        #endregion
    }
    #endregion
}
