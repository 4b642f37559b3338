using System;
using Core.Common;
using Core.Model;
using Client.Model.Messages;
using Core.Enums;
using Core.Parsers.TokenHandlers;
using TinyMessenger;

namespace Client.DataLoggers
{
  /// <summary>
  /// This class listens for messages from the DataLogManager to write to weighment logs.
  /// It will publish a message to write to a file with the resulting data.
  /// </summary>
  public class WeighmentLogger : IWeighmentLogger
  {
    private readonly IThresholdTransitionDetector<IClsmSnapshot> m_thresholdTransitionDetector;
    private readonly ITinyMessengerHub m_tinyMessengerHub;
    private readonly IWeighmentLogData m_weighmentLogData;
    private TinyMessageSubscriptionToken m_requestMessageSubscriptionToken;
    
    /// <summary>
    /// The constructor which will set up the tiny message bus.
    /// </summary>
    /// <param name="tinyMessengerHub">Used to send and receive messages.</param>
    /// <param name="thresholdTransitionDetector">Used to detect the inMotionActive rising edge.</param>
    /// <param name="weighmentLogData">Provides the weighment log string.</param>
    public WeighmentLogger(ITinyMessengerHub tinyMessengerHub, IThresholdTransitionDetector<IClsmSnapshot> thresholdTransitionDetector, IWeighmentLogData weighmentLogData)
    {
      m_tinyMessengerHub = tinyMessengerHub;
      m_thresholdTransitionDetector = thresholdTransitionDetector;
      m_weighmentLogData = weighmentLogData;
      SubscribeToMessenger(tinyMessengerHub);
    }
    
    /// <summary>
    /// IDispose
    /// Release unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      m_requestMessageSubscriptionToken?.Dispose();
    }

    /// <summary>
    /// Handle request messages.
    /// This message will have the timestamp and the snapshot from the command.
    /// </summary>
    /// <param name="message">The message to handle.</param>
    private void HandleRequestMessage(RequestWeighmentLoggerMessage message)
    {
      // The marker line is produced before the data line, so a new weighment's header always comes
      // ahead of its first reading in the file.
      var timeStamp = message.TimeStamp;
      var commandSnapshot = message.CommandSnapshot;
      ProcessNewWeighmentLog(timeStamp, commandSnapshot);
      ProcessWeighmentDataLog(timeStamp, commandSnapshot);
    }

    /// <summary>
    /// Check to see if the data is valid for logging. 
    /// Valid data is considered to be when a weighment is
    /// being performed in MD or SS modes.
    /// </summary>
    /// <param name="commandSnapshot">The snapshot from the command.</param>
    /// <returns>True if data is valid for logging.</returns>
    private static bool IsDataValidForLogging(ICaptureMode commandSnapshot)
    {
      // Snapshots in any other capture mode produce no data line, although the new-weighment
      // marker can still be written for them.
      return commandSnapshot.CaptureMode == CaptureMode.InMotionWeight ||
             commandSnapshot.CaptureMode == CaptureMode.AcquiredWeight;
    }

    /// <summary>
    /// A new weighment log can be created detecting when
    /// the inMotionActive goes from 0 to 1.
    /// </summary>
    /// <param name="timeStamp">The date and time the command is sent.</param>
    /// <param name="commandSnapshot">The snapshot from the command.</param>
    private void ProcessNewWeighmentLog(DateTime timeStamp, IClsmSnapshot commandSnapshot)
    {
      // The detector holds state between calls, so every snapshot must be passed through it, even
      // ones that will not be logged, or a rising edge can be missed.
      if (m_thresholdTransitionDetector.HasTransitionedHigh(commandSnapshot))
      {
        var newWeighmentLogString = m_weighmentLogData.CreateNewWeighmentLog(timeStamp); 
        WriteToFile(newWeighmentLogString);
      }
    }

    /// <summary>
    /// A weighment data log can be created from snapshot and 
    /// timestamp information.
    /// </summary>
    /// <param name="timeStamp">The date and time the command is sent.</param>
    /// <param name="commandSnapshot">The snapshot from the command.</param>
    private void ProcessWeighmentDataLog(DateTime timeStamp, IClsmSnapshot commandSnapshot)
    {
      if (IsDataValidForLogging(commandSnapshot))
      {
        var weighmentLogString = m_weighmentLogData.CreateWeighmentLog(timeStamp, commandSnapshot); 
        WriteToFile(weighmentLogString);
      }
    }

    /// <summary>
    /// Subscribe to messages such as the request for data logs.
    /// </summary>
    /// <param name="messengerHub">The message hub that manages subscriptions.</param>
    private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
    {
      m_requestMessageSubscriptionToken = messengerHub.Subscribe<RequestWeighmentLoggerMessage>(HandleRequestMessage);
    }

    /// <summary>
    /// Write the data to the file in a new message.
    /// </summary>
    /// <param name="data">The data to write to the file.</param>
    private void WriteToFile(string data)
    {
      // Writing goes through the hub rather than straight to disk, so this class has no file
      // dependency and the file writer's error handling applies.
      var writeMessage = new RequestWriteToFileMessage(data);
      m_tinyMessengerHub.Publish(writeMessage);
    }
  }
}
