/*
 * Replaces a file's contents with one line of text through the file-system abstraction. Write
 * rejects a null or empty path, opens the file (created when absent, truncated when present),
 * writes the data plus a line break through a StreamWriter from the injected builder, and flushes
 * it before the writer is disposed.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using Common;

namespace Client.Files
{
  public class FileWriter : IFileWriter
  {
    private readonly IFileSystem m_fileSystem;
    private readonly IStreamWriterBuilder m_streamWriterBuilder;

    public FileWriter(IFileSystem fileSystem, IStreamWriterBuilder streamWriterBuilder)
    {
      m_fileSystem = fileSystem;
      m_streamWriterBuilder = streamWriterBuilder;
    }

    public void Write(string filePath, string data)
    {
      if (string.IsNullOrEmpty(filePath))
      {
        // Null and empty paths both raise ArgumentNullException.
        throw new ArgumentNullException(nameof(filePath), "Empty or null file path provided");
      }
      WriteMessageToFile(filePath, data);
    }

    private void WriteMessageToFile(string filePath, string data)
    {
      var fileInfo = m_fileSystem.FileInfo.FromFileName(filePath);
      var fileStream = CreateFileStream(fileInfo);
      using (var streamWriter = CreateStreamWriter(fileStream))
      {
        streamWriter.WriteLine(data);
        streamWriter.Flush();
      }
    }

    private static Stream CreateFileStream(IFileInfo fileInfo)
    {
      // FileMode.Truncate throws on a missing file, which is why the Exists check picks
      // OpenOrCreate in that case; either way only the new line remains.
      return !fileInfo.Exists ? fileInfo.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite) :
        fileInfo.Open(FileMode.Truncate, FileAccess.ReadWrite, FileShare.ReadWrite);
    }

    private StreamWriter CreateStreamWriter(Stream fileStream)
    {
      return m_streamWriterBuilder.CreateWriter(fileStream);
    }
  }
}
