using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using MELTAZA.ELNOREN.Tools;
using System.Xml;
using System.Configuration;
using System.IO.Compression;

namespace MELTAZA.ELNOREN.FeedBackClient
{
	/// <summary>
	/// Class to load all application relevant restrictions and user profils from xml-file (*.config).
	/// </summary>
	public class FileLoader
	{
		/// <summary>
		/// Gets the full path of the local *.config file
		/// C:\Users\All Users\EvvoDor\DataStation\FeedBackService.config
		/// </summary>
		/// <returns></returns>
		public static string ServiceConfig()
		{
			string cfgName = "FeedBackService.config";

			string appCommonDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

			return System.IO.Path.Combine(appCommonDataPath, string.Format("EvvoDor\\DataStation\\{0}", cfgName));
		}


		/// <summary>
		/// Gets the full path of the local Feedback folder
		/// C:\Users\Benutzer1\AppData\Roaming\EvvoDor\DataStation\Feedback
		/// </summary>
		/// <returns></returns>
		public static string FeedbackDataFolder()
		{
			string dataFolder;
			string appDataPath;

			appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

			dataFolder = Path.Combine(appDataPath, "EvvoDor\\DataStation\\Feedback");

			if (!Directory.Exists(dataFolder))
			{
				try
				{
					Directory.CreateDirectory(dataFolder);
				}
				catch (Exception)
				{                    
				}
			}

			// Checked again because a failed create is swallowed; callers get an empty string
			// instead of an exception and must test for it.
			if (Directory.Exists(dataFolder))
			{
				return dataFolder;
			}

			return String.Empty;
		}


		/// <summary>
		/// Gets the full path of the local Feedback/Temp folder
		/// C:\Users\Benutzer1\AppData\Roaming\EvvoDor\Feedback\Temp
		/// </summary>
		/// <returns></returns>
		public static string FeedbackTempDataFolder()
		{
			string dataFolder;
			string appDataPath;

			appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

			// This path lacks the "DataStation" level used by FeedbackDataFolder, so Temp is not a
			// subfolder of the feedback folder.
			dataFolder = Path.Combine(appDataPath, "EvvoDor\\Feedback\\Temp");

			if (!Directory.Exists(dataFolder))
			{
				try
				{
					Directory.CreateDirectory(dataFolder);
				}
				catch (Exception)
				{
				}
			}

			// As above, an empty string signals the folder could not be made.
			if (Directory.Exists(dataFolder))
			{
				return dataFolder;
			}

			return String.Empty;
		}
        

		/// <summary>
		/// Delete a local file
		/// </summary>
		/// <param name="fileName">the file to delete</param>
		/// <returns>True if the file no longer exists, otherwise false</returns>
		public static bool DeleteFile(string fileName)
		{
			// A name that points to no file counts as deleted and returns true; only an empty name
			// or a failed delete returns false.
			bool deleted = true;

			if (!String.IsNullOrEmpty(fileName))
			{
				if (File.Exists(fileName))
				{
					try
					{ 
						File.Delete(fileName);
					}
					catch (Exception)
					{
						deleted = false;
					}
				}
			}
            else
            {
                deleted = false;
            }

			return deleted;
		}

        
        /// <summary>
        /// Compress a byteArray
        /// </summary>
        /// <param name="value">the value to compress</param>
        /// <returns>the compressed bytes</returns>
		public static byte[] CompressByteArray(byte[] value)
        {
            return RalleRexUtils.Compress(value);
		}

