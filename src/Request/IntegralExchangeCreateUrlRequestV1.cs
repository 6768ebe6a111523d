/*
 * Declares an unencrypted POST call that creates a URL. The nested biz class is its body type and
 * IntegralExchangeCreateUrlResponseV1 is its reply type.
 */
using System;
using Com.Fenrofen.OpenApi.Response;

namespace Com.Fenrofen.OpenApi.Request
{
    public class IntegralExchangeCreateUrlRequestV1 : FenrofenRequest<IntegralExchangeCreateUrlResponseV1>
    {
        public override Type GetResponseClass()
        {
            return typeof(IntegralExchangeCreateUrlResponseV1);
        }

        public override bool IsNeedEncrypt()
        {
            return false;
        }

        public override Type GetBizContentClass()
        {
            return typeof(IntegralExchangeCreateUrlRequestV1Biz);
        }

        public override string GetMethod()
        {
            return "POST";
        }

        /// <summary>
        /// Each field name is a JSON key in snake_case as written, so a field must keep its name
        /// for the request to stay the same.
        /// </summary>
        public class IntegralExchangeCreateUrlRequestV1Biz : BizContent
        {
            public string order_no;
            public string notify_url;
            public string return_url;
            public string exchange_rules;
            public string protocol_no;
        }
    }
}
