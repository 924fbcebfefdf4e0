/*
 * Deterministic AES-CBC encryption whose output is an uppercase hex string. The same text, key and
 * salt always give the same output, because the IV comes only from the salt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TELVILIO.Crypto
{
    /// <summary>
    /// Deterministic encryption written out in letters and digits.
    /// </summary>
    public class Cryption
    {
        private byte[] Key;
        private byte[] IV;

        public Cryption(string key, string salt)
        {
            // SHA-256 yields 32 bytes, so AES runs with a 256-bit key; the MD5 IV is 16 bytes, the
            // AES block size.
            Key = SHA256.HashData(Encoding.UTF8.GetBytes(key + salt));
            IV = MD5.HashData(Encoding.UTF8.GetBytes(salt));
        }

        public string EncryptToAN(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // EncryptCbc pads with PKCS7 by default, so a 5-byte text becomes one 16-byte
                // block (32 hex characters), and a 16-byte text becomes two blocks (64
                // characters).
                return Convert.ToHexString(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), IV));
            }
        }
    }
}
