using System;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Globalization;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The ZalmeZa class is intended to handle simple text translation queries, and to encapsulate the underlying
    /// translation data structure.  Initially it was designed to connect to a simple Microsoft Access database, allowing
    /// easy for development and debugging.  Later, it was decided to use an XML file encrypted with the DES algorithm
    /// This class is intended to encapsulate as much of that detail as possible.
    /// </summary>
    public class ZalmeZa : IZalmeZa, IDisposable
    {
        private static bool logging = false;
        private string dbPathName = null;
        private OleDbConnection connection = null;
        private string language = null;
        private Hashtable cachedText;
        private bool cacheText = false;
        private bool xmlData;
        private DataSet translationSet = null;


        /// <summary>
        /// Init the object to use a particular translation file with the default language (English)
        /// </summary>
        /// <param name="pathName">The full pathname of the translation file</param>
        public ZalmeZa(string pathName) : this( pathName, "English", false ) {}

        /// <summary>
        /// Init the object to use a particular translation file with the specified current language
        /// </summary>
        /// <param name="pathName">The full pathname of the translation file</param>
        /// <param name="initialLanguage">The current language</param>
        public ZalmeZa(string pathName, string initialLanguage) : this(pathName, initialLanguage, false) {}

        private bool obLogOccurred = false;         // This member variable serves to suppress the creation of more than one log entry

        /// <summary>
        /// Initialize the object to use the specified translation file and default language.  Sets up all of the
        /// static member variables so that the object is ready to immediately provide translations.
        /// </summary>
        /// <param name="pathName">Full path to the file containing the translation information</param>
        /// <param name="initialLanguage">The current language</param>
        /// <param name="xml">Boolean value indicating if the file format is XML or not</param>
        public ZalmeZa(string pathName, string initialLanguage, bool xml)
        {
            logging = false;                                    // Init this boolean here, in case the Settings file doesn't contain it

            cacheText = false; // This boolean determines if previously retrieved texts are cached.  Should not be necessary but not implemented yet.

            cachedText = new Hashtable();                       // Init to an empty Hashtable

            dbPathName = pathName;
            language = initialLanguage;

            if (!xml)
            {
                // Call init() to set up this object to use the JET database
                xmlData = false;
                init();
            }
            else
            {
                // Set up this object to use an Encrypted XML file
                xmlData = true;
                if (!File.Exists(dbPathName))
                {
                    throw new FileNotFoundException("Text database '" + dbPathName + "' not found", dbPathName);
                }
            }

            // Grab the core CommonSettings file for settings that are common to all software
            Tools.IApplicationSettings dport = new Tools.ApplicationSettings(System.Reflection.Assembly.GetEntryAssembly().GetName(), "CommonSettings.config");

            // Set whether or not to log errors based on the settings file
            if (dport.GetMachineSettingBoolean("TranslationErrorLogging", false))
            {
                logging = true;
            }
        }


        /// <summary>
        /// This method encapsulates the "connect to database" code
        /// </summary>
        private void init()
        {
            // Open the database connection
            if (File.Exists(dbPathName))
                connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPathName + ";Jet OLEDB:Database Password=CHANGEME;");
            else
                throw new FileNotFoundException("Text database '" + dbPathName + "' not found", dbPathName);
        }



        /// <summary>
        /// Performs a series of checks together to ensure that the database is in an open state, and it is
        /// only opened once.  Also, a boolean is returned indicating if the database connection is in a usable
        /// state.
        /// </summary>
        /// <returns>A boolean indicating whether the connection is open and usable</returns>
        public bool OpenConnection()
        {
            #region Documentation
            // Open the database where the text is stored
            #endregion

            bool weOpenedIt = false;

            if (connection != null)
            {
                if (!(connection.State == ConnectionState.Open))
                {
                    // There is an object, but its closed, we should open it temporarily
                    connection.Open();
                    if (connection.State == ConnectionState.Open) weOpenedIt = true;
                }
                else if (connection.State == ConnectionState.Open)
                {
                    // There is an object, and its already open
                    weOpenedIt = true;
                }
            }

            return weOpenedIt;
        }



        /// <summary>
        /// Performs a series of checks together to ensure that the database is in a closed state, and a
        /// boolean value is returned indicating if the connection was closed.
        /// </summary>
        /// <returns>A boolean containing the results of the operation</returns>
        public bool CloseConnection()
        {
            bool weOpenedIt = false;

            if (connection != null)
            {
                if (connection.State == ConnectionState.Open)
                {
                    // There is an object, and its open, so close it to make sure everything is cleaned up
                    connection.Close();
                    if (connection.State == ConnectionState.Closed) weOpenedIt = true;
                }
            }


            return weOpenedIt;
        }



        /// <summary>
        /// This method handles the task of loading the encrypted XML file that stores the translations.
        /// The encryption algorithm is simple DES with a hard-coded key.
        /// </summary>
        /// <returns>DataSet containing the translation information</returns>
        public DataSet openEncryptedXML()
        {
            #region Documentation
            //  Return the DataSet to which the caller should 
            //  assign the returned dataset.
            #endregion

            // Return nothing
            if (!File.Exists(dbPathName)) return null;

            DataSet tempDS;
            // Instantiate the file stream to read from for decryption
            FileStream fileStreamIn = new FileStream(dbPathName, FileMode.Open, FileAccess.Read);

            try
            {
                // Instantiate the DES crypto provider, give it the key
                DESCryptoServiceProvider cryptoProv = new DESCryptoServiceProvider();
                cryptoProv.Key = Encoding.ASCII.GetBytes("CHANGEME");
                cryptoProv.IV = Encoding.ASCII.GetBytes("CHANGEME");

                // Create the crypto stream object that will be passed to the binary formatter
                CryptoStream crpStream = new CryptoStream(fileStreamIn, cryptoProv.CreateDecryptor(), CryptoStreamMode.Read);

                // Make a new binary formatter
                BinaryFormatter formatter = new BinaryFormatter(null, new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.File));
                formatter.Binder = new TranslationSetBinder();
                using (StreamReader readStream = new StreamReader(crpStream))
                {
                    // Deserialize the encrypted dataset from the crypto stram

                    tempDS = (DataSet)formatter.Deserialize(readStream.BaseStream);
                    readStream.Close();
                }
                fileStreamIn.Close();
                
            }

            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message, "OBText:openEncryptedXML");

                // Return nothing
                return null;
            }

            // Return the newly deserialized dataset
            return tempDS;
        }

        /// <summary>
        /// Limits the types that may be created while reading the translation file to those a DataSet needs.
        /// </summary>
        private sealed class TranslationSetBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && (type == typeof(DataSet) || type == typeof(SerializationFormat) || type == typeof(PropertyCollection) || type == typeof(Version) || type == typeof(string) || type.IsPrimitive))
                    return type;
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in translation file: " + typeName);
            }
        }


        /// <summary>
        /// Returns a translation using the default Text ID and default language
        /// </summary>
        /// <param name="id">The ID of the text to return for the current language</param>
        /// <param name="defVal">The default text to use if no translation is found</param>
        /// <returns>A string containing the translation for the specified ID in the current language</returns>
        public string GetTranslation(int id, string defVal)
        {
            string returnStr = GetTranslation((long)id);


            return CheckTranslation(returnStr, defVal);
        }


        // Returns a translation using the default Text ID. This is the same as GetText() above but overridden to 
        // return a translation of a different language than the default.  This was added to the DLL in .9.0.0
        // The overloaded method does NOT change the default language, it simply returns a translation of a specified
        // language, and if it fails, it will return the default.
        public string GetTranslation(int id, string defVal, string language)
        {
            // If the language is specified, but is empty, use current language
            if (language.Length == 0) language = this.language;

            string returnStr = GetTextTranslation(id, language);


            // If an error occurred in the retrieving of the text, return the default.  If the ID
            // didn't exist in the DB, return the ID and its default value.
            return CheckTranslation(returnStr, defVal); ;
        }

        private string CheckTranslation(string trans, string defVal)
        {
            string rVal = defVal;

            if (trans.IndexOf("?", 0, 1) == 0)
            {
                if (!obLogOccurred)
                {
                    Tools.OBFileUtilities.WriteOBLog("Translation error", "Text ID " + trans + " ('" + defVal + "') missing from " + dbPathName + " for language " + language + ".  Further errors of this type will be suppressed.");
                    obLogOccurred = true;
                }
                rVal = trans + ": " + defVal;
            }
            else if (trans.IndexOf("#", 0, 1) == 0)
            {
                rVal = trans + ": " + defVal;
            }
            else
            {
                rVal = trans;
            }

            return rVal;
        }



        /// <summary>
        /// Returns the translation for the specified Text ID using the current language
        /// </summary>
        /// <param name="textID">The ID of the text to return for the current language</param>
        /// <returns>A string containing the translation for the specified ID in the current language</returns>
        public string GetTranslation(long textID)
        {
            #region documentation
            // This is simply an overloaded version of the method below, that just uses the class' language field
            #endregion

            return GetTextTranslation(textID, language);
        }



        /// <summary>
        /// Returns the translation for the specified Text ID in the specified language
        /// </summary>
        /// <param name="textID">The text ID of the translation to retrieve</param>
        /// <param name="language">The language in which to retrieve the translation</param>
        /// <returns>A string containing the translation</returns>
        private string GetTextTranslation(long textID, string language)
        {
            // Initially, this method just queried the DB, but caching is now being used ala javascript.  Check first.

            #region documentation
            // If the default language is blank, exit - there's nothing to return
            // Open the database where the text is stored
            // Query the internal structure, not the database
            // If our object cache doesn't contain the text, use a DataReader to query the DB.
            // We can avoid this entire chunk of code with caching
            #endregion

            bool weOpenedIt = false;
            object returnObj;
            string returnStr = null;

            // If we're currently caching the text, determine if this particular request has been cached first
            if (cacheText)
            {
                if (cachedText.ContainsKey("k" + textID))
                {
                    returnStr = (string)cachedText["k" + textID];
                }
            }

            // If this is an XML driven object, we need to start by getting the datasets, and handling errors
            if (xmlData)
            {
                // Initially the translationSet object will be null, so we will try to load it from the secured file
                if (translationSet == null)
                {
                    translationSet = openEncryptedXML();
                }

                // If the loading of the translationSet object doesn't work, we need to log the error, and return
                // something.  If the log file is active, include a call to log the event.
                if (translationSet == null)
                {
                    writeErrorLog(textID);

                    if (!obLogOccurred)
                    {
                        Tools.OBFileUtilities.WriteOBLog("Translation error", "Error reading from " + dbPathName + " for language " + this.language);
                        obLogOccurred = true;
                    }

                    return "#" + textID;
                }
                else
                {
                    // If the file was opened successfully, get the rows that we are going to search for translations
                    DataRow[] rows = translationSet.Tables[0].Select("TextID=" + textID);
                    
                    // If the textID isn't found, or found more than once, we are going to return an error
                    if(rows.Length != 1)
                    {
                        writeErrorLog(textID);
                        return "?" + textID;
                    }

                    DataRow row = rows[0];
                    try
                    {
                        returnObj = row[language];

                        if (returnObj == null || returnObj is DBNull)
                        {
                            writeErrorLog(textID);
                            return "?" + textID;
                        }

                        returnStr = (string)returnObj;

                        if (returnStr.Length == 0)
                        {
                            writeErrorLog(textID);
                            return "?" + textID;
                        }
                    }
                    catch (Exception)
                    {
                        writeErrorLog(textID);
                        if (!obLogOccurred)
                        {
                            Tools.OBFileUtilities.WriteOBLog("Translation error", "Error reading from " + dbPathName + ".  Probably because language " + this.language + " does not exist.");
                            obLogOccurred = true;
                        }

                        return "#" + textID;
                    }

                    // Return the result
                    return returnStr;
                }
            }
            // This is an Access DB, handle as Before
            else
            {

                // If we don't have a cached copy, use an OleDbCommand
                if (!xmlData && returnStr == null && connection != null)
                {
                    OleDbCommand myCommand = new OleDbCommand("SELECT [" + (language ?? "").Replace("]", "") + "] FROM [HAM] WHERE TextID=" + textID, connection);

                    // Open the database if its closed
                    if (connection.State == ConnectionState.Closed)
                    {
                        OpenConnection();
                        weOpenedIt = true;
                    }


                    try
                    {
                        returnObj = myCommand.ExecuteScalar();

                        // If the object is not null, and its not a DBNull
                        if (returnObj != null && (returnObj.GetType() != typeof(DBNull)))
                        {
                            returnStr = (string)returnObj;

                            if (cacheText && returnStr.Length > 0)
                            {
                                cachedText.Add("k" + textID, returnStr);
                            }

                            if (returnStr == "") returnStr = "?" + textID;
                        }
                        else
                        {
                            returnStr = "?" + textID;
                        }
                    }
                    catch (OleDbException)
                    {
                        returnStr = "#" + textID;
                    }
                    finally
                    {
                        if (weOpenedIt)
                        {
                            CloseConnection();
                        }
                    }
                }

                return returnStr;
            }
        }



        /// <summary>
        /// This method returns a string array containing a list of all available languages
        /// This may not be very useful for the XML driver
        /// </summary>
        /// <returns>A string array containing a list of all available languages</returns>
        public string[] getAvailableLanguages()
        {
            string query;
            DataSet myDS = new DataSet();


            ArrayList langArray = new ArrayList();


            if (!xmlData)
            {
                // Query the structure of the HAM table
                query = "SELECT * FROM [HAM]";
                OleDbDataAdapter myOleDbDataAdapter = new OleDbDataAdapter(query, connection);
                myOleDbDataAdapter.FillSchema(myDS, SchemaType.Source, "HAM");
            }
            else
            {
                myDS = openEncryptedXML();
            }

            // Iterate the column names
            string currCol;

            foreach (DataColumn col in myDS.Tables[0].Columns)
            {
                // At the moment, only TextID and the known languages make up the table, but better safe
                // than sorry
                currCol = col.ColumnName;

                if (String.Compare("textid", currCol, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    if (String.Compare("glossaryid", currCol, StringComparison.InvariantCultureIgnoreCase) != 0 && String.Compare("glossarytextid", currCol, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        langArray.Add(col.ColumnName);
                    }
                }
            }

            return (string[])langArray.ToArray(typeof(string));
        }

        /// <summary>
        /// This method attempts to retrieve the system's language, and compare it to the list of
        /// available languages in the translation file.  If it finds a match, it returns the language;
        /// otherwise it returns an empty string.
        /// </summary>
        /// <returns>A string containing the default language</returns>
        public string getDefaultLanguage()
        {
            // Get the current system language
            string[] avLanguages = getAvailableLanguages();
            string systemLanguage = CultureInfo.CurrentCulture.NativeName;

            // Scan through the available languages, and try to find a match
            foreach (string language in avLanguages)
            {
                if (systemLanguage.StartsWith(language, StringComparison.InvariantCultureIgnoreCase))
                {
                    return language;
                }
            }

            // If no language was returned, return an empty string
            return string.Empty;
        }



        /// <summary>
        /// This method handles the process of logging a translation error.
        /// </summary>
        /// <param name="textID">The text ID that could not be translated</param>
        private void writeErrorLog(long textID)
        {
            #region Documentation
            // If we aren't required to log, exit the method
            // This is the same folder as DataStation and Portal logs etc
            // Placed in a separate method to make the code cleaner
            // Finally, write the error line out.  File is simply a space-delimited list of date, file name, language, text ID
            #endregion

            if (!logging) return;

            // This is the same folder as DataStation and Portal logs etc
            string logFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EvvoDor" + Path.DirectorySeparatorChar + "DataStation" + Path.DirectorySeparatorChar + "MissingTranslationsLog.txt");

            StreamWriter outStream = new StreamWriter(logFileName, true);
            StreamWriter sw = outStream;

            // File is simply a space-delimited list of date, file name, language, text ID
            sw.WriteLine(DateTime.Now.ToString() + " " + Path.GetFileNameWithoutExtension(dbPathName) + " " + language + " " + textID);
            outStream.Flush();
            outStream.Close();
        }



        /// <summary>
        /// This method simple returns a dataset loaded with all of the table information
        /// </summary>
        /// <returns>A dataset containing the translation tables</returns>
        public DataSet getAllTranslations()
        {
            // Query the database for all of the text strings
            string queryStr;
            OleDbCommand myCommand;
            DataSet returnDS;

            // Load the translations from the database
            OleDbDataAdapter myOleDbDataAdapter = new OleDbDataAdapter();
            queryStr = "SELECT * FROM [HAM] ORDER BY TextID";
            myCommand = new OleDbCommand(queryStr, connection);
            myOleDbDataAdapter.SelectCommand = myCommand;
            returnDS = new DataSet();
            try
            {
                myOleDbDataAdapter.Fill(returnDS, "HAM");
                returnDS.Tables["HAM"].PrimaryKey = new DataColumn[] { returnDS.Tables["HAM"].Columns["TextID"] };
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.ToString());
            }

            return returnDS;
        }



        /// <summary>
        /// This method updates the database with a dataset that is typically assembled for a translation dialog.
        /// The new dataset is given to this method, which turns the Access database back into sync with that dataset.
        /// </summary>
        /// <param name="whichDS">The dataset containing the translations to save</param>
        /// <returns>Always true</returns>
        public bool updateDB(DataSet whichDS)
        {
            string colList = "TextID";
            string valList = "@TextIDVal";
            string valList2 = "TextID=@TextIDVal";

            // Make a data adapter for selecting from/updating the database

            OleDbDataAdapter myDA = new OleDbDataAdapter("SELECT * FROM [HAM] ORDER BY TextID", connection);

            // Make some commands for insertions
            OleDbCommand insertTranslationCommand = new OleDbCommand();
            OleDbCommand updateTranslationCommand = new OleDbCommand();
            OleDbCommand deleteTranslationCommand = new OleDbCommand();

            // Start saving parameters for all the insert commands
            insertTranslationCommand.Parameters.Add("@TextID", OleDbType.Integer, 32, "TextID");
            updateTranslationCommand.Parameters.Add("@TextID", OleDbType.Integer, 32, "TextID");
            deleteTranslationCommand.Parameters.Add("@TextID", OleDbType.Integer, 32, "TextID");


            // Iterate the columns of the tables in the dataset
            foreach (DataColumn col in whichDS.Tables[0].Columns)
            {
                if (col.ColumnName != "TextID")
                {
                    // Add the name of the column to our statement for column lists
                    colList = colList + "," + col.ColumnName;
                    // Add a bind variable for each column name to the variable list
                    valList = valList + ",?";

                    // Save the parameter for insert commands
                    insertTranslationCommand.Parameters.Add("@" + col.ColumnName + "Val", OleDbType.VarWChar, 0, col.ColumnName);


                    // Add parameters for the update commands
                    valList2 = valList2 + "," + col.ColumnName + "=?";
                    updateTranslationCommand.Parameters.Add("@" + col.ColumnName + "Val", OleDbType.VarWChar, 0, col.ColumnName);
                }
            }

            // Save the Old Title ID for updates
            OleDbParameter parameter = updateTranslationCommand.Parameters.Add("@OldTextID", OleDbType.Integer, 32, "TextID");
            parameter.SourceVersion = DataRowVersion.Original;

            // Create the actual commands
            insertTranslationCommand.CommandText = "INSERT INTO [HAM] (" + colList + ") VALUES (" + valList + ")";
            updateTranslationCommand.CommandText = "UPDATE [HAM] SET " + valList2 + " WHERE TextID=?";
            deleteTranslationCommand.CommandText = "DELETE FROM [HAM] WHERE " + "TextID" + "=?";

            insertTranslationCommand.Connection = connection;
            updateTranslationCommand.Connection = connection;
            deleteTranslationCommand.Connection = connection;

            myDA.UpdateCommand = updateTranslationCommand;
            myDA.DeleteCommand = deleteTranslationCommand;
            myDA.InsertCommand = insertTranslationCommand;

            // Save the results of the dataset to the database
            myDA.Update(whichDS, "HAM");

            return true;
        }



        /// <summary>
        /// Read/write the String pathname member variable
        /// </summary>
        public string pathname
        {
            get { return dbPathName; }
            set { dbPathName = value; init(); }
        }
        /// <summary>
        /// Get/Set the current language, and initialize the cache
        /// </summary>
        public string CurrentLanguage
        {
            get { return language; }
            set {
                language = value;
                cachedText = new Hashtable();
            }
        }
        /// <summary>
        /// Get/Set the current language, and initialize the cache.  Be sure to include the language part only, no country prefix
        /// </summary>
        public string CurrentLanguageISO
        {
            get
            {
                string rLang = "";

                switch (language)
	            {
                    case "Deutsch":  rLang = "de";
                        break;
                    case "English":  rLang = "en";
                        break;
                    case "Français":  rLang = "fr";
                        break;
                    case "Español":  rLang = "es";
                        break;
                    case "Italiano":  rLang = "it";
                        break;
                    case "Svenska":  rLang = "sv";
                        break;
                    case "Nederlands":  rLang = "nl";
                        break;
                    case "Türkçe":  rLang = "tr";
                        break;
                    default: rLang = "en";
                        break;
	            }
                return rLang;
            }
            set {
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
                    default:
                        CurrentLanguage = "English";
                        break;
                }
            }
        }
        /// <summary>
        /// This is a read-only property indicating if the database connection is open and usable.
        /// </summary>
        public bool ConnectionIsOpen
        {
            get
            {
                if (connection == null) return false;
                else return connection.State == ConnectionState.Open;
            }
        }



        /// <summary>
        /// This property reflects if the assembly is supposed to log instances where a translation is not available
        /// for a retrieved text.  If False, the databases are never opened for writing - only for reading, so this
        /// can also be used when the translation files will be stored in Program Files, or some other read-only
        /// location.
        /// </summary>
        public bool LogErrors
        {
            get { return logging; }
            set { logging = value; }
        }



        /// <summary>
        /// If True, the translation object will cache all text that is retrieved, so that there is no overhead
        /// caused by querying the DB each time.
        /// </summary>
        public bool CacheText
        {
            get { return cacheText; }
            set { cacheText = value; }
        }


        #region IDisposable Members
        public void Dispose()
        {
            if (connection != null && connection.State == ConnectionState.Open)
                connection.Close();
        }
        #endregion
    }
}
