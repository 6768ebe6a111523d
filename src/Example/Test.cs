/*
 * Round-trips a file through AESCryptor: it encrypts the input, decrypts the result from memory,
 * and writes the recovered bytes to an output file, printing the lengths before and after. Exactly
 * three arguments supply the Base64 key, the input path and the output path; otherwise built-in
 * defaults are used. It then generates and prints a fresh random 256-bit AES key in Base64.
 */
using System;
using Newtonsoft.Json;
using Com.Fenrofen.OpenApi.Security;
using System.IO;
using Com.Fenrofen.OpenApi.Security.Crypt;
using System.Security.Cryptography;

namespace Com.Fenrofen.OpenApi.Example
{
	public class Test
	{
		public static void Main (string[] args)
		{

			string key = "YOUR_BASE64_AES_KEY";
			// Only a three-argument call replaces the key; the same count also switches both file
			// paths to the arguments.
			if (args.Length == 3) key = args[0];

			FileStream fs = new FileStream (args.Length == 3 ? args[1] : @"C:\Users\Administrator\Desktop\test.jpg",
				               FileMode.Open,
				               FileAccess.Read,
				               FileShare.Read);
			Console.WriteLine ("原文长度" + fs.Length);
			// Printing both lengths shows the size change encryption adds.
			byte[] encryptedData = AESCryptor.EncryptFile (fs, key);
			Console.WriteLine ("密文长度" + encryptedData.Length);


			Stream resultStream = new MemoryStream (encryptedData);
			// Decryption must use the same key string as encryption for the bytes to match the
			// original.
			byte[] originData = AESCryptor.DecryptFile (resultStream, key);

			// FileMode.Create overwrites an existing output file.
			FileStream originFile = new FileStream (args.Length == 3 ? args[2] : @"C:\Users\Administrator\Desktop\哈哈哈测试成功.jpg", FileMode.Create);
			BinaryWriter writer = new BinaryWriter (originFile);
			writer.Write (originData);
			writer.Close ();
			originFile.Close ();


			// The key is generated after KeySize is set to 256, so it is 32 bytes, which Base64
			// prints as 44 characters.
			AesCryptoServiceProvider aes = new AesCryptoServiceProvider ();
			{
				// 设定加密算法的密钥长度为256位
				aes.KeySize = 256;
				// 密钥值
				aes.GenerateKey ();
			}
			Console.WriteLine (Convert.ToBase64String (aes.Key));
			Console.WriteLine ("--------------------------");
		}
	}
}
