/*
 * Encrypts and decrypts strings with the SM2 public-key engine, taking keys as hex strings that
 * SM2KeyGen turns into curve key objects. Ciphertext travels as Base64, and plaintext is converted
 * through the named charset. Main runs one encrypt-then-decrypt round trip.
 */
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Com.Fenrofen.OpenApi.Security.KeyGen;
using Org.BouncyCastle.Crypto;

namespace Com.Fenrofen.OpenApi.Security.Crypt
{
	public class SM2Cryptor
	{
		/*
		 * SM2加密算法
		 */
		public static string Encrypt(string data, string publicKey, string charset)
		{
			// A fresh SecureRandom supplies the engine's per-call random value, so encrypting the
			// same text twice gives different ciphertexts that both decrypt to it.
			SM2Engine sm2Engine = new SM2Engine();
			sm2Engine.Init(true, new ParametersWithRandom(SM2KeyGen.GetECPublicKey(publicKey), new SecureRandom()));
			byte[] dataBytes = Encoding.GetEncoding(charset).GetBytes(data);
			return Convert.ToBase64String(sm2Engine.ProcessBlock(dataBytes, 0, dataBytes.Length));

		}
        public static string Decrypt(string encryptedData, string privateKey, string charset)
        {
            SM2Engine sm2Engine = new SM2Engine();
            // Decryption needs no random source, so the private key is passed directly;
            // ProcessBlock throws if the ciphertext does not verify.
            sm2Engine.Init(false, SM2KeyGen.GetECPrivateKey(privateKey));
            byte[] encryptedDataBytes = Convert.FromBase64String(encryptedData);
            return Encoding.GetEncoding(charset).GetString(sm2Engine.ProcessBlock(encryptedDataBytes, 0, encryptedDataBytes.Length));
        }

        /*
         * 加解密测试
         */
        public static void Main(String[] args)
		{
            String data = "demo-sample-text";
            String pubKey = "<SM2_PUBLIC_KEY_HEX>";
            String privKey = "<SM2_PRIVATE_KEY_HEX>";
            // Exactly two arguments replace both built-in keys, first the public and then the
            // private one; any other count keeps the built-in pair.
            if (args.Length == 2) { pubKey = args[0]; privKey = args[1]; }
            String encryptedData = Encrypt(data, pubKey, "UTF-8");
            Console.WriteLine("密文：" + encryptedData);
            Console.WriteLine("明文：" + Decrypt(encryptedData, privKey, "UTF-8"));
        }
    }
}
