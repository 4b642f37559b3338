using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Core.Common;
using Core.Model;
using Core.Model.Messages;
using log4net;
using TinyMessenger;

namespace Core.IO
{
   /// <summary>
   /// Funnels every request to the scale through one bounded queue so only one command is on the
   /// serial link at a time. Each caller waits on its request's own one-slot response collection,
   /// which the dispatch loop fills.
   /// </summary>
   public class CommandDispatcher : ICommandDispatcher
   {
      #region CONSTANTS

      /// <summary>
      /// The maximum amount of commands allowed in the command request queue.
      /// </summary>
      
      private const int MAX_COMMAND_QUEUE_CAPACITY = 20;
      
      /// <summary>
      /// The maximum amount of duplicate commands allowed in the command request queue.
      /// </summary>

      private const int MAX_DUPLICATE_COMMAND_IN_QUEUE = 3;

      #endregion

      #region FIELDS

      /// <summary>
      /// Command dispatch action. Command requests are pulled from the queue and sent to the endpoint.
      /// </summary>
      
      private readonly IActionRepeater m_commandDispatchAction;

      /// <summary>
      /// Command request queue.
      /// </summary>
      
      private readonly IBlockingCollectionAdapter<CommandRequest> m_commandRequests;

      /// <summary>
      /// Logger object.
      /// </summary>
      
      private readonly ILog m_logger;

      /// <summary>
      /// Command endpoint.
      /// </summary>
      
      private readonly IEndpoint m_endpoint;

      /// <summary>
      /// Message subscription token.
      /// </summary>

      private TinyMessageSubscriptionToken m_commandMessageSubscriptionToken;

      /// <summary>
      /// Stopwatch object used for command response timing.
      /// </summary>

      private readonly Stopwatch m_stopwatch;

      /// <summary>
      /// Elapsed previous command response time.
      /// </summary>

      private TimeSpan m_previousTime;

      #endregion

      #region public METHODS

      /// <summary>
      /// Constructor.
      /// </summary>
      
      public CommandDispatcher(ILog logger, ITinyMessengerHub tinyMessengerHub, IEndpoint endpoint, 
         IActionRepeater actionRepeater, ICollectionFactory collectionFactory)
      {
         m_logger = logger;
         m_endpoint = endpoint;
         // Capacity 20 bounds the queue; once full, adding is expected to block the calling task
         // until the dispatch loop takes a request.
         m_commandRequests = collectionFactory.CreateBlockingCollection<CommandRequest>(MAX_COMMAND_QUEUE_CAPACITY);
         // The repeater is started before the hub subscription, so a command message that arrives
         // straight after construction already has a consumer.
         m_commandDispatchAction = InitializeActionRepeater(actionRepeater);
         m_commandDispatchAction.Start();
         SubscribeToMessages(tinyMessengerHub);
         // The stopwatch and previous time are set last, after dispatching has started;
         // DispatchNextRequest only refreshes the previous time and does not read it.
         m_stopwatch = Stopwatch.StartNew();
         m_previousTime = m_stopwatch.Elapsed;
      }

      /// <summary>
      /// Returns only the processed response text, so a caller cannot tell a valid reply from an
      /// error reply here; use RequestSetAsync to get IsValid and UserMessage.
      /// </summary>
      public Task<string> RequestCommandSetAsync(CommandType command, string setValue)
      {
         GetManagedThreadId();

         // The task blocks on Take until the dispatch loop answers, so each pending request holds
         // a thread-pool thread for the whole round trip.
         return Task.Factory.StartNew(() =>
         {
            var commandRequest = CreateCommandRequest(command, setValue);
            commandRequest.CommandRequestType = CommandRequestType.SetTerminatedCommand;
            QueueCommandRequest(commandRequest);
            // If QueueCommandRequest throws because three requests of this command type are
            // already queued, the task faults with InvalidOperationException instead of returning
            // a response.
            return commandRequest.CommandResponse.Take().ProcessedResponse;
         });
      }

