/*
 * Reads a whole file and returns its non-empty lines, each paired with its 1-based position in the
 * file.
 */
namespace ScaleTest.Files
{
    using System.Collections.Generic ;
    using System.IO.Abstractions ;
    using System.Linq ;

    public class FileReader : IFileReader
    {
        private readonly IFileSystem m_fileSystem ;

        public FileReader ( IFileSystem fileSystem )
        {
            m_fileSystem = fileSystem ;
        }

        public IList < FileReadLine > GetAllLinesWithData ( string filePath )
        {
            // Numbers are assigned before filtering, so gaps remain: the lines a, empty, b yield
            // (1, a) and (3, b). Whitespace-only lines are kept.
            return m_fileSystem.File.ReadAllLines ( filePath )
                               .Select ( ( x , i ) => new FileReadLine { LineNumber = i + 1 , Data = x } )
                               .Where ( r => false == string.IsNullOrEmpty ( r.Data ) )
                               .ToList ( ) ;
        }
    }

    public class FileReadLine
    {
        public int LineNumber { get ; set ; }

        public string Data { get ; set ; } = string.Empty ;
    }
}
