/*
 * Reads the ordering service's base address from an XML config file kept under the machine-wide
 * application data folder.
 */
using System;
using System.IO;
using System.Xml;
using MELTAZA.ELNOREN.Tools;

namespace OrderingServiceClient {
    public static class OrderingServiceConfig {
        /// <summary>
        /// Returns null when the file is missing, when the
        /// configuration/MachineSettings/OrderingService element is absent, or when loading or
        /// parsing fails. Load and parse errors are logged, not thrown.
        /// </summary>
        public static string OrderingServiceAddress()
        {
            string orderingServiceAddress = null;
            string appConfigFile = OrderingServiceConfigFile();
            if (File.Exists(appConfigFile))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(appConfigFile);
                    var docElement = doc.DocumentElement;
                    var node = docElement?.SelectSingleNode("/configuration/MachineSettings/OrderingService");
                    if (node != null)
                    {
                        // InnerXml, not InnerText, so an address containing escaped characters
                        // such as &amp; is returned still escaped.
                        orderingServiceAddress = node.InnerXml;
                    }
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Retrieve service address", e.Message, (int)OBLogLevel.OBLog_Error);
                }
            }

            return orderingServiceAddress;
        }

        /// <summary>
        /// Only builds the path under the common application data folder; callers check whether the
        /// file exists.
        /// </summary>
        private static string OrderingServiceConfigFile()
        {
            var filePath = string.Empty;
            string appConfig = "OrderingService.config";
            string commonAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string rootAppDataFolder = Path.Combine(commonAppDataFolder, "EvvoDor", "DataStation");
            filePath = Path.Combine(rootAppDataFolder, appConfig);
            return filePath;
        }

        /// <summary>
        /// Lets callers learn whether the config file is present without loading or parsing it.
        /// </summary>
        public static bool OrderingServiceConfigFileExist()
        {
            if (File.Exists(OrderingServiceConfigFile()))
            {
                return true;
            }
            return false;
        }
    }
}
