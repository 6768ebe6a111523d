using System;
using System.Security.Cryptography;
using System.Text;

namespace Com.Fenrofen.OpenApi.Security.Crypt.RSACryptor
{
    /// <summary>
    /// RSA with PKCS#1 v1.5 padding on Base64 text; the public key is X.509 SubjectPublicKeyInfo,
    /// the private key PKCS#8, both in Base64.
    /// </summary>
    public class RSAFromPkcs8
    {
        public string EncryptData(string data, string publicKey, string charset)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.GetEncoding(charset).GetBytes(data), RSAEncryptionPadding.Pkcs1));
            }
        }

        public string DecryptData(string data, string privateKey, string charset)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKey), out _);
                return Encoding.GetEncoding(charset).GetString(rsa.Decrypt(Convert.FromBase64String(data), RSAEncryptionPadding.Pkcs1));
            }
        }
    }
}
