/*
 * Counts running processes by name, optionally keeping only those whose owner's Windows SID
 * matches, and detects a single-instance flag on the command line. The per-user count asks WMI for
 * each process's owner SID through ProcessOwnerSID; CurrentUserSID supplies the SID of the current
 * user for that comparison. StrEqualityComparer gives case-insensitive ordinal string equality and
 * is used by RalleRexUtils.CommandLineContains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Security.Principal;

namespace RalleRex
{
    public class OBProcess
    {
        /// <summary>
        /// Counts the number of processes on the machine with the specified name.
        /// </summary>
        public static int ProcessCount(string processName)
        {
            int count = 0;
            if (!string.IsNullOrEmpty(processName))
            {
                // Process names are given without the ".exe" extension, and the count includes the
                // calling process when it has the same name.
                Process[] processes = Process.GetProcessesByName(processName);
                if (processes != null)
                {
                    count = processes.Length;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts the number of processes on the machine with the specified name.
        /// </summary>
        public static int ProcessCount(string processName, string SID)
        {
            int count = 0;
            if (!string.IsNullOrEmpty(processName))
            {
                Process[] processes = Process.GetProcessesByName(processName);
                if (processes != null)
                {
                    foreach (Process pro in processes)
                    {
                        // Each process costs a separate WMI query, so this overload is slower than
                        // the name-only count.
                        if (ProcessOwnerSID(pro.Id, SID))
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        public static bool SingleInstance(string[] args)
        {
            bool returnValue = false;
            if (args != null)
            {
                foreach (string arg in args)
                {
                    // Each argument is trimmed and compared ignoring case, so " -oneinstanceonly"
                    // also matches.
                    if (string.Compare(arg.Trim(), "-OneInstanceOnly", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            return returnValue;
        }

        public static bool ProcessOwnerSID(int processID, string SID)
        {
            bool singleUserInstance = false;
            if (!string.IsNullOrEmpty(SID))
            {
                // Queries WMI's Win32_Process class for the single process with this ID; an empty
                // SID skips the query and returns false.
                ManagementObjectSearcher processList = new ManagementObjectSearcher("Select * from Win32_Process Where ProcessID = '" + processID + "'");
                int iFoundCount = processList.Get().Count;
                if (processList.Get().Count > 0)
                {
                    foreach (ManagementObject pro in processList.Get())
                    {
                        // Obtain the owner of the process
                        string[] ownerArgs = new string[2];
                        // GetOwner fills the array with the owner's user name and domain.
                        pro.InvokeMethod("GetOwner", ownerArgs);

                        string userName = ownerArgs[0];
                        string procName = (string)pro["Name"];

                        string[] sidArgs = new string[1];
                        // GetOwnerSid fills the first array slot with the owner's SID as a string.
                        pro.InvokeMethod("GetOwnerSid", sidArgs);

                        string ownerSID = sidArgs[0];
                        // Cutting the owner SID to the length of the given SID turns the test into
                        // a prefix match; for example, a given SID of "S-1-5-21" matches an owner
                        // SID of "S-1-5-21-100-200".
                        if (ownerSID != null && ownerSID.Length > SID.Length)
                        {
                            ownerSID = ownerSID.Substring(0, SID.Length);
                        }
                        // Compared ignoring case; a null owner SID never equals a non-empty SID,
                        // so such processes are not counted.
                        if (string.Compare(ownerSID, SID, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            singleUserInstance = true;
                            break;
                        }
                    }
                }
            }

            return singleUserInstance;
        }

        public static string CurrentUserSID()
        {
            // Returns the SID string of the account the current thread or process runs as, in a
            // form ProcessCount(string, string) can compare against.
            return WindowsIdentity.GetCurrent().User.Value;
        }
    }

    public class StrEqualityComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            bool returnVal = false;
            if (string.Compare(x, y, StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnVal = true;
            }
            return returnVal;
        }

        public int GetHashCode(string obj)
        {
            // Hashing with the same case-insensitive comparer keeps the hash codes of "ABC" and
            // "abc" equal, which hash-based collections need when they use this comparer's Equals.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
        }
    }
}
