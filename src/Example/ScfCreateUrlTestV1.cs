/*
 * Calls the supply-chain create-URL endpoint with one business field encrypted on the client side.
 * The com_no value is encrypted with the request's own encryption key before it is attached. On
 * success, the response's return code is decrypted with that same key, stored back and printed
 * again. The same request object therefore has to supply the key for both the encryption and the
 * decryption. Client construction and Execute run before the try block, which covers only the
 * response handling.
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
	public class ScfCreateUrlTestV1
	{
		public static string MY_PRIVATE_KEY="YOUR_PRIVATE_KEY";
		public static string APIGW_PUBLIC_KEY="04382C1E9C19EE74AB9172D55B74F53A643A0DA90F785770F17CA7895FC73B814EEA1E23C8EB420E1DEA10F92A0F4F82F59A148EE05059F0902D58718BB0E9C955";				
		public static string APP_ID="YOUR_APP_ID";
		public static string APIGW_URL_ADDRESS = "https://203.0.113.12:9443";

		public static void Main (string[] args)
		{
			// Exactly four arguments override URL, app id, private key and gateway public key, in
			// that order.
			if (args.Length == 4) { APIGW_URL_ADDRESS = args[0]; APP_ID = args[1]; MY_PRIVATE_KEY = args[2]; APIGW_PUBLIC_KEY = args[3]; }
			DefaultFenrofenClient fenrofenClient = new DefaultFenrofenClient (APP_ID,
				MY_PRIVATE_KEY,
				APIGW_PUBLIC_KEY,FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4);

			ScfCreateUrlRequestV1 request = new ScfCreateUrlRequestV1 ();
			request.SetServiceUrl (APIGW_URL_ADDRESS + "/api/scf/scfCreateUrl/v1");

					ScfCreateUrlRequestV1.ScfCreateUrlRequestV1Biz biz = new ScfCreateUrlRequestV1.ScfCreateUrlRequestV1Biz();	
				// The field is encrypted with the SM2-and-SM4 type and UTF-8, using the key taken
				// from this request, so the plain value never goes into the biz object.
				biz.com_no = FenrofenEncrypt.SymmetricalEncrypt ("123456789012345",
						FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4,
						request.GetEncryptKey (),
						FenrofenConstants.CHARSET_UTF8);
				request.SetBizContent (biz);
				
					ScfCreateUrlResponseV1 response = (ScfCreateUrlResponseV1)fenrofenClient.Execute<ScfCreateUrlResponseV1>(request,Guid.NewGuid().ToString().Replace("-",""));
			try{
				if (response.IsSuccess ()) {
					Console.WriteLine(response.ToString());
					Console.WriteLine ("ReturnCode:" + response.GetRspCode ());
					Console.WriteLine ("ReturnMsg:" + response.GetRspMsg ());	
					
					// Decrypting here uses request.GetEncryptKey() again, matching the key that
					// encrypted com_no; the code is printed before and after so both forms can be
					// compared.
					response.SetRspCode(FenrofenEncrypt.SymmetricalDecrypt(response.GetRspCode(), 
							FenrofenConstants.ENCRYPT_TYPE_SM2_AND_SM4,
							request.GetEncryptKey(),
							FenrofenConstants.CHARSET_UTF8));
					
					Console.WriteLine(response.ToString());
					Console.WriteLine(response.GetRspCode());
					Console.WriteLine(response.GetRspMsg());
				} else {
					// On failure the code and message are printed as received, without decryption.
					Console.WriteLine ("fail");
					Console.WriteLine (response.GetRspCode());
					Console.WriteLine (response.GetRspMsg());
				}
					
			}catch(WebException we){
				Console.WriteLine (we.Message);
				Console.WriteLine (we.StackTrace);
			}
		}
	}
}
