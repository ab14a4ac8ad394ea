/*
 * Provides password-based AES encryption of byte arrays and Base64 strings. AesKeyGenerator stores
 * a password and salt in static fields that every later call shares, so it must run before any
 * encrypt or decrypt. Each encrypt or decrypt call then derives the same key and IV from those
 * fields with PBKDF2 and uses CFB mode, so a separate decrypt call reproduces the same parameters.
 * Decryption failures are written to the console and come back as an empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MELTAZA.ELNOREN.OBCryptoLib
{
    public class OBAesCrypto : OBCryptoBase
    {
        #region "Encryption"

        /// <summary>
        /// Shared by all callers; calling AesKeyGenerator again replaces the password for every
        /// later operation.
        /// </summary>
        private static string encPassword;
        /// <summary>
        /// Holds the ASCII bytes of the given salt string; Rfc2898DeriveBytes rejects salts shorter
        /// than 8 bytes, and that exception only appears on the first encrypt or decrypt.
        /// </summary>
        private static byte[] encSalt;

        /// <summary>
        /// Only stores the inputs; no key material is derived until encryption or decryption runs.
        /// </summary>
        public static void AesKeyGenerator(string password, string salt)
        {
            encPassword = password;
            encSalt = Encoding.ASCII.GetBytes(salt);
        }

        public static byte[] EncryptByteArray(byte[] plainArray)
        {
            byte[] encrypted = null;
            using (var rijAlg = new AesCryptoServiceProvider())
            {
                // Key and IV are read one after the other from a single derivation stream, so with
                // the default 256-bit key the key is the first 32 derived bytes and the IV is the
                // next 16 (BlockSize 128 / 8). The decrypt path reads them in the same order to
                // match.
                var pdb = new Rfc2898DeriveBytes(encPassword, encSalt);
                rijAlg.Key = pdb.GetBytes(rijAlg.KeySize/8);
                rijAlg.IV = pdb.GetBytes(rijAlg.BlockSize/8);
                rijAlg.Mode = CipherMode.CFB;

                var encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(plainArray, 0, plainArray.Length);
                        // FlushFinalBlock writes the padded last block, so the ToArray that
                        // follows includes it.
                        csEncrypt.FlushFinalBlock();
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        public static string EncryptString(string plainText, Encoding whichEncoding)
        {
            // Encodes the text with the caller's encoding, encrypts it, then Base64-encodes it;
            // DecryptString must be given the same encoding to recover the text.
            return Convert.ToBase64String(EncryptByteArray(whichEncoding.GetBytes(plainText)));
        }

        #endregion

        #region "Decryption"

        /// <summary>
        /// Reverses EncryptString by Base64-decoding and then decrypting; invalid Base64, or any
        /// exception that escapes the byte overload, is logged and yields an empty string instead
        /// of throwing.
        /// </summary>
        public static string DecryptString(string str, Encoding whichEncoding)
        {
            string result = string.Empty;
            try
            {
                result = DecryptString(Convert.FromBase64String(str), whichEncoding);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return result;
        }

        public static string DecryptString(byte[] cipherText, Encoding whichEncoding)
        {
            string result = string.Empty;
            using (var rijAlg = new AesCryptoServiceProvider())
            {
                // Uses the same derivation and read order as EncryptByteArray, so only a matching
                // password and salt reproduce the key and IV.
                var pdb = new Rfc2898DeriveBytes(encPassword, encSalt);
                rijAlg.Key = pdb.GetBytes(rijAlg.KeySize/8);
                rijAlg.IV = pdb.GetBytes(rijAlg.BlockSize/8);
                rijAlg.Mode = CipherMode.CFB;

                var decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                try
                {
                    using (var msDecrypt = new MemoryStream(cipherText))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (var srDecrypt = new StreamReader(csDecrypt, whichEncoding))
                            {
                                // result is assigned only after the whole stream decodes, so a
                                // wrong key or corrupt data that throws while reading leaves it
                                // empty.
                                result = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
                catch (ArgumentNullException e)
                {
                    Console.WriteLine(e.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            return result;
        }

        #endregion
    }
}
