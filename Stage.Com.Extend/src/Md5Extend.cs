using System;
using System.Text;
using System.Security.Cryptography;

namespace Stage.Com.Extend
{
    /// <summary>
    /// MD5加密扩展
    /// </summary>
    public class Md5Extend
    {
        /// <summary>
        /// Hash加密
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string GetMd5Hash(string input)
        {
            // Create a new instance of the MD5CryptoServiceProvider object.
            using (MD5 md5Hash = MD5.Create())
            {
                // Call overloaded GetMd5Hash to obtain the hash of the input string.
                return GetMd5Hash(md5Hash, input);
            }
        }

        /// <summary>
        /// 生成SessionId
        /// </summary>
        /// <param name="input"></param>
        /// <param name="siteId"></param>
        /// <returns></returns>
        public static string GetSidMd5Hash(string input, string siteId = "1")
        {
            //生成随机数
            Guid guid = System.Guid.NewGuid();

            //获取时间戳
            var startTime = new DateTime(1970, 1, 1);
            // Ticks since the Unix epoch are in 100-nanosecond units, not seconds: one second
            // after the epoch gives 10,000,000. Together with a new Guid, this makes repeated
            // calls with the same input and siteId produce different ids.
            long time = DateTime.UtcNow.Ticks - startTime.Ticks;

            // Create a new instance of the MD5CryptoServiceProvider object.
            using (MD5 md5Hash = MD5.Create())
            {
                // Call overloaded GetMd5Hash to obtain the hash of the input string.
                return GetMd5Hash(md5Hash, "SessionId" + siteId + "_" + time + "_" + guid + "_" + input);
            }
        }

        /// <summary>
        /// 验证Hash加密
        /// </summary>
        /// <param name="input"></param>
        /// <param name="hash"></param>
        /// <returns></returns>
        public static bool VerifyMd5Hash(string input, string hash)
        {
            // Create a new instance of the MD5CryptoServiceProvider object.
            using (MD5 md5Hash = MD5.Create())
            {
                // Call overloaded GetMd5Hash to obtain the hash of the input string.
                return VerifyMd5Hash(md5Hash, input, hash);
            }
        }

        /// <summary>
        /// Hash加密
        /// </summary>
        /// <param name="md5Hash"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string GetMd5Hash(MD5 md5Hash, string input)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] bytes = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < bytes.Length; i++)
            {
                // x2 gives two lowercase hex digits per byte and keeps leading zeros, so byte 10
                // becomes 0a and the 16-byte MD5 result becomes 32 characters.
                sBuilder.Append(bytes[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// 验证Hash加密
        /// </summary>
        /// <param name="md5Hash"></param>
        /// <param name="input"></param>
        /// <param name="hash"></param>
        /// <returns></returns>
        private static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            // Hash the input.
            string hashOfInput = GetMd5Hash(md5Hash, input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The ordinal case-insensitive compare lets an uppercase hex hash match too. A null
            // hash never matches, because a non-null string compares greater than null.
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
