// Stands in for the game's server: undoes CustomEncryption.AESEncryptor.AESEncrypt_net.
using System;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    /// <summary>
    /// The same AES as AESEncryptor.AESEncrypt_net (001_UnityFramework/src/AESEncryptor.cs):
    /// AES-128-CBC, PKCS7, over UTF-8 text, Base64; its key and IV are repeated here.
    /// </summary>
    public static class RequestCipher
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("xmAppNetAesKey16");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("xmAppNetAesIv016");

        /// <summary>"" stays "" (the game sends "" for an empty value without encrypting it).</summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), IV, PaddingMode.PKCS7));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("cannot decrypt \"" + text + "\": " + e.Message);
                return "";
            }
        }
    }
}
