/*
 * Static helpers that fill in the named elements of a printed page's template. PageTemplate finds
 * the template inside a PageContent, and the other helpers look up an element by name with
 * FindName and set its text, font, image, style, selection or visibility. A setter does nothing
 * when the template is null or the named element is missing or of another type. PageNumber returns
 * the next counter, so the caller passes its result to the following page. Images from
 * System.Drawing bitmaps reach WPF through BitmapSource.
 */
using System;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Forms.Controls.WPF;

namespace MELTAZA.ELNOREN.Printing
{
    public class DSPrintTools
    {
        /// <summary>
        /// Returns a copy of the named sub-report only when a page template exists and the report's
        /// dictionary holds the name. Otherwise it returns null. The template is checked for null
        /// and not used beyond that.
        /// </summary>
        public static FrameworkElement SubReportClone(string subReportName, IOBPrintReport printReport, FrameworkElement pageTemplate)
        {
            if (pageTemplate != null && printReport.AvailableSubReports.ContainsKey(subReportName))
            {
                return printReport.AvailableSubReports[subReportName].GetFrameworkElementCopy();
            }

            return null;
        }

        /// <summary>
        /// Writes "current/total" into the element named PageNumber and returns the counter plus
        /// one. For example, 3 with a ten-page document writes "3/10" and returns 4. With a null
        /// template the counter comes back unchanged.
        /// </summary>
        public static int PageNumber(int pageCount, IOBPrintReport printReport, FrameworkElement pageTemplate)
        {
            if (pageTemplate != null)
            {
                string pnText = pageCount.ToString() + "/" + printReport.PrintDocument.Pages.Count.ToString();

                DSPrintTools.SetTextBlockText(pageTemplate, "PageNumber", pnText);
                pageCount++;
            }

            return pageCount;
        }

        /// <summary>
        /// Sets the MainDateText element to an empty string when a template is given.
        /// </summary>
        public static void PrintDate(FrameworkElement pageTemplate)
        {
            if (pageTemplate != null)
            {
                DSPrintTools.SetTextBlockText(pageTemplate, "MainDateText", string.Empty);
            }
        }

        #region Page functions

        /// <summary>
        /// Looks for an element named "PageTemplate" under the content's child. If the content has
        /// no child, the result is null.
        /// </summary>
        public static FrameworkElement PageTemplate(PageContent pageContent)
        {
			FrameworkElement pageTemplate = null;

			if (pageContent.Child != null)
			{
				pageTemplate = DSFixedPage.FindElement(pageContent.Child, "PageTemplate");
			}


			return pageTemplate;
        }

		/// <summary>
		/// Acts only on a FlipPanel. A null bitmap leaves the current background in place. Uniform
		/// stretch scales the image to fit without changing its aspect ratio.
		/// </summary>
		public static void FlipPanelBackground(FrameworkElement template, string elementName, System.Drawing.Bitmap bitmap)
		{
			if (template != null)
			{
				FlipPanel panel = template.FindName(elementName) as FlipPanel;
				if (panel != null && bitmap != null)
				{
					ImageBrush brush = new ImageBrush();
					brush.Stretch = Stretch.Uniform;
					brush.ImageSource = BitmapSource(bitmap);

					panel.BeginInit();
					panel.Background = brush;
					panel.UpdateLayout();
					panel.EndInit();
				}				
			}
		}
		
		/// <summary>
		/// A null bitmap hides the Image rather than clearing its source. Hidden keeps the
		/// element's layout space, unlike Collapsed.
		/// </summary>
		public static void ShowImage(FrameworkElement template, string elementName, System.Drawing.Bitmap bitmap)
		{
			if (template != null)
			{
				Image img = template.FindName(elementName) as Image;

				if (img != null)
				{
					if (bitmap != null)
					{
						img.BeginInit();
						img.Source = BitmapSource(bitmap);
						img.UpdateLayout();
						img.EndInit();
					}
					else
					{
						img.Visibility = Visibility.Hidden;
					}
				}
			}
		}
		
		internal static BitmapSource BitmapSource(System.Drawing.Bitmap bitmap)
		{
			// The whole bitmap is converted with no palette, because of the zero handle and the
			// empty rectangle. The GDI bitmap is not owned by the managed Bitmap, so it is
			// deleted here even when the conversion throws.
			IntPtr hBitmap = bitmap.GetHbitmap();
			try
			{
				return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
						hBitmap,
						IntPtr.Zero,
						Int32Rect.Empty,
						BitmapSizeOptions.FromEmptyOptions());
			}
			finally
			{
				Editors.LegacyEditorWrapper.DeleteObject(hBitmap);
			}
		}
		
		public static void SetSideSelector(FrameworkElement template, string elementName, Side side)
		{
			if (template != null)
			{
				SideSelector selector = template.FindName(elementName) as SideSelector;
				if (selector != null)
				{
					selector.Side = side;
				}
			}
		}

        public static void SetRadioButton(FrameworkElement template, string elementName, bool isChecked)
        {
            if (template != null)
            {
                RadioButton selector = template.FindName(elementName) as RadioButton;
                if (selector != null)
                {
                    selector.IsChecked = isChecked;
                }
            }
        }

