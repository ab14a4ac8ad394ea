/*
 * Holds one attachment's bytes, type name and file details in an XML-serializable form. Helpers
 * write it as XML text or to a file and read it back from either.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public class FeedbackIssue
    {
        #region Constructors

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances during
        /// deserialization.
        /// </summary>
        public FeedbackIssue() { }

        public FeedbackIssue(byte[] data, string type, string fileName, string fileExtension)
        {
            Data = data;
            Type = type;
            FileName = fileName;
            FileExtension = fileExtension;
        }
        #endregion

        #region Properties

        public byte[] Data { get; set; }
        public string FileExtension { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// The four-argument constructor does not set this, so it stays false unless assigned.
        /// </summary>
        public bool Include { get; set; }
        public string Type { get; set; }

        #endregion

        #region DeSerialization Methods


        public static FeedbackIssue Deserialize(string fileName)
        {
            return DeserializeXml(File.ReadAllText(fileName));
        }

        public static FeedbackIssue DeserializeXml(string xml)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(FeedbackIssue));
            XmlReaderSettings settings = new XmlReaderSettings();
            using (StringReader strReader = new StringReader(xml))
            {
                using (XmlReader xmlReader = XmlReader.Create(strReader, settings))
                {
                    return (FeedbackIssue) deserializer.Deserialize(xmlReader);
                }
            }
        }

        /// <summary>
        /// A null attachment writes nothing and leaves any existing file untouched.
        /// </summary>
        public static void Serialize(FeedbackIssue attachment, string fileName)
        {
            if (attachment!=null)
            {
                string serialized = Serialize(attachment);
                File.WriteAllText(fileName, serialized);
            }
        }

        /// <summary>
        /// The attachment must not be null, because its runtime type selects the serializer.
        /// </summary>
        public static string Serialize(FeedbackIssue attachment)
        {
            XmlSerializer serializer = new XmlSerializer(attachment.GetType());
            XmlWriterSettings settings = new XmlWriterSettings {Encoding = new UnicodeEncoding(false, false), Indent = false, OmitXmlDeclaration = false};
            using (StringWriter strWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(strWriter, settings))
                {
                    serializer.Serialize(xmlWriter, attachment);
                }
                // The text is read only after the XmlWriter's using block ends. Disposing the
                // writer flushes its buffered output into the StringWriter, so reading earlier
                // could return truncated XML.
                return strWriter.ToString();
            }
        }

        #endregion
    }
}
