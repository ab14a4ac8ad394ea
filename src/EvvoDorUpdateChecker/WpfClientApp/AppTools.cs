/*
 * Static helpers for the update checker client: they decide from a stored date and a schedule name
 * whether an update check is due, read a log level from a command-line argument, and load
 * translations and text files kept beside the executing assembly. GetTranslation accepts the null
 * that InitializeTranslations returns when the data file is missing, and then falls back to the
 * default text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace WpfClientApp
{
    /// <summary>
    /// tools
    /// </summary>
    internal class AppTools
    {
        /// <summary>
        /// Cache for ProductName; it is filled on the first read and reused after that.
        /// </summary>
        private static string productName;

        public static string ProductName
        {
            get
            {
                if (String.IsNullOrEmpty(productName))
                {
                    var thisAssembly = Assembly.GetExecutingAssembly();
                    // A full assembly name begins with the simple name followed by a comma and the
                    // version, culture and key parts, so the text before the first comma is the
                    // simple name.
                    var s = thisAssembly.FullName.IndexOf(',');
                    productName = thisAssembly.FullName.Substring(0, s);
                }

                return productName;
            }
        }

        /// <summary>
        /// hier wird überprüft, ob man nach Updates suchen soll. Bezogen auf Tage seit letzten Updatecheck.
        /// </summary>
        public static bool CheckForUpdates(string lastUsedDate, string checkForUpdates)
        {
            // A missing date or schedule means a check is due. Once both are present the result
            // starts as false, so an unparsable date or an unknown schedule name suppresses the
            // check.
            var result = true;
            
            if (!string.IsNullOrEmpty(lastUsedDate) && !string.IsNullOrEmpty(checkForUpdates))
            {
                result = false;
                DateTime ltd;

                if (DateTime.TryParse(lastUsedDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out ltd))
                {
                    // Only whole elapsed days count. For example, 10 days and 5 hours gives
                    // days.Days of 10, so WEEKLY (needs 8) and DAILY are due, but MONTHLY (needs
                    // 30) is not.
                    TimeSpan days = DateTime.Now - ltd;

                    switch (checkForUpdates.ToUpper())
                    {
                        case "WEEKLY":
                            if (days.Days >= 8) result = true;
                            break;

                        case "MONTHLY":
                            if (days.Days >= 30) result = true;
                            break;

                        case "DAILY":
                            if (days.Days >= 1) result = true;
                            break;

                        case "ALWAYS":
                            result = true;
                            break;
                    }
                }
            }
            return result;
        }

        public static int GetLogLevel(string arg)
        {
            int rv = OBLogger.LogSeverityLevel;

            char[] logIdentifiers = null;
            // The value may follow either '=' or ':', and only one of the two prefixes can match.
            if (arg.StartsWith("-log="))
            {
                logIdentifiers = new[] { '=' };
            }

            if (arg.StartsWith("-log:"))
            {
                logIdentifiers = new[] { ':' };
            }

            if (logIdentifiers != null)
            {
                // "-log=3" splits into "-log" and "3", giving 3. "-log=" or "-log=x" keeps the
                // current OBLogger level because the second part is missing or is not a number.
                string[] args = arg.Split(logIdentifiers, StringSplitOptions.RemoveEmptyEntries);
                int val;
                if (args.Length > 1 && Int32.TryParse(args[1], out val))
                    rv = val;
            }

            return rv;
        }

        public static string GetTranslation(Translations translations, int id, string defVal)
        {
            var translation = defVal;

            if (translations != null)
            {
                bool found;
                var txt = translations.GetTranslation(id, defVal, out found);
                if (found)
                    translation = txt;
            }
            return translation;
        }

        public static Translations InitializeTranslations()
        {
            Translations translations = null;
            // Returns null unless the translation data file exists in the executing assembly's
            // folder.
            var direc = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!String.IsNullOrEmpty(direc))
            {
                var fname = Path.Combine(direc, "MelmeNix.dat");
                if (File.Exists(fname))
                {
                    translations = new Translations(fname);
                    translations.CurrentLanguageISO = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
                    translations.CurrentLanguage = CurrentUiLanguage();
                }
            }
            return translations;
        }

        /// <summary>
        /// Lesen einer Datei
        /// </summary>
        public static string ReadFile(string filename)
        {
            
            // The name is resolved against the assembly's folder, and a missing file yields an
            // empty string.
            var fileName = FullFileName(filename);

            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                return File.ReadAllText(fileName);
            }

            return string.Empty;
        }

        private static string CurrentUiLanguage()
        {
            // Takes the first word of the UI culture's native name in lower case; a native name of
            // "Deutsch (Deutschland)" gives "deutsch". "english" is kept when the name has no
            // words.
            var currentLanguage = "english";
            var nativeName = CultureInfo.CurrentUICulture.NativeName;
            char[] spaceSep = { ' ' };
            var tokens = nativeName.Split(spaceSep, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length > 0)
                currentLanguage = tokens[0].ToLower(CultureInfo.InvariantCulture);
            return currentLanguage;
        }

        private static string FullFileName(string fileName)
        {
            // CodeBase is a URI, so it is turned into a local path before its directory is taken.
            // Null comes back when no directory can be derived.
            var direc = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            if (!String.IsNullOrEmpty(direc))
                return Path.Combine(direc, fileName);
            return null;
        }



    }
}
