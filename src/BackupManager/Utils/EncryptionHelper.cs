/*
 * Encrypts and decrypts strings with AES under a key derived from a passphrase and a per-message
 * salt. The output is Base64 of the salt (16 bytes), then the IV (one block), then the cipher
 * text, in that order. DecryptString reads them back at the same offsets, so both methods must
 * keep that layout.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BackupManager.Utils
{
    /// <summary>
    /// AES encryption with a key derived from the configured encryption key; the random salt and IV
    /// travel in front of the cipher text.
    /// </summary>
    public static class EncryptionHelper
    {
        private const int _SaltSize = 16;

        public static string EncryptString(string plainText, string key)
        {
            // A new random salt on every call means the same text and key give different output
            // each time.
            byte[] salt = new byte[_SaltSize];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            using (var aes = CreateAes(key, salt))
            using (var output = new MemoryStream())
            {
                aes.GenerateIV();
                output.Write(salt, 0, salt.Length);
                output.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream writes the final padded block, so ToArray must come
                // after this using block.
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(plainText);
                    crypto.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string DecryptString(string cipherText, string key)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[_SaltSize];
            // The salt is read first because the key cannot be derived without it.
            Array.Copy(data, salt, _SaltSize);

            using (var aes = CreateAes(key, salt))
            {
                // AES has a 128-bit block, so the IV is 16 bytes and the cipher text starts at
                // offset 32. For example, 48 decoded bytes leave 16 bytes of cipher text.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, _SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = _SaltSize + iv.Length;
                using (var decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, offset, data.Length - offset));
            }
        }

        private static Aes CreateAes(string key, byte[] salt)
        {
            var aes = Aes.Create();
            using (var derive = new Rfc2898DeriveBytes(key, salt, 10000))
                aes.Key = derive.GetBytes(32);
            return aes;
        }
    }
}