      public Task<string> RequestCommandValueAsync(CommandType command)
      {
         GetManagedThreadId();

         return Task.Factory.StartNew(() => { return GetTerminatedCommandResponse(command).ProcessedResponse; });
      }

      public Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command)
      {
         GetManagedThreadId();

         return Task.Factory.StartNew(() =>
         {
            var commandRequest = CreateCommandRequest(command);
            commandRequest.CommandRequestType = CommandRequestType.GetNonTerminatedCommand;
            QueueCommandRequest(commandRequest);
            return commandRequest.CommandResponse.Take();
         });
      }

      public Task<CommandResponse> RequestTerminatedDataAsync(string data)
      {
         GetManagedThreadId();

         return Task.Factory.StartNew(() =>
         {
            // Raw data requests all share CommandType.NotImplemented, so at most three raw data
            // requests of any kind can be queued at once.
            var commandRequest = CreateCommandRequest(CommandType.NotImplemented, "", data);
            commandRequest.CommandRequestType = CommandRequestType.GetTerminatedData;
            QueueCommandRequest(commandRequest);
            return commandRequest.CommandResponse.Take();
         });
      }

      public Task<CommandResponse> RequestSetAsync(CommandType command, string setValue)
      {
         GetManagedThreadId();

         return Task.Factory.StartNew(() =>
         {
            var commandRequest = CreateCommandRequest(command, setValue);
            commandRequest.CommandRequestType = CommandRequestType.SetTerminatedCommand;
            QueueCommandRequest(commandRequest);
            return commandRequest.CommandResponse.Take();
         });
      }

      public Task<CommandResponse> RequestValueAsync(CommandType command)
      {
         GetManagedThreadId();

         return Task.Factory.StartNew(() => { return GetTerminatedCommandResponse(command); });
      }

      public Task<CommandResponse> RequestNonTerminatedDataAsync(string data)
      {
         GetManagedThreadId();

         return Task.Factory.StartNew(() =>
         {
            var commandRequest = CreateCommandRequest(CommandType.NotImplemented, "", data);
            commandRequest.CommandRequestType = CommandRequestType.GetNonTerminatedData;
            QueueCommandRequest(commandRequest);
            return commandRequest.CommandResponse.Take();
         });
      }

      public void Dispose()
      {
         DisposeObject(m_commandMessageSubscriptionToken);
         DisposeObject(m_commandDispatchAction);
      }

      /// <summary>
      /// Unlike the other request methods, this one turns an enqueue failure into an invalid
      /// response and never faults the task. The null check runs before the task starts, so a null
      /// request throws to the caller straight away.
      /// </summary>
      public Task<CommandResponse> EnqueueRequestAsync(CommandRequest commandRequest)
      {
         if (commandRequest == null)
         {
            throw new ArgumentNullException("commandRequest");
         }

         return Task.Factory.StartNew(() =>
         {
            try
            {
               QueueCommandRequest(commandRequest);
               return commandRequest.CommandResponse.Take();
            }
            catch (Exception ex)
            {
               Trace.WriteLine(ex);
               return commandRequest.CreateInvalidResponse(ex.Message);
            }
         });
      }

      /// <summary>
      /// Dispatches the next command in the queue.
      /// </summary>
      
      public void DispatchNextRequest()
      {
         // Starts with a placeholder so the catch block has an object to use. If Take itself
         // throws, the error response goes into this placeholder's own collection, which no caller
         // is waiting on.
         var commandRequest = new CommandRequest();
         try
         {
            // Blocks until a request is queued; the repeater calls this method again each time, so
            // requests are handled strictly one after another.
            commandRequest = m_commandRequests.Take();
            var stopwatch = Stopwatch.StartNew();
            var commandResponse = m_endpoint.ProcessRequest(commandRequest);
            // The one-slot response collection wakes exactly one waiting caller; a second Add for
            // the same request would block.
            commandRequest.CommandResponse.Add(commandResponse);
            var commandResponseInfo = commandRequest.CommandType;
            m_previousTime = m_stopwatch.Elapsed;
         }
         catch (Exception ex)
         {
            m_logger.Error(ex);
            // Any exception from the endpoint is still answered, so the waiting caller is released
            // rather than left blocked on Take.
            commandRequest?.CommandResponse.Add(new CommandResponse {UserMessage = ex.Message});
         }
      }

