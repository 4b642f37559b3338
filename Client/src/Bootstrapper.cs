/*
 * Builds the application's Unity container once and hands it out wrapped in a service locator.
 * Initialize creates the container on its first call and keeps it in a static field; CleanUp
 * disposes it but leaves the field set. InitializeContainer registers adapters, API clients, view
 * models, settings persistence and data logging in two fluent chains, with the AutoMapper setup
 * between them. It then creates some objects straight away and starts two services. The WPF view
 * types are registered last.
 */
using System;
using System.IO.Abstractions;
using AutoMapper;
using Client.DataLoggers;
using Client.Files;
using Client.IO;
using Client.Services.Api;
using Client.Services.Application;
using Client.Services.Calibration;
using Client.Services.Configuration;
using Client.Services.Diagnostic;
using Client.Services.Indicator;
using Client.View;
using Client.View.Options;
using Client.ViewModel;
using Client.ViewModel.Calibration;
using Client.ViewModel.Configuration;
using Client.ViewModel.Diagnostic;
using Client.ViewModel.Indicator;
using Client.ViewModel.Options;
using Common;
using Core.Common;
using Core.Communications;
using Core.Enums;
using Core.Files;
using Core.IO;
using Core.Model;
using Core.Model.Settings;
using Core.Parsers;
using Core.Services.Api;
using Core.Services.Indicator;
using Core.Services.Mode;
using Core.Settings;
using Core.Services.Settings;
using Core.Support.Security;
using Core.UnityContrib;
using Core.Windows.Wpf.Services;
using AssemblyAdapter = EVTADOR.Common.AssemblyAdapter;
using DateTimeAdapter = EVTADOR.Common.DateTimeAdapter;
using StreamWriterBuilder = EVTADOR.Common.StreamWriterBuilder;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using CommonServiceLocator;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.ServiceLocation;
using Microsoft.Practices.Unity.InterceptionExtension;
using TinyMessenger;

namespace Client
{
    /// <summary>
    /// Static holder for the single container; every member shares m_container, so there is one
    /// container per process.
    /// </summary>
    public static class Bootstrapper
    {
        /// <summary>
        /// Folder and file-name prefix passed as the last two constructor arguments of
        /// DataLogFileWriter; the other arguments are resolved from the container.
        /// </summary>
        private const string DEFAULT_FILE_PATH = @"c:\VIRTUi3_Data_Logs";
        private const string DEFAULT_FILE_NAME_PREFIX = @"Weighment_Log_";
        /// <summary>
        /// Null until the first Initialize call, and set for the rest of the process after that;
        /// CleanUp does not reset it.
        /// </summary>
        private static IUnityContainer m_container;
        /// <summary>
        /// Passed to RefreshRateTracker's constructor after a resolved IDateTime, so every tracker
        /// the container builds gets the same 0.7 factor.
        /// </summary>
        private const decimal REFRESH_RATE_SMOOTHING = 0.7M;
        /// <summary>
        /// The DataLogManager hands on the newest snapshot at the rate SnapshotService polls, and
        /// starts logging at once.
        /// </summary>
        private const double DATA_LOGGING_RATE_HZ = 1000d / 60d;

        /// <summary>
        /// Disposes the container built by Initialize; calling this before any Initialize
        /// dereferences a null field and throws NullReferenceException.
        /// </summary>
        public static void CleanUp()
        {
            m_container.Dispose();
        }

        /// <summary>
        /// Only the first call builds the container; later calls wrap the same container in a new
        /// UnityServiceLocator each time, so all locators share one set of singletons.
        /// </summary>
        public static IServiceLocator Initialize()
        {
            if (m_container == null)
                {
                    m_container = InitializeContainer();
                }

            return new UnityServiceLocator(m_container);
        }
        /// <summary>
        /// Builds a mapper holding one map, CommandRequest to ClientCommandRequest, matched by
        /// member names.
        /// </summary>
        private static IMapper InitAutoMapper()
        {
            var configuration = new MapperConfiguration(cfg => cfg.CreateMap<CommandRequest,ClientCommandRequest>());
            // Throws if any member of ClientCommandRequest has no matching source member, so a
            // wrong map fails at startup rather than at the first mapping call.
            configuration.AssertConfigurationIsValid();
            return configuration.CreateMapper();
        }

