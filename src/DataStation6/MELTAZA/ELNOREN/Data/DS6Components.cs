/*
 * Defines component records (quantity, article name and number, description, serial or batch,
 * extra information) and a list type that writes them to a file as XML. The list is what
 * XmlSerializer handles, so each element is written through its public settable properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.Data
{
   public class DS6Components
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public DS6Components() { }
        /// <summary>
        /// AdditionalInformation is not set here and stays null.
        /// </summary>
        public DS6Components(int quantity, String articleName, String articleNumber, String mostRecentDisplayName, String serialBatch)
        {
            this.Quantity = quantity;
            this.ArticleName = articleName;
            this.ArticleNumber = articleNumber;
            // The display name is stored as Description.
            this.Description = mostRecentDisplayName;
            this.SerialBatch = serialBatch;
        }

        public int Quantity { get; set; }
        public String ArticleName { get; set; }
        public String ArticleNumber { get; set; }
        public String Description { get; set; }
        public String SerialBatch { get; set; }
        public String AdditionalInformation { get; set; }
    }

    public class DS6ComponentsList : List<DS6Components>
    {
        public DS6ComponentsList() { }
        /// <summary>
        /// Failures are printed and then rethrown, so callers can tell whether the file was
        /// written.
        /// </summary>
        public static void SaveList(DS6ComponentsList componentsList, String fileName)
        {
            try {
                XmlSerializer serializer = new XmlSerializer(typeof(DS6ComponentsList));
                // StreamWriter overwrites any existing file at fileName.
                TextWriter writer = new StreamWriter(fileName);
                serializer.Serialize(writer, componentsList);
                // Close flushes the buffered XML to the file.
                writer.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }
    }
}
