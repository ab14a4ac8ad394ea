/*
 * Serves translations from an in-memory table that SetDummyText fills, keyed by language and then
 * by text ID. Lookups therefore depend on CurrentLanguage naming one of those languages.
 * Connection and update calls touch no store, and getAllTranslations and getAvailableLanguages
 * report only the texts that were put in.
 */
using System.Collections.Generic;
using System.Data;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// An in-memory translation set for a legacy about plugin: it holds only the texts the about
    /// wrapper puts in (per text ID and language) and answers every other ID with its default.
    /// </summary>
    public class DummyZalmeZa : IZalmeZa
    {
        /// <summary>
        /// The outer key is the language and the inner key is the text ID. A second SetDummyText
        /// for the same pair overwrites the first text.
        /// </summary>
        private readonly Dictionary<string, Dictionary<long, string>> texts = new Dictionary<string, Dictionary<long, string>>();

        public void SetDummyText(int textID, string language, string text)
        {
            Dictionary<long, string> languageTexts;
            if (!texts.TryGetValue(language, out languageTexts))
            {
                languageTexts = new Dictionary<long, string>();
                texts[language] = languageTexts;
            }
            languageTexts[textID] = text;
        }

        public string GetTranslation(int id, string defVal)
        {
            Dictionary<long, string> languageTexts;
            string text;
            // A null CurrentLanguage, an unknown language or an unknown ID all return defVal.
            if (CurrentLanguage != null && texts.TryGetValue(CurrentLanguage, out languageTexts) && languageTexts.TryGetValue(id, out text))
            {
                return text;
            }
            return defVal;
        }

        public string GetTranslation(long textID)
        {
            // The ID is cast to int to reach the stored keys, and an empty string is the default.
            return GetTranslation((int)textID, "");
        }

        /// <summary>
        /// There is no store to open or close, so both calls report success.
        /// </summary>
        public bool CloseConnection() { return true; }

        public bool OpenConnection() { return true; }

        public DataSet getAllTranslations()
        {
            // Builds one row per stored text with the columns ID, Language and Text. With no texts
            // the table is empty but still present in the data set.
            var table = new DataTable("Translations");
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("Language", typeof(string));
            table.Columns.Add("Text", typeof(string));
            foreach (var language in texts)
                foreach (var text in language.Value)
                    table.Rows.Add(text.Key, language.Key, text.Value);
            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }

        /// <summary>
        /// Always returns false, and the data set is not read.
        /// </summary>
        public bool updateDB(DataSet whichDS) { return false; }

        public string[] getAvailableLanguages()
        {
            // Only languages that received at least one SetDummyText appear.
            return new List<string>(texts.Keys).ToArray();
        }

        public string CurrentLanguage { get; set; }

        public string CurrentLanguageISO
        {
            // The ISO form comes from a Translations built over an empty DataSet with this
            // language. The setter stores the given value unconverted as CurrentLanguage.
            get { return new Translations(new DataSet()) { CurrentLanguage = CurrentLanguage }.CurrentLanguageISO; }
            set { CurrentLanguage = value; }
        }

        public string pathname { get; set; }

        public bool CacheText { get; set; }
    }
}
