/*
 * Signs text and checks signatures with RSA over SHA-256. Both methods first encode the text in
 * the given charset, so signer and verifier must use the same charset and exactly the same string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Com.Fenrofen.OpenApi.Security.Sign
{
    /// <summary>
    /// SHA256withRSA, Base64 signature; the private key is PKCS#8, the public key X.509
    /// SubjectPublicKeyInfo, both in Base64.
    /// </summary>
    public class RSASignature
    {
        public static string Sign(string content, string privateKey, string charset)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKey), out _);
                return Convert.ToBase64String(rsa.SignData(Encoding.GetEncoding(charset).GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }

        /// <summary>
        /// A wrong signature gives false. A sign that is not Base64, however, throws
        /// FormatException from Convert.FromBase64String instead of returning false.
        /// </summary>
        public static bool Verify(string content, string publicKey, string charset, string sign)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                return rsa.VerifyData(Encoding.GetEncoding(charset).GetBytes(content), Convert.FromBase64String(sign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
