/*
 * Produces the standard page header from the StandardHeader template, with either a
 * caller-supplied logo or the default slogan image and optional custom header text.
 * GetFrameworkElementForInfo builds once and caches the result, while GetFrameworkElementCopy
 * builds a new element each call from the same stored settings. SetCustomText and SetLogo change
 * the cached element at once if it exists and record the value so later copies match.
 */
using System;
using System.Windows;
using MELTAZA.ELNOREN.Printing.Extensions;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Printing;
using MELTAZA.ELNOREN.Printing.Properties;
using System.Reflection;

namespace MELTAZA.ELNOREN.Printing
{
    public class ZalleRaSubReportStandardHeader : IOBPrintSubReport
    {
        private System.Windows.FrameworkElement cachedElement = null;

        private System.Drawing.Bitmap customLogo = null;
        private string customText = null;
        private bool useCustomLogo = false;
        /// <summary>
        /// useCustomText turns on with any SetCustomText call, even with null, while useCustomLogo
        /// needs a non-null logo; neither flag is ever reset.
        /// </summary>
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
            // ResourcesRoot must be set before the first build, since the cached element is not
            // rebuilt when it changes.
            LoadPrintTemplates templates = new LoadPrintTemplates("StandardHeader", System.Reflection.Assembly.GetExecutingAssembly(), ResourcesRoot);
            var fe = templates.NewTemplateObject;
            if (useCustomLogo)
                DSPrintTools.ShowImage(fe, "CustomSlogan", customLogo);
            else
                DSPrintTools.ShowImage(fe, "EvvoDorSlogan", Resources.evvodor_blue);

            if (useCustomText)
                DSPrintTools.SetTextBlockText(fe, "CustomHeader", customText);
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
                DSPrintTools.SetTextBlockText(cachedElement, "CustomHeader", customText);
            }
            this.useCustomText = true;
            this.customText = customText;
        }

        public void SetLogo(System.Drawing.Bitmap customLogo)
        {
            if (cachedElement != null)
            {
                DSPrintTools.ShowImage(cachedElement, "CustomSlogan", customLogo);
            }
            // A null logo is still passed to the cached element, but it does not switch on the
            // custom logo. Later copies therefore keep the default slogan unless a logo was set
            // earlier.
            this.customLogo = customLogo;

            if (this.customLogo != null)
            {
                this.useCustomLogo = true;
            }
        }
    }
}
