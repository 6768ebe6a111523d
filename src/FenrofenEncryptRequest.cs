/*
 * Base for requests whose key and policy the client uses to wrap the key, to decide whether
 * business content is sent in clear, and to decide whether the reply is decrypted.
 */
using System;

namespace Com.Fenrofen.OpenApi
{
    public abstract class FenrofenEncryptRequest<T> : FenrofenRequest<T> where T : FenrofenResponse
    {
        public abstract String GetEncryptPolicy();

        public abstract String Encrypt(String data, String key, String encryptType);

        public abstract String GetEncryptKey();

        public abstract String GetEncryptType();
    }
}
