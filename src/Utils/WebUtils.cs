/*
 * Sends the SDK's form and multipart POSTs and computes the string that gets signed. The four
 * GetResponseJson overloads all go through Post, directly or by way of PostForm, which writes the
 * body and returns the HttpWebResponse. ReadString turns that response into text, while the
 * download overloads copy the body to disk instead. The encrypted download runs the plain download
 * first and then rewrites the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Com.Fenrofen.OpenApi.Utils
{
    /// <summary>
    /// Builds the signed string and posts with HttpWebRequest, so a refused connection throws
    /// WebException. A download's body is the file, and its signed reply comes URL-encoded in the
    /// RESPONSE_JSON_HEADER header.
    /// </summary>
    public class WebUtils
    {
        public const string RESPONSE_JSON_HEADER = "response-json";

        /// <summary>
        /// "path?k1=v1&amp;k2=v2", keys in ordinal order, null and empty values left out.
        /// </summary>
        public static string BuildOrderedSignStr(string path, Dictionary<string, string> param)
        {
            // Example: path "/api/x" with {app_id:"a", msg_id:"", charset:"UTF-8", sign:null}
            // gives "/api/x?app_id=a&charset=UTF-8". Ordinal order puts "app_auth_token" before
            // "app_id" and uppercase before lowercase. Empty values are dropped here but still
            // sent by PostForm, so both sides must apply this same rule.
            return path + "?" + string.Join("&", param.Where(p => !string.IsNullOrEmpty(p.Value))
                .OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
        }

        public static string GetResponseJson(string url, Dictionary<string, string> param, string charset)
        {
            // The response is closed as soon as its body has been read.
            return ReadString(PostForm(url, param, charset), charset);
        }

        /// <summary>
        /// Multipart POST: each parameter a field, then the file's content under "file".
        /// </summary>
        public static string GetResponseJson(string url, Dictionary<string, string> param, string charset, FileItem fileItem)
        {
            Encoding encoding = Encoding.GetEncoding(charset);
            // A fresh GUID in "N" form (32 hex digits) separates the parts of this one request.
            string boundary = Guid.NewGuid().ToString("N");
            MemoryStream body = new MemoryStream();
            // Null values are skipped, but empty values still become fields.
            foreach (KeyValuePair<string, string> p in param.Where(p => p.Value != null))
            {
                Write(body, encoding, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + p.Key + "\"\r\n\r\n" + p.Value + "\r\n");
            }
            // Only the last segment of the local path is sent as the filename, so
            // "/tmp/a/report.bin" goes as "report.bin".
            Write(body, encoding, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\""
                + Path.GetFileName(fileItem.GetFileName()) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            // The file's bytes are written raw, not through the text encoding. GetContent reads
            // the whole file unless SetContent replaced it, so the entire body is held in memory.
            byte[] content = fileItem.GetContent();
            body.Write(content, 0, content.Length);
            // The trailing "--" after the boundary marks the last part.
            Write(body, encoding, "\r\n--" + boundary + "--\r\n");
            return ReadString(Post(url, "multipart/form-data; boundary=" + boundary, body.ToArray()), charset);
        }

        /// <summary>
        /// Writes the body to downloadPath and returns the signed reply from the header.
        /// </summary>
        public static string GetResponseJson(string url, Dictionary<string, string> param, string charset, string downloadPath)
        {
            // The file is opened only after the POST returns, so a failed request leaves no file.
            // FileMode.Create truncates any existing file at the path.
            using (HttpWebResponse response = PostForm(url, param, charset))
            using (FileStream file = new FileStream(downloadPath, FileMode.Create))
            {
                response.GetResponseStream().CopyTo(file);
                // The header value comes back as sent, still percent-encoded, and is null when the
                // header is missing.
                return response.Headers[RESPONSE_JSON_HEADER];
            }
        }

        /// <summary>
        /// As the download above, then replaces the file with its decryption by the session key.
        /// </summary>
        public static string GetResponseJson(string url, Dictionary<string, string> param, string charset, string downloadPath, string encryptKey, string encryptType)
        {
            // Until decryption finishes, the file on disk holds the ciphertext; if DecryptFile
            // throws, it stays that way.
            string responseJson = GetResponseJson(url, param, charset, downloadPath);
            byte[] content;
            // The read stream is closed before WriteAllBytes reopens the same path to overwrite
            // it.
            using (FileStream file = new FileStream(downloadPath, FileMode.Open, FileAccess.Read))
            {
                content = FenrofenEncrypt.DecryptFile(file, encryptKey, encryptType);
            }
            File.WriteAllBytes(downloadPath, content);
            return responseJson;
        }

        private static HttpWebResponse PostForm(string url, Dictionary<string, string> param, string charset)
        {
            Encoding encoding = Encoding.GetEncoding(charset);
            // Keys and values are URL-encoded in the given charset, so the result is pure ASCII
            // and Encoding.ASCII loses nothing. For example, "订单,1" in UTF-8 becomes
            // "%e8%ae%a2%e5%8d%95%2c1".
            string form = string.Join("&", param.Where(p => p.Value != null)
                .Select(p => HttpUtility.UrlEncode(p.Key, encoding) + "=" + HttpUtility.UrlEncode(p.Value, encoding)));
            // The content type names the charset so the receiver decodes the percent escapes with
            // it.
            return Post(url, "application/x-www-form-urlencoded; charset=" + charset, Encoding.ASCII.GetBytes(form));
        }

        private static HttpWebResponse Post(string url, string contentType, byte[] body)
        {
            // Besides a refused connection, an HTTP error status and a TLS certificate the client
            // rejects also end in WebException, the last as the https test shows.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return (HttpWebResponse)request.GetResponse();
        }

        private static string ReadString(HttpWebResponse response, string charset)
        {
            // Disposing the response here releases its connection, so callers receive a string and
            // hold nothing open.
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(charset)))
            {
                return reader.ReadToEnd();
            }
        }

        private static void Write(Stream stream, Encoding encoding, string text)
        {
            // Multipart headers and field values are encoded with the request charset.
            byte[] bytes = encoding.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
