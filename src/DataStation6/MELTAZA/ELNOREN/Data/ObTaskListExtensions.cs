/*
 * Reflection helpers that list, set and read an object's public properties by name; the item
 * builder uses them to copy stored values onto task items. Setting matches names ignoring case,
 * while reading needs an exact, case-sensitive name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MELTAZA.ELNOREN.Data
{
    public static class ObTaskListExtensions
    {
        /// <summary>
        /// Collects every public property of the runtime type, in the order GetMembers reports
        /// them.
        /// </summary>
        public static List<PropertyInfo> ListProperties(this object source)
        {
            Type myType = source.GetType();
            List<PropertyInfo> retVal = new List<PropertyInfo>();
            foreach (MemberInfo mi in myType.GetMembers())
            {
                if (mi.MemberType == MemberTypes.Property)
                {
                    PropertyInfo pi = myType.GetProperty(mi.Name);
                    retVal.Add(pi);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only the first case-insensitive match is used; a read-only property or a name that
        /// matches nothing leaves the object unchanged.
        /// </summary>
        public static void SetPropertyValue(this object source, string propertyName, object propertyValue)
        {
            Type myType = source.GetType();
            foreach (MemberInfo memberInfo in myType.GetMembers())
            {
                if (memberInfo.MemberType == MemberTypes.Property
                      && string.Compare(memberInfo.Name, propertyName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    PropertyInfo pi = myType.GetProperty(memberInfo.Name);
                    if (!pi.CanWrite)
                        break;
                    pi.SetValue(source, propertyValue, null);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null when the name matches no single public member, when the property cannot be
        /// read, or when its getter throws; in the last case the exception message goes to the
        /// console.
        /// </summary>
        public static object GetPropertyValue(this object source, string propertyName)
        {
            object retVal = null;

            Type myType = source.GetType();
            MemberInfo[] memberInfo = myType.GetMember(propertyName);

            if (memberInfo != null && memberInfo.Length == 1)
            {
                PropertyInfo pi = myType.GetProperty(memberInfo[0].Name);

                if (pi.CanRead)
                {
                    try
                    {
                        retVal = pi.GetValue(source, null);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }

                return retVal;
            }

            return retVal;
        }
    }
}
