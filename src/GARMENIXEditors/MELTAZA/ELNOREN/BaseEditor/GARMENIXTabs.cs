/*
 * Builds the five editor tabs on top of GARMENIXEdBASE. Each constructor passes its tab number,
 * name and id to the base, lays out its controls at fixed pixel positions, and stores several of
 * them in inherited fields. It calls SetDataBlob only after all its controls exist. Each tab
 * identifies itself by overriding one Is… flag to true; MyoTest overrides two. The Connection tab
 * drives the shared _oAPScom connection and reports its state after each stack in StateMachineEx.
 * The Selection tab copies a standard program into the active program and writes it to the hand
 * only while connected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELTAZA.ELNOREN.Data;
using MELTAZA.Galmevia.GARMENIX;
using MELTAZA.Galmevia.GARMENIX.MYOGRAPH;
using MELTAZA.Galmevia.MelriRex;
using MELTAZA.Galmevia.OBUISliders;
using MELTAZA.Galmevia.UICtrls.MyoBoy;
using SwitchMatrix;

namespace MELTAZA.ELNOREN.BaseEditor
{
    // The five tabs of the GARMENIX editor as the legacy job mapping (060, AddAxonSoftMappings) names
    // them; 060 creates each from GARMENIXEditors.dll with the job's data blob. All tabs share the
    // program and the connection of GARMENIXEdBASE.

    /// <summary>Connection: connects to the hand (the last Bluetooth device of the job first) and shows the program read.</summary>
    public class GARMENIX_Conn : GARMENIXEdBASE
    {
        /// <summary>
        /// When neither this job nor the recent job holds a Bluetooth value, the label shows only
        /// the separating space, because concatenating null or "" adds nothing.
        /// </summary>
        private readonly Label lblDevice = new Label { Location = new Point(24, 24), Size = new Size(600, 20), Name = "lblDevice" };
        private readonly Button btnConnect = new Button { Location = new Point(24, 56), Size = new Size(120, 28), Name = "btnConnect" };
        private readonly Button btnDisconnect = new Button { Location = new Point(152, 56), Size = new Size(120, 28), Name = "btnDisconnect" };

        public GARMENIX_Conn(IDataAccessible dataBlob)
            : base(1, "EdGARMENIXConn", 26001)
        {
            Size = new Size(NominalEditorWidth, NominalEditorHeight);
            btnConnect.Text = strConnect;
            btnDisconnect.Text = strDisconnect;
            btnConnect.Click += (s, e) => ConnectHand();
            // Disconnect goes straight to the shared connection and skips the progress bar, label
            // and animation updates that ConnectHand makes.
            btnDisconnect.Click += (s, e) => _oAPScom.Disconnect();
            stdConAnimation1 = new StdConAnimation { Location = new Point(300, 52), Size = new Size(120, 36) };
            // Stays hidden until ConnectHand shows it; in this class it is hidden again only when
            // Connect fails.
            ConnectionProgressBar = new ProgressBar { Location = new Point(24, 96), Size = new Size(396, 16), Visible = false, Style = ProgressBarStyle.Marquee };
            lblStackInfo = new Label { Location = new Point(24, 128), Size = new Size(600, 60), Name = "lblStackInfo" };
            // Created hidden, and nothing in this class makes it visible.
            ButtonForceFactoyReset = new Button { Location = new Point(24, 200), Size = new Size(160, 28), Visible = false, Text = "Factory reset" };
            ButtonForceFactoyReset.Click += btnSetFactoryDefaults_Click;
            Controls.AddRange(new Control[] { lblDevice, btnConnect, btnDisconnect, stdConAnimation1, ConnectionProgressBar, lblStackInfo, ButtonForceFactoyReset });
            SetDataBlob(dataBlob);
        }

        protected override bool IsConnection
        {
            get { return true; }
        }

        /// <summary>
        /// The label is refreshed whatever the base returns, and the base result is passed on
        /// unchanged.
        /// </summary>
        public override bool JobDataToControlValues()
        {
            bool bOk = base.JobDataToControlValues();
            string strName, strAddress;
            LastBluetoothDevice(out strName, out strAddress);
            lblDevice.Text = strName + " " + strAddress;
            return bOk;
        }

        /// <summary>The Bluetooth device of this job, else of the job's recent values.</summary>
        private void LastBluetoothDevice(out string strName, out string strAddress)
        {
            // The recent job replaces both name and address only when this job's address is empty
            // or not a string. For example, a job with name "X" and no address shows the recent
            // job's name and address. If there is no recent job, the result is "X" with an empty
            // address.
            strName = MyDataBlob.GetJobValue("BluetoothName", "") as string;
            strAddress = MyDataBlob.GetJobValue("BluetoothAddress", "") as string;
            if (string.IsNullOrEmpty(strAddress) && MyDataBlob.RecentJobBlob != null)
            {
                strName = MyDataBlob.RecentJobBlob.GetJobValue("BluetoothName", "") as string;
                strAddress = MyDataBlob.RecentJobBlob.GetJobValue("BluetoothAddress", "") as string;
            }
        }

        /// <summary>Connects to the hand; the stacks that follow read its program (see GARMENIXCommunication).</summary>
        public void ConnectHand()
        {
            string strName, strAddress;
            LastBluetoothDevice(out strName, out strAddress);
            // With no address found, the connection keeps whatever Bluetooth name and address it
            // already had, rather than being cleared.
            if (!string.IsNullOrEmpty(strAddress))
            {
                _oAPScom.MelriRex_BTname = strName;
                _oAPScom.MelriRex_BTaddress = strAddress;
            }
            GARMENIXRunMode = GARMENIXModeRunStatus.IsFirstlyConnected;
            CurTab = this;
            ConnectionProgressBar.Visible = true;
            lblStackInfo.Text = strConnecting;
            SetConnectionAnimation(StdConAnimation.Connecting);
            // Only a failed Connect resets the display here. On success the progress bar stays
            // visible, and StateMachineEx later updates the label and animation but never hides
            // the bar.
            if (_oAPScom.Connect() != OBComModul.ErrorCode.NO_ERROR)
            {
                ConnectionProgressBar.Visible = false;
                lblStackInfo.Text = strDisconnected;
                SetConnectionAnimation(StdConAnimation.Disconnected);
            }
        }

        public override void SetConnectionAnimation(int eNewState)
        {
            stdConAnimation1.State = eNewState;
        }

        /// <summary>After each stack: the connection state and the program of the hand.</summary>
        public override void StateMachineEx()
        {
            // The program title is appended on a new line only while connected; when disconnected,
            // the label shows just the disconnected text.
            bool bConnected = _oAPScom.ConnState_Connected;
            SetConnectionAnimation(bConnected ? StdConAnimation.Connected : StdConAnimation.Disconnected);
            lblStackInfo.Text = bConnected ? strConnected + Environment.NewLine + SetProgramTitle() : strDisconnected;
        }
    }

    /// <summary>MyoTest: the signals of both electrodes (MyoBoy and graph), speed and boost.</summary>
    public class GARMENIX_MyoTest : GARMENIXEdBASE
    {
        public GARMENIX_MyoTest(IDataAccessible dataBlob)
            : base(2, "EdGARMENIXMyoTest", 31001)
        {
            Size = new Size(NominalEditorWidth, NominalEditorHeight);
            Controls.Add(MyoBoy = new MyoBoy { Location = new Point(16, 16), Size = new Size(300, 400) });
            // Only the left edge and width of the graph are set, so its top and height keep the
            // control's defaults.
            Controls.Add(new MyoGraph { Left = 330, Width = 660 });
            Controls.Add(new BatteryStateCtrl { Location = new Point(16, 430), Size = new Size(60, 24) });
            // This 0..100 range is the range JobDataToControlValues clamps the program's speed
            // limit into.
            SpeedSlider = new OBStdSlider { Location = new Point(16, 470), Size = new Size(300, 40), Minimum = 0, Maximum = 100, Name = "SpeedSlider" };
            BoostSliders = new OBBoostCtrl { Location = new Point(330, 470), Size = new Size(300, 80) };
            CheckBoxAktivModus = new CheckBox { Location = new Point(16, 520), Size = new Size(200, 20), Text = strtoolTipActiveModus };
            BuMatrixState = new Button { Location = new Point(650, 470), Size = new Size(48, 48) };
            Controls.AddRange(new Control[] { SpeedSlider, BoostSliders, CheckBoxAktivModus, BuMatrixState });
            SetDataBlob(dataBlob);
        }

        protected override bool IsMyoTest
        {
            get { return true; }
        }

        protected override bool IsPrintaled
        {
            get { return true; }
        }

        public override bool JobDataToControlValues()
        {
            bool bOk = base.JobDataToControlValues();
            // The cast value is clamped so nothing outside 0..100 is assigned. For example, 130
            // becomes 100 and -5 becomes 0.
            SpeedSlider.Value = Math.Max(SpeedSlider.Minimum, Math.Min(SpeedSlider.Maximum, (int)ACTIVE_PROG.Geschwindigkeitsbegrenzung));
            BoostSliders.ValueSet(OBBoostCtrl.eSliderSide.Left, ACTIVE_PROG.Boost_CH1);
            BoostSliders.ValueSet(OBBoostCtrl.eSliderSide.Right, ACTIVE_PROG.Boost_CH2);
            return bOk;
        }
    }

    /// <summary>Selection: the standard programs; choosing one makes it the active program and writes it to the hand.</summary>
    public class GARMENIX_Selection : GARMENIXEdBASE
    {
        private readonly ListBox lstPrograms = new ListBox { Location = new Point(16, 16), Size = new Size(300, 200), Name = "lstPrograms" };

        public GARMENIX_Selection(IDataAccessible dataBlob)
            : base(3, "EdGARMENIXSelection", 31030)
        {
            Size = new Size(NominalEditorWidth, NominalEditorHeight);
            // The steps run in a fixed order: activate standard programs, copy the chosen one into
            // the active program, refresh the communication values from it, then write it to the
            // hand only while connected.
            lstPrograms.SelectedIndexChanged += (s, e) =>
            {
                // The list index addresses STANDARD_PROGS directly, which relies on BecomeActive
                // adding the items in table order. A negative index (no selection) and an unnamed
                // table entry are both ignored.
                if (lstPrograms.SelectedIndex < 0 || STANDARD_PROGS[lstPrograms.SelectedIndex].InternalProgramName == null)
                    return;
                UseStandardProgs = true;
                GetActiveProgramFromStandardProgram(lstPrograms.SelectedIndex);
                RefreshCommunicationValuesFromOBProgram();
                if (_oAPScom.ConnState_Connected)
                    WriteActiveProgramToHand();
            };
            lblStackInfo = new Label { Location = new Point(330, 16), Size = new Size(600, 60) };
            Controls.AddRange(new Control[] { lstPrograms, lblStackInfo });
            SetDataBlob(dataBlob);
        }

        protected override bool IsSelection
        {
            get { return true; }
        }

        public override void BecomeActive(string fromTab)
        {
            base.BecomeActive(fromTab);
            // An unnamed first entry is taken to mean the table is not set up yet, so
            // SetUpStdProgramsAndCorrectEmbeddedUnsinn runs before the list is filled.
            if (STANDARD_PROGS[0].InternalProgramName == null)
                SetUpStdProgramsAndCorrectEmbeddedUnsinn();
            // The list is rebuilt from the table on every activation, so it always reflects the
            // current table order.
            lstPrograms.Items.Clear();
            foreach (OBProgram prog in STANDARD_PROGS)
                lstPrograms.Items.Add(prog.InternalProgramName);
            lblStackInfo.Text = SetProgramTitle();
        }
    }

    /// <summary>Setup: the neutral position timer of the program.</summary>
    public class GARMENIX_Setup : GARMENIXEdBASE
    {
        public GARMENIX_Setup(IDataAccessible dataBlob)
            : base(4, "EdGARMENIXSetup", 31005)
        {
            Size = new Size(NominalEditorWidth, NominalEditorHeight);
            // ReadOnly stops typed text, so the user can only step through the entries FillTimes
            // puts into the control.
            DomainUpDown neutralPosTimer = new DomainUpDown { Location = new Point(106, 16), Size = new Size(118, 22), ReadOnly = true };
            SwitchMatrixCtrl.FillTimes(neutralPosTimer, true, 0.5, 10.0, 0.5);
            // The up-down is stored in the inherited NeutalPosTimer field inside the array
            // initializer, so the field is set before SetDataBlob runs.
            Controls.AddRange(new Control[] { new Label { Text = "Neutral", Location = new Point(16, 19), Size = new Size(88, 20) }, NeutalPosTimer = neutralPosTimer });
            SetDataBlob(dataBlob);
        }

        protected override bool IsSetup
        {
            get { return true; }
        }
    }

    /// <summary>Customizing: the working range of opening and closing on both channels, the switch matrix and its timers.</summary>
    public class GARMENIX_Customizing : GARMENIXEdBASE
    {
        public GARMENIX_Customizing(IDataAccessible dataBlob)
            : base(5, "EdGARMENIXCustomizing", 31040)
        {
            Size = new Size(NominalEditorWidth, NominalEditorHeight);
            // The four range controls are each 120 pixels wide and placed 134 pixels apart (x =
            // 16, 150, 284, 418), leaving 14-pixel gaps. The last one ends at 538, and the switch
            // matrix starts at 560.
            wrCtrl1 = new MELTAZA.Galmevia.OBUIWRCtrl.WRCtrl { Location = new Point(16, 16), Size = new Size(120, 300) };
            wrCtrl2 = new MELTAZA.Galmevia.OBUIWRCtrl.WRCtrl { Location = new Point(150, 16), Size = new Size(120, 300) };
            wrCtrl3 = new MELTAZA.Galmevia.OBUIWRCtrl.WRCtrl { Location = new Point(284, 16), Size = new Size(120, 300) };
            wrCtrl4 = new MELTAZA.Galmevia.OBUIWRCtrl.WRCtrl { Location = new Point(418, 16), Size = new Size(120, 300) };
            SwitchMatrix = new SwitchMatrixCtrl { Location = new Point(560, 16) };
            Controls.AddRange(new Control[] { wrCtrl1, wrCtrl2, wrCtrl3, wrCtrl4, SwitchMatrix });
            SetDataBlob(dataBlob);
        }

        protected override bool IsCustomizing
        {
            get { return true; }
        }
    }
}
