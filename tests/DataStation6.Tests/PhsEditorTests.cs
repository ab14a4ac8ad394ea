using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MELTAZA.ELNOREN;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.Galmevia.Details;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.phsCommon;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.TMEM;
using Xunit;
using Host = LegacyEditorHost.Program;

namespace DataStation6.Tests
{
    /// <summary>
    /// The PHS (MyolinoSoft) editor of 111 and its about plugin of 112, as 060 loads them from
    /// phsEditors.dll and phsDetails.dll. The licence stand-in refuses, so no editor loads; the rules
    /// below the editor are driven through the program manager's editor contract (IProgrMngr), here
    /// answered as the shell answers it: library value sets kept by the host.
    /// </summary>
    public class PhsEditorTests
    {
        class LibraryHost : IProgrMngr
        {
            public readonly List<ILibraryValueSet> Stored = new List<ILibraryValueSet>();
            readonly OBLog log = new OBLog();

            public void OnLibraryValueSetQueryOfTypeEx(LibraryValueSetQueryEventArgs e)
            {
                e.ProcessedSuccessfully = Stored.Any(x => x.LibraryValueSetType == e.LibraryValueSetDefinition.LibraryValueSetType);
            }
            public void OnLibraryValueSetSaveRequiredEx(LibraryValueSetQueryEventArgs e)
            {
                Stored.AddRange(e.LibraryValueSetsToProcess);
                e.ProcessedSuccessfully = true;
            }
            public void OnLibraryValueSetLoadRequiredEx(LibraryValueSetQueryEventArgs e)
            {
                foreach (var set in e.LibraryValueSetsToProcess)
                    foreach (var found in Stored.Where(x => x.LibraryValueSetType == set.LibraryValueSetType && x.LibraryValueSetName == set.LibraryValueSetName))
                        e.LibraryValueSetsReturned.Add(found);
                e.ProcessedSuccessfully = e.LibraryValueSetsReturned.Count > 0;
            }
            public void OnLibraryValueSetDeletionRequiredEx(LibraryValueSetQueryEventArgs e)
            {
                Stored.RemoveAll(x => e.LibraryValueSetsToProcess.Any(d => d.LibraryValueSetType == x.LibraryValueSetType && d.LibraryValueSetName == x.LibraryValueSetName));
                e.ProcessedSuccessfully = true;
            }
            public IDataAccessible MyDataBlobEx { get { return null; } }
            public string translate(int nCode) { return "[" + nCode + "]"; }
            public phsEdBASE Editor { get { return null; } }
            public OBLog Log { get { return log; } }
            public void CaptionSet(string strCaptionLine1, string strCaptionLine1b, string strCaptionLine2) { }
        }

        static OBProgram Program(int nStdNo, string name, short handProgram, short wrc, short gripForce)
        {
            return new OBProgram(null, name, nStdNo, -1, 0, 1024, 1024, handProgram, wrc, wrc, eMotionDirection.Lo, gripForce, 271);
        }

        [Fact]
        public void PackageIsRefusedAsItsLicenceSaysAndTheRefusedEditorGoesQuietly()
        {
            // as 060 opens a MyolinoSoft job: the editors its package definition names, the first checks the licence
            var ex = Assert.Throws<TargetInvocationException>(() => Host.CreatePackageEditors(GarmenixEditorTests.LegacyRoot, "MyolinoSoft", new DataBlobProxy()));
            var refusal = Assert.IsType<OBEditorLoadException>(ex.InnerException);
            // the stand-in answers "not registered" (0x80100216): a failed check, not an expired licence
            Assert.Equal("The license check of MyolinoSoft failed. Please contact the EvvoDor Support to solve this problem. ErrorCode= 0x80100216.", refusal.UserMessage);
            var first = HalfBuiltEditor();
            // the job opened again builds a new first tab and its shared objects; the first, never disposed, is finalised
            Assert.Throws<TargetInvocationException>(() => Host.CreatePackageEditors(GarmenixEditorTests.LegacyRoot, "MyolinoSoft", new DataBlobProxy()));
            var second = HalfBuiltEditor();
            typeof(phsEdBASE).GetMethod("Dispose", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null).Invoke(first, new object[] { false });
            GC.SuppressFinalize(first);
            // the half-built editor (kept in the editors' list) is disposed without an exception, also twice
            second.Dispose();
            second.Dispose();
        }

