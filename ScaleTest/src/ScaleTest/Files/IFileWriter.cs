/*
 * Declares a writer that puts a data string at a file path and returns nothing.
 */
namespace ScaleTest.Files
{
    public interface IFileWriter
    {
        void Write(string filePath, string data);
    }
}
