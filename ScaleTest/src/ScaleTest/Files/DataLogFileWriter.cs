/*
 * Appends the text of each RequestWriteToFileMessage to a log file chosen by the current hour. The
 * constructor settles the directory and file prefix, using defaults for null or empty values, and
 * subscribes to the hub. Each message then goes through HandleRequestWriteToFileMessage, which
 * builds the file name, makes sure the directory exists, opens the file and writes one line.
 * Dispose ends the subscription.
 */
namespace ScaleTest.Files
{
    using System ;
    using System.IO ;
    using System.IO.Abstractions ;
    using Client.Files ;
    using Client.Model.Messages ;
    using Common ;
    using log4net ;
    using TinyMessenger ;

    public class DataLogFileWriter : IDataLogFileWriter , IDisposable
    {
        private TinyMessageSubscriptionToken m_requestWriteToFileMessageSubscriptionToken ;
        private readonly ILog m_logger ;
        private readonly IDateTime m_dateTime ;
        private readonly IFileSystem m_fileSystem ;
        private readonly IStreamWriterBuilder m_streamWriterBuilder ;
        private readonly string m_filePath ;
        private readonly string m_fileNamePrefix ;

        private const string FILE_EXTENSION = "txt" ;
        private const string DEFAULT_FILE_PATH = @"C:\VIRTUi3_Data_Logs" ;
        private const string DEFAULT_FILE_NAME_PREFIX = "Weighment_Log_" ;

        public DataLogFileWriter ( ILog logger ,
                                   ITinyMessengerHub tinyMessengerHub ,
                                   IDateTime dateTime ,
                                   IFileSystem fileSystem ,
                                   IStreamWriterBuilder streamWriterBuilder ,
                                   string filePath ,
                                   string fileNamePrefix )
        {
            m_logger = logger ;
            m_dateTime = dateTime ;
            m_fileSystem = fileSystem ;
            m_streamWriterBuilder = streamWriterBuilder ;
            // Defaults are applied once here, so an empty path or prefix never reaches the file
            // name logic.
            m_filePath = GetValidFilePath ( filePath ) ;
            m_fileNamePrefix = GetValidFilePrefixName ( fileNamePrefix ) ;
            SubscribeToMessenger ( tinyMessengerHub ) ;
        }

        private static string GetValidFilePrefixName ( string fileNamePrefix )
        {
            return !string.IsNullOrEmpty ( fileNamePrefix ) ? fileNamePrefix : DEFAULT_FILE_NAME_PREFIX ;
        }

        private static string GetValidFilePath ( string filePath )
        {
            return !string.IsNullOrEmpty ( filePath ) ? filePath : DEFAULT_FILE_PATH ;
        }

        private void SubscribeToMessenger ( ITinyMessengerHub messengerHub )
        {
            m_requestWriteToFileMessageSubscriptionToken =
                messengerHub.Subscribe < RequestWriteToFileMessage > ( HandleRequestWriteToFileMessage ) ;
        }

        private void HandleRequestWriteToFileMessage ( RequestWriteToFileMessage message )
        {
            // An exception from building the path, creating the directory or writing is logged
            // here instead of propagating to whoever published the message.
            try
            {
                TryWriteMessageToFile ( message ) ;
            }
            catch ( Exception ex )
            {
                m_logger.Error ( ex ) ;
            }
        }

        private void TryWriteMessageToFile ( RequestWriteToFileMessage message )
        {
            string absoluteFilePath = CreateAbsoluteFilePath ( ) ;
            // Creating the directory before opening the file lets a write into a missing folder
            // succeed; the call does nothing when the folder already exists.
            m_fileSystem.Directory.CreateDirectory ( m_filePath ) ;
            IFileInfo fileInfo = m_fileSystem.FileInfo.FromFileName ( absoluteFilePath ) ;
            using ( StreamWriter streamWriter = CreateStreamWriter ( CreateFileStream ( fileInfo ) ) )
            {
                // A null Data writes an empty line rather than failing.
                streamWriter.WriteLine ( message.Data ?? "" ) ;
                streamWriter.Flush ( ) ;
            }
        }

        private static Stream CreateFileStream ( IFileInfo fileInfo )
        {
            // An existing file is opened with Append so earlier lines stay and the new line goes
            // at the end; otherwise OpenOrCreate starts a new file. FileShare.Read lets other
            // readers open the log while it is being written.
            return fileInfo.Exists
                       ? fileInfo.Open ( FileMode.Append , FileAccess.Write , FileShare.Read )
                       : fileInfo.Open ( FileMode.OpenOrCreate , FileAccess.Write , FileShare.Read ) ;
        }

        private StreamWriter CreateStreamWriter ( Stream fileStream )
        {
            return m_streamWriterBuilder.CreateWriter ( fileStream ) ;
        }

        private string CreateAbsoluteFilePath ( )
        {
            string dateTimePortion = GetCurrentDateTimeString ( ) ;
            // With the default prefix the name is Weighment_Log_, then the formatted hour, then
            // .txt, so all messages in the same clock hour share one file.
            string fileName = m_fileNamePrefix + dateTimePortion + "." + FILE_EXTENSION ;
            return Path.Combine ( m_filePath , fileName ) ;
        }

        /// <summary>
        /// MMM gives the abbreviated month name in the current culture and HH the 24-hour hour, so
        /// the file name changes once per hour.
        /// </summary>
        private string GetCurrentDateTimeString ( ) { return m_dateTime.Now.ToString ( @"yyyy_MMM_dd_HH" ) ; }

        public void Dispose ( )
        {
            m_requestWriteToFileMessageSubscriptionToken?.Dispose ( ) ;
        }
    }
}
