/*
 * Supplies the list of UI language names, either as a fixed built-in list or as read from a text
 * database file next to the assembly that holds this class. The database route creates a new
 * Translations object on each call and stores it in a private static property.
 */
using System.Collections.Generic;
using System.IO;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;

namespace RalleRex
{
    public class LocalisationLanguages
    {
        protected static string TextDbPath
        {
            // Get the path to the Database
            get
            {
                // GetCallingAssembly inside the helper resolves the assembly that holds this
                // class. The path is returned only when the file exists; otherwise null.
                if (File.Exists(Path.Combine(RalleRexUtils.GetExecutingDirectoryForCurrentAssembly(), "DS6.dat")))
                {
                    return Path.Combine(RalleRexUtils.GetExecutingDirectoryForCurrentAssembly(), "DS6.dat");
                }
                return null;
            }
        }

        private static Translations Translations
        {
            get;
            set;
        }

        public static IList<string> GetLanguages(bool hardcoded)
        {
            if (hardcoded)
            {
                return GetHardCodedLanguages();
            }
            return GetSupportedLanguages();
        }

        private static IList<string> GetHardCodedLanguages()
        {
            List<string> langs = new List<string>();
            // Builds a new list on each call, so callers may change it freely.
            langs.Add("English");
            langs.Add("Deutsch");
            langs.Add("Francais");
            langs.Add("Español");

            return langs;
        }

        private static IList<string> GetSupportedLanguages()
        {
            // Replaces the stored Translations on each call; when the file is missing the path
            // handed over is null.
            Translations = new Translations(TextDbPath);
            IList<string> langs = new List<string>();

            // The names are copied into a new list, so the caller never holds the list returned by
            // Translations.
            IList<string> langList = Translations.GetAvailableLanguages();
            foreach (string language in langList)
            {
                langs.Add(language);
            }

            return langs;
        }
    }
}
