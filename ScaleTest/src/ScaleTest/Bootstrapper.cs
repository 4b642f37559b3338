/*
 * Builds one Unity container that wires the application's services and hands it out through a
 * service locator. Initialize creates the container on its first call and reuses it afterwards,
 * wrapping it in a new UnityServiceLocator each time; CleanUp disposes it. InitializeContainer
 * adds the extensions, then registers adapters, messaging, the mapper, API clients, settings
 * persistence and a threshold detector whose predicate comes from ThresholdDetectFunc.
 * Registrations with ContainerControlledLifetimeManager give one shared instance per container;
 * transient ones give a new instance per resolve.
 */
namespace ScaleTest
{
    using AutoMapper;
    using Common;
    using Core.Common;
    using Core.Communications;
    using Core.Enums;
    using Core.Files;
    using Core.IO;
    using Core.Model;
    using Core.Model.Settings;
    using Core.Parsers;
    using Core.Services;
    using Core.Services.Api;
    using Core.Services.Indicator;
    using Core.Services.Mode;
    using Core.Support.Security;
    using Core.UnityContrib;
    using Core.Windows.Wpf.Services;
    using GalaSoft.MvvmLight.Messaging;
    using log4net;
    using CommonServiceLocator;
    using Unity;
    using Unity.Injection;
    using Unity.Lifetime;
    using Unity.ServiceLocation;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using ScaleTest.Services.Api;
    using System;
    using System.IO;

    using System;
    using System.IO;
    using ScaleTest.ViewModel.Diagnostic;
    using ScaleTest.IO;
    using AssemblyAdapter = EVTADOR.Common.AssemblyAdapter;
    using DateTimeAdapter = EVTADOR.Common.DateTimeAdapter;
    using TinyMessenger;
    public static class Bootstrapper
    {
        /// <summary>
        /// Shared by Initialize and CleanUp; stays null until Initialize first runs.
        /// </summary>
        private static IUnityContainer m_container = null;



        /// <summary>
        /// Disposing the container also disposes the container-controlled instances it holds that
        /// implement IDisposable; Initialize must have run first, since m_container starts null.
        /// </summary>
        public static void CleanUp()
        {
            m_container.Dispose();
        }



        public static IServiceLocator Initialize()
        {
            // Lazy creation: later calls skip building and wrap the same container, so singletons
            // stay shared across every locator returned.
            if (null == m_container)
            {
                m_container = InitializeContainer();
            }

            return new UnityServiceLocator(m_container);
        }

        private static IMapper InitAutoMapper()
        {
            // Only CommandRequest to ClientCommandRequest is mapped, and
            // AssertConfigurationIsValid throws if a destination member has no source, so a
            // mismatch fails at startup rather than on the first map.
            var mapperConfiguration = new MapperConfiguration(cfg => cfg.CreateMap<CommandRequest, ClientCommandRequest>());
            mapperConfiguration.AssertConfigurationIsValid();
            return mapperConfiguration.CreateMapper();
        }

