/*
 * Extension-method versions of CalTools helpers for InformationItemFillable objects, working on
 * the public members returned by GetMembers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Extensions
{
    public static class CalExtensions
    {
        /// <summary>
        /// CalTools.CastTo as an extension of any object: default(T) unless the object is a T.
        /// </summary>
        public static T CastTo<T>(this Object someObject)
        {
            return CalTools.CastTo<T>(someObject);
        }

        /// <summary>
        /// No null guard: a null source throws NullReferenceException, whereas
        /// CalTools.ListProperties returns an empty list.
        /// </summary>
        public static List<PropertyInfo> ListProperties(this InformationItemFillable source)
        {
            Type sourceType = source.GetType();
            var list = new List<PropertyInfo>();

            foreach (MemberInfo memInfo in sourceType.GetMembers())
            {
                if (memInfo.MemberType == MemberTypes.Property)
                {
                    PropertyInfo pi = sourceType.GetProperty(memInfo.Name);
                    list.Add(pi);
                }
            }

            return list;
        }

        /// <summary>
        /// Matches names case-insensitively ("subject" finds Subject) and writes the first match.
        /// Unlike CalTools.SetPropertyValue, it makes no CalSaveAttribute check, does no Guid
        /// parsing, and lets SetValue exceptions reach the caller.
        /// </summary>
        public static void SetPropertyValue(this InformationItemFillable source, string propertyName, object propertyValue)
        {
            Type sourceType = source.GetType();

            foreach (MemberInfo memInfo in sourceType.GetMembers())
            {
                if (memInfo.MemberType == MemberTypes.Property && String.Compare(memInfo.Name, propertyName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    PropertyInfo info = sourceType.GetProperty(memInfo.Name);
                    // A read-only match ends the search without writing.
                    if (!info.CanWrite)
                        break;
                    info.SetValue(source, propertyValue, null);
                    break;
                }
            }
        }
    }
}
