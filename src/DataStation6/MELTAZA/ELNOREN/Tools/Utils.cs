/*
 * Gathers static helpers for finding assembly files and folders, gzip compression of byte arrays,
 * case-insensitive string checks and a fixed lower date bound. The path helpers all go through
 * GetExecutingDirectoryForAssembly or GetExecutingFullpathForAssembly, which turn a null assembly
 * into an empty string. The "current" variants resolve the assembly of whoever calls them, while
 * GetExecutingDirectoryOfProcessExe uses the process entry assembly. Compress and Uncompress are
 * inverses, and both pass null through as null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Tools
{
    public static class RalleRexUtils
    {
        #region "Uncategorized stuff"

        /// <summary>
        /// Checks, ignoring case, whether the command line arguments contain the given parameter.
        /// </summary>
        /// <returns>Returns True if the parameter is present.</returns>
        public static bool CommandLineContains(string commandLineParameter, string[] commandLineArgs)
        {
            RalleRex.StrEqualityComparer strEq = new RalleRex.StrEqualityComparer();
            // The comparer ignores case under ordinal rules, so "-DEBUG" matches "-debug";
            // commandLineArgs must not be null, because Enumerable.Contains throws on a null
            // source.
            return (commandLineArgs.Contains(commandLineParameter, strEq));
        }

        public static string GetExecutingDirectoryForAssembly(Assembly assembly)
        {
            if (assembly != null)
            {
                // Gives the folder part of the assembly's file location, without the file name.
                return Path.GetDirectoryName(assembly.Location);
            }

            return "";
        }

        public static string GetExecutingFullpathForAssembly(Assembly assembly)
        {
            if (assembly != null)
            {
                return assembly.Location;
            }

            return "";
        }

        public static string GetExecutingFullpathForCurrentAssembly()
        {
            // GetCallingAssembly resolves the assembly of the method that called this one, so the
            // result depends on the caller, not on this class.
            return GetExecutingFullpathForAssembly(Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Returns the directory that the current application is running from.
        /// </summary>
        public static string GetExecutingDirectoryForCurrentAssembly()
        {
            return GetExecutingDirectoryForAssembly(Assembly.GetCallingAssembly());
        }

        public static string FailedOrderFolder
        {
            get
            {
                // Combines the user's Personal (Documents) folder with a fixed subfolder name; the
                // folder is not created here.
                return Path.Combine(
                    Environment.GetFolderPath(
                    Environment.SpecialFolder.Personal),
                    "Fabrikam Orders");
            }
        }


        public static string GetExecutingDirectoryOfProcessExe()
        {
            // GetEntryAssembly can be null in processes started from unmanaged code, and in that
            // case the null check below returns an empty string.
            return GetExecutingDirectoryForAssembly(Assembly.GetEntryAssembly());
        }

        public static string GetAssemblyAttribute<T>(Func<T, string> value) where T : Attribute
        {
            // Reads the attribute from the assembly that holds this class; if the attribute is
            // missing, the cast yields null and that null is passed to the selector, which must
            // cope with it.
            T attribute = (T)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T));
            // For example, GetAssemblyAttribute<AssemblyTitleAttribute>(a => a.Title) returns the
            // title text.
            return value(attribute);
        }

        public static byte[] Compress(byte[] value)
        {
            byte[] returnValue = null;
            if (value != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(ms,
                        System.IO.Compression.CompressionMode.Compress))
                    {
                        gzip.Write(value, 0, value.Length);
                        // Closing the gzip stream writes its final block and footer into the
                        // memory stream; reading the array before this would give truncated data.
                        // MemoryStream.ToArray still works after the stream is closed.
                        gzip.Close();
                        returnValue = ms.ToArray();
                    }
                }
            }
            return returnValue;
        }

        public static byte[] Uncompress(byte[] compressedValue)
        {
            byte[] theReturn = null;
            if (compressedValue != null)
            {
                using (MemoryStream ms = new MemoryStream(compressedValue))
                {
                    using (MemoryStream mso = new MemoryStream())
                    {
                        using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(ms,
                        System.IO.Compression.CompressionMode.Decompress))
                        {
                            // Decompresses the whole input into the output buffer; input that is
                            // not valid gzip data makes the gzip stream throw.
                            gzip.CopyTo(mso);
                            theReturn = mso.ToArray();
                        }
                    }
                }
            }
            return theReturn;
        }

        #endregion
    }

    public static class StringUtilities
    {
        /// <summary>
        /// Checks if a string contains another string in a case insensitive manner.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comparisonType)
        {
            // A null or empty value on either side gives false, so an empty search string is never
            // reported as found.
            return !string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(toCheck) && source.IndexOf(toCheck, System.StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Does a string equal comparison.  Ignoring case
        /// </summary>
        /// <returns>Returns True if strings are equal</returns>
        public static bool StrEq(this string source, string toCheck)
        {
            bool returnVal = false;
            // Two nulls compare equal and give true, while null against any non-null string gives
            // false.
            if (string.Compare(source, toCheck, StringComparison.OrdinalIgnoreCase) == 0)
            {
                returnVal = true;
            }
            return returnVal;
        }
    }

    public static class DateTimeExtension
    {
        /// <summary>
        /// Works around SQLDateTime min date
        /// </summary>
        /// <returns>Returns Min DateTime</returns>
        public static DateTime MinValueSqlServer(this DateTime valueDateTime)
        {
            // The receiver is not read; every call returns the same fixed date, which lies after
            // the earliest value SQL Server's datetime type accepts.
            return new DateTime(1800, 1, 1);
        }
    }


}
