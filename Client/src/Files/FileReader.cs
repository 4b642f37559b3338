/*
 * Reads a whole file through the file-system abstraction and returns only its non-empty lines.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;

namespace Client.Files
{
  public class FileReader : IFileReader
  {
    private readonly IFileSystem m_fileSystem;

    public FileReader(IFileSystem fileSystem)
    {
      m_fileSystem = fileSystem;
    }
    public IList<FileReadLine> GetAllLinesWithData(string filePath)
    {
      // Numbering happens before filtering, so skipped blank lines leave gaps: lines "a", "", "b"
      // give entries 1 and 3.
      var allLines = m_fileSystem.File.ReadAllLines(filePath)
        .Select((x, i) => new FileReadLine { LineNumber = i + 1, Data = x })
        .Where(r => !string.IsNullOrEmpty((r.Data)))
        .ToList();
      return allLines;
    }
  }
}
