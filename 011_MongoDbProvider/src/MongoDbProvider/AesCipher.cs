/*
 * Encrypts and decrypts byte data with AES, using a key built from a short text password. Encrypt
 * turns the encKey bytes into Base64 ciphertext, and Decrypt turns Base64 back into the plain
 * bytes. Both methods pad the password to 16 characters with spaces through PadRight and use ECB
 * with PKCS7, so Decrypt reverses Encrypt only when given the same password.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace MongoDbProvider
{
    class AesCipher
    {
        public static string Encrypt(string sText, byte[] encKey)
        {
            string encryption;

            // Passwords longer than 16 characters are rejected, not truncated; shorter ones are
            // padded with spaces, e.g. "abc" becomes "abc" followed by 13 spaces.
            if (sText.Length > 16)
            {
                throw new Exception("The password of encrypt should be less than 16 bit.");
            }
            if (sText.Length < 16)
            {
                sText = PadRight(sText, ' ', 16);
            }

            try
            {
                // The UTF-8 bytes of 16 ASCII characters make a 16-byte (128-bit) key; non-ASCII
                // characters take more bytes, and a length AES does not accept makes setting Key
                // throw, which the catch rewraps.
                byte[] key = Encoding.UTF8.GetBytes(sText);

                AesCryptoServiceProvider tdo = new AesCryptoServiceProvider();
                tdo.Key = key;
                // ECB needs no IV, so the output depends only on the key and the data; PKCS7
                // padding lets input of any length, including empty, be encrypted.
                tdo.Mode = System.Security.Cryptography.CipherMode.ECB;
                tdo.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdo.CreateEncryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(encKey, 0, encKey.Length);
                encryption = Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to decrypt value: " + ex.Message);
            }
            return encryption;

        }

        public static byte[] Decrypt(string sText, string enString)
        {
            byte[] str;
            // Padding matches Encrypt, so the same password yields the same key bytes.
            if (sText.Length > 16)
            {
                throw new Exception("The password of decrypt should be less than 16 bit.");
            }
            if (sText.Length < 16)
            {
                sText = PadRight(sText, ' ', 16);
            }
            try
            {
                byte[] key = Encoding.UTF8.GetBytes(sText);


                AesCryptoServiceProvider tdo = new AesCryptoServiceProvider();
                tdo.Key = key;
                tdo.Mode = System.Security.Cryptography.CipherMode.ECB;
                tdo.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdo.CreateDecryptor();
                // Invalid Base64, a wrong key or mismatched padding throws here or in
                // TransformFinalBlock, and the catch rewraps it.
                byte[] EnryptText = Convert.FromBase64String(enString);
                byte[] resultArray = cTransform.TransformFinalBlock(EnryptText, 0, EnryptText.Length);
                str = resultArray;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to decrypt value: " + ex.Message);
            }
            return str;
        }

        public static string PadRight(string text, char target, int len)
        {
            string str = text;
            int i = text.Length;
            // One target character is appended per pass; text already at or over len comes back
            // unchanged.
            while (i < len)
            {
                str += target;
                i++;
            }
            return str;
        }
    }

}
