namespace Core.Files
{
    /// <summary>
    /// Stateless interface for reading and writing files.
    /// </summary>
    public interface IFileHelper
    {
        /// <summary>
        /// Does the file exist at the specified file spec (path + name).
        /// </summary>
        /// <param name="fileSpec">File path + file name.</param>
        /// <returns>True if the file exists, otherwise false.</returns>
        bool Exists(string fileSpec);

        /// <summary>
        /// Reads all text from the file referenced by filePath.
        /// </summary>
        /// <param name="filePath">File path + file name.</param>
        /// <returns>Entire text in the file.</returns>
        string ReadAllText(string filePath);

        /// <summary>
        /// Writes all the text provided in the data parameter to a location defined by
        /// path and filePath (folderPath is for convenience when checking if the
        /// given file path exists.
        /// </summary>
        /// <param name="folderPath">File path.</param>
        /// <param name="filePath">Filepath + name.</param>
        /// <param name="data">Entire string of text to write to the file.</param>
        void WriteAllText(string folderPath, string filePath, string data);
    }
}
