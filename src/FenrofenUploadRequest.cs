/*
 * Base for plain uploads; the client hashes the file name and posts the file item.
 */
using Com.Fenrofen.OpenApi.Utils;

namespace Com.Fenrofen.OpenApi
{
    public abstract class FenrofenUploadRequest<T> : FenrofenRequest<T> where T : FenrofenResponse
    {
        public abstract FileItem GetFileItem();
    }
}
