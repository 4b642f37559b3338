/*
 * Builds SQL Server database installers through Autofac, forwarding the server, the instance, the
 * authentication choice and the credentials as named constructor arguments. The factory holds no
 * state besides the scope, so the values from one call reach just the instance resolved for it.
 */
using Autofac;
using Autofac.Core;
using EVTADOR.Smo;

namespace EVTADOR.Factories.Autofac.Smo
{
    public class MSSqlDatabaseInstallFactory : IMSSqlDatabaseInstallFactory
    {
        private readonly ILifetimeScope m_container;

        public MSSqlDatabaseInstallFactory(ILifetimeScope container)
        {
            m_container = container;
        }

        public IMSSqlDatabaseInstall GetInstance(string serverName, string instanceName, bool useWindowsAuth, string userName, string password)
        {
            // Each name must match the installer constructor's parameter name; userName and
            // password are passed whatever useWindowsAuth holds.
            var parameterCollection = new Parameter[]
            {
                new NamedParameter("serverName", serverName),
                new NamedParameter("instanceName", instanceName),
                new NamedParameter("useWindowsAuth", useWindowsAuth),
                new NamedParameter("userName", userName),
                new NamedParameter("password", password)
            };
            
            var databaseInstall = m_container.Resolve<IMSSqlDatabaseInstall>(parameterCollection);
            return databaseInstall;
        }
    }
}
