using System;
using Core.Model;
using Core.Parsers.TokenHandlers;

namespace Client.DataLoggers
{
  /// <summary>
  /// This class creates strings for weighment logs 
  /// from snapshot and timestamp data.
  /// </summary>
  public class WeighmentLogData : IWeighmentLogData
  {
    /// <summary>
    /// Every field, including the last, is followed by this delimiter, so each line ends with "|".
    /// </summary>
    private const string DATA_DELIMITER = @"|";
    private const string NEW_WEIGHMENT_STRING = "New Weighment";

    /// <summary>
    /// Create a string for a new weighment log.
    /// </summary>
    /// <param name="timeStamp">The date and time the command is sent.</param>
    /// <returns>A formatted string with the timestamp and the new weighment marker.</returns>
    public string CreateNewWeighmentLog(DateTime timeStamp)
    {
      var timeStampString = CreateTimeStampString(timeStamp);
      // For example, this produces "03/15/2024 14:05:09.120|New Weighment|".
      return $"{timeStampString}{DATA_DELIMITER}{NEW_WEIGHMENT_STRING}{DATA_DELIMITER}";
    }

    /// <summary>
    /// Create a string for a weighment log.
    /// </summary>
    /// <param name="timeStamp">The date and time the command is sent.</param>
    /// <param name="snapshot">The snapshot data from the command.</param>
    /// <returns>A formatted string with timestamp and snapshot data.</returns>
    public string CreateWeighmentLog(DateTime timeStamp, IClsmSnapshot snapshot)
    {
      string timeStampString = CreateTimeStampString(timeStamp);
      var scaleErrorStatusString = $"{snapshot.ScaleErrorStatus}{DATA_DELIMITER}";
      var liveWeightString = snapshot.LiveWeightString;
      var inMotionWeightString = $"{snapshot.InMotionWeight}{DATA_DELIMITER}";
      
      // The field order is timestamp, scale error status, live weight and in-motion weight.
      // Changing it changes the log column layout that readers of these files rely on.
      return $"{timeStampString}{DATA_DELIMITER}{scaleErrorStatusString}{liveWeightString}{DATA_DELIMITER}{inMotionWeightString}";
    }

    /// <summary>
    /// Create a string from the timestamp.
    /// </summary>
    /// <param name="timeStamp">The date and time to format.</param>
    /// <returns>The formatted timestamp string.</returns>
    private static string CreateTimeStampString(DateTime timeStamp)
    {
      // Milliseconds are included so readings taken at rates above 1 Hz still get distinct
      // timestamps.
      return timeStamp.ToString("MM/dd/yyyy HH:mm:ss.fff");
    }
  }
}