      #endregion

      #region private METHODS

      /// <summary>
      /// Create command request object.
      /// </summary>
      
      private static CommandRequest CreateCommandRequest(CommandType commandType, string setValue = "",
         string data = "")
      {
         return new CommandRequest
         {
            CommandType = commandType,
            SetValue = setValue,
            Data = data
         };
      }

      /// <summary>
      /// Disposes an object by calling it's dispose function if it exists, then sets
      /// the object to null.
      /// </summary>
      
      private static void DisposeObject<TDispose>(TDispose disposeObject) where TDispose : IDisposable
      {
         if (disposeObject != null)
         {
            disposeObject.Dispose();
         }

         disposeObject = default(TDispose);
      }

      /// <summary>
      /// Gets the managed thread id.
      /// </summary>
      
      private static int GetManagedThreadId()
      {
         return System.Threading.Thread.CurrentThread.ManagedThreadId;
      }

      /// <summary>
      /// Gets the terminated command response.
      /// </summary>
      
      private CommandResponse GetTerminatedCommandResponse(CommandType command)
      {
         var commandRequest = CreateCommandRequest(command);
         commandRequest.CommandRequestType = CommandRequestType.GetTerminatedCommand;
         QueueCommandRequest(commandRequest);
         return commandRequest.CommandResponse.Take();
      }

      /// <summary>
      /// Message handler for a command message to use with the observer pattern.
      /// </summary>
      
      private void HandleCommandMessage(CommandMessage message)
      {
         // Command messages from the hub are fire-and-forget: nothing waits on the response. If
         // the duplicate limit is hit, the exception is thrown inside the hub's publish call.
         var commandRequest = CreateCommandRequest(message.Command);
         commandRequest.CommandRequestType = CommandRequestType.GetTerminatedCommand;
         QueueCommandRequest(commandRequest);
      }

      /// <summary>
      /// Initializes the action repeater.
      /// </summary>
      
      private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
      {
         // The repeater is given this method and the value 60; what that value controls is set by
         // the repeater.
         actionRepeater.Initialize(DispatchNextRequest, 60);
         return actionRepeater;
      }

      /// <summary>
      /// Places a command request on the queue, but if the command request
      /// results in more duplicate commands than the maximum
      /// allowed duplicates, the operation cancels and throws an exception.
      /// </summary>
      
      private void QueueCommandRequest(CommandRequest commandRequest)
      {
         // Counts requests of the same command type already waiting, so the limit is at most three
         // of one type. For example, a fourth queued status poll is rejected while other types can
         // still go in.
         if (m_commandRequests.Count(x => x.CommandType.Equals(commandRequest.CommandType)) <
             MAX_DUPLICATE_COMMAND_IN_QUEUE)
         {
            m_commandRequests.Add(commandRequest);
         }
         else
         {
            throw new InvalidOperationException(
               string.Format("Unable to enqueue command request '{0}'. ", commandRequest.CommandType) +
               "The queue is full.");
         }
      }

      /// <summary>
      /// Subscribes to the command message using the observer pattern.
      /// </summary>
      
      private void SubscribeToMessages(ITinyMessengerHub tinyMessengerHub)
      {
         m_commandMessageSubscriptionToken = tinyMessengerHub.Subscribe<CommandMessage>(HandleCommandMessage);
      }

      #endregion
   }
}
