/*
 * Base for plain downloads; the client passes the download path to WebUtils and URL-decodes the
 * reply before checking its signature.
 */
using System;

namespace Com.Fenrofen.OpenApi
{
    public abstract class FenrofenDownloadRequest<T> : FenrofenRequest<T> where T : FenrofenResponse
    {
        private String downloadPath;

        public String GetDownloadPath()
        {
            return downloadPath;
        }
        public void SetDownloadPath(String downloadPath)
        {
            this.downloadPath = downloadPath;
        }
    }
}
