using System;
using System.IO;
using Client.Model.Messages;
using Client.Files;
using Common;
using log4net;
using TinyMessenger;
using System.IO.Abstractions;

namespace Client.Files
{
  /// <summary>
  /// This class is used to log data to a file. 
  /// It subscribes to a RequestWriteToFileMessage that 
  /// will process the data in the message.
  /// </summary>
  public class DataLogFileWriter : IDataLogFileWriter
  {
    /// <summary>
    /// Held so Dispose can end the subscription; until then the hub keeps delivering write requests
    /// to this instance.
    /// </summary>
    private TinyMessageSubscriptionToken m_requestWriteToFileMessageSubscriptionToken;
    private readonly ILog m_logger;
    private readonly IDateTime m_dateTime;
    private readonly IFileSystem m_fileSystem;
    private readonly IStreamWriterBuilder m_streamWriterBuilder;
    private readonly string m_filePath;
    private readonly string m_fileNamePrefix;
    private const string FILE_EXTENSION = "txt";
    /// <summary>
    /// Used whenever the supplied folder path is null or empty, so logging still has a target
    /// folder.
    /// </summary>
    private const string DEFAULT_FILE_PATH = @"C:\VIRTUi3_Data_Logs";
    private const string DEFAULT_FILE_NAME_PREFIX = @"Weighment_Log_";
    
    /// <summary>
    /// The constructor which will set up the tiny message bus.
    /// </summary>
    /// <param name="logger">Used to log errors.</param>
    /// <param name="tinyMessengerHub">Used to subscribe to messenger requests.</param>
    /// <param name="dateTime">Used to get date and time.</param>
    /// <param name="fileSystem">Used to create, read and write files.</param>
    /// <param name="streamWriterBuilder">Used to create StreamWriter.</param>
    /// <param name="filePath">The folder path in which to put file logs.</param>
    /// <param name="fileNamePrefix">The file name prefix to precede the timestamp.</param>
    public DataLogFileWriter(ILog logger,
                             ITinyMessengerHub tinyMessengerHub,
                             IDateTime dateTime,
                             IFileSystem fileSystem,
                             IStreamWriterBuilder streamWriterBuilder, 
                             string filePath,
                             string fileNamePrefix)
    {
      m_logger = logger;
      m_dateTime = dateTime;
      m_fileSystem = fileSystem;
      m_streamWriterBuilder = streamWriterBuilder;
      // Null or empty arguments fall back to the defaults, so the file name and folder are never
      // built from an empty value.
      m_filePath = GetValidFilePath(filePath);
      m_fileNamePrefix = GetValidFilePrefixName(fileNamePrefix);
      SubscribeToMessenger(tinyMessengerHub);
    }
    
    /// <summary>
    /// Return the fileNamePrefix or the default.
    /// </summary>
    /// <param name="fileNamePrefix">The incoming value for the fileNamePrefix.</param>
    /// <returns>A valid fileNamePrefix.</returns>
    private static string GetValidFilePrefixName(string fileNamePrefix)
    {
      return string.IsNullOrEmpty(fileNamePrefix) ? DEFAULT_FILE_NAME_PREFIX : fileNamePrefix;
    }

    /// <summary>
    /// Return the filePath or the default.
    /// </summary>
    /// <param name="filePath">The incoming value for the filePath.</param>
    /// <returns>A valid file path.</returns>
    private static string GetValidFilePath(string filePath)
    {
      return string.IsNullOrEmpty(filePath) ? DEFAULT_FILE_PATH : filePath;
    }

    /// <summary>
    /// Subscribe to message.
    /// </summary>
    /// <param name="messengerHub">The message hub that manages subscriptions.</param>
    private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
    {
      m_requestWriteToFileMessageSubscriptionToken = messengerHub.Subscribe<RequestWriteToFileMessage>(HandleRequestWriteToFileMessage);
    }

