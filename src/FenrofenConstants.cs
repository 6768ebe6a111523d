/*
 * Fixed strings the SDK shares: the charset and format values, the two encrypt types and two
 * encrypt policies, the timestamp pattern, and the parameter names used in requests, replies and
 * notifications.
 */
namespace Com.Fenrofen.OpenApi
{
    /// <summary>
    /// Charset, format, encryption types and policies, and the names of the request and response
    /// parameters.
    /// </summary>
    public class FenrofenConstants
    {
        public const string CHARSET_UTF8 = "UTF-8";
        public const string FORMAT_JSON = "json";
        /// <summary>
        /// Passed as the encryptType argument to FenrofenEncrypt's symmetric calls, as
        /// ScfCreateUrlRequestV1 does with the SM2 and SM4 value.
        /// </summary>
        public const string ENCRYPT_TYPE_RSA_AND_AES = "RSA_AES";
        public const string ENCRYPT_TYPE_SM2_AND_SM4 = "SM2_SM4";
        /// <summary>
        /// Values of the encrypt_policy parameter.
        /// </summary>
        public const string ENCRYPT_POLICY_TYPE_CONTENT = "content";
        public const string ENCRYPT_POLICY_TYPE_FIELD = "field";
        /// <summary>
        /// A .NET format pattern with a 24-hour clock, whole seconds, and no fraction or offset.
        /// </summary>
        public const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// From here on the constants are parameter names, not parameter values.
        /// </summary>
        public const string APP_ID = "app_id";
        public const string CHARSET = "charset";
        public const string FMT_TYPE = "format";
        public const string APP_AUTH_TOKEN = "app_auth_token";
        public const string MSG_ID = "msg_id";
        public const string TIMESTAMP = "timestamp";
        public const string IS_ENCRYPT = "is_encrypt";
        public const string BIZ_CONTENT_KEY = "biz_content";
        public const string BIZ_CONTENT = "content";
        public const string ENCRYPT_POLICY = "encrypt_policy";
        public const string ENCRYPT_KEY = "encrypt_key";
        public const string FILE_HASHCODE = "file_hashcode";
        public const string SIGN = "sign";
        public const string RESPONSE_BIZ_CONTENT = "response_biz_content";
        public const string NOTIFY_BIZ_CONTENT = "notify_biz_content";
    }
}
