using System;
using System.Collections.Generic;
using Core.Common;
using Core.Communications;
using Core.Model;
using Core.Model.Messages;
using log4net;
using TinyMessenger;

namespace Core.IO
{
   /// <summary>
   /// Serialises all serial traffic. Both locks are static, so every adapter instance in the
   /// process shares them and only one exchange with the device runs at a time.
   /// </summary>
   public class IndicatorCommunicationsAdapter : IIndicatorCommunicationsAdapter
   {
      #region CONSTANTS

      /// <summary>
      /// CR character.
      /// </summary>
      
      private const string CR = "\r";

      /// <summary>
      /// CRLF characters.
      /// </summary>
      
      private const string CRLF = "\r\n";

      /// <summary>
      /// Error message.
      /// </summary>
      
      private const string ERROR_RESPONSE = "Comms Error:";
      
      private const string CANNOT_OPEN_ERROR = "Failed to open communications port to device.";
      
      /// <summary>
      /// Passed as the per-character delay, so characters are sent without any pause.
      /// </summary>
      private const int CHARACTER_DELAY_MS = 0;
      
      /// <summary>
      /// The maximum timeout for blocking operations.
      /// </summary>
      
      private const int LOCK_TIMEOUT_MILLISECONDS = 2500;

      #endregion

      #region FIELDS

      /// <summary>
      /// Static data synchronization object.
      /// </summary>
      
      private static readonly object m_lockIndicatorCommunications = new object();

      /// <summary>
      /// Static data synchronization object.
      /// </summary>
      
      private static readonly object m_lockDisposeIndicatorCommunications = new object();

      /// <summary>
      /// Holds a list of device terminators.
      /// </summary>
      
      private readonly List<string> m_terminators = new List<string> {CR, CRLF};

      /// <summary>
      /// Holds the communications factory object.
      /// </summary>
      
      private readonly ICommunicationsFactory m_communicationsFactory;

      /// <summary>
      /// Holds the logger object.
      /// </summary>
      
      private readonly ILog m_logger;

      /// <summary>
      /// Hub object for the observer pattern.
      /// </summary>
      
      private readonly ITinyMessengerHub m_tinyMessengerHub;

      /// <summary>
      /// Holds the indicator communications object.
      /// </summary>
      
      private IIndicatorCommunications m_indicatorCommunications;

      /// <summary>
      /// Holds the message subscription token object.
      /// </summary>
      
      private TinyMessageSubscriptionToken m_messageSubscriptionToken;

      #endregion

      #region CONSTRUCTORS

      public IndicatorCommunicationsAdapter(ILog logger, ICommunicationsFactory communicationsFactory,
         ITinyMessengerHub tinyMessengerHub)
      {
         m_logger = logger;
         m_communicationsFactory = communicationsFactory;
         m_tinyMessengerHub = tinyMessengerHub;
         // Creates the communications object under the shared lock, so it cannot overlap a reset
         // handled on another thread.
         ExecuteCriticalSectionNoTimeout(CreateCommunications);
         SubscribeToResetMonitorMessage();
      }

      #endregion

      #region METHODS

      /// <summary>
      /// Processes the command request. Maintains a thread safe critical section
      /// during execution.
      /// </summary>
      
      public CommandResponse ProcessRequest(CommandRequest commandRequest)
      {
         try
         {
            // Any failure, including a lock timeout or a port that will not open, becomes an
            // invalid response carrying the request details, so callers get a response instead of
            // an exception.
            return TryProcessRequestInCriticalSection(commandRequest);
         }
         catch (Exception ex)
         {
            var error = CreateErrorMessage(commandRequest, ex);
            m_logger.Error(error, ex);
            return commandRequest.CreateInvalidResponse(error);
         }
      }

      /// <summary>
      /// Disposes this object.
      /// </summary>
      
      public void Dispose()
      {
         UnsubscribeToResetMonitorMessage();
         // Takes the dispose lock and then the communication lock, the same order used by the
         // reset handler, so the two cannot deadlock each other.
         ExecuteCriticalSectionForDispose(() => { ExecuteCriticalSectionNoTimeout(DisposeIndicatorCommunications); });
      }

      #endregion

      #region private METHODS

