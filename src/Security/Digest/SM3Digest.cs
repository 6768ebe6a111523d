/*
 * Computes a file's SM3 digest by streaming the file through BouncyCastle's SM3 implementation in
 * 64 KiB chunks, and returns it as lowercase hex. Main hashes either a default path or the single
 * argument it is given, and prints any exception instead of rethrowing it.
 */
using System;
using System.IO;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;
using System.Text;


namespace Com.Fenrofen.OpenApi.Security.Digest
{
    public class SM3Digest
    {
        /// <summary>
        /// SM3 output is 32 bytes, which Hex.Encode turns into 64 characters.
        /// </summary>
        private const int SM3_DIGEST_SIZE = 32;
        private const int DEFAULT_BUF_SIZE = 65536;

        /// <summary>
        /// The inner digest is named by its full namespace because this class has the same simple
        /// name and would otherwise be picked.
        /// </summary>
        public static string Digest(string fileName)
        {
            // 创建SM3Digest实例
            Org.BouncyCastle.Crypto.Digests.SM3Digest sm3Digest = new Org.BouncyCastle.Crypto.Digests.SM3Digest();

            // 打开文件并读取内容
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                byte[] buffer = new byte[DEFAULT_BUF_SIZE];
                int bytesRead;
                // Read returns 0 only at end of file, and only bytesRead bytes of the buffer are
                // fed in, so a short final chunk adds no stale bytes.
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    sm3Digest.BlockUpdate(buffer, 0, bytesRead);
                }
            }

            // 计算文件的SM3摘要值
            byte[] digest = new byte[SM3_DIGEST_SIZE];
            // DoFinal writes the digest into the array and resets the digest object.
            sm3Digest.DoFinal(digest, 0);

            // 将摘要值转换为十六进制字符串
            return Encoding.UTF8.GetString(Hex.Encode(digest));
        }
        public static void Main(string[] args)
        {
            try
            {
                // 替换为实际文件的路径
                string filePath = "C:/Users/Administrator/Desktop/test.txt";
                // Exactly one argument overrides the default path.
                if (args.Length == 1) filePath = args[0];
                string digestValue = Digest(filePath);
                Console.WriteLine(digestValue);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
        }
    }
}
