/*
 * Creates StreamWriter objects over a file path, optionally appending, or over an existing stream.
 */
using System.IO;

namespace EVTADOR.Common
{
	public interface IStreamWriterBuilder
	{
		StreamWriter CreateWriter(string filename);

		StreamWriter CreateWriter(Stream stream);

		StreamWriter CreateWriter(string filename, bool append);
	}
}
