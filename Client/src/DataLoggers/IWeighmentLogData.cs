/*
 * Builds the timestamped text lines that WeighmentLogger writes, as implemented by
 * WeighmentLogData.
 */
using System;
using Core.Model;

namespace Client.DataLoggers
{
  public interface IWeighmentLogData
  {
    string CreateNewWeighmentLog(DateTime timeStamp);
    string CreateWeighmentLog(DateTime timeStamp, IClsmSnapshot snapshot);
  }
}
