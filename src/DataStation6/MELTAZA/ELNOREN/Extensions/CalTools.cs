/*
 * Static helpers for the calendar: reflective reading and writing of public properties, item
 * lookups through the InformationManager singleton, and date and week arithmetic on the current
 * thread culture. FillFromInformationItem drives the write path. Each item property name goes
 * through CheckPropertyName, then SetPropertyValue, which consults SaveAllowed and turns strings
 * for Guid properties into Guids via GuidString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Extensions
{
    public class CalTools
    {
        #region Public members

        /// <summary>
        /// Null or any non-T input yields default(T): CastTo&lt;string&gt;(5) is null and
        /// CastTo&lt;int&gt;(null) is 0.
        /// </summary>
        public static T CastTo<T>(Object someObject)
        {
            var someBack = default(T);
            if (someObject is T)
                someBack = (T)someObject;

            return someBack;
        }

        /// <summary>
        /// Renames the item property names Details and Subject to DescriptionText and HeaderText;
        /// every other name passes through unchanged.
        /// </summary>
        public static string CheckPropertyName(string propertyName)
        {
            string propName = propertyName;

            if (StringUtilities.StrEq(propertyName, "Details"))
                propName = "DescriptionText";
            else if (StringUtilities.StrEq(propertyName, "Subject"))
                propName = "HeaderText";

            return propName;
        }

        /// <summary>
        /// DaysInMonth handles leap years: any February day of a leap year gives the 29th at
        /// 23:59:59, with milliseconds at zero.
        /// </summary>
        public static DateTime CurrentMonthEnd(DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59, 59);
        }

        public static DateTime CurrentMonthStart(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static void FillFromInformationItem(Object resource, IInformationItem informationItem)
        {
            // The try covers the whole loop, so an exception escaping SetPropertyValue, such as
            // one from a null resource, skips the remaining properties and is only printed.
            try
            {
                foreach (var kvp in informationItem.Properties)
                {
                    string propName = CheckPropertyName(kvp.Value.Name);

                    SetPropertyValue(resource, propName, kvp.Value.Value);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Returns an empty list when no InformationManager instance exists; otherwise RootItem is
        /// searched by the type's Name.
        /// </summary>
        public static IList<IInformationItem> FindMatchingItems(IInformationItemType infoType)
        {
            InformationManager infoMgr = InformationManager.GetInstance();
            IList<IInformationItem> infoItemList = new List<IInformationItem>();

            if (infoMgr != null)
                infoItemList = infoMgr.RootItem.FindMatchingItems(null, infoType.Name, true);

            return infoItemList;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so calling twice adds the same items
        /// twice.
        /// </summary>
        public static void FindMatchingItems(IInformationItemType infoType, IList<IInformationItem> infoItemList)
        {
            InformationManager infoMgr = InformationManager.GetInstance();

            if (infoMgr != null)
            {
                foreach (IInformationItem infoItem in infoMgr.RootItem.FindMatchingItems(null, infoType.Name, true))
                {
                    infoItemList.Add(infoItem);
                }
            }
        }

        /// <summary>
        /// Searches the passed root, not a manager root, for items matched by the name Company, and
        /// adds nothing when no manager instance exists.
        /// </summary>
        public static void FindCompaniesFromSite(IInformationItem companiesRootItem, IList<IInformationItem> infoItemList)
        {
            InformationManager infoMgr = InformationManager.GetInstance();

            if (infoMgr != null)
            {
                foreach (IInformationItem infoItem in companiesRootItem.FindMatchingItems(null, "Company", false))
                {
                    infoItemList.Add(infoItem);
                }
            }
        }

        public static void FindCompaniesFromSite(IInformationItemType infoType, IList<IInformationItem> infoItemList)
        {
            InformationManager infoMgr = InformationManager.GetInstance();

            if (infoMgr != null)
            {
                foreach (IInformationItem infoItem in infoMgr.SiteRootItem.FindMatchingItems(null, infoType.Name, false))
                {
                    infoItemList.Add(infoItem);
                }
            }
        }

        /// <summary>
        /// GetMember needs an exact, case-sensitive public name. If several members match, the last
        /// property seen wins, and null means none of them was a property.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(Object source, string propertyName)
        {
            PropertyInfo pi = null;
            Type sourceType = source.GetType();

            foreach (MemberInfo memInfo in sourceType.GetMember(propertyName))
            {
                if (memInfo.MemberType == MemberTypes.Property)
                {
                    pi = sourceType.GetProperty(memInfo.Name);
                }
            }

            return pi;
        }

        public static Object GetPropertyValue(Object source, string propertyName)
        {
            Object returnProperty = null;
            Type sourceType = source.GetType();
            // Reads only when exactly one public member has this name. A missing name or a
            // throwing getter therefore returns null, just as a property whose value is null does.
            MemberInfo[] members = sourceType.GetMember(propertyName);

            if (members.Length == 1)
            {
                PropertyInfo pi = sourceType.GetProperty(members[0].Name);
                if (pi.CanRead)
                {
                    try
                    {
                        returnProperty = pi.GetValue(source, null);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return returnProperty;
        }

        /// <summary>
        /// Empty or unparseable input gives a fresh random Guid on each call. strToRemove is
        /// skipped by length, not compared: with "LOC_" the first four characters are dropped
        /// whatever they are, and input shorter than strToRemove makes Substring throw.
        /// </summary>
        public static Guid GuidString(string strToParse, string strToRemove)
        {
            Guid returnString = Guid.NewGuid();
            Guid returnGuid;

            if (!string.IsNullOrEmpty(strToParse) &&
                Guid.TryParse(strToParse.Substring(strToRemove.Length), out returnGuid))
                returnString = returnGuid;

            return returnString;
        }

        public static List<PropertyInfo> ListProperties(Object source)
        {
            var list = new List<PropertyInfo>();

            // A null source gives an empty list rather than an exception.
            if (source != null)
            {
                Type sourceType = source.GetType();

                foreach (MemberInfo memInfo in sourceType.GetMembers())
                {
                    if (memInfo.MemberType == MemberTypes.Property)
                    {
                        PropertyInfo pi = sourceType.GetProperty(memInfo.Name);
                        list.Add(pi);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// A property without the attribute counts as writable. Only an attribute declared on this
        /// property counts, and AttributeUsage permits just one.
        /// </summary>
        public static bool SaveAllowed(PropertyInfo pi)
        {
            bool saveAllowed = true;

            var attr = pi.GetCustomAttributes(typeof(CalSaveAttribute), false) as CalSaveAttribute[];

            if (attr != null && attr.Length > 0)
                saveAllowed = attr[0].SaveAllowed;

            return saveAllowed;
        }

        public static void SetPropertyValue(Object source, string propertyName, object propertyValue)
        {
            Type sourceType = source.GetType();
            // Properties that are read-only, whose name does not match exactly one public member,
            // or that are marked CalSave(false) are skipped silently.
            MemberInfo[] members = sourceType.GetMember(propertyName);

            if (members.Length == 1)
            {
                PropertyInfo pi = sourceType.GetProperty(members[0].Name);
                if (pi.CanWrite)
                {
                    try
                    {
                        if (SaveAllowed(pi))
                        {
                            // A string for a Guid property is parsed whole, with an empty prefix,
                            // so "not-a-guid" stores a new random Guid.
                            if (pi.PropertyType == typeof(Guid) && propertyValue is string)
                                pi.SetValue(source, GuidString((string)propertyValue, string.Empty), null);
                            else
                                pi.SetValue(source, propertyValue, null);
                        }
                    }
                    catch (Exception e)
                    {
                        // SetValue type mismatches, such as a string for an int property, end here
                        // and leave the property unchanged.
                        Console.WriteLine(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// StringToObj&lt;int&gt;(null) gives 0, and StringToObj&lt;int&gt;("42") gives 42 through
        /// T's TypeDescriptor converter, whose exceptions on bad text are not caught.
        /// </summary>
        public static T StringToObj<T>(string s)
        {
            T returnTypedObject = default(T);

            if (s != null)
            {
                returnTypedObject =
                        (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(s);
            }

            return returnTypedObject;
        }

        /// <summary>
        /// The week rule and the Monday start are fixed regardless of culture; only the culture's
        /// calendar is used. Early-January days before the first four-day week get the previous
        /// year's last week number.
        /// </summary>
        public static int WeekNumber(DateTime date)
        {
            var uiCulture = Thread.CurrentThread.CurrentCulture;

            return uiCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static DateTime WeekStartDate(DateTime date)
        {
            var uiCulture = Thread.CurrentThread.CurrentCulture;
            DayOfWeek weekStart = uiCulture.DateTimeFormat.FirstDayOfWeek;
            // Counts the days back to the culture's FirstDayOfWeek, wrapped into 0 to 6: Wednesday
            // with a Monday start gives 2, and Sunday gives -1 + 7 = 6. With a culture whose week
            // does not start on Monday, these weeks differ from WeekNumber's.
            int dayDiff = (int)uiCulture.Calendar.GetDayOfWeek(date) - (int)weekStart;
            if (dayDiff < 0)
                dayDiff += 7;

            return date.AddDays(-dayDiff).Date;
        }

        #endregion
    }
}
