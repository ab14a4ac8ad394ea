/*
 * Reads product details straight from HKEY_LOCAL_MACHINE; ClientInstallation uses it when its MSI
 * lookup finds no matching product, and for version data. DataStationUninstallRegistryKey picks
 * one Uninstall subkey by publisher and display name, and IntallationDetails turns that key into a
 * ProductInfo. DsVersion reads two values from the vendor key.
 */
using Microsoft.Win32;
using System;

namespace BrivoRix
{
    internal class RegistryTools
    {
        #region Constants

        private const string KEY_NAME = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string EVVODOR_KEY_NAME = @"SOFTWARE\EvvoDor";

        #endregion Constants

        /// <summary>
        /// Leaves both arguments unchanged when the key is missing; a value that is absent or not a
        /// string, such as a DWORD, becomes null.
        /// </summary>
        public void DsVersion(ref string dsVersion, ref string installCount)
        {
            using (var evvodorKey = Registry.LocalMachine.OpenSubKey(EVVODOR_KEY_NAME))
            {
                if (evvodorKey != null)
                {
                    dsVersion = evvodorKey.GetValue("DSVersion") as string;
                    installCount = evvodorKey.GetValue("InstallCount") as string;
                }
            }
        }

        /// <summary>
        /// Returns the first subkey whose upper-cased Publisher contains both fixed words and whose
        /// upper-cased DisplayName contains both DATA and STATION, or null if none matches. Keys
        /// that do not match are closed, while the matching one stays open for the caller.
        /// </summary>
        public RegistryKey DataStationUninstallRegistryKey()
        {
            RegistryKey result = null;
            using (RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(KEY_NAME))
            {
                if (uninstallKey != null)
                {
                    var subkeyNames = uninstallKey.GetSubKeyNames();
                    foreach (var subkeyName in subkeyNames)
                    {
                        // OpenSubKey catches errors per key, so one unreadable subkey does not end
                        // the scan.
                        RegistryKey productKey = OpenSubKey(uninstallKey, subkeyName);
                        if (productKey != null)
                        {
                            // DoNotExpandEnvironmentNames returns expandable strings as stored,
                            // without resolving %VAR% parts.
                            var publisher = productKey.GetValue("Publisher", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames) as string;
                            if (!string.IsNullOrEmpty(publisher))
                            {
                                var p = publisher.ToUpper();
                                if (p.Contains("TALLEZO") && p.Contains("BOCK"))
                                {
                                    var displayName = productKey.GetValue("DisplayName") as string;
                                    if (!string.IsNullOrEmpty(displayName))
                                    {
                                        var d = displayName.ToUpper();
                                        if (d.Contains("DATA") && d.Contains("STATION"))
                                        {
                                            result = productKey;
                                            break;
                                        }
                                    }
                                }
                            }
                            productKey.Close();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Leaves pi null for a null key; missing or non-string values become null properties.
        /// </summary>
        public void IntallationDetails(RegistryKey registryKey, out ProductInfo pi)
        {
            pi = null;
            if (registryKey != null)
            {
                pi = new ProductInfo()
                {
                    ProductName = registryKey.GetValue("DisplayName") as string,
                    InstallDate = registryKey.GetValue("InstallDate") as string,
                    InstallLocation = registryKey.GetValue("InstallLocation") as string,
                    ProductVersion = registryKey.GetValue("DisplayVersion") as string,
                    Publisher = registryKey.GetValue("Publisher") as string,
                    ProductCode = ProductCode(registryKey)
                };
            }
        }

        /// <summary>
        /// Takes the text between the first '{' and the first '}' in the full key path; for example
        /// ...\Uninstall\{AB-12} gives "AB-12". Without a '{', startIndex is 0 and the result is
        /// empty, and a missing '}' or one before the '{' makes length negative, which also gives
        /// an empty result.
        /// </summary>
        private static string ProductCode(RegistryKey registryKey)
        {
            var name = registryKey.Name;
            var startIndex = name.IndexOf('{') + 1;
            var length = (name.IndexOf('}') - startIndex);
            if (startIndex <= 0 || length < 0)
            {
                return string.Empty;
            }
            return name.Substring(startIndex, length);
        }

        private RegistryKey OpenSubKey(RegistryKey registryKey, string subKeyName)
        {
            RegistryKey result = null;
            try
            {
                result = registryKey.OpenSubKey(subKeyName);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return result;
        }
    }
}
