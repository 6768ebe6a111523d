/*
 * Sends signed requests to a POST service and turns the signed JSON reply into a typed response
 * object. Execute reads the encryption key and policy from the request subtype. PrepareParams then
 * builds the form fields, adding a wrapped key, a file hash or encrypted file content where the
 * subtype calls for them, and signs them with the private key. WebUtils posts the fields, and
 * ParseJsonWithFenrofenSign cuts the business content and signature out of the reply text,
 * verifies them with fenrofenPublicKey, decrypts when asked and deserializes. Keys, charset,
 * format and encryption type come from the constructor and are shared by every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Com.Fenrofen.OpenApi.Security;
using Com.Fenrofen.OpenApi.Security.Digest;
using Com.Fenrofen.OpenApi.Utils;
using Newtonsoft.Json;

namespace Com.Fenrofen.OpenApi
{
    public class DefaultFenrofenClient
    {
        protected string appId;
        /// <summary>
        /// privateKey signs the outgoing parameters; fenrofenPublicKey verifies reply signatures
        /// and wraps each request's symmetric key.
        /// </summary>
        protected string privateKey;
        protected string fenrofenPublicKey;
        protected string password;
        protected string charset = FenrofenConstants.CHARSET_UTF8;
        protected string format = FenrofenConstants.FORMAT_JSON;
        /// <summary>
        /// Selects the signing, key-wrapping and reply-decryption algorithms for every call; the
        /// first constructor leaves it at this default.
        /// </summary>
        protected string encryptType = FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES;

        /// <summary>
        /// Sets every field except encryptType, which keeps the RSA-and-AES default.
        /// </summary>
        public DefaultFenrofenClient(string appId, string privateKey, string charset, string format, string fenrofenPublicKey, string passWord)
        {

            this.appId           = appId;
            this.privateKey      = privateKey;
            this.charset         = charset;
            this.fenrofenPublicKey  = fenrofenPublicKey;
            this.format          = format;
            password             = passWord;
        }
        public DefaultFenrofenClient(string appId, string privateKey, string charset, string format, string fenrofenPublicKey, string encryptType, string passWord)
        {

            this.appId = appId;
            this.privateKey = privateKey;
            this.charset = charset;
            this.fenrofenPublicKey = fenrofenPublicKey;
            this.format = format;
            this.encryptType = encryptType;
            password = passWord;
        }

        /// <summary>
        /// Uses UTF-8, JSON and the default encryption type, with no password.
        /// </summary>
        public DefaultFenrofenClient(string appId, string privateKey, string fenrofenPublicKey)
            : this(appId, privateKey, FenrofenConstants.CHARSET_UTF8, FenrofenConstants.FORMAT_JSON, fenrofenPublicKey, null)
        { }
        /// <summary>
        /// Like the three-argument constructor, but it also selects the encryption type.
        /// </summary>
        public DefaultFenrofenClient(string appId, string privateKey, string fenrofenPublicKey, string encryptType)
            : this(appId, privateKey, FenrofenConstants.CHARSET_UTF8, FenrofenConstants.FORMAT_JSON, fenrofenPublicKey, encryptType, null)
        { }

        public FenrofenResponse Execute<T>(FenrofenRequest<T> request) where T : FenrofenResponse
        {
            //所有请求生成msgId，随机生成32位字符串，去掉生成字符串中的横线，转化为小写
            string guid = Guid.NewGuid().ToString();
            string msgId = guid.Replace("-", "");
            return Execute(request,msgId);
        }

        /// <summary>
        /// The token is always added to the signed parameters, even when it is empty.
        /// </summary>
        public FenrofenResponse Execute<T>(FenrofenRequest<T> request, string msgId) where T : FenrofenResponse
        {
            //所有请求没有应用授权参数则传入空字符串
            return Execute(request,msgId,"");
        }

        /// <summary>
        /// The steps run in a fixed order: collect encryption settings, build and sign the
        /// parameters, post, then parse and verify. PrepareParams must run before posting because
        /// it replaces an encrypted upload's file content.
        /// </summary>
        public FenrofenResponse Execute<T>(FenrofenRequest<T> request, string msgId, string appAuthToken) where T : FenrofenResponse
        {
            // encryptKey and encryptPolicy stay null unless the request needs encryption and is
            // one of the three encrypt subtypes. A request that needs encryption but leaves them
            // null makes PrepareParams throw ArgumentNullException.
            string encryptKey = null, encryptType = this.encryptType, encryptPolicy = null;
            if (request.IsNeedEncrypt())
            {
                if (request is FenrofenEncryptRequest<T>)
                {
                    encryptKey = ((FenrofenEncryptRequest<T>)request).GetEncryptKey();
                    encryptPolicy = ((FenrofenEncryptRequest<T>)request).GetEncryptPolicy();
                }
                else if (request is FenrofenUploadEncryptRequest<T>)
                {
                    encryptKey = ((FenrofenUploadEncryptRequest<T>)request).GetEncryptKey();
                    encryptPolicy = ((FenrofenUploadEncryptRequest<T>)request).GetEncryptPolicy();
                }
                else if (request is FenrofenDownloadEncryptRequest<T>)
                {
                    encryptKey = ((FenrofenDownloadEncryptRequest<T>)request).getEncryptKey();
                    encryptPolicy = ((FenrofenDownloadEncryptRequest<T>)request).getEncryptPolicy();
                }
            }

            Dictionary<string, string> param = PrepareParams(request,msgId, appAuthToken, encryptType, encryptKey, encryptPolicy);

            string responseJson;
            // The comparison is case-sensitive, so only exactly "POST" is sent. Any other method
            // throws after the parameters have been built and signed, but before any network call.
            if (request.GetMethod().Equals("POST"))
            {
                try
                {
                    // The subtype checks run in order and each picks a WebUtils overload: uploads
                    // send the file item, downloads pass the target path, and encrypted downloads
                    // also pass the key and type.
                    if (request is FenrofenUploadRequest<T>)
                    {
                        responseJson = WebUtils.GetResponseJson(request.GetServiceUrl(), param, charset, ((FenrofenUploadRequest<T>)request).GetFileItem());
                    }
                    else if (request is FenrofenUploadEncryptRequest<T>)
                    {
                        responseJson = WebUtils.GetResponseJson(request.GetServiceUrl(), param, charset, ((FenrofenUploadEncryptRequest<T>)request).GetFileItem());
                    }
                    else if (request is FenrofenDownloadRequest<T>)
                    {
                        responseJson = WebUtils.GetResponseJson(request.GetServiceUrl(), param, charset, ((FenrofenDownloadRequest<T>)request).GetDownloadPath());
                    }
                    else if (request is FenrofenDownloadEncryptRequest<T>)
                    {
                        responseJson = WebUtils.GetResponseJson(request.GetServiceUrl(), param, charset, ((FenrofenDownloadEncryptRequest<T>)request).GetDownloadPath(), encryptKey, encryptType);
                    }
                    else
                    {
                        responseJson = WebUtils.GetResponseJson(request.GetServiceUrl(), param, charset);
                    }
                }
                catch (IOException ex)
                {
                    // Only IOException is mapped, to code 500, so the exception message becomes
                    // "500:api connect host err".
                    throw new FenrofenApiException(500, "api connect host err", ex);
                }
            }
            else
            {
                throw new FenrofenApiException("only support POST, method: " + request.GetMethod());
            }

            // Null here means the deserialized object was null or was not a FenrofenResponse.
            FenrofenResponse rsp = ParseJsonWithFenrofenSign(request, responseJson, encryptType, encryptKey);
            if (rsp == null)
            {
                throw new Exception("response is null.");
            }
            // Assumes a decrypt response only comes from a FenrofenEncryptRequest; otherwise the
            // cast throws.
            if (rsp is FenrofenDecryptResponse)
            {
                ((FenrofenDecryptResponse)rsp).setDecryptKey(((FenrofenEncryptRequest<T>)request).GetEncryptKey());
            }
            return rsp;
        }

        /// <summary>
        /// Collects every field in one dictionary and signs the service path together with all
        /// entries. The signature is added last, so it is not part of the signed string.
        /// Dictionary.Add throws ArgumentException if a key is added twice, for example when an
        /// extra parameter reuses a key set below.
        /// </summary>
        protected Dictionary<string, string> PrepareParams<T>(FenrofenRequest<T> request, string msgId, string appAuthToken, string encryptType, string encryptKey, string encryptPolicy) where T : FenrofenResponse
        {
            Console.WriteLine("PrepareParams---");
            string bizContentStr = BuildBizContentStr(request);
            string path = string.Empty;

            // If Uri cannot parse the URL, path stays empty and the error is only logged, so the
            // signature is computed without a path.
            try
            {
                Uri serviceUri = new Uri(request.GetServiceUrl());
                // LocalPath is the path part of the URL, without host or query string.
                path = serviceUri.LocalPath;
            }
            catch (UriFormatException uEx)
            {
                Console.WriteLine(uEx.Message);
            }

            Dictionary<string, string> param = new Dictionary<string, string>();

            Dictionary<string, string> extraParams = request.GetExtraParams();
            if (extraParams != null)
            {
                // Extra parameters are copied first, so one that shares a key with a fixed
                // parameter added next makes Add throw.
                param = param.Union(extraParams).ToDictionary(k => k.Key, v => v.Value);
            }

            param.Add(FenrofenConstants.APP_ID, appId);
            Console.WriteLine("appId:" + appId);

            param.Add(FenrofenConstants.CHARSET, charset);
            // The format parameter is always the JSON constant; when business content is present,
            // BuildBizContentStr has already thrown for any other format.
            param.Add(FenrofenConstants.FMT_TYPE, FenrofenConstants.FORMAT_JSON);
            param.Add(FenrofenConstants.APP_AUTH_TOKEN, appAuthToken);
            param.Add(FenrofenConstants.MSG_ID, msgId);
            // The timestamp uses local time in the DATE_TIME_FORMAT pattern and is part of the
            // signed string.
            param.Add(FenrofenConstants.TIMESTAMP, DateTime.Now.ToString(FenrofenConstants.DATE_TIME_FORMAT));

            Console.WriteLine("请求是否要加密:"+request.IsNeedEncrypt().ToString());
            // An encrypted request sends only a flag here; plaintext business content goes out
            // under BIZ_CONTENT_KEY only when no encryption is needed.
            if (request.IsNeedEncrypt())
            {
                if (encryptType == null || encryptKey == null || encryptPolicy == null)
                {
                    throw new ArgumentNullException("request need be encrypted, encrypt type, encrypt policy and encrypt key can not be null.");
                }
                param.Add(FenrofenConstants.IS_ENCRYPT, "true");
            }
            else
            {
                param.Add(FenrofenConstants.BIZ_CONTENT_KEY, bizContentStr);
            }
            // For encrypt requests the symmetric key is wrapped with fenrofenPublicKey using
            // this.encryptType. The business content is added in clear only under the field
            // policy.
            if (request is FenrofenEncryptRequest<T>)
            {
                if (FenrofenConstants.ENCRYPT_POLICY_TYPE_FIELD.Equals(encryptPolicy) && bizContentStr != null)
                {
                    param.Add(FenrofenConstants.BIZ_CONTENT, bizContentStr);
                }
                param.Add(FenrofenConstants.ENCRYPT_POLICY, encryptPolicy);
                param.Add(FenrofenConstants.ENCRYPT_KEY, FenrofenEncrypt.AsymmetricalEncrypt(encryptKey, this.encryptType, fenrofenPublicKey, charset));
            }
            if (request is FenrofenUploadRequest<T>)
            {
                FileItem  fileItem = ((FenrofenUploadRequest<T>)request).GetFileItem();
                Console.WriteLine("文件没有加密");
                String fileName = fileItem.GetFileName();

                // The hash is computed by SHA256Digest.Digest from the name returned by
                // GetFileName.
                param.Add(FenrofenConstants.FILE_HASHCODE, SHA256Digest.Digest(fileName));
            }
            if (request is FenrofenUploadEncryptRequest<T>)
            {
                FileItem fileItem = ((FenrofenUploadEncryptRequest<T>)request).GetFileItem();
                String fileName = fileItem.GetFileName();
                param.Add(FenrofenConstants.BIZ_CONTENT, bizContentStr);
                param.Add(FenrofenConstants.FILE_HASHCODE, SHA256Digest.Digest(fileName));
                param.Add(FenrofenConstants.ENCRYPT_POLICY, encryptPolicy);
                // Unlike the encrypt-request branch, this one always wraps the key with the
                // RSA-and-AES type, while the file itself is encrypted with the client's
                // encryptType.
                param.Add(FenrofenConstants.ENCRYPT_KEY, FenrofenEncrypt.AsymmetricalEncrypt(encryptKey, FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES, fenrofenPublicKey, charset));

                // The file name is opened as a path and the encrypted bytes replace the file
                // item's content, so the later POST sends ciphertext. Open or read failures become
                // FenrofenApiException.
                try
                {
                    using FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    fileItem.SetContent(FenrofenEncrypt.EncryptFile(file,encryptKey,encryptType));
                }
                catch (IOException ex)
                {
                    throw new FenrofenApiException("上传文件加密失败", ex);
                }
            }
            if (request is FenrofenDownloadEncryptRequest<T>)
            {

                param.Add(FenrofenConstants.BIZ_CONTENT, bizContentStr);
                param.Add(FenrofenConstants.ENCRYPT_POLICY, encryptPolicy);
                // As with encrypted uploads, the key is wrapped with the RSA-and-AES type
                // regardless of encryptType.
                param.Add(FenrofenConstants.ENCRYPT_KEY, FenrofenEncrypt.AsymmetricalEncrypt(encryptKey, FenrofenConstants.ENCRYPT_TYPE_RSA_AND_AES, fenrofenPublicKey, charset));
            }
            string strToSign = WebUtils.BuildOrderedSignStr(path, param);
            Console.WriteLine("strToSign:" + strToSign);
            string signContent = FenrofenSignature.Sign(encryptType, strToSign, privateKey, charset);
            // A signature shorter than three characters is treated as a failed signing.
            if (signContent.Length < 3)
                throw new Exception("sign Exception!");
            param.Add(FenrofenConstants.SIGN, signContent);
            return param;
        }

        protected string BuildBizContentStr<T>(FenrofenRequest<T> request) where T: FenrofenResponse
        {
            // With no business content the result is null, and callers may then add a null value
            // under a content key.
            if (request.GetBizContent() == null)
            {
                return null;
            }
            else if (string.Equals(FenrofenConstants.FORMAT_JSON, format))
            {
                //使用json.net 序列化bizContent，解决biz_content中重复出现相同属性无法mapping到biz_content
                JsonSerializerSettings setting = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                // Null properties are omitted and no whitespace is written; this exact text is
                // what goes into the signed parameters.
                return JsonConvert.SerializeObject(request.GetBizContent(), Formatting.None, setting);
            }
            else
            {
                throw new Exception("only support json format, current format is not supported. format: " + format);
            }
        }

        /// <summary>
        /// Works on the raw reply text instead of a JSON parser, so the signature is checked
        /// against exactly the characters received. It relies on the sign field being the last
        /// field of the reply.
        /// </summary>
        private FenrofenResponse ParseJsonWithFenrofenSign<T>(FenrofenRequest<T> request, string respStr, string encryptType, string encryptKey) where T : FenrofenResponse
        {
            // Download replies are URL-decoded before they are sliced.
            if (request is FenrofenDownloadRequest<T> || request is FenrofenDownloadEncryptRequest<T>)
            {
                respStr = System.Web.HttpUtility.UrlDecode(respStr);
            }

            string bizContentStr = string.Empty;
            string fenrofenSign = string.Empty;

            // respStr: {"response_biz_content":{...},"sign":""}
            //response_biz_content中可能包含bizcontent的相同字段"content"，因此按末尾位置截取response_biz_content中的包内容

            int contentIndex = respStr.IndexOf(FenrofenConstants.RESPONSE_BIZ_CONTENT) + FenrofenConstants.RESPONSE_BIZ_CONTENT.Length + 2;

            // For the shape in the comment above, contentIndex skips the key plus the quote and
            // colon after it and lands on the opening brace. The last comma is the one before the
            // sign key, so the business content ends just before it.
            int contentEndCommaIndex = respStr.LastIndexOf(",");
            // Skips the sign key plus the three characters quote, colon, quote. The value ends at
            // the last quote in the reply, so for ..."sign":"xyz"} the sign is xyz.
            int fenrofenSignIndex = respStr.LastIndexOf(FenrofenConstants.SIGN + "\"") + FenrofenConstants.SIGN.Length + 3;
            int fenrofenSignEndIndex = respStr.LastIndexOf("\"");

            bizContentStr = respStr.Substring(contentIndex, contentEndCommaIndex - contentIndex);
            fenrofenSign = respStr.Substring(fenrofenSignIndex, fenrofenSignEndIndex - fenrofenSignIndex);
            if (request is FenrofenDownloadEncryptRequest<T>)
            {
                // The hash code runs from after the FILE_HASHCODE key and its three characters
                // quote, colon, quote up to the last quote in the business content, so it must be
                // the last string value there. It is stored on the request before the signature is
                // checked.
                int hashIndex = bizContentStr.IndexOf(FenrofenConstants.FILE_HASHCODE) + FenrofenConstants.FILE_HASHCODE.Length + 3;

                int hashEndIndex = bizContentStr.LastIndexOf("\"");
                string fileHashCode = bizContentStr.Substring(hashIndex, hashEndIndex - hashIndex);

                ((FenrofenDownloadEncryptRequest<T>)request).SetHashCode(fileHashCode);
            }
            // Verification runs on the content as received, before any decryption, so under the
            // content policy the signature covers the quoted ciphertext.
            if (!FenrofenSignature.Verify(encryptType,bizContentStr, fenrofenPublicKey, charset, fenrofenSign))
            {
                throw new Exception("fenrofen sign verify not passed.");
            }

            // Decrypts only when the generic argument is exactly FenrofenDecryptResponse.
            if (request.IsNeedEncrypt() && request is FenrofenEncryptRequest<FenrofenDecryptResponse>)
            {
                String policy = ((FenrofenEncryptRequest<T>)request).GetEncryptPolicy();
                // Only the content policy decrypts; under any other policy the content is
                // deserialized as received.
                if (FenrofenConstants.ENCRYPT_POLICY_TYPE_CONTENT.Equals(policy) && bizContentStr != null)
                {
                    try
                    {
                        // Drops the opening and closing quotes of the JSON string.
                        bizContentStr = FenrofenEncrypt.SymmetricalDecrypt(bizContentStr.Substring(1, bizContentStr.Length - 2), encryptType, encryptKey, charset);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("response can not decrypt. response: " + respStr, ex);
                    }
                }
            }
            FenrofenResponse rsp;
            // The text is encoded in the configured charset and read with
            // DataContractJsonSerializer for the GetResponseClass type. The 'as' cast yields null
            // when that type is not a FenrofenResponse, which Execute then reports.
            using(MemoryStream memStream = new MemoryStream(System.Text.Encoding.GetEncoding(charset).GetBytes(bizContentStr)))
            {
                try
                {
                    var jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(request.GetResponseClass());
                    rsp = jsonSerializer.ReadObject(memStream) as FenrofenResponse;

                }
                catch (Exception ex)
                {
                    throw new Exception("---------- respBizContentStr: " + bizContentStr, ex);
                }
            }
            return rsp;
        }

        public void IgnoreSslHostnameVerifier()
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
        }
    }
}
