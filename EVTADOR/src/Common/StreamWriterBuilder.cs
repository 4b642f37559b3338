/*
 * Implements both stream-writer builder interfaces by calling the matching StreamWriter
 * constructor, so the caller owns each writer and must dispose of it.
 */
using System.IO;

namespace EVTADOR.Common
{
	public class StreamWriterBuilder : IStreamWriterBuilder, global::Common.IStreamWriterBuilder
	{
		public StreamWriter CreateWriter(string filename)
		{
			return new StreamWriter(filename);
		}

		public StreamWriter CreateWriter(Stream stream)
		{
			return new StreamWriter(stream);
		}

		/// <summary>
		/// With append false an existing file is overwritten, and with true new text goes at its
		/// end; in both cases a missing file is created.
		/// </summary>
		public StreamWriter CreateWriter(string filename, bool append)
		{
			return new StreamWriter(filename, append);
		}
	}
}
