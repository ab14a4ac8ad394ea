/*
 * Exercises the FAPI com layer against a StandInDevice reached through a StandInPort, with the
 * nested EditorSide as the editor. EditorSide answers setting enquiries from its public fields and
 * records each value callback, feedback and dump block it receives. Each device test connects
 * through Connect, subscribes to the com layer's stack or dump events, starts a stack or a single
 * command, and pumps messages with DeviceCommunicationTests.PumpUntil until the events arrive. It
 * then checks what the editor received and what the device now stores. The last tests check
 * Transformer scaling, EnumTempl indexing and Editor2's prefill and report preparation on their
 * own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.OBComParser;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.PETS.VelnoRo;
using Xunit;

namespace DataStation6.Tests
{
    public class LegacySdkTests
    {
        /// <summary>
        /// Runs Application.DoEvents once for each test instance, so pending Windows Forms messages
        /// are processed before any com layer is built.
        /// </summary>
        public LegacySdkTests()
        {
            Application.DoEvents();
        }

        // The editor side as 005/111 implement it: it answers the com layer and keeps what it gets.
        class EditorSide : ICustomComLayer, ICommonCustomComLayer, IFapiValueExchange
        {
            /// <summary>
            /// Holds one formatted line per value callback, such as "boost 2 512", for Contains
            /// checks. Writes go through Add, which locks the list.
            /// </summary>
            public readonly List<string> Received = new List<string>();
            /// <summary>
            /// Keyed by section number. A later read of the same section replaces the earlier
            /// content, so the count equals the number of distinct sections read.
            /// </summary>
            public readonly Dictionary<byte, byte[]> Tmem = new Dictionary<byte, byte[]>();
            /// <summary>
            /// Filled under a lock on the list itself. The dump test reads it under the same lock.
            /// </summary>
            public readonly List<DumpValues> Dumps = new List<DumpValues>();
            /// <summary>
            /// These are the values a write stack sends to the device, so after
            /// CmdStack_WriteProgram the device holds 7, 400, 12 and 900. The defaults differ from
            /// what the first test seeds on the device, so a read and a write can be told apart.
            /// </summary>
            public ushort ProgramNo = 7, BoostCh1 = 300, BoostCh2 = 400, EventCh1 = 11, EventCh2 = 12, GripForce = 900;
            public byte[] MatrixOutput = { 1, 2, 3, 4 };
            /// <summary>
            /// When set, the grip force enquiry returns false. The second test shows this ends a
            /// write stack at that command.
            /// </summary>
            public bool RefuseGripForce;

            public void ValidDumpDataBlockReceived(DumpValues oDumpValues) { lock (Dumps) Dumps.Add(oDumpValues); }
            public void DongleProtocolReceived(string strProtocol) { }
            public void LastBluetoothDeviceSave(string strName, string strAddress) { }
            /// <summary>
            /// A delegate rather than a value, so a test can bind it to fapi.StackProcessing once
            /// the com layer exists. It reports false until rebound.
            /// </summary>
            public Func<bool> StackProcessing = () => false;
            public readonly List<string> Feedbacks = new List<string>();
            /// <summary>
            /// Records "&lt;command id&gt; &lt;StackProcessing()&gt;", so a test can tell whether
            /// each feedback arrived while a stack was running.
            /// </summary>
            public void CmdFeedbackReceived(FeedbExpected oFeedback) { lock (Feedbacks) Feedbacks.Add(oFeedback.m_nCommandIdentification + " " + StackProcessing()); }
            // as phsTMEM: the header, then the section's content
            public byte[] TMEMsectionEncode(byte bySectionNo, byte[] byaHeader) { return byaHeader.Concat(Enumerable.Repeat((byte)(0x10 + bySectionNo), 20)).ToArray(); }

            /// <summary>
            /// Supplies MatrixOutput and accepts, whatever command is asked.
            /// </summary>
            public bool SettingsEnquiry_ByteArray(eFAPICommands eCmd, ref byte[] bya) { bya = MatrixOutput; return true; }
            /// <summary>
            /// Fills in ProgramNo for any command but accepts only devcDeviceProgramNo, so other
            /// single-value enquiries are refused.
            /// </summary>
            public bool SettingsEnquiry_UInt16(eFAPICommands eCmd, ref ushort unValue) { unValue = ProgramNo; return eCmd == eFAPICommands.devcDeviceProgramNo; }
            public bool SettingsEnquiry_UInt16_ch(eFAPICommands eCmd, eChannel eChannel, ref ushort unValue)
            {
                // Boosting picks the Boost fields. Any other command gets the event levels. CH1
                // takes the first field and every other channel takes the second.
                if (eCmd == eFAPICommands.devcChannelBoosting) unValue = eChannel == eChannel.CH1 ? BoostCh1 : BoostCh2;
                else unValue = eChannel == eChannel.CH1 ? EventCh1 : EventCh2;
                return true;
            }
            /// <summary>
            /// Gives GripForce for any device code. Whether it is accepted depends only on
            /// RefuseGripForce.
            /// </summary>
            public bool SettingsEnquiry_UInt16_devc(eFAPICommands eCmd, eDeviceCode eDevc, ref ushort unValue) { unValue = GripForce; return !RefuseGripForce; }

            void Add(string s) { lock (Received) Received.Add(s); }
            public void OnValRec_BatteryState(int nErrorCode, byte byBattState) { Add("battery " + byBattState); }
            public void OnValRec_TMEMread(int nErrorCode, byte bySectionNo, byte[] byaContent) { Tmem[bySectionNo] = byaContent; }
            public void OnValRec_MatrixStateTransition(int nErrorCode, byte[] byaSTM) { Add("stm " + byaSTM.Length); }
            public void OnValRec_MatrixOutput(int nErrorCode, byte[] byaOM) { Add("om " + string.Join(",", byaOM)); }
            public void OnValRec_ThresholdONHI(int nErrorCode, eKindOfThreshold eKot, eChannel eChannel, ushort unValue) { }
            public void OnValRec_Boost(int nErrorCode, eChannel eChannel, ushort unBoost) { Add("boost " + (int)eChannel + " " + unBoost); }
            public void OnValRec_MaxSpeed(int nErrorCode, eDeviceCode eDevc, ushort unValue) { }
            public void OnValRec_MaxGripForce(int nErrorCode, eDeviceCode eDevc, ushort unValue) { Add("grip " + unValue); }
            public void OnValRec_ChannelSwitch(int nErrorCode, eDeviceCode eDevc, eMotionDirection eMdir, ushort unValueADC) { }
            public void OnValRec_DeviceEnabled(int nErrorCode, eDeviceCode eDevc, bool bEnabled) { }
            public void OnValRec_OperationLevel(int nErrorCode, eDeviceCode eDevc, eKindOfThreshold eKot, eMotionDirection eMdir, ushort unValue) { }
            public void OnValRec_OpenHiLevel(int nErrorCode, eDeviceCode eDevc, ushort unValue) { }
            public void OnValRec_MyoTimerLongCoCo(int nErrorCode, eDeviceCode eDevc, ushort unValue) { }
            public void OnValRec_AutoTimer(int nErrorCode, eDeviceCode eDevc, ushort unValue) { }
            public void OnValRec_EventLevel(int nErrorCode, eChannel eChannel, ushort unValue) { Add("event " + (int)eChannel + " " + unValue); }
            public void OnValRec_DeviceProgramNo(int nErrorCode, eDeviceCode eDevc, ushort unValue) { Add("program " + unValue); }
        }

        /// <summary>
        /// Builds a FAPI with the editor in three callback positions and replaces its data sources
        /// with one port wrapping the device. It then asserts that Connect returns NO_ERROR and
        /// pumps for up to 10 s until the connection is reported. The caller owns the result and
        /// must call DisposeEx.
        /// </summary>
        static FAPI Connect(StandInDevice device, EditorSide editor)
        {
            FAPI fapi = new FAPI(editor, null, editor, "", "", editor);
            fapi.DataSources = new IVirtualDataSource[] { new StandInPort("USB Serial Port (COM4)", device) };
            Assert.Equal(MELTAZA.Galmevia.MelriRex.OBComModul.ErrorCode.NO_ERROR, fapi.Connect());
            Assert.True(DeviceCommunicationTests.PumpUntil(() => fapi.ConnState_Connected, 10000));
            return fapi;
        }

        [Fact]
        public void ReadAllThenWriteProgramRoundTripsThroughTheDevice()
        {
            // The device is seeded with values unlike EditorSide's defaults, so the read half must
            // show 3, 512, 700, "9,8" and 55, and the write half must replace them.
            StandInDevice device = new StandInDevice("", "", "v001-1 hand");
            device.SetValue((byte)eFAPICommands.devcDeviceProgramNo, (byte)eDeviceCode.devcHand, 3);
            device.SetValue((byte)eFAPICommands.devcChannelBoosting, (byte)eChannel.CH2, 512);
            device.SetValue((byte)eFAPICommands.devcMaxGripForce, (byte)eDeviceCode.devcHand, 700);
            device.SetBlock((byte)eFAPICommands.oooMatrixOutput, new byte[] { 9, 8 });
            device.Battery = 55;
            device.HandSide = (byte)eDeviceInfo.HAND_LEFT;
            EditorSide editor = new EditorSide();
            FAPI fapi = Connect(device, editor);
            try
            {
                // the chain as phsEdBASE runs it: base data, then ReadAll, then the TMEM step
                List<int> steps = new List<int>();
                // Chains the stacks. When the base data step is announced, ReadAll starts, and the
                // next announced step is the TMEM read. That is why the wait is for two steps.
                fapi.OnNextStack += (s, step) =>
                {
                    steps.Add(step);
                    if (step == (int)eKindOfCmdStack.eStackBaseDataRead) fapi.CmdStack_ReadAll(true);
                };
                fapi.CmdStack_BaseDateRead(false);
                Assert.True(DeviceCommunicationTests.PumpUntil(() => steps.Count == 2, 10000));
                // ReadAll(true) has finished downloading every setting once the second step is
                // reported.
                Assert.True(fapi.DownloadOfAllSettingsComplete);
                Assert.Equal((int)eKindOfCmdStack.eStackTMEMread, steps[1]);
                Assert.Equal(eDeviceInfo.HAND_LEFT, fapi.DeviceInfoHAND);
                Assert.Contains("program 3", editor.Received);
                // "2" is the channel number CH2 formats to in OnValRec_Boost.
                Assert.Contains("boost 2 512", editor.Received);
                Assert.Contains("grip 700", editor.Received);
                Assert.Contains("om 9,8", editor.Received);
                Assert.Contains("battery 55", editor.Received);

                bool finished = false;
                // Subscribed only now, so just the write stack's completion sets the flag. The
                // assignment's value, true, serves as the handler's return value.
                fapi.OnStackFinished += (s, e) => finished = true;
                fapi.CmdStack_WriteProgram();
                Assert.True(DeviceCommunicationTests.PumpUntil(() => finished, 10000));
                // Each value the device holds now comes from an EditorSide enquiry, not from the
                // values read earlier.
                Assert.Equal(7, device.GetValue((byte)eFAPICommands.devcDeviceProgramNo, (byte)eDeviceCode.devcHand));
                Assert.Equal(400, device.GetValue((byte)eFAPICommands.devcChannelBoosting, (byte)eChannel.CH2));
                Assert.Equal(12, device.GetValue((byte)eFAPICommands.devcEventLevel, (byte)eChannel.CH2));
                Assert.Equal(900, device.GetValue((byte)eFAPICommands.devcMaxGripForce, (byte)eDeviceCode.devcHand));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, device.GetBlock((byte)eFAPICommands.oooMatrixOutput));
            }
            finally
            {
                fapi.DisposeEx();
            }
        }

        [Fact]
        public void StackReportsProgressInOrderAndStopsAtAValueTheEditorRefuses()
        {
            StandInDevice device = new StandInDevice("", "", "v001-1 hand");
            EditorSide editor = new EditorSide { RefuseGripForce = true };
            FAPI fapi = Connect(device, editor);
            try
            {
                List<int> progress = new List<int>();
                List<OnStackFinishedEventArgs> finished = new List<OnStackFinishedEventArgs>();
                int next = -1;
                // Records the completion percentage reported after each command of the running
                // stack.
                fapi.OnStackProceeding += (s, e) => progress.Add(e._nCostsDonePerc);
                fapi.OnStackFinished += (s, e) => { finished.Add(e); return true; };
                fapi.OnNextStack += (s, step) => next = step;

                fapi.CmdStack_BaseDateRead(false);
                Assert.True(DeviceCommunicationTests.PumpUntil(() => finished.Count == 1, 10000));
                // The base data read has three commands, so progress goes 33, 66, 100 and all
                // three succeed.
                Assert.Equal(new[] { 33, 66, 100 }, progress);
                Assert.Equal((int)eKindOfCmdStack.eStackBaseDataRead, finished[0].m_nKindOfCmdStack);
                Assert.Equal(3, finished[0].m_nCmdsSucceeded);
                // OnNextStack for the base read follows its OnStackFinished. The test waits for it
                // so the write stack does not start while the chain is still settling.
                Assert.True(DeviceCommunicationTests.PumpUntil(() => next == (int)eKindOfCmdStack.eStackBaseDataRead, 2000));

                // program no, boost and event level of both channels go; the refused grip force ends the stack
                fapi.CmdStack_WriteProgram();
                Assert.True(DeviceCommunicationTests.PumpUntil(() => finished.Count == 2, 10000));
                // Of seven commands, five succeed: program number, plus boost and event level for
                // two channels. The refused grip force stops the stack, so the matrix output is
                // never sent and the device block stays empty.
                Assert.Equal(7, finished[1].m_nCmdCount);
                Assert.Equal(5, finished[1].m_nCmdsSucceeded);
                Assert.False(fapi.StackProcessing);
                Assert.Empty(device.GetBlock((byte)eFAPICommands.oooMatrixOutput));
            }
            finally
            {
                fapi.DisposeEx();
            }
        }

        [Fact]
        public void StackEventsComeOnTheFormsThreadThatCreatedTheComLayer()
        {
            // The ambient context is saved here and restored in finally, so later tests on this
            // thread are unaffected.
            SynchronizationContext previous = SynchronizationContext.Current;
            // Installed before Connect, so the test can check that stack events reach the thread
            // that created the com layer.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            StandInDevice device = new StandInDevice("", "", "v001-1 hand");
            EditorSide editor = new EditorSide();
            FAPI fapi = Connect(device, editor);
            try
            {
                List<int> threads = new List<int>();
                bool finished = false;
                fapi.OnStackProceeding += (s, e) => threads.Add(Thread.CurrentThread.ManagedThreadId);
                fapi.OnStackFinished += (s, e) => { threads.Add(Thread.CurrentThread.ManagedThreadId); finished = true; return true; };
                // Bound after Connect, because the delegate needs the live com layer.
                editor.StackProcessing = () => fapi.StackProcessing;
                // A single command still raises one OnStackProceeding and one OnStackFinished.
                // Both thread ids must equal the test thread's id.
                fapi.MaxGripForceSet(eDeviceCode.devcHand, 640);
                Assert.True(DeviceCommunicationTests.PumpUntil(() => finished, 10000));
                Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.ManagedThreadId }, threads);
                Assert.Equal(640, device.GetValue((byte)eFAPICommands.devcMaxGripForce, (byte)eDeviceCode.devcHand));

                // a single command is acknowledged outside any stack (phsEdBASE then marks the program changed), a stack's are not
                finished = false;
                fapi.CmdStack_HandProgramSet();
                Assert.True(DeviceCommunicationTests.PumpUntil(() => finished, 10000));
                // Each entry is "<command id> <StackProcessing>". The single grip force command
                // shows False, while the hand program stack's command shows True.
                Assert.Equal(new[] { (int)eFAPICommands.devcMaxGripForce + " False", (int)eFAPICommands.devcDeviceProgramNo + " True" }, editor.Feedbacks);
            }
            finally
            {
                fapi.DisposeEx();
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void TmemSectionsAreWrittenByTheEditorsEncoderAndReadBack()
        {
            StandInDevice device = new StandInDevice("", "", "v001-1 hand");
            EditorSide editor = new EditorSide();
            FAPI fapi = Connect(device, editor);
            try
            {
                int done = 0;
                fapi.OnStackFinished += (s, e) => { done++; return true; };
                fapi.CmdStack_TMEMwrite(new byte[] { 1, 2 }, false);
                Assert.True(DeviceCommunicationTests.PumpUntil(() => done == 1, 10000));
                // The device memory is laid out in 64-byte sections. Section n starts at 64·n, so
                // section 1 spans bytes 64 to 127 and section 2 spans 128 to 191. Section 0 and
                // everything from 192 onward stay zero.
                byte[] tmem = device.Tmem;
                // only sections 1 and 2 are written; the content is padded with 0
                Assert.All(tmem.Take(64), b => Assert.Equal(0, b));
                // Twenty 0x11 bytes open section 1, matching the encoder's output for section 1.
                // The rest of the section is zero.
                Assert.All(tmem.Skip(64).Take(20), b => Assert.Equal(0x11, b));
                Assert.All(tmem.Skip(84).Take(44), b => Assert.Equal(0, b));
                Assert.All(tmem.Skip(128).Take(20), b => Assert.Equal(0x12, b));
                Assert.All(tmem.Skip(192), b => Assert.Equal(0, b));

                fapi.CmdStack_TMEMread();
                Assert.True(DeviceCommunicationTests.PumpUntil(() => done == 2, 10000));
                // The read stack delivers four sections. Section 2 must equal the device's full 64
                // bytes at offset 128, padding included.
                Assert.Equal(4, editor.Tmem.Count);
                Assert.Equal(tmem.Skip(128).Take(64), editor.Tmem[2]);
            }
            finally
            {
                fapi.DisposeEx();
            }
        }

        [Fact]
        public void DumpDeliversSignalsPausesForAStackAndRestartsAfterIt()
        {
            // Distinct seeded signals let each dump field be matched: EMG1 600, EMG2 20 and
            // battery 70.
            StandInDevice device = new StandInDevice("", "", "v001-1 hand") { Emg1 = 600, Emg2 = 20, Battery = 70 };
            EditorSide editor = new EditorSide();
            FAPI fapi = Connect(device, editor);
            try
            {
                bool restarted = false, pausedDuringStack = false;
                // Notes whether dumping had already stopped when the restart is signalled, then
                // restarts the dump so the final check sees it running again.
                fapi.OnDumpRestart += s => { pausedDuringStack = !fapi.Dumping; restarted = true; fapi.DumpStart(0); };
                fapi.DumpStart(0);
                Assert.True(DeviceCommunicationTests.PumpUntil(() => { lock (editor.Dumps) return editor.Dumps.Count > 0; }, 10000));
                DumpValues values;
                lock (editor.Dumps) values = editor.Dumps[0];
                Assert.Equal(600, values["EMG1"].m_nValue);
                Assert.Equal(20, values["EMG2"].m_nValue);
                Assert.Equal(70, values["BATT"].m_nValue);
                // Bytes 1 and 2 of the raw dump buffer merge back into EMG1's 600.
                Assert.Equal(600, FAPI.MergeBytes(fapi.DPATbuffer[1], fapi.DPATbuffer[2]));

                // A single command runs as a stack, so it must pause the dump and then raise
                // OnDumpRestart.
                fapi.BoostSet(eChannel.CH1, 123);
                Assert.True(DeviceCommunicationTests.PumpUntil(() => restarted, 10000));
                Assert.True(pausedDuringStack);
                Assert.Equal(123, device.GetValue((byte)eFAPICommands.devcChannelBoosting, (byte)eChannel.CH1));
                Assert.True(fapi.Dumping);
            }
            finally
            {
                fapi.DisposeEx();
            }
        }

        [Fact]
        public void TransformerScalesAdcCountsAndClampsTheSliderScale()
        {
            Transformer t = new Transformer { Factor = 0.01, Offset = 10 };
            t.ADC = 110;
            // The voltage is (ADC − Offset) · Factor = (110 − 10) · 0.01 = 1.0.
            Assert.Equal(1.0, t.Voltage, 6);
            // RSV is ADC − Offset = 100. An ADC of 5, below the offset, gives 0 rather than a
            // negative value.
            Assert.Equal(100, t.RSV);
            t.ADC = 5;
            Assert.Equal(0, t.RSV);
            t.RSV = 5000;
            // Writing an RSV of 5000 yields an ADC of 1033, which is Offset plus 1023, not 5010.
            // The slider value is clamped before the offset is added back.
            Assert.Equal(1033, t.ADC);
        }

        class Editors : EnumTempl
        {
            /// <summary>
            /// Exposes the base class's m_aData list and returns the index ArrayList.Add assigns,
            /// which is 0 and then 1 here.
            /// </summary>
            public int Add(string editor) { return m_aData.Add(editor); }
        }

        [Fact]
        public void EnumTemplIndexesInAddOrderAndAnswersNullOutsideIt()
        {
            Editors editors = new Editors();
            editors.Add("MyoTest");
            editors.Add("Setup");
            Assert.Equal(new object[] { "MyoTest", "Setup" }, editors.Cast<object>());
            Assert.Equal("Setup", editors[1]);
            // An index past the last entry returns null rather than throwing.
            Assert.Null(editors[2]);
            Assert.Equal(1, editors.IndexOf("Setup"));
            // the list's own cursor, as 111 walks it after Reset
            editors.Reset();
            Assert.True(editors.MoveNext());
            Assert.Equal("MyoTest", editors.Current);
        }
    

        // A legacy editor as 005/111 derive it from Editor2.
        class TabEditor : Editor2
        {
            /// <summary>
            /// Counts PrefillHistoricalValues calls, so the test can check it runs once.
            /// </summary>
            public int Prefilled;
            public TabEditor(IDataAccessible blob) : base(blob) { }
            protected override void PrefillHistoricalValues() { Prefilled++; }
            public override PrintableReportDetails[] GetPrintableReportDetails()
            {
                // Each editor offers one report, with itself as the owner. That ownership is how
                // PreparePrintableReport tells its own reports from another editor's.
                return new[] { new PrintableReportDetails(this, "MyoSignalReport", "Signals") };
            }
        }

        [Fact]
        public void Editor2CompletesItsJobOnceAndPreparesOnlyItsOwnReports()
        {
            DataBlob blob = new DataBlob();
            TabEditor editor = new TabEditor(blob), other = new TabEditor(blob);
            // A second refresh must not run the prefill again, so Prefilled stays 1.
            editor.BlobDataRefreshed();
            editor.BlobDataRefreshed();
            Assert.Equal(1, editor.Prefilled);

            blob.SetPrintValue("signalbuf", new byte[] { 1 });
            // A report owned by the other editor on the same blob is refused, and the print value
            // is left in place.
            Assert.False(editor.PreparePrintableReport(other.GetPrintableReportDetails()[0]));
            Assert.True(blob.PrintValueExists("signalbuf"));
            // Preparing its own report succeeds and removes "signalbuf" from the shared blob.
            Assert.True(editor.PreparePrintableReport(editor.GetPrintableReportDetails()[0]));
            Assert.False(blob.PrintValueExists("signalbuf"));
            editor.Dispose();
            other.Dispose();
        }
    }
}
