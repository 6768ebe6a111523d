// Stand-in for the API gateway, which can't be had here. It does the gateway's work on this
// machine with the SDK's own classes: verifies each request's sign, unwraps the session key,
// keeps uploads, serves downloads and signs its replies. Keys: keys/<encrypt type>/ beside it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Com.Fenrofen.OpenApi.Security.Crypt;
using Com.Fenrofen.OpenApi.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.Fenrofen.OpenApi.Stubs
{
    public class Gateway
    {
        /// <summary>
        /// args: the listen URL and the encrypt type.
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args[0], args[1]).WaitForShutdown();
        }

        /// <summary>
        /// Starts listening on url; an https url is served with a self-signed certificate made here.
        /// </summary>
        public static WebApplication Start(string url, string encryptType)
        {
            string keys = Path.Combine(AppContext.BaseDirectory, "keys", encryptType);
            string appPublicKey = File.ReadAllText(Path.Combine(keys, "app.pub")).Trim();
            string privateKey = File.ReadAllText(Path.Combine(keys, "gateway.key")).Trim();
            ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(url);
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate =
                new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                    .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1))));
            WebApplication app = builder.Build();
            app.MapPost("/{**path}", async (HttpContext context) =>
            {
                IFormCollection form = await context.Request.ReadFormAsync();
                Dictionary<string, string> fields = form.ToDictionary(f => f.Key, f => f.Value.ToString());
                string charset = fields.GetValueOrDefault(FenrofenConstants.CHARSET, FenrofenConstants.CHARSET_UTF8);
                string sign = fields.GetValueOrDefault(FenrofenConstants.SIGN);
                fields.Remove(FenrofenConstants.SIGN);
                Dictionary<string, string> biz = new Dictionary<string, string>
                {
                    ["biz_state"] = "S", ["rsp_code"] = "0", ["rsp_msg"] = "", ["ref_msg_id"] = fields.GetValueOrDefault(FenrofenConstants.MSG_ID)
                };
                string key = null;
                bool download = context.Request.Path.Value.Contains("/download");
                byte[] file = Array.Empty<byte>();
                try
                {
                    if (!FenrofenSignature.Verify(encryptType, WebUtils.BuildOrderedSignStr(context.Request.Path, fields), appPublicKey, charset, sign))
                    {
                        throw new Exception("sign verify not passed");
                    }
                    if (fields.ContainsKey(FenrofenConstants.ENCRYPT_KEY))
                    {
                        key = FenrofenEncrypt.AsymmetricalDecrypt(fields[FenrofenConstants.ENCRYPT_KEY], encryptType, privateKey, charset);
                    }
                    if (form.Files.Count > 0)
                    {
                        MemoryStream upload = new MemoryStream();
                        await form.Files[0].CopyToAsync(upload);
                        byte[] content = key == null ? upload.ToArray() : AESCryptor.DecryptFile(new MemoryStream(upload.ToArray()), key);
                        if (Convert.ToHexStringLower(SHA256.HashData(content)) != fields.GetValueOrDefault(FenrofenConstants.FILE_HASHCODE))
                        {
                            throw new Exception("file hash code does not match the file");
                        }
                        files[form.Files[0].FileName] = content;
                    }
                    if (download)
                    {
                        string bizContent = fields.GetValueOrDefault(FenrofenConstants.BIZ_CONTENT_KEY) ?? fields[FenrofenConstants.BIZ_CONTENT];
                        byte[] content = files[(string)JObject.Parse(bizContent)["file_name"]];
                        file = key == null ? content : AESCryptor.EncryptFile(new MemoryStream(content), key);
                        biz[FenrofenConstants.FILE_HASHCODE] = Convert.ToHexStringLower(SHA256.HashData(content));
                    }
                }
                catch (Exception e)
                {
                    biz["biz_state"] = "F";
                    biz["rsp_code"] = "-1";
                    biz["rsp_msg"] = e.Message;
                }
                string policy = fields.GetValueOrDefault(FenrofenConstants.ENCRYPT_POLICY);
                if (key != null && policy == FenrofenConstants.ENCRYPT_POLICY_TYPE_FIELD)
                {
                    biz["rsp_code"] = FenrofenEncrypt.SymmetricalEncrypt(biz["rsp_code"], encryptType, key, charset);
                }
                string body = JsonConvert.SerializeObject(biz);
                if (key != null && policy == FenrofenConstants.ENCRYPT_POLICY_TYPE_CONTENT)
                {
                    body = JsonConvert.SerializeObject(FenrofenEncrypt.SymmetricalEncrypt(body, encryptType, key, charset));
                }
                string reply = "{\"" + FenrofenConstants.RESPONSE_BIZ_CONTENT + "\":" + body + ",\"" + FenrofenConstants.SIGN + "\":\""
                    + FenrofenSignature.Sign(encryptType, body, privateKey, charset) + "\"}";
                if (!download)
                {
                    await context.Response.WriteAsync(reply);
                    return;
                }
                context.Response.Headers[WebUtils.RESPONSE_JSON_HEADER] = Uri.EscapeDataString(reply);
                await context.Response.Body.WriteAsync(file);
            });
            app.Start();
            return app;
        }
    }
}
