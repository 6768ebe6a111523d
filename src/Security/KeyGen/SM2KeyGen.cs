/*
 * Creates SM2 key pairs on the sm2p256v1 curve and converts keys to and from hex strings;
 * SM2Cryptor uses the Get*Key methods to rebuild keys from text. Public keys are written as
 * uncompressed points, and private keys as the hex bytes of the scalar. Main generates and prints
 * a pair with its string lengths, then runs an SM2Cryptor round trip.
 */
using System;
using System.Text;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Security;
using Newtonsoft.Json;
using Com.Fenrofen.OpenApi.Security.Crypt;

namespace Com.Fenrofen.OpenApi.Security.KeyGen
{
	public class SM2KeyGen
	{
		/*
		 * 生成椭圆曲线密钥对：公私钥
		 */
		public static AsymmetricCipherKeyPair GenSM2KeyPair()
		{
			X9ECParameters parameters = GMNamedCurves.GetByOid(GMObjectIdentifiers.sm2p256v1);
			ECDomainParameters ecDomain = new ECDomainParameters(parameters);
			ECKeyGenerationParameters ecGenParam = new ECKeyGenerationParameters(ecDomain, new SecureRandom());
			// The generic EC generator takes the SM2 curve from ecGenParam, so the pair lies on
			// sm2p256v1.
			IAsymmetricCipherKeyPairGenerator keyPairGen = GeneratorUtilities.GetKeyPairGenerator("EC");
			keyPairGen.Init(ecGenParam);
			return keyPairGen.GenerateKeyPair();
		}

		/*
		 * 获取公钥的字符串
		 */
		public static string GetPublicKeyStr(AsymmetricCipherKeyPair keyPair)
		{
			ECPublicKeyParameters ecPubParam = (ECPublicKeyParameters)keyPair.Public;
			// GetEncoded(false) gives 0x04 followed by the 32-byte X and Y, 65 bytes in all, so
			// the string is 130 hex characters.
			return Encoding.UTF8.GetString(Hex.Encode(ecPubParam.Q.GetEncoded(false)));
		}

		/*
		 * 获取私钥的字符串
		 */
		public static string GetPrivateKeyStr(AsymmetricCipherKeyPair keyPair)
		{
			ECPrivateKeyParameters ecPrivateParam = (ECPrivateKeyParameters)keyPair.Private;
			// ToByteArray is signed, so a scalar whose top bit is set gets a leading zero byte and
			// yields 66 characters, while one with leading zero bytes yields fewer than 64.
			return Encoding.UTF8.GetString(Hex.Encode(ecPrivateParam.D.ToByteArray()));
		}


		/*
		 * 根据公钥字符串重新获取公钥对象
		 */
		public static ECPublicKeyParameters GetECPublicKey(string publicKey)
		{
			X9ECParameters parameters = GMNamedCurves.GetByOid(GMObjectIdentifiers.sm2p256v1);
			ECDomainParameters ecDomain = new ECDomainParameters(parameters);
			// The hex text is taken as UTF-8 bytes before hex decoding. DecodePoint reads the
			// leading format byte, so a compressed encoding is accepted as well as the
			// 130-character form, and a point not on the curve throws.
			ECPoint ecPoint = parameters.Curve.DecodePoint(Hex.Decode(Encoding.UTF8.GetBytes(publicKey)));
			return new ECPublicKeyParameters(ecPoint, ecDomain);
		}

		/**
		 * 根据私钥字符串重新获取私钥对象
		 */
		public static ECPrivateKeyParameters GetECPrivateKey(string privateKey)
		{
			X9ECParameters parameters = GMNamedCurves.GetByOid(GMObjectIdentifiers.sm2p256v1);
			ECDomainParameters ecDomain = new ECDomainParameters(parameters);
			// Sign 1 reads the bytes as a positive number, so the extra leading zero byte that
			// GetPrivateKeyStr may emit does not change the value.
			BigInteger bigInteger = new BigInteger(1, Hex.Decode(Encoding.UTF8.GetBytes(privateKey)));
			return new ECPrivateKeyParameters(bigInteger, ecDomain);
		}

		public static void Main(String[] args)
		{
			/*
			 * 随机生成秘钥对
			 */
			AsymmetricCipherKeyPair keyPair = GenSM2KeyPair();
			/*
			 * 将秘钥对转换为字符串
			 */
			string publicKeyStr = GetPublicKeyStr(keyPair);
			string privateKeyStr = GetPrivateKeyStr(keyPair);
			Console.WriteLine("公钥：" + publicKeyStr);
			Console.WriteLine("公钥位数：" + publicKeyStr.Length);
			Console.WriteLine("私钥：" + privateKeyStr);
			Console.WriteLine("私钥位数：" + privateKeyStr.Length);

			String data = "示例明文数据";
			// The round trip uses two arguments or built-in keys rather than the pair printed
			// above, so the printed pair is not exercised here.
			String encryptedData = SM2Cryptor.Encrypt(data, args.Length == 2 ? args[0] : "<SM2_PUBLIC_KEY_HEX>", "UTF-8");
			Console.WriteLine("加密后的密文：" + encryptedData);
			String str = SM2Cryptor.Decrypt(encryptedData, args.Length == 2 ? args[1] : "<SM2_PRIVATE_KEY_HEX>", "UTF-8");
			Console.WriteLine("解密后的明文：" + str);
		}
	}
}
