/*
 * Loads a WPF resource dictionary from a XAML file in the DataStation6 assembly and exposes four
 * of its entries as typed properties. The dictionary is loaded once per instance, in the
 * constructor, and every getter reads from it by a fixed key. Each getter returns null when the
 * key is missing or its value has a different type.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.CI
{
    public class OBColor
    {
        private ResourceDictionary myresourcedictionary;

        public OBColor()
        {
            myresourcedictionary = new ResourceDictionary();

            // Setting Source loads and parses the XAML here, so a missing or malformed file makes
            // the constructor throw instead of a getter.
            myresourcedictionary.Source = new Uri("/DataStation6;component/OBColor.xaml", UriKind.RelativeOrAbsolute);
        }

        public SolidColorBrush ObSegmentsHandleBackBrush
        {
            get 
            {
                SolidColorBrush solidColorBrush = null;

                // The "as" cast turns a wrongly typed entry into null: a key holding a
                // LinearGradientBrush gives null, not an exception.
                if (myresourcedictionary != null && myresourcedictionary.Contains("ObSegmentsHandleBackBrush"))
                {
                    solidColorBrush = myresourcedictionary["ObSegmentsHandleBackBrush"] as SolidColorBrush;
                }

                return solidColorBrush;
            }
        }

        public SolidColorBrush OboBlue20Brush
        {
            get
            {
                SolidColorBrush solidColorBrush = null;

                if (myresourcedictionary != null && myresourcedictionary.Contains("OboBlue20Brush"))
                {
                    solidColorBrush = myresourcedictionary["OboBlue20Brush"] as SolidColorBrush;
                }

                return solidColorBrush;
            }
        }

        public DrawingBrush OboBlue20Background
        {
            get
            {
                DrawingBrush brush = null;

                if (myresourcedictionary != null && myresourcedictionary.Contains("OboBlue20Background"))
                {
                    brush = myresourcedictionary["OboBlue20Background"] as DrawingBrush;
                }

                return brush;
            }
        }

        /// <summary>
        /// The key holds a Style rather than a brush, so callers apply it to an element's Style
        /// property.
        /// </summary>
        public Style MeasurementBackground
        {
            get
            {
                Style style = null;

                if (myresourcedictionary != null && myresourcedictionary.Contains("MeasurementBackground"))
                {
                    style = myresourcedictionary["MeasurementBackground"] as Style;
                }

                return style;
            }
        }
    }
}
