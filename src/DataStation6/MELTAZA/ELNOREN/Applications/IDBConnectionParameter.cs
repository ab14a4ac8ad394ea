using MELTAZA.ELNOREN.Data;
 
 

#pragma warning disable 1570, 1584, 1591

namespace MELTAZA.ELNOREN.Applications
{
    /// <summary>
    /// Settings needed to open one database connection, covering both server-based and file-based
    /// systems.
    /// </summary>
    public interface IDBConnectionParameter
     {

        #region Public Properties

        bool DatabaseAdvanced
        {
            get;
            set;
        }

        /// <summary>
        /// Used for file-based systems such as jet or sqlce, where a file path stands in for server
        /// and database names.
        /// </summary>
        string DatabaseFilename
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        /// <value>
        /// The name of the server.
        /// </value>
        /// <returns>
        /// The name of the server.
        /// </returns>
        string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the name of the database.
        /// </summary>
        /// <value>
        /// The name of the database.
        /// </value>
        /// <returns>
        /// The name of the database.
        /// </returns>
        string DatabaseName { get; set; }

        /// <summary>
        /// Gets or sets the database user.
        /// </summary>
        /// <value>
        /// The database user.
        /// </value>
        /// <returns>
        /// The database user
        /// </returns>
        string DatabaseUser { get; set; }
        /// <summary>
        /// Gets or sets the database password plain.
        /// </summary>
        /// <value>
        /// The database password plain.
        /// </value>
        /// <returns>
        /// The database password plain
        /// </returns>
        string DatabasePasswordPlain { get; set; }
        /// <summary>
        /// Gets or sets the database password encrypted.
        /// </summary>
        /// <value>
        /// The database password encrypted.
        /// </value>
        /// <returns>
        /// The database password encrypted
        /// </returns>
        string DatabasePasswordEncrypted { get; set; }
        /// <summary>
        /// Gets or sets the database system.
        /// </summary>
        /// <value>
        /// The database system.
        /// </value>
        /// <returns>
        /// The database system
        /// </returns>
        int DatabaseSystem { get; set; }
        /// <summary>
        /// Gets or sets the database connection method.
        /// </summary>
        /// <value>
        /// The database connection method.
        /// </value>
        int DataBaseConnectionMethod { get; set; }

        /// <summary>
        /// Set when any setting changes so callers know the values need saving or the connection
        /// needs reopening.
        /// </summary>
        bool Modified
        {
            get;
            set;
        }
        #endregion
    }
}
