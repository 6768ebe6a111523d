using System.IO;

namespace Com.Fenrofen.OpenApi.Utils
{
    /// <summary>
    /// A file to upload, named by its path; its bytes are sent unless SetContent put others (the
    /// encrypted ones) in their place.
    /// </summary>
    public class FileItem
    {
        private string fileName;
        private byte[] content;

        public FileItem(string fileName)
        {
            this.fileName = fileName;
        }

        public string GetFileName()
        {
            return fileName;
        }

        public byte[] GetContent()
        {
            return content ?? File.ReadAllBytes(fileName);
        }

        public void SetContent(byte[] content)
        {
            this.content = content;
        }
    }
}
