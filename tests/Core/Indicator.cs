/*
 * Starts a simulated indicator device and connects Core's communication pipeline to it over local
 * TCP, with the connection settings stored in a new temp folder for each instance. Static helpers
 * build the repeaters and observers that tests use to assemble Core services by hand. Disposing
 * closes the adapter and then the device.
 */
using System;
using System.IO;
using System.Threading;
using Core.Common;
using Core.Communications;
using Core.IO;
using Core.IO.Drivers.ClsIM;
using Core.Settings;
using EVTADOR.Common;
using log4net;
using TinyMessenger;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// The stand-in indicator and Core's command pipeline joined to it as a program joins them:
    /// saved TCP settings -> CommunicationsFactory -> IndicatorCommunicationsAdapter -> Endpoint
    /// (ClsImDriver, CommandResponseEvaluator) -> CommandDispatcher.
    /// </summary>
    public sealed class Indicator : IDisposable
    {
        /// <summary>
        /// One logger passed to every Core part the tests build.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger(typeof(Indicator));

        static Indicator()
        {
            // Core's repeaters and dispatcher requests each hold a pool thread while they wait.
            ThreadPool.SetMinThreads(64, 64);
        }

        public Indicator() : this(null)
        {
        }

        /// <summary>
        /// A null port connects to the device's own port; any other value points the settings
        /// elsewhere.
        /// </summary>
        public Indicator(int? port)
        {
            Device = new IndicatorDevice.IndicatorDevice();
            // A GUID-named folder keeps each instance's settings file apart from the others.
            SettingsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "comms.xml");
            Settings = new CommunicationsSettings(new XmlSettings("Tests", SettingsFile), "127.0.0.1", port ?? Device.Port);
            // The adapter and the dispatcher share the one Hub.
            Adapter = new IndicatorCommunicationsAdapter(Log, new CommunicationsFactory(Log, Settings), Hub);
            Dispatcher = new CommandDispatcher(Log, Hub, new Endpoint(Adapter, Driver, new CommandResponseEvaluator()),
                Repeater(), new CollectionFactory());
        }

        public IndicatorDevice.IndicatorDevice Device { get; }
        public string SettingsFile { get; }
        public CommunicationsSettings Settings { get; }
        public TinyMessengerHub Hub { get; } = new TinyMessengerHub();
        /// <summary>
        /// Property initializers run before the constructor body, so Driver and Hub are already set
        /// when the constructor uses them.
        /// </summary>
        public ClsImDriver Driver { get; } = new ClsImDriver(new ClsImEdpCommands());
        public IndicatorCommunicationsAdapter Adapter { get; }
        public CommandDispatcher Dispatcher { get; }

        public static ActionRepeater Repeater() => new ActionRepeater(new DateTimeAdapter(), new TaskDelayAdapter());

        public static Observer<T> ObserverOf<T>(Observable<T> observable) => new Observer<T>(observable, new CollectionFactory());

        public void Dispose()
        {
            // The adapter's connection is closed before the device stops.
            Adapter.Dispose();
            Device.Dispose();
        }
    }

    /// <summary>
    /// Tests in this collection never run in parallel with one another.
    /// </summary>
    [CollectionDefinition("Indicator", DisableParallelization = true)]
    public class IndicatorCollection
    {
    }
}
