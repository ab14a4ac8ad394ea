/*
 * Provides busy-wait helpers that spin on the clock until a number of milliseconds has passed,
 * optionally pumping Windows Forms messages, plus a helper that builds a millisecond timestamp,
 * writes it to the shared standard log and returns it.
 */
using System;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.MelriRex.Common
{
    public class Misc
    {
        public static void Wait(int waitTime, bool blocking)
        {
            DateTime stop = DateTime.Now;
            DateTime finish = stop.AddMilliseconds(waitTime);

            while (DateTime.Now < finish)
            {
                // Pumping keeps the UI and its timers, including the log flush timer, running
                // during the wait.
                if (blocking == false)
                {
                    Application.DoEvents();
                }
            }
        }

        public static void WaitNonBlocking(int waitTime)
        {
            Wait(waitTime, false);
        }

        public static void WaitBlocking(int waitTime)
        {
            Wait(waitTime, true);
        }

        public static String TimeStamp(String text)
        {
            DateTime now = DateTime.Now;
            String logString = now.ToString("T") + ":" + now.Millisecond.ToString("d3") + " - " + text;
            StdLogFile.LogFile.Log(logString);
            return logString;
        }
    }
}
