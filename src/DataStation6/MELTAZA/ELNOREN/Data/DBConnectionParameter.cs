/*
 * Holds one set of database connection settings, keeping the password only in encrypted form, and
 * tracks whether any setting has changed. Each setter compares the new value with the stored one
 * and sets the modified flag only on a real change, so callers can check Modified to decide
 * whether to save. Nothing in the class clears the flag except the Modified setter. When
 * DatabaseSystem is not 1, ServerName and DatabaseName are not read from their own fields but
 * derived from the database file path.
 */
using System;
using MELTAZA.ELNOREN.Applications;
using MELTAZA.ELNOREN.Tools;
using System.IO;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Stores database connection parameters, allowing new parameters to be built
    /// on the existing database connection parameters
    /// </summary>
    public class DBConnectionParameter : IDBConnectionParameter
    {
        /// <summary>
        /// sqlCeFilename backs DatabaseFilename, and databasePasswordEncrypted is the only stored
        /// form of the password.
        /// </summary>
        string serverName, databaseName, databaseUser, databasePasswordEncrypted, sqlCeFilename, databaseType;
        /// <summary>
        /// modified starts false because the constructor assigns fields directly rather than
        /// through the setters.
        /// </summary>
        bool settingsAreDefault, modified;
        int dataBaseConnectionMethod, databaseSystem;
        bool databaseAdvanced;

        public DBConnectionParameter()
        {
            // Zero is the default engine, and since it is not 1, a new object reports its server
            // and database names from the empty file path.
            databaseSystem = 0;
            dataBaseConnectionMethod = (int)DbConnectionMethod.defaultConnectionMethod;
            serverName = string.Empty;
            databaseName = string.Empty;
            databaseUser = string.Empty;
            databasePasswordEncrypted = string.Empty;
            sqlCeFilename = string.Empty;
            databaseType = string.Empty;
            databaseAdvanced = false;
            settingsAreDefault = false;
        }

        #region Properties

        /// <summary>
        /// Gets/sets flag telling whether the db parameters are modified.  
        /// Note that reading from the parameters does not affect this flag.
        /// </summary>
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        public bool DatabaseAdvanced
        {
            get { return databaseAdvanced; }
            set
            {
                // Each change-tracked setter follows this shape: it assigns and marks the settings
                // modified only when the value differs, so re-assigning the current value leaves
                // Modified untouched.
                if (databaseAdvanced != value)
                {
                    databaseAdvanced = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets the database file that stores the SQL Server Compact database
        /// </summary>
        public string DatabaseFilename
        {
            get { return sqlCeFilename; }
            set
            {
                // Names and paths compare case-insensitively, so changing only letter case, such
                // as "Db.sdf" to "DB.SDF", neither stores the new value nor marks the settings
                // modified.
                if (!StrEq(sqlCeFilename, value))
                {
                    sqlCeFilename = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets server name
        /// </summary>
        public string ServerName
        {
            get
            {
                // Any other DatabaseSystem value ignores the stored server name. For a file path
                // of C:\data\main.sdf this returns C:\data, and an empty path is returned as is.
                if (databaseSystem == 1) { return serverName; }
                else { return string.IsNullOrEmpty(sqlCeFilename) ? sqlCeFilename : Path.GetDirectoryName(sqlCeFilename); }
            }
            set
            {
                // The setter stores into serverName regardless of DatabaseSystem, so a name set
                // while the getter derives its value from the file path only becomes visible once
                // DatabaseSystem is 1.
                if (!StrEq(serverName, value)) 
                {
                    serverName = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets database name
        /// </summary>
        public string DatabaseName 
        {
            get
            {
                // Outside DatabaseSystem 1, the file name part of the path is returned, for
                // example main.sdf for C:\data\main.sdf.
                if (databaseSystem == 1) { return databaseName; }
                else { return Path.GetFileName(sqlCeFilename); }

            }
            set
            {
                if (!StrEq(databaseName, value))
                {
                    databaseName = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets database user name
        /// </summary>
        public string DatabaseUser 
        {
            get { return databaseUser; }
            set
            {
                if (!StrEq(databaseUser, value))
                {
                    databaseUser = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets database user password, unencrypted
        /// </summary>
        public string DatabasePasswordPlain
        { 
            get 
            {
                // Decrypts the stored value on each read, so no plain copy is kept in a field.
                LegacyCrypto crypto = new LegacyCrypto();
                return crypto.DecryptPwd(databasePasswordEncrypted); 
            }
            set
            {
                // The value is encrypted before the comparison, and the encrypted text is compared
                // exactly, with case mattering, unlike the name fields.
                string newEncrypted = LegacyCrypto.EncStr(value);

                if (!StrEq(newEncrypted, databasePasswordEncrypted, false))
                {
                    databasePasswordEncrypted = newEncrypted;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets the encrypted db user password
        /// </summary>
        public string DatabasePasswordEncrypted 
        {
            get { return databasePasswordEncrypted; }
            set
            {
                if (!StrEq(value, databasePasswordEncrypted, false))
                {
                    databasePasswordEncrypted = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets database engine
        /// </summary>
        public int DatabaseSystem
        { 
            get { return databaseSystem; }
            set
            {
                if (databaseSystem != value)
                {
                    databaseSystem = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gets/sets the method for connecting to the SQL database
        /// </summary>
        public int DataBaseConnectionMethod 
        {
            get { return dataBaseConnectionMethod; }
            set
            {
                if (dataBaseConnectionMethod != value)
                {
                    dataBaseConnectionMethod = value;
                    modified = true;
                }
            }
        }




        /// <summary>
        /// Gets/sets flag telling whether this DbConnectionParameters object was generated
        /// from default parameters
        /// </summary>
        public bool SettingsAreDefault 
        { 
            get { return settingsAreDefault; } 
            set
            {
                if (settingsAreDefault != value)
                {
                    settingsAreDefault = value;
                    modified = true;
                }
            }
        }


        /// <summary>
        /// Builds a one-line description that leaves out the password. A connection method value
        /// not defined in DbConnectionMethod gives a null name, which concatenates as empty.
        /// </summary>
        public override string ToString()
        {
            string prefix = "";
            if(this.SettingsAreDefault) prefix = "(default settings) ";
            string s = prefix + "Connection Method: " + Enum.GetName(typeof(DbConnectionMethod), this.DataBaseConnectionMethod);
            s += " " + this.ServerName + " " + this.DatabaseName + " " + this.DatabaseFilename + " User: " + this.DatabaseUser;
            return s;
        }
        #endregion

        #region private methods
        private static bool StrEq(string s1, string s2)
        {
            return StrEq(s1, s2, true);
        }
        /// <summary>
        /// Ordinal comparison that can optionally ignore case. Two nulls compare equal, while null
        /// and empty do not, so setting null on an empty field counts as a change.
        /// </summary>
        private static bool StrEq(string s1, string s2, bool ignoreCase)
        {
            bool retVal = false;
            if (ignoreCase)
            {
                if (string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0) retVal = true;
            }
            else
            {
                if (string.Compare(s1, s2, StringComparison.Ordinal) == 0) retVal = true;
            }
            return retVal;
        }
        #endregion

    }
}
