using System;
using System.IO;
using System.Threading;
using ApiService;
using Client;
using CommonServiceLocator;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// The service stand-in on a loopback port and the client's real container pointed at it, as a
    /// user's settings point it: apiAddress, and the folder of the client's own settings file. The
    /// container is built once per process and keeps the address it was built with, so every test
    /// that builds it is in this collection.
    /// </summary>
    public sealed class ClientFixture : IDisposable
    {
        public ClientFixture()
        {
            // The client's repeaters and blocking API calls each hold a pool thread.
            ThreadPool.SetMinThreads(64, 64);
            Host = new ApiServiceHost(0).Start();
            ConfigFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);
            // Client.Properties.Settings is internal to the client: its indexer is reached by name.
            var settings = typeof(Bootstrapper).Assembly.GetType("Client.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("Item", new[] { typeof(string) }).SetValue(settings, Host.Address, new object[] { "apiAddress" });
            Locator = Bootstrapper.Initialize();
        }

        public ApiServiceHost Host { get; private set; }

        public string ConfigFolder { get; }

        public IServiceLocator Locator { get; }

        /// <summary>The first value that meets the condition, from a new observer of the container's observable.</summary>
        public T Take<T>(Func<T, bool> isWanted)
        {
            var observer = Locator.GetInstance<global::Core.Common.IObserver<T>>();
            observer.Initialize(1);
            try
            {
                var deadline = DateTime.Now.AddSeconds(10);
                while (DateTime.Now < deadline)
                {
                    var value = observer.TakeNext();
                    if (isWanted(value))
                    {
                        return value;
                    }
                }

                throw new TimeoutException($"No {typeof(T).Name} as wanted arrived.");
            }
            finally
            {
                observer.Dispose();
            }
        }

        public static void Until(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "The condition was not met in time.");
                Thread.Sleep(20);
            }
        }

        /// <summary>Stops the service, runs the action, and starts a fresh service on the same port.</summary>
        public void WhileServiceDown(Action action)
        {
            var port = Host.Port;
            Host.Dispose();
            try
            {
                action();
            }
            finally
            {
                Host = new ApiServiceHost(port).Start();
            }
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }

    [CollectionDefinition("Client")]
    public class ClientCollection : ICollectionFixture<ClientFixture>
    {
    }
}
