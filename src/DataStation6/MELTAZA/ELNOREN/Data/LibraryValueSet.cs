using System;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// Provides a generic mechanism for storing name, value pairs.
	/// Each object of this class contains a series of name value pairs that
	/// comprise a named (but possibly grouped) set of name-value pairs.
	/// 
	/// Value sets are identified by a library value set type and a library
	/// value set name.
	/// 
	/// When reading a value, you may pass a default value which is returned
	/// when no value is stored for the key.
	/// 
	/// This class uses case sensitive strings as keys in the GetValue and
	/// SetValue methods.
	/// 
	/// Note that this class has a lot of overloaded versions of GetValue, and
	/// SetValue which provide variety of usage by e.g. defaults, values and
	/// packages.
	/// 
	/// </summary>
	
	/// <remarks>The intention of the overloaded versions is to provide simple
	/// versions of the functions which call a more complex version of the same
	/// function.  The simple forms pass NULLs for the package parameters.</remarks>
	/// 
	public class LibraryValueSet : ILibraryValueSet, ILibraryValueSetDefinition, ICloneable 
	{	
        // These are used instead of a schema to recognize these dictionaries
        private string libraryValueSetType;
        private string libraryValueSetName;

        // the actual property stuff
        private Dictionary<string, ILibraryValue> libraryValues;
        private bool readOnly = false;

        public LibraryValueSet()
		{
			libraryValues = new Dictionary<string, ILibraryValue>();
		}

        public string LibraryValueSetType
        {
            get
            {
                return libraryValueSetType;
            }
            set
            {
                libraryValueSetType = value;
            }
        }

        public string LibraryValueSetName
        {
            get
            {
                return libraryValueSetName;
            }
            set
            {
                libraryValueSetName = value;
            }
        }

        public string LibraryValueSetListDisplayName
        {
            get
            {
                // A leading "* " marks read-only sets in lists. ReadOnly is only a flag here;
                // SetValue and DeleteValue never check it.
                if (ReadOnly) return "* " + libraryValueSetName;
                else return libraryValueSetName;
            }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public IList<ILibraryValue> AllLibraryValues
        {
            // Returns a new list on each call, so changing the list never changes the set.
            get { return new List<ILibraryValue>(libraryValues.Values);}
        }
		
		/// <summary>
		/// Instantiates a new PropertyPackage object for the given group and
		/// package name.
		/// </summary>
		/// <param name="packageGroupName"></param>
		/// <param name="packageName"></param>
		/// <returns></returns>
		public static IPackage GetPackage(string packageGroupName, string packageName)
		{
			return new PropertyPackage(packageGroupName, packageName);
		}
		
		public bool SetValue(string key, object value)
		{
			// A null package files the value under the empty group and package, giving the key
			// "::key".
			return SetValue(key, value, (IPackage)null);
		}

        /// <summary>
        /// Use this method when you want to set the value within the package
		/// given by group name and package name.
        /// </summary>
        /// <param name="key">String value representing a named Property</param>
        /// <param name="value">Set any value into the property set</param>
        public bool SetValue(string key, object value, string packageGroupName, string packageName)
		{
			// Builds a temporary package only to form the lookup key. Two packages with the same
			// group and package name address the same values, whatever their version or timestamp.
			IPackage package = GetPackage(packageGroupName, packageName);

			return SetValue(key, value, package);
		}
		
        /// <summary>
        /// Use this method when you want to set the value within a target property
		/// Package.
        /// </summary>
        /// <param name="key">String value representing a named Property</param>
        /// <param name="value">Set any value into the property set</param>
        public bool SetValue(string key, object value, IPackage package)
        {
            // The stored key is group:package:key, so the same key can hold separate values in
            // each package. Setting an existing combination replaces its value, and the method
            // always returns true.
            string dictionaryKey = GenerateKey(key, package);
	        // The LibraryValue keeps the plain key, not the combined dictionary key, so
	        // AllLibraryValues reports keys as callers passed them.
	        libraryValues[dictionaryKey] = new LibraryValue(key, value, package);
			return true;
		}
		
        /// <summary>
        /// Request the Property named and if NOT found, return provided default
        /// object.
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="defaultValue">object</param>
        /// <returns>object</returns>
        // needs to know Package to search
        public object GetValue(string key, object defaultValue, string packageGroupName, string packageName)
		{
			// Lookups match on group and package name only, as in SetValue.
			IPackage package = GetPackage(packageGroupName, packageName);
			return GetValue(key, defaultValue, package);
		}

        /// <summary>
        /// Request the Property named and if NOT found, return provided default
        /// object.
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="defaultValue">object</param>
        /// <returns>object</returns>
        // needs to know Package to search
        public object GetValue(string key, object defaultValue, IPackage package)
        {
            string dictionaryKey = GenerateKey(key, package);
            object returnValue = null;

			// A missing entry, a null entry, and an entry whose Value is null all return
			// defaultValue. A stored null therefore cannot be told apart from no value.
			if (libraryValues.ContainsKey(dictionaryKey))
			{
                ILibraryValue val = libraryValues[dictionaryKey];
				if (val != null)
					returnValue = val.Value;
			}

			if (returnValue == null) returnValue = defaultValue;
			return returnValue;
		}


        /// <summary>
        /// Short hand version for GetValue(name, default) with null for package-ish
        /// properties.
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="defaultValue">object</param>
        /// <returns>object</returns>
        public object GetValue(string key, object defaultValue)
		{
			// Reads from the unpackaged slot ("::key"), not from any package that holds the same
			// key.
			return GetValue(key, defaultValue, (IPackage)null);
		}
		
		public object GetValue(string key, IPackage package)
		{
			// Passes a null default, so a missing value comes back as null.
			return GetValue(key, null, package);
		}
		
		public object GetValue(string key)
		{
			return GetValue(key, null, (IPackage)null);
		}
		
		public void DeleteValue(string valueKey)
		{
			DeleteValue(valueKey, (IPackage)null);
		}
		
		public void DeleteValue(string valueKey, string packageGroupName, string packageName)
		{
			IPackage package = GetPackage(packageGroupName, packageName);
			DeleteValue(valueKey, package);
		}
		
		public void DeleteValue(string valueKey, IPackage package)
		{
			 // Removing a key that is absent does nothing.
			 string key = GenerateKey(valueKey, package);
			if (libraryValues.ContainsKey(key))
				libraryValues.Remove(key);
		}

        public override string ToString()
        {
            return LibraryValueSetType + ":" + LibraryValueSetName;
        }

        public object Clone()
        {
            // Shallow copy. The clone shares the same value dictionary, so a value set or deleted
            // through either object is seen by both. Only ReadOnly, type and name are independent.
            return MemberwiseClone();
        }


		private static string GenerateKey(string valueKey)
		{
			return GenerateKey(valueKey, "", "");	
		}
		
        private static string GenerateKey(string valueKey, IPackage package)
        {
			// A null package and empty group and package names give the same key.
			if (package!= null)
				return GenerateKey(valueKey, package.PackageGroupName, package.PackageName);
			
			return GenerateKey(valueKey, "", "");	
		}

        private static string GenerateKey(string valueKey, string packageGroupName, string packageName)
        {
            // For example, group "G", package "P" and key "k" give "G:P:k". A colon inside any
            // part can make two different triples map to one key.
            return packageGroupName + ":" + packageName + ":" + valueKey;
        }
    }
}
