/*
 * Produces the order page header from the OrderHeader template, showing a custom logo or the
 * default slogan and optional custom header text. GetFrameworkElementForInfo builds once and
 * caches, while GetFrameworkElementCopy builds a new element on each call. SetCustomText and
 * SetLogo update the cached element if it has been built and store the value for every later
 * build.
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
    public class ZalleRaSubReportOrderHeader : IOBPrintSubReport
    {
        private System.Windows.FrameworkElement cachedElement = null;

        private System.Drawing.Bitmap customLogo = null;
        private string customText = null;
        /// <summary>
        /// Each flag turns true on any setter call, even with null, and is never reset. From then
        /// on, builds use the stored value instead of the default.
        /// </summary>
        private bool useCustomLogo = false;
        private bool useCustomText = false;

        public string ResourcesRoot { get; set; }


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
            // ResourcesRoot must be set before the first build, because the cached element is not
            // rebuilt when it changes.
            LoadPrintTemplates templates = new LoadPrintTemplates("OrderHeader", System.Reflection.Assembly.GetExecutingAssembly(), ResourcesRoot);
            var fe = templates.NewTemplateObject;
            if (useCustomLogo)
                DSPrintTools.ShowImage(fe, "CustomSlogan", customLogo);
            else
                DSPrintTools.ShowImage(fe, "EvvoDorSlogan", Resources.evvodor_blue);

            if (useCustomText)
                DSPrintTools.SetTextBlockText(fe, "CustomHeader", customText);
            // Lays the element out at its own content size, so its DesiredSize is known before it
            // is placed on a page.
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
            this.useCustomLogo = true;
            this.customLogo = customLogo;
        }
    }
}
