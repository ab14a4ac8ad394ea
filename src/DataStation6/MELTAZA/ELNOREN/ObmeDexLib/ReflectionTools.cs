/*
 * Reads an assembly's version from a file on disk, and lists, reads and writes the public
 * properties of any object by reflection. Each property method works on the runtime type of the
 * object passed, so properties declared on derived types are included. Lookups by name differ:
 * reading matches the name exactly, while writing ignores case. Errors while reading a version or
 * a property value are caught, leaving an empty string or null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.ObmeDexLib
{
    public static class ReflectionTools
    {
        /// <summary>
        /// Returns assembly version
        /// returns string representation of version
        /// for example "2.0.8.89" or "3.0.8.90"
        /// </summary>
        public static string AssemblyVersion(string fileName)
        {
            // An empty string is the result for a missing name, a missing file, or any failure
            // while reading the assembly name.
            string s = string.Empty;
            if (string.IsNullOrEmpty(fileName)) return s;
            if (!File.Exists(fileName)) return s;
            try
            {
                // GetAssemblyName reads the version from the file's metadata without loading the
                // assembly into the current domain.
                AssemblyName temp =  AssemblyName.GetAssemblyName(fileName);
                s = temp.Version.ToString();
            }
            catch (Exception ex)
            {
                string exMessage = ex.Message;
            }
            return s;
        }

        public static List<PropertyInfo> ListProperties(object source)
        {
            Type type = source.GetType();
            List<PropertyInfo> propInfoList = new List<PropertyInfo>();

            // GetMembers returns only public members, and properties are picked from them by
            // member kind.
            foreach (MemberInfo memberInfo in type.GetMembers())
            {
                if (memberInfo.MemberType == MemberTypes.Property)
                {
                    PropertyInfo propInfo = type.GetProperty(memberInfo.Name);
                    propInfoList.Add(propInfo);
                }
            }

            return propInfoList;
        }

        /// <summary>
        /// Returns the value of property by propertyName
        /// </summary>
        public static object GetPropertyValue(object source, string propertyName)
        {
            object returnValue = null;
            Type type = source.GetType();
            // GetMember matches the name case-sensitively, and when no member or more than one
            // member has that name, the method returns null.
            MemberInfo[] memberInfos = type.GetMember(propertyName);
            if (memberInfos != null && memberInfos.Length == 1)
            {
                PropertyInfo propInfo = type.GetProperty(memberInfos[0].Name);
                if (propInfo.CanRead)
                {
                    try
                    {
                        // The null argument passes no index, so only non-indexed properties are
                        // read.
                        returnValue = propInfo.GetValue(source, null);
                    }
                    catch(Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                return returnValue;
            }

            return returnValue;
        }

        public static void SetPropertyValue(object source, string propertyName, object propertyValue)
        {
            Type type = source.GetType();
            foreach (MemberInfo memberInfo in type.GetMembers())
            {
                // Names are compared ignoring case, so "name" finds a property Name, and only the
                // first match is handled before the loop stops.
                if ((memberInfo.MemberType == MemberTypes.Property) && string.Compare(memberInfo.Name, propertyName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    PropertyInfo propInfo = type.GetProperty(memberInfo.Name);
                    // A read-only property is left unchanged and no error is raised.
                    if(propInfo.CanWrite)
                        propInfo.SetValue(source, propertyValue, null);
                    break;
                }
            }
        }

    }
}