      /// <summary>
      /// Calls the communications factory and gets a communications object.
      /// </summary>
      
      private void CreateCommunications()
      {
         // Called only while the communication lock is held.
         m_indicatorCommunications = m_communicationsFactory.GetCommunications(null);
      }

      /// <summary>
      /// Creates a string with all the data involved in the command.
      /// </summary>
      
      private static string CreateDataMessage(CommandRequest commandRequest)
      {
         return
            HelperFunctions.ReplaceSpecialCharacters("CommandRequestType:" +
                                                     string.Format("'{0}' ", commandRequest.CommandRequestType) +
                                                     "SendDataToDevice:'" + commandRequest.SendDataToDevice + "'");
      }

      /// <summary>
      /// Creates a string with all the data involved in the command, and
      /// inserts it into an exception error message.
      /// </summary>
      
      private static string CreateErrorMessage(CommandRequest commandRequest, Exception ex)
      {
         var dataMessage = CreateDataMessage(commandRequest);
         return HelperFunctions.ReplaceSpecialCharacters(ERROR_RESPONSE + " " + dataMessage + " " + "Exception Message:'" +
                                                         ex.Message + "'");
      }

      /// <summary>
      /// Creates a valid command response object.
      /// </summary>
      
      private static CommandResponse CreateValidCommandResponse(CommandRequest commandRequest, string deviceResponse)
      {
         return new CommandResponse
         {
            IsValid = true,
            CommandType = commandRequest.CommandType,
            CommandRequestType = commandRequest.CommandRequestType,
            UnprocessedResponse = deviceResponse,
            SendDataToDevice = commandRequest.SendDataToDevice
         };
      }

      /// <summary>
      /// Disposes the indicator communications object.
      /// </summary>
      
      private void DisposeIndicatorCommunications()
      {
         // The field is not cleared, so a later request after dispose reaches the disposed object.
         if (m_indicatorCommunications != null)
         {
            m_indicatorCommunications.Dispose();
         }
      }

      /// <summary>
      /// Ensures a thread safe execution of an action with a timeout.
      /// </summary>
      
      private static void ExecuteCriticalSectionForDispose(Action action)
      {
         try
         {
            System.Threading.Monitor.Enter(m_lockDisposeIndicatorCommunications);
            action.Invoke();
         }
         finally
         {
            System.Threading.Monitor.Exit(m_lockDisposeIndicatorCommunications);
         }
      }

      /// <summary>
      /// Ensures a thread safe execution of an action with no timeout.
      /// </summary>
      
      private static void ExecuteCriticalSectionNoTimeout(Action action)
      {
         try
         {
            System.Threading.Monitor.Enter(m_lockIndicatorCommunications);
            action.Invoke();
         }
         finally
         {
            System.Threading.Monitor.Exit(m_lockIndicatorCommunications);
         }
      }
      
      /// <summary>
      /// Ensures a thread safe execution of a request with a timeout.
      /// </summary>
      
      private static CommandResponse ExecuteCriticalSectionWithTimeout(Func<CommandResponse> commandRequestFunc)
      {
         CommandResponse commandResponse;
         
         // Waits at most 2500 ms for another exchange to finish, then fails, rather than blocking
         // without limit like the no-timeout variant.
         if (System.Threading.Monitor.TryEnter(m_lockIndicatorCommunications, LOCK_TIMEOUT_MILLISECONDS))
         {
            try
            {
               commandResponse = commandRequestFunc.Invoke();
            }
            finally
            {
               System.Threading.Monitor.Exit(m_lockIndicatorCommunications);
            }
         }
         else
         {
            throw new Exception("Time out occurred while getting access to device communications.");
         }
         return commandResponse;
      }

      /// <summary>
      /// Gets the indicator communications object.
      /// </summary>
      
      private IIndicatorCommunications GetCommunications()
      {
         return m_indicatorCommunications;
      }

      /// <summary>
      /// Handles the reset endpoint monitor message.
      /// </summary>
      
      private void HandleResetEndpointMonitorMessage(RequestResetEndpointMonitorMessage obj)
      {
         // Holds the dispose lock while the port is recreated; new requests wait at the empty
         // dispose-lock entry in TryProcessRequestInCriticalSection until the reset completes.
         ExecuteCriticalSectionForDispose(() =>
            {
               ExecuteCriticalSectionNoTimeout(() =>
               {
                  DisposeIndicatorCommunications();
                  CreateCommunications();
               });
            }
         );
      }

