using System;
using System.Collections.Generic;
using Core.Model;

namespace Core.IO
{
   /// <summary>
   /// Maps the scale's exact reply strings to response types and operator messages. Matching is
   /// exact and case-sensitive, and any reply not in the table counts as valid data.
   /// </summary>
   public class CommandResponseEvaluator : ICommandResponseEvaluator
   {
      #region CONSTANTS

      /// <summary>
      /// Driver error response contents.
      /// </summary>
      
      private const string DRIVER_ERROR_RESPONSE = "?? Driver Error!";

      /// <summary>
      /// Driver error user message contents.
      /// </summary>
      
      private const string DRIVER_ERROR_USER_MESSAGE =
         "Driver error command response received from scale. The requested command failed to complete due to current scale state. Please restart current process and try again.";

      /// <summary>
      /// When requested mode is invalid.
      /// </summary>
      
      private const string MODE_INVALID_ERROR_RESPONSE = "?? No Command";

      /// <summary>
      /// When requested mode is invalid.
      /// </summary>
      
      private const string MODE_INVALID_ERROR_USER_MESSAGE =
         "Mode invalid error response received from scale. Requested mode is either invalid or not yet supported by the JBox.";

      /// <summary>
      /// Mode error response contents.
      /// </summary>
      
      private const string MODE_ERROR_RESPONSE = "?? Mode Error!";

      /// <summary>
      /// Mode error user message contents.
      /// </summary>
      
      private const string MODE_ERROR_USER_MESSAGE =
         "Mode error response received from scale. Requested mode is not currently accessible for command.";

      /// <summary>
      /// Communications error response contents.
      /// </summary>
      
      private const string COMMUNICATIONS_ERROR_RESPONSE = "Comms Error";

      /// <summary>
      /// Communications error user message contents.
      /// </summary>
      
      private const string COMMUNICATIONS_ERROR_USER_MESSAGE =
         "Unable to communicate with the scale. Please verify serial port settings and try again.";

      /// <summary>
      /// Error response contents.
      /// </summary>
      
      private const string ERROR_RESPONSE = "?? Error!";

      /// <summary>
      /// No response received from scale.
      /// </summary>
      
      private const string NO_RESPONSE_ERROR_RESPONSE = "";

      /// <summary>
      /// No response error user message contents.
      /// </summary>
      
      private const string NO_RESPONSE_ERROR_USER_MESSAGE =
         "No command response received from the scale. Please enable scale response if turned off else verify serial port settings and try again.";

      /// <summary>
      /// Ok response contents.
      /// </summary>
      
      private const string OK_RESPONSE = "OK";

      /// <summary>
      /// Privilege error response contents.
      /// </summary>
      
      private const string PRIVILEGE_ERROR_RESPONSE = "?? Privs Error!";

      /// <summary>
      /// Privilege error user message contents.
      /// </summary>
      
      private const string PRIVILEGE_ERROR_USER_MESSAGE = "Please set the scale into setup mode.";

      /// <summary>
      /// Range error response contents.
      /// </summary>
      
      private const string RANGE_ERROR_RESPONSE = "?? Range Error!";

      /// <summary>
      /// Range error message contents.
      /// </summary>
      
      private const string RANGE_ERROR_USER_MESSAGE = "Please enter requested data within specified range.";
      
      /// <summary>
      /// Lock error response contents.
      /// </summary>

      private const string LOCK_ERROR_RESPONSE = "?? Lock Error!";
      
      /// <summary>
      /// Lock error response contents.
      /// </summary>

      private const string LOCKED_ERROR_RESPONSE = "?? Error - Locked!";
      
      /// <summary>
      /// Lock error user message contents.
      /// </summary>

      private const string LOCK_ERROR_USER_MESSAGE = "The scale is in a locked state and unable to execute a lock protected command. Please unlock scale using PASSCALC and try again.";

      /// <summary>
      /// Unknown command error response contents.
      /// </summary>
      
      private const string UNKNOWN_ERROR_RESPONSE = "??";

      /// <summary>
      /// Unknown command error user message contents.
      /// </summary>
      
      private const string UNKNOWN_ERROR_USER_MESSAGE =
         "A command error has occurred while communicating with the scale. Please restart current process and try again.";

      #endregion

      #region FIELDS

      /// <summary>
      /// Holds a dictionary of command response strings to
      /// the defined command response type.
      /// </summary>
      
      private IDictionary<string, CommandResponseType> m_commandResponseToResponseType;

      /// <summary>
      /// Holds a dictionary of the command response type to
      /// the user message that needs to be displayed.
      /// </summary>
      
      private IDictionary<CommandResponseType, string> m_responseTypeToUserMessage;

      #endregion

      #region CONSTRUCTORS

      /// <summary>
      /// Constructor.
      /// </summary>
      
      public CommandResponseEvaluator()
      {
         // Both lookup tables must be built before Process or ProcessResponse can run.
         CreateCommandResponseDictionary();
         CreateUserMessageDictionary();
      }

      #endregion

      #region METHODS

      /// <summary>
      /// Try to process an unprocessed command response.
      /// </summary>
      
      public CommandResponse Process(string response)
      {
         // Works on the raw string; ProcessResponse instead uses the driver's ProcessedResponse.
         var responseType = GetResponseType(response);
         var userMessage = GetUserMessage(responseType);
         var isValid = IsResponseTypeAcceptable(responseType);
         return new CommandResponse
         {
            IsValid = isValid,
            CommandResponseType = responseType,
            ProcessedResponse = response,
            UserMessage = userMessage
         };
      }

