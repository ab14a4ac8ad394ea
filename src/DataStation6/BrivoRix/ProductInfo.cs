/*
 * Plain data types for installed products, and a list that XmlSerializer turns into a
 * ProductInfoList document. ProductInfo holds strings read from Windows Installer or the registry,
 * while ProductInfoList adds, merges and searches them and is embedded in SupportReport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BrivoRix
{
    [Serializable]
    public class ProductInfo
    {
        public ProductInfo()
        {
        }

        public ProductInfo(string productName, string productVersion)
        {
            ProductName = productName;
            ProductVersion = productVersion;
        }

        public string InstallDate { get; set; }

        public string InstallLocation { get; set; }

        public string Language { get; set; }

        public string ProductCode { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string Publisher { get; set; }
    }

    [XmlRoot("ProductInfoList")]
    [XmlInclude(typeof(ProductInfo))]
    public class ProductInfoList
    {
        /// <summary>
        /// A public field, so XmlSerializer writes and reads the entries.
        /// </summary>
        public List<ProductInfo> ProductInfos = new List<ProductInfo>();

        /// <summary>
        /// Returns an empty string for null; the XML declaration names UTF-16 because the text goes
        /// through a StringWriter.
        /// </summary>
        public static string Serialize(ProductInfoList list)
        {
            string xml = string.Empty;
            if (list != null)
            {
                Type[] types = new Type[] { typeof(ProductInfo) };
                var serializer = new XmlSerializer(typeof(ProductInfoList), types);
                var writer = new StringWriter();
                serializer.Serialize(writer, list);
                xml = writer.ToString();
            }
            return xml;
        }

        public void AddProductInfo(ProductInfo info)
        {
            ProductInfos.Add(info);
        }

        public void Append(ProductInfoList list)
        {
            ProductInfos.AddRange(list.ProductInfos);
        }

        /// <summary>
        /// Returns the first entry whose name contains the text, ignoring case, or null; a null
        /// productName makes IndexOf throw.
        /// </summary>
        public ProductInfo Find(string productName)
        {
            ProductInfo result = null;
            if (ProductInfos != null)
            {
                result = ProductInfos.Find(x => x.ProductName != null && x.ProductName.IndexOf(productName, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            return result;
        }
    }
}
