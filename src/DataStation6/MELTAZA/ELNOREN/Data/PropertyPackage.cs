using System;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// This class is a way to support property versioning and grouping. A
	/// package is identified by a group name and a package name, and carries
	/// a version label and a timestamp.
	/// </summary>
	public class PropertyPackage : IPackage
	{
        private string packageName;
        private string packageGroupName;
		private string versionLabel;
		private DateTime timestamp;

        /// <summary>
        /// Sets package name, group name and timestamp, version label to ""
        /// </summary>
        public PropertyPackage(string packageGroupName, string packageName) : this(packageGroupName, packageName, "", DateTime.MinValue)
		{
		}

        public PropertyPackage(string packageGroupName, string packageName, string versionLabel) : this(packageGroupName, packageName, versionLabel, DateTime.MinValue)
		{
		}

        public PropertyPackage(string packageGroupName, string packageName, DateTime timestamp) : this (packageGroupName, packageName, "", timestamp)
		{
		}

        /// <summary>
        /// Sets package name, group name, version label and timestamp
        /// </summary>
        public PropertyPackage(string packageGroupName, string packageName, string versionLabel, DateTime timestamp)
		{
            // Group and package name identify the package; version label and timestamp are carried
            // alongside it and are not part of that identity.
            this.packageGroupName = packageGroupName;
            this.packageName = packageName;
			this.versionLabel = versionLabel;
			this.timestamp = timestamp;
		}
		
        /// <summary>
        /// Accessor, get package name
        /// </summary>
        public string PackageName
        {
            get
            {
                return packageName;
            }
        }

        /// <summary>
        /// Accessor, get package group name
        /// </summary>
        public string PackageGroupName
        {
            get
            {
                return packageGroupName;
            }
        }

        /// <summary>
        /// Accessor, get the version label
        /// </summary>
        public string VersionLabel
        {
            get
            {
                return versionLabel;
            }
        }
		
        /// <summary>
        /// Get the timestamp
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }
        }

        public override string ToString()
        {
            // Uses the same group:package order as the value-set key prefix, without the version
            // or timestamp.
            return packageGroupName + ":" + packageName;
        }
	}
}
