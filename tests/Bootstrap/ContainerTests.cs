/*
 * Builds Unity containers with the interception, build-tracking and log-creation extensions and
 * checks two results. A class that takes an ILog gets a logger named after its full type name. An
 * interface registration marked for interception with the Log4Net info behaviour hands back a
 * proxy: its calls are logged at Info under the adapter's type name, and it still returns the
 * adapter's real value.
 */
using System;
using System.Linq;
using Core.UnityContrib;
using EVTADOR.Common;
using log4net;
using log4net.Appender;
using log4net.Config;
using Microsoft.Practices.Unity.InterceptionExtension;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace Tests.Bootstrap
{
    public class ContainerTests
    {
        public class NeedsLog
        {
            public NeedsLog(ILog log) => Log = log;

            public ILog Log { get; }
        }

        private static IUnityContainer CreateContainer() =>
            new UnityContainer().AddNewExtension<Interception>().AddNewExtension<BuildTracking>().AddNewExtension<LogCreation>();

        [Fact]
        public void LogCreation_GivesEachClassTheLoggerNamedForIt()
        {
            using var container = CreateContainer();

            var built = container.Resolve<NeedsLog>();

            Assert.Equal(typeof(NeedsLog).FullName, built.Log.Logger.Name);
        }

        [Fact]
        public void InterceptedRegistration_LogsEachCallAtInfo_AndReturnsTheRealResult()
        {
            var appender = new MemoryAppender();
            // Attaching the memory appender to the repository of the assembly that holds
            // BuildTracking lets the test read the logged events back.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(BuildTracking).Assembly), appender);
            using var container = CreateContainer();
            container.RegisterType<Common.IDateTime, DateTimeAdapter>(new ContainerControlledLifetimeManager(),
                new Interceptor<InterfaceInterceptor>(), new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

            var dateTime = container.Resolve<Common.IDateTime>();
            var now = dateTime.UtcNow;

            // The resolved object is the interception proxy, not the adapter itself.
            Assert.IsNotType<DateTimeAdapter>(dateTime);
            Assert.InRange(now, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            var events = appender.GetEvents().Where(e => e.LoggerName == typeof(DateTimeAdapter).FullName).ToList();
            Assert.Contains(events, e => e.Level == log4net.Core.Level.Info && e.RenderedMessage == "Invoking get_UtcNow()");
            Assert.Contains(events, e => e.RenderedMessage.StartsWith("get_UtcNow() returned "));
        }
    }
}
