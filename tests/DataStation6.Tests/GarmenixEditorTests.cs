using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using MELTAZA.ELNOREN.BaseEditor;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.PETS.VelnoRo;
using Xunit;
using Host = LegacyEditorHost.Program;

namespace DataStation6.Tests
{
    /// <summary>
    /// The GARMENIX editor (005, GARMENIXEditors.dll) created as 060 creates it, through the example
    /// host's steps, on the hand stand-in.
    /// </summary>
    public class GarmenixEditorTests
    {
        static readonly string Dll = typeof(GARMENIX_Conn).Assembly.Location;
        /// <summary>The legacy root of the build (LegacyApps below the program's root) with the shipped package definitions.</summary>
        internal static readonly string LegacyRoot = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(GarmenixEditorTests).Assembly.Location), "..", "..", "..", "..", "projects", "DataStation6", "LegacyApps"));

        static IList<IEditor> Editors(DataBlobProxy blob, params Type[] classes)
        {
            return Host.CreateEditors(classes.Select(x => new[] { Dll, x.FullName }).ToList(), blob);
        }

        /// <summary>A hand holding the MultiGrip program: channel 1 closes, sounds 2 and 1.</summary>
        static StandInDevice Hand()
        {
            StandInDevice hand = new StandInDevice("", "", "v001-1 GARMENIX");
            hand.SetValue((byte)eFAPICommands.devcDeviceProgramNo, (byte)eDeviceCode.devcHand, 2);
            hand.SetBlock((byte)eFAPICommands.TransitionMatrixGet, new byte[] { 0, 1, 1, 0, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 });
            byte[] outputs = new byte[2 * GARMENIXEdBASE.nSwitches];
            outputs[0] = 1;
            outputs[GARMENIXEdBASE.nSwitches] = 2;
            hand.SetBlock((byte)eFAPICommands.oooMatrixOutput, outputs);
            hand.SetBlock((byte)eFAPICommands.Feedback2Automat, new byte[] { 1, 2, 0, 0, 0, 0, 0, 0, 0 });
            return hand;
        }

        /// <summary>Connects the hand through the connection tab and waits until its program is read and kept in the blob.</summary>
        static void Connect(GARMENIX_Conn conn, StandInDevice hand)
        {
            GARMENIXEdBASE._oAPScom.DataSources = new IVirtualDataSource[] { new StandInPort("USB Serial Port (COM4)", hand) };
            // a new job: the program of the hand is taken without asking which one to keep
            GARMENIXEdBASE.IsNeueAufgabe = true;
            conn.ConnectHand();
            Assert.True(DeviceCommunicationTests.PumpUntil(() => conn.MyDataBlob.JobValueExists("ACTIVE_PROG") && !GARMENIXEdBASE._oAPScom.StackProcessing, 20000), conn.lblStackInfo.Text);
        }

        /// <summary>Runs <paramref name="run"/> on a hosted Conn editor connected to the hand, then disconnects and closes.</summary>
        static void WithConnectedConn(StandInDevice hand, Action<GARMENIX_Conn> run)
        {
            string file = BlobFile();
            DataBlobProxy blob = Host.LoadBlob(file);
            IList<IEditor> editors = Editors(blob, typeof(GARMENIX_Conn));
            GARMENIX_Conn conn = (GARMENIX_Conn)editors[0];
            using (Form form = Host.HostForm(editors, blob, file))
            {
                form.Show();
                Connect(conn, hand);
                run(conn);
                GARMENIXEdBASE._oAPScom.Disconnect();
                form.Close();
            }
            File.Delete(file);
        }

        static string BlobFile()
        {
            return Path.Combine(Path.GetTempPath(), "garmenix-job-" + Guid.NewGuid().ToString("N") + ".xml");
        }

        static void PressLeft(Control slider, int times)
        {
            MethodInfo keyDown = slider.GetType().GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < times; i++)
                keyDown.Invoke(slider, new object[] { new KeyEventArgs(Keys.Left) });
        }

        [Fact]
        public void PackageConnectsReadsTheHandChangesTheSpeedAndSavesToTheBlob()
        {
            string file = BlobFile();
            DataBlobProxy blob = Host.LoadBlob(file);
            // as the shell opens a GARMENIX job: the editors its package definition names, together, Conn first
            IList<IEditor> editors = Host.CreatePackageEditors(LegacyRoot, "GARMENIX", blob);
            Assert.Equal(new[] { typeof(GARMENIX_Conn), typeof(GARMENIX_MyoTest), typeof(GARMENIX_Selection), typeof(GARMENIX_Setup), typeof(GARMENIX_Customizing) }, editors.Select(x => x.GetType()));
            GARMENIX_MyoTest myoTest = (GARMENIX_MyoTest)editors[1];
            StandInDevice hand = Hand();
            hand.SetValue((byte)eFAPICommands.DirectGripSingleActivationGet, (byte)eDeviceCode.OBU1, (ushort)(70 * 10.24));
            hand.SetValue((byte)eFAPICommands.NeutralPosTimerGet, (byte)eDeviceCode.OBU1, (ushort)(1.5 * 1024));
            using (Form form = Host.HostForm(editors, blob, file))
            {
                form.Show();
                Connect((GARMENIX_Conn)editors[0], hand);
                Assert.Equal(GARMENIXEdBASE.SteeringMethod._MULTI, GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode);
                Assert.Equal(GARMENIXEdBASE.Sounds.SOUND2, GARMENIXEdBASE.ACTIVE_PROG.SoundOnSwitching_CH1);
                Assert.Equal(2, GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[1, 0]);
                Assert.Equal(GARMENIXEdBASE.AufZu.ZU, GARMENIXEdBASE.ACTIVE_PROG.CH1);
                // the hand's own speed, not the job's 100 %
                Assert.Equal(70, myoTest.SpeedSlider.Value);
                // the hand's neutral position timer (1.5 s), in the program and on the Customizing tab's switch matrix
                Assert.Equal(new object[] { (short)(1.5 * 1024), 1.5.ToString("F2") }, new object[] { GARMENIXEdBASE.ACTIVE_PROG.NeutralPositionszeit, ((GARMENIX_Customizing)editors[4]).SwitchMatrix.NeutralUmschaltZeit.Text });
                // the new job's request for the MyoTest tab, found by its name
                Assert.True(myoTest.IsActive);

                PressLeft(myoTest.SpeedSlider, 10);
                Assert.True(DeviceCommunicationTests.PumpUntil(() => !GARMENIXEdBASE._oAPScom.StackProcessing, 5000));
                GARMENIXEdBASE._oAPScom.Disconnect();
                form.Close();
            }

            Assert.Equal((ushort)(60 * 10.24), hand.GetValue((byte)eFAPICommands.DirectGripSingleActivationGet, (byte)eDeviceCode.OBU1));
            DataBlobProxy saved = Host.LoadBlob(file);
            Assert.Equal("60", saved.GetJobValue("Geschwindigkeitsbegrenzung"));
            Assert.Equal("_MULTI", saved.GetJobValue("Steuerungsmethode"));
            Assert.Equal("00210000000000", saved.GetJobValue("TransitionMatrix[2x7]"));
            File.Delete(file);
        }

        [Fact]
        public void ProgramOfTheDatabaseIsComparedWithTheProgramOfTheProsthesis()
        {
            using (GARMENIX_Selection editor = (GARMENIX_Selection)Editors(Host.LoadBlob(BlobFile()), typeof(GARMENIX_Selection))[0])
            {
                GARMENIXEdBASE.ACTIVE_PROG = new GARMENIXEdBASE.OBProgram(true, "MultiGrip", "Prog1", 2, DateTime.Now, true, "", GARMENIXEdBASE.AufZu.ZU, 100,
                    GARMENIXEdBASE.Sounds.SOUND2, GARMENIXEdBASE.Sounds.SOUND1, GARMENIXEdBASE.SteeringMethod._MULTI, 1024, 1024, 1024, 1024, 1024, 1024,
                    GARMENIXEdBASE.SwitchMethod.unknown, 1280, 1280, 666, 666, 512, 2048, 1024, 0);
                editor.CopyACTIVE_PROGtoTEMP_PROG();
                byte matrix = 0, amber = 0, yellow = 0, common = 0;

                // the same program: all four groups match, no mismatch counted
                Assert.Equal(15, editor.CompareActiveProgramToTempProgram(ref matrix, ref amber, ref yellow, ref common));
                Assert.Equal(new byte[] { 0, 0, 0, 0 }, new[] { matrix, amber, yellow, common });

                // the database holds another speed and one other transition: common and matrix groups differ
                GARMENIXEdBASE.TEMP_PROG.Geschwindigkeitsbegrenzung = 60;
                GARMENIXEdBASE.TEMP_PROG.TransitionMatrix = new int[GARMENIXEdBASE.nEvents, GARMENIXEdBASE.nStates];
                GARMENIXEdBASE.TEMP_PROG.TransitionMatrix[3, 1] = 1;
                Assert.Equal(2 + 1, editor.CompareActiveProgramToTempProgram(ref matrix, ref amber, ref yellow, ref common));
                Assert.Equal(new byte[] { 1, 0, 0, 1 }, new[] { matrix, amber, yellow, common });

                // a stored favourite equal to the prosthesis program is found among the favourites
                editor.CopyActiveProgramToFavorite(3);
                ProgramsGroup found;
                editor.FuzzyCompareProgram2ActiveProgram(GARMENIXEdBASE.MAX_FAVORITE_PROGS, true, out found, GARMENIXEdBASE.FAVORITE_PROGS);
                Assert.True(found.YELLOW && found.BLUE && found.GREEN && found.AMBER);
                Assert.Equal(3, found.overall_bestmatch);
                GARMENIXEdBASE.FAVORITE_PROGS[3] = default(GARMENIXEdBASE.OBProgram);
            }
        }

        [Fact]
        public void TmemBlocksCarryTheFieldsBehindAChecksumToTheHandAndBack()
        {
            const string program = "MultiGrip for the workshop, second fitting";
            string text = GARMENIXEdBASE.BuildTMEMString("Meier", "Orthopedics Ltd", "Prog1", "12/14/2026 02:00:00", program);
            string user, company, key, time, prog;
            Assert.True(GARMENIXEdBASE.ScanTMEMString(text, out user, out company, out key, out time, out prog));
            Assert.Equal(new[] { "Meier", "Orthopedics Ltd", "Prog1", "12/14/2026 02:00:00", program }, new[] { user, company, key, time, prog });
            // one changed character: the checksum no longer holds
            Assert.False(GARMENIXEdBASE.ScanTMEMString(text.Replace("Meier", "Meiar"), out user, out company, out key, out time, out prog));

            // more than one 64-byte block, written to the hand and read back
            StandInDevice hand = Hand();
            WithConnectedConn(hand, conn =>
            {
                Assert.True(conn.WriteUnicodeStringToTMEM("Meier", "Orthopedics Ltd", "Prog1", "12/14/2026 02:00:00", program));
                Assert.True(conn.ReadUnicodeStringFromTMEM(out user, out company, out key, out time, out prog));
            });
            Assert.Equal(program, prog);
            Assert.Equal("Meier", user);
            Assert.Equal(text, Encoding.UTF8.GetString(hand.Tmem, 0, Encoding.UTF8.GetByteCount(text)));
        }

        [Fact]
        public void FactoryResetIsSentAfterTheTmemRecordAndItsWaitEndsAlsoWithoutAnswer()
        {
            StandInDevice hand = Hand();
            hand.FactoryValues[Tuple.Create((byte)eFAPICommands.DirectGripSingleActivationGet, (byte)eDeviceCode.OBU1)] = 1024;
            WithConnectedConn(hand, conn =>
            {
                bool waitEndedByTest = false;
                DateTime start = DateTime.Now;
                // the user confirms the safety dialog; a wait still running after 20 s is ended here
                var user = new System.Windows.Forms.Timer { Interval = 100 };
                user.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                        if (open is OBUIClasses.FrmSafetyCritical) open.DialogResult = DialogResult.OK;
                    if (DateTime.Now - start > TimeSpan.FromSeconds(20) && GARMENIXEdBASE.FactoryResetPending > 1)
                    {
                        waitEndedByTest = true;
                        GARMENIXEdBASE.FactoryResetPending = 0;
                    }
                };
                user.Start();
                // the hand answers: the reset goes out after the TMEM record, and its answer ends the wait
                conn.btnSetFactoryDefaults_Click(null, EventArgs.Empty);
                Assert.Equal(new[] { 'T', 'f' }, hand.FapiCommands.Skip(hand.FapiCommands.Count - 2).Select(c => (char)c[0]));
                Assert.Equal((ushort)1024, hand.GetValue((byte)eFAPICommands.DirectGripSingleActivationGet, (byte)eDeviceCode.OBU1));
                Assert.Equal(1, GARMENIXEdBASE.FactoryResetPending);
                // a hand that does not answer the reset: the wait ends by its own time-out
                hand.Silent = true;
                start = DateTime.Now;
                conn.btnSetFactoryDefaults_Click(null, EventArgs.Empty);
                user.Stop();
                Assert.False(waitEndedByTest);
            });
        }

        [Fact]
        public void BluetoothDeviceOfTheJobIsKeptThroughASessionWithoutConnectionAndTriedFirst()
        {
            string file = BlobFile();
            DataBlobProxy blob = Host.LoadBlob(file);
            blob.SetJobValue("BluetoothName", "Hand_SN0001", Category.Serialized, "EdCommon");
            blob.SetJobValue("BluetoothAddress", "00:07:80:4c:90:8f", Category.Serialized, "EdCommon");
            Host.SaveBlob(blob, file);

            // a session that never connects: the job's device is in the port settings, tried first, and written back
            DataBlobProxy next = Host.LoadBlob(file);
            IList<IEditor> editors = Editors(next, typeof(GARMENIX_Conn), typeof(GARMENIX_MyoTest));
            Assert.Equal("Hand_SN0001", GARMENIXEdBASE._oAPScom.MelriRex_BTname);
            Assert.Equal("00:07:80:4c:90:8f", GARMENIXEdBASE._oAPScom.MelriRex_BTaddress);
            using (Form form = Host.HostForm(editors, next, file))
            {
                form.Show();
                form.Close();
            }

            DataBlobProxy saved = Host.LoadBlob(file);
            Assert.Equal("Hand_SN0001", saved.GetJobValue("BluetoothName"));
            Assert.Equal("00:07:80:4c:90:8f", saved.GetJobValue("BluetoothAddress"));
            File.Delete(file);
        }
    }
}
