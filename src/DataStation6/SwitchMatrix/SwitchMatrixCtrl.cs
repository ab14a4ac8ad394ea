/*
 * Builds a fixed grid of controls in the constructor: a header row with the two state buttons,
 * seven rows each with an event button and two cell labels, a blank row, then four timer lines
 * with a caption and a DomainUpDown. Button clicks only raise the matching public event with empty
 * arguments; the selection drawn on the grid changes only through SetMatrixStateToGUIMatrix and
 * SetGUIEventToGUIMatrix, which store the state, received flag and event in fields and then redraw
 * everything through ShowSelection.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SwitchMatrix
{
    /// <summary>
    /// Switch matrix of the hand: the columns are the two states (A = deactivated, B = activated),
    /// the rows the seven switching events in the order of their icons (1 four channel, 2
    /// co-contraction, 3 long co-contraction, 4 pulse blue, 5 pulse red, 6 long open, 7 time out).
    /// Below it the four switching timers. A click on a column or row button only raises its event;
    /// the shown selection follows what the device reports: SetMatrixStateToGUIMatrix takes the
    /// state (0 = A, 1 = B, anything else = none; drawn solid once received, light while
    /// requested) and SetGUIEventToGUIMatrix the event (1..7); other event numbers keep the last one.
    /// </summary>
    public class SwitchMatrixCtrl : UserControl
    {
        public class buttonA_ColEventArgs : EventArgs { }
        public class buttonB_ColEventArgs : EventArgs { }
        public class tableBtn4CHEventArgs : EventArgs { }
        public class tableBtnCocoEventArgs : EventArgs { }
        public class tableBtnLongCocoEventArgs : EventArgs { }
        public class tableBtnPulseBlueEventArgs : EventArgs { }
        public class tableBtnPulseRedEventArgs : EventArgs { }
        public class tableBtnLongOpenEventArgs : EventArgs { }
        public class tableBtnTimeOutEventArgs : EventArgs { }

        public delegate void buttonA_ColDelegate(object sender, buttonA_ColEventArgs e);
        public delegate void buttonB_ColDelegate(object sender, buttonB_ColEventArgs e);
        public delegate void tblBtn4CHDelegate(object sender, tableBtn4CHEventArgs e);
        public delegate void tblBtnCocoDelegate(object sender, tableBtnCocoEventArgs e);
        public delegate void tblBtnLongCocoDelegate(object sender, tableBtnLongCocoEventArgs e);
        public delegate void tblBtnPulseBlueDelegate(object sender, tableBtnPulseBlueEventArgs e);
        public delegate void tblBtnPulseRedDelegate(object sender, tableBtnPulseRedEventArgs e);
        public delegate void tblBtnLongOpenDelegate(object sender, tableBtnLongOpenEventArgs e);
        public delegate void tblBtnTimeOutDelegate(object sender, tableBtnTimeOutEventArgs e);

        public event buttonA_ColDelegate buttonA_ColEvent;
        public event buttonB_ColDelegate buttonB_ColEvent;
        public event tblBtn4CHDelegate tableBtn4CHEvent;
        public event tblBtnCocoDelegate tableBtnCocoEvent;
        public event tblBtnLongCocoDelegate tableBtnLongCocoEvent;
        public event tblBtnPulseBlueDelegate tableBtnPulseBlueEvent;
        public event tblBtnPulseRedDelegate tableBtnPulseRedEvent;
        public event tblBtnLongOpenDelegate tableBtnLongOpenEvent;
        public event tblBtnTimeOutDelegate tableBtnTimeOutEvent;

        /// <summary>Number of switching events (rows).</summary>
        public int _nEvents = 7;

        /// <summary>
        /// Public so the owner can read and set the timer choices; their items and first selection
        /// are filled in the constructor.
        /// </summary>
        public DomainUpDown MyoUmschaltZeit = new DomainUpDown();
        public DomainUpDown NeutralUmschaltZeit = new DomainUpDown();
        public DomainUpDown AufUmschaltZeit = new DomainUpDown();
        public DomainUpDown RueckUmschaltZeit = new DomainUpDown();

        private static readonly string[] s_astrEvents = { "4CH", "CoCo", "Long CoCo", "Pulse blue", "Pulse red", "Long open", "Time out" };
        private static readonly Color s_clrConfirmed = Color.DarkOrange, s_clrRequested = Color.NavajoWhite;
        /// <summary>
        /// Pixel sizes of the grid: every control is two pixels smaller than its slot, which leaves
        /// the gaps between them.
        /// </summary>
        private const int RowHeight = 24, FirstColWidth = 90, ColWidth = 60;
        private readonly Button[] m_aColBtn = new Button[2];
        private readonly Button[] m_aEventBtn = new Button[7];
        private readonly Label[,] m_aCell = new Label[7, 2];
        /// <summary>
        /// -1 and 0 mean nothing is selected: no column matches -1 and no row number matches 0.
        /// </summary>
        private int m_nState = -1, m_nEvent;
        private bool m_bReceived;

        public SwitchMatrixCtrl()
        {
            for (int col = 0; col < 2; col++)
            {
                // Column 0 is A and column 1 is B, placed right of the 90-pixel event column: A at
                // x 90, B at x 150.
                m_aColBtn[col] = new Button { Name = "btnCol" + (col == 0 ? "A" : "B"), Text = col == 0 ? "A" : "B", Bounds = new Rectangle(FirstColWidth + col * ColWidth, 0, ColWidth - 2, RowHeight - 2) };
                Controls.Add(m_aColBtn[col]);
            }
            m_aColBtn[0].Click += (s, e) => { if (buttonA_ColEvent != null) buttonA_ColEvent(this, new buttonA_ColEventArgs()); };
            m_aColBtn[1].Click += (s, e) => { if (buttonB_ColEvent != null) buttonB_ColEvent(this, new buttonB_ColEventArgs()); };
            for (int row = 0; row < 7; row++)
            {
                // Row 0 of the grid is the header, so event row r sits one row lower; the seventh
                // event is at y 168.
                int y = (row + 1) * RowHeight;
                m_aEventBtn[row] = new Button { Name = "btnEvent" + (row + 1), Text = s_astrEvents[row], Bounds = new Rectangle(0, y, FirstColWidth - 2, RowHeight - 2) };
                Controls.Add(m_aEventBtn[row]);
                for (int col = 0; col < 2; col++)
                {
                    m_aCell[row, col] = new Label { BorderStyle = BorderStyle.FixedSingle, Bounds = new Rectangle(FirstColWidth + col * ColWidth, y, ColWidth - 2, RowHeight - 2) };
                    Controls.Add(m_aCell[row, col]);
                }
            }
            // The array index is the event number minus one, matching the order of s_astrEvents
            // and of these events.
            m_aEventBtn[0].Click += (s, e) => { if (tableBtn4CHEvent != null) tableBtn4CHEvent(this, new tableBtn4CHEventArgs()); };
            m_aEventBtn[1].Click += (s, e) => { if (tableBtnCocoEvent != null) tableBtnCocoEvent(this, new tableBtnCocoEventArgs()); };
            m_aEventBtn[2].Click += (s, e) => { if (tableBtnLongCocoEvent != null) tableBtnLongCocoEvent(this, new tableBtnLongCocoEventArgs()); };
            m_aEventBtn[3].Click += (s, e) => { if (tableBtnPulseBlueEvent != null) tableBtnPulseBlueEvent(this, new tableBtnPulseBlueEventArgs()); };
            m_aEventBtn[4].Click += (s, e) => { if (tableBtnPulseRedEvent != null) tableBtnPulseRedEvent(this, new tableBtnPulseRedEventArgs()); };
            m_aEventBtn[5].Click += (s, e) => { if (tableBtnLongOpenEvent != null) tableBtnLongOpenEvent(this, new tableBtnLongOpenEventArgs()); };
            m_aEventBtn[6].Click += (s, e) => { if (tableBtnTimeOutEvent != null) tableBtnTimeOutEvent(this, new tableBtnTimeOutEventArgs()); };

            // Timer values in seconds, shown as the timer handlers read them back ("Off" or a number).
            FillTimes(MyoUmschaltZeit, false, 0.1, 1.0, 0.05);
            FillTimes(NeutralUmschaltZeit, true, 0.5, 10.0, 0.5);
            FillTimes(AufUmschaltZeit, true, 0.5, 10.0, 0.5);
            FillTimes(RueckUmschaltZeit, true, 0.5, 10.0, 0.5);
            string[] captions = { "Myo", "Neutral", "Long open", "Switch back" };
            DomainUpDown[] timers = { MyoUmschaltZeit, NeutralUmschaltZeit, AufUmschaltZeit, RueckUmschaltZeit };
            for (int i = 0; i < timers.Length; i++)
            {
                // Timers fill grid rows 9 to 12 (y 216 to 288), leaving row 8 empty below the
                // matrix.
                int y = (9 + i) * RowHeight;
                Controls.Add(new Label { Text = captions[i], Bounds = new Rectangle(0, y + 3, FirstColWidth - 2, RowHeight - 4) });
                timers[i].Bounds = new Rectangle(FirstColWidth, y, 2 * ColWidth - 2, RowHeight - 2);
                // ReadOnly keeps the user to the listed values chosen with the arrows; no free
                // text can be typed.
                timers[i].ReadOnly = true;
                Controls.Add(timers[i]);
            }
            // Width 90 + 2 × 60 = 210 and height 13 rows = 312, covering the header, seven events,
            // the gap and four timers.
            Size = new Size(FirstColWidth + 2 * ColWidth, 13 * RowHeight);
            ShowSelection();
        }

        /// <summary>
        /// Adds "Off" first when bOff is set, then every value from from to to in steps of step,
        /// formatted with two decimals in the current culture, and selects the first item. Half a
        /// step is added to the end so a value landing just over to through floating-point rounding
        /// is still included: 0.1 to 1.0 by 0.05 gives 19 items, and 0.5 to 10.0 by 0.5 with Off
        /// gives 21.
        /// </summary>
        public static void FillTimes(DomainUpDown timer, bool bOff, double from, double to, double step)
        {
            if (bOff) timer.Items.Add("Off");
            for (double d = from; d <= to + step / 2; d += step)
                timer.Items.Add(d.ToString("F2", CultureInfo.CurrentCulture));
            timer.SelectedIndex = 0;
        }

        public void SetMatrixStateToGUIMatrix(byte nState, bool bReceived)
        {
            // nState is a byte, so below 2 means 0 (A) or 1 (B); 2 and above become -1 and no
            // column is drawn.
            m_nState = nState < 2 ? nState : -1;
            m_bReceived = bReceived;
            ShowSelection();
        }

        public void SetGUIEventToGUIMatrix(byte nEvent)
        {
            // The check uses _nEvents, while the buttons, cells and ShowSelection's loop are fixed
            // at seven rows; 0 or 8 is ignored and the previous event stays shown.
            if (nEvent < 1 || nEvent > _nEvents) return;
            m_nEvent = nEvent;
            ShowSelection();
        }

        /// <summary>Colours the state's column button, the event's row button and the cell where they meet.</summary>
        private void ShowSelection()
        {
            // Received selections are drawn dark orange, requested ones navajo white.
            Color state = m_bReceived ? s_clrConfirmed : s_clrRequested;
            for (int col = 0; col < 2; col++)
            {
                // ResetBackColor returns the other button to its default colour rather than to a
                // fixed one.
                if (col == m_nState) m_aColBtn[col].BackColor = state;
                else m_aColBtn[col].ResetBackColor();
            }
            for (int row = 0; row < 7; row++)
            {
                bool bEvent = row + 1 == m_nEvent;
                if (bEvent) m_aEventBtn[row].BackColor = Color.LightSkyBlue;
                else m_aEventBtn[row].ResetBackColor();
                // Only the cell where the event row meets the state column gets the state colour:
                // state 1 received with event 3 colours button B and cell [2, 1] dark orange and
                // the Long CoCo button light blue.
                for (int col = 0; col < 2; col++)
                    m_aCell[row, col].BackColor = bEvent && col == m_nState ? state : SystemColors.Window;
            }
        }
    }
}
