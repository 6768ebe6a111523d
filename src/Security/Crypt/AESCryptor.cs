/*
 * Wraps BouncyCastle AES in CBC mode with PKCS7 padding for strings, byte arrays and streams. Each
 * call builds a fresh cipher from a Base64-decoded key, so calls share no state. The string
 * methods carry ciphertext as Base64 text and convert plaintext through the named charset. The
 * byte Encrypt returns Base64 text as charset bytes, while the byte Decrypt takes raw cipher
 * bytes, so that output must be Base64-decoded before it is passed back. The stream methods read
 * the whole stream through ToByteArray and return raw cipher or plain bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Modes;
using System.Linq;

namespace Com.Fenrofen.OpenApi.Security.Crypt
{
	public class AESCryptor
	{
		/// <summary>
		/// The key string must decode to 16, 24 or 32 bytes, which AES uses as a 128, 192 or
		/// 256-bit key; a 24-character Base64 key gives 16 bytes. For encryption GetOutputSize is
		/// exact, so the whole buffer is returned: 5 input bytes pad to 16, and 16 bytes gain a
		/// full padding block and become 32.
		/// </summary>
		public static string Encrypt(string sourceContent, string cryptKey, string charset)
		{
			Console.WriteLine(cryptKey.Length);
			KeyParameter keyParameter = new KeyParameter(Convert.FromBase64String(cryptKey));
			byte[] sourceByte = Encoding.GetEncoding(charset).GetBytes(sourceContent);
			CbcBlockCipher cbcBlockCipher = new CbcBlockCipher(new AesEngine());
			PaddedBufferedBlockCipher paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(cbcBlockCipher, new Pkcs7Padding());
			paddedBufferedBlockCipher.Init(true, keyParameter);
			byte[] outputByte = new byte[paddedBufferedBlockCipher.GetOutputSize(sourceByte.Length)];
			int length = paddedBufferedBlockCipher.ProcessBytes(sourceByte, 0, sourceByte.Length, outputByte, 0);
			// DoFinal writes the buffered tail plus padding after the bytes ProcessBytes already
			// produced, which is why it starts at offset length.
			paddedBufferedBlockCipher.DoFinal(outputByte, length);
			return Convert.ToBase64String(outputByte);
		}

		/// <summary>
		/// Uses the same cipher as the string overload, but the result is the Base64 ciphertext
		/// text encoded in charset, not the raw cipher bytes.
		/// </summary>
		public static byte[] Encrypt(byte[] content, string aesKey, string charset)
		{
			KeyParameter keyParameter = new KeyParameter(Convert.FromBase64String(aesKey));
			CbcBlockCipher cbcBlockCipher = new CbcBlockCipher(new AesEngine());
			PaddedBufferedBlockCipher paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(cbcBlockCipher, new Pkcs7Padding());
			paddedBufferedBlockCipher.Init(true, keyParameter);
			byte[] outputByte = new byte[paddedBufferedBlockCipher.GetOutputSize(content.Length)];
			int length = paddedBufferedBlockCipher.ProcessBytes(content, 0, content.Length, outputByte, 0);
			paddedBufferedBlockCipher.DoFinal(outputByte, length);
			return Encoding.GetEncoding(charset).GetBytes(Convert.ToBase64String(outputByte));
		}

		public static string Decrypt(string encryptContent, string cryptKey, string charset)
		{
			try
			{
				KeyParameter keyParameter = new KeyParameter(Convert.FromBase64String(cryptKey));
				Console.WriteLine("encryptContent : " + encryptContent);
                byte[] encryptBytes = Convert.FromBase64String(encryptContent);
                CbcBlockCipher cbcBlockCipher = new CbcBlockCipher(new AesEngine());
				PaddedBufferedBlockCipher paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(cbcBlockCipher, new Pkcs7Padding());
				paddedBufferedBlockCipher.Init(false, keyParameter);
				// For decryption GetOutputSize is only an upper bound, so the true plaintext
				// length is counted from both calls. For example, 32 cipher bytes from a 16-byte
				// plaintext give 16 bytes from ProcessBytes and 0 from DoFinal once the full
				// padding block is stripped.
				byte[] outputByte = new byte[paddedBufferedBlockCipher.GetOutputSize(encryptBytes.Length)];
				int length = paddedBufferedBlockCipher.ProcessBytes(encryptBytes, 0, encryptBytes.Length, outputByte, 0);
				// DoFinal checks and removes the PKCS7 padding; a padding failure throws here and
				// reaches the caller.
				int extractLength = paddedBufferedBlockCipher.DoFinal(outputByte, length);
				byte[] decryptBytes = new byte[length + extractLength];
				Array.Copy(outputByte, 0, decryptBytes, 0, decryptBytes.Length);
				return Encoding.GetEncoding(charset).GetString(decryptBytes, 0, decryptBytes.Length);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Takes raw cipher bytes, not Base64, and returns null instead of throwing when any step
		/// fails, after printing the message. The plaintext is always read as UTF-8 and then
		/// re-encoded in charset, so charset only picks the output encoding.
		/// </summary>
		public static byte[] Decrypt(byte[] content, string aesKey, string charset)
		{
			byte[] changeCharset;
			try
			{
				KeyParameter keyParameter = new KeyParameter(Convert.FromBase64String(aesKey));
				CbcBlockCipher cbcBlockCipher = new CbcBlockCipher(new AesEngine());
				PaddedBufferedBlockCipher paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(cbcBlockCipher, new Pkcs7Padding());
				paddedBufferedBlockCipher.Init(false, keyParameter);
				byte[] outputByte = new byte[paddedBufferedBlockCipher.GetOutputSize(content.Length)];
				int length = paddedBufferedBlockCipher.ProcessBytes(content, 0, content.Length, outputByte, 0);
				int extractLength = paddedBufferedBlockCipher.DoFinal(outputByte, length);
				byte[] decryptBytes = new byte[length + extractLength];
				// Take keeps only the counted plaintext bytes and drops the unused tail of the
				// upper-bound buffer.
				decryptBytes = outputByte.Take(decryptBytes.Length).ToArray();
				string decryptText = Encoding.UTF8.GetString(decryptBytes, 0, decryptBytes.Length);
				changeCharset = Encoding.GetEncoding(charset).GetBytes(decryptText);
			}
			catch (Exception ex)
			{
				Console.WriteLine("解密错误，错误信息为：" + ex.Message);
				return null;
			}
			return changeCharset;
		}

		/// <summary>
		/// Encrypts the whole stream content into raw cipher bytes, sized exactly by GetOutputSize,
		/// and leaves the stream closed.
		/// </summary>
		public static byte[] EncryptFile(System.IO.Stream fi, string cryptKey)
		{
			KeyParameter keyParameter = new KeyParameter(Convert.FromBase64String(cryptKey));
			byte[] toEncryptArray = ToByteArray(fi);
			CbcBlockCipher cbcBlockCipher = new CbcBlockCipher(new AesEngine());
			PaddedBufferedBlockCipher paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(cbcBlockCipher, new Pkcs7Padding());
			paddedBufferedBlockCipher.Init(true, keyParameter);
			byte[] outputByte = new byte[paddedBufferedBlockCipher.GetOutputSize(toEncryptArray.Length)];
			int length = paddedBufferedBlockCipher.ProcessBytes(toEncryptArray, 0, toEncryptArray.Length, outputByte, 0);
			paddedBufferedBlockCipher.DoFinal(outputByte, length);
			fi.Close();
			return outputByte;
		}

		/// <summary>
		/// Expects raw cipher bytes in the stream. The result is trimmed to the counted plaintext
		/// length as in the string Decrypt, and a padding failure throws.
		/// </summary>
		public static byte[] DecryptFile(System.IO.Stream fi, string cryptKey)
		{
			KeyParameter keyParameter = new KeyParameter(Convert.FromBase64String(cryptKey));
			byte[] encryptBytes = ToByteArray(fi);
			CbcBlockCipher cbcBlockCipher = new CbcBlockCipher(new AesEngine());
			PaddedBufferedBlockCipher paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(cbcBlockCipher, new Pkcs7Padding());
			paddedBufferedBlockCipher.Init(false, keyParameter);
			byte[] outputByte = new byte[paddedBufferedBlockCipher.GetOutputSize(encryptBytes.Length)];
			int length = paddedBufferedBlockCipher.ProcessBytes(encryptBytes, 0, encryptBytes.Length, outputByte, 0);
			int lengthFinal = paddedBufferedBlockCipher.DoFinal(outputByte, length);
			byte[] outputBytes = new byte[length + lengthFinal];
			Array.Copy(outputByte, 0, outputBytes, 0, outputBytes.Length);
			return outputBytes;
		}

		/// <summary>
		/// The buffer is sized by stream.Length, so the stream must support Length and Seek. It is
		/// rewound and then closed, so the caller cannot read it again.
		/// </summary>
		private static byte[] ToByteArray(System.IO.Stream stream)
		{
			byte[] val = new byte[stream.Length];
			stream.Read(val, 0, val.Length);
			stream.Seek(0L, System.IO.SeekOrigin.Begin);
			stream.Close();
			return val;
		}

	}
}
