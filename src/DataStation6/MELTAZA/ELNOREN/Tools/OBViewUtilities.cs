using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Conversions between stored images, GDI+ bitmaps and WPF images, and rendering of WPF
    /// elements to bitmaps.
    /// </summary>
    public static class OBViewUtilities
    {
        /// <summary>
        /// The bitmap that the stored image bytes (any format GDI+ reads) hold.
        /// </summary>
        public static Bitmap ConvertToBitmap(byte[] imageData)
        {
            using (MemoryStream stream = new MemoryStream(imageData))
            using (Bitmap streamed = new Bitmap(stream))
            {
                return new Bitmap(streamed);
            }
        }

        public static BitmapSource ConvertToBitmapSource(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// The visual drawn into a bitmap of the given size; null for an empty size.
        /// </summary>
        public static Bitmap RenderVisualToBitmap(Visual visual, int width, int height)
        {
            if (visual == null || width <= 0 || height <= 0)
            {
                return null;
            }
            RenderTargetBitmap target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            target.Render(visual);
            return ToBitmap(target);
        }

        /// <summary>
        /// The element drawn at the given scale, as a PNG-backed bitmap.
        /// </summary>
        public static Bitmap GetPngImage(UIElement element, double scale)
        {
            if (element == null || element.RenderSize.Width <= 0 || element.RenderSize.Height <= 0)
            {
                return null;
            }
            int width = (int)Math.Ceiling(element.RenderSize.Width * scale);
            int height = (int)Math.Ceiling(element.RenderSize.Height * scale);
            RenderTargetBitmap target = new RenderTargetBitmap(width, height, 96 * scale, 96 * scale, PixelFormats.Pbgra32);
            target.Render(element);
            return ToBitmap(target);
        }

        private static Bitmap ToBitmap(BitmapSource source)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;
                return ConvertToBitmap(stream.ToArray());
            }
        }
    }
}
