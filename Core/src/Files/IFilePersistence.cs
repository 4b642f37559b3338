using System;

namespace Core.Files
{
    /// <summary>
    /// Handles file persistence.
    /// </summary>
    /// <typeparam name="T">
    /// Type of the expected file content.
    /// </typeparam>
    public interface IFilePersistence<T>
    {
        /// <summary>
        /// Reads a datum from file.
        /// </summary>
        /// <returns>
        /// The content as well as the success or failure status.
        /// </returns>
        (string, T) Read();

        /// <summary>
        /// Writes a datum to file.
        /// </summary>
        /// <param name="dataObject">
        /// Datum of an expected type, the <see cref="IFilePersistence{T}"/>
        /// instance will tell consumers which type it is concrete on.
        /// </param>
        /// <returns>
        /// File path and name.
        /// </returns>
        string Write(T dataObject);
    }
}