        private static IUnityContainer InitializeContainer()
        {
            var container = new UnityContainer();
            try
            {
                // Extensions go in before any registration; Interception is what applies the
                // Interceptor and InterceptionBehavior members used below.
                container.AddNewExtension<Interception>()
                    .AddNewExtension<BuildTracking>()
                    .AddNewExtension<LogCreation>();

                container.RegisterType<IActionRepeater, ActionRepeater>(new TransientLifetimeManager());
                // Open generic registration: each closed IObservable<T> gets its own single
                // Observable<T> per container, while every IObserver<T> resolve gets a new
                // Observer<T>.
                container.RegisterType(typeof(Core.Common.IObservable<>), typeof(Observable<>), new ContainerControlledLifetimeManager());
                container.RegisterType(typeof(Core.Common.IObserver<>), typeof(Observer<>), new TransientLifetimeManager());

                // InterfaceInterceptor returns a proxy implementing the interface, so
                // Log4NetInfoLoggingInterceptionBehavior runs around each call made through it;
                // calls the class makes on itself bypass the proxy.
                container.RegisterType<ISearchTermService, SearchTermService>(
                    new TransientLifetimeManager(),
                    new Interceptor<InterfaceInterceptor>(),
                    new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                // Same logging proxy, but one WindowPositionManager is shared by all consumers.
                container.RegisterType<IWindowPositionManager, WindowPositionManager>(
                    new ContainerControlledLifetimeManager(),
                    new Interceptor<InterfaceInterceptor>(),
                    new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                container
                .RegisterType<IWindowsPrincipal, WindowsPrincipalAdapter>(
                new TransientLifetimeManager(),
                new Interceptor<InterfaceInterceptor>(),
                new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                container
                .RegisterType<IAssembly, AssemblyAdapter>(
                new TransientLifetimeManager(),
                new Interceptor<InterfaceInterceptor>(),
                new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                // IDateTime and ITaskDelay are shared adapters, unlike the per-resolve principal
                // and assembly adapters above.
                container
                .RegisterType<IDateTime, DateTimeAdapter>(                 
                new ContainerControlledLifetimeManager(),
                new Interceptor<InterfaceInterceptor>(),
                new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                container
                .RegisterType<ITaskDelay, TaskDelayAdapter>(                    
                new ContainerControlledLifetimeManager(),
                new Interceptor<InterfaceInterceptor>(),
                new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                container
                .RegisterType<IEnumEvaluatorFactory, EnumEvaluatorFactory>(                    
                new TransientLifetimeManager());

                // Core
                container.RegisterInstance<IMessenger>(Messenger.Default);
                // InitAutoMapper builds and validates the map, so the IMapper it returns and that is
                // registered here already holds the validated map.
                container.RegisterInstance(InitAutoMapper());
                // A separate hub, one per container, independent of the MvvmLight messenger
                // registered above.
                container.RegisterType<ITinyMessengerHub, TinyMessengerHub>(new ContainerControlledLifetimeManager());
                container.RegisterType<ICollectionFactory, CollectionFactory>(new TransientLifetimeManager());
                container.RegisterType<ICommandDispatcher, CommandDispatcherProxy>( new ContainerControlledLifetimeManager());
                // The apiAddress setting is read once here and passed to the constructor of the
                // single shared factory.
                container.RegisterType<IHttpClientFactory, HttpClientFactory>( new ContainerControlledLifetimeManager(), new InjectionConstructor(Properties.Settings.Default.apiAddress));

                // ScaleTest
                container.RegisterType<ICommandRequestApiClient, CommandRequestApiClient>(new TransientLifetimeManager());
                container.RegisterType<ISnapshotApiClient, SnapshotApiClient>(new TransientLifetimeManager());
                container.RegisterType<IIndicatorDataApiClient, IndicatorDataApiClient>(new TransientLifetimeManager());
                container.RegisterType<IModeRequester, ModeRequester>(new TransientLifetimeManager());
                container.RegisterType<ISerialPortSettingsHelper, SerialPortSettingsHelper>(new TransientLifetimeManager());
                container.RegisterType<IFileHelper, FileHelper>(new TransientLifetimeManager());
                // One persistence per container, built from the resolved logger and file helper, a
                // settings folder under the user's roaming application-data directory, the file
                // name and a default ClientSettingsData, which is created once at registration
                // rather than per resolve.
                container.RegisterType<IFilePersistence<ClientSettingsData>, JsonFilePersistence<ClientSettingsData>>(new ContainerControlledLifetimeManager(),
                    new InjectionConstructor(
                        new ResolvedParameter<ILog>(),
                        new ResolvedParameter<IFileHelper>(),
                        System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Contoso Instruments", "VIRTUi3", "settings"),
                        "ClientSettingsData.json",
                        new ClientSettingsData()
                        {
                            UserModes = ApplicationSettingsDataDefaults.GetClientUserModeSettingsDefaults()
                        }
                        )
                    );
                container.RegisterType<IModeRequester, ModeRequester>(new TransientLifetimeManager());
                container.RegisterType<IPassCalcRequester, PassCalcRequester>(new TransientLifetimeManager());
                container.RegisterType<IDiagnosticEngine, DiagnosticEngine>(new ContainerControlledLifetimeManager());

                // Each resolve builds a new detector, but ThresholdDetectFunc runs once at
                // registration, so every detector shares one predicate delegate.
                container.RegisterType<IThresholdTransitionDetector<IClsmSnapshot>, ThresholdTransitionDetector<IClsmSnapshot>>(
                new TransientLifetimeManager(),
                new InjectionConstructor(
                ThresholdDetectFunc()
                ));

            }
            catch (Exception ex)
            {
                // Disposes the partly built container before rethrowing; Initialize then never
                // assigns it, so m_container stays null.
                container.Dispose();
                throw;
            }
            // Reached only when every registration succeeded, so only a fully filled container is
            // handed back.
            return container;
        }

        /// <summary>
        /// Decides per snapshot from CaptureMode alone; for example a LiveWeight snapshot yields
        /// true.
        /// </summary>
        private static Func<IClsmSnapshot, bool> ThresholdDetectFunc()
        {
            // True only for Unparsable or LiveWeight capture modes; every other mode counts as below the
            // threshold.
            return snapshot => CaptureMode.Unparsable == snapshot.CaptureMode ||
                                       CaptureMode.LiveWeight == snapshot.CaptureMode ;
        }
    }
}