        /// <summary>
        /// Registers everything in a fixed order, so registrations that take resolved values as
        /// constructor arguments find them already there. The ContainerControlledLifetimeManager
        /// registrations give one shared instance per container. The TransientLifetimeManager
        /// registrations give a new instance on each resolve. The two IPersistSettings
        /// registrations are named, so they can only be resolved by their names.
        /// </summary>
        private static IUnityContainer InitializeContainer()
        {
            var container = new UnityContainer();
            try
            {
                // The Interception extension is added first because the
                // Interceptor<InterfaceInterceptor> registrations below depend on it. Resolving
                // those interfaces returns a proxy whose calls pass through
                // Log4NetInfoLoggingInterceptionBehavior. The open generic IObservable<>
                // registration is container-controlled, so each closed type such as
                // IObservable<int> gets its own single instance.
                container
                    .AddNewExtension<Interception>()
                    .AddNewExtension<BuildTracking>()
                    .AddNewExtension<LogCreation>()
                    .RegisterType<IActionRepeater, ActionRepeater>( new TransientLifetimeManager())
                    .RegisterType<IRefreshRateTracker, RefreshRateTracker>( new TransientLifetimeManager(), new InjectionConstructor(new ResolvedParameter<IDateTime>(),REFRESH_RATE_SMOOTHING))
                    .RegisterType(typeof(Core.Common.IObservable<>), typeof(Observable<>), new ContainerControlledLifetimeManager())
                    .RegisterType(typeof(Core.Common.IObserver<>), typeof(Observer<>), new TransientLifetimeManager())
                    .RegisterType<ISearchTermService, SearchTermService>( new TransientLifetimeManager(), new Interceptor<InterfaceInterceptor>(), new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>())
                    .RegisterType<IWindowPositionManager, WindowPositionManager>( new ContainerControlledLifetimeManager(), new Interceptor<InterfaceInterceptor>(), new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>())
                    .RegisterType<IWindowsPrincipal, WindowsPrincipalAdapter>( new TransientLifetimeManager(), new Interceptor<InterfaceInterceptor>(), new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>())
                    .RegisterType<IAssembly, AssemblyAdapter>( new TransientLifetimeManager(), new Interceptor<InterfaceInterceptor>(), new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>())
                    .RegisterType<IDateTime, DateTimeAdapter>( new ContainerControlledLifetimeManager(), new Interceptor<InterfaceInterceptor>(), new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>())
                    .RegisterType<ITaskDelay, TaskDelayAdapter>( new ContainerControlledLifetimeManager(), new Interceptor<InterfaceInterceptor>(), new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>())
                    .RegisterType<IEnumEvaluatorFactory, EnumEvaluatorFactory>( new TransientLifetimeManager())
                    .RegisterType<ICliArgsService, CliArgsService>( new ContainerControlledLifetimeManager())
                    .RegisterInstance(Messenger.Default);
                // If the mapper setup throws here, control goes to the catch with only the first
                // chain registered. Everything in the chain below is then missing, including the
                // API clients and view models.
                var mapper = InitAutoMapper();
                // The mapper is registered here, so InitAutoMapper must run first; the
                // CommandRequest to ClientCommandRequest map has to exist before anything resolved
                // from the container asks for it.
                container
                    .RegisterInstance(mapper)
                    .RegisterType<ITinyMessengerHub, TinyMessengerHub>( new ContainerControlledLifetimeManager())
                    .RegisterType<ICollectionFactory, CollectionFactory>( new TransientLifetimeManager())
                    .RegisterType<ICommandDispatcher, CommandDispatcherProxy>(new ContainerControlledLifetimeManager())
                    .RegisterType<IHttpClientFactory, HttpClientFactory>( new ContainerControlledLifetimeManager(),new InjectionConstructor(Properties.Settings.Default.apiAddress))
                    .RegisterType<ICommandRequestApiClient, CommandRequestApiClient>( new TransientLifetimeManager())
                    .RegisterType<ISnapshotApiClient, SnapshotApiClient>( new TransientLifetimeManager())
                    .RegisterType<IIndicatorDataApiClient, IndicatorDataApiClient>( new TransientLifetimeManager())
                    .RegisterType<IResetIndicatorApiClient, ResetIndicatorApiClient>( new TransientLifetimeManager())
                    .RegisterType<IScaleCommunicationsSettingsApiClient, ScaleCommunicationsSettingsApiClient>( new TransientLifetimeManager())
                    .RegisterType<IServiceSettings, ServiceSettingsApiClient>( new TransientLifetimeManager())
                    .RegisterType<IAvailableSerialPorts, SerialPortsApiClient>( new TransientLifetimeManager())
                    .RegisterType<IPrintTicketApiClient, PrintTicketApiClient>( new TransientLifetimeManager())
                    .RegisterType<IRefreshIndicatorDataApiClient, RefreshIndicatorDataApiClient>( new TransientLifetimeManager())
                    .RegisterType<IIndicatorViewModel, IndicatorViewModel>( new ContainerControlledLifetimeManager())
                    .RegisterType<IMiniIndicatorViewModel, MiniIndicatorViewModel>( new ContainerControlledLifetimeManager())

                    .RegisterType<ICalibrationViewModel, CalibrationViewModel>( new TransientLifetimeManager())
                    .RegisterType<IPitchAngleImages, PitchAngleImages>( new TransientLifetimeManager())
                    .RegisterType<IRollAngleImages, RollAngleImages>( new TransientLifetimeManager())

                    .RegisterType<IDiagnosticViewModel, DiagnosticViewModel>( new TransientLifetimeManager())

                    .RegisterType<IUserModeViewModel, UserModeViewModel>( new TransientLifetimeManager())
                    
                    .RegisterType<IJBoxTypeViewModel, JBoxTypeViewModel>( new TransientLifetimeManager())

                    .RegisterType<IScaleCommunicationsViewModel, ScaleCommunicationsViewModel>( new TransientLifetimeManager())

                    .RegisterType<IPrinterCommunicationsViewModel, PrinterCommunicationsViewModel>( new TransientLifetimeManager())

                    .RegisterType<IMiniIndicatorSettingsViewModel, MiniIndicatorSettingsViewModel>( new TransientLifetimeManager())

                    .RegisterType<ISerialPortSettingsHelper, SerialPortSettingsHelper>( new TransientLifetimeManager())

                    .RegisterType<MenuViewModel>( new TransientLifetimeManager())
                    .RegisterType<IFlyoutService, FlyoutService>( new ContainerControlledLifetimeManager())
                    .RegisterType<IPersistSettings, XmlSettings>("ScaleConnectionPersistSettings", new ContainerControlledLifetimeManager()
                                                                                                  , new InjectionConstructor("VIRTUi3.Client"
                                                                                                                            , @"%{COMMONAPPDATA}\Contoso Scales\VIRTUi3\settings\ScaleConnectionSettings.xml"))
                    .RegisterType<IPersistSettings, XmlSettings>("PrinterConnectionPersistSettings", new ContainerControlledLifetimeManager()
                                                                                                    , new InjectionConstructor("VIRTUi3.Client"
                                                                                                                              , @"%{COMMONAPPDATA}\Contoso Scales\VIRTUi3\settings\PrinterConnectionSettings.xml"))
                    .RegisterType<IFileHelper, FileHelper>( new TransientLifetimeManager())
                    .RegisterType<IFilePersistence<ClientSettingsData>, JsonFilePersistence<ClientSettingsData>>(
                        new ContainerControlledLifetimeManager(), new InjectionConstructor(
                            new ResolvedParameter<ILog>(), new ResolvedParameter<IFileHelper>(),
                            System.IO.Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                "Contoso Scales", "VIRTUi3", "settings"), "ClientSettingsData.json",
                            new ClientSettingsData()
                            {
                                UserModes = ApplicationSettingsDataDefaults.GetClientUserModeSettingsDefaults()
                            }
                        ))
                    .RegisterType<IClientSettings, ClientSettings>( new TransientLifetimeManager())
                    .RegisterType<IConfigurationEngine, ConfigurationEngine>( new ContainerControlledLifetimeManager())
                    .RegisterType<IModeRequester, ModeRequester>( new TransientLifetimeManager())
                    .RegisterType<IPassCalcRequester, PassCalcRequester>( new TransientLifetimeManager())
                    .RegisterType<IUploadFileEngine, UploadFileEngine>( new TransientLifetimeManager())
                    .RegisterType<ICalibrationEngine, CalibrationEngine>( new ContainerControlledLifetimeManager())
                    .RegisterType<ICalibrationStepFactory, CalibrationStepFactory>( new TransientLifetimeManager())
                    .RegisterType<IAngleRangerFactory, AngleRangerFactory>( new TransientLifetimeManager())
                    .RegisterType<IDiagnosticEngine, DiagnosticEngine>( new ContainerControlledLifetimeManager())
                    .RegisterType<ISnapshotService, SnapshotService>( new TransientLifetimeManager())
                    .RegisterType<IIndicatorDataService, IndicatorDataService>( new TransientLifetimeManager())
                    .RegisterType<IDialogServiceFactory, DialogServiceFactory>( new ContainerControlledLifetimeManager())
                    .RegisterType<IThresholdTransitionDetector<IClsmSnapshot>, ThresholdTransitionDetector<IClsmSnapshot>>( new TransientLifetimeManager(), new InjectionConstructor(ThresholdDetectFunc()))
                    .RegisterType<IStreamWriterBuilder, StreamWriterBuilder>( new TransientLifetimeManager())
                    .RegisterType<IWeighmentLogData, WeighmentLogData>( new TransientLifetimeManager())
                    .RegisterType<IWeighmentLogger,WeighmentLogger>( new TransientLifetimeManager())
                    .RegisterType<IFileWriter, FileWriter>( new TransientLifetimeManager())
                    .RegisterType<IFileReader, FileReader>( new TransientLifetimeManager())
                    .RegisterType<IDataLogFileWriter, DataLogFileWriter>( new TransientLifetimeManager(),
                        new InjectionConstructor(new ResolvedParameter<ILog>(), new ResolvedParameter<ITinyMessengerHub>(), new ResolvedParameter<IDateTime>(), 
                            new ResolvedParameter<IFileSystem>(), new ResolvedParameter<IStreamWriterBuilder>(), DEFAULT_FILE_PATH,  DEFAULT_FILE_NAME_PREFIX))
                    .RegisterType<IDataLogManager, DataLogManager>( new TransientLifetimeManager(),
                        new InjectionConstructor(new ResolvedParameter<ILog>(), new ResolvedParameter<ITinyMessengerHub>(), new ResolvedParameter<IActionRepeater>(),
                            new ResolvedParameter<ICollectionFactory>(), new ResolvedParameter<IDateTime>(), DATA_LOGGING_RATE_HZ, true))
                    .RegisterInstance<IFileSystem>(new FileSystem())
                    .RegisterInstance(container.Resolve<IDataLogFileWriter>())
                    .RegisterInstance(container.Resolve<IWeighmentLogger>())
                    .RegisterInstance(container.Resolve<IDataLogManager>())
                    .Resolve<IMiniIndicatorViewModel>();
                // The chain above ends by resolving IMiniIndicatorViewModel, which creates that
                // singleton at startup. Before that it resolves the transient data-log writer,
                // weighment logger and log manager, and registers each resulting object as an
                // instance, so later resolves of those interfaces return those same objects.
                // IFileSystem is registered just before them because DataLogFileWriter takes it as
                // a resolved constructor argument.
                container.Resolve<IIndicatorDataService>().Start();
                container.Resolve<ISnapshotService>().Start();
                // Runs only if every registration and Start call above succeeded; after a failure
                // no view types are registered.
                RegisterViews(container);
            }
            catch (Exception ex)
            {
                // Any registration or eager resolve that throws is logged, and the partly built
                // container is returned anyway. Registrations after the failing step are then
                // absent, and asking for them fails later, far from the cause.
                LogManager.GetLogger(typeof(Bootstrapper)).Error("Container initialization failed.", ex);
                // The partial container is stored in m_container by Initialize, so later
                // Initialize calls return it without retrying the build.
                return container;
            }
            return container;
        }

