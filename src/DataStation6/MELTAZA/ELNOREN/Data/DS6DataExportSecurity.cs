/*
 * Encrypts a DataSet into a file and reads it back, and merges imported information items into an
 * item tree. EncryptDataSet writes the DataSet and its schema as XML, encrypts the text with DES
 * under the shared static DesKey, puts a plain UTF-8 file code in front and saves the file.
 * DecryptDataSet checks that prefix, strips it, decrypts the rest and parses the XML, so both
 * sides must use the same DesKey and file code. DS6ExportBase attaches an imported item under its
 * nearest surviving ancestor or under a fallback root, and throws JobOverwriteException when the
 * item is still live in the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// provides encryption/decryption of data
    /// </summary>

    public class DS6DataExportSecurity
    {

        private const string ENCRYPT_KEY = "CHANGEME";
        /// <summary>
        /// Static, so one key is shared by every caller in the process; null or empty means the
        /// default constant is used.
        /// </summary>
        private static string desKey = null;

        public DS6DataExportSecurity()
        {

        }

        /// <summary>
        /// use it before other functions.
        /// </summary>
        public static string DesKey
        {
            get
            {
                // Assigning null or empty does not clear the key: the next read stores and returns
                // the default instead.
                if (string.IsNullOrEmpty(desKey))
                {
                    desKey = ENCRYPT_KEY; //default
                }
                return desKey;
            }
            set
            {
                desKey = value;
            }
        }

        /// <summary>
        /// Dataset将转换为xml String,Encrypt再保存到文件。
        /// </summary>
        public static void EncryptDataSet(string fileName, DataSet ds)
        {
            // Uses the DataSet's name as the file code, so DecryptDataSet must be given that same
            // name to accept the file.
            EncryptDataSet(fileName, ds, ds.DataSetName);
        }

        /// <summary>
        /// Dataset将转换为xml String,Encrypt再保存到文件。
        /// </summary>
        /// <param name="fileCode">文件头：文件识别码</param>
        public static void EncryptDataSet(string fileName, DataSet ds, string fileCode)
        {
            MemoryStream buffer = new MemoryStream();
            var sw = new StreamWriter(buffer, Encoding.UTF8);
            // WriteSchema embeds the table schema, which lets ReadXml in Auto mode rebuild the
            // columns and their types on load.
            ds.WriteXml(sw, XmlWriteMode.WriteSchema);

            // Rewinds the buffer so the reader starts at the beginning of the XML just written.
            buffer.Position = 0;
            StreamReader sr = new StreamReader(buffer, Encoding.UTF8);
            byte[] encBytes = EncryptString(sr.ReadToEnd());

            // File layout is the UTF-8 bytes of fileCode, unencrypted, followed directly by the
            // ciphertext with no length or separator. For example, fileCode "Jobs" gives 4 header
            // bytes followed by the encrypted blocks.
            byte[] fileHeader = Encoding.UTF8.GetBytes(fileCode);
            byte[] bufFull = new byte[encBytes.Length + fileHeader.Length];
            Array.Copy(fileHeader, 0, bufFull, 0, fileHeader.Length); //文件头
            Array.Copy(encBytes, 0, bufFull, fileHeader.Length, encBytes.Length);

            // SaveFile uses FileMode.Create, so an existing file with this name is replaced.
            SaveFile(fileName, bufFull);
        }

        /// <summary>
        /// Decrypt Dataset
        /// </summary>
        /// <param name="fileCode">fileHeader</param>
        public static DataSet DecryptDataSet(string fileName, string fileCode)
        {
            DataSet ds = null;
            OBLogger.WriteOBLog("Decrypt " + fileName, fileCode, 0);
            // A missing file, a wrong header, or content that decrypts to null or empty text all
            // return null. A parse failure returns the DataSet that was created just before
            // parsing, which may be empty or only partly filled.
            if (File.Exists(fileName))
            {
                //read file
                byte[] buf = File.ReadAllBytes(fileName);

                //check filecode
                byte[] fileHeader = Encoding.UTF8.GetBytes(fileCode);
                // The header must match byte for byte; CheckFileCode also rejects a file that
                // holds nothing after the header.
                if (CheckFileCode(buf, fileHeader))
                {
                    //去掉文件头
                    byte[] content = new byte[buf.Length - fileHeader.Length];
                    // Removes the header so that only the ciphertext, whose length is a multiple
                    // of 8, is passed to DecryptString.
                    Array.Copy(buf, fileHeader.Length, content, 0, buf.Length - fileHeader.Length);

                    //解密
                    string xmlString = DecryptString(content);

                    //将解密字符串转换为Stream 用于DataSet的读取。
                    if (!string.IsNullOrEmpty(xmlString))
                    {
                        MemoryStream mStream = new MemoryStream();
                        // The writer must be flushed before rewinding; otherwise its buffered
                        // characters never reach the stream and the reader sees fewer bytes.
                        StreamWriter sw = new StreamWriter(mStream);
                        sw.Write(xmlString);
                        sw.Flush();
                        mStream.Position = 0;
                        ds = new DataSet();
                        try
                        {
                            XmlReaderSettings settings = new XmlReaderSettings();
                            // A document that contains a DTD raises an error instead of being
                            // processed, and with no resolver no external resource is fetched
                            // while parsing.
                            settings.DtdProcessing = DtdProcessing.Prohibit;
                            settings.XmlResolver = null;
                            using (XmlReader xr = XmlReader.Create(mStream, settings))
                            {
                                // Auto mode picks up the inline schema that EncryptDataSet wrote
                                // with WriteSchema.
                                ds.ReadXml(xr, XmlReadMode.Auto);
                            }
                        }
                        catch (Exception err)
                        {
                            // The exception is only logged, and the caller still gets the DataSet
                            // object.
                            OBLogger.WriteOBLog("Decrypt: error", err.Message, 0);
                        }
                    }
                }
                else
                {
                    OBLogger.WriteOBLog("Decrypt: wrong file code", fileCode, 0);
                }
            }

            return ds;
        }

        /// <summary>
        /// 是否是支持的文件类型（通过文件头）
        /// </summary>
        private static bool CheckFileCode(byte[] allBytes, byte[] fileHeader)
        {
            bool tmpVal = false;
            // The data must be strictly longer than the header, so a file containing only the file
            // code fails. An empty header matches any non-empty data.
            if (allBytes != null && fileHeader != null && allBytes.Length > fileHeader.Length)
            {
                tmpVal = true;
                for (int i = 0; i < fileHeader.Length; i++)
                {
                    if (allBytes[i] != fileHeader[i])
                    {
                        tmpVal = false;
                        break;
                    }
                }
            }

            return tmpVal;
        }

        /// <summary>
        /// 加密字符串到Byte[],用于存储到文件
        /// </summary>
        public static byte[] EncryptString(string str)
        {
            // The provider's defaults are CBC mode and PKCS7 padding. The output length is the
            // UTF-8 length rounded up to the next multiple of 8, with a full extra block when it
            // is already aligned: 10 bytes give 16, and 16 bytes give 24.
            ICryptoTransform encryptor = CreateEncryptor();
            MemoryStream msenRet = new MemoryStream();
            CryptoStream csenc = new CryptoStream(msenRet, encryptor, CryptoStreamMode.Write);
            byte[] get_final_string = Encoding.UTF8.GetBytes(str);
            csenc.Write(get_final_string, 0, get_final_string.Length);
            // FlushFinalBlock writes the padded last block; reading the stream before this call
            // would leave it out.
            csenc.FlushFinalBlock();
            byte[] retEncrypt = msenRet.ToArray();
            csenc.Close();
            return retEncrypt;
        }

        /// <summary>
        /// 将Byte[]解密成字符串
        /// </summary>
        public static string DecryptString(byte[] toDecrypt)
        {
            string ret = null;
            try
            {
                // Any exception while building the decryptor, decrypting or decoding is logged and
                // turns into a null result rather than being rethrown.
                ICryptoTransform decryptor = CreateDecryptor();
                MemoryStream msDecrypt = new MemoryStream(toDecrypt);
                CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
                // The reader defaults to UTF-8, which matches the encoding EncryptString uses.
                StreamReader srDecrypt = new StreamReader(csDecrypt);
                ret = srDecrypt.ReadToEnd();
            }
            catch (Exception err)
            {
                OBLogger.WriteOBLog("DecryptString: error", err.Message, 0);
            }

            return ret;
        }

        /// <summary>
        /// 保存到文件
        /// </summary>
        public static void SaveFile(string fileName, byte[] buffer)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter br = new BinaryWriter(stream, Encoding.UTF8))
                {
                    // Writing a byte array to a BinaryWriter writes only the raw bytes with no
                    // length prefix, so the file holds exactly the buffer.
                    br.Write(buffer);
                    br.Flush();
                }
            }
        }

        /// <summary>
        /// Creates the Decryptor
        /// </summary>
        private static ICryptoTransform CreateDecryptor()
        {
            //64bit
            DESCryptoServiceProvider oDESCrypto = new DESCryptoServiceProvider();
            // Key and IV both come from GenerateKey(DesKey) and therefore hold identical bytes.
            // Decryption only succeeds while DesKey has the same value it had during encryption.
            oDESCrypto.Key = Encoding.ASCII.GetBytes(GenerateKey(DesKey));
            oDESCrypto.IV = Encoding.ASCII.GetBytes(GenerateKey(DesKey));
            return oDESCrypto.CreateDecryptor();
        }

        /// <summary>
        /// Creates a symmetric encryptor object using the current key and initialization vector (IV).
        /// </summary>
        private static ICryptoTransform CreateEncryptor()
        {
            //64bit
            DESCryptoServiceProvider oDESCrypto = new DESCryptoServiceProvider();
            // Built the same way as CreateDecryptor, so the two transforms pair up for any one
            // DesKey value.
            oDESCrypto.Key = Encoding.ASCII.GetBytes(GenerateKey(DesKey));
            oDESCrypto.IV = Encoding.ASCII.GetBytes(GenerateKey(DesKey));

            return oDESCrypto.CreateEncryptor();
        }

        private static string GenerateKey(string key)
        {
            // Passes the key through a DES instance's Key setter, which accepts only 64-bit keys,
            // so a DesKey that does not encode to 8 ASCII bytes throws. Non-ASCII characters are
            // encoded as '?'.
            var keyBytes = new ASCIIEncoding().GetBytes(key);
            var dc = (DESCryptoServiceProvider)DES.Create();
            dc.Key = keyBytes;
            return Encoding.ASCII.GetString(dc.Key);
        }

    }

    /// <summary>
    /// The choice made in ImportDataMessageWindow; NoAction means the dialog closed without any
    /// button being pressed.
    /// </summary>
    public enum ImportItemOption
    {
        NoAction = -1,
        Cancel = 0,
        ImportAgain = 1,
        Overwrite = 2
    }

    public class DS6ExportBase
    {
        #region constructors
        /// <summary>
        /// Exists purely for static methods
        /// </summary>
        public DS6ExportBase()
        {
        }
        #endregion

        #region item manipulation methods

        /// <summary>
        /// Returns the node that was attached (the imported item or one of its imported ancestors),
        /// or null when nothing was placed. It throws when the item already exists, is not deleted
        /// and lies under the site root.
        /// </summary>
        public static IInformationItem MergeItem(IInformationManager im, IInformationItem importItem, IInformationItem mergeRootItem, IDictionary<Guid, Guid> clonedItemMappings = null)
        {
            IInformationItem returnItem = null;

            if (importItem != null)
            {
                IInformationItem rootItem = im.SiteRootItem;
                IInformationItem currentTarget = im.GetItem(importItem.Guid, true, null);
                
                // Only add the item if it isn't a descendant of the current root, or hasn't just been deleted
                if (!EnsureItemIsDescendantOfItem(rootItem, currentTarget))
                {
                    currentTarget = null;
                }
                if (currentTarget == null || currentTarget.IsDeleted == true)
                {
                    // first try to re-create at same position in tree as before (for backwards compatibility)
                    IInformationItem currentItem = importItem;
                    // Walks up the imported item's ancestors, looking each one up in the manager.
                    // With import chain A > B > C, if no live B exists but A does, the imported B,
                    // which still carries C, is added under the live A.
                    IInformationItem currentTempTarget = importItem.Parent;
                    while (currentTempTarget != null)
                    {
                        // copy the item id, for clone support
                        Guid targetGuid = currentTempTarget.Guid;
                        // If we have a mapping for this GUID, re-map it.  
                        if (clonedItemMappings != null)
                        {
                            // Remaps ancestors that were cloned earlier, so items are placed under
                            // the clone's GUID instead of the original's.
                            if (clonedItemMappings.ContainsKey(targetGuid))
                            {
                                targetGuid = clonedItemMappings[targetGuid];
                            }
                        }

                        currentTarget = im.GetItem(targetGuid, true, null);
                        if (!EnsureItemIsDescendantOfItem(rootItem, currentTarget))
                        {
                            currentTarget = null;
                        }
                        if ((currentTarget != null) && (currentTarget.IsDeleted == false))
                        {

                            // add user guid
                            AddAssociatedUser(im, currentItem);
                            // Attaches the child of the ancestor that matched, so every imported
                            // level between that ancestor and importItem comes along.
                            currentTarget.AddItem(currentItem);
                            returnItem = currentItem;
                            break;
                        }
                        // Moves one level up: the current ancestor becomes the node to attach if a
                        // higher ancestor is found.
                        currentItem = currentTempTarget;
                        currentTempTarget = currentTempTarget.Parent;
                    }

                    // if not placed yet, place in Current Root/Default Location
                    if (returnItem == null && mergeRootItem != null)
                    {
                        // Fallback: the topmost imported ancestor, and with it the whole imported
                        // chain, goes under mergeRootItem. Unlike the path above, no associated
                        // user is added here.
                        IInformationItem oldestItem = DS6ExportBase.FindOldestParent(im, importItem);
                        mergeRootItem.AddItem(oldestItem);
                        returnItem = oldestItem;
                    }
                }
                else
                {
                    // handled in UI before this by checking ConflictLevel
                    throw new JobOverwriteException(importItem, currentTarget);
                }
            }
            return returnItem;
        }
        /// <summary>
        /// The walk starts at descendantItem itself, so an item counts as its own descendant. A
        /// null on either side gives false.
        /// </summary>
        private static bool EnsureItemIsDescendantOfItem(IInformationItem ancestorItem, IInformationItem descendantItem)
        {
            bool retVal = false;
            if (descendantItem != null && ancestorItem != null)
            {
                IInformationItem tmpTestItem = descendantItem;
                while (tmpTestItem != null)
                {
                    if (tmpTestItem.Guid == ancestorItem.Guid)
                    {
                        retVal = true;
                        break;
                    }
                    tmpTestItem = tmpTestItem.Parent;
                }
            }
            return retVal;
        }
        private static void AddAssociatedUser(IInformationManager im, IInformationItem currentItem)
        {
            // add user guid
            if (im.Authoriser != null && im.Authoriser.User != null)
            {
                currentItem.AddAssociatedUser(im.Authoriser.User.Guid);
            }
        }
        /// <summary>
        /// Deletes the existing copy through its parent so the import can be added again;
        /// currentItem must have a parent.
        /// </summary>
        public static void OverwriteItemForImport(IInformationItem item, IInformationItem currentItem)
        {
            currentItem.Parent.DeleteItem (currentItem.Guid, false);
        }

        public static IInformationItem CloneItemForImport(IInformationItem item)
        {
            IInformationItem returnItem;

            // clone item in place
            IInformationItem oldItem = item;

            // The clone replaces the original at the same position. The original is removed before
            // the clone is added under the same parent.
            var myClonedItem = oldItem.Clone(true, false, true);
            IInformationItem myNewItem = myClonedItem as IInformationItem;
            IInformationItem targetParent = oldItem.Parent;
            targetParent.RemoveItem(oldItem);
            targetParent.AddItem(myNewItem);
            returnItem = myNewItem;

            return returnItem;
        }

        public static bool ItemExists(IInformationManager im, IInformationItem item)
        {
            bool retVal = false;
            var itemFromManager = im.GetItem(item.Guid);
            if (itemFromManager != null)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Stops at the first item the manager returns; an empty list gives false.
        /// </summary>
        public static bool AnyItemExists(IInformationManager im, List<IInformationItem> itemList)
        {
            bool retVal = false;
            foreach (IInformationItem item in itemList)
            {
                if (ItemExists(im, item))
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Locate Oldest Parent of item
        /// </summary>
        private static IInformationItem FindOldestParent(IInformationManager im, IInformationItem item)
        {
            // Follows Parent links to the top of the chain; an item with no parent is returned
            // itself.
            IInformationItem previousTarget = item;
            IInformationItem currentTarget = previousTarget.Parent;
            while (currentTarget != null)
            {
                previousTarget = currentTarget;
                currentTarget = previousTarget.Parent;
            }
            return previousTarget;
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Get a property value from a DataRow[].
        /// 
        /// Converts dataValue from string to target type but does currently not check type.
        /// </summary>
        /// <param name="properties">DataTable</param>
        /// <param name="propertyName">DataColumn to find</param>
        protected static T GetProperty<T>(DataRow[] properties, string propertyName)
        {
            // The first row whose PropertyName matches, ignoring case, wins, and its PropertyValue
            // is converted with the invariant culture. For example, a row ("Count", "42") read
            // with GetProperty<int>(rows, "count") gives 42. No match or a null array gives
            // default(T).
            T returnValue = default(T);
            if (properties != null)
            {
                for (int i = 0; i < properties.Length; i++)
                {
                    if (DS6ExportBase.StrEq(properties[i]["PropertyName"] as string, propertyName))
                    {
                        TypeConverter cvt = TypeDescriptor.GetConverter(typeof(T));
                        string propVal = properties[i]["PropertyValue"] as string;
                        returnValue = (T)cvt.ConvertFromInvariantString(propVal);
                        break;
                    }
                }
            }
            return returnValue;
        }

        public static string ObjToString(object o)
        {
            String retVal = String.Empty;

            if (o != null)
            {
                // Byte arrays are decoded as UTF-16 text, the reverse of ConvertPropertyValue.
                // Other values use their TypeConverter with the invariant culture, so 3.5 becomes
                // "3.5" in any culture. Null gives an empty string.
                if (String.Compare(o.GetType().FullName, "System.Byte[]", StringComparison.OrdinalIgnoreCase) == 0)
                    retVal = new UnicodeEncoding().GetString((Byte[])o);
                else
                {
                    TypeConverter cvt = TypeDescriptor.GetConverter(o);
                    retVal = cvt.ConvertToInvariantString(o);
                }
            }

            return retVal;
        }

        /// <summary>
        /// string compare, not case sensitive.
        /// </summary>
        /// <returns>true means equal</returns>
        protected static bool StrEq(string s1, string s2)
        {
            bool tmpVal = false;
            // Ordinal comparison ignoring case; two nulls compare equal, while null and a non-null
            // string do not.
            if (String.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tmpVal = true;
            }
            return tmpVal;
        }

        protected static Object ConvertPropertyValue(String propertyType, String propertyValue)
        {
            Object retVal = null;

            // A type name that Type.GetType cannot resolve gives null. A failed conversion prints
            // the message and also gives null.
            Type type = Type.GetType(propertyType);
            if (type != null)
            {
                try
                {
                    if (String.Compare(type.FullName, "System.Byte[]", StringComparison.OrdinalIgnoreCase) == 0)
                        retVal = new UnicodeEncoding().GetBytes(propertyValue);
                    else
                    {
                        TypeConverter cvt = TypeDescriptor.GetConverter(type);
                        retVal = cvt.ConvertFromInvariantString(propertyValue);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return retVal;
        }

        #endregion
    }

    /// <summary>
    /// To give detailed information on JobOverwriteException, because required...
    /// </summary>
    public class JobOverwriteException : Exception
    {
        public JobOverwriteException ()
        {
            this.ItemFromInfoMng = null;
            this.Item = null;
        }

        /// <summary>
        /// Item is the imported item and ItemFromInfoMng is the live copy already in the manager,
        /// as MergeItem passes them.
        /// </summary>
        public JobOverwriteException (IInformationItem item, IInformationItem itemFromInfoMng)
        {
            this.Item = item;
            this.ItemFromInfoMng = itemFromInfoMng;
        }

        public IInformationItem Item
        {
            get;
            private set;
        }


        public IInformationItem ItemFromInfoMng
        {
            get;
            private set;
        }
    }
}