    /// <summary>
    /// Handle RequestWriteToFileMessage while catching any exceptions.
    /// </summary>
    /// <param name="message">The message to handle.</param>
    private void HandleRequestWriteToFileMessage(RequestWriteToFileMessage message)
    {
      // Runs on the publisher's thread inside the hub; an exception here is only logged, so one
      // failed write never reaches the sender and never stops later writes.
      try
      {
        TryWriteMessageToFile(message);
      }
      catch (Exception e)
      {
        m_logger.Error(e);
      }
    }

    /// <summary>
    /// Try to write the message to the file.
    /// On error, an exception will be thrown.
    /// </summary>
    /// <param name="message">The message to handle.</param>
    private void TryWriteMessageToFile(RequestWriteToFileMessage message)
    {
      var absoluteFilePath = CreateAbsoluteFilePath();
      // Creates the folder when it is missing and does nothing when it already exists, so the
      // first write after startup or after the folder is deleted still succeeds.
      m_fileSystem.Directory.CreateDirectory(m_filePath);
      var fileInfo = m_fileSystem.FileInfo.FromFileName(absoluteFilePath);
      // Each message opens the file, writes one line and closes it again, so the current hour's
      // file is never left locked between readings.
      var fileStream = CreateFileStream(fileInfo);
      using (var streamWriter = CreateStreamWriter(fileStream))
      {
        // A null payload is written as an empty line rather than failing.
        streamWriter.WriteLine(message.Data ?? "");
        streamWriter.Flush();
      }  
    }

    /// <summary>
    /// Create a FileStream based on the information in the fileInfo.
    /// </summary>
    /// <param name="fileInfo">The file information to use.</param>
    /// <returns>A FileStream.</returns>
    private static Stream CreateFileStream(IFileInfo fileInfo)
    {
      // FileShare.Read lets other programs read the log while a line is being written, but not
      // write to it. An existing file is opened in append mode, so earlier readings in the same
      // hour are kept.
      return !fileInfo.Exists ? fileInfo.Open(mode: FileMode.OpenOrCreate, access: FileAccess.Write, share: FileShare.Read) : 
                                fileInfo.Open(mode: FileMode.Append, access: FileAccess.Write, share: FileShare.Read);
    }

    /// <summary>
    /// Create a StreamWriter.
    /// </summary>
    /// <param name="fileStream">The file stream with which to create the StreamWriter.</param>
    /// <returns>A StreamWriter.</returns>
    private StreamWriter CreateStreamWriter(Stream fileStream)
    {
      return m_streamWriterBuilder.CreateWriter(fileStream);
    }

    /// <summary>
    /// Create an absolute file path based on the base filePath and the current date time.
    /// These data log files are one per hour and named with the hour timestamp.
    /// </summary>
    /// <returns>An absolute file path.</returns>
    private string CreateAbsoluteFilePath()
    {
      // The timestamp is truncated to the hour, so every message in the same hour goes to the same
      // file and a new file starts when the hour changes.
      var dateTimeStamp = GetCurrentDateTimeString();
      var fileName = $@"{m_fileNamePrefix}{dateTimeStamp}.{FILE_EXTENSION}";
      var absoluteFilePath = Path.Combine(m_filePath, fileName);
      return absoluteFilePath;
    }

    /// <summary>
    /// Get the current date time.
    /// </summary>
    /// <returns>The current date time.</returns>
    private string GetCurrentDateTimeString()
    {
      // For 14:05 on 3 Mar 2024 this gives "2024_Mar_03_14", and the file name becomes
      // "Weighment_Log_2024_Mar_03_14.txt". MMM is the culture's month abbreviation, so file names
      // depend on the current culture.
      return m_dateTime.Now.ToString("yyyy_MMM_dd_HH");
    }

    /// <summary>
    /// IDispose method.
    /// Release unmanaged resources. 
    /// </summary>
    public void Dispose()
    {
      m_requestWriteToFileMessageSubscriptionToken?.Dispose();
    }
  }
}
