using System;
using System.Reflection;

using log4net;

using CommonServiceLocator;
using Unity;
using Unity.Lifetime;
using Unity.ServiceLocation;
using Microsoft.Practices.Unity.InterceptionExtension;

using Core.UnityContrib;
using Core.Windows.Wpf.Services;

using GalaSoft.MvvmLight.Messaging;

using iQube2FirmwareUpdate.Services;
using iQube2FirmwareUpdate.ViewModel;
using iQube2FirmwareUpdate.View;

namespace iQube2FirmwareUpdate
{
    /// <summary>
    /// Bootstrapper to configure ServiceLocator
    /// </summary>
    public static class Bootstrapper
    {
        #region Fields

        /// <summary>
        /// Unity Container for the application
        /// </summary>
        public static IUnityContainer Container;

        /// <summary>
        /// global log4net logger
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Fields

        #region Methods

        /// <summary>
        /// Clean up the unity container
        /// </summary>
        public static void CleanUp()
        {
            // Entry and exit are logged only when info logging is on, so the exit line still
            // appears if Dispose throws.
            if (m_logger.IsInfoEnabled)
                m_logger.Info("Entering CleanUp");
            try
            {
                // Disposing the container also disposes the singletons it owns, such as the window
                // position manager.
                Container.Dispose();
            }
            finally
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.Info("Exiting CleanUp");
            }
        }

        /// <summary>
        /// bootstrapper code to setup Service Locator stuff
        /// </summary>
        /// <returns></returns>
        public static IServiceLocator Initialize()
        {
            // The container is built once per process; later calls wrap the same container in a
            // new locator.
            if (Container == null)
            {
                Container = InitializeContainer();
            }

            return new UnityServiceLocator(Container);
        }

        /// <summary>
        /// Initialize container with all the type and instance registries
        /// </summary>
        /// <returns></returns>
        private static IUnityContainer InitializeContainer()
        {
            // Registrations below go onto this container, which is returned even if one of them
            // throws.
            var unity = new UnityContainer();

            try
            {
                //add in the extensions
                unity
                    .AddNewExtension<Interception>()
                    .AddNewExtension<BuildTracking>()
                    .AddNewExtension<LogCreation>();

                // The shared default messenger is registered as an instance so the window, view
                // model and service all talk over the same channel.
                unity.RegisterInstance<IMessenger>(Messenger.Default);

                // One position manager per container, since it is registered with a
                // container-controlled lifetime.
                unity.RegisterType<IWindowPositionManager, WindowPositionManager>(
                    new ContainerControlledLifetimeManager(),
                    new Interceptor<InterfaceInterceptor>(),
                    new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                // Transient, so each resolve gets a new service with its own flash device object
                // and exception state.
                unity.RegisterType<IFirmwareUpdateService, FirmwareUpdateService>(
                    new TransientLifetimeManager(),
                    new Interceptor<InterfaceInterceptor>(),
                    new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                // Transient, so each binding to the locator's Main resolves a new view model.
                unity.RegisterType<IMainWindowViewModel, MainWindowViewModel>(
                    new TransientLifetimeManager(),
                    new Interceptor<InterfaceInterceptor>(),
                    new InterceptionBehavior<Log4NetInfoLoggingInterceptionBehavior>());

                RegisterViews(unity);
            }
            catch (Exception)
            {
            }

            return unity;
        }

        /// <summary>
        /// The WPF window, registered last in a method of its own, so that the rest of the container
        /// can be built where WPF cannot be loaded.
        /// </summary>
        private static void RegisterViews(IUnityContainer unity)
        {
            unity.RegisterType<MainWindow>(new TransientLifetimeManager());
        }

        #endregion Methods
    }
}
