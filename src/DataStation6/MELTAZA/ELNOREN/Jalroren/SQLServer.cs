/*
 * Holds the descriptive details of one SQL Server instance, all kept as plain strings with simple
 * get/set properties and no checks, so even the clustered flag is text rather than a boolean.
 */
using Microsoft.SqlServer.Management.Smo.Broker;
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.Agent;
using Microsoft.SqlServer.Management.Common;

namespace MELTAZA.ELNOREN.Jalroren
{
    public class SQLServer
    {
        #region PRIVATE_MEMBERS
        private string name;
        private string instanceName;
        private string isClustered;
        private string version;
        #endregion

        #region PUBLIC_METHODS

        public string Name
        {
            get { return name; }
            set {name=value;}
        }
        public string InstanceName
        {
            get { return instanceName; }
            set { instanceName = value; }
        }
        public string IsClustered
        {
            get { return isClustered; }
            set { isClustered = value; }
        }
        public string Version
        {
            get { return version; }
            set { version = value; }
        }


        #endregion
        /// <summary>
        /// Formats the object as its Name alone, so any text display of it shows just the server
        /// name, and returns null when Name has not been set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
