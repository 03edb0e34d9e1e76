using System;
using System.Security.Cryptography;
using System.Text;

namespace CustomEncryption
{
    /// <summary>
    /// AES-128-CBC with PKCS7 padding over the UTF-8 text, the result in Base64. AESEncrypt_net is
    /// the encoding of the values sent to the game server (then percent-encoded by
    /// CmdRequestData/HttpHandleParser); AESEncrypt_yizhe the one of the partner web page's link.
    /// </summary>
    public static class AESEncryptor
    {
        private const string NetKey = "xmAppNetAesKey16";
        private const string NetIV = "xmAppNetAesIv016";
        private const string YizheKey = "xmYizheAesKey016";
        private const string YizheIV = "xmYizheAesIv0016";

        public static string AESEncrypt_net(string text)
        {
            return AESEncrypt(text, NetKey, NetIV);
        }

        public static string AESEncrypt_yizhe(string text)
        {
            return AESEncrypt(text, YizheKey, YizheIV);
        }

        private static string AESEncrypt(string text, string key, string iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(iv);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }
    }
}
