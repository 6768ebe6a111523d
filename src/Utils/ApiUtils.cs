/*
 * Checks and parses an incoming notification. The content under the notify key and the trailing
 * sign are cut from the raw text, the sign is verified with RSA, and the content is deserialized
 * into the given response class.
 */
using System;
using System.IO;
using Com.Fenrofen.OpenApi.Security.Sign;
using Com.Fenrofen.OpenApi.Security.Digest;

namespace Com.Fenrofen.OpenApi.Utils
{
    public class ApiUtils
    {
        public static Object ParseNotifyJsonWithFenrofenSign(String notifyStr, String charset, String fenrofenPublicKey, Type responseClass)
        {
            String notifyContentJsonStr;
            String sign;

            // Errors from the slicing, such as Substring range errors on text of another shape,
            // are rethrown with the whole notification in the message.
            try
            {
                // Uses the same slicing as the client's reply parsing: skip the key plus quote and
                // colon, end at the last comma, and take the sign from after its key and three
                // characters up to the last quote. The sign must therefore be the last field.
                int contentIndex = notifyStr.IndexOf(FenrofenConstants.NOTIFY_BIZ_CONTENT) + FenrofenConstants.NOTIFY_BIZ_CONTENT.Length + 2;

                int contentEndCommaIndex = notifyStr.LastIndexOf(",");
                int fenrofenSignIndex = notifyStr.LastIndexOf(FenrofenConstants.SIGN + "\"") + FenrofenConstants.SIGN.Length + 3;
                int fenrofenSignEndIndex = notifyStr.LastIndexOf("\"");

                notifyContentJsonStr = notifyStr.Substring(contentIndex, contentEndCommaIndex - contentIndex);
                sign = notifyStr.Substring(fenrofenSignIndex, fenrofenSignEndIndex - fenrofenSignIndex);

            }
            catch (Exception e)
            {
                throw new Exception(string.Concat("notify_biz_content is not format json. notifyStr :\n", notifyStr), e);
            }
            // Verification always uses RSA here, whatever encryption type a client is configured
            // with.
            if (!RSASignature.Verify(notifyContentJsonStr, fenrofenPublicKey, charset, sign))
            {
                throw new Exception("Fenrofen sign verify not passed.");
            }
            try
            {
                using (MemoryStream memStream = new MemoryStream(System.Text.Encoding.GetEncoding(charset).GetBytes(notifyContentJsonStr)))
                {
                    var jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(responseClass);
                    // The cast throws when the class is not a FenrofenResponse, and that error is
                    // wrapped below together with the class name.
                    FenrofenResponse rsp = (FenrofenResponse)jsonSerializer.ReadObject(memStream);
                    return rsp;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Concat("notify_biz_content can not transform to defined class. response: ", notifyStr, " defined class name: ", responseClass), e);
            }
        }


    }
}
