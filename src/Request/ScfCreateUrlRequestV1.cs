/*
 * Declares an encrypted POST call with the SM2 and SM4 type and the field policy, replying with
 * ScfCreateUrlResponseV1. The request owns one session key, which GetEncryptKey hands out and
 * which Encrypt is given to protect single fields.
 */
using System;
using Com.Fenrofen.OpenApi.Response;
using Com.Fenrofen.OpenApi.Security.KeyGen;

namespace Com.Fenrofen.OpenApi.Request
{
    /// <summary>
    /// Field policy with SM2 and SM4: the caller encrypts and decrypts the fields itself with this
    /// request's key, made once per request.
    /// </summary>
    public class ScfCreateUrlRequestV1 : FenrofenEncryptRequest<ScfCreateUrlResponseV1>
    {
        /// <summary>
        /// The key is made when the object is built, so each instance has its own key. A field
        /// encrypted through one instance matches the key sent only when that same instance is
        /// executed.
        /// </summary>
        private string encryptKey = SM4KeyGen.GenSM4Key();

        public override Type GetResponseClass()
        {
            return typeof(ScfCreateUrlResponseV1);
        }

        public override bool IsNeedEncrypt()
        {
            return true;
        }

        public override Type GetBizContentClass()
        {
            return typeof(ScfCreateUrlRequestV1Biz);
        }

        public override string GetMethod()
        {
            return "POST";
        }

        public override string GetEncryptPolicy()
        {
            return FenrofenConstants.ENCRYPT_POLICY_TYPE_FIELD;
        }

        /// <summary>
        /// This uses the key argument as given, not the key field, so callers pass GetEncryptKey()
        /// as the tests do.
        /// </summary>
        public override string Encrypt(string data, string key, string encryptType)
        {
            return FenrofenEncrypt.SymmetricalEncrypt(data, encryptType, key, FenrofenConstants.CHARSET_UTF8);
        }

        public override string GetEncryptKey()
        {
            return encryptKey;
        }

        public override string GetEncryptType()
        {
            return FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4;
        }

        public class ScfCreateUrlRequestV1Biz : BizContent
        {
            public string com_no;
        }
    }
}
