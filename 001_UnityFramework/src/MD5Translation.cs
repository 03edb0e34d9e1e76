using System;
using System.Security.Cryptography;
using System.Text;

namespace CustomEncryption
{
    /// <summary>
    /// MD5 (lowercase hex of the UTF-8 text) for the partner link's token and the check of the
    /// QR-code payment's signature.
    /// </summary>
    public static class MD5Translation
    {
        private const string WXCodeInterKey = "xmWxCodeInterSignKey";

        public static string EncodeYizhe(string text)
        {
            return GetMD5(text);
        }

        /// <summary>
        /// True when sign is the MD5 of the code URL followed by the payment signing key.
        /// </summary>
        public static bool EncodeWXCodeInterUrl(string codeUrl, string sign)
        {
            if (codeUrl == null || sign == null)
                return false;
            return string.Equals(GetMD5(codeUrl + WXCodeInterKey), sign, StringComparison.OrdinalIgnoreCase);
        }

        private static string GetMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
