/*
 * Encrypts and decrypts strings with DES. Text becomes UTF-8 bytes, passes through a CryptoStream,
 * and the result is Base64-encoded. There are two fixed key/IV pairs chosen by EncMode: Internal
 * is used by the one-argument static overloads and is the only pair used by EncryptPwd and
 * DecryptPwd. Text must be decrypted with the same pair it was encrypted with. Empty input gives
 * an empty string in every method.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// This class encrypts/decrypts a string using the legacy DES algorithm
    /// </summary>
    public class LegacyCrypto
    {
        /// <summary>
        /// These strings become the key and IV bytes through UTF-8. DES needs exactly 8 bytes for
        /// each, so any replacement value must encode to 8 bytes or assigning Key or IV throws.
        /// </summary>
        private const string DESKey = "KEY_0001";
        private const string DESIV = "IV_00001";

        /// <summary>
        /// This second pair is used only when EncMode.External is passed.
        /// </summary>
        private const string externalDESKey = "KEY_0002";
        private const string externalDESIV = "IV_00002";

        public LegacyCrypto()
        {
        }

        /// <summary>
        /// Encrypts a string into a base64 string
        /// </summary>
        /// <param name="str">string to be encrypted</param>
        /// <returns>encrypted string</returns>
        public static string EncStr(string str)
        {
            return EncStr(str, EncMode.Internal);
        }

        /// <summary>
        /// Encrypts a string into a base64 string
        /// </summary>
        /// <param name="str">string to be encrypted</param>
        /// <param name="encMode">External or Internal Encryption</param>
        /// <returns>encrypted string</returns>
        public static string EncStr(string str, EncMode encMode)
        {
            // Empty input returns an empty string without encrypting anything, and a null str
            // throws on Length.
            string ret = string.Empty;
            if (str.Length > 0)
            {
                MemoryStream ms = new MemoryStream();
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                if (encMode == EncMode.External)
                {
                    des.Key = ConvertStringToByteArray(externalDESKey);
                    des.IV = ConvertStringToByteArray(externalDESIV);
                }
                else
                {
                    des.Key = ConvertStringToByteArray(DESKey);
                    des.IV = ConvertStringToByteArray(DESIV);
                }
                ICryptoTransform encryptor = des.CreateEncryptor();
                CryptoStream cswrite = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                Byte[] b = ConvertStringToByteArray(str);
                cswrite.Write(b, 0, b.Length);
                // FlushFinalBlock pads and writes the last block; without it the final bytes would
                // never reach ms. With the default PKCS7 padding, 5 input bytes become one 8-byte
                // block (12 Base64 characters), and 8 bytes become 16 (24 characters).
                cswrite.FlushFinalBlock();
                // Rewinds the stream so the whole ciphertext is copied out from the start.
                ms.Position = 0;
                byte[] encrypted = new byte[ms.Length];
                ms.Read(encrypted, 0, (int)ms.Length);
               try
                {
                    ret = Convert.ToBase64String(encrypted);
                }
                catch (Exception)
                { }
                ms.Close();
                cswrite.Close();
            }
            return ret;
        }
               
        /// <summary>
        /// Produces the same output as EncStr(str) using the internal pair. The difference is that
        /// a Base64 conversion error is not caught here.
        /// </summary>
        public string EncryptPwd(string pwd)
        {
            string ret = string.Empty;
            if (pwd.Length > 0)
            {
                MemoryStream ms = new MemoryStream();
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                des.Key = ConvertStringToByteArray(DESKey);
                des.IV = ConvertStringToByteArray(DESIV);
                ICryptoTransform encryptor = des.CreateEncryptor();
                CryptoStream cswrite = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                Byte[] b = ConvertStringToByteArray(pwd);
                cswrite.Write(b, 0, b.Length);
                cswrite.FlushFinalBlock();
                ms.Position = 0;
                byte[] encrypted = new byte[ms.Length];
                ms.Read(encrypted, 0, (int)ms.Length);
                ret = Convert.ToBase64String(encrypted);
                ms.Close();
                cswrite.Close();
            }
            return ret;
        }
               
        /// <summary>
        /// Decrypts a base64 string
        /// </summary>
        /// <param name="str">string to be decrypted</param>
        /// <returns>decrypted string</returns>
        public static string DecryptStr(string str)
        {
            return DecryptStr(str, EncMode.Internal);
        }

        /// <summary>
        /// Malformed Base64 is rethrown as ArgumentException naming str. Any exception during
        /// decryption or reading leaves the result as an empty string.
        /// </summary>
        public static string DecryptStr(string str, EncMode encMode)
        {
            string s = string.Empty;
            if (str.Length > 0)
            {
                byte[] bytes;
                try
                {
                    bytes = Convert.FromBase64String(str);
                }
                catch (FormatException ex)
                {
                    throw new ArgumentException("String in wrong format for decryption", "str", ex);
                }
                // The stream is filled with the ciphertext and rewound so the CryptoStream reads
                // it from the beginning.
                MemoryStream ms = new MemoryStream(new Byte[bytes.Length]);
                ms.Write(bytes, 0, bytes.Length);
                ms.Position = 0;
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                if (encMode == EncMode.External)
                {
                    des.Key = ConvertStringToByteArray(externalDESKey);
                    des.IV = ConvertStringToByteArray(externalDESIV);
                }
                else
                {
                    des.Key = ConvertStringToByteArray(DESKey);
                    des.IV = ConvertStringToByteArray(DESIV);
                }
                ICryptoTransform decryptor = des.CreateDecryptor();
                CryptoStream csread = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
                // StreamReader decodes UTF-8 by default, which matches ConvertStringToByteArray,
                // so the round trip restores the original text.
                StreamReader sr = new StreamReader(csread);
                try
                {
                    s = sr.ReadToEnd();
                    csread.Close();
                }
                catch (Exception)
                { }
                ms.Close();
            }
            return s;
        }
        

        /// <summary>
        /// Uses only the internal pair. Unlike DecryptStr, bad Base64 is also caught here and
        /// returns an empty string, so a caller cannot tell bad input from an empty result.
        /// </summary>
        public string DecryptPwd(string pwd)
        {
            string ret = string.Empty;
            if (pwd.Length > 0)
            {
                try
                {
                    byte[] encrypted = Convert.FromBase64String(pwd);
                    MemoryStream ms = new MemoryStream(new Byte[encrypted.Length]);
                    ms.Write(encrypted, 0, encrypted.Length);
                    ms.Position = 0;
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    des.Key = ConvertStringToByteArray(DESKey);
                    des.IV = ConvertStringToByteArray(DESIV);
                    ICryptoTransform decryptor = des.CreateDecryptor();
                    CryptoStream csread = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
                    StreamReader sr = new StreamReader(csread);
                    ret = sr.ReadToEnd();
                    ms.Close();
                    csread.Close();
                }
                catch (Exception)
                {}
            }
            return ret;
        }

        /// <summary>
        /// UTF-8 is used for keys, IVs and plaintext alike, so a non-ASCII character takes more
        /// than one byte.
        /// </summary>
        private static Byte[] ConvertStringToByteArray(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }              
    }
}
