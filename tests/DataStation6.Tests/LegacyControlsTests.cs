using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MELTAZA.ELNOREN;
using MELTAZA.Galmevia.MYOGRAPH;
using MELTAZA.Galmevia.OBUICustBtns;
using MELTAZA.Galmevia.OBUISliders;
using MELTAZA.Galmevia.OBUIWRCtrl;
using MELTAZA.Galmevia.UICtrls.MyoBoy;
using SwitchMatrix;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// The legacy Galmevia WinForms controls the GARMENIX and PHS editors rest on, driven as the
    /// user drives them (mouse and keys) and as the editors feed them device values.
    /// </summary>
    public class LegacyControlsTests
    {
        static void Mouse(Control c, string what, int x, int y)
        {
            typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        static void Drag(Control c, int x0, int y0, int x1, int y1)
        {
            Mouse(c, "Down", x0, y0);
            Mouse(c, "Move", (x0 + x1) / 2, (y0 + y1) / 2);
            Mouse(c, "Move", x1, y1);
            Mouse(c, "Up", x1, y1);
        }

        static void Key(Control c, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(key) });
        }

        static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void StdSliderClampsAndRaisesItsChangeOncePerUserChange()
        {
            using (var slider = new OBStdSlider { Width = 150, Minimum = 30, Maximum = 100 })
            {
                var changing = new List<int>();
                var changed = new List<int>();
                slider.ValueChanging += (s, v) => changing.Add(v);
                slider.ValueChanged += (s, v) => changed.Add(v);
                // a value from the device is clamped and shown, not echoed as a change
                slider.Value = 10;
                Assert.Equal(30, slider.Value);
                slider.Value = 250;
                Assert.Equal(100, slider.Value);
                Assert.Empty(changed);
                // a drag reports every step while moving and the new value once at the end
                Drag(slider, 145, 10, 75, 10);
                Assert.Equal(65, slider.Value);
                Assert.Equal(new[] { 65 }, changed.ToArray());
                Assert.True(changing.Count >= 2);
                // a drag back to where it started changes nothing
                Drag(slider, 75, 10, 75, 10);
                Assert.Single(changed);
                // arrow keys step by one; at the end of the range there is nothing to report
                Key(slider, Keys.Left);
                Assert.Equal(new[] { 65, 64 }, changed.ToArray());
                slider.Value = 100;
                Key(slider, Keys.Right);
                Assert.Equal(2, changed.Count);
                // a disabled slider takes no input
                slider.AppState = MELTAZA.Galmevia.OBUISliders.eAppState.Disabled;
                Drag(slider, 145, 10, 5, 10);
                Assert.Equal(100, slider.Value);
            }
        }

        [Fact]
        public void BoostSliderReportsTheDraggedChannel()
        {
            using (var boost = new OBBoostCtrl { Width = 84, Height = 122 })
            {
                var changes = new List<string>();
                boost.ValueChanged += (side, v) => changes.Add((side == OBBoostCtrl.eSliderSide.CH2 ? "CH2=" : "CH1=") + v);
                // the device value is shown without a change event
                boost.ValueSet(OBBoostCtrl.eSliderSide.CH1, 140);
                Assert.Empty(changes);
                // bars span y 22..118; the right one (channel 2) starts at x 48
                Drag(boost, 55, 110, 55, 70);
                Assert.Equal(new[] { "CH2=50" }, changes.ToArray());
            }
        }

        [Fact]
        public void WorkingRangeTrackersKeepTheirOrder()
        {
            using (var wr = new WRCtrl { Width = 266, Height = 60, Maximum = 255 })
            {
                var on = new List<int>();
                var hi = new List<int>();
                wr.OperationONchanged += v => on.Add(v);
                wr.OperationHIchanged += v => hi.Add(v);
                wr.WRThresholds_RangeSet(50, 200);
                Assert.Empty(on);
                Assert.Empty(hi);
                // the bar spans x 5..260 (one pixel a unit); trackers sit below it (y > 46)
                Drag(wr, 55, 50, 5 + 150, 50);
                Assert.Equal(new[] { 150 }, on.ToArray());
                // the ON tracker stops at the HI tracker
                Drag(wr, 155, 50, 250, 50);
                Assert.Equal(new[] { 150, 200 }, on.ToArray());
                Drag(wr, 205, 50, 5 + 230, 50);
                Assert.Equal(new[] { 230 }, hi.ToArray());
                // levels from the device are clamped to the range
                wr.Value = 300;
                Assert.Equal(255, wr.Value);
            }
        }

        [Fact]
        public void MyoBoyScalesThresholdsAndDropsSamplesWhileCounting()
        {
            using (var boy = new MyoBoy { Width = 97, Height = 300, TopMargin = 8, BottomMargin = 24 })
            {
                // in the TOP range thresholds are percent of the full scale
                boy.Range = eRange.TOP;
                boy.ThresholdHI = 100;
                boy.Range = eRange.UP;
                boy.ThresholdON = 30;
                Assert.Equal(255.0, boy.ThresholdHI);
                Assert.Equal(30.0, boy.ThresholdON);
                // after a resize the next samples are dropped unless forced
                boy.Counter = 2;
                boy.DrawEle(true, 100, 120, true, 50, false);
                boy.DrawEle(true, 100, 120, true, 50, false);
                Assert.Equal(0, boy.SignalCH1);
                boy.DrawEle(true, 100, 300, true, 250, false);
                Assert.Equal(new[] { 100, 255, 100 }, new[] { boy.SignalCH1, boy.SignalCH2, boy.Speed });
                // only the speed is taken when the levels are not displayed
                boy.DrawEle(false, 7, 7, true, -20, false);
                Assert.Equal(100, boy.SignalCH1);
                Assert.Equal(-20, boy.Speed);
                // dragging channel 1's event tracker moves channel 2's with it, reported once
                int changes = 0;
                boy.MyoBoyThresholdsChanged += () => changes++;
                boy.TrackerPairsMoveSynchron = true;
                boy.TrackerValueByChannelAndThresholdSet(1, MyoBoy.eKindOfThreshold.On, 0);
                boy.TrackerValueByChannelAndThresholdSet(3, MyoBoy.eKindOfThreshold.On, 99);
                // bay: y 8..276, tracker of channel 1 left of its bar (x 1..9)
                Drag(boy, 5, 276, 5, 142);
                Assert.Equal(1, changes);
                Assert.Equal(boy.TrackerValueByChannelAndThresholdGet(1, MyoBoy.eKindOfThreshold.EventThreshold),
                    boy.TrackerValueByChannelAndThresholdGet(2, MyoBoy.eKindOfThreshold.On));
                Assert.InRange(boy.TrackerValueByChannelAndThresholdGet(2, MyoBoy.eKindOfThreshold.On), 126, 129);
                Assert.Equal(0, boy.TrackerValueByChannelAndThresholdGet(1, MyoBoy.eKindOfThreshold.CoCoThreshold));
            }
        }

        static Control Find(Control owner, string name)
        {
            return owner.Controls[name];
        }

        [Fact]
        public void SwitchMatrixShowsTheReportedStateAndEvent()
        {
            using (var matrix = new SwitchMatrixCtrl())
            {
                var raised = new List<string>();
                matrix.buttonB_ColEvent += (s, e) => raised.Add("B");
                matrix.tableBtnPulseRedEvent += (s, e) => raised.Add("PulseRed");
                Control colA = Find(matrix, "btnColA"), colB = Find(matrix, "btnColB"), pulseRed = Find(matrix, "btnEvent5");
                // state 1 is column B, confirmed by the device
                matrix.SetMatrixStateToGUIMatrix(1, true);
                Assert.Equal(System.Drawing.Color.DarkOrange, colB.BackColor);
                Assert.NotEqual(colA.BackColor, colB.BackColor);
                // events count from 1 in icon order; 0 and numbers past the last keep the shown one
                matrix.SetGUIEventToGUIMatrix(5);
                var shown = pulseRed.BackColor;
                matrix.SetGUIEventToGUIMatrix(0);
                matrix.SetGUIEventToGUIMatrix(8);
                Assert.Equal(shown, pulseRed.BackColor);
                Assert.NotEqual(shown, Find(matrix, "btnEvent1").BackColor);
                // a click asks the device; the shown state stays until it reports
                Click(colA);
                Click(colB);
                Click(pulseRed);
                Assert.Equal(new[] { "B", "PulseRed" }, raised.ToArray());
                Assert.Equal(System.Drawing.Color.DarkOrange, colB.BackColor);
                // any state but 0 and 1 shows no column
                matrix.SetMatrixStateToGUIMatrix(7, true);
                Assert.Equal(colA.BackColor, colB.BackColor);
            }
        }

        [Fact]
        public void OptionButtonsMoveOnlyWhenTheHandlerAgrees()
        {
            var mngr = new GPoptBtnMngr();
            var buttons = new[] { new GPBtn(1), new GPBtn(2), new GPBtn(3) };
            foreach (var b in buttons) mngr.Add(b);
            int id = 0;
            Assert.False(mngr.CurrentlySelectedOptionButton_Get(ref id));
            mngr.CurrentlySelectedOptionButton_Set(2);
            bool agree = false;
            var asked = new List<int>();
            mngr.SelectedButtonChanged += n => { asked.Add(n); return agree; };
            Click(buttons[2]);
            Assert.True(mngr.CurrentlySelectedOptionButton_Get(ref id));
            Assert.Equal(2, id);
            agree = true;
            Click(buttons[2]);
            // the selected button is not asked again
            Click(buttons[2]);
            mngr.CurrentlySelectedOptionButton_Get(ref id);
            Assert.Equal(3, id);
            Assert.Equal(new[] { 3, 3 }, asked.ToArray());
            foreach (var b in buttons) b.Dispose();
        }

        [Fact]
        public void MyoGraphScrollsRecordingsAndConvertsLayouts()
        {
            using (var graph = new OBMyoGraph { BlockSize = 2, BlockTime = 5 })
            {
                graph.SetEMGBuffer(new byte[8], false);
                // nothing is recorded while the graph is stopped
                graph.SetData(new byte[] { 9, 9 }, 2);
                Assert.Equal(new byte[8], graph.EMGBuffer);
                graph.Start = true;
                graph.SetData(new byte[] { 1, 2, 3, 4, 5 }, 5);
                graph.SetData(new byte[] { 6, 7 }, 2);
                Assert.Equal(new byte[] { 0, 0, 1, 2, 3, 4, 6, 7 }, graph.EMGBuffer);
                // from 4-byte blocks the channels of mask 0x6000 (1 and 2) are taken, times 2.55/EleScale
                graph.EleScale = 2.55;
                Assert.True(graph.ConverFrom(new byte[] { 0, 10, 20, 30, 0, 40, 50, 60 }, 8, 4, 0x6000, 5.1));
                Assert.Equal(new byte[] { 20, 40, 80, 100 }, new[] { graph.EMGBuffer[0], graph.EMGBuffer[1], graph.EMGBuffer[2], graph.EMGBuffer[3] });
                // a text export reads back as it was written
                string file = Path.GetTempFileName();
                try
                {
                    Assert.Equal(4, graph.CustomExport(file));
                    byte[] written = (byte[])graph.EMGBuffer.Clone();
                    graph.SetEMGBuffer(new byte[8], false);
                    Assert.Equal(4, graph.CustomImport(file));
                    Assert.Equal(written, graph.EMGBuffer);
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }

        static string Answer(string shown, string typed, DialogResult result)
        {
            using (var dlg = new SimpleInputDialog("Name of the favourite"))
            {
                dlg.inputMessage = shown;
                dlg.Shown += (s, e) =>
                {
                    foreach (Control c in dlg.Controls)
                        if (c is TextBox) c.Text = typed;
                    dlg.DialogResult = result;
                };
                dlg.ShowDialog();
                return dlg.inputMessage;
            }
        }

        [Fact]
        public void InputDialogGivesTheEntryOnlyOnOk()
        {
            // the favourite prompt asks again until it gets a new name or an empty answer
            Assert.Equal("Fav 1", Answer("Prog", "Fav 1", DialogResult.OK));
            Assert.Equal("", Answer("Prog", "Fav 1", DialogResult.Cancel));
        }
    }
}
