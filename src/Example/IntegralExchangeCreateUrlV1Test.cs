/*
 * Asks the gateway's integral-exchange create-URL endpoint for a result and prints it. Unlike the
 * check example, the client is built from app id, private key and gateway public key only, with no
 * encryption type passed. The default gateway key is one Base64 string. Main optionally overrides
 * the settings from the command line, fills five required business fields, attaches them, and
 * executes with a random message id. A successful response is printed whole; a failed one as
 * return code and message.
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
	public class IntegralExchangeCreateUrlV1Test
	{
		public static string MY_PRIVATE_KEY = "YOUR_PRIVATE_KEY";
		/// <summary>
		/// The pieces are joined into one Base64 string at class initialization, before Main can
		/// replace it with the fourth argument.
		/// </summary>
		public static string APIGW_PUBLIC_KEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAxSJrF8T/5rKB4NnwMjIx"+
			"Uer+ELf1PQXO2GSdZ/fvuQCclOR9tBlNWL4jFOftebeL+bvMVOJ+JHm/aSes1AN8"+
			"YNIDGiFUpF6aDkSCaLynDdjK/mQTWhSNa2fO0GGO+ywOBTdYUjVjVtzJ48bbyG3N"+
			"Sylf1EdnBWnMpFa8qpXJXR4ELpVpMkPDC+93HBAlxEgUjhcIJlP5VdKIiudsmhE2"+
			"T07qtpIQSuE5hntXP6X6GKJReCk+yek2QJITvIBq3cHPw8KDsHHCs7MaR81KI3on"+
			"JRWyqFtTfVYTiKsd9EcYSxv+Gx5MOF8B/P4iJCD8uzx0FrqoB3k5OYGcz4tXs+h+"+
			"9wIDAQAB";
		public static string APIGW_URL_ADDRESS = "http://203.0.113.10:9502";
		public static string APP_ID = "YOUR_APP_ID";

		public static void Main (string[] args)
		{
			// Four arguments replace URL, app id, private key and gateway public key in that
			// order; otherwise the defaults stand.
			if (args.Length == 4) { APIGW_URL_ADDRESS = args[0]; APP_ID = args[1]; MY_PRIVATE_KEY = args[2]; APIGW_PUBLIC_KEY = args[3]; }
			try{
			//客户端构造
			DefaultFenrofenClient fenrofenClient = new DefaultFenrofenClient (APP_ID,
				MY_PRIVATE_KEY,
				APIGW_PUBLIC_KEY);
			//请求参数构造
				IntegralExchangeCreateUrlRequestV1 request = new IntegralExchangeCreateUrlRequestV1 ();
				request.SetServiceUrl (APIGW_URL_ADDRESS + "/api/integralExchange/integralExchangeCreateUrl/v1");
					
					// Each field carries its column limit in its comment; the values given fit
					// those limits, e.g. "OPCC0001" is 8 of 50 characters.
					IntegralExchangeCreateUrlRequestV1.IntegralExchangeCreateUrlRequestV1Biz biz = new IntegralExchangeCreateUrlRequestV1.IntegralExchangeCreateUrlRequestV1Biz();	
					 biz.order_no = "aaaa";       //1.外部订单号(必填，varchar(30))
					 biz.notify_url = "http://notify1";     //2.通知地址(必填,varchar(150))
					 biz.return_url = "http://return1";    //3.返回地址(必填,varchar(150))
					 biz.exchange_rules = "1";  //4,积分兑换规则(必填,varchar(150))
					 biz.protocol_no = "OPCC0001"; //5 授权功能(必填,varchar50)

					request.SetBizContent (biz);
			//服务endpoint构造
					IntegralExchangeCreateUrlResponseV1 response = null;
				// The message id is the GUID's 32 hex digits with the dashes removed, so every run
				// sends a new id.
				response = (IntegralExchangeCreateUrlResponseV1)fenrofenClient.Execute<IntegralExchangeCreateUrlResponseV1>(request, Guid.NewGuid().ToString().Replace("-",""));
			
				// On failure the code and message come from the response itself rather than from
				// an exception.
				if (response.IsSuccess ()) {
					Console.WriteLine("success");
					Console.WriteLine (response.ToString ());
				} else {
					Console.WriteLine ("ReturnCode:" + response.GetRspCode ());
					Console.WriteLine ("ReturnMsg:" + response.GetRspMsg ());		
				}
				
				}catch(WebException we){
					// Only network-level WebException is caught; other exceptions propagate out of
					// Main.
					Console.WriteLine (we.Message);
					Console.WriteLine (we.StackTrace);
				}
		}
	}
}
