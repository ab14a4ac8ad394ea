/*
 * Reports which of a fixed set of applications are installed at versions no longer supported, by
 * looking up each one's uninstall registration in the local machine registry.
 * DetectUnsupportedApps runs every check, and each check probes both the native and the 32-bit
 * (Wow6432Node) Uninstall keys. Whenever the recorded version matches, a description and GUID are
 * appended to two shared lists. Errors are logged and whatever was found so far is returned. A
 * separate helper can write both lists into a registry key, creating the key path on demand.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Detects apps which are no longer supported
    /// </summary>
    public static class UnsupportedAppDetection
    {
        /// <summary>
        /// Detects apps which are no longer supported
        /// Checks all possible installers and their versions
        /// </summary>
        /// <returns>A list of unsupported app descriptions</returns>
        public static IList<string> DetectUnsupportedApps()
        {
            // The GUID list is filled alongside the description list, in the same order, by
            // CheckAppInstalledUnderKey.
            IList<Guid> unsupportedAppGuids = new List<Guid>();
            IList<string> unsupportedApps = new List<string>();

            try
            {
                bool bTotalAppCheck = false;
                string sAppendStr = "";

                // Check all unsupported installers
                if (bTotalAppCheck |
                    CheckApplicationInstalled(new Guid("{1F863405-2CE5-426F-B154-44D5A57DF129}"), 1, 4, "ElbowSoft 1.4", unsupportedApps, unsupportedAppGuids) |
                    CheckApplicationInstalled(new Guid("{4D0E8CFD-AF05-4478-911F-CD3C95911526}"), 2, 4, "C-Soft 2.4", unsupportedApps, unsupportedAppGuids) |
                    CheckApplicationInstalled(new Guid("{E4050729-E710-4793-A50E-D83C9DD7C52C}"), 2, 2, "C-Soft 2.2", unsupportedApps, unsupportedAppGuids) |
                    CheckApplicationInstalled(new Guid("{346B7A89-F7F0-4AB2-ADE4-356B26B7E27B}"), 2, 0, "C-Soft 2.0", unsupportedApps, unsupportedAppGuids) |
                    CheckApplicationInstalled(new Guid("{F1D99778-54AD-42DB-A902-5D79938BD7D2}"), 1, 0, "PAULA/TED/MovoPAULA 1.0", unsupportedApps, unsupportedAppGuids) |
                    CheckApplicationInstalled(new Guid("{910F8074-2AB0-4EC8-A3F8-07E3B365047B}"), 8, 0, "TF Design 8.0", unsupportedApps, unsupportedAppGuids) |
                    CheckApplicationInstalled(new Guid("{43B7374A-33CD-464E-829F-BD3451EF2048}"), 8, 10, "TF Design 8.10", unsupportedApps, unsupportedAppGuids) |
                    CheckApplicationInstalled(new Guid("{4DB9F5C7-6F52-4C54-82AC-7921C4E15946}"), 5, 0, "TT Design 5.0", unsupportedApps, unsupportedAppGuids) |
                    CheckApplicationInstalled(new Guid("{76CF0D03-5723-4B56-BBF5-2953524C5773}"), 5, 10, "TT Design 5.10", unsupportedApps, unsupportedAppGuids))
                {
                    // Puts each description on its own tab-indented line; for two matches A and B
                    // the result is a newline followed by tab A, newline, tab B.
                    string appDescriptions = string.Join(Environment.NewLine + "\t", unsupportedApps);
                    appDescriptions = "\t" + appDescriptions;
                    sAppendStr = sAppendStr + Environment.NewLine + appDescriptions;
                    sAppendStr = sAppendStr + Environment.NewLine + Environment.NewLine + "Please go to www.evvodor.com/support to check for updated versions of these applications";
                    sAppendStr = sAppendStr + Environment.NewLine + Environment.NewLine + "If you continue, you will not be able to use the above applications until they are updated.";
                }
            }
            catch (Exception ex)
            {
                // Any exception from a registry read, including an invalid cast of a version
                // value, ends up here; entries found before it stay in the list.
                OBLogger.WriteOBLog("Unsupported Apps Detection Error", "Error occurred trying to detect unsupported apps: " + ex.ToString(), 2);
            }

            // An empty list means no listed application was found or the check failed before the
            // first match.
            return unsupportedApps;
        }

        private static void StoreAppsDetectedFlag(IList<Guid> unsupportedAppGuids, IList<string> unsupportedApps)
        {
            // Both lists are flattened to single " / "-separated strings; empty lists produce
            // empty strings, which are still written.
            string guidList = string.Join(" / ", unsupportedAppGuids);
            string descrList = string.Join(" / ", unsupportedApps);

            try
            {
                // Open registry key: HKEY_LOCAL_MACHINE\SOFTWARE\EvvoDor\UnsupportedApps
                var unsupportedAppsKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\EvvoDor\UnsupportedApps", true);
                // When the key is missing, each level of the path is opened or created in turn; if
                // a parent cannot be opened for writing, the key stays null and nothing is stored.
                if (unsupportedAppsKey == null)
                {
                    var newKeyParent = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\EvvoDor", true);
                    if (newKeyParent == null)
                    {
                        var newKeyParent2 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true);
                        if (newKeyParent2 != null)
                        {
                            newKeyParent = newKeyParent2.CreateSubKey("EvvoDor");
                        }
                    }

                    if (newKeyParent != null)
                    {
                        unsupportedAppsKey = newKeyParent.CreateSubKey("UnsupportedApps");
                    }
                }

                if (unsupportedAppsKey != null)
                {
                    unsupportedAppsKey.SetValue("UnsupportedAppGuids", guidList);
                    unsupportedAppsKey.SetValue("UnsupportedAppDescriptions", descrList);
                }
            }
            catch (Exception ex)
            {
                // Errors such as lacking write access to HKEY_LOCAL_MACHINE are logged rather than
                // thrown.
                OBLogger.WriteOBLog("Unsupported Apps Detection Error", "Error occurred trying to write detected apps to registry: " + ex.ToString(), 2);
            }
        }

        private static bool CheckApplicationInstalled(Guid installerGUID, int majorVersion, int minorVersion, string appDescription, IList<string> unsupportedApps, IList<Guid> unsupportedAppsGuids)
        {
            // Guid.ToString() yields the form without braces, so they are added to match the
            // Uninstall subkey name.
            var installerKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + installerGUID + @"}", false);

            bool bResult = false, bResult2 = false;
            bResult = CheckAppInstalledUnderKey(installerGUID, installerKey, majorVersion, minorVersion, appDescription, unsupportedApps, unsupportedAppsGuids);

            // On 64-bit Windows, 32-bit installers register under Wow6432Node, so both views are
            // checked; if both match, the description and GUID are added twice.
            installerKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{" + installerGUID + @"}", false);

            bResult2 = CheckAppInstalledUnderKey(installerGUID, installerKey, majorVersion, minorVersion, appDescription, unsupportedApps, unsupportedAppsGuids);

            return bResult || bResult2;
        }



        private static bool CheckAppInstalledUnderKey(Guid installerGUID, RegistryKey installerKey, int majorVersion, int minorVersion, string appDescription, IList<string> unsupportedApps, IList<Guid> unsupportedAppsGuids)
        {
            bool retVal = false;
            if (installerKey != null)
            {
                // The expected version is the default, so a key lacking VersionMajor or
                // VersionMinor counts as a match on that part; a value stored as something other
                // than an integer makes the cast throw.
                int installerMajorVersion = (int)installerKey.GetValue("VersionMajor", majorVersion);
                int installerMinorVersion = (int)installerKey.GetValue("VersionMinor", minorVersion);
                // Only an exact pair matches: a key recording 2.3 does not match an entry listed
                // as 2.4.
                if (installerMajorVersion == majorVersion && installerMinorVersion == minorVersion)
                {
                    retVal = true;
                    unsupportedApps.Add(appDescription);
                    unsupportedAppsGuids.Add(installerGUID);
                }
            }
            return retVal;
        }
    }
}
