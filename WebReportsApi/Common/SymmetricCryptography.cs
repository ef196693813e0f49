using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WebReports.Api.Common
{
    /// <summary>
    /// AES over text that one side hands out and another reads back (links, temp paths, the
    /// monitoring extract). The key comes from the "SymmetricKey" setting, so the web app and the
    /// monitoring service share it through their configs; without it, from the machine name.
    /// </summary>
    public static partial class SymmetricCryptography
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("WebReports.Api.SymmetricCryptography");

        private static Aes CreateAes()
        {
            string key = ConfigurationManager.AppSettings["SymmetricKey"];
            Aes aes = Aes.Create();
            using (var kdf = new Rfc2898DeriveBytes(string.IsNullOrEmpty(key) ? Environment.MachineName + "/WebReports" : key, Salt, 1000))
            {
                aes.Key = kdf.GetBytes(32);
                aes.IV = kdf.GetBytes(16);
            }
            return aes;
        }

        /// <param name="urlSafe">use '-' and '_' in place of '+' and '/' so the text can go in a URL as is</param>
        public static string EncryptData(string data, bool urlSafe = true)
        {
            using (Aes aes = CreateAes())
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(data ?? "");
                    cs.Write(bytes, 0, bytes.Length);
                }
                string text = Convert.ToBase64String(ms.ToArray());
                return urlSafe ? text.Replace('+', '-').Replace('/', '_') : text;
            }
        }

        public static string DecryptData(string data, bool urlSafe = true)
        {
            if (string.IsNullOrEmpty(data))
                throw new ArgumentNullException("data");
            byte[] bytes = Convert.FromBase64String(urlSafe ? data.Replace('-', '+').Replace('_', '/') : data);
            using (Aes aes = CreateAes())
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
