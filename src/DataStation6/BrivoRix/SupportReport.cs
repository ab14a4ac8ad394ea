/*
 * Bundles the OS snapshot and the product list into one XML document with root element DalteRex,
 * and converts it to and from a string with XmlSerializer. The constructor stamps the creation
 * time. The extra types passed to both serializers let the nested OsInfo and ProductInfoList
 * members be handled.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace BrivoRix
{
    [Serializable]
    [XmlRoot("DalteRex")]
    public class SupportReport
    {
        public SupportReport()
        {
            // The invariant culture gives the fixed month/day/year hour:minute:second form,
            // whatever the local settings.
            ReportCreated = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        public string ClientAppVersion { get; set; }

        public ProductInfoList ObProductInfo { get; set; }

        public OsInfo OperatingSystem { get; set; }

        public string ReportCreated { get; set; }

        public static string Serialize(SupportReport info)
        {
            string xml = string.Empty;
            if (info != null)
            {
                Type[] types = new Type[] { typeof(ProductInfo), typeof(OsInfo), typeof(ProductInfoList) };
                var serializer = new XmlSerializer(typeof(SupportReport), types);
                var writer = new StringWriter();
                serializer.Serialize(writer, info);
                xml = writer.ToString();
            }
            return xml;
        }

        public static SupportReport Deserialize(string data)
        {
            // Doubled quotes are collapsed first, so version=""1.0"" becomes version="1.0". A null
            // string throws here, outside the try, and malformed XML returns null.
            data = data.Replace("\"\"", "\"");
            Type[] types = new Type[] { typeof(ProductInfo), typeof(OsInfo), typeof(ProductInfoList) };
            var serializer = new XmlSerializer(typeof(SupportReport), types);
            var reader = new StringReader(data);
            try
            {
                return (serializer.Deserialize(reader) as SupportReport);
            }
            catch (Exception ex)
            {
            }
            return null;
        }
    }
}
