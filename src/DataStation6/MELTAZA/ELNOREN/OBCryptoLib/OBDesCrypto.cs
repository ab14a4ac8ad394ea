/*
 * Encrypts text and DataSets with DES, using a key and IV held as static strings that fall back to
 * a built-in constant when unset. The encryptor and decryptor are built on first use from those
 * strings and cached in static fields; changing either property discards the cache, so the next
 * call rebuilds with the new values. A DataSet is written as XML with its schema, encrypted, and
 * saved after a plain header. Reading checks the header, strips it, decrypts the rest and parses
 * the XML back.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MELTAZA.ELNOREN.OBCryptoLib
{
    public class OBDesCrypto : OBCryptoBase
    {
        /// <summary>
        /// Cached transforms shared by every call; null means the next use rebuilds them from
        /// DesKey and DesIV.
        /// </summary>
        private static ICryptoTransform desDecryptor = null;
        private static ICryptoTransform desEncryptor = null;
        private const string encryptKey = "CHANGEME";

        private static string desKey = null;
        /// <summary>
        /// The getter writes the default into the backing field, so once read the key is never null
        /// or empty.
        /// </summary>
        public static string DesKey
        {
            get
            {
                if (string.IsNullOrEmpty(desKey))
                {
                    desKey = encryptKey;
                }
                return desKey;
            }
            set
            {
                // The ordinal comparison means only a real change clears the cached transforms,
                // while setting the same value keeps them. Setting null or empty clears them, and
                // the getter then falls back to the default.
                if(string.Compare(value, desKey, StringComparison.Ordinal) != 0)
                {
                    desDecryptor = null;
                    desEncryptor = null;
                    desKey = value;
                }
            }
        }

        private static string desIV = null;
        public static string DesIV
        {
            get
            {
                if (string.IsNullOrEmpty(desIV))
                {
                    desIV = encryptKey;
                }
                return desIV;
            }
            set
            {
                if (string.Compare(value, desIV, StringComparison.Ordinal) != 0)
                {
                    desDecryptor = null;
                    desEncryptor = null;
                    desIV = value;
                }
            }
        }

        #region 对DataSet的处理

        /// <summary>
        /// 通过加密处理把Dataset写入文件
        /// </summary>
        ///<param name="fileName">完整文件路径</param>
        /// <param name="ds">要写入的DataSet</param>
        public static void EncryptDataSet(string fileName, DataSet ds)
        {
            // Uses the DataSet name as the header, so reading the file needs that same name passed
            // as fileCode.
            EncryptDataSet(fileName, ds, ds.DataSetName);
        }

        /// <summary>
        /// 通过加密处理把Dataset写入文件
        /// </summary>
        ///<param name="fileName">完整文件路径</param>
        /// <param name="ds">要写入的DataSet</param>
        /// <param name="fileCode">文件的文件头</param>
        public static void EncryptDataSet(string fileName, DataSet ds, string fileCode)
        {
            var ms = new MemoryStream();
            var sw = new StreamWriter(ms, Encoding.UTF8);
            // The schema is written with the data so that DecryptDataSet can rebuild the column
            // types with XmlReadMode.Auto.
            ds.WriteXml(sw, XmlWriteMode.WriteSchema);

            ms.Position = 0;
            var xmlReader = new StreamReader(ms, Encoding.UTF8);

            var encryptedBytes = EncryptString(xmlReader.ReadToEnd());
            // The file is the UTF-8 header bytes followed directly by the ciphertext, with no
            // length field. For example, the header "Orders" gives 6 header bytes, then the DES
            // output, whose length is a multiple of the 8-byte block.
            var bytesWithHead = Encoding.UTF8.GetBytes(fileCode);
            var endArr = new byte[encryptedBytes.Length + bytesWithHead.Length];

            Array.Copy(bytesWithHead, 0, endArr, 0, bytesWithHead.Length);
            Array.Copy(encryptedBytes, 0, endArr, bytesWithHead.Length, encryptedBytes.Length);
            SaveFile(fileName, endArr);
        }

        /// <summary>
        /// 把经过加密处理的文件读出
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <param name="fileCode">文件的文件头</param>
        /// <returns>文件内容Dataset,没有的话为null</returns>
        public static DataSet DecryptDataSet(string fileName, string fileCode)
        {
            // Stays null when the file is missing, the header does not match, or decryption yields
            // no text. If ReadXml fails, a DataSet holding whatever was read is returned instead.
            DataSet resultDataSet = null;
            if (File.Exists(fileName))
            {
                var encryptedBytes = File.ReadAllBytes(fileName);

                var fileCodeBytes = Encoding.UTF8.GetBytes(fileCode);
                if (CheckFileCode(encryptedBytes, fileCodeBytes))
                {
                    // Strips the header by its byte length; CheckFileCode has already ensured that
                    // at least one byte remains.
                    var endBytes = new byte[encryptedBytes.Length - fileCodeBytes.Length];
                    Array.Copy(encryptedBytes, fileCodeBytes.Length, endBytes, 0, encryptedBytes.Length - fileCodeBytes.Length);
                    var xmlString = DecryptString(endBytes);
                    if(!string.IsNullOrEmpty(xmlString))
                    {
                        var ms = new MemoryStream();
                        // Writes the text back as bytes and rewinds the stream to position 0 so
                        // that ReadXml parses it from the start.
                        var writer = new StreamWriter(ms);
                        writer.Write(xmlString);
                        writer.Flush();
                        ms.Position = 0;
                        resultDataSet = new DataSet();
                        try
                        {
                            resultDataSet.ReadXml(ms, XmlReadMode.Auto);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }
                }
            }
            return resultDataSet;
        }

        #endregion 对DataSet的处理

        #region 公共加密方法

        /// <summary>
        /// Returns null, not an empty array, for null or empty input.
        /// </summary>
        public static byte[] EncryptString(string str)
        {
            byte[] result = null;

            if (!string.IsNullOrEmpty(str))
            {
                result = EncryptByteArray(Encoding.UTF8.GetBytes(str));
            }
            return result;
        }

        /// <summary>
        /// Passes both the plaintext and the ciphertext through the system default code page;
        /// DecryptedString converts back with the same encoding.
        /// </summary>
        public static string EncryptedString(string str)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(str))
            {
                var resultBytes = EncryptByteArray(Encoding.Default.GetBytes(str));
                if (resultBytes != null)
                {
                    result = Encoding.Default.GetString(resultBytes);
                }
            }
            return result;
        }

        #endregion 公共加密方法

        #region 公共解密方法

        public static string DecryptString(byte[] toDecrypt)
        {
            string result = string.Empty;
            var transform = CreateDecryptor();
            // Returns an empty string when no transform could be built (the key is not 8
            // characters) or the input is empty.
            if (transform != null && toDecrypt.Length != 0)
            {        
                var cryptoStream = new CryptoStream(new MemoryStream(toDecrypt), transform, CryptoStreamMode.Read);
                // The reader's default UTF-8 decoding matches the UTF-8 bytes that EncryptString
                // encrypts.
                var streamReader = new StreamReader(cryptoStream);
                result = streamReader.ReadToEnd();
                cryptoStream.Close();
            }
            return result;
        }

        public static string DecryptedString(string str)
        {
            return DecryptString(Encoding.Default.GetBytes(str));
        }

        #endregion 公共解密方法

        #region 私有的加密解密方法

        private static byte[] EncryptByteArray(byte[] toEncryptBytes)
        {
            byte[] encAry = null;
            // Null or empty input yields null without building a transform.
            if (toEncryptBytes != null && toEncryptBytes.Length != 0)
            {
                var transform = CreateEncryptor();
                if (transform != null)
                {
                    var ms = new MemoryStream();

                    var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);
                    cs.Write(toEncryptBytes, 0, toEncryptBytes.Length);
                    // Appends the padded final block before the buffer is read.
                    cs.FlushFinalBlock();

                    encAry = ms.ToArray();
                    cs.Close();
                }
            }
            return encAry;
        }

        #endregion 私有的加密解密方法

        #region 对创建DES加密解密对象方法的封装

        /// <summary>
        /// True only when the data is strictly longer than the header and starts with it byte for
        /// byte, so a file holding nothing but the header is rejected.
        /// </summary>
        private static bool CheckFileCode(byte[] allBytes, byte[] fileHeader)
        {
            bool result = false;
            if (allBytes != null && fileHeader != null && allBytes.Length > fileHeader.Length)
            {
                result = true;
                for (int i = 0; i < fileHeader.Length; i++)
                {
                    if (allBytes[i] != fileHeader[i])
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        private static ICryptoTransform CreateDecryptor()
        {
            if (desDecryptor == null)
            {
                // DES needs an 8-byte key; the check counts characters, and ASCII encoding gives
                // one byte per character, so 8 characters give 8 bytes. When the check fails, null
                // is returned and callers skip the operation.
                if (!string.IsNullOrEmpty(DesKey) && DesKey.Length == 8)
                {
                    var desCryptoServiceProvider = new DESCryptoServiceProvider();
                    desCryptoServiceProvider.Key = Encoding.ASCII.GetBytes(DesKey);
                    // The IV comes from the DesIV property, which defaults to the same constant as
                    // the key.
                    desCryptoServiceProvider.IV = Encoding.ASCII.GetBytes(DesIV);
                    desDecryptor = desCryptoServiceProvider.CreateDecryptor();
                }
            }
            return desDecryptor;
        }

        private static ICryptoTransform CreateEncryptor()
        {
            if (desEncryptor == null)
            {
                if (!string.IsNullOrEmpty(DesKey) && DesKey.Length == 8)
                {
                    var desCryptoServiceProvider = new DESCryptoServiceProvider();
                    desCryptoServiceProvider.Key = Encoding.ASCII.GetBytes(DesKey);
                    desCryptoServiceProvider.IV = Encoding.ASCII.GetBytes(DesIV);
                    desEncryptor = desCryptoServiceProvider.CreateEncryptor();
                }
            }
            return desEncryptor;
        }

        #endregion 对创建DES加密解密对象方法的封装
    }
}
