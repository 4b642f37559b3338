using System.Threading.Tasks;
using Core.Common;
using Core.Model;

namespace Core.IO
{
   /// <summary>
   /// Decorator over a dispatcher. StreamFrame requests through EnqueueRequestAsync are answered
   /// from the stream observer instead of being sent to the scale; all other calls are passed
   /// through unchanged.
   /// </summary>
   public class StreamFrameRequestInterceptor : ICommandDispatcher
   {
      #region FIELDS

      private readonly ICommandDispatcher m_commandDispatcher;

      private readonly IObserver<StreamFrameData> m_streamFrameDataObserver;

      #endregion

      #region CONSTRUCTORS

      public StreamFrameRequestInterceptor(IObserver<StreamFrameData> streamFrameDataObserver,
         ICommandDispatcher commandDispatcher)
      {
         m_streamFrameDataObserver = streamFrameDataObserver;
         m_commandDispatcher = commandDispatcher;
      }

      #endregion

      #region ICommandDispatcher Members

      public Task<CommandResponse> EnqueueRequestAsync(CommandRequest commandRequest)
      {
         // Only this entry point is intercepted; a StreamFrame requested through RequestValueAsync
         // or the other request methods still goes to the scale.
         if (commandRequest.CommandType.Equals(CommandType.StreamFrame))
         {
            // TakeNext runs synchronously on the calling thread before the completed task is
            // returned, so this call can block the caller.
            return Task.FromResult(m_streamFrameDataObserver.TakeNext().CommandResponse);
         }
         
         return m_commandDispatcher.EnqueueRequestAsync(commandRequest);
      }

      /// <summary>
      /// Start setting a command with a set value.
      /// </summary>

      public Task<string> RequestCommandSetAsync(CommandType command, string setValue)
      {
         return m_commandDispatcher.RequestCommandSetAsync(command, setValue);
      }

      /// <summary>
      /// Sends a command request and returns the processed response.
      /// </summary>

      public Task<string> RequestCommandValueAsync(CommandType command)
      {
         return m_commandDispatcher.RequestCommandValueAsync(command);
      }

      /// <summary>
      /// Sends a non-terminated command and returns a <see cref="CommandResponse" /> when completed.
      /// </summary>

      public Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command)
      {
         return m_commandDispatcher.RequestNonTerminatedCommandAsync(command);
      }

      /// <summary>
      /// Sends a non-terminated data request and returns a <see cref="CommandResponse" /> when completed.
      /// </summary>

      public Task<CommandResponse> RequestNonTerminatedDataAsync(string data)
      {
         return m_commandDispatcher.RequestNonTerminatedDataAsync(data);
      }

      /// <summary>
      /// Requests that a terminated command be set and returns a <see cref="CommandResponse" /> when completed.
      /// </summary>

      public Task<CommandResponse> RequestSetAsync(CommandType command, string setValue)
      {
         return m_commandDispatcher.RequestSetAsync(command, setValue);
      }

      /// <summary>
      /// Requests a terminated command and returns a <see cref="CommandResponse" /> when completed.
      /// </summary>
      public Task<CommandResponse> RequestTerminatedDataAsync(string data)
      {
         return m_commandDispatcher.RequestTerminatedDataAsync(data);
      }

      /// <summary>
      /// Sends a command request and returns a valid <see cref="CommandResponse" /> response.
      /// </summary>
      public Task<CommandResponse> RequestValueAsync(CommandType command)
      {
         return m_commandDispatcher.RequestValueAsync(command);
      }

      /// <summary>
      /// Only the observer is disposed; the wrapped dispatcher is left to whoever owns it.
      /// </summary>
      public void Dispose()
      {
         if (m_streamFrameDataObserver != null)
         {
            m_streamFrameDataObserver.Dispose();
         }
      }

      #endregion
   }
}
