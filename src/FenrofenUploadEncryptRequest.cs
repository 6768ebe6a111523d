/*
 * Base for encrypted uploads: the client wraps the key, hashes the file name, and replaces the
 * file item's content with the encrypted file before posting.
 */
using Com.Fenrofen.OpenApi.Utils;

namespace Com.Fenrofen.OpenApi
{
    public abstract class FenrofenUploadEncryptRequest<T> : FenrofenRequest<T> where T : FenrofenResponse
    {
        public abstract FileItem GetFileItem();

        public abstract string GetEncryptKey();

        public abstract string GetEncryptPolicy();

        public abstract string GetEncryptType();
    }
}
