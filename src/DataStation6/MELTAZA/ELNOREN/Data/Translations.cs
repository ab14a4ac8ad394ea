/*
 * Looks up translated strings by numeric text ID and language column in a DataSet that is either
 * passed in directly or read from a DES-encrypted, binary-serialized file. The file is read lazily
 * on the first lookup and stored in a static dictionary keyed by upper-case file name, so
 * instances that open the same file name share one DataSet. A lookup returns the text, or the ID
 * prefixed with '?' (row or text missing) or '#' (database or column unreadable), and the
 * simplified overloads turn those markers into the caller's default text. Missing entries can be
 * appended to a log file while the static logging flag is on, and CurrentLanguageISO maps language
 * column names to two-letter codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    public class Translations : IDisposable
    {
        /// <summary>
        /// Static, so setting LogErrors on any instance changes it for all of them, and every
        /// constructor resets it to false.
        /// </summary>
        static private bool logging; // general logging flag		
        private DataSet translationSet;
        /// <summary>
        /// Set after the first translation error is written to OBLogger, so each instance reports
        /// only one there.
        /// </summary>
        private bool obLogOccurred;
        /// <summary>
        /// Shared by all instances and never cleared. Because the key is only the file name, two
        /// paths that end in the same name map to one entry.
        /// </summary>
        private static readonly Dictionary<string, DataSet> LoadedDataSets = new Dictionary<string, DataSet>();

        #region Constructor

        public Translations(string pathName)
            : this(pathName, "English")
        {
        }

        /// <summary>
        /// Uses the given DataSet with an empty Pathname, so nothing is read from a file.
        /// AddPrimaryKeyColumn is only run on file-loaded sets, so this table needs a primary key
        /// on TextID already for Rows.Find to work.
        /// </summary>
        public Translations(DataSet ds)
        {
            logging = false;
            Pathname = string.Empty;
            CurrentLanguage = "English";
            translationSet = ds;
        }

        /// <summary>
        /// Only checks that the file exists. The file is read on the first lookup.
        /// </summary>
        public Translations(string pathName, string initialLanguage)
        {
            logging = false;
            Pathname = pathName;
            CurrentLanguage = initialLanguage;

            if (!File.Exists(Pathname))
            {
                throw new FileNotFoundException("Text database '" + Pathname + "' not found", Pathname);
            }
        }

        #endregion

        #region File Handling

        /// <summary>
        /// Returns the cached DataSet for this file name, or reads and caches it. Returns null for
        /// an empty or missing path and for any failure while decrypting or deserializing.
        /// </summary>
        public DataSet OpenEncryptedXml()
        {
            if (string.IsNullOrEmpty(Pathname) || !File.Exists(Pathname))
            {
                return null;
            }

            var ds = GetDataSetFromList(Pathname);

            if (ds == null)
            {
                var fs = new FileStream(Pathname, FileMode.Open, FileAccess.Read);

                #region Perform the Read/Decrypt

                try
                {
                    // The file is decrypted with DES using a fixed key and IV, then a
                    // BinaryFormatter deserializes a DataSet from the decrypted stream.
                    var des = new DESCryptoServiceProvider
                    {
                        Key = Encoding.ASCII.GetBytes("CHANGEME"),
                        IV = Encoding.ASCII.GetBytes("CHANGEME")
                    };
                    var cs = new CryptoStream(fs, des.CreateDecryptor(), CryptoStreamMode.Read);
                    var bf = new BinaryFormatter(null, new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.File));
                    // The binder throws SerializationException for any type it does not allow, and
                    // the catch below turns that into a null result.
                    bf.Binder = new DataSetOnlyBinder();

                    using (var sr = new StreamReader(cs))
                    {
                        ds = (DataSet)bf.Deserialize(sr.BaseStream);
                        sr.Close();
                        // Only a successfully read set is cached, so a failed read is attempted
                        // again on the next call.
                        AddDatasetToList(Pathname, ds);
                    }
                    fs.Close();
                }
                catch (Exception) { return null; }
                #endregion
            }
            return ds;
        }
        #region Dataset storage/retrieval

        private static DataSet GetDataSetFromList(string pathName)
        {
            DataSet ds = null;
            if (!string.IsNullOrEmpty(pathName))
            {
                // Example: "C:\Data\text.dat" gives the key "TEXT.DAT".
                var fileName = Path.GetFileName(pathName).ToUpper(CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(fileName) && LoadedDataSets.ContainsKey(fileName))
                {
                    ds = LoadedDataSets[fileName];
                }
            }
            return ds;
        }

        private static void AddDatasetToList(string pathName, DataSet ds)
        {
            if (!string.IsNullOrEmpty(pathName))
            {
                var fileName = Path.GetFileName(pathName).ToUpper(CultureInfo.InvariantCulture);
                // The first set stored under a file name is kept, and later ones are not added.
                if (!string.IsNullOrEmpty(fileName) && !LoadedDataSets.ContainsKey(fileName))
                {
                    LoadedDataSets.Add(fileName, ds);
                }
            }
        }

        #endregion

        #endregion

        #region Get (simplified) Translation Methods      

        /// <summary>
        /// This just wraps up the GetTranslation() method, plugging in some defaults to save time.
        /// </summary>
        /// <param name="id">Text identifier to look up in the text database, and return if it's found.</param>
        /// <param name="defVal">Default value to return if no translation found.</param>
        /// <returns>The desired translated text, or the default value (with the error marker and ID if an error occurred).</returns>
        public string GetTranslation(int id, string defVal, out bool success)
        {
            // The ID is widened to long and looked up in CurrentLanguage before the result is
            // checked against the default.
            string retVal = GetTranslation((long)id, out success);
            return CheckTranslation(retVal, defVal);
        }

        /// <summary>
        /// This is the same as above, but you can specify the language to search for.
        /// </summary>
        /// <param name="id">The text ID to search on.</param>
        /// <param name="defVal">The default text.</param>
        /// <param name="language">The language to retrieve; empty for the current language.</param>
        /// <returns>The results of the text lookup, after checking them against the default text.</returns>
        public string GetTranslation(int id, string defVal, string language, out bool success)
        {
            // language must not be null. An empty string means the current language.
            if (language.Length == 0)
            {
                language = CurrentLanguage;
            }


            string retVal = GetTextTranslation(id, language, out success);
            return CheckTranslation(retVal, defVal);
        }

        /// <summary>
        /// Maps lookup markers to display text. With ID 42 and default "Save": "?42" gives "?42:
        /// Save" if LogErrors is on, otherwise "Save"; "#42" always gives "#42: Save"; any other
        /// text is returned as it is.
        /// </summary>
        private string CheckTranslation(string trans, string defVal)
        {
            string retVal = defVal;
            // Only the first character is tested. GetTextTranslation never returns an empty
            // string, so that character always exists.
            if (trans.IndexOf("?", 0, 1) == 0)
            {
                if (!this.obLogOccurred)
                {
                    OBLogger.WriteOBLog("Translation error", "Text ID " + trans + " ('" + defVal + "') missing from " + this.Pathname + " for language " + CurrentLanguage + ".  Further errors of this type will be suppressed.", 1);
                    this.obLogOccurred = true;
                }

                if (this.LogErrors)
                {
                    retVal = trans + ": " + defVal; // Getting the ID back should be helpfull here
                }
                else
                {
                    retVal = defVal; // Otherwise we don't want it
                }
            }
            else if (trans.IndexOf("#", 0, 1) == 0)
            {
                retVal = trans + ": " + defVal;
            }
            else
            {
                retVal = trans;
            }

            return retVal;
        }

        #endregion

        #region Get Translation Methods

        /// <summary>
        /// Returns a string of text from the text database corresponding to a translation parameter.
        /// </summary>
        /// <param name="textID">The ID of the string to search for.</param>
        /// <returns>The translated text corresponding to the ID and current language, or the ID prefixed with '?' or '#' if nothing was found.</returns>
        public string GetTranslation(long textID, out bool success)
        {
            return this.GetTextTranslation(textID, CurrentLanguage, out success);
        }

        /// <summary>
        /// Sets success to true only when a non-empty string is found in the given language column.
        /// </summary>
        private string GetTextTranslation(long textID, string language, out bool success)
        {
            success = false;

            // Lazy load on the first lookup. TextID is then made the primary key so that Rows.Find
            // can be used.
            if (this.translationSet == null)
            {
                this.translationSet = this.OpenEncryptedXml();

                if (this.translationSet != null)
                {
                    AddPrimaryKeyColumn(this.translationSet.Tables[0]);
                }
            }

            if (this.translationSet == null)
            {
                WriteErrorLog(textID);

                if (!this.obLogOccurred)
                {
                    OBLogger.WriteOBLog("Translation error", "Error reading from " + this.Pathname + " for language " + CurrentLanguage, 1);
                    obLogOccurred = true;
                }

                // Example: ID 42 gives "#42".
                return "#" + textID;
            }


            var dr = FindTranslationRow(this.translationSet.Tables[0], textID);
            if (dr == null)
            {
                WriteErrorLog(textID);
                return "?" + textID;
            }

            try
            {
                // The language names a column. An unknown column throws ArgumentException, which
                // the catch below turns into "#42".
                var colValue = dr[language];

                // A DBNull cell and an empty string are both treated as a missing translation,
                // giving "?42".
                if (colValue == null || colValue is DBNull)
                {
                    WriteErrorLog(textID);
                    return "?" + textID;
                }

                var retString = (string)colValue;

                if (retString.Length == 0)
                {
                    WriteErrorLog(textID);
                    return "?" + textID;
                }
                success = true;
                return retString;
            }
            catch (Exception)
            {
                WriteErrorLog(textID);

                if (!this.obLogOccurred)
                {
                    OBLogger.WriteOBLog("Translation error", "Error reading from " + Pathname + ".  Probably because language " + CurrentLanguage + " does not exist.", 1);
                    this.obLogOccurred = true;
                }

                return "#" + textID;
            }
        }

        /// <summary>
        /// Tries a primary-key lookup first. If that finds nothing, a Select with the filter
        /// "TextID=42" is run and its first match is used.
        /// </summary>
        private static DataRow FindTranslationRow(DataTable dt, long textId)
        {
            var row = dt.Rows.Find(textId);

            if (row == null) // Try a select to be sure
            {
                var rows = dt.Select("TextID=" + textId);
                if (rows.Length > 0)
                {
                    row = rows[0];
                }
            }
            return row;
        }

        private static void AddPrimaryKeyColumn(DataTable dt)
        {
            // Makes TextID the only primary key column of the table.
            var keys = new DataColumn[1];
            keys[0] = dt.Columns["TextID"];
            dt.PrimaryKey = keys;
        }

        #endregion


        #region Get/Set Available Languages

        /// <summary>
        /// Uses this instance's set, or loads it from the file without storing it in the field.
        /// Returns an empty array when nothing can be loaded.
        /// </summary>
        public string[] GetAvailableLanguages()
        {
            var ds = this.translationSet ?? OpenEncryptedXml();
            if (ds == null)
            {
                return new string[0];
            }
            // Every column except TextID, GlossaryID and GlossaryTextID (compared ignoring case)
            // is taken as a language, in the table's column order.
            return ds.Tables[0].Columns.Cast<DataColumn>()
                .Select(currentCol => new { currentCol, ColumnName = currentCol.ColumnName })
                .Where(q => String.Compare("textid", q.ColumnName, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                            String.Compare("glossaryid", q.ColumnName, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                            String.Compare("glossarytextid", q.ColumnName, StringComparison.InvariantCultureIgnoreCase) != 0)
                .Select(q => q.currentCol.ColumnName).ToArray();
        }

        /// <summary>
        /// Returns the first language column that the current culture's native name starts with,
        /// ignoring case, or an empty string if none does. Example: "Deutsch (Deutschland)" matches
        /// "Deutsch".
        /// </summary>
        public string GetDefaultLanguage()
        {
            string[] languages = GetAvailableLanguages();
            string defaultLang = CultureInfo.CurrentCulture.NativeName;
            foreach (string lang in languages)
            {
                if (defaultLang.StartsWith(lang, StringComparison.InvariantCultureIgnoreCase))
                {
                    return lang;
                }
            }
            return string.Empty;
        }
        #endregion


        public string Pathname
        {
            get;
            set;
        }

        public string CurrentLanguage
        {
            get;
            set;
        }


        public string CurrentLanguageISO
        {
            get
            {
                string iso = "";
                // The switch compares exactly and is case-sensitive, and any unmapped name gives
                // "en".
                switch (CurrentLanguage)
                {
                    case "Deutsch":
                        iso = "de";
                        break;
                    case "English":
                        iso = "en";
                        break;
                    case "Français":
                        iso = "fr";
                        break;
                    // Both Spanish columns map to "es". The setter maps "es" back to "Español"
                    // only, so "Español Latin America" does not survive a round trip.
                    case "Español":
                    case "Español Latin America":
                        iso = "es";
                        break;
                    case "Italiano":
                        iso = "it";
                        break;
                    case "Svenska":
                        iso = "sv";
                        break;
                    case "Nederlands":
                        iso = "nl";
                        break;
                    case "Türkçe":
                        iso = "tr";
                        break;
                    case "Português":
                        iso = "pt";
                        break;
                    case "Česky":
                        iso = "cs";
                        break;
                    case "Polski":
                        iso = "pl";
                        break;
                    case "Български език":
                        iso = "bg";
                        break;
                    case "Русский":
                        iso = "ru";
                        break;
                    case "中文":
                        iso = "zh";
                        break;
                    case "Dansk":
                        iso = "da";
                        break;
                    case "Romanesc":
                        iso = "ro";
                        break;
                    case "ไทย":
                        iso = "th";
                        break;
                    case "Hrvatski":
                        iso = "hr";
                        break;
                    case "日本語":
                        iso = "ja";
                        break;
                    default:
                        iso = "en";
                        break;
                }
                return iso;
            }
            set
            {
                // The code is lowercased first, so "DE" also selects "Deutsch". A null value
                // throws.
                switch (value.ToLower())
                {
                    case "de":
                        CurrentLanguage = "Deutsch";
                        break;
                    case "en":
                        CurrentLanguage = "English";
                        break;
                    case "fr":
                        CurrentLanguage = "Français";
                        break;
                    case "es":
                        CurrentLanguage = "Español";
                        break;
                    case "it":
                        CurrentLanguage = "Italiano";
                        break;
                    // "se" is accepted as well as "sv" for Svenska.
                    case "se":
                        CurrentLanguage = "Svenska";
                        break;
                    case "sv":
                        CurrentLanguage = "Svenska";
                        break;
                    case "nl":
                        CurrentLanguage = "Nederlands";
                        break;
                    case "tr":
                        CurrentLanguage = "Türkçe";
                        break;
                    case "pt":
                        CurrentLanguage = "Português";
                        break;
                    case "cs":
                        CurrentLanguage = "Česky";
                        break;
                    case "pl":
                        CurrentLanguage = "Polski";
                        break;
                    case "bg":
                        CurrentLanguage = "Български език";
                        break;
                    case "ru":
                        CurrentLanguage = "Русский";
                        break;
                    case "zh":
                        CurrentLanguage = "中文";
                        break;
                    case "da":
                        CurrentLanguage = "Dansk";
                        break;
                    case "ro":
                        CurrentLanguage = "Romanesc";
                        break;
                    case "th":
                        CurrentLanguage = "ไทย";
                        break;
                    case "hr":
                        CurrentLanguage = "Hrvatski";
                        break;
                    case "ja":
                        CurrentLanguage = "日本語";
                        break;
                    // Any code not listed switches the language to English.
                    default:
                        CurrentLanguage = "English";
                        break;
                }
            }


        }

        public bool LogErrors
        {
            get
            {
                return logging;
            }
            set
            {
                logging = value;
            }
        }

        /// <summary>
        /// Does nothing unless logging is on. Otherwise it appends one line made of the timestamp,
        /// the file name without extension, the current language and the ID, such as "... text
        /// English 42".
        /// </summary>
        private void WriteErrorLog(long textID)
        {
            if (!logging)
            {
                return;
            }

            // The log file goes in a fixed subfolder of the common application data folder.
            const string strFolder = @"EvvoDor\DataStation";
            string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), strFolder);
            const string strFile = "MissingTranslationsLog.txt";
            strPath = Path.Combine(strPath, strFile);

            // Opens in append mode, so the file grows across runs.
            StreamWriter sw = new StreamWriter(strPath, true);
            sw.WriteLine(DateTime.Now.ToString() + " " + Path.GetFileNameWithoutExtension(Pathname) + " " + CurrentLanguage + " " + textID);
            sw.Flush();
            sw.Close();
        }

        public void Dispose()
        {
            // Disposes the DataSet this instance holds and clears the field.
            if (this.translationSet != null)
            {
                this.translationSet.Dispose();
                this.translationSet = null;
            }
        }
    }

    /// <summary>
    /// Limits deserialization of the text database to types from the System.Data assembly, plus
    /// CultureInfo and Version.
    /// </summary>
    internal sealed class DataSetOnlyBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // throwOnError is false, so a name that cannot be resolved gives null, and null is
            // rejected below like any other type that is not allowed.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || (type.Assembly != typeof(DataSet).Assembly && type != typeof(CultureInfo) && type != typeof(Version)))
            {
                throw new SerializationException("Type not allowed in text database: " + typeName);
            }
            return type;
        }
    }
}
