/*
 * Finds Windows services whose service name contains one of four fixed substrings and wraps each
 * in an object exposing its name, display name and status as strings. GetSqlServerServices scans
 * every service returned by ServiceController.GetServices and keeps the matches; the properties
 * return an empty string when no controller was given.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace MELTAZA.ELNOREN.Data
{
    public class SqlServerSevices
    {
        /// <summary>
        /// Substrings tested against each service name in GetSqlServerServices; a match on any one
        /// of them is enough.
        /// </summary>
        static string servicename = "MSSQL";
        static string servicename2 = "SQLAgent";
        static string servicename3 = "SQL Server";
        static string servicename4 = "msftesql";

        private ServiceController service;

        public SqlServerSevices()
        { 
        }

        public SqlServerSevices(ServiceController service)
        {
            this.service = service;
        }


        public string ServiceName
        {
            get
            {
                string name = string.Empty;
                if (service != null)
                {
                    name = service.ServiceName;
                }
                return name;
            }
        }

        public string DisplayName
        {
            get
            {
                string name = string.Empty;
                if (service != null)
                {
                    name = service.DisplayName;
                }
                return name;
            }
        }

        public string Status
        {
            get
            {
                string name = string.Empty;
                if (service != null)
                {
                    // Converts the ServiceControllerStatus enum value to its name, for example
                    // Running or Stopped.
                    name = service.Status.ToString();
                }
                return name;
            }
        }


        public static List<SqlServerSevices> GetSqlServerServices()
        {
            List<SqlServerSevices> result = new List<SqlServerSevices>();

            foreach (var service in System.ServiceProcess.ServiceController.GetServices())
            {
                if (service != null)
                {
                    // Contains is an ordinal, case-sensitive check, so a service named MSSQLSERVER
                    // matches the first substring but one named mssqlserver would not.
                    if (service.ServiceName.Contains(servicename) || service.ServiceName.Contains(servicename2) ||
                        service.ServiceName.Contains(servicename3) || service.ServiceName.Contains(servicename4))
                    {
                        result.Add(new SqlServerSevices(service));
                    }
                }
            }

            return result;
        }
    }
}
