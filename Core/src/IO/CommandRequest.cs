using System;
using Core.Common;
using Core.Model;

namespace Core.IO
{
   /// <summary>
   /// One command for the scale. It carries the payload, the reply timeout, and a one-slot
   /// collection that gets exactly one response.
   /// </summary>
   public class CommandRequest
   {
      #region CONSTRUCTORS

      /// <summary>
      /// Constructor.
      /// </summary>
      
      public CommandRequest()
      {
         Data = string.Empty;
         SetValue = string.Empty;
         SendDataToDevice = string.Empty;
         // Capacity 1 matches the single response per request; the dispatcher adds to it once and
         // the caller takes from it once.
         CommandResponse = new BlockingCollectionAdapter<CommandResponse>(1);
         // Default reply timeout is 2000 ms. The adapter's lock wait is 2500 ms, so a request can
         // take up to about 4.5 s before the adapter returns.
         ResponseTimeout = TimeSpan.FromMilliseconds(2000);
      }

      #endregion

      #region PROPERTIES

      /// <summary>
      /// Allows access to the command request type.
      /// </summary>

      public CommandRequestType CommandRequestType { get; set; }

      /// <summary>
      /// Allows access to the command response enqueue/dequeue operations.
      /// </summary>
      
      public IBlockingCollectionAdapter<CommandResponse> CommandResponse { get; set; }

      /// <summary>
      /// Allows access to the command type.
      /// </summary>
      
      public CommandType CommandType { get; set; }

      /// <summary>
      /// Allows access to the command data.
      /// </summary>
      
      public string Data { get; set; }

      /// <summary>
      /// Allows access to the command response timeout.
      /// </summary>
      
      public TimeSpan ResponseTimeout { get; set; }

      /// <summary>
      /// Allows access to data being sent to device.
      /// </summary>

      public string SendDataToDevice { get; set; }

      /// <summary>
      /// Allows access to the command value.
      /// </summary>
      
      public string SetValue { get; set; }

      #endregion

      #region METHODS

      /// <summary>
      /// Creates an invalid response.
      /// </summary>
      
      public CommandResponse CreateInvalidResponse(string userMessage)
      {
         // Copies the request's identity fields so the caller can link the failure to what was
         // sent; ProcessedResponse stays empty.
         return new CommandResponse
         {
            IsValid = false,
            CommandRequestType = CommandRequestType,
            CommandType = CommandType,
            SendDataToDevice = SendDataToDevice,
            UserMessage = userMessage
         };
      }

      #endregion
   }
}
