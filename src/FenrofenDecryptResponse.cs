/*
 * A response type that can carry the symmetric key used for its request. The key is not a data
 * member, so deserialization leaves it null until Execute sets it from the encrypt request;
 * decrypt uses the key passed to it, not the stored one.
 */
using System;
using System.Runtime.Serialization;

namespace Com.Fenrofen.OpenApi
{
    [Serializable()]
    [DataContract()]
    public class FenrofenDecryptResponse : FenrofenResponse
    {
        private String decryptKey;

        public String getDecryptKey()
        {
            return decryptKey;
        }

        public void setDecryptKey(String decryptKey)
        {
            this.decryptKey = decryptKey;
        }
        public String decrypt(String data, String encryptType, String key, String charset)
        {
            return FenrofenEncrypt.SymmetricalDecrypt(data, encryptType, key, charset);
        }
    }
}
