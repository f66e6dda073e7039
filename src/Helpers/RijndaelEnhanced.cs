using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Belrezo.Licensing.Helpers
{
    /// <summary>
    /// Encrypts and decrypts text with Rijndael, using a key derived from a pass phrase. Each
    /// encryption uses a new random IV, which is stored in front of the cipher text.
    /// </summary>
    public class RijndaelEnhanced
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Belrezo.Licensing");
        private const int Iterations = 10000;

        private readonly byte[] key;

        /// <summary>
        /// Initializes a new instance of the <see cref="RijndaelEnhanced"/> class.
        /// </summary>
        /// <param name="passPhrase">The pass phrase the key is derived from.</param>
        public RijndaelEnhanced(string passPhrase)
        {
            using (Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(passPhrase, Salt, Iterations))
            {
                key = deriveBytes.GetBytes(32);
            }
        }

        /// <summary>
        /// Encrypts the text.
        /// </summary>
        /// <param name="plainText">The text to encrypt.</param>
        /// <returns>The IV and the cipher text as Base64.</returns>
        public string Encrypt(string plainText)
        {
            using (Rijndael rijndael = Rijndael.Create())
            {
                rijndael.Key = key;
                rijndael.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(rijndael.IV, 0, rijndael.IV.Length);
                    using (CryptoStream cryptoStream = new CryptoStream(output, rijndael.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts text made by <see cref="Encrypt"/>.
        /// </summary>
        /// <param name="cipherText">The Base64 text to decrypt.</param>
        /// <returns>The original text.</returns>
        public string Decrypt(string cipherText)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Rijndael rijndael = Rijndael.Create())
            {
                byte[] iv = new byte[rijndael.BlockSize / 8];
                Array.Copy(cipherBytes, iv, iv.Length);
                rijndael.Key = key;
                rijndael.IV = iv;
                using (MemoryStream input = new MemoryStream(cipherBytes, iv.Length, cipherBytes.Length - iv.Length))
                using (CryptoStream cryptoStream = new CryptoStream(input, rijndael.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(cryptoStream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
