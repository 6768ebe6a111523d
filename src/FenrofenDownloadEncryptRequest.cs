/*
 * Base for encrypted downloads. The client reads the key and policy from it, passes the download
 * path to WebUtils, and writes back the file hash code cut from the reply's business content.
 */
using System;

namespace Com.Fenrofen.OpenApi
{
    public abstract class FenrofenDownloadEncryptRequest<T> : FenrofenRequest<T> where T : FenrofenResponse
    {
        private string downloadPath;

        private String hashCode;

        public abstract String getEncryptKey();

        public abstract String getEncryptPolicy();

        /// <summary>
        /// DefaultFenrofenClient takes the encryption type from its own field, not from this
        /// method.
        /// </summary>
        public abstract String GetEncryptType();

        public String GetDownloadPath()
        {
            return this.downloadPath;
        }
        public void SetDownloadPath(String downloadPath)
        {
            this.downloadPath = downloadPath;
        }

        /// <summary>
        /// Because of the lower-case name this method does not override object.GetHashCode.
        /// </summary>
        public String getHashCode()
        {
            return this.hashCode;
        }

        public void SetHashCode(String hashCode)
        {
            this.hashCode = hashCode;
        }
    }
}
