using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace BrivoRix
{
    /// <summary>
    /// Root of the support report sent as XML.
    /// </summary>
    [Serializable]
    [XmlRoot("DalteRex")]
    public class DalteRex
    {
        public DalteRex()
        {
            // Uses invariant format so the timestamp reads the same on every locale, for example
            // "05/31/2024 14:02:11".
            ReportCreated = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        public string ClientAppVersion { get; set; }

        public ProductInfoList ObProductInfo { get; set; }

        public OsInfo OperatingSystem { get; set; }

        public string ReportCreated { get; set; }

        public static string Serialize(DalteRex info)
        {
            string xml = string.Empty;
            if (info != null)
            {
                Type[] types = new Type[] { typeof(ProductInfo), typeof(OsInfo), typeof(ProductInfoList) };
                var serializer = new XmlSerializer(typeof(DalteRex), types);
                var writer = new StringWriter();
                serializer.Serialize(writer, info);
                xml = writer.ToString();
            }
            return xml;
        }

        /// <summary>
        /// Doubled quotes are collapsed before parsing, which also changes any legitimate "" inside
        /// values. Returns null on malformed XML; a null data argument throws.
        /// </summary>
        public static DalteRex Deserialize(string data)
        {
            data = data.Replace("\"\"", "\"");
            Type[] types = new Type[] { typeof(ProductInfo), typeof(OsInfo), typeof(ProductInfoList) };
            var serializer = new XmlSerializer(typeof(DalteRex), types);
            var reader = new StringReader(data);
            try
            {
                return (serializer.Deserialize(reader) as DalteRex);
            }
            catch (Exception ex)
            {
            }
            return null;
        }
    }
}
