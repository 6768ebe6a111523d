/*
 * Computes a file's SHA-256 hash, prints it and returns it as 64 lowercase hex characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Com.Fenrofen.OpenApi.Security.Digest
{
    public class SHA256Digest
    {
        public static string Digest(string fileName)
        {
            SHA256 sha256 = SHA256.Create();
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            var result = sha256.ComputeHash(fileStream);
            fileStream.Close();
            Console.WriteLine("上传文件hashh值：" + BitConverter.ToString(result).Replace("-", "").ToLower());
            // BitConverter gives dash-separated upper-case pairs such as "AB-CD", which the
            // replace and lower-case steps turn into "abcd".
            return BitConverter.ToString(result).Replace("-", "").ToLower();
        }
        
    }
}
