/*
 * Stores one value of type T as indented JSON in a file and reads it back, with enums written as
 * their names. Read and Write catch every exception, log it and report its message instead of
 * throwing. Read then falls back to the default given at construction. Reading a missing file
 * first writes that default, so the file exists afterwards when that write succeeds.
 */
namespace Core.Files
{
    using System;
    using System.IO;

    using log4net;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class JsonFilePersistence<T> : IFilePersistence<T>
    {
        private readonly ILog m_logger;
        private readonly IFileHelper m_fileHelper;
        private readonly string m_folderPath;
        private readonly string m_filePath;
        private readonly T m_defaultValueT;

        public JsonFilePersistence(ILog logger, IFileHelper fileHelper, string folderPath, string fileName,
            T defaultValueT)
        {
            m_logger = logger;
            m_fileHelper = fileHelper;
            m_folderPath = folderPath;
            // The full path is built once. The folder is kept separately so that each write can
            // create it.
            m_filePath = Path.Combine(folderPath, fileName);
            m_defaultValueT = defaultValueT;
        }

        /// <summary>
        /// Returns an empty string on success and the exception message on failure.
        /// </summary>
        public string Write(T dataObject)
        {
            try
            {
                TryWrite(dataObject);
                return string.Empty;
            }
            catch (Exception exception)
            {
                m_logger.Error("Error while writing data to path:'" + m_filePath + "'", exception);
                return exception.Message;
            }
        }

        /// <summary>
        /// Returns a null message with the loaded value on success, or the exception message with
        /// the default value on failure. Write, by contrast, signals success with an empty string.
        /// </summary>
        public (string, T) Read()
        {
            try
            {
                return (null, TryRead());
            }
            catch (Exception exception)
            {
                m_logger.Error("Error while reading data from path:'" + m_filePath + "'", exception);
                return (exception.Message, m_defaultValueT);
            }
        }

        private T TryRead()
        {
            if (!m_fileHelper.Exists(m_filePath))
            {
                // The message from this write is ignored, so the default is returned even if
                // saving it failed.
                Write(m_defaultValueT);
                return m_defaultValueT;
            }

            var returnObject =
                JsonConvert.DeserializeObject<T>(m_fileHelper.ReadAllText(m_filePath),
                    new JsonSerializerSettings {ObjectCreationHandling = ObjectCreationHandling.Replace});
            // A file holding the JSON literal null deserializes to null and is mapped to the
            // default.
            return returnObject == null ? m_defaultValueT : returnObject;
        }

        private void TryWrite(T dataObject)
        {
            var data = JsonConvert.SerializeObject(dataObject, Formatting.Indented, new StringEnumConverter());

            m_fileHelper.WriteAllText(m_folderPath, m_filePath, data);
        }
    }
}
