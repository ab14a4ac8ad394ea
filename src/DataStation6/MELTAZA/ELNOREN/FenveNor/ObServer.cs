/*
 * Holds an Entities context that targets a given SQL Server instance and database, remembering the
 * two names in read-only properties. The context receives an Entity Framework connection string
 * that points to the ServerModel csdl, ssdl and msl resources, uses the SqlClient provider, and
 * turns on integrated security and multiple active result sets. Dispose disposes the context once
 * and sets ServerEntities to null.
 */
using System;

namespace MELTAZA.ELNOREN.FenveNor
{
    public class ObServer : IDisposable
    {
        private bool disposed = false;

        public ObServer()
        {
            this.ServerName = "(local)\\sqlexpress";
            this.DatabaseName = "ds.dat";

            this.ServerEntities = new Entities(DefineServerConnction(this.ServerName, this.DatabaseName));
        }

        public ObServer(string serverName, string databaseName)
        {
            this.ServerName = serverName;
            this.DatabaseName = databaseName;

            this.ServerEntities = new Entities(DefineServerConnction(this.ServerName, this.DatabaseName));
        }

        public string ServerName { get; private set; }
        public string DatabaseName { get; private set; }

        public Entities ServerEntities { get; private set; }

        /// <summary>
        /// For ("srv", "db"), the quoted inner provider string reads "data source=srv;initial
        /// catalog=db;integrated security=True;multipleactiveresultsets=True;App=EntityFramework".
        /// </summary>
        private static string DefineServerConnction(string serverName, string databaseName)
        {
            return string.Format("metadata=res://*/ServerModel.csdl|" +
                                "res://*/ServerModel.ssdl|" +
                                "res://*/ServerModel.msl;" +
                                "provider=System.Data.SqlClient;" +
                                "provider connection string=\"data source={0};initial catalog={1};" +
                                "integrated security=True;multipleactiveresultsets=True;App=EntityFramework\"",
                                serverName,
                                databaseName);
        }

        #region Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed check comes before the release, so a second Dispose leaves ServerEntities
        /// untouched.
        /// </summary>
        private void Dispose(bool disposing)
        {

            // If disposing equals true, dispose all managed resources.
            if (disposing)
            {
                // Check to see if Dispose has already been called.
                if (!this.disposed)
                {
                    if (this.ServerEntities != null)
                    {
                        // Dispose managed resources.
                        this.ServerEntities.Dispose();
                        this.ServerEntities = null;
                    }
                }
                // Note disposing has been done.
                this.disposed = true;
            }
        }

        #endregion
    }
}
