/*
 * Produces the calendar schedule page header from the CalendarScheduleHeader template, showing a
 * custom or the default slogan image and optional custom text. GetFrameworkElementForInfo builds
 * one element and caches it, while GetFrameworkElementCopy builds a fresh one on every call. The
 * setters patch the cached element if it exists and remember the value for later builds.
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
    public class ZalleRaCalendarScheduleHeader : IOBPrintSubReport
    {
        private System.Windows.FrameworkElement cachedElement = null;

        private System.Drawing.Bitmap customLogo = null;
        private string customText = null;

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
            // ResourcesRoot is read here, so it must be set before the first build; changing it
            // later leaves the cached element as it was.
            LoadPrintTemplates templates = new LoadPrintTemplates("CalendarScheduleHeader", System.Reflection.Assembly.GetExecutingAssembly(), ResourcesRoot);
            var fe = templates.NewTemplateObject;
            // Here a null field means no customisation, so calling a setter with null makes later
            // copies fall back to the default slogan or the template's own text.
            if (customLogo != null)
                DSPrintTools.ShowImage(fe, "CustomSlogan", customLogo);
            else
                      DSPrintTools.ShowImage(fe, "EvvoDorSlogan", Resources.evvodor_blue);

            if (customText != null)
                DSPrintTools.SetTextBlockText(fe, "CustomHeader", customText);
            // Measuring with unbounded space and then arranging at the desired size gives the
            // element its natural size without a parent.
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
            this.customText = customText;
        }

        public void SetLogo(System.Drawing.Bitmap customLogo)
        {
            if (cachedElement != null)
            {
                DSPrintTools.ShowImage(cachedElement, "CustomSlogan", customLogo);
            }
            this.customLogo = customLogo;
        }
    }
}
