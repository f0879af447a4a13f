namespace WeldaRex.SDK.Extend
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtend
    {
        /// <summary>
        /// md5加密, as Md5Extend.GetMd5Hash
        /// </summary>
        public static string GetMd5Hash(this string input)
        {
            return Md5Extend.GetMd5Hash(input);
        }
    }
}
