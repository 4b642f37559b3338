/*
 * Declares a reader that turns a file path into a list of FileReadLine entries.
 */
using System.Collections.Generic;

namespace ScaleTest.Files
{
    public interface IFileReader
    {
        IList<FileReadLine> GetAllLinesWithData(string filePath);
    }
}
