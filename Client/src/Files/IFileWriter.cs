/*
 * Writes one string of data to the file at a given path.
 */
namespace Client.Files
{
  public interface IFileWriter
  {
    void Write(string filePath, string data);
  }
}
