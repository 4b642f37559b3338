/*
 * Returns a file's non-empty lines, each with its line number.
 */
using System.Collections.Generic;

namespace Client.Files
{
  public interface IFileReader
  {
    IList<FileReadLine> GetAllLinesWithData(string filePath);
  }
}