		public static void SetNumericTextBox(FrameworkElement template, string elementName, string txt)
		{
			if (template != null)
			{
				NumericTextBox textBox = template.FindName(elementName) as NumericTextBox;
				if (textBox != null)
				{
					textBox.Text = txt;
				}
			}
		}

		/// <summary>
		/// The font family is always replaced. The size changes only when fontSize is above zero,
		/// so 0 keeps the current size. A TextBlock is tried first, then a Label; other element
		/// types are ignored.
		/// </summary>
		public static void SetTextFont(FrameworkElement template, string elementName, string fontFamilyName, int fontSize)
		{
			if (template != null)
			{
				TextBlock txtblock = template.FindName(elementName) as TextBlock;

				if (txtblock != null)
				{
					txtblock.FontFamily = new FontFamily(fontFamilyName);
                    if (fontSize > 0)
                    {
                        txtblock.FontSize = fontSize;
                    }
				}
				else
				{
					Label label = template.FindName(elementName) as Label;
					if (label != null)
					{
						label.FontFamily = new FontFamily(fontFamilyName);
                        if (fontSize > 0)
                        {
                            label.FontSize = fontSize;
                        }
					}
				}
			}
		}

        /// <summary>
        /// A null style leaves the panel's style unchanged.
        /// </summary>
        public static void SetMeasurementBackground(FrameworkElement template, string elementName, Style st)
        {
            if (template != null && st != null)
            {
                StackPanel stackPanel = template.FindName(elementName) as StackPanel;
                if (stackPanel != null)
                {
                    stackPanel.Style = st;
                }
            }
        }

        /// <summary>
        /// Builds a new collection of installed fonts on each call and compares family names
        /// exactly, so the match is case-sensitive. The loop stops at the first hit.
        /// </summary>
        public static Boolean FontInstalled(string fontFamilyName)
        {
            bool bRet = false;
            System.Drawing.Text.InstalledFontCollection fontsCollection = new System.Drawing.Text.InstalledFontCollection();

            if (fontsCollection != null)
            {
                System.Drawing.FontFamily[] fontFamilies = fontsCollection.Families;

                if (fontFamilies != null)
                {
                    for (int i = 0; i < fontFamilies.Length; i++)
                    {
                        if (fontFamilies[i].Name == fontFamilyName)
                        {
                            bRet = true;
                            break;
                        }
                    }
                }
            }

            return bRet;
        }

		/// <summary>
		/// A TextBlock gets the string as Text. Failing that, a Label gets it as Content.
		/// </summary>
		public static void SetTextBlockText(FrameworkElement template, string elementName, string txt)
		{
			if (template != null)
			{
				TextBlock txtBlock = template.FindName(elementName) as TextBlock;
				if (txtBlock != null)
				{
					txtBlock.Text = txt;
				}
				else
				{
					Label label = template.FindName(elementName) as Label;
					if (label != null)
					{
						label.Content = txt;
					}
				}
			}
		}

		public static void SetTextBoxText(FrameworkElement template, string elementName, string txt)
		{
			if (template != null)
			{
				TextBox textBox = template.FindName(elementName) as TextBox;
				if (textBox != null)
				{
					textBox.Text = txt;
				}
			}
		}

		public static void HideElement(FrameworkElement template, string elementName)
		{
			if (template != null)
			{
				FrameworkElement element = template.FindName(elementName) as FrameworkElement;
				if (element != null)
				{
					element.Visibility = Visibility.Hidden;
				}
			}
		}

		/// <summary>
		/// A DockPanel receives the control docked at the top, and the resize handler is attached
		/// on each call. If no DockPanel has that name, the StackPanel helper is tried with the
		/// same name.
		/// </summary>
		public static void AddControlToPanel(FrameworkElement template, string panelname, UIElement control)
		{
			if (template != null)
			{
				DockPanel panel = template.FindName(panelname) as DockPanel;
				if (panel != null)
				{
					panel.Children.Add(control);
					panel.SizeChanged += new SizeChangedEventHandler(panel_SizeChanged);

					DockPanel.SetDock(control, Dock.Top);
				}
				else
				{
					DSPrintTools.AddControlToStackPanel(template, panelname, control);
				}
			}
		}

		/// <summary>
		/// Scales only the panel's first child, and only when it is a UserControl taller than the
		/// panel. A 600-high control in a 300-high panel gets a uniform scale of 0.5. A control
		/// that fits is never enlarged, and a transform already set stays.
		/// </summary>
		private static void panel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			DockPanel panel = sender as DockPanel;

			if (panel != null && panel.Children.Count > 0)
			{
				UserControl uc = panel.Children[0] as UserControl;
				if (uc != null)
				{
					if (uc.ActualHeight > panel.ActualHeight)
					{
						double scale = panel.ActualHeight / uc.ActualHeight;
						ScaleTransform myScaleTransform = new ScaleTransform(scale, scale);
						uc.LayoutTransform = myScaleTransform;
					}
				}
			}
		}
		/// <summary>
		/// The template must be non-null here. AddControlToPanel calls this only after its own null
		/// check.
		/// </summary>
		public static void AddControlToStackPanel(FrameworkElement template, string panelname, UIElement control)
		{
			StackPanel stack = template.FindName(panelname) as StackPanel;

			if (stack != null)
			{
				stack.Children.Add(control);
			}
		}		
		#endregion Page functions
	}
}
