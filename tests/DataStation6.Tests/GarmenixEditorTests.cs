using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using MELTAZA.ELNOREN.BaseEditor;
using MELTAZA.ELNOREN.Data;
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
        public void ConnectReadTheProgramChangeTheSpeedAndSaveToTheBlob()
        {
            string file = BlobFile();
            DataBlobProxy blob = Host.LoadBlob(file);
            GARMENIX_Conn conn = (GARMENIX_Conn)Host.CreateEditor(Dll, typeof(GARMENIX_Conn).FullName, blob);
            GARMENIX_MyoTest myoTest = (GARMENIX_MyoTest)Host.CreateEditor(Dll, typeof(GARMENIX_MyoTest).FullName, blob);
            StandInDevice hand = Hand();
            using (Form form = Host.HostForm(conn, blob, file))
            {
                form.Controls.Add(myoTest);
                myoTest.Visible = false;
                form.Show();
                Connect(conn, hand);
                Assert.Equal(GARMENIXEdBASE.SteeringMethod._MULTI, GARMENIXEdBASE.ACTIVE_PROG.Steuerungsmethode);
                Assert.Equal(GARMENIXEdBASE.Sounds.SOUND2, GARMENIXEdBASE.ACTIVE_PROG.SoundOnSwitching_CH1);
                Assert.Equal(2, GARMENIXEdBASE.ACTIVE_PROG.TransitionMatrix[1, 0]);
                Assert.Equal(GARMENIXEdBASE.AufZu.ZU, GARMENIXEdBASE.ACTIVE_PROG.CH1);

                PressLeft(myoTest.SpeedSlider, 10);
                Assert.True(DeviceCommunicationTests.PumpUntil(() => !GARMENIXEdBASE._oAPScom.StackProcessing, 5000));
                GARMENIXEdBASE._oAPScom.Disconnect();
                form.Close();
            }

            Assert.Equal((ushort)(90 * 10.24), hand.GetValue((byte)eFAPICommands.DirectGripSingleActivationGet, (byte)eDeviceCode.OBU1));
            DataBlobProxy saved = Host.LoadBlob(file);
            Assert.Equal("90", saved.GetJobValue("Geschwindigkeitsbegrenzung"));
            Assert.Equal("_MULTI", saved.GetJobValue("Steuerungsmethode"));
            Assert.Equal("00210000000000", saved.GetJobValue("TransitionMatrix[2x7]"));
            File.Delete(file);
        }

        [Fact]
        public void ProgramOfTheDatabaseIsComparedWithTheProgramOfTheProsthesis()
        {
            using (GARMENIX_Selection editor = (GARMENIX_Selection)Host.CreateEditor(Dll, typeof(GARMENIX_Selection).FullName, Host.LoadBlob(BlobFile())))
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
            string file = BlobFile();
            DataBlobProxy blob = Host.LoadBlob(file);
            GARMENIX_Conn conn = (GARMENIX_Conn)Host.CreateEditor(Dll, typeof(GARMENIX_Conn).FullName, blob);
            using (Form form = Host.HostForm(conn, blob, file))
            {
                form.Show();
                Connect(conn, hand);
                Assert.True(conn.WriteUnicodeStringToTMEM("Meier", "Orthopedics Ltd", "Prog1", "12/14/2026 02:00:00", program));
                Assert.True(conn.ReadUnicodeStringFromTMEM(out user, out company, out key, out time, out prog));
                GARMENIXEdBASE._oAPScom.Disconnect();
                form.Close();
            }
            File.Delete(file);
            Assert.Equal(program, prog);
            Assert.Equal("Meier", user);
            Assert.Equal(text, Encoding.UTF8.GetString(hand.Tmem, 0, Encoding.UTF8.GetByteCount(text)));
        }

        [Fact]
        public void BluetoothDeviceOfTheJobIsStoredInTheBlobAndTriedFirst()
        {
            string file = BlobFile();
            DataBlobProxy blob = Host.LoadBlob(file);
            using (GARMENIX_Conn conn = (GARMENIX_Conn)Host.CreateEditor(Dll, typeof(GARMENIX_Conn).FullName, blob))
            {
                GARMENIXEdBASE._oAPScom.MelriRex_BTname = "Hand_SN0001";
                GARMENIXEdBASE._oAPScom.MelriRex_BTaddress = "00:07:80:4c:90:8f";
                Assert.True(conn.SetActiveProgramToDataBlob());
                Host.SaveBlob(blob, file);
            }

            // the next session takes the stored device for its connection
            DataBlobProxy next = Host.LoadBlob(file);
            Assert.Equal("Hand_SN0001", next.GetJobValue("BluetoothName"));
            using (GARMENIX_Conn conn = (GARMENIX_Conn)Host.CreateEditor(Dll, typeof(GARMENIX_Conn).FullName, next))
            {
                Assert.Equal("", GARMENIXEdBASE._oAPScom.MelriRex_BTname);
                GARMENIXEdBASE._oAPScom.DataSources = new IVirtualDataSource[0];
                conn.ConnectHand();
                Assert.Equal("Hand_SN0001", GARMENIXEdBASE._oAPScom.MelriRex_BTname);
                Assert.Equal("00:07:80:4c:90:8f", GARMENIXEdBASE._oAPScom.MelriRex_BTaddress);
            }
            File.Delete(file);
        }
    }
}
