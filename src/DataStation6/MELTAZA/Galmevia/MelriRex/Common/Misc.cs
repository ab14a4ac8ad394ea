/*
 * Static helpers used across the program: timed waits that either spin or keep the message loop
 * running, a timestamp string that is also written to the shared standard log, a PIN code derived
 * from a Bluetooth device name, and a compatibility test on device names. The PIN and
 * compatibility helpers both look for the "[2]" or "[3]" markers in a name.
 */
using System;
using System.Windows.Forms;
using MELTAZA.Galmevia.MelriRex.Common;

namespace MELTAZA.Galmevia.MelriRex.Common
{
    public class Misc
    {
        public static void Wait(int waitTime, bool blocking)
        {
            DateTime Start = DateTime.Now;
            DateTime Stop = Start.AddMilliseconds(waitTime);
            // Busy-waits against the wall clock; with blocking false, window messages are pumped
            // on each pass, so UI events can run re-entrantly during the wait.
            while (DateTime.Now < Stop)
            {
                if (!blocking)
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
        public static string TimeStamp(string text)
        {
            DateTime time = DateTime.Now;
            string str = time.ToString("T") + ":" + time.Millisecond.ToString("d3") + " - " + text;
            // Writes through the shared standard log, creating it on first use.
            StdLogFile.LogFile.Log(str);
            return str;
        }

        public static string CalcIndividualPinCode(string btName, string defPinCode)
        {
            string retVal = defPinCode;
            // An empty default PIN is returned at once without looking at the name.
            if (defPinCode == ""){
                return defPinCode;
            }

            bool bIsTransponder = false;
            string serialNo = "";

            if (!string.IsNullOrEmpty(btName))
            {
                btName = btName.Trim();

                // Only names marked "[2]" or "[3]" are checked for a serial number; any other name
                // gets the default PIN.
                if (btName.Contains("[2]") || btName.Contains("[3]"))
                {
                    // damit auch Transponder mit dynamischer Länge funktionieren wird ab den
                    // letzten _ der vollständige serialNo bzw nach _SN gelesen
                   
                    int j = btName.LastIndexOf("_");
                    if (j != -1) {
                        // Example: "Box[2]_SN123456789" yields "123456789" after "_SN", and
                        // "Box[3]_123456789" yields the same after the last underscore.
                        if (btName.Substring(j).StartsWith("_SN")) { serialNo = btName.Substring(j + "_SN".Length); }
                        else { serialNo = btName.Substring(j + 1); }

                        // Only a nine-character serial number selects the calculated PIN.
                        if (serialNo.Length == 9) { bIsTransponder = true; }
                    }
                }
            }

            if (bIsTransponder)
            {
                try
                {
                    UInt16 byte0 = UInt16.Parse(serialNo.Substring(0, 4));
                    UInt16 byte1 = UInt16.Parse(serialNo.Substring(4, 2));
                    UInt16 byte2 = UInt16.Parse(serialNo.Substring(6, 3));
                    UInt16 pincode = 0;
                    UInt16 lastDigit = (UInt16)(byte2 % 10);
                    // Example for "123456789": byte0 1234, byte1 56, byte2 789, lastDigit 9; 86 +
                    // 12624 + 56 + 1234 = 14000, 14000 % 8765 = 5235, plus 1235 gives 6470. The
                    // modulo and offset keep the PIN within 1235 to 9999.
                    pincode = (UInt16)(((43 << (10 - lastDigit)) + (byte2 << 4) + byte1 + byte0) % 8765 + 1235);
                    retVal = pincode.ToString("D4");
                }
                catch (FormatException) { }
            }            
            // A non-numeric serial number is caught as a FormatException and the default PIN is
            // returned.
            return retVal;
        }

        public static bool CheckCompatibility(string deviceName)
        {
            bool compatibility = false;

            // Only the first "[" in the name is checked.
            int compatibilityIndex = deviceName.IndexOf("[");
            if (compatibilityIndex != -1)
            {
                if (deviceName.Length >= (compatibilityIndex + 3))
                {
                    string compatibilityStr = deviceName.Substring(compatibilityIndex, 3);
                    // Example: "Dev[3]" is compatible and "Dev[4]" is not; a name too short to
                    // hold three characters from "[" onwards is also not compatible.
                    if (compatibilityStr == "[2]" || compatibilityStr == "[3]")
                    {
                        compatibility = true;
                    }
                }
            }
            else
            {
                // A name without any bracket marker counts as compatible.
                compatibility = true;
            }

            return compatibility;
        }
    }
}
