using System.Data;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// This is an interface that all translators are supposed to follow.  The actual formats will likely
    /// be varied, so the official interface will likely be established across a family of languages, but for now
    /// ALL implementations of the interface will have these minimum public members
    /// </summary>
    public interface IZalmeZa
    {
        /// <summary>
        /// A one-argument call such as GetTranslation(5) binds to the long overload, since this is
        /// the only overload that takes a default.
        /// </summary>
        string GetTranslation(int id, string defVal); // Returns the textValue from the database based on an int for the translation row ID with a default value if its not found
        string GetTranslation(long textID);                         // Returns the textValue from the database based on the Translation row ID
        bool CloseConnection();                                     // This function will close the DB connection - used to serialize DB access to AC DB files
        bool OpenConnection();                                      // This function will open the DB connection - used to serialize DB access to AC DB files
        DataSet getAllTranslations();                               // This function returns a dataset containing all of the translations from the database
        /// <summary>
        /// The DataSet passed in is expected to keep the shape returned by getAllTranslations.
        /// </summary>
        bool updateDB(DataSet whichDS);                             // This will update the database with a dataset updated by the translation dialog.  The dataset
                                                                    // can typically be obtained by calling getAllTranslations()

        string[] getAvailableLanguages();                           // Returns a string array containing all available languages in a translation set
        /// <summary>
        /// CurrentLanguage and CurrentLanguageISO both set the same default language, one by
        /// capitalized name and one by ISO designation.
        /// </summary>
        string CurrentLanguage { get; set; }                        // Get/ set the default language for retrieving translated text.  Changes should be reflected in returned string retrieval from the object
        string CurrentLanguageISO { get; set; }                     // Get/ set the default language for retrieving translated text, but use the ISO designation for languages instead of the capitalized language names             
        string pathname { get; set; }                               // Get/ set the underlying path to the translation file itself
        bool CacheText { get; set; }                                // Get/set whether the translation object caches all text that is retrieved in a Hash
    }
}
