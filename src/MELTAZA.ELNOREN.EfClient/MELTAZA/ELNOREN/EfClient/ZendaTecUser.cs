/*
 * Looks up the current Windows user name in Active Directory, searching from the searcher's
 * default root by SAMAccountName. It returns that account's objectSid in SDDL string form, or an
 * empty string when no account or SID is found.
 */
using System;
using System.Linq;
using System.Text;
using System.DirectoryServices;

namespace MELTAZA.ELNOREN.EfClient
{
    public static class ZendaTecUser
    {
        public static string FindSIDForCurrentADUserName()
        {
            var returnValue = String.Empty;

            // The name is escaped so that characters in it cannot change the structure of the
            // filter.
            string sUser = EscapeLdapFilterValue(Environment.UserName);
            DirectorySearcher ds = new DirectorySearcher();
            ds.Filter = "(SAMAccountName=" + sUser + ")";
            ds.PropertiesToLoad.Add("objectSid");
            SearchResult sr = ds.FindOne();
            if (sr != null && sr.Properties["objectSid"].Count > 0)
            {
                returnValue = ConvertSIDByteArrayToSDDL((byte[])sr.Properties["objectSid"][0]);
            }

            return returnValue;
        }

        private static string ConvertSIDByteArrayToSDDL(byte[] bytes)
        {
            // The bytes must form a valid binary SID; otherwise the constructor throws.
            var sid = new System.Security.Principal.SecurityIdentifier(bytes, 0);
            return sid.ToString();
        }

        /// <summary>
        /// Replaces backslash, asterisk, both parentheses and NUL with a backslash and their two
        /// hex digits, so "a*b" becomes "a\2ab". A null value gives an empty string.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            var builder = new StringBuilder();
            foreach (char c in value ?? String.Empty)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }
            return builder.ToString();
        }
    }
}