        /// <summary>
        /// The WPF windows and controls, registered last in a method of their own, so that the
        /// rest of the container can be built where WPF cannot be loaded.
        /// </summary>
        private static void RegisterViews(IUnityContainer container)
        {
            // Every view type here is concrete and transient, so each resolve builds a new WPF
            // window or control.
            container
                    .RegisterType<IndicatorWindow>( new TransientLifetimeManager())
                    .RegisterType<MiniIndicatorWindow>( new TransientLifetimeManager())
                    .RegisterType<ScaleCommunicationsControl>( new TransientLifetimeManager())
                    .RegisterType<Func<ScaleCommunicationsControl>>( new TransientLifetimeManager())
                    .RegisterType<PrinterCommunicationsControl>( new TransientLifetimeManager())
                    .RegisterType<Func<PrinterCommunicationsControl>>( new TransientLifetimeManager())
                    .RegisterType<MiniIndicatorSettingsControl>( new TransientLifetimeManager())
                    .RegisterType<Func<MiniIndicatorSettingsControl>>( new TransientLifetimeManager())
                    .RegisterType<MenuControl>( new TransientLifetimeManager());
        }

        /// <summary>
        /// Builds the predicate for the snapshot threshold detector. A snapshot counts only when
        /// its CaptureMode is InMotionWeight or AcquiredWeight; every other mode gives false.
        /// </summary>
        private static Func<IClsmSnapshot, bool> ThresholdDetectFunc()
        {
            // ThresholdDetectFunc runs once during registration, so every transient
            // ThresholdTransitionDetector receives this same delegate. A null snapshot throws
            // NullReferenceException when CaptureMode is read. For example, an AcquiredWeight
            // snapshot matches the second test and returns true.
            Func<IClsmSnapshot, bool> isIndicatorDataSnapshot = snapshot => ((((CaptureMode.InMotionWeight == snapshot.CaptureMode) || (CaptureMode.AcquiredWeight == snapshot.CaptureMode))));
            return isIndicatorDataSnapshot;
        }
    }
}
