/*
 * Sends device commands to the server on behalf of client code. Each public method builds a
 * CommandRequest, sets the CommandRequestType that fits the call, maps it through AutoMapper into
 * a ClientCommandRequest and posts it with the command request API client. The constructor also
 * subscribes to CommandMessage on the TinyMessenger hub, so each published CommandMessage is sent
 * as a GetTerminatedCommand request as well. Dispose ends that subscription. The two
 * string-returning methods await the response and hand back only ProcessedResponse; the rest pass
 * the CommandResponse task straight through.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Client.Services.Api;
using Core.IO;
using Core.Model;
using Core.Model.Messages;
using TinyMessenger;

namespace Client.IO
{
    public class CommandDispatcherProxy : ICommandDispatcher, IDisposable
    {
        /// <summary>
        /// Copies each CommandRequest onto a new ClientCommandRequest; every outgoing call goes
        /// through this mapping.
        /// </summary>
        private readonly IMapper m_mappingEngine;
        private readonly ICommandRequestApiClient m_commandRequestApiClient;
        
        /// <summary>
        /// Kept so Dispose can remove HandleCommandMessage from the hub; while it is held, the hub
        /// keeps calling this instance.
        /// </summary>
        private TinyMessageSubscriptionToken m_commandMessageSubscriptionToken;
        
        public CommandDispatcherProxy(
            ITinyMessengerHub tinyMessengerHub,
            IMapper mappingEngine,
            ICommandRequestApiClient commandRequestApiClient)
        {
            m_mappingEngine = mappingEngine;
            m_commandRequestApiClient = commandRequestApiClient;
            
            // Subscribing here means CommandMessage publications start producing requests as soon
            // as construction finishes.
            SubscribeToMessages(tinyMessengerHub);
        }

        public void Dispose()
        {
            m_commandMessageSubscriptionToken?.Dispose();
        }
        
        public Task<CommandResponse> EnqueueRequestAsync(CommandRequest commandRequest)
        {
            // Unlike the other methods, this sends the caller's CommandRequestType and values
            // unchanged.
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            return m_commandRequestApiClient.RequestAsync(clientCommandRequest);
        }
        
        public async Task<string> RequestCommandSetAsync(
            CommandType command,
            string setValue)
        {
            var commandRequest = CreateCommandRequest(command, setValue);
            // Same request type as RequestSetAsync; only the shape of the result differs.
            commandRequest.CommandRequestType = CommandRequestType.SetTerminatedCommand;
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            var response =
                await m_commandRequestApiClient.RequestAsync(clientCommandRequest)
                    .ConfigureAwait(false);
            // Only the processed text is returned, so IsValid and UserMessage from the response do
            // not reach the caller.
            return response.ProcessedResponse;
        }
        
        public async Task<string> RequestCommandValueAsync(CommandType command)
        {
            // setValue and data keep their empty-string defaults for a plain read.
            var commandRequest = CreateCommandRequest(command);
            commandRequest.CommandRequestType = CommandRequestType.GetTerminatedCommand;
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            var response =
                await m_commandRequestApiClient.RequestAsync(clientCommandRequest)
                    .ConfigureAwait(false);
            return response.ProcessedResponse;
        }
        
        /// <summary>
        /// Same as RequestValueAsync except for the GetNonTerminatedCommand type.
        /// </summary>
        public Task<CommandResponse> RequestNonTerminatedCommandAsync(CommandType command)
        {
            var commandRequest = CreateCommandRequest(command);
            commandRequest.CommandRequestType = CommandRequestType.GetNonTerminatedCommand;
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            return m_commandRequestApiClient.RequestAsync(clientCommandRequest);
        }
        
        /// <summary>
        /// Raw data is always sent under the NotImplemented command type, as in Core.
        /// </summary>
        public Task<CommandResponse> RequestNonTerminatedDataAsync(string data)
        {
            // data is passed by name so that setValue keeps its empty default.
            var commandRequest = CreateCommandRequest(CommandType.NotImplemented, data: data);
            commandRequest.CommandRequestType = CommandRequestType.GetNonTerminatedData;
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            return m_commandRequestApiClient.RequestAsync(clientCommandRequest);
        }

        public Task<CommandResponse> RequestSetAsync(CommandType command, string setValue)
        {
            var commandRequest = CreateCommandRequest(command, setValue);
            commandRequest.CommandRequestType = CommandRequestType.SetTerminatedCommand;
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            return m_commandRequestApiClient.RequestAsync(clientCommandRequest);
        }
        
        /// <summary>
        /// Differs from RequestNonTerminatedDataAsync only in the GetTerminatedData request type.
        /// </summary>
        public Task<CommandResponse> RequestTerminatedDataAsync(string data)
        {
            var commandRequest = CreateCommandRequest(CommandType.NotImplemented, data: data);
            commandRequest.CommandRequestType = CommandRequestType.GetTerminatedData;
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            return m_commandRequestApiClient.RequestAsync(clientCommandRequest);
        }
        
        /// <summary>
        /// Sends the same request as RequestCommandValueAsync but returns the whole
        /// CommandResponse.
        /// </summary>
        public Task<CommandResponse> RequestValueAsync(CommandType command)
        {
            var commandRequest = CreateCommandRequest(command);
            commandRequest.CommandRequestType = CommandRequestType.GetTerminatedCommand;
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            return m_commandRequestApiClient.RequestAsync(clientCommandRequest);
        }

        /// <summary>
        /// Map(source, destination) fills the fresh instance and returns it, so each call gets its
        /// own object.
        /// </summary>
        private ClientCommandRequest CreateClientCommandRequest(CommandRequest commandRequest)
        {
            var clientCommandRequest = new ClientCommandRequest();
            clientCommandRequest = m_mappingEngine.Map(commandRequest, clientCommandRequest);
            return clientCommandRequest;
        }

        /// <summary>
        /// Unused fields default to empty strings rather than null.
        /// </summary>
        private static CommandRequest CreateCommandRequest(
            CommandType command,
            string setValue = "",
            string data = "")
        {
            return new CommandRequest
            {
                CommandType = command,
                SetValue = setValue,
                Data = data
            };
        }

        /// <summary>
        /// Called by the hub for every CommandMessage; only message.Command is used, sent as a
        /// GetTerminatedCommand read.
        /// </summary>
        private void HandleCommandMessage(CommandMessage message)
        {
            var commandRequest = CreateCommandRequest(message.Command);
            commandRequest.CommandRequestType = CommandRequestType.GetTerminatedCommand;
            var clientCommandRequest = CreateClientCommandRequest(commandRequest);
            // The returned task is not awaited, so the response is dropped and the handler returns
            // before the request finishes.
            m_commandRequestApiClient.RequestAsync(clientCommandRequest);
        }
    
        private void SubscribeToMessages(ITinyMessengerHub tinyMessengerHub)
        {
            m_commandMessageSubscriptionToken =
                tinyMessengerHub.Subscribe<CommandMessage>(HandleCommandMessage);
        }
    }
}
