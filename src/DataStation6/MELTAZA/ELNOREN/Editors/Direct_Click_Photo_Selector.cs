/*
 * Defines the data and signatures for photo events: a highlight carries only the file path, while
 * a selection also carries the name, the image and its size; two parameterless internal delegates
 * take no data at all.
 */
using System;
using System.Drawing;

namespace MELTAZA.ELNOREN.Editors
{
    public class PhotoHighlightedEventArgs : EventArgs
    {
        public string photoPath;
        public PhotoHighlightedEventArgs(string photoPath)
        {
            this.photoPath = photoPath;
        }
    }

    public class PhotoSelectedEventArgs : EventArgs
    {
        public string photoName;
        public string photoPath;
        /// <summary>
        /// Width and height are passed in separately and are not read from this Image, so the
        /// caller must keep them consistent with it.
        /// </summary>
        public Image photo;
        public int photoWidth;
        public int photoHeight;

        public PhotoSelectedEventArgs(string photoName, string photoPath, Image photo, int photoWidth, int photoHeight)
        {
            this.photoName = photoName;
            this.photoPath = photoPath;
            this.photo = photo;
            this.photoWidth = photoWidth;
            this.photoHeight = photoHeight;
        }
    }

    public delegate void PhotoHighlightedEventHandler(PhotoHighlightedEventArgs e);
    public delegate void PhotoSelectedEventHandler(PhotoSelectedEventArgs e);

    internal delegate void ImageListThumbnailsAddThreadSafeThumbnailDelegate();
    internal delegate void ListViewThumbnailsRefreshDelegate();
}
