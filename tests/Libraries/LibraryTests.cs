/*
 * Tests the log4net adapter and the Autofac-backed factories, each against a setup built inside
 * the test: a log4net repository with an in-memory appender, and a container with small private
 * implementations of the library's interfaces.
 */
using System;
using System.Linq;
using Autofac;
using Autofac.Core.Registration;
using EVTADOR.Data.UnitOfWork;
using EVTADOR.Factories.Autofac.Data.Repositories;
using EVTADOR.Factories.Autofac.Data.UnitOfWork;
using EVTADOR.Factories.Autofac.IO.Serial;
using EVTADOR.IO.Serial;
using EVTADOR.Logging.log4net;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Tests.Libraries
{
    public class LibraryTests
    {
        // The adapter writes through log4net at the level asked, with the exception.
        [Fact]
        public void Log4NetAdapter_LogsThroughLog4Net()
        {
            // A repository named by a new GUID keeps this configuration apart from any other
            // log4net setup in the process.
            var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(repository, appender);
            var adapter = new Log4NetAdapter(LogManager.GetLogger(repository.Name, "Tests"));

            adapter.Error("failed", new InvalidOperationException());
            adapter.Info("info");

            var events = appender.GetEvents();
            // Events come back in the order written, each with the level that adapter call asked
            // for.
            Assert.Equal(new[] {"ERROR", "INFO"}, events.Select(x => x.Level.Name));
            Assert.IsType<InvalidOperationException>(events[0].ExceptionObject);
        }

        // The factories resolve the class the caller registered, with the arguments they pass.
        [Fact]
        public void AutofacFactories_ResolveRegisteredClassesWithTheirArguments()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<UnitOfWork>().As<IUnitOfWork>();
            builder.RegisterType<Repository>();
            builder.RegisterType<UnitOfWorkFactory>();
            builder.RegisterType<DataRepositoryFactory<Repository>>();
            builder.RegisterType<SerialConnectionFactory>();
            // Registered under the name "COM1": the serial factory resolves by the name passed to
            // Create, and an unregistered name such as "COM2" throws.
            builder.RegisterType<SerialConnection>().Named<ISerialConnection>("COM1");
            using (var container = builder.Build())
            {
                var unitOfWork = container.Resolve<UnitOfWorkFactory>().Create();
                var repository = container.Resolve<DataRepositoryFactory<Repository>>().Create(unitOfWork);
                var serial = container.Resolve<SerialConnectionFactory>();

                // The repository holds the very unit of work passed to Create, so the factory
                // hands its argument to the constructor.
                Assert.Same(unitOfWork, repository.Uow);
                Assert.IsType<SerialConnection>(serial.Create("COM1"));
                Assert.Throws<ComponentNotRegisteredException>(() => serial.Create("COM2"));
            }
        }

        /// <summary>
        /// Minimal implementations: only what the container needs to build and what the asserts
        /// read.
        /// </summary>
        private sealed class UnitOfWork : IUnitOfWork
        {
            public int Commit() => 0;
            public void Rollback() { }
            public void Dispose() { }
        }

        private sealed class Repository
        {
            public Repository(IUnitOfWork uow) => Uow = uow;
            public IUnitOfWork Uow { get; }
        }

        private sealed class SerialConnection : ISerialConnection
        {
            public void Close() { }
            public bool Open() => true;
            public void SendData(string data) { }
        }
    }
}
