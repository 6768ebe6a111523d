/*
 * Encrypts and decrypts strings with SM4 through BouncyCastle. The text is encoded in the given
 * charset, both directions run through the shared Process routine, and the ciphertext travels as
 * Base64.
 */
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace Com.Fenrofen.OpenApi.Security.Crypt
{
    /// <summary>
    /// SM4 twin of AESCryptor's string methods: CBC with PKCS#7 padding, Base64 key and text.
    /// </summary>
    public class SM4Cryptor
    {
        public static string Encrypt(string sourceContent, string cryptKey, string charset)
        {
            return Convert.ToBase64String(Process(true, Encoding.GetEncoding(charset).GetBytes(sourceContent), cryptKey));
        }

        public static string Decrypt(string encryptContent, string cryptKey, string charset)
        {
            return Encoding.GetEncoding(charset).GetString(Process(false, Convert.FromBase64String(encryptContent), cryptKey));
        }

        /// <summary>
        /// A new cipher is built on each call, so no state carries between calls. The key must
        /// decode to 16 bytes. PKCS#7 pads to whole 16-byte blocks, so a 15-byte text gives 16
        /// bytes (24 Base64 characters) and a 16-byte text gives 32.
        /// </summary>
        private static byte[] Process(bool forEncryption, byte[] input, string cryptKey)
        {
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new SM4Engine()), new Pkcs7Padding());
            cipher.Init(forEncryption, new KeyParameter(Convert.FromBase64String(cryptKey)));
            return cipher.DoFinal(input);
        }
    }
}
