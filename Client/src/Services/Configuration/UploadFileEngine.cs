/*
 * Uploads a text file to the scale one line at a time and reports the result as an
 * UploadFileResponse. The file's lines are read first; a read failure or an empty file ends the
 * upload before anything is sent. Each line then goes to the dispatcher as terminated data, with
 * the progress message, progress fraction and cancellation flag handled around every send. Failed
 * lines and cancellation collect into one message, which marks the response invalid when it is not
 * empty.
 */
using Client.Files;
using Core.IO;
using log4net;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Client.Services.Configuration
{
    public class UploadFileEngine : IUploadFileEngine
    {
        private readonly ILog m_logger;
        private readonly IFileReader m_fileReader;
        private readonly ICommandDispatcher m_commandDispatcher;
        /// <summary>
        /// Heading placed before the collected per-line errors in the returned message.
        /// </summary>
        private const string LOAD_DATA_ERROR_USER_MESSAGE = "Please review the following,";
        private const string NEW_LINE = "\r\n";

        public UploadFileEngine(ILog logger,
            IFileReader fileReader, ICommandDispatcher commandDispatcher)
        {
            m_logger = logger;
            m_fileReader = fileReader;
            m_commandDispatcher = commandDispatcher;
        }

        /// <summary>
        /// FileReadLines stays on the response even when sending fails, so callers still see what
        /// was read.
        /// </summary>
        public async Task<UploadFileResponse> UploadFileAsync(UploadFileRequest uploadFileRequest)
        {
            var uploadFileResponse = ExtractFileData(uploadFileRequest.FilePath);

            if (uploadFileResponse.IsValid)
            {
                var errorString = await UploadFileReadLinesToScaleAsync(
                    uploadFileResponse.FileReadLines,
                    uploadFileRequest.SetProgress,
                    uploadFileRequest.SetProgressMessage,
                    uploadFileRequest.IsCanceled).ConfigureAwait(false);

                if (!string.IsNullOrEmpty(errorString))
                {
                    uploadFileResponse.IsValid = false;
                    uploadFileResponse.UserMessage = errorString;
                }
            }

            return uploadFileResponse;
        }

        /// <summary>
        /// Any exception from the reader becomes an invalid response whose FileReadLines is the
        /// default empty list.
        /// </summary>
        private UploadFileResponse ExtractFileData(string filePath)
        {
            try
            {
                return TryExtractFileData(filePath);
            }
            catch (Exception ex)
            {
                m_logger.Error($"Error reading file path \"{filePath}\"", ex);
                return new UploadFileResponse
                {
                    IsValid = false,
                    UserMessage = $"Error occurred while reading file \"{filePath}\". Please ensure file is valid and try again."
                };
            }
        }

        private static void SetProgressMessage(
            ICollection<FileReadLine> fileReadLines, 
            Action<string> setProgressMessage, 
            int currentIndex, 
            int errorCount, 
            FileReadLine line)
        {
            var errorCounttKey = errorCount > 0 ? $"Error Count:{errorCount}" : string.Empty;

            setProgressMessage($"Sending Line:{line.LineNumber} "
                               + $"({currentIndex} of {fileReadLines.Count}), \"{line.Data}\""
                               + NEW_LINE
                               + NEW_LINE
                               + errorCounttKey);
        }

        private UploadFileResponse TryExtractFileData(string filePath)
        {
            var fileReadLines = m_fileReader.GetAllLinesWithData(filePath);

            // An empty file is logged as a warning and reported invalid, and no data is sent.
            if (fileReadLines.Count > 0)
            {
                return new UploadFileResponse
                {
                    IsValid = true,
                    FileReadLines = fileReadLines
                };
            }

            var userMessage = $"Requested load file \"{filePath}\" is empty. No data was sent to scale.";
            m_logger.Warn(userMessage);

            return new UploadFileResponse
            {
                IsValid = false,
                FileReadLines = fileReadLines,
                UserMessage = userMessage
            };
        }

        /// <summary>
        /// The error count shown for a line covers only earlier lines, because the message is set
        /// before that line is sent.
        /// </summary>
        private async Task<string> TryUploadToScaleAsync(
            ICollection<FileReadLine> fileReadLines,
            Action<double> setProgress,
            Action<string> setProgressMessage, 
            Func<bool> isCanceled)
        {
            var errorResponse = new StringBuilder();
            var currentIndex = 1;
            var errorCount = 0;

            foreach (var line in fileReadLines)
            {
                SetProgressMessage(fileReadLines, setProgressMessage, currentIndex, errorCount, line);

                var commandResponse = await m_commandDispatcher.RequestTerminatedDataAsync(line.Data).ConfigureAwait(false);

                if (!commandResponse.IsValid)
                {
                    errorResponse.AppendLine($"Sent Line:{line.LineNumber}  \"{commandResponse.SendDataToDevice}\", "
                                             + $"Received  \"{commandResponse.ProcessedResponse}\"");

                    // ReSharper disable once RedundantAssignment
                    errorCount++;
                }

                // With 4 lines, progress after the third send is 0.75 and after the last is 1.0.
                var progress = currentIndex / (double) fileReadLines.Count;
                setProgress(progress);

                if (isCanceled())
                {
                    // The cancel note goes into the error text, so a canceled upload is reported
                    // invalid even when every sent line succeeded.
                    errorResponse.AppendLine(NEW_LINE + "Data upload process canceled by user. "
                                                      + $"Sent {currentIndex} out of {fileReadLines.Count} lines.");
                    break;
                }

                // ReSharper disable once RedundantAssignment
                currentIndex = currentIndex + 1;
            }

            // An empty string means every line succeeded and no cancel happened.
            return string.IsNullOrEmpty(errorResponse.ToString())
                ? string.Empty
                : LOAD_DATA_ERROR_USER_MESSAGE + NEW_LINE + errorResponse;
        }

        private async Task<string> UploadFileReadLinesToScaleAsync(
            ICollection<FileReadLine> fileReadLines, 
            Action<double> setProgress, 
            Action<string> setProgressMessage, 
            Func<bool> isCanceled)
        {
            return await UploadToScaleAsync(
                fileReadLines, 
                setProgress, 
                setProgressMessage, 
                isCanceled).ConfigureAwait(false);
        }

        /// <summary>
        /// Any exception, including one thrown by a caller's callback, replaces the errors
        /// collected so far with one generic message. Progress already reported stays as it was.
        /// </summary>
        private async Task<string> UploadToScaleAsync(
            ICollection<FileReadLine> fileReadLines,
            Action<double> setProgress,
            Action<string> setProgressMessage, 
            Func<bool> isCanceled)
        {
            try
            {
                return await TryUploadToScaleAsync(fileReadLines, setProgress, setProgressMessage, isCanceled).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                m_logger.Error("Error uploading scale data.", ex);
                return "Error occurred while sending data to scale. Please verify communication with scale and try again.";
            }
        }
    }
}