        /// <summary>
        /// Gets the file extension of a local file
        /// Example: leading.png returns ".png"
        /// </summary>
        /// <param name="fileName">the file of interest</param>
        /// <returns>the extension or null</returns>
		public static string FileExtension(string fileName)
		{
			if (!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
			{
				FileInfo fileInfo = new FileInfo(fileName);

				return fileInfo.Extension;
			}

			return null;
		}


		/// <summary>
		/// Get the size of a local file
		/// </summary>
		/// <param name="fileName">the file of interest</param>
		/// <returns>the size in bytes</returns>
		public static long FileSize(string fileName)
		{
			if (!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
			{
				FileInfo fileInfo = new FileInfo(fileName);

				return fileInfo.Length;
			}

			// Zero is returned for a missing file too, so it cannot be told apart from an existing
			// empty file.
			return 0;
		}


		/// <summary>
		/// Load complete content of a local file
		/// </summary>
		/// <param name="fileName">the file to load</param>
		/// <returns>the bytes as byte array</returns>
		public static byte[] LoadFile(string fileName)
		{
			byte[] rawData = null;

			if (!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
			{
				try
				{
					rawData = File.ReadAllBytes(fileName);
				}
				catch (Exception)
				{
				}
			}

			// Null means missing or unreadable; an existing empty file gives a zero-length array.
			return rawData;
		}


		/// <summary>
		/// Load the public key fromthe config file
		/// </summary>
		/// <param name="configFilename">the path to the file</param>
		/// <returns>the content or an empty string</returns>
		public static string LoadPublicKey(string configFilename)
		{
			string rsaKey = string.Empty;

			if (!string.IsNullOrEmpty(configFilename) && File.Exists(configFilename))
			{
				// LoadConfiguration is outside any try, so a malformed config file can throw here,
				// while failures inside GetValue come back as an empty string.
				rsaKey = GetValue(LoadConfiguration(configFilename), "PublicKey", "PublicKey/RSAKeyValue");
			}

			return rsaKey;
		}


		/// <summary>
		/// Uncompress a byteArray
		/// </summary>
		/// <param name="value">the value to uncompress</param>
		/// <returns>the file content as byte array</returns>
		public static byte[] UncompressByteArray (byte[] value)
		{
			return RalleRexUtils.Uncompress(value);
		}

		/// <summary>
		/// Compress a file to zip
		/// </summary>
		/// <param name="fileName">the file to compress</param>
		/// <returns>true on success, otherwise false</returns>
		public static bool ZipToFile(string fileName)
		{
			bool zipped = false;

			if (!String.IsNullOrEmpty(fileName))
			{
				string directoryName = Path.GetDirectoryName(fileName);
				// The archive sits beside the source and drops its extension, so "report.txt" and
				// "report.log" in one folder both map to "report.zip" and overwrite each other.
				string fileNameZip = Path.GetFileNameWithoutExtension(fileName) + ".zip";

				// A bare file name has no directory part and yields false rather than zipping into
				// the working directory.
				if (!String.IsNullOrEmpty(directoryName))
				{
					string zipFile = Path.Combine(directoryName, fileNameZip);

					if (File.Exists(zipFile))
					{
						// Deleting first is needed because ZipArchiveMode.Create cannot replace an
						// existing archive; an exception from the delete propagates to the caller.
						File.Delete(zipFile);
					}

					// Reached whether or not the delete succeeded; if the old archive survived the
					// delete, nothing is written and false is returned.
					if (!File.Exists(zipFile))
					{
						using (ZipArchive zipArchive = ZipFile.Open(zipFile, ZipArchiveMode.Create))
						{
							ZipArchiveEntry zipEntry = zipArchive.CreateEntry(Path.GetFileName(fileName));
							zipEntry.LastWriteTime = DateTimeOffset.Now;

							using (FileStream fileStream = File.OpenRead(fileName))
							using (Stream stream = zipEntry.Open())
							{
								fileStream.CopyTo(stream);
							}

							// Exceptions from opening or copying the source propagate, so false
							// only means a missing name, a missing directory or a leftover
							// archive.
							zipped = true;
						}
					}
				}
			}

			return zipped;
		}

        
		/// <summary>
		/// Gets the value as string (outer XML) from the config file
		/// </summary>
		/// <param name="config">the configuration</param>
		/// <param name="sectionName">the section where the element was stored</param>
		/// <param name="key">the element to get</param>
		/// <returns>the value as string</returns>
		static string GetValue(Configuration config, string sectionName, string key)
		{
			string value = String.Empty;

			try
			{
				// Any failure here, including a missing section, unparsable XML or a null config,
				// ends in an empty string.
				ConfigurationSection configurationSection = config.GetSection(sectionName);

				if (configurationSection != null)
				{
					XmlDocument xmlDoc = new XmlDocument();  
					// A null resolver stops the raw section XML from pulling in external entities
					// or DTDs.
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(configurationSection.SectionInformation.GetRawXml());  

					// The path is relative to the section root element, so "PublicKey/RSAKeyValue"
					// matches an RSAKeyValue child of the PublicKey section element.
					XmlNode xmlNode = xmlDoc.SelectSingleNode(key);  

					if (xmlNode != null)
					{   
						// OuterXml keeps the matched element's own tags, so the caller gets
						// "<RSAKeyValue>...</RSAKeyValue>" rather than just its inner text.
						value = xmlNode.OuterXml;   
					}  
				}                
			}
			catch (Exception)
			{	
			}
			return value;
		} 


		/// <summary>
		/// Load the local config file as configuration
		/// </summary>
		/// <param name="fileName">the path to the file</param>
		/// <returns>the configuration object</returns>
		static Configuration LoadConfiguration(string fileName)
		{
			string configPath = fileName;

			ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
			return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
		} 
	}
}
