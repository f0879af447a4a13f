/*
 * Computes MD5 digests of UTF-8 text as lowercase hex and checks strings against them. Each public
 * method creates and disposes its own MD5 instance and hands it to a private helper. The session
 * variant mixes a timestamp and a fresh GUID into the input, so its result differs on every call.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WeldaRex.SDK.Extend
{
    public class Md5Extend
    {
        /// <summary>
        /// md5加密
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            using (var md5Hash = MD5.Create())
            {
                return GetMd5Hash(md5Hash, input);
            }
        }

        public static string GetSidMd5Hash(string input, string siteId = "1")
        {
            var guid = Guid.NewGuid();
            var dt = new DateTime(1970, 1, 1);
            var now = DateTime.UtcNow.Ticks;
            // Ticks since the Unix epoch, counted in 100-nanosecond units rather than seconds.
            var ut = now - dt.Ticks;
            using (var md5Hash = MD5.Create())
            {
                // With the default siteId the hashed text looks like
                // SessionId1_<ticks>_<guid>_input.
                return GetMd5Hash(md5Hash, string.Format("{0}_{1}_{2}_{3}", "SessionId" + siteId, ut, guid, input));
            }
        }

        /// <summary>
        /// 验证md5
        /// </summary>
        public static bool VerifyMd5Hash(string input, string hash)
        {
            using (var md5Hash = MD5.Create())
            {
                return VerifyMd5Hash(md5Hash, input, hash);
            }
        }

        private static string GetMd5Hash(MD5 md5Hash, string input)
        {

            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            var sBuilder = new StringBuilder();
            for (var i = 0; i < data.Length; i++)
            {
                // x2 gives two lowercase hex digits per byte, so 16 bytes become 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        private static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            string hashOfInput = GetMd5Hash(md5Hash, input);
            // A case-insensitive comparison means an uppercase hex hash still matches.
            var comparer = StringComparer.OrdinalIgnoreCase;
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            return false;
        }
    }

}
