using System.Collections.Generic;
using System.Text;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Internally used to control subsequent function calls to the blutooth dongle.
    /// </summary>
    internal class DongleCmd
    {
        
        /// <summary>Holds feedback strings receivded from the dongle.</summary>
        public class DongleFeedbackBuffer
        {
            string[] tmp;
            /// <summary>Holds string feedback from the dongle.</summary>
            public string[] Tmp { get { return tmp; } set { tmp = value; } }            
            /// <summary>Keeps array of feedback strings.</summary>
            /// <param name="data">Bytes that need to be stored temporarily.</param>
            public void StoreTemp(byte[] data)
            {
                // Replaces any earlier feedback; only the latest received line is kept.
                tmp = ConvertToStringArr(data);
            }
            /// <summary>
            /// Convert bytes to a string.
            /// Split string.
            /// </summary>
            /// <param name="data">Bytes that need to be converted.</param>
            /// <returns>Array of feedback strings.</returns>
            private string[] ConvertToStringArr(byte[] data)
            {
                // Splits on single spaces, so double spaces inside a reply yield empty items that
                // count in comparisons. Example: "READY.\r\n" trims to one item "READY.".
                return System.Text.Encoding.ASCII.GetString(data).Trim().Split(' ');
            }
        }
        
        /// <summary>Status of the current command.</summary>
        public DongleCmdStatus Status;
        /// <summary>Last issued command.</summary>
        public DongleCommand LastCmd;
        /// <summary>Feedback structur for consecutive processing of responses.</summary>
        public DongleFeedbackBuffer Feedback;
        /// <summary>State machine variable for sequential processing.</summary>
        public int ProcessingState;
        /// <summary>Counter for sequential processing.</summary>
        public int TmpCnt1;
        /// <summary>Counter for sequential processing.</summary>
        public int TmpCnt2;
        /// <summary>Selected bluetooth device.</summary>
        public BluetoothDevice SelectedDevice;
        /// <summary>List of detected devices.</summary>
        public List<BluetoothDevice> BluetoothDevices;
        /// <summary>List of detected bluetooth addresses.</summary>
        public List<string> BluetoothAddrs;
        /// <summary>Number of addresses processed from BluetoothAddrs.</summary>
        public int AddressesProcessed;
        /// <summary>Consecutive timeouts in TimeoutState.</summary>
        public int TimeoutCnt;
        /// <summary>State in which the timeouts were counted.</summary>
        public ConnectionState TimeoutState;
        /// <summary>Times the same command was sent again in a row.</summary>
        public int CmdRepeatCnt;

        /// <summary>Timer for command timeout.</summary>
        public System.Windows.Forms.Timer dongleCmdTimer;
        /// <summary>Event fires when dongleCmdTimer times out.</summary>
        public event System.EventHandler CmdTimeoutTick
        {
            // Subscribers attach straight to the timer, so handlers run on the UI thread of the
            // Windows Forms message loop.
            add { dongleCmdTimer.Tick += value; }
            remove { dongleCmdTimer.Tick -= value; }
        }      
      
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="lastCmd">Dongle default command.</param>
        /// <param name="status">Dongle command status.</param>
        public DongleCmd(DongleCommand lastCmd, DongleCmdStatus status)
        {
            Status = status;
            LastCmd = lastCmd;
            Feedback = new DongleFeedbackBuffer();
            BluetoothDevices = new List<BluetoothDevice>();
            BluetoothAddrs = new List<string>();
            // The timer is created disabled; it only ticks after SetCmdTimeout.
            dongleCmdTimer = new System.Windows.Forms.Timer();
        }

        /// <summary>
        /// Echo of last command received?
        /// </summary>
        /// <returns>True if valid echo received from dongle.</returns>
        public bool CheckCmdEcho()
        {
            bool retVal = false;
            // The echo must match the command word for word and in item count.
            string[] cmdLen = LastCmd.Cmd.Split(' ');
            string[] inLen = Feedback.Tmp;

            if (CompareFeedbackStrings(cmdLen, inLen) == true)
            {
                Status = DongleCmdStatus.CmdEchoReceived;
                retVal = true;
            }
            else
            {
                retVal = false;
            }
            
            // Feedback is consumed here whether or not the echo matched, so the next check needs a
            // new line.
            Feedback.Tmp = null;
            
            return retVal;
        }

        /// <summary>
        /// Last dongle command accepted?
        /// </summary>
        /// <returns>True if valid command received.</returns>
        public bool CheckCmdAccepted()
        {
            bool retVal = false;
            // check command acceptance
            if (LastCmd.CmdAccepted != "")
            {
                string[] cmdAcceptedLen = LastCmd.CmdAccepted.Split(' ');
                string[] inLen = Feedback.Tmp;

                if (CompareFeedbackStrings(cmdAcceptedLen, inLen) == true)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }

                // Feedback is cleared only on this branch; the empty-CmdAccepted branch leaves it
                // for a following CheckFeedback.
                Feedback.Tmp = null;
            }
            // if an empty string is assigned to CmdAccepted,
            // every response is valid except SYNTAX ERROR.
            else
            {
                retVal = true;
                // Feedback.Tmp must be set here, or the loop throws on null.
                foreach (string s in Feedback.Tmp)
                {
                    // Any item containing "SYNTAX" marks the reply as rejected.
                    if (s.IndexOf("SYNTAX") != -1)
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            if (retVal == true)
            {
                Status = DongleCmdStatus.CmdAccepted;
            }
            else
            {
                Status = DongleCmdStatus.SyntaxError;
            }

            return retVal;
        }

        /// <summary>
        /// Feedback of last command received?
        /// </summary>
        /// <param name="expectedFeedback">Expected feedback of last command.</param>
        /// <returns>True if valid feedback received from dongle.</returns>
        public bool CheckFeedback(string expectedFeedback)
        {
            expectedFeedback = expectedFeedback.Trim();
            string[] expFb = expectedFeedback.Split(' ');
            // Requires equal item counts; Feedback.Tmp must not be null.
            return CompareFeedbackStrings(Feedback.Tmp, expFb);
        }

        /// <summary>
        /// Feedback of last command received?
        /// </summary>
        /// <returns>True if valid feedback received from dongle.</returns>
        public bool CheckFeedback()
        {
            // ExpectedFb is not trimmed here, unlike the string overloads.
            string[] cmdLen = LastCmd.ExpectedFb.Split(' ');
            return CompareFeedbackStrings(Feedback.Tmp, cmdLen);
        }

        /// <summary>
        /// Feedback of last command received?
        /// </summary>
        /// <param name="expectedFeedback">Expected feedback of last command.</param>
        /// <param name="numItems">Number of strings which must be equal.</param>
        /// <returns>True if valid feedback received from dongle.</returns>
        public bool CheckFeedback(string expectedFeedback, int numItems)
        {
            expectedFeedback = expectedFeedback.Trim();
            string[] expFb = expectedFeedback.Split(' ');
            // Only the first numItems items must match; extra trailing items are ignored.
            return CompareFeedbackStrings(Feedback.Tmp, expFb, numItems);
        }

        /// <summary>
        /// SetControl feedback of last command received?
        /// </summary>
        /// <param name="expectedFeedback">Expected feedback of last command.</param>        
        /// <returns>True if valid feedback received from dongle.</returns>
        public bool CheckFeedbackSetControlConfig(string expectedFeedback)
        {
            bool retVal = false;
            // A five-item reply is compared in full; any other length is accepted without
            // comparison.
            if (Feedback.Tmp.Length == 5)
            {
                retVal = CheckFeedback(expectedFeedback, 5);
            }
            else
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Compares whole feedback string.
        /// </summary>
        /// <param name="expectedStr">Expected feedback.</param>
        /// <returns>True if valid feedback received from dongle.</returns>
        public bool CheckFeedbackFullString(string expectedStr)
        {
            string fb = "";
            bool retVal;

            foreach (string s in Feedback.Tmp)
            {
                // Items are joined without spaces, so expectedStr must be written without spaces
                // to match across items.
                fb += s;
            }

            // Ordinal-sensitive substring search: "READY." matches inside a longer reply.
            if (fb.IndexOf(expectedStr) != -1)
            {
                retVal = true;
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Resets command variables.
        /// </summary>
        public void Reset()
        {
            Status = DongleCmdStatus.None;
            // Clearing feedback and stopping the timer keeps a stale reply or late tick from
            // acting on the next command.
            Feedback.Tmp = null;
            ProcessingState = 0;
            TmpCnt1 = 0;
            TmpCnt2 = 0;
            ClearCmdTimeout();
        }

        /// <summary>Sets timeout for dongle communication.</summary>
        /// <param name="timeout">Timeout in milliseconds.</param>
        public void SetCmdTimeout(int timeout)
        {
            // Disabling first restarts the countdown, so each call gives a full fresh interval.
            dongleCmdTimer.Enabled = false;
            // Interval must be greater than zero, or the timer throws.
            dongleCmdTimer.Interval = timeout;
            dongleCmdTimer.Enabled = true;
        }

        /// <summary>Clears dongle communication timeout.</summary>
        public void ClearCmdTimeout()
        {
            dongleCmdTimer.Enabled = false;
        }

        /// <summary>Prepares lists for inquiry.</summary>
        public void PrepareInquiry()
        {
            // Clears earlier inquiry results so addresses from a previous scan are not reused.
            SelectedDevice = null;
            BluetoothDevices.Clear();
            BluetoothAddrs.Clear();
            AddressesProcessed = 0;
        }

        /// <summary>
        /// Compares two dongle feedback strings.
        /// </summary>
        /// <param name="s1">Feedback string 1.</param>
        /// <param name="s2">Feedback string 2.</param>
        /// <returns>True if strings are equal.</returns>
        bool CompareFeedbackStrings(string[] s1, string[] s2)
        {
            return CompareFeedbackStrings(s1, s2, 0);
        }

        /// <summary>
        /// Compares two dongle feedback strings.
        /// </summary>        
        /// <param name="s1">Feedback string 1.</param>
        /// <param name="s2">Feedback string 2.</param>        
        /// <param name="numItems">Number of strings which must be equal.</param>
        /// <returns>True if strings are equal.</returns>
        bool CompareFeedbackStrings(string[] s1, string[] s2, int numItems)
        {
            bool retVal = true;

            // Zero means compare all items, and both arrays must then have the same length.
            if (numItems == 0)
            {
                if (s1.Length != s2.Length)
                {
                    retVal = false;
                }
                else
                {
                    numItems = s1.Length;
                }
            }
            else if ((s1.Length < numItems) || (s2.Length < numItems))
            {
                retVal = false;
            }

            if (retVal == true)
            {
                for (int i = 0; i < numItems; ++i)
                {
                    if (s1[i] != s2[i])
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return retVal;
        }
    }
}
