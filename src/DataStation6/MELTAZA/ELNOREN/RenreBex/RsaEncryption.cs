/*
 * Wraps an RSA key pair, either kept in a named CSP key container or generated in memory, and
 * turns strings into RSA ciphertext and back using UTF-16 (UnicodeEncoding) bytes. Instance
 * methods export the held key's parameters and pass them to two static helpers. Each helper builds
 * a throwaway provider, imports the parameters and runs PKCS#1 v1.5 (OAEP false) encryption or
 * decryption. A caller can also encrypt for another party using only the public XML that
 * KeyPublicXmlString produces. Cryptographic failures in the helpers come back as null rather than
 * as exceptions.
 */
using System;
using System.Xml;
using System.Text;
using System.Security.Cryptography;

namespace MELTAZA.ELNOREN.RenreBex
{
    public class RsaEncryption
    {
        #region private members

        /// <summary>
        /// Holds the key for every instance operation; DeleteKeyFromContainer sets it to null,
        /// after which the properties return null and the encrypt and decrypt methods return their
        /// defaults.
        /// </summary>
        private RSACryptoServiceProvider rsa;

        #endregion

        #region public properties

        /// <summary>
        /// Opens the container with that name, creating a key if none exists; PersistKeyInCsp keeps
        /// the key there after disposal, and NoPrompt suppresses provider UI.
        /// </summary>
        public RsaEncryption(string containerName)
        {
            CspParameters cspInfo = new CspParameters
            {
                KeyContainerName = containerName,
                Flags = CspProviderFlags.NoPrompt
            };
            rsa = new RSACryptoServiceProvider(cspInfo) { PersistKeyInCsp = true };
        }

        /// <summary>
        /// Generates a key pair that lives only in memory and is stored in no container.
        /// </summary>
        public RsaEncryption()
        {
            rsa = new RSACryptoServiceProvider();
        }

        public RSACryptoServiceProvider Rsa
        {
            get { return rsa; }
        }
        public string KeyPrivateXmlString
        {
            // ToXmlString(true) writes the private parameters as well as Modulus and Exponent.
            get { return (rsa != null) ? rsa.ToXmlString(true) : null; }
        }
        public string KeyPublicXmlString
        {
            // Writes only Modulus and Exponent, the form that EncryptStringWithPublicKey parses.
            get { return (rsa != null) ? rsa.ToXmlString(false) : null; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns an empty string when the key is gone or decryption fails, the same result as a
        /// message that decrypts to empty text; the bytes are read as UTF-16 to match both encrypt
        /// methods.
        /// </summary>
        public string DecryptData(byte[] dataToDecrypt)
        {
            string plainText = string.Empty;
            if (rsa != null)
            {
                var normalEncoding = new UnicodeEncoding();

                // The private parameters must be exported because RsaDecrypt imports them into a
                // separate provider.
                byte[] decryptedData = RsaDecrypt(dataToDecrypt, rsa.ExportParameters(true), false);

                if (decryptedData != null)
                {
                    plainText = normalEncoding.GetString(decryptedData);
                }
            }
            return plainText;
        }
        /// <summary>
        /// Setting PersistKeyInCsp to false before Clear deletes the key from its container instead
        /// of only releasing the handle.
        /// </summary>
        public void DeleteKeyFromContainer(string containerName)
        {
            if (rsa != null)
            {
                rsa.PersistKeyInCsp = false;
                rsa.Clear();
                rsa.Dispose();
                rsa = null;
            }
        }
        /// <summary>
        /// Reads the first Modulus and first Exponent elements as base64 and returns null if either
        /// is missing or encryption fails. With PKCS#1 v1.5 the input can be at most modulus bytes
        /// minus 11, e.g. 117 bytes, or 58 UTF-16 characters, for a 1024-bit key.
        /// </summary>
        public static byte[] EncryptStringWithPublicKey(string plainText, string publicKey)
        {
            byte[] encryptedData = null;

            // A null resolver stops external entities from being fetched while the key XML is
            // parsed.
            var publicDoc = new XmlDocument { XmlResolver = null };
            publicDoc.LoadXml(publicKey);

            var modulats = publicDoc.GetElementsByTagName("Modulus");
            var exponant = publicDoc.GetElementsByTagName("Exponent");

            if (modulats.Count > 0 && exponant.Count > 0)
            {
                byte[] modulatsDec = Convert.FromBase64String(modulats[0].InnerText);
                byte[] exponatDec = Convert.FromBase64String(exponant[0].InnerText);

                var publicParams = new RSAParameters { Modulus = modulatsDec, Exponent = exponatDec };

                encryptedData = RsaEncrypt(new UnicodeEncoding().GetBytes(plainText), publicParams, false);
            }

            return encryptedData;
        }
        /// <summary>
        /// Encrypts to this instance's own public key, so only a holder of this key pair's private
        /// part can reverse it; returns null after deletion or on failure.
        /// </summary>
        public byte[] EncryptString(string plaintText)
        {
            byte[] encryptedData = null;
            if (rsa != null)
            {
                encryptedData = RsaEncrypt(new UnicodeEncoding().GetBytes(plaintText), rsa.ExportParameters(false), false);
            }
            return encryptedData;
        }
        #endregion

        #region private methods

        /// <summary>
        /// A temporary provider leaves the shared rsa field untouched; a CryptographicException,
        /// e.g. from a wrong key or altered ciphertext, is printed and turned into null.
        /// </summary>
        static byte[] RsaDecrypt(byte[] dataToDecrypt, RSAParameters rsaKeyInfo, bool doOaepPadding)
        {
            try
            {
                byte[] decryptedData;
                using (var rsaAlg = new RSACryptoServiceProvider())
                {
                    // Import the RSA Key information. This needs
                    // to include the private key information.
                    rsaAlg.ImportParameters(rsaKeyInfo);

                    // Decrypt the passed byte array with the requested padding.
                    decryptedData = rsaAlg.Decrypt(dataToDecrypt, doOaepPadding);
                }
                return decryptedData;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Works like RsaDecrypt but prints only the message; input longer than the key allows
        /// throws CryptographicException, which becomes null.
        /// </summary>
        static byte[] RsaEncrypt(byte[] dataToEncrypt, RSAParameters rsaKeyInfo, bool doOaepPadding)
        {
            try
            {
                byte[] encryptedData;
                using (var rsaAlg = new RSACryptoServiceProvider())
                {
                    // Import the RSA Key information. This only needs
                    // to include the public key information.
                    rsaAlg.ImportParameters(rsaKeyInfo);

                    // Encrypt the passed byte array with the requested padding.
                    encryptedData = rsaAlg.Encrypt(dataToEncrypt, doOaepPadding);
                }
                return encryptedData;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }
        #endregion
    }

}
