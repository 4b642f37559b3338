using Core.Model;

namespace Core.IO
{
   /// <summary>
   /// Result of one scale exchange. A new response is invalid with type Error until the evaluator
   /// or adapter sets it otherwise.
   /// </summary>
   public class CommandResponse
   {
      #region CONSTRUCTORS

      /// <summary>
      /// Constructor
      /// </summary>
      
      public CommandResponse()
      {
         // Defaults are pessimistic, so a response that is never evaluated is not mistaken for
         // success.
         IsValid = false;
         ProcessedResponse = string.Empty;
         UnprocessedResponse = string.Empty;
         UserMessage = string.Empty;
         CommandResponseType = CommandResponseType.Error;
         CommandType = CommandType.NotImplemented;
         SendDataToDevice = string.Empty;
      }

      /// <summary>
      /// Constructor with valid response.
      /// </summary>
      
      public CommandResponse(string processedResponse, CommandResponseType responseType)
         : this()
      {
         // This constructor sets the text and the type but leaves IsValid false; callers must set
         // validity themselves.
         ProcessedResponse = processedResponse;
         CommandResponseType = responseType;
      }

      #endregion

      #region PROPERTIES

      /// <summary>
      /// Allows access to the command type.
      /// </summary>
      
      public CommandType CommandType { get; set; }

      /// <summary>
      /// Allows access to the command response type.
      /// </summary>
      
      public CommandResponseType CommandResponseType { get; set; }

      /// <summary>
      /// Allows access to the data that was sent to the device.
      /// </summary>

      public string SendDataToDevice { get; set; }

      /// <summary>
      /// Allows access to the valid flag.
      /// </summary>
      
      public bool IsValid { get; set; }

      /// <summary>
      /// Allows access to the process response.
      /// </summary>
      
      public string ProcessedResponse { get; set; }

      /// <summary>
      /// Allows access to the user message.
      /// </summary>
      
      public string UserMessage { get; set; }

      /// <summary>
      /// Allows access to the command request type.
      /// </summary>
      
      public CommandRequestType CommandRequestType { get; set; }

      /// <summary>
      /// Allows access to the unprocessed response.
      /// </summary>

      public string UnprocessedResponse { get; set; }

      #endregion
   }
}
