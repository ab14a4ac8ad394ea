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
                        // Every href is parsed as an absolute or relative URI; an href that
                        // cannot be parsed counts as an invalid link.
                        Uri uri;
                        var parsed = Uri.TryCreate(att.Value, UriKind.RelativeOrAbsolute, out uri);
                        var host = !parsed ? att.Value : (uri.IsAbsoluteUri ? uri.Host : uri.OriginalString);
                        // The host of an absolute link, or the text of a relative link, is compared
                        // with the list, and the comparison ignores case; the first link not listed ends the scan.
                        if (!parsed || string.IsNullOrEmpty(Validlinks.Find(x => string.Compare(x, host, StringComparison.OrdinalIgnoreCase) == 0)))
                        {
                            valid = false;
                            OBLogger.WriteOBLog("Page contains invalid link", string.Format("{0}", host), 0);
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
        /// Entries are matched against the host of absolute links and the text of relative links,
        /// so each entry counts only where that value equals it exactly.
        /// </summary>
        private static readonly List<string> Validlinks = new List<string> { "www.evvodor.com", "startpage.html" };
    }
}
