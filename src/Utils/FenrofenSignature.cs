/*
 * Picks RSA or SM2 by encryption type: the RSA-and-AES constant uses RSASignature, the SM2-and-SM4
 * constant uses SM2Signature, and any other type throws FenrofenApiException. The client signs
 * outgoing parameters with Sign and checks replies with Verify.
 */
using Com.Fenrofen.OpenApi.Security.Sign;

namespace Com.Fenrofen.OpenApi.Utils
{
    public class FenrofenSignature
    {
        public static string Sign(string encryptType, string content, string privateKey, string charset)
        {
            if (FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES == encryptType)
            {
                return RSASignature.Sign(content, privateKey, charset);
            }
            else if (FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4 == encryptType)
            {
                return SM2Signature.Sign(content, privateKey, charset);
            }
            else throw new FenrofenApiException("仅支持使用RSA和SM2签名！");
        }
        /// <summary>
        /// The client turns a false result into an exception that stops parsing of the reply.
        /// </summary>
        public static bool Verify(string encryptType, string content, string publicKey, string charset, string signature)
        {
            if (FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES == encryptType)
            {
                return RSASignature.Verify(content, publicKey, charset, signature);
            }
            else if (FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4 == encryptType)
            {
                return SM2Signature.Verify(content, publicKey, charset, signature);
            }
            else throw new FenrofenApiException("仅支持使用RSA和SM2验签！");
        }
    }
}
