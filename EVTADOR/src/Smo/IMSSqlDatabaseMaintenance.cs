/*
 * Backs up, restores and repairs the user of a named SQL Server database; each call names the
 * server and instance it targets.
 */
namespace EVTADOR.Smo
{
	public interface IMSSqlDatabaseMaintenance
	{
		bool Backup(string serverName, string instanceName, string databaseName, string databaseFriendlyName, string destinationFile);
		void FixupDatabaseUser(string serverName, string instanceName, string databaseName, string sqlUserName, string userPwd);
		void Restore(string serverName, string instanceName, string databaseName, string sourceFile);
	}
}
