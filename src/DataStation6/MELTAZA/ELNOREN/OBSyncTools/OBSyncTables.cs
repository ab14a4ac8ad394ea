/*
 * Saves a list of table sync settings as XML to a file located relative to the executing
 * assembly's directory, and reads it back. SaveTo deletes any existing file before writing. Both
 * methods print exceptions to the console instead of throwing them.
 */
namespace MELTAZA.ELNOREN.OBSyncTools
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;

    [XmlRoot("OBSyncTables")]
    [Serializable]
    public class OBSyncTables : List<OBSyncTable>
    {
        public static void SaveTo(string filepath, object o)
        {
            // A relative filepath is joined to the assembly directory, while an absolute one
            // replaces it, as Path.Combine does.
            string file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filepath);
            if (File.Exists(file))
            {
                File.Delete(file);
            }

            try
            {
                // The serializer is built for OBSyncTables, so o must be an OBSyncTables instance
                // or the resulting error is only printed.
                XmlSerializer serializer = new XmlSerializer(typeof(OBSyncTables));
                TextWriter textWriter = new StreamWriter(file);
                serializer.Serialize(textWriter, o);
                textWriter.Close();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public static OBSyncTables LoadFrom(string filepath)
        {
            string file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filepath);
            // Stays null when the file is missing or cannot be read, so callers must check the
            // result for null.
            OBSyncTables o = null;
            if (File.Exists(file))
            {
                try
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(OBSyncTables));
                    TextReader textReader = new StreamReader(file);
                    o = (OBSyncTables)deserializer.Deserialize(textReader);
                    textReader.Close();
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);
                }
            }

            return o;
        }
    }
}
