/*
 * Reads and writes string settings by section and key; reads take a default value, and further
 * overloads accept a string function named for decrypting on read or encrypting on save.
 */
using System;

namespace EVTADOR.Settings
{
	public interface IPersistSettings
	{
		string GetSetting(string sectionName, string keyName, string defaultValue);

		string GetSetting(string sectionName, string keyName, string defaultValue, Func<String, String> decryptFunction);

		void SaveSetting(string sectionName, string keyName, string setting);

		void SaveSetting(string sectionName, string keyName, string setting, Func<String, String> encryptFunction);
	}
}
