/*
 * Creates an installer for a SQL Server server and instance, using Windows or SQL authentication.
 */
namespace EVTADOR.Smo
{
	public interface IMSSqlDatabaseInstallFactory
	{
		IMSSqlDatabaseInstall GetInstance(string serverName, string instanceName, bool useWindowsAuth, string userName, string password);
	}
}
