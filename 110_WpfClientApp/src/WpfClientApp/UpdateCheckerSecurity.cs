using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using MELTAZA.ELNOREN.Tools;

namespace WpfClientApp
{
    internal class UpdateCheckerSecurity
    {
        public static bool CheckLinksOnPage(string txt)
        {
            var valid = true;

            if (!string.IsNullOrEmpty(txt))
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(txt);
                // SelectNodes returns null rather than an empty collection when nothing matches,
                // hence the check below.
                HtmlNodeCollection links = doc.DocumentNode.SelectNodes("//a[@href]");
                if (links != null)
                {
                    foreach (HtmlNode link in links)
                    {
                        HtmlAttribute att = link.Attributes["href"];
                        // Every href is parsed as an absolute URI; a relative link makes the
                        // constructor throw, and the exception leaves this method.
                        var uri = new Uri(att.Value);
                        // Only the host is compared with the list, and the comparison ignores
                        // case; the first link whose host is not listed ends the scan.
                        if (string.IsNullOrEmpty(Validlinks.Find(x => string.Compare(x, uri.Host, StringComparison.OrdinalIgnoreCase) == 0)))
                        {
                            valid = false;
                            OBLogger.WriteOBLog("Page contains invalid link", string.Format("{0}", uri.Host), 0);
                            break;
                        }
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Prüfung ob URL www.evvodor.com hat
        /// </summary>
        /// <param name="uri">go uri object</param>
        public static bool HostChecked(Uri uri)
        {
            var check = false;

            if (uri != null)
            {
                //muss www.evvodor.com sein
                if (string.Compare("www.evvodor.com", uri.Host, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    check = true;
                }

                if (!check)
                {
                    OBLogger.WriteOBLog("Host is not www.evvodor.com", string.Format("{0}", uri.Host), 0);
                }
            }

            return check;
        }

        /// <summary>
        /// Entries are matched against URI hosts only, so each entry counts only where a link's
        /// host equals it exactly.
        /// </summary>
        private static readonly List<string> Validlinks = new List<string> { "www.evvodor.com", "startpage.html" };
    }
}
