/*
 * A serializable, bindable record of one attached file, holding its bytes, a compressed copy,
 * name, extension, type, size and an include flag. Setting Data also fills CompressedData while
 * that is still null. Image previews the file on disk named by FileName when its extension matches
 * a GDI+ image encoder. Change notifications are raised only for Data, FileName and Include.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace FeedbackDetails
{
    [Serializable()]
    public class Attachment : INotifyPropertyChanged
    {
        private byte[] data;
        private string filename;
        private bool include;

        public Attachment()
        {
            // New attachments start out included.
            include = true;
        }

        /// <summary>
        /// Chaining to this() sets Include to true before the properties are assigned.
        /// </summary>
        public Attachment(byte[] data, string type, string fileName, string fileExtension)
            : this()
        {
            Data = data;
            Type = type;
            FileName = fileName;
            FileExtension = fileExtension;
        }

        /// <summary>
        /// The event's backing field is excluded from serialization, so subscribers are not
        /// serialized with the attachment.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        public byte[] CompressedData { get; set; }

        public long FileSize { get; set; }

        public byte[] Data
        {
            get { return data; }
            set
            {
                data = value;
                // Only the first assignment seeds CompressedData, with the same array reference;
                // later Data changes leave it as it is.
                if (CompressedData == null)
                    CompressedData = value;
                OnPropertyChanged("Data");
            }
        }

        public string FileExtension { get; set; }

        public string FileName
        {
            get { return filename; }
            set
            {
                filename = value;
                OnPropertyChanged("FileName");
            }
        }

        public BitmapImage Image
        {
            get
            {
                // The preview is loaded from the path in FileName, not from Data, and a new
                // BitmapImage is built on every read.
                return
                    !string.IsNullOrEmpty(FileName) && (IsRecognisedImageFile(FileName) && File.Exists(FileName))
                        ? new BitmapImage(new Uri(FileName))
                        : null;
            }
        }

        public bool Include
        {
            get { return include; }
            set
            {
                include = value;
                OnPropertyChanged("Include");
            }
        }

        public string Type { get; set; }

        private static bool IsRecognisedImageFile(string fileName)
        {
            var ext = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(ext))
                return false;
            // Encoder extension lists look like "*.BMP;*.DIB", so "photo.JPG" becomes "*.jpg" for
            // the match.
            ext = "*" + ext.ToLowerInvariant();
            {
                var codecs = new List<string>();
                // Only encoders are listed, so a format GDI+ can decode but not encode is not
                // recognised.
                foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
                    codecs.AddRange(codec.FilenameExtension.ToLowerInvariant().Split(";".ToCharArray()));
                foreach (var codec in codecs)
                    if (codec.Equals(ext))
                        return true;
            }
            return false;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
