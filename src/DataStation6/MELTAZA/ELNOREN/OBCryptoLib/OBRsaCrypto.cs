/*
 * Encrypts and decrypts short strings with RSA, using keys stored as XML files, and generates such
 * key pairs. Key files are written and read as UTF-16, and plaintext passes through the base
 * class's UTF-16 helpers in both directions, so text comes back unchanged after a round trip. Each
 * call creates a fresh provider, loads the key from the file, and clears the provider in finally.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MELTAZA.ELNOREN.OBCryptoLib
{
    public class OBRsaCrypto : OBCryptoBase
    {
        /// <summary>
        ///     解密
        /// </summary>
        /// <param name="privateKeyFileName">私钥文件（XML）</param>
        /// <param name="encryptedBytes">经过加密的数据</param>
        /// <returns>解密后返回数据</returns>
        /// 
        public static string DecryptText(string privateKeyFileName, byte[] encryptedBytes)
        {
            RSACryptoServiceProvider rsa = null;
            string result = string.Empty;

            try
            {
                rsa = new RSACryptoServiceProvider();
                // Needs the file that KeyGenerator wrote with the private parameters; a file
                // holding only the public key cannot decrypt.
                var privateKeyContent = File.ReadAllText(privateKeyFileName, Encoding.Unicode);
                rsa.FromXmlString(privateKeyContent);
                // false selects PKCS#1 v1.5 padding, which matches EncryptText.
                var decryptedBytes = rsa.Decrypt(encryptedBytes, false);

                result = ByteArrayToString(decryptedBytes);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception decrypting file! More info:");
                Console.WriteLine(ex.Message);
                // Errors are logged and rethrown here, unlike in EncryptText, which returns null.
                throw;
            }
            finally
            {
                rsa.Clear();
            }

            return result;
        }

        /// <summary>
        ///     加密
        /// </summary>
        /// <param name="publicKeyFileName">公匙文件（XML）</param>
        /// <param name="plainText">要加密的字符</param>
        /// <returns>加密后的二进制数组</returns>
        /// 
        public static byte[] EncryptText(string publicKeyFileName, string plainText)
        {
            RSACryptoServiceProvider rsa = null;

            var publicKeyContent = "";

            byte[] plainBytes = null;
            byte[] encryptedBytes = null;

            try
            {
                rsa = new RSACryptoServiceProvider();
                publicKeyContent = File.ReadAllText(publicKeyFileName, Encoding.Unicode);
                rsa.FromXmlString(publicKeyContent);
                // UTF-16 takes two bytes per character. With PKCS#1 v1.5 the limit is the modulus
                // size minus 11 bytes, so a 1024-bit key (128 bytes) takes at most 117 bytes, or
                // 58 characters; longer input throws and is caught below.
                plainBytes = StringToByteArray(plainText);
                encryptedBytes = rsa.Encrypt(plainBytes, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception encrypting file! More info:");
                // Failures are logged and swallowed, so the method returns null.
                Console.WriteLine(ex.Message);
            }
            finally
            {
                rsa.Clear();
            }

            return encryptedBytes;
        }

        /// <summary>
        ///     生成公/私钥对
        /// </summary>
        /// <param name="publicKeyFileName">公钥对</param>
        /// <param name="privateKeyFileName">私钥对</param>
        /// 
        public static void KeyGenerator(string publicKeyFileName, string privateKeyFileName)
        {
            string publicKeyContent = "";
            string privateKeyContent = "";
            try
            {
                // UseArchivableKey lets ToXmlString(true) export the private key, and
                // KeyNumber.Exchange makes a key usable for Encrypt and Decrypt.
                var csp = new CspParameters
                {
                    ProviderType = 1,
                    Flags = CspProviderFlags.UseArchivableKey,
                    KeyNumber = (int)KeyNumber.Exchange
                };
                // Constructed without a size, so the provider's default key size is used.
                var rsa = new RSACryptoServiceProvider(csp);

                //公钥
                publicKeyContent = rsa.ToXmlString(false);
                File.WriteAllText(publicKeyFileName, publicKeyContent, Encoding.Unicode);

                //私钥
                privateKeyContent = rsa.ToXmlString(true);
                // ToXmlString(true) includes the private parameters, while the public file holds
                // only the modulus and exponent.
                File.WriteAllText(privateKeyFileName, privateKeyContent, Encoding.Unicode);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception generating a new key pair! More info:");
                Console.WriteLine(ex.Message);
                throw;
            }
        }
    }
}
