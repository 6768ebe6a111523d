/*
 * Signs text and checks signatures with SM2 through BouncyCastle. Both public methods go through
 * Signer, which loads the key and feeds in the charset-encoded text before the single sign or
 * verify step.
 */
using System;
using System.Text;
using Com.Fenrofen.OpenApi.Security.KeyGen;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Signers;

namespace Com.Fenrofen.OpenApi.Security.Sign
{
    /// <summary>
    /// SM2 with SM3, Base64 signature; the keys are the hex strings SM2KeyGen makes.
    /// </summary>
    public class SM2Signature
    {
        /// <summary>
        /// SM2 signing draws a fresh random value each time, so signing the same content twice
        /// gives different signatures, and each of them verifies.
        /// </summary>
        public static string Sign(string content, string privateKey, string charset)
        {
            return Convert.ToBase64String(Signer(true, SM2KeyGen.GetECPrivateKey(privateKey), content, charset).GenerateSignature());
        }

        public static bool Verify(string content, string publicKey, string charset, string sign)
        {
            return Signer(false, SM2KeyGen.GetECPublicKey(publicKey), content, charset).VerifySignature(Convert.FromBase64String(sign));
        }

        private static SM2Signer Signer(bool forSigning, ICipherParameters key, string content, string charset)
        {
            SM2Signer signer = new SM2Signer();
            signer.Init(forSigning, key);
            byte[] bytes = Encoding.GetEncoding(charset).GetBytes(content);
            signer.BlockUpdate(bytes, 0, bytes.Length);
            return signer;
        }
    }
}
