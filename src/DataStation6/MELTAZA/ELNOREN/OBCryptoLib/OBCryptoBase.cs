/*
 * Shared helpers for the crypto classes: UTF-16 string and byte conversion, used by the RSA path,
 * and wrappers that read and write whole files.
 */
using System.Data;
using System.IO;
using System.Text;

namespace MELTAZA.ELNOREN.OBCryptoLib
{
    public class OBCryptoBase
    {
        /// <summary>
        /// Produces UTF-16 little-endian bytes with no byte-order mark; ByteArrayToString reverses
        /// it, so the two must be used as a pair.
        /// </summary>
        protected static byte[] StringToByteArray(string str)
        {
            return new UnicodeEncoding().GetBytes(str);
        }

        protected static string ByteArrayToString(byte[] arr)
        {
            return new UnicodeEncoding().GetString(arr);
        }

        public static void SaveFile(string fileName, byte[] buffer)
        {
            File.WriteAllBytes(fileName, buffer);
        }

        public static byte[] ReadFile(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }
    }
}
