/*
 * Loads a WPF image compiled as a resource into this code's own assembly, by building a pack URI
 * from the assembly's short name and decoding it with BitmapFrame.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.IO;

namespace ReminderIcons
{
    public class RetrieveImage
    {
        public static ImageSource GetImage(string imageName)
        {
            return
                GetImageSourceFromResource( Assembly.GetExecutingAssembly().GetName().Name, imageName);
        }

        private static ImageSource GetImageSourceFromResource(String psAssemblyName, String psResourceName)
        {
            String lsUri = "pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName;
            return
                BitmapFrame.Create(new Uri(lsUri, UriKind.RelativeOrAbsolute));
        }
    }
}