        /// <summary>The first tab as far as it is built before its licence check refuses it (kept in the editors' list).</summary>
        static phsEdBASE HalfBuiltEditor()
        {
            var built = (phsEditors)typeof(phsEdBASE).GetField("m_oEditors", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return (phsEdBASE)Assert.Single(built.m_aData.ToArray());
        }

        [Fact]
        public void StackFinishedWhileNoTabIsActiveLeavesTheTabsAlone()
        {
            // the refused first tab has its communication hooked up: its stack handler runs as the com layer calls it
            Assert.Throws<TargetInvocationException>(() => Host.CreatePackageEditors(GarmenixEditorTests.LegacyRoot, "MyolinoSoft", new DataBlobProxy()));
            var editor = HalfBuiltEditor();
            MethodInfo finished = typeof(phsEdBASE).GetMethod("_oPHScom_OnStackFinished", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                // no tab is active (none shown yet, or the job's tabs left): a ReadAll and a program write end well
                Assert.Equal(0, editor.TabCodeCurrentTab);
                foreach (eKindOfCmdStack stack in new[] { eKindOfCmdStack.eStackReadAll, eKindOfCmdStack.eStackProgramWrite })
                    finished.Invoke(editor, new object[] { null, new OnStackFinishedEventArgs((int)stack, 3, 3, 0) });
            }
            finally
            {
                editor.Dispose();
            }
        }

        [Fact]
        public void ProgramMatchesAStandardProgramByNumberAndSettings()
        {
            var mngr = new ProgrMngr(new LibraryHost(), 1);
            Assert.Equal(7, mngr.StdPrograms.Count);
            Assert.Equal("[201]", mngr.StandardProgramNameGet(4));

            var pmr = eProgramMatchResult.Different;
            bool diffAtCustomizing = false;
            // std.program 4 (Digital) as the hand reports it
            OBProgram found = mngr.FindProgramMatching(Program(4, "", 1, 0, 1024), ref pmr, ref diffAtCustomizing, "test");
            Assert.Equal(eProgramMatchResult.Equal, pmr);
            Assert.Equal(4, found._nStandardProgramNo);
            // another grip force is a basic setting: still program 4, by its number
            mngr.FindProgramMatching(Program(4, "", 1, 0, 700), ref pmr, ref diffAtCustomizing, "test");
            Assert.Equal(eProgramMatchResult.EqualByName, pmr);
            // another working range is a customizing change: no program matches
            Assert.Null(mngr.FindProgramMatching(Program(4, "", 1, 484, 1024), ref pmr, ref diffAtCustomizing, "test"));
            Assert.Equal(eProgramMatchResult.Different, pmr);
            // std.program 5 (VarioControl) ignores the working range
            mngr.FindProgramMatching(Program(5, "", 3, 100, 1024), ref pmr, ref diffAtCustomizing, "test");
            Assert.Equal(eProgramMatchResult.Equal, pmr);
        }

        [Fact]
        public void FavoritsAreKeptAsOneLibrarySetOfTheirType()
        {
            var host = new LibraryHost();
            var mngr = new ProgrMngr(host, 1);
            mngr.Favorits.Add(Program(0, "Anna's grip", 2, 300, 800));
            Assert.True(mngr.FavoritsSaveToDB());
            mngr.Favorits.Add(Program(0, "Tom's pinch", 1, 484, 1024));
            Assert.True(mngr.FavoritsSaveToDB());
            // saving replaces the set: one set of the PHS favourites type, each program SOAP-serialised
            var set = host.Stored.Single();
            Assert.Equal("PHS_FAVORITS_V1.0.0", set.LibraryValueSetType);
            Assert.Contains(">Anna's grip</InternalProgramName>", (string)set.GetValue("FAVORIT_0"));
            Assert.Contains("<_nWrcHi4Opening>484</_nWrcHi4Opening>", (string)set.GetValue("FAVORIT_1"));
            // (reading them back deserialises the programs' DateTime, which Mono's SoapFormatter cannot)

            Assert.True(mngr.FavoritDelete(mngr.FavoritGetByName("Anna's grip")._ulUID));
            Assert.Null(host.Stored.Single().GetValue("FAVORIT_1"));
            Assert.Contains("Tom's pinch", (string)host.Stored.Single().GetValue("FAVORIT_0"));

            // the favourites dialog offers delete once a favourite is selected
            using (var dlg = new DlgAddToFavorits())
            {
                dlg.Show();
                dlg.ListViewCtrl_PopulateWithItem("Tom's pinch", "");
                ((ListView)typeof(DlgAddToFavorits).GetField("listViewProgs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).Items[0].Selected = true;
                Assert.True(((Button)typeof(DlgAddToFavorits).GetField("btnDelete", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).Enabled);
            }
        }

        [Fact]
        public void StoredFavouriteOfAnotherTypeIsNotRead()
        {
            var host = new LibraryHost();
            var mngr = new ProgrMngr(host, 1);
            // a favourite value in the shared database that is no program the editor writes (here a list of names), SOAP as the editor writes
            var set = new LibraryValueSet { LibraryValueSetType = phsLibraryValueSet.LVSTYPE, LibraryValueSetName = phsLibraryValueSet.LVSNAME };
            set.SetValue("FAVORIT_0", typeof(phsLibraryValueSet).GetMethod("SerialiseObject", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mngr, new object[] { new System.Collections.Specialized.StringCollection { "Anna's grip" } }));
            host.Stored.Add(set);
            // the SOAP reader admits only simple data and program types: the value is skipped, not created
            Assert.Equal(0, mngr.FavoritsQueryFromDB());
            Assert.Equal(0, mngr.Favorits.Count);
        }

        [Fact]
        public void TMEMSectionsCarryUserCompanyAndProgram()
        {
            var written = new phsTMEM(null, null) { StandardProgramNo = 3, ProgramName = "AutoControl", UserName = "Ann Tech", CompanyName = "Ortho Werkstatt Müller", BluetoothID = "PHS-0042" };
            written.DateTimeSet2Now();
            var read = new phsTMEM(null, null);
            byte[] header = { 0x55, 0xAA };
            for (byte section = 1; section <= 4; section++)
            {
                byte[] encoded = written.SectionEncode(section, header);
                Assert.Equal(header, encoded.Take(2));
                read.SectionDecode(section, encoded.Skip(2).ToArray());
            }
            Assert.Equal(3, read.StandardProgramNo);
            Assert.Equal("AutoControl", read.ProgramName);
            Assert.Equal("Ann Tech", read.UserName);
            Assert.Equal("Ortho Werkstatt Müller", read.CompanyName);
            Assert.Equal("PHS-0042", read.BluetoothID);
            Assert.Equal(written.DateTimeWritten.ToString("yyMMddHHmm"), read.DateTimeWritten.ToString("yyMMddHHmm"));
            // a name longer than its field is cut to the field
            written.UserName = new string('x', 40);
            read.SectionDecode(3, written.SectionEncode(3, null));
            Assert.Equal(written.StrLenSect3userName, read.UserName.Length);
        }

        [Fact]
        public void AboutPluginNamesTheProductAndItsArticleNumber()
        {
            // without its translation file (PediatricHandSystemText.dat, not in the repository) the
            // plugin answers with its built-in texts
            IAboutPlugin about = new phsDetails();
            Assert.Equal("Pediatric Child System (PHS) 1.0", about.ToString());
            using (UserControl panel = about.ProvidedUserControl)
            {
                string text = panel.Controls.OfType<RichTextBox>().Single().Text;
                Assert.StartsWith("[Name]: Pediatric Child System (PHS) 1.0\r\n", text);
                Assert.Contains("[Art. No.]: PHS-54\r\n[Made In Austria]", text);
            }
        }
    }
}
