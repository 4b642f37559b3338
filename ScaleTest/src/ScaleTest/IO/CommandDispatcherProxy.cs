/*
 * Implements the command dispatcher by forwarding each request to a command request API client.
 * Each public method builds a CommandRequest from a command type, an optional set value or data,
 * and a CommandRequestType. It then maps that request with AutoMapper to a ClientCommandRequest
 * and sends it. Two methods await the reply and return only its processed text; the rest hand back
 * the client's task. CommandMessage messages from the hub take the same path as a
 * GetTerminatedCommand request.
 */
namespace ScaleTest.IO
{
    using System ;
    using System.Threading.Tasks ;
    using AutoMapper ;
    using Core.IO ;
    using Core.Model ;
    using Core.Model.Messages ;
    using Services.Api ;
    using TinyMessenger ;

    public class CommandDispatcherProxy : ICommandDispatcher , IDisposable
    {
        private readonly ICommandRequestApiClient m_commandRequestApiClient ;
        private readonly IMapper m_mappingEngine ;
        /// <summary>
        /// Set in the constructor; Dispose ends this subscription so the hub stops calling
        /// HandleCommandMessage.
        /// </summary>
        private TinyMessageSubscriptionToken m_commandMessageSubscriptionToken ;

        public CommandDispatcherProxy ( ITinyMessengerHub tinyMessengerHub ,
                                        IMapper mappingEngine ,
                                        ICommandRequestApiClient commandRequestApiClient )
        {
            m_mappingEngine = mappingEngine ;
            m_commandRequestApiClient = commandRequestApiClient ;
            SubscribeToMessages ( tinyMessengerHub ) ;
        }

        public void Dispose ( )
        {
            m_commandMessageSubscriptionToken?.Dispose ( ) ;
        }

        /// <summary>
        /// Sends the caller's request as given, with whatever CommandRequestType it already
        /// carries.
        /// </summary>
        public Task < CommandResponse > EnqueueRequestAsync ( CommandRequest commandRequest )
        {
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( commandRequest ) ;
            return m_commandRequestApiClient.RequestAsync ( clientRequest ) ;
        }

        /// <summary>
        /// Builds the same request as RequestSetAsync, but awaits it and returns only
        /// ProcessedResponse, dropping the response type and validity.
        /// </summary>
        public async Task < string > RequestCommandSetAsync ( CommandType command , string setValue )
        {
            CommandRequest request = CreateCommandRequest ( command , setValue ) ;
            request.CommandRequestType = CommandRequestType.SetTerminatedCommand ;
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( request ) ;
            // ConfigureAwait(false) lets the continuation that reads ProcessedResponse run without
            // returning to the caller's synchronization context.
            CommandResponse response = await m_commandRequestApiClient.RequestAsync ( clientRequest ).ConfigureAwait ( false ) ;
            return response.ProcessedResponse ;
        }

        /// <summary>
        /// Counterpart of RequestValueAsync that unwraps ProcessedResponse from the reply.
        /// </summary>
        public async Task < string > RequestCommandValueAsync ( CommandType command )
        {
            CommandRequest request = CreateCommandRequest ( command ) ;
            request.CommandRequestType = CommandRequestType.GetTerminatedCommand ;
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( request ) ;
            CommandResponse response = await m_commandRequestApiClient.RequestAsync ( clientRequest ).ConfigureAwait ( false ) ;
            return response.ProcessedResponse ;
        }

        public Task < CommandResponse > RequestNonTerminatedCommandAsync ( CommandType command )
        {
            CommandRequest request = CreateCommandRequest ( command ) ;
            request.CommandRequestType = CommandRequestType.GetNonTerminatedCommand ;
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( request ) ;
            return m_commandRequestApiClient.RequestAsync ( clientRequest ) ;
        }

        public Task < CommandResponse > RequestNonTerminatedDataAsync ( string data )
        {
            // Raw data requests carry CommandType.NotImplemented, with the payload in Data rather
            // than in a command type of its own.
            CommandRequest request = CreateCommandRequest ( CommandType.NotImplemented , data : data ) ;
            request.CommandRequestType = CommandRequestType.GetNonTerminatedData ;
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( request ) ;
            return m_commandRequestApiClient.RequestAsync ( clientRequest ) ;
        }

        public Task < CommandResponse > RequestSetAsync ( CommandType command , string setValue )
        {
            CommandRequest request = CreateCommandRequest ( command , setValue ) ;
            request.CommandRequestType = CommandRequestType.SetTerminatedCommand ;
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( request ) ;
            return m_commandRequestApiClient.RequestAsync ( clientRequest ) ;
        }

        public Task < CommandResponse > RequestTerminatedDataAsync ( string data )
        {
            CommandRequest request = CreateCommandRequest ( CommandType.NotImplemented , data : data ) ;
            request.CommandRequestType = CommandRequestType.GetTerminatedData ;
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( request ) ;
            return m_commandRequestApiClient.RequestAsync ( clientRequest ) ;
        }

        public Task < CommandResponse > RequestValueAsync ( CommandType command )
        {
            CommandRequest request = CreateCommandRequest ( command ) ;
            request.CommandRequestType = CommandRequestType.GetTerminatedCommand ;
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( request ) ;
            return m_commandRequestApiClient.RequestAsync ( clientRequest ) ;
        }

        private ClientCommandRequest CreateClientCommandRequest ( CommandRequest commandRequest )
        {
            ClientCommandRequest clientCommandRequest = new ClientCommandRequest ( ) ;
            // This Map overload copies the members of the source onto the given
            // ClientCommandRequest and returns the mapped object.
            clientCommandRequest = m_mappingEngine.Map ( commandRequest , clientCommandRequest ) ;
            return clientCommandRequest ;
        }

        /// <summary>
        /// The empty-string defaults keep SetValue and Data non-null when a request does not use
        /// them; a plain get, for example, leaves both empty.
        /// </summary>
        private static CommandRequest CreateCommandRequest ( CommandType command , string setValue = "" , string data = "" )
        {
            return new CommandRequest { CommandType = command , SetValue = setValue , Data = data } ;
        }

        private void HandleCommandMessage ( CommandMessage message )
        {
            CommandRequest request = CreateCommandRequest ( message.Command ) ;
            request.CommandRequestType = CommandRequestType.GetTerminatedCommand ;
            ClientCommandRequest clientRequest = CreateClientCommandRequest ( request ) ;
            // The task is neither awaited nor stored, so the handler returns at once and the reply
            // is not read here.
            m_commandRequestApiClient.RequestAsync ( clientRequest ) ;
        }

        private void SubscribeToMessages ( ITinyMessengerHub tinyMessengerHub )
        {
            m_commandMessageSubscriptionToken =
                tinyMessengerHub.Subscribe < CommandMessage > ( HandleCommandMessage ) ;
        }
    }
}
