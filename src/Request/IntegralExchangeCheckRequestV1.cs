/*
 * Declares a plain check call for FenrofenRequest. It is sent unencrypted by POST, its body type
 * is the nested biz class, and its reply is read as IntegralExchangeCheckResponseV1.
 */
using System;
using Com.Fenrofen.OpenApi.Response;

namespace Com.Fenrofen.OpenApi.Request
{
    public class IntegralExchangeCheckRequestV1 : FenrofenRequest<IntegralExchangeCheckResponseV1>
    {
        public override Type GetResponseClass()
        {
            return typeof(IntegralExchangeCheckResponseV1);
        }

        public override bool IsNeedEncrypt()
        {
            return false;
        }

        public override Type GetBizContentClass()
        {
            return typeof(IntegralExchangeCheckRequestV1Biz);
        }

        public override string GetMethod()
        {
            return "POST";
        }

        /// <summary>
        /// The public field names become the JSON keys, so renaming a field changes what is sent.
        /// </summary>
        public class IntegralExchangeCheckRequestV1Biz : BizContent
        {
            public string doc_id;
            public string file_name;
            public string req_usercode;
        }
    }
}
