/*
 * Writes a string to a file through injected file-system and stream-writer abstractions. Write
 * rejects a null or empty path, then opens the file and writes the data as one line, flushing
 * before the writer is disposed.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using Common;

namespace ScaleTest.Files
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
            // An empty path throws the same ArgumentNullException as a null one.
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath), "Empty or null file path provided");
            }

            WriteMessageToFile(filePath, data);
        }

        private void WriteMessageToFile(string filePath, string data)
        {
            IFileInfo fileInfo = m_fileSystem.FileInfo.FromFileName(filePath);

            using(StreamWriter stream = CreateStreamWriter(CreateFileStream(fileInfo)))
            {
                stream.WriteLine(data);
                stream.Flush();
            }
        }

        private static Stream CreateFileStream(IFileInfo fileInfo)
        {
            // An existing file is truncated to zero length first, so no old content survives the
            // write; a missing file is created by OpenOrCreate.
            FileMode mode = fileInfo.Exists ? FileMode.Truncate : FileMode.OpenOrCreate;
            return fileInfo.Open(mode, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        private StreamWriter CreateStreamWriter(Stream fileStream)
        {
            return m_streamWriterBuilder.CreateWriter(fileStream);
        }
    }
}
