/*
 * Formats a numeric byte count for WPF binding as a whole-number size string in MB, KB or B.
 * Values that are not int or long become an empty string, and converting back returns the value
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public class ByteToMbConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is long || value is int)
            {
                long size = value is int ? (int) value : (long) value;
                // Integer division truncates, so the largest unit with a nonzero value wins:
                // 1,572,864 gives "1 MB", 1,048,575 gives "1023 KB", and 500 gives "500 B".
                long v = size/1024/1024;
                string ret = string.Format("{0} MB", v);
                if (v<=0)
                {
                    v = size/1024;
                    ret = string.Format("{0} KB", v);
                }
                if (v<=0)
                {
                    v = size;
                    ret = string.Format("{0} B", v);
                }
                return ret;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
