/*
 * Sends one request to the gateway's check endpoint through a client set up with the SM2-and-SM4
 * encryption type, then prints the outcome. Main first lets the command line replace the four
 * static settings. It then builds the client, builds the request with its full service URL, fills
 * and attaches the business object, and calls Execute with a fresh message id. On success the
 * whole response is printed; otherwise its return code and message are.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using Com.Fenrofen.OpenApi.Utils;
using Com.Fenrofen.OpenApi.Request;
using Com.Fenrofen.OpenApi.Response;
using Com.Fenrofen.OpenApi.Security;

namespace Com.Fenrofen.OpenApi.Example
{
	public class IntegralExchangeCheckV1Test
	{
		public static string APIGW_URL_ADDRESS = "http://203.0.113.11:8090";
		public static string APP_ID = "YOUR_APP_ID";

		public static string MY_PRIVATE_KEY = "YOUR_PRIVATE_KEY";
		public static string APIGW_PUBLIC_KEY = "04382C1E9C19EE74AB9172D55B74F53A643A0DA90F785770F17CA7895FC73B814EEA1E23C8EB420E1DEA10F92A0F4F82F59A148EE05059F0902D58718BB0E9C955";

		public static void Main (string[] args)
		{
			// Only exactly four arguments take effect, read in the order URL, app id, private key,
			// gateway public key; any other count keeps the field values.
			if (args.Length == 4) { APIGW_URL_ADDRESS = args[0]; APP_ID = args[1]; MY_PRIVATE_KEY = args[2]; APIGW_PUBLIC_KEY = args[3]; }
			try{
			//客户端构造
				DefaultFenrofenClient fenrofenClient = new DefaultFenrofenClient (APP_ID,
				MY_PRIVATE_KEY,
				APIGW_PUBLIC_KEY,FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4);
			
			//请求参数构造
				IntegralExchangeCheckRequestV1 request = new IntegralExchangeCheckRequestV1 ();
				request.SetServiceUrl (APIGW_URL_ADDRESS + "/api/bjpt/BJPTrcvFinancingCheck/v1");

						IntegralExchangeCheckRequestV1.IntegralExchangeCheckRequestV1Biz biz = new IntegralExchangeCheckRequestV1.IntegralExchangeCheckRequestV1Biz();	
						 biz.doc_id = "123";        //1.文档ID(必填，varchar(64))
						 biz.file_name = "abc";      //2.文件名称(必填,varchar(128))
						 biz.req_usercode = "0010101001999";     //3.机构号(必填,varchar(30))
						
						// The business fields must be set before this call, since the biz object
						// attached here is what Execute sends.
						request.SetBizContent (biz);
						
			//服务endpoint构造
						IntegralExchangeCheckResponseV1 response = (IntegralExchangeCheckResponseV1)fenrofenClient.Execute<IntegralExchangeCheckResponseV1>(request,Guid.NewGuid().ToString().Replace("-",""));
			
				// IsSuccess decides which of the two printouts runs.
				if (response.IsSuccess ()) {
					Console.WriteLine("success");
					Console.WriteLine (response.ToString ());
				} else {
					Console.WriteLine ("ReturnCode:" + response.GetRspCode ());
					Console.WriteLine ("ReturnMsg:" + response.GetRspMsg ());		
				}
				
				}catch(WebException we){
					// Only WebException is handled here; any other exception leaves Main
					// unhandled.
					Console.WriteLine (we.Message);
					Console.WriteLine (we.StackTrace);
				}
		}
	}		
}