      /// <summary>
      /// Processes the response with error detection.
      /// </summary>
      
      public CommandResponse ProcessResponse(CommandResponse commandResponse)
      {
         if (commandResponse == null)
         {
            throw new ArgumentNullException("commandResponse");
         }

         // Responses already marked invalid by the adapter, such as a comms failure, keep their
         // user message and are not classified again.
         if (commandResponse.IsValid)
         {
            return ProcessValidResponse(commandResponse);
         }

         return commandResponse;
      }

      #endregion

      #region private METHODS

      /// <summary>
      /// Create command response dictionary.
      /// </summary>
      
      private void CreateCommandResponseDictionary()
      {
         // Keys must be unique or the initializer throws at construction. The two lock replies map
         // to the same LockError type. The empty-string key means an empty reply is classed as
         // NoResponseError rather than data.
         m_commandResponseToResponseType = new Dictionary<string, CommandResponseType>
         {
            {OK_RESPONSE, CommandResponseType.Ok},
            {RANGE_ERROR_RESPONSE, CommandResponseType.RangeError},
            {PRIVILEGE_ERROR_RESPONSE, CommandResponseType.PrivilegeError},
            {UNKNOWN_ERROR_RESPONSE, CommandResponseType.UnknownCommandError},
            {COMMUNICATIONS_ERROR_RESPONSE, CommandResponseType.CommunicationsError},
            {ERROR_RESPONSE, CommandResponseType.Error},
            {NO_RESPONSE_ERROR_RESPONSE, CommandResponseType.NoResponseError},
            {MODE_ERROR_RESPONSE, CommandResponseType.ModeError},
            {MODE_INVALID_ERROR_RESPONSE, CommandResponseType.ModeInvalidError},
            {LOCK_ERROR_RESPONSE, CommandResponseType.LockError},
            {LOCKED_ERROR_RESPONSE, CommandResponseType.LockError},
            {DRIVER_ERROR_RESPONSE, CommandResponseType.DriverError}
         };
      }

      /// <summary>
      /// Create a user message dictionary.
      /// </summary>
      
      private void CreateUserMessageDictionary()
      {
         // Ok and Data have no entry here, so successful responses carry an empty user message.
         // The generic Error type reuses the unknown-command message.
         m_responseTypeToUserMessage = new Dictionary<CommandResponseType, string>
         {
            {CommandResponseType.PrivilegeError, PRIVILEGE_ERROR_USER_MESSAGE},
            {CommandResponseType.RangeError, RANGE_ERROR_USER_MESSAGE},
            {CommandResponseType.CommunicationsError, COMMUNICATIONS_ERROR_USER_MESSAGE},
            {CommandResponseType.UnknownCommandError, UNKNOWN_ERROR_USER_MESSAGE},
            {CommandResponseType.NoResponseError, NO_RESPONSE_ERROR_USER_MESSAGE},
            {CommandResponseType.Error, UNKNOWN_ERROR_USER_MESSAGE},
            {CommandResponseType.ModeError, MODE_ERROR_USER_MESSAGE},
            {CommandResponseType.ModeInvalidError, MODE_INVALID_ERROR_USER_MESSAGE},
            {CommandResponseType.LockError, LOCK_ERROR_USER_MESSAGE},
            {CommandResponseType.DriverError, DRIVER_ERROR_USER_MESSAGE}
         };
      }

      /// <summary>
      /// Gets the response type given a response.
      /// </summary>
      
      private CommandResponseType GetResponseType(string response)
      {
         if (response == null)
         {
            return CommandResponseType.NoResponseError;
         }

         // Any unrecognised text, including a partial error such as "?? Foo", is treated as valid
         // data.
         if (m_commandResponseToResponseType.ContainsKey(response) == false)
         {
            return CommandResponseType.Data;
         }

         return m_commandResponseToResponseType[response];
      }

      /// <summary>
      /// Gets the user message by response type.
      /// </summary>
      
      private string GetUserMessage(CommandResponseType responseType)
      {
         if (m_responseTypeToUserMessage.ContainsKey(responseType) == false)
         {
            return string.Empty;
         }

         return m_responseTypeToUserMessage[responseType];
      }

      /// <summary>
      /// Determines if response type is acceptable
      /// and valid.
      /// </summary>
      
      private static bool IsResponseTypeAcceptable(CommandResponseType responseType)
      {
         // Only Ok and Data are valid; every error type, including NoResponseError, makes the
         // response invalid.
         return (CommandResponseType.Ok == responseType) || (responseType == CommandResponseType.Data);
      }

      /// <summary>
      /// Processes a command response that is valid.
      /// </summary>
      
      private CommandResponse ProcessValidResponse(CommandResponse commandResponse)
      {
         // Classifies the processed text, so the driver must have filled ProcessedResponse before
         // this runs; a null value becomes NoResponseError.
         var responseType = GetResponseType(commandResponse.ProcessedResponse);
         var userMessage = GetUserMessage(responseType);
         var isValid = IsResponseTypeAcceptable(responseType);
         commandResponse.IsValid = isValid;
         commandResponse.CommandResponseType = responseType;
         commandResponse.UserMessage = userMessage;
         return commandResponse;
      }

      #endregion
   }
}
