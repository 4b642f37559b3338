/*
 * Builder contract that creates a StreamWriter over a file name, which can append, or over an
 * existing Stream.
 */
using System.IO;

namespace Common
{
   public interface IStreamWriterBuilder
   {
      StreamWriter CreateWriter(string filename);

      StreamWriter CreateWriter(Stream stream);

      StreamWriter CreateWriter(string filename, bool append);
   }
}
