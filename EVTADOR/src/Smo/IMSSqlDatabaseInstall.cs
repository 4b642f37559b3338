/*
 * Installs, updates, lists and drops SQL Server databases, with settable locations for the data
 * and log files.
 */
using System;
using System.Collections.Generic;

namespace EVTADOR.Smo
{
	public interface IMSSqlDatabaseInstall
	{
		string DataFileLocation { get; set; }
		string LogFileLocation { get; set; }

		void DropDatabase(string databaseName);
		IList<String> GetAvailableDatabases();
		/// <summary>
		/// The optional-parameter defaults, an empty procedure name and true, apply whenever a call
		/// goes through this interface, whatever defaults an implementation declares.
		/// </summary>
		void InstallDatabase(string databaseName, string appUser, string appPwd, string schemaSql, string initializationStoredProcedure = "", bool throwExceptionOnNonMixedMode = true);
		void UpdateDatabase(string databaseName, string updateSql);
	}
}
