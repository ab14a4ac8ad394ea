/*
 * Static helpers for import code. Several methods look up a named information item type and
 * register it under a fixed GUID when it is missing. Others read properties by reflection, convert
 * a value to DeliverablesType, and repeat the row and string helpers of DS5ImportBase.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

#endregion

namespace MELTAZA.ELNOREN.Data
{
    public class ImportTools
    {
        /// <summary>
        /// The lookup is by name, so an existing "Address" type is returned whatever its GUID. The
        /// type is added only when the lookup returns null, and the item-type methods below follow
        /// the same pattern with their own names and GUIDs.
        /// </summary>
        public static IInformationItemType AddressItemType(IInformationManager im)
        {
            IInformationItemType addressType = im.InformationTypeProvider.GetInformationItemType("Address");
            if (addressType == null)
            {
                addressType = im.InformationTypeProvider.AddInformationItemType(new Guid("90bdc49e-6f8d-46a1-a875-ffeaa52fbf01"), "Address");
            }

            return addressType;
        }

        public static IInformationItemType CompanyItemType(IInformationManager im)
        {
            IInformationItemType companyType = im.InformationTypeProvider.GetInformationItemType("Company");
            if (companyType == null)
            {
                companyType = im.InformationTypeProvider.AddInformationItemType(new Guid("84F8FBD7-BB87-44ED-BF3F-31E938684864"), "Company");
            }

            return companyType;
        }

        /// <summary>
        /// Only a string holding an integer is converted; a boxed int or any other type gives
        /// Unspecified, because the "as string" cast yields null. The cast is unchecked, so "7"
        /// yields value 7, which matches no named member.
        /// </summary>
        public static DeliverablesType ConvertToDeliverablesType(object val)
        {
            DeliverablesType deliverablesType = DeliverablesType.Unspecified;
            string str = val as string;
            int dType;
            if (!string.IsNullOrEmpty(str) && int.TryParse(str, out dType))
            {
                deliverablesType = (DeliverablesType)dType;
            }

            return deliverablesType;
        }

        public static IInformationItemType MetaDataItemType(IInformationManager im)
        {
            IInformationItemType addressType = im.InformationTypeProvider.GetInformationItemType("Metadata");
            if (addressType == null)
            {
                addressType = im.InformationTypeProvider.AddInformationItemType(new Guid("E1EF2C06-4771-412C-892C-D260B6DC80E5"), "Metadata");
            }

            return addressType;
        }

        public static IInformationItemType DeviceItemType(IInformationManager im)
        {
            IInformationItemType deviceType = im.InformationTypeProvider.GetInformationItemType("Device");
            if (deviceType == null)
            {
                deviceType = im.InformationTypeProvider.AddInformationItemType(new Guid("9F9BEBEA-097C-45F0-9E59-C199D95A52E6"), "Device");
            }

            return deviceType;
        }

        /// <summary>
        /// source must not be null, because GetType is called on it. The result is null unless
        /// exactly one public member has that name. An exception thrown by the getter is caught,
        /// its message is written to the console, and null is returned.
        /// </summary>
        public static object GetPropertyValue(object source, string propertyName)
        {
            object obj = null;
            Type srctype = source.GetType();
            MemberInfo[] members = srctype.GetMember(propertyName);
            if (members.Length == 1)
            {
                PropertyInfo pInfo = srctype.GetProperty(members[0].Name);
                if (pInfo.CanRead)
                {
                    try
                    {
                        obj = pInfo.GetValue(source, null);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }

                }

                return obj;
            }

            return null;
        }

        public static IInformationItemType JobItemType(IInformationManager im)
        {
            IInformationItemType jobType = im.InformationTypeProvider.GetInformationItemType("Job");
            if (jobType == null)
            {
                jobType = im.InformationTypeProvider.AddInformationItemType(new Guid("FF434E1F-31C3-402C-9E28-9E47A9F61680"), "Job");
            }

            return jobType;
        }

        /// <summary>
        /// Collects the public properties that GetMembers reports, in reflection order. A null
        /// source gives an empty list rather than null.
        /// </summary>
        public static List<PropertyInfo> ListProperties(object source)
        {
            List<PropertyInfo> pInfo = new List<PropertyInfo>();

            if (source != null)
            {
                Type srctype = source.GetType();
                foreach (MemberInfo mInfo in srctype.GetMembers())
                {
                    if (mInfo.MemberType == MemberTypes.Property)
                    {
                        PropertyInfo enumType = srctype.GetProperty(mInfo.Name);
                        pInfo.Add(enumType);
                    }
                }
            }

            return pInfo;
        }

        public static IInformationItemType PatientItemType(IInformationManager im)
        {
            IInformationItemType patientType = im.InformationTypeProvider.GetInformationItemType("Patient");
            if (patientType == null)
            {
                patientType = im.InformationTypeProvider.AddInformationItemType(new Guid("D932A918-3618-4F47-BB8B-3B7C828EA17E"), "Patient");
            }

            return patientType;
        }

        /// <summary>
        /// Same rules as DS5ImportBase.RowValue: default(T) for a null row, a missing column, or a
        /// value not exactly of type T.
        /// </summary>
        public static T RowValue<T>(DataRow row, string columnName)
        {
            object value = default(T);
            if ((row != null) && row.Table.Columns.Contains(columnName))
            {
                if (row[columnName] is T)
                {
                    value = row[columnName];
                }
            }

            return (T)(value);
        }

        /// <summary>
        /// Ordinal and case-insensitive, with two nulls counted as equal.
        /// </summary>
        public static bool StrEq(string s1, string s2)
        {
            return string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Trims the value, maps a trimmed "%%" (any case) to empty, and returns null or empty
        /// input unchanged.
        /// </summary>
        public static String TrimString(String str)
        {
            string s = str;
            if (!string.IsNullOrEmpty(str))
            {
                string s1 = str.Trim();
                s = s1;
                if (StrEq("%%", s1))
                {
                    s = string.Empty;
                }
            }

            return s;
        }
    }
}
