/*
 * Drives legacy WinForms dialogs without a user. Private fields are read by reflection, and
 * protected Control.OnClick is invoked to press buttons. The wizard's chapter and step navigation
 * and its placement are checked first. The EMG dialog's side and electrode inputs come next, then
 * an archive export and import round trip through a temporary file. The last tests open stored
 * settings from a serialised Hashtable and pass a recording from a save dialog to an open dialog.
 * In that step, event handlers and a dictionary stand in for storage. Application.DoEvents is
 * called after Show so that queued show and layout messages are handled before assertions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using MELTAZA.Galmevia.ARCHIVE;
using MELTAZA.Galmevia.ARCHIVE.EXPIMP;
using MELTAZA.Galmevia.MYOGRAPH;
using MELTAZA.Galmevia.OBUIWizard;
using Xunit;

namespace DataStation6.Tests
{
    public class LegacyEditorsTests
    {
        /// <summary>
        /// Presses a button held in a private field by invoking protected OnClick, which raises
        /// Click with no window focus or mouse input.
        /// </summary>
        static void Click(Control owner, string field)
        {
            // The field is looked up on the runtime type. GetField returns null for a wrong name,
            // and the following call then throws.
            Control btn = (Control)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(btn, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void WizardStepsThroughSectionsAndChapters()
        {
            // Each wizard event is recorded as chapter and section numbers, so the sequence can be
            // compared as strings.
            var steps = new List<string>();
            using (var owner = new Form { Width = 400, Height = 400 })
            using (var dlg = new TelroDexDlg())
            {
                // The owner is shown and assigned before the wizard is shown, because the wizard
                // is expected to place itself relative to it.
                owner.Show();
                dlg.oFrmCompatibility = owner;
                dlg.OnNewSelectionWizardState += (s, e) => steps.Add(e.Chapter + "." + e.Section);
                // Starts at the first step of chapter Auswahl; the trace below shows these as 1
                // and 0.
                dlg.currentChapter = TelroDexDlg.WizzardState.Auswahl;
                dlg.currentSection = TelroDexDlg.WizzardSection.Schritt1;
                dlg.Show();
                Application.DoEvents();
                // the wizard places itself relative to its owner
                Assert.Equal(owner.Top + 116, dlg.Top);
                // Two forward presses from step 1 are expected to reach step 3, the last step of
                // the chapter.
                Click(dlg, "m_oArrBtnRight");
                Click(dlg, "m_oArrBtnRight");
                Assert.Equal(TelroDexDlg.WizzardSection.Schritt3, dlg.currentSection);
                // past the last step of a chapter the next chapter starts at step 1
                Click(dlg, "m_oArrBtnRight");
                // A third press moves to the next chapter at its first step.
                Assert.Equal(TelroDexDlg.WizzardState.Setup, dlg.currentChapter);
                Assert.Equal(TelroDexDlg.WizzardSection.Schritt1, dlg.currentSection);
                // back from step 1 goes to the previous chapter's first step
                Click(dlg, "m_oArrBtnLeft");
                Assert.Equal(TelroDexDlg.WizzardState.Auswahl, dlg.currentChapter);
                // Five events for four presses: the first "1.0" comes from showing the dialog,
                // then 1.1, 1.2, 2.0 and back to 1.0.
                Assert.Equal(new[] { "1.0", "1.1", "1.2", "2.0", "1.0" }, steps.ToArray());
            }
        }

        [Fact]
        public void WizardWithoutSubscriberShowsTheStepAndItsBottomButton()
        {
            using (var owner = new Form { Width = 400, Height = 400 })
            using (var dlg = new TelroDexDlg())
            {
                owner.Show();
                dlg.oFrmCompatibility = owner;
                dlg.currentChapter = TelroDexDlg.WizzardState.Auswahl;
                dlg.currentSection = TelroDexDlg.WizzardSection.Schritt2;
                dlg.Show();
                // With no event subscriber, the title is still expected to come from WizardTexts.
                // The column is 6 plus the section index times 3, so Schritt2 (index 1) gives
                // column 9.
                Assert.Equal(dlg.WizardTexts[(int)TelroDexDlg.WizzardState.Auswahl, 6 + 1 * 3], dlg.TextTitle);
                // a caption given after a layout without one shows the button
                dlg.BottomBtn = "Connect";
                Application.DoEvents();
                Control btn = (Control)typeof(TelroDexDlg).GetField("m_oBottomBtn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
                Assert.True(btn.Visible);
            }
        }

        [Fact]
        public void EmgDialogTakesHandSideAndElectrodeSettings()
        {
            using (var dlg = new EMGDlg())
            {
                dlg.Show();
                Application.DoEvents();
                // Controls are found by name among the dialog's direct children.
                Control ok = dlg.Controls["OK"], side = dlg.Controls["SideGrp"];
                // no side chosen yet: OK stays off
                Assert.False(ok.Enabled);
                // A string that is not a side leaves the side as None and keeps the side group
                // open for a choice.
                dlg.SetHandSide("x");
                Assert.Equal(HandSide.None, dlg.Side);
                Assert.True(side.Enabled);
                // The byte overload with RightHand sets Right, locks the side group and enables
                // OK; the bool overload with false later gives Left.
                dlg.SetHandSide((byte)EMGDlg.RightHand);
                Assert.Equal(HandSide.Right, dlg.Side);
                Assert.False(side.Enabled);
                Assert.True(ok.Enabled);
                dlg.SetHandSide(false);
                Assert.Equal(HandSide.Left, dlg.Side);

                TextBox ch1 = (TextBox)dlg.Controls["EleSettings"].Controls["txtEle1"];
                ch1.Text = "12";
                Assert.Equal(12, dlg.GetEleSetting()[0]);
                // 300 is outside the byte range 0 to 255, so the box is expected to be cleared and
                // the setting to read 0.
                ch1.Text = "300";   // no byte: the box is cleared and the setting drops to 0
                Assert.Equal("", ch1.Text);
                Assert.Equal(0, dlg.GetEleSetting()[0]);

                // OK is now enabled, so pressing it is expected to close the dialog with
                // DialogResult.OK.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ok, new object[] { EventArgs.Empty });
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
        }

        // what the file dialog's OK does: name the file, then archive
        static void ArchiveTo(ExportImport archive, string file)
        {
            ((System.Windows.Forms.FileDialog)typeof(ExportImport).GetField("file", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(archive)).FileName = file;
            // The private file dialog is given the name first, then the private Archive method is
            // called directly with the archive object as sender, so no file dialog is ever shown.
            typeof(ExportImport).GetMethod("Archive", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(archive, new object[] { archive, file, 1 });
        }

        [Fact]
        public void EmgArchiveRoundTrip()
        {
            string file = System.IO.Path.GetTempFileName();
            var recorded = new OBMyoGraph();
            // Six bytes are recorded; an import only succeeds into a graph whose buffer has the
            // same length.
            recorded.SetEMGBuffer(new byte[] { 10, 200, 20, 190, 30, 180 }, false);
            var export = new Export(recorded);
            export["patient"] = "P-17";
            // Keys starting with "$" are reserved for the archive's own values; Assert.Throws
            // needs the exact type Exception, not a subclass.
            Assert.Throws<Exception>(() => export["$time"] = 1);   // $ keys belong to the archive
            ArchiveTo(export, file);
            Assert.Equal(ErrorCode.None, export.ErrorCode);

            var shown = new OBMyoGraph();
            shown.SetEMGBuffer(new byte[6], false);
            // The import raises CheckVersion; the handler marks the version as checked and returns
            // true to accept the file.
            var import = new Import(shown);
            import.CheckVersion += (sender, key, val) => { import.VersionChecked = true; return true; };
            ArchiveTo(import, file);
            Assert.Equal(ErrorCode.None, import.ErrorCode);
            Assert.Equal("P-17", import["patient"]);
            // The recorded bytes are copied into the graph the import was made for.
            Assert.Equal(recorded.EMGBuffer, shown.EMGBuffer);

            // a graph of another length cannot take the recording
            var other = new OBMyoGraph();
            // A four-byte buffer does not match the six bytes in the file, so the import is
            // expected to report FileFormatNotMatch.
            other.SetEMGBuffer(new byte[4], false);
            var mismatch = new Import(other);
            mismatch.CheckVersion += (sender, key, val) => { mismatch.VersionChecked = true; return true; };
            ArchiveTo(mismatch, file);
            Assert.Equal(ErrorCode.FileFormatNotMatch, mismatch.ErrorCode);
            System.IO.File.Delete(file);
        }

        [Fact]
        public void MyoDialogOpensStoredSettings()
        {
            // The stored settings are a Hashtable serialised to bytes: "$" keys carry dialog
            // settings, and other keys are passed on through FindValue.
            var stored = new System.Collections.Hashtable();
            stored["$AmputationSide"] = HandSide.Left;
            // The text "7" is expected to be read as the number 7.0, just like the double 9.0.
            stored["$CH1SETTING"] = "7";            // older archives hold text
            stored["$CH2SETTING"] = 9.0;
            stored["$EMGViewPos"] = 3;
            stored["$EMGViewTime"] = 400;
            // An unknown "$" key reaches neither the settings nor FindValue.
            stored["$UNKNOWN"] = 1;                 // other $ keys are skipped
            stored["Patient"] = "P-17";
            var ms = new System.IO.MemoryStream();
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, stored);

            var found = new List<string>();
            using (var dlg = new MyoDlg())
            {
                dlg.FindValue += (sender, key, val) => found.Add(key + "=" + val);
                dlg.Show();
                Application.DoEvents();
                // Loads the serialised bytes; the second argument is passed as null.
                dlg.SelectItem(ms.ToArray(), null);
                Assert.Equal(HandSide.Left, dlg.Side);
                Assert.Equal(new[] { 7.0, 9.0 }, dlg.GetEleSetting());
                Assert.Equal(3, dlg.ViewPos);
                Assert.Equal(new[] { "Patient=P-17" }, found.ToArray());
                // The stored 9.0 is expected to be shown in the electrode box as "9".
                Assert.Equal("9", dlg.Controls["EleSettings"].Controls["txtEle2"].Text);
            }
        }

        /// <summary>
        /// Replaces the dialog's private "ctrl" graph with one the test holds, so saved and loaded
        /// buffers can be compared afterwards.
        /// </summary>
        static void SetGraph(MyoDlg dlg, OBMyoGraph graph)
        {
            typeof(MyoDlg).GetField("ctrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dlg, graph);
        }

        [Fact]
        public void EmgSaveAndOpenDialogsRoundTrip()
        {
            // The dictionary plays the store: saved headers are kept by name and read back by the
            // open dialog.
            var headers = new Dictionary<string, byte[]>();
            var recorded = new OBMyoGraph();
            recorded.SetEMGBuffer(new byte[] { 1, 2, 3, 4, 5, 6 }, false);
            using (var save = new MELTAZA.Galmevia.ARCHIVE.SAVE.EMGDialog())
            {
                // The Saving handler adds a header value. The SaveData handler stores the header
                // bytes under sender.ToString(), which is expected to be the file name "rec1".
                save.Saving += sender => sender["Patient"] = "P-17";
                save.SaveData += (sender, hdr) => headers[sender.ToString()] = hdr;
                SetGraph(save, recorded);
                save.Show();
                Application.DoEvents();
                // A side is set before saving, so the open dialog can report it from the header.
                save.SetHandSide(HandSide.Right);
                save.FileName = "rec1";
                Click(save, "OK");
                Assert.Equal(DialogResult.OK, save.DialogResult);
            }
            Assert.True(headers.ContainsKey("rec1"));

            var found = new List<string>();
            var shown = new OBMyoGraph();
            using (var open = new MELTAZA.Galmevia.ARCHIVE.OPEN.EMGDialog())
            {
                // A null name asks for the list of entries; any other name asks for that entry's
                // header and buffer.
                open.QueryItems += (sender, name) =>
                {
                    if (name == null) foreach (string n in headers.Keys) sender.SetListIem(n, "SIG", DateTime.Now);
                    else { sender.SetHeader(headers[name]); sender.SetEMGBuffer(recorded.EMGBuffer); }
                };
                open.FindValue += (sender, key, val) => found.Add(key + "=" + val);
                SetGraph(open, shown);
                open.Show();
                Application.DoEvents();
                // Selecting the single listed item is expected to load its header, fill the name
                // and side, and pass the non-"$" value through FindValue.
                ListView list = (ListView)open.Controls["lstFile"];
                Assert.Single(list.Items);
                list.Items[0].Selected = true;
                Application.DoEvents();
                Assert.Equal("rec1", open.FileName);
                Assert.Equal(HandSide.Right, open.Side);
                Assert.Equal(new[] { "Patient=P-17" }, found.ToArray());
                // Pressing OK is expected to leave the recording in the graph that was handed to
                // the open dialog.
                Click(open, "OK");
            }
            // The loaded buffer is expected to match the saved recording byte for byte.
            Assert.Equal(recorded.EMGBuffer, shown.EMGBuffer);
        }
    }
}
