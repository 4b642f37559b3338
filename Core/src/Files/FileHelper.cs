/*
 * Wraps three System.IO file calls behind IFileHelper, so code such as the JSON persistence can be
 * given a substitute.
 */
namespace Core.Files
{
    using System.IO;

    public class FileHelper : IFileHelper
    {
        public bool Exists(string fileSpec)
        {
            return File.Exists(fileSpec);
        }

        public string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        /// <summary>
        /// Creates folderPath first, which does nothing if it already exists, so the write does not
        /// fail because the folder is missing.
        /// </summary>
        public void WriteAllText(string folderPath, string filePath, string data)
        {
            Directory.CreateDirectory(folderPath);

            File.WriteAllText(filePath, data);
        }
    }
}
