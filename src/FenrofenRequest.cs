/*
 * Common request state: the service URL, whose path is signed; the business content, which is
 * serialized to JSON; and extra parameters that are merged into the form.
 */
using System;
using System.Collections.Generic;

namespace Com.Fenrofen.OpenApi
{
    public abstract class FenrofenRequest<T> where T : FenrofenResponse
    {
        private string serviceUrl;

        private BizContent bizContent;

        /// <summary>
        /// Created empty and returned by reference, so callers add entries through GetExtraParams.
        /// Their keys must differ from the parameters the client adds, or Add throws.
        /// </summary>
        private Dictionary<string, string> extraParams = new Dictionary<string, string>();

        /// <summary>
        /// DataContractJsonSerializer reads the reply into this type, which must derive from
        /// FenrofenResponse, or Execute reports a null response.
        /// </summary>
        public abstract Type GetResponseClass();

        public abstract bool IsNeedEncrypt();

        public abstract Type GetBizContentClass();

        /// <summary>
        /// The client compares the result with "POST" exactly and sends nothing else.
        /// </summary>
        public abstract String GetMethod();

        public String GetServiceUrl()
        {
            return serviceUrl;
        }
        public void SetServiceUrl(String value)
        {
            serviceUrl = value;
        }

        public BizContent GetBizContent()
        {
            return bizContent;
        }
        public void SetBizContent(BizContent value)
        {
            bizContent = value;
        }

        public Dictionary<string, string> GetExtraParams()
        {
            return extraParams;
        }
    }
}
