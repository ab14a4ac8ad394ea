using System;
using System.Security.Cryptography;
using System.Text;

namespace MELTAZA.ELNOREN.OBCryptoLib
{
    public class OBHash : OBCryptoBase
    {
        /// <summary>
        /// 比较两个 Md5 值, 如果将参数中的任何一个设置为 null , 则它会返回 false
        /// </summary>
        /// <param name="hash1">MD5-1</param>
        /// <param name="hash2">MD5-2</param>
        /// <returns>返回值: 如果 MD5-1 与 MD-5 2 相等, 则为 true , 否则为 false</returns>
        public static bool Compare2HashValues(string hash1, string hash2)
        {
            var result = false;

            if (hash1 != null && hash2 != null && (string.Compare(hash1, hash2, StringComparison.Ordinal) == 0))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 比较两个 MD-5 数组, 如果将参数中的任何一个设置为 null , 则它会返回 false
        /// </summary>
        /// <param name="hash1">MD5-1</param>
        /// <param name="hash2">MD5-2</param>
        /// <returns>返回值: 如果 MD5-1 与 MD5-2 相等, 则为 true , 否则为 false.</returns>
        /// 
        public static bool Compare2HashValues(byte[] hash1, byte[] hash2)
        {
            var result = false;

            if (hash1 != null && hash2 != null && (hash1.Length == hash2.Length))
            {
                result = true;
                for (var i = 0; i < hash1.Length; i++)
                {
                    if (hash1[i] != hash2[i])
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 计算字符的 MD5 值, 并返回十六进制的字符串表方式
        /// </summary>
        /// <param name="input">输入字符</param>
        /// <returns>返回值: 十六进制的字符串表方式</returns>
        /// 
        public static string CalcMD5HashAsHex(string input)
        {
            return ByteArrayToString(CalcMD5Hash(input));
        }

        /// <summary>
        /// 计算字符的 MD5 值, 并返回 MD5 实际的字节表示法
        /// </summary>
        /// <param name="input">输入字符</param>
        /// <returns>返回值: 计算的 MD5 字节数组表达方式</returns>
        /// 
        public static byte[] CalcMD5Hash(string input)
        {
            byte[] result = null;
            try
            {
                var hash = MD5.Create();

                var inputBytes = Encoding.ASCII.GetBytes(input);
                result = hash.ComputeHash(inputBytes);
            }
            catch (Exception e)
            {
                var message = e.Message;
                throw;
            }
            return result;
        }

        /// <summary>
        ///     计算字符的 MD5, 并返回字节数组的16进位的字符串表示方式, 字母均为大写
        /// </summary>
        /// <param name="hash"> MD5的字节数组 </param>
        /// <returns> 16进位的字符串表示方式 </returns>
        /// 
        public static string ByteArrayToString(byte[] hash)
        {
            var sb = new StringBuilder();

            if (hash != null)
            {
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
            }

            return sb.ToString();
        }
    }
}
