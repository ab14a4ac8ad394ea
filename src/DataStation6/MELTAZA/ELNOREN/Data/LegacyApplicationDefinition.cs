/*
 * Describes an installed legacy application by name and version, with the job types it can import,
 * display and about-plugin settings, and whether it allows ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    public class LegacyApplicationDefinition
    {
        public LegacyApplicationDefinition(String appName, String appVersion)
        {
            AppName = appName;
            AppVersion = appVersion;

            IsInstalled = true;
            AllowsOrdering = true;
            ImportableJobTypes = new List<string>();
        }

        /// <summary>
        /// Unlike the two-argument constructor, this leaves AllowsOrdering false and AppName and
        /// AppVersion null until they are set.
        /// </summary>
        public LegacyApplicationDefinition()
        {
            IsInstalled = true;
            ImportableJobTypes = new List<string>();
           
        }

        public String AppName { get; set; }
        public String AppVersion { get; set; }
        public Boolean RequiresApDef { get; set; }
        public Boolean IsInstalled { get; set; }
        public List<string> ImportableJobTypes { get; set; }

       
        /// <summary>
        /// The setter clears the list first, so null or empty yields no job types; "A;;B" becomes
        /// [A, B] and reads back as "A;B".
        /// </summary>
        public String ImportableJobTypesStr { get { return string.Join(";", ImportableJobTypes.ToArray()); } set { ImportableJobTypes.Clear(); if(!String.IsNullOrEmpty(value)) { ImportableJobTypes.AddRange(value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries)); } } }
        public String AboutPluginPath { get; set; }
        public String AboutClassName { get; set; }

        public String AppDisplayName { get; set; }



        public Boolean AllowsOrdering { get; set; }

        public IList<string> SupportedDevices { get; set; }


       

        /// <summary>
        /// Gives the name and version separated by a space, such as "App 2.1".
        /// </summary>
        public override string ToString()
        {
            return AppName + " " + AppVersion;
        }

    }

}
