/*
 * Produces a random 16-byte key as a 24-character Base64 string, the form AESCryptor decodes into
 * a 128-bit key.
 */
using System;
using System.Security.Cryptography;

namespace Com.Fenrofen.OpenApi.Security.KeyGen
{
    public class SM4KeyGen
    {
        public static string GenSM4Key()
        {
            AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider();
            // Setting KeySize before GenerateKey fixes the generated key at 128 bits.
            aesCryptoServiceProvider.KeySize = 128;
            aesCryptoServiceProvider.GenerateKey();
            return Convert.ToBase64String(aesCryptoServiceProvider.Key);
        }
        
    }
}
