/*
 * Runs DefaultFenrofenClient end to end against Gateway instances on this machine. One server per
 * encrypt type starts when the class is first used, and each test builds requests, executes them,
 * and checks success, the echoed msg_id, decrypted fields and downloaded bytes. The client is
 * given app.key and gateway.pub through Key, the counterparts of the app.pub and gateway.key the
 * gateway reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Com.Fenrofen.OpenApi.Request;
using Com.Fenrofen.OpenApi.Response;
using Com.Fenrofen.OpenApi.Stubs;
using Com.Fenrofen.OpenApi.Utils;
using Xunit;
using static Com.Fenrofen.OpenApi.FenrofenConstants;
using static Com.Fenrofen.OpenApi.Tests.SdkTests;

namespace Com.Fenrofen.OpenApi.Tests
{
    /// <summary>
    /// DefaultFenrofenClient against the gateway stand-in, started here on a free port of 127.0.0.1.
    /// </summary>
    public class GatewayTests
    {
        /// <summary>
        /// Static fields start both servers once for the whole class. Nothing here stops them, so
        /// they run for the life of the test process.
        /// </summary>
        private static readonly string RsaUrl = Start("http", ENCRYPT_TYPE_RSA_AND_AES);
        private static readonly string Sm2Url = Start("http", ENCRYPT_TYPE_SM2_AND_SM4);

        private static string Start(string scheme, string encryptType)
        {
            return Gateway.Start(scheme + "://127.0.0.1:0", encryptType).Urls.First();
        }

        private static DefaultFenrofenClient Client(string encryptType)
        {
            // ErrorPaths shows the roles: the gateway checks the client's sign against app.pub,
            // and the client checks replies with the second key.
            return new DefaultFenrofenClient("app", Key(encryptType, "app.key"), Key(encryptType, "gateway.pub"), encryptType);
        }

        private static IntegralExchangeCreateUrlRequestV1 CreateUrlRequest(string url)
        {
            IntegralExchangeCreateUrlRequestV1 request = new IntegralExchangeCreateUrlRequestV1();
            request.SetServiceUrl(url + "/api/integralExchange/integralExchangeCreateUrl/v1");
            // The order number mixes Chinese characters and a comma, so charset handling and form
            // escaping are exercised all the way to the sign check.
            request.SetBizContent(new IntegralExchangeCreateUrlRequestV1.IntegralExchangeCreateUrlRequestV1Biz { order_no = "订单,1" });
            return request;
        }

        [Fact]
        public void PlainRequestsSucceedWithBothTypes()
        {
            // The second argument is sent as msg_id, and the gateway copies it back as ref_msg_id.
            FenrofenResponse rsp = Client(ENCRYPT_TYPE_RSA_AND_AES).Execute(CreateUrlRequest(RsaUrl), "msg1");
            Assert.True(rsp.IsSuccess(), rsp.GetRspMsg());
            Assert.Equal("msg1", rsp.GetRefMsgId());

            IntegralExchangeCheckRequestV1 request = new IntegralExchangeCheckRequestV1();
            // Any path works here, since the gateway maps every POST path to one handler.
            request.SetServiceUrl(Sm2Url + "/api/bjpt/BJPTrcvFinancingCheck/v1");
            request.SetBizContent(new IntegralExchangeCheckRequestV1.IntegralExchangeCheckRequestV1Biz { doc_id = "123" });
            rsp = Client(ENCRYPT_TYPE_SM2_AND_SM4).Execute(request, "msg2");
            Assert.True(rsp.IsSuccess(), rsp.GetRspMsg());
            // The reply is built as the type GetResponseClass names, not as the base
            // FenrofenResponse.
            Assert.IsType<IntegralExchangeCheckResponseV1>(rsp);
            Assert.Equal("msg2", rsp.GetRefMsgId());
        }

        [Fact]
        public void FieldPolicyReturnsEncryptedRspCode()
        {
            ScfCreateUrlRequestV1 request = new ScfCreateUrlRequestV1();
            request.SetServiceUrl(Sm2Url + "/api/scf/scfCreateUrl/v1");
            // com_no is encrypted with this request's own key before it is set, so it matches the
            // key the request carries.
            request.SetBizContent(new ScfCreateUrlRequestV1.ScfCreateUrlRequestV1Biz { com_no = request.Encrypt("123456789012345", request.GetEncryptKey(), request.GetEncryptType()) });
            FenrofenResponse rsp = Client(ENCRYPT_TYPE_SM2_AND_SM4).Execute(request);
            Assert.True(rsp.IsSuccess(), rsp.GetRspMsg());
            // Under the field policy the gateway encrypts rsp_code with the unwrapped session key,
            // so decrypting it with the request's key must give "0".
            Assert.Equal("0", FenrofenEncrypt.SymmetricalDecrypt(rsp.GetRspCode(), ENCRYPT_TYPE_SM2_AND_SM4, request.GetEncryptKey(), CHARSET_UTF8));
        }

        [Fact]
        public void ContentPolicyReplyIsDecrypted()
        {
            // No biz content is set. Under the content policy the gateway encrypts the whole reply
            // body, and the client must return a FenrofenDecryptResponse that reports the key it
            // used.
            ContentRequest request = new ContentRequest();
            request.SetServiceUrl(RsaUrl + "/api/content/v1");
            FenrofenDecryptResponse rsp = (FenrofenDecryptResponse)Client(ENCRYPT_TYPE_RSA_AND_AES).Execute(request, "msg3");
            Assert.True(rsp.IsSuccess(), rsp.GetRspMsg());
            Assert.Equal("msg3", rsp.GetRefMsgId());
            Assert.Equal(request.GetEncryptKey(), rsp.getDecryptKey());
        }

        [Fact]
        public void UploadedFilesDownloadTheSame()
        {
            DefaultFenrofenClient client = Client(ENCRYPT_TYPE_RSA_AND_AES);
            // 3000 random bytes, which the gateway keeps in memory under the file's name.
            string file = TempFile(RandomNumberGenerator.GetBytes(3000));
            // Order matters: each download fetches what the upload before it stored under the same
            // name, and the encrypted upload replaces the plain one before the encrypted download.
            FenrofenRequest<FenrofenResponse>[] requests = { new UploadRequest(file), new DownloadRequest(file), new UploadEncryptRequest(file), new DownloadEncryptRequest(file) };
            foreach (FenrofenRequest<FenrofenResponse> request in requests)
            {
                // The URL is chosen by class name; the gateway treats any path containing
                // "/download" as a download.
                request.SetServiceUrl(RsaUrl + (request.GetType().Name.StartsWith("Upload") ? "/api/file/upload/v1" : "/api/file/download/v1"));
                FenrofenResponse rsp = client.Execute(request);
                Assert.True(rsp.IsSuccess(), request.GetType().Name + ": " + rsp.GetRspMsg());
            }
            // Both round trips, plain and encrypted, must give back exactly the original bytes.
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(file + ".plain"));
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(file + ".encrypted"));
            // The expected hash is of the plaintext in lowercase hex (64 characters), since the
            // gateway hashes before it encrypts.
            Assert.Equal(Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(file))), ((DownloadEncryptRequest)requests[3]).getHashCode());
        }

        [Fact]
        public void SelfSignedHttpsIsReachedOnlyAfterIgnoringVerification()
        {
            // A separate https server whose certificate is made and signed by itself at start.
            string url = Start("https", ENCRYPT_TYPE_RSA_AND_AES);
            DefaultFenrofenClient client = Client(ENCRYPT_TYPE_RSA_AND_AES);
            // The default client rejects that certificate, so the POST fails with WebException
            // before any reply.
            Assert.Throws<WebException>(() => client.Execute(CreateUrlRequest(url)));
            client.IgnoreSslHostnameVerifier();
            Assert.True(client.Execute(CreateUrlRequest(url)).IsSuccess());
        }

        [Fact]
        public void ErrorPaths()
        {
            string rsa = ENCRYPT_TYPE_RSA_AND_AES;
            // Signing with gateway.key makes the gateway's check against app.pub fail. The gateway
            // still sends a signed reply with state F, so Execute returns it instead of throwing.
            FenrofenResponse rsp = new DefaultFenrofenClient("app", Key(rsa, "gateway.key"), Key(rsa, "gateway.pub")).Execute(CreateUrlRequest(RsaUrl));
            Assert.False(rsp.IsSuccess());
            Assert.Contains("sign verify not passed", rsp.GetRspMsg());

            // Checking replies with app.pub instead of gateway.pub makes the client throw with
            // this exact message.
            Exception e = Assert.Throws<Exception>(() => new DefaultFenrofenClient("app", Key(rsa, "app.key"), Key(rsa, "app.pub")).Execute(CreateUrlRequest(RsaUrl)));
            Assert.Equal("fenrofen sign verify not passed.", e.Message);

            // A request that reports GET as its method makes Execute throw FenrofenApiException.
            GetRequest get = new GetRequest();
            get.SetServiceUrl(RsaUrl + "/api/get");
            Assert.Throws<FenrofenApiException>(() => Client(rsa).Execute(get));

            // A null key on an encrypted request ends in ArgumentNullException.
            KeylessRequest keyless = new KeylessRequest();
            keyless.SetServiceUrl(Sm2Url + "/api/scf/scfCreateUrl/v1");
            Assert.Throws<ArgumentNullException>(() => Client(ENCRYPT_TYPE_SM2_AND_SM4).Execute(keyless));
        }

        /// <summary>
        /// Changes only the method and keeps the create-URL body and reply types.
        /// </summary>
        private class GetRequest : IntegralExchangeCreateUrlRequestV1
        {
            public override string GetMethod() => "GET";
        }

        /// <summary>
        /// The same encrypted request with its key replaced by null.
        /// </summary>
        private class KeylessRequest : ScfCreateUrlRequestV1
        {
            public override string GetEncryptKey() => null;
        }

        /// <summary>
        /// An encrypted request under the content policy, whose key is 32 random bytes in Base64
        /// (44 characters).
        /// </summary>
        private class ContentRequest : FenrofenEncryptRequest<FenrofenDecryptResponse>
        {
            private readonly string key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            public override Type GetResponseClass() => typeof(FenrofenDecryptResponse);
            public override bool IsNeedEncrypt() => true;
            public override Type GetBizContentClass() => typeof(BizContent);
            public override string GetMethod() => "POST";
            public override string GetEncryptPolicy() => ENCRYPT_POLICY_TYPE_CONTENT;
            public override string Encrypt(string data, string key, string encryptType) => FenrofenEncrypt.SymmetricalEncrypt(data, encryptType, key, CHARSET_UTF8);
            public override string GetEncryptKey() => key;
            public override string GetEncryptType() => ENCRYPT_TYPE_RSA_AND_AES;
        }

        /// <summary>
        /// Plain upload. The gateway stores the bytes only if their SHA-256 equals the
        /// file_hashcode parameter, so success shows the client sent a matching hash.
        /// </summary>
        private class UploadRequest : FenrofenUploadRequest<FenrofenResponse>
        {
            private readonly FileItem fileItem;
            public UploadRequest(string file) { fileItem = new FileItem(file); }
            public override FileItem GetFileItem() => fileItem;
            public override Type GetResponseClass() => typeof(FenrofenResponse);
            public override bool IsNeedEncrypt() => false;
            public override Type GetBizContentClass() => typeof(BizContent);
            public override string GetMethod() => "POST";
        }

        /// <summary>
        /// Field-policy upload. The file is sent encrypted under this key, and the gateway decrypts
        /// it before the hash check.
        /// </summary>
        private class UploadEncryptRequest : FenrofenUploadEncryptRequest<FenrofenResponse>
        {
            private readonly FileItem fileItem;
            private readonly string key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            public UploadEncryptRequest(string file) { fileItem = new FileItem(file); }
            public override FileItem GetFileItem() => fileItem;
            public override Type GetResponseClass() => typeof(FenrofenResponse);
            public override bool IsNeedEncrypt() => true;
            public override Type GetBizContentClass() => typeof(BizContent);
            public override string GetMethod() => "POST";
            public override string GetEncryptKey() => key;
            public override string GetEncryptPolicy() => ENCRYPT_POLICY_TYPE_FIELD;
            public override string GetEncryptType() => ENCRYPT_TYPE_RSA_AND_AES;
        }

        /// <summary>
        /// Downloads into the path plus ".plain". The body only needs file_name, so the check
        /// request's biz class is reused for it.
        /// </summary>
        private class DownloadRequest : FenrofenDownloadRequest<FenrofenResponse>
        {
            public DownloadRequest(string file)
            {
                SetDownloadPath(file + ".plain");
                SetBizContent(new IntegralExchangeCheckRequestV1.IntegralExchangeCheckRequestV1Biz { file_name = Path.GetFileName(file) });
            }
            public override Type GetResponseClass() => typeof(FenrofenResponse);
            public override bool IsNeedEncrypt() => false;
            public override Type GetBizContentClass() => typeof(BizContent);
            public override string GetMethod() => "POST";
        }

        /// <summary>
        /// Downloads into the path plus ".encrypted". The gateway encrypts the bytes with this
        /// request's key, and the saved file must still equal the original.
        /// </summary>
        private class DownloadEncryptRequest : FenrofenDownloadEncryptRequest<FenrofenResponse>
        {
            private readonly string key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            public DownloadEncryptRequest(string file)
            {
                SetDownloadPath(file + ".encrypted");
                SetBizContent(new IntegralExchangeCheckRequestV1.IntegralExchangeCheckRequestV1Biz { file_name = Path.GetFileName(file) });
            }
            public override Type GetResponseClass() => typeof(FenrofenResponse);
            public override bool IsNeedEncrypt() => true;
            public override Type GetBizContentClass() => typeof(BizContent);
            public override string GetMethod() => "POST";
            public override string getEncryptKey() => key;
            public override string getEncryptPolicy() => ENCRYPT_POLICY_TYPE_FIELD;
            public override string GetEncryptType() => ENCRYPT_TYPE_RSA_AND_AES;
        }
    }
}
