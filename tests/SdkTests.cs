/*
 * Exercises the SDK's encryption, signing, notification parsing, digest, example program and hash
 * map from outside, with key files read from a keys folder under the test output directory, one
 * subfolder per encrypt type. The helpers load those keys, write temporary input files and make a
 * symmetric key in the form each encrypt type expects. Tests share no state: each makes its own
 * keys and files, so they can run in any order.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Com.Fenrofen.OpenApi.Response;
using Com.Fenrofen.OpenApi.Security.Crypt;
using Com.Fenrofen.OpenApi.Security.Digest;
using Com.Fenrofen.OpenApi.Security.KeyGen;
using Com.Fenrofen.OpenApi.Security.Sign;
using Com.Fenrofen.OpenApi.Utils;
using Org.BouncyCastle.Crypto;
using Xunit;
using static Com.Fenrofen.OpenApi.FenrofenConstants;

namespace Com.Fenrofen.OpenApi.Tests
{
    public class SdkTests
    {
        /// <summary>
        /// Builds the path keys/&lt;encryptType&gt;/&lt;name&gt;, so each encrypt type has its own
        /// key set; Trim drops a trailing newline that would otherwise become part of the key
        /// string.
        /// </summary>
        public static string Key(string encryptType, string name)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "keys", encryptType, name)).Trim();
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file, which is then overwritten with the content,
        /// and the path is returned.
        /// </summary>
        public static string TempFile(byte[] content)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, content);
            return path;
        }

        private static string SymmetricKey(string encryptType)
        {
            // RSA_AND_AES gets 32 random bytes as Base64 (44 characters); every other type gets
            // whatever SM4KeyGen produces.
            return encryptType == ENCRYPT_TYPE_RSA_AND_AES ? Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)) : SM4KeyGen.GenSM4Key();
        }

        [Theory]
        [InlineData(ENCRYPT_TYPE_RSA_AND_AES)]
        [InlineData(ENCRYPT_TYPE_SM2_AND_SM4)]
        public void EncryptRoundTripsEachType(string encryptType)
        {
            string key = SymmetricKey(encryptType);
            string cipher = FenrofenEncrypt.SymmetricalEncrypt("明文 text", encryptType, key, CHARSET_UTF8);
            Assert.NotEqual("明文 text", cipher);
            Assert.Equal("明文 text", FenrofenEncrypt.SymmetricalDecrypt(cipher, encryptType, key, CHARSET_UTF8));
            // The asymmetric half encrypts the symmetric key string itself under gateway.pub and
            // expects gateway.key to give back the identical string.
            cipher = FenrofenEncrypt.AsymmetricalEncrypt(key, encryptType, Key(encryptType, "gateway.pub"), CHARSET_UTF8);
            Assert.Equal(key, FenrofenEncrypt.AsymmetricalDecrypt(cipher, encryptType, Key(encryptType, "gateway.key"), CHARSET_UTF8));
        }

        [Fact]
        public void EncryptRefusesUnknownType()
        {
            // "DES" matches neither constant, so both entry points must throw
            // FenrofenApiException; a valid RSA/AES key is passed so that only the type is wrong.
            Assert.Throws<FenrofenApiException>(() => FenrofenEncrypt.SymmetricalEncrypt("text", "DES", SymmetricKey(ENCRYPT_TYPE_RSA_AND_AES), CHARSET_UTF8));
            Assert.Throws<FenrofenApiException>(() => FenrofenEncrypt.AsymmetricalEncrypt("text", "DES", Key(ENCRYPT_TYPE_RSA_AND_AES, "gateway.pub"), CHARSET_UTF8));
        }

        [Theory]
        [InlineData(ENCRYPT_TYPE_RSA_AND_AES)]
        [InlineData(ENCRYPT_TYPE_SM2_AND_SM4)]
        public void SignatureVerifiesOnlyUnchangedContent(string encryptType)
        {
            // Signs with app.key; the asserts then check that changed content fails and that a
            // public key from a different pair fails.
            string sign = FenrofenSignature.Sign(encryptType, "a=1&b=2", Key(encryptType, "app.key"), CHARSET_UTF8);
            Assert.True(FenrofenSignature.Verify(encryptType, "a=1&b=2", Key(encryptType, "app.pub"), CHARSET_UTF8, sign));
            Assert.False(FenrofenSignature.Verify(encryptType, "a=1&b=3", Key(encryptType, "app.pub"), CHARSET_UTF8, sign));
            Assert.False(FenrofenSignature.Verify(encryptType, "a=1&b=2", Key(encryptType, "gateway.pub"), CHARSET_UTF8, sign));
        }

        [Fact]
        public void NotifyMapsToGivenKindOnlyWhenSigned()
        {
            // The signature is computed over this exact body text, which is then embedded as
            // notify_biz_content; the comma inside rsp_msg checks that the value survives parsing
            // intact.
            string body = "{\"biz_state\":\"S\",\"ref_msg_id\":\"m1\",\"rsp_msg\":\"a, b\"}";
            string notify = "{\"notify_biz_content\":" + body + ",\"sign\":\""
                + RSASignature.Sign(body, Key(ENCRYPT_TYPE_RSA_AND_AES, "gateway.key"), CHARSET_UTF8) + "\"}";
            string publicKey = Key(ENCRYPT_TYPE_RSA_AND_AES, "gateway.pub");

            // The parser returns an object of the requested type, so the cast matches the typeof
            // argument.
            IntegralExchangeCheckResponseV1 rsp = (IntegralExchangeCheckResponseV1)ApiUtils.ParseNotifyJsonWithFenrofenSign(notify, CHARSET_UTF8, publicKey, typeof(IntegralExchangeCheckResponseV1));
            Assert.True(rsp.IsSuccess());
            Assert.Equal("m1", rsp.GetRefMsgId());
            Assert.Equal("a, b", rsp.GetRspMsg());
            // Replacing m1 with m2 alters the body after it was signed, so verification fails and
            // a plain Exception with this message is expected.
            Exception e = Assert.Throws<Exception>(() => ApiUtils.ParseNotifyJsonWithFenrofenSign(notify.Replace("m1", "m2"), CHARSET_UTF8, publicKey, typeof(IntegralExchangeCheckResponseV1)));
            Assert.Equal("Fenrofen sign verify not passed.", e.Message);
        }

        [Fact]
        public void GeneratedKeysWork()
        {
            // A freshly generated SM2 pair, with both keys passed as strings, must round-trip the
            // text.
            AsymmetricCipherKeyPair keyPair = SM2KeyGen.GenSM2KeyPair();
            string cipher = SM2Cryptor.Encrypt("示例明文数据", SM2KeyGen.GetPublicKeyStr(keyPair), CHARSET_UTF8);
            Assert.Equal("示例明文数据", SM2Cryptor.Decrypt(cipher, SM2KeyGen.GetPrivateKeyStr(keyPair), CHARSET_UTF8));
            // 64 hex characters whose first byte, c6, has the high bit set.
            string privateKey = Key(ENCRYPT_TYPE_SM2_AND_SM4, "app.key").Substring(2);
            // Encrypts under the file's app.pub and decrypts with the key read above without its
            // first two characters.
            cipher = SM2Cryptor.Encrypt("示例明文数据", Key(ENCRYPT_TYPE_SM2_AND_SM4, "app.pub"), CHARSET_UTF8);
            Assert.Equal("示例明文数据", SM2Cryptor.Decrypt(cipher, privateKey, CHARSET_UTF8));
            string key = SM4KeyGen.GenSM4Key();
            Assert.Equal("示例明文数据", SM4Cryptor.Decrypt(SM4Cryptor.Encrypt("示例明文数据", key, CHARSET_UTF8), key, CHARSET_UTF8));
        }

        [Fact]
        public void DigestsOfFileAreStandard()
        {
            // The file holds the three ASCII bytes abc; both digests take a file path and return
            // lowercase hex.
            string file = TempFile(System.Text.Encoding.ASCII.GetBytes("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", SHA256Digest.Digest(file));
            Assert.Equal("66c7f0f462eeedd9d1f2d46bdc10e4e24167c4875cf2f7a2297da02b8f4ba8e0", SM3Digest.Digest(file));
        }

        [Fact]
        public void ExampleTestEncryptsAndDecryptsFile()
        {
            // 5000 random bytes are decrypted back into target, which must then equal them byte
            // for byte.
            byte[] content = RandomNumberGenerator.GetBytes(5000);
            string target = Path.GetTempFileName();
            // The arguments are the key, the source file path and the target file path, in that
            // order.
            Example.Test.Main(new[] { SymmetricKey(ENCRYPT_TYPE_RSA_AND_AES), TempFile(content), target });
            Assert.Equal(content, File.ReadAllBytes(target));
        }

        [Fact]
        public void HashMapPutSkipsEmptyAndReturnsPrevious()
        {
            FenrofenHashMap map = new FenrofenHashMap();
            // Put returns the previous value, or null when the key is new.
            Assert.Null(map.Put("a", "1"));
            // The previous value comes back as the string "1", and the object 2 is read back as
            // "2", so stored values are strings.
            Assert.Equal("1", map.Put("a", (object)2));
            Assert.Equal("2", map["a"]);
            // An empty value and an empty key are both skipped, but a null value is stored, which
            // leaves the keys a and c in insertion order.
            map.Put("b", "");
            map.Put("", "x");
            map.Put("c", null);
            Assert.Equal(new[] { "a", "c" }, map.Keys);
            Assert.Null(map["c"]);
        }

        [Fact]
        public void DecryptResponseUndoesSymmetricalEncrypt()
        {
            string key = SymmetricKey(ENCRYPT_TYPE_RSA_AND_AES);
            string cipher = FenrofenEncrypt.SymmetricalEncrypt("{\"rsp_code\":\"0\"}", ENCRYPT_TYPE_RSA_AND_AES, key, CHARSET_UTF8);
            // decrypt must undo SymmetricalEncrypt when given the same type, key and charset.
            Assert.Equal("{\"rsp_code\":\"0\"}", new FenrofenDecryptResponse().decrypt(cipher, ENCRYPT_TYPE_RSA_AND_AES, key, CHARSET_UTF8));
        }
    }
}
