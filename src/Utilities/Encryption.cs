using System;
using System.Security.Cryptography;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// Reversible encryption of passwords and of the ids that travel in links:
    /// AES with the key of the setting EncryptionKey (Web.config), written as hexadecimal so that it survives a query string.
    /// The same text always gives the same cipher text, so stored passwords can be compared.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// Read once, when the class is first used. A missing setting makes every member throw. The
        /// ASCII length must be an AES key size: 16, 24 or 32 bytes.
        /// </summary>
        static readonly byte[] Key = Encoding.ASCII.GetBytes(System.Configuration.ConfigurationManager.AppSettings["EncryptionKey"]);
        /// <summary>
        /// AES needs a 16-byte IV. Changing it, or the key, makes every stored cipher text
        /// undecryptable.
        /// </summary>
        static readonly byte[] IV = Encoding.ASCII.GetBytes("Allano-ValbeDex!");

        /// <summary>
        /// Two hex digits per byte after PKCS7 padding: 5 bytes of text give 16 bytes, so 32
        /// characters. Lowercase unless asked otherwise; null gives null.
        /// </summary>
        public static string GetEncryptedStringOld(string plainText, bool isUpperCase = false)
        {
            if (plainText == null)
                return null;
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, IV))
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                string hex = BitConverter.ToString(encryptor.TransformFinalBlock(data, 0, data.Length)).Replace("-", "");
                return isUpperCase ? hex : hex.ToLowerInvariant();
            }
        }

        /// <summary>
        /// Hex digits of either case are accepted. Null or "" is returned unchanged.
        /// </summary>
        public static string passwordDecrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                return cipherText;
            byte[] data = new byte[cipherText.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(cipherText.Substring(i * 2, 2), 16);
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Key, IV))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