      /// <summary>
      /// Opens the communications if not open.
      /// </summary>
      
      private static void OpenCommunications(IIndicatorCommunications indicatorCommunications)
      {
         // Opens the port lazily on each request; this recovers the port after a reset, because
         // the factory's new object may start closed.
         if (indicatorCommunications.IsOpen == false)
         {
            indicatorCommunications.Open();
         }

         // Checked again because Open may return without error and still leave the port closed.
         if (!indicatorCommunications.IsOpen)
         {
            throw new Exception(CANNOT_OPEN_ERROR);
         }
      }

      /// <summary>
      /// Processes a non terminated request.
      /// </summary>
      
      private CommandResponse ProcessNonTerminatedRequest(CommandRequest commandRequest)
      {
         // The fixed false argument and the request timeout go straight to the communications
         // call; the reply is taken without looking for a terminator.
         var deviceResponse = m_indicatorCommunications.GetNonTerminatedData(
            commandRequest.SendDataToDevice, CHARACTER_DELAY_MS, false, commandRequest.ResponseTimeout);

         return CreateValidCommandResponse(commandRequest, deviceResponse);
      }

      /// <summary>
      /// Processes a terminated request.
      /// </summary>
      
      private CommandResponse ProcessTerminatedRequest(CommandRequest commandRequest)
      {
         // The reply ends at a CR or CRLF terminator; the terminators are passed in that order.
         var deviceResponse = m_indicatorCommunications.GetTerminatedData(commandRequest.SendDataToDevice,
            CHARACTER_DELAY_MS, commandRequest.ResponseTimeout, m_terminators);

         return CreateValidCommandResponse(commandRequest, deviceResponse);
      }

      /// <summary>
      /// Subscribes to the reset monitor message.
      /// </summary>
      
      private void SubscribeToResetMonitorMessage()
      {
         m_messageSubscriptionToken =
            m_tinyMessengerHub.Subscribe<RequestResetEndpointMonitorMessage>(HandleResetEndpointMonitorMessage);
      }

      /// <summary>
      /// Try to process the request with no thread safe execution.
      /// </summary>
      
      private CommandResponse TryProcessRequest(CommandRequest commandRequest)
      {
         OpenCommunications(GetCommunications());

         CommandResponse commandResponse;
         switch (commandRequest.CommandRequestType)
         {
            case CommandRequestType.GetTerminatedCommand:
            case CommandRequestType.SetTerminatedCommand:
            case CommandRequestType.GetTerminatedData:
               commandResponse = ProcessTerminatedRequest(commandRequest);
               break;

            case CommandRequestType.GetNonTerminatedCommand:
            case CommandRequestType.GetNonTerminatedData:
               commandResponse = ProcessNonTerminatedRequest(commandRequest);
               break;

            // Rejects any request type that was never set or is not supported; ProcessRequest
            // turns this into an invalid response.
            default:
               throw new ArgumentOutOfRangeException("CommandRequestType", commandRequest.CommandRequestType,
                  "Received invalid CommandRequestType.");
         }
         return commandResponse;
      }

      /// <summary>
      /// Try to process the request in a thread safe manner.
      /// </summary>
      
      private CommandResponse TryProcessRequestInCriticalSection(CommandRequest commandRequest)
      {
         // Briefly takes and releases the dispose lock so a request cannot start while a dispose
         // or reset is running. The lock is not held during the exchange itself.
         ExecuteCriticalSectionForDispose(() => {});
         return ExecuteCriticalSectionWithTimeout(() => TryProcessRequest(commandRequest));
      }

      /// <summary>
      /// Unsubscribes to the reset monitor message.
      /// </summary>
      
      private void UnsubscribeToResetMonitorMessage()
      {
         // Makes a second Dispose call a no-op for the subscription.
         if (m_messageSubscriptionToken == null)
         {
            return;
         }

         m_tinyMessengerHub.Unsubscribe<RequestResetEndpointMonitorMessage>(m_messageSubscriptionToken);
         m_messageSubscriptionToken = null;
      }

      #endregion
   }
}
