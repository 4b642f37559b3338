// Stand-in for the HTTP/JSON service at apiAddress (http://localhost:9015/) that the client and the scale
// test talk to; the real service commands the scale and is not in this code base. A small web server on
// 127.0.0.1 answering the api/v1 routes that their *ApiClient classes call, from in-memory state that the
// calls change: commands run through Core's Endpoint, ClsImDriver and CommandResponseEvaluator against the
// in-memory Indicator. JSON is Newtonsoft's default (PascalCase, enums as numbers, tuples as Item1/Item2).
// Run it with `dotnet run --project stubs/ApiService [port]`; tests start it with new ApiServiceHost(0).Start().
namespace ApiService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    using Core.Common;
    using Core.Communications;
    using Core.IO;
    using Core.IO.Drivers.ClsIM;
    using Core.Model;
    using Core.Model.Settings;

    using Newtonsoft.Json;

    public sealed class ApiServiceHost : IDisposable
    {
        /// <summary>The port of the client's default apiAddress.</summary>
        public const int DEFAULT_PORT = 9015;

        private const string ROUTE_PREFIX = "api/v1/";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly IEndpoint m_endpoint;
        private readonly IDictionary<string, Action<HttpListenerContext>> m_routes;

        /// <summary>Port 0 picks a free loopback port.</summary>
        public ApiServiceHost(int port)
        {
            Port = port == 0 ? GetFreePort() : port;
            m_endpoint = new Endpoint(Indicator, new ClsImDriver(new ClsImEdpCommands()), new CommandResponseEvaluator());
            var serviceSettings = Constants.SERVICE_SETTINGS_CONTROLLER_ROUTE + "/";
            m_routes = new Dictionary<string, Action<HttpListenerContext>>(StringComparer.OrdinalIgnoreCase)
            {
                ["GET " + Constants.INDICATOR_DATA_CONTROLLER_ROUTE] = x => Write(x, Indicator.GetIndicatorData()),
                ["GET " + Constants.SNAPSHOT_CONTROLLER_ROUTE] = x => Write(x, Indicator.GetSnapshot()),
                ["POST " + Constants.COMMAND_REQUEST_CONTROLLER_ROUTE] = x => Write(x, Request(Read<ClientCommandRequest>(x))),
                ["POST " + Constants.PRINT_TICKET_CONTROLLER_ROUTE] = PrintTicket,
                ["POST " + Constants.REFRESH_INDICATOR_DATA_CONTROLLER_ROUTE] = x => { },
                ["POST " + Constants.RESET_INDICATOR_CONTROLLER_ROUTE] = x => Indicator.IsConnected =
                    ScaleCommunicationsSettings.CommMethod == CommunicationMethods.TCPIP
                    || ScaleCommunicationsSettings.CommPort != Constants.DISCONNECT_SERIAL_COMM_PORT,
                ["GET " + Constants.SCALE_COMMUNICATIONS_SETTINGS_CONTROLLER_ROUTE] = x => Write(x, ScaleCommunicationsSettings),
                ["POST " + Constants.SCALE_COMMUNICATIONS_SETTINGS_CONTROLLER_ROUTE] = x =>
                    ScaleCommunicationsSettings = Read<CommunicationSettingsData>(x),
                ["GET " + Constants.SERIAL_PORTS_CONTROLLER_ROUTE] = x =>
                    Write(x, new[] { Constants.DISCONNECT_SERIAL_COMM_PORT }.Concat(SerialPort.GetPortNames())),
                ["GET " + serviceSettings + Constants.GET_CURRENT_USER_MODE_ROUTE] = x => Write(x, ("", GetCurrentUserMode())),
                ["GET " + serviceSettings + Constants.GET_USER_MODE_IDS_ROUTE] = x =>
                    Write(x, ServiceSettings.UserModes.Select(mode => mode.Id)),
                ["POST " + serviceSettings + Constants.SAVE_USER_MODE_ROUTE] = x => Write(x, SaveUserMode(Read<ServiceUserModeSettings>(x))),
                ["POST " + serviceSettings + Constants.SAVE_USER_MODE_ID_ROUTE] = x =>
                {
                    ServiceSettings.CurrentUserModeId = Read<string>(x);
                    Write(x, "");
                }
            };
        }

        public int Port { get; }

        public string Address => $"http://127.0.0.1:{Port}/";

        public Indicator Indicator { get; } = new Indicator();

        public CommunicationSettingsData ScaleCommunicationsSettings { get; set; } = new CommunicationSettingsData
        {
            CommMethod = CommunicationMethods.Serial,
            CommPort = "COM1",
            BaudRate = 9600,
            DataBits = 8,
            Parity = Parity.None,
            StopBits = StopBits.One,
            IpAddress = "127.0.0.1",
            TcpPort = 10001
        };

        public ServiceSettingsData ServiceSettings { get; } = new ServiceSettingsData();

        /// <summary>The snapshot of each ticket printed.</summary>
        public IList<ClsmSnapshot> PrintedTickets { get; } = new List<ClsmSnapshot>();

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : DEFAULT_PORT;
            using (var host = new ApiServiceHost(port).Start())
            {
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                Console.WriteLine($"ApiService stand-in listening on {host.Address}{ROUTE_PREFIX}; Ctrl+C stops it.");
                stop.Wait();
            }
        }

        public ApiServiceHost Start()
        {
            m_listener.Prefixes.Add(Address);
            // The client's apiAddress names localhost, and the listener answers only the host names
            // of its prefixes; localhost is a loopback address too.
            m_listener.Prefixes.Add($"http://localhost:{Port}/");
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            return this;
        }

        public void Dispose()
        {
            m_listener.Close();
            m_endpoint.Dispose();
        }

        private static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static T Read<T>(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        private static void Write(HttpListenerContext context, object value)
        {
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private ServiceUserModeSettings GetCurrentUserMode()
        {
            var id = ServiceSettings.CurrentUserModeId;
            return ServiceSettings.UserModes.FirstOrDefault(x => x.Id == id) ?? new ServiceUserModeSettings { Id = id };
        }

        private void PrintTicket(HttpListenerContext context)
        {
            var snapshot = Indicator.GetSnapshot();
            if (!snapshot.IsPrintable())
            {
                context.Response.StatusCode = (int) HttpStatusCode.Conflict;
                context.Response.StatusDescription = "The weight is not printable.";
                return;
            }

            PrintedTickets.Add(snapshot);
        }

        /// <summary>
        /// Runs the request through Core's pipeline; a command the driver does not know becomes an
        /// invalid response, as Core's CommandDispatcher makes it.
        /// </summary>
        private CommandResponse Request(ClientCommandRequest clientCommandRequest)
        {
            var commandRequest = new CommandRequest
            {
                CommandRequestType = clientCommandRequest.CommandRequestType,
                CommandType = clientCommandRequest.CommandType,
                Data = clientCommandRequest.Data ?? string.Empty,
                SetValue = clientCommandRequest.SetValue ?? string.Empty,
                ResponseTimeout = clientCommandRequest.ResponseTimeout
            };
            try
            {
                return m_endpoint.ProcessRequest(commandRequest);
            }
            catch (Exception exception)
            {
                return commandRequest.CreateInvalidResponse(exception.Message);
            }
        }

        private string SaveUserMode(ServiceUserModeSettings serviceUserModeSettings)
        {
            ServiceSettings.UserModes.RemoveAll(x => x.Id == serviceUserModeSettings.Id);
            ServiceSettings.UserModes.Add(serviceUserModeSettings);
            return "";
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                // A reply that fails, as when the client leaves or the host stops meanwhile,
                // ends that reply only.
                try
                {
                    try
                    {
                        var path = context.Request.Url.AbsolutePath.Trim('/');
                        var key = path.StartsWith(ROUTE_PREFIX, StringComparison.OrdinalIgnoreCase)
                            ? context.Request.HttpMethod + " " + path.Substring(ROUTE_PREFIX.Length)
                            : string.Empty;
                        if (m_routes.TryGetValue(key, out var route))
                        {
                            route(context);
                        }
                        else
                        {
                            context.Response.StatusCode = (int) HttpStatusCode.NotFound;
                        }
                    }
                    catch (Exception exception)
                    {
                        Console.Error.WriteLine(exception);
                        context.Response.StatusCode = (int) HttpStatusCode.InternalServerError;
                    }
                    finally
                    {
                        // A body left unread would be taken for the next request on the same connection.
                        context.Request.InputStream.CopyTo(Stream.Null);
                        context.Response.Close();
                    }
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                }
            }
        }
    }
}
