/*
 * Produces the standard page footer from the StandardFooter template, filling in footer text,
 * today's date in long form and a logo loaded as CompetenceCenter.jpg. The footer text is the
 * custom text once SetCustomText has been called, otherwise text loaded from
 * StandardFooterText.txt through the template loader. The first build is cached for
 * GetFrameworkElementForInfo, and GetFrameworkElementCopy rebuilds on every call. The footer takes
 * no custom logo.
 */
using System;
using System.Linq;
using System.Windows;
using MELTAZA.ELNOREN.Printing.Extensions;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Printing;
using MELTAZA.ELNOREN.Printing.Properties;
using System.Reflection;
namespace MELTAZA.ELNOREN.Printing
{
    public class ZalleRaSubReportStandardFooter : IOBPrintSubReport
    {
        private System.Windows.FrameworkElement cachedElement = null;

        private string customText = null;
        private bool useCustomText = false;

        public string ResourcesRoot { get; set; }

        /// <summary>Gets (or loads if required) the actual framework element.</summary>
        /// <returns>May be null when it can't be loaded.</returns>
        public System.Windows.FrameworkElement GetFrameworkElementForInfo()
        {
            if (cachedElement == null)
            {
                cachedElement = this.LoadFrameworkElement();
            }
            return cachedElement;
        }

        private System.Windows.FrameworkElement LoadFrameworkElement()
        {
            LoadPrintTemplates templates = new LoadPrintTemplates("StandardFooter", System.Reflection.Assembly.GetExecutingAssembly(), ResourcesRoot);
            var fe = templates.NewTemplateObject;
            string footerText = "";
            // Any SetCustomText call, even with null, switches every later build to the stored
            // text instead of the file text.
            if (useCustomText)
                footerText = customText;
            else
            {
                // read from text file
                footerText = templates.LoadText(System.Reflection.Assembly.GetExecutingAssembly(), "StandardFooterText.txt", Resources.StandardFooterText);
            }
            DSPrintTools.SetTextBlockText(fe, "StandardFooterText", footerText);
            // The date is taken when the element is built, in the current culture's long date
            // format. The cached element therefore keeps the date of its first build, while each
            // copy shows the date it was made.
            DSPrintTools.SetTextBlockText(fe, "StandardFooterDate", DateTime.Now.Date.ToLongDateString());
            // The logo is loaded again on every build rather than kept in a field.
            System.Drawing.Bitmap logo = templates.LoadImage(System.Reflection.Assembly.GetExecutingAssembly(), "CompetenceCenter.jpg");
            DSPrintTools.ShowImage(fe, "CompetenceCentre", logo);
            fe.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            fe.Arrange(new Rect(0, 0, fe.DesiredSize.Width, fe.DesiredSize.Height));
            return fe;
        }

        public System.Windows.FrameworkElement GetFrameworkElementCopy()
        {
            return this.LoadFrameworkElement();
        }

        public void SetCustomText(string customText)
        {
            if (cachedElement != null)
            {
                // Footer custom text goes into the StandardFooterText block, not a CustomHeader
                // block as in the headers.
                DSPrintTools.SetTextBlockText(cachedElement, "StandardFooterText", customText);
            }
            this.useCustomText = true;
            this.customText = customText;
        }

        public void SetLogo(System.Drawing.Bitmap customLogo)
        {
            // Not implemented
        }
    }
}
