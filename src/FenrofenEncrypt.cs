/*
 * Routes symmetric, asymmetric and file cryptography either to AES and RSA or to SM4 and SM2, by
 * comparing the encryption type with the two constants. Any other type makes the string methods
 * throw FenrofenApiException. The client uses asymmetric encryption to wrap each request's key,
 * symmetric decryption for content-policy replies, and file encryption for encrypted uploads.
 */
using Com.Fenrofen.OpenApi.Security.Crypt;
using Com.Fenrofen.OpenApi.Security.Crypt.RSACryptor;
using Com.Fenrofen.OpenApi.Utils;
using System.IO;

namespace Com.Fenrofen.OpenApi
{
    public class FenrofenEncrypt
    {
        /// <summary>
        /// One RSA helper instance is shared by all callers through this static field.
        /// </summary>
        private static RSAFromPkcs8 rsaCryptor = new RSAFromPkcs8();

        public static string SymmetricalEncrypt(string plainText, string encryptType, string secretKey, string charset)
        {
            // C# == on strings compares values, so any string equal to the constant matches, not
            // only the same instance.
            if (FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES == encryptType)
            {
                return AESCryptor.Encrypt(plainText, secretKey, charset);
            }
            else if (FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4 == encryptType)
            {
                return SM4Cryptor.Encrypt(plainText, secretKey, charset);
            }
            else throw new FenrofenApiException("对称加密仅支持AES256和SM4！");
        }

        public static string SymmetricalDecrypt(string cipherText, string encryptType, string secretKey, string charset)
        {
            if (FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES == encryptType)
            {
                return AESCryptor.Decrypt(cipherText, secretKey, charset);
            }
            else if (FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4 == encryptType)
            {
                return SM4Cryptor.Decrypt(cipherText, secretKey, charset);
            }
            else throw new FenrofenApiException("对称解密仅支持AES256和SM4！");
        }

        /// <summary>
        /// Encrypts with a public key; the client uses this to send the request's symmetric key.
        /// AsymmetricalDecrypt is the private-key counterpart.
        /// </summary>
        public static string AsymmetricalEncrypt(string plainText, string encryptType, string publicKey, string charset)
        {
            if (FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES == encryptType)
            {
                return rsaCryptor.EncryptData(plainText, publicKey, charset);
            }
            else if (FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4 == encryptType)
            {
                return SM2Cryptor.Encrypt(plainText, publicKey, charset);
            }
            else throw new FenrofenApiException("非对称加密仅支持RSA和SM2！");
        }

        public static string AsymmetricalDecrypt(string cipherText, string encryptType, string privateKey, string charset)
        {
            if (FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES == encryptType)
            {
                return rsaCryptor.DecryptData(cipherText, privateKey, charset);
            }
            else if (FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4 == encryptType)
            {
                return SM2Cryptor.Decrypt(cipherText, privateKey, charset);
            }
            else throw new FenrofenApiException("非对称解密仅支持RSA和SM2！");
        }

        /// <summary>
        /// For the RSA-and-AES type, AESCryptor encrypts the stream with the given key and returns
        /// bytes that the client puts in place of the upload's content.
        /// </summary>
        public static byte[] EncryptFile(FileStream fi, string cryptKey, string encryptType)
        {
            if (FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES == encryptType)
            {
                return AESCryptor.EncryptFile(fi, cryptKey);
            }
            else if (FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4 == encryptType)
            {
                return null;
            }
            else return null;
        }

        /// <summary>
        /// The AES counterpart of EncryptFile, decrypting the stream's content with the given key.
        /// </summary>
        public static byte[] DecryptFile(FileStream fi, string cryptKey, string encryptType)
        {
            if (FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES == encryptType)
            {
                return AESCryptor.DecryptFile(fi, cryptKey);
            }
            else if (FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4 == encryptType)
            {
                return null;
            }
            else return null;
        }
    }
}
