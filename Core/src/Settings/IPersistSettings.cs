/*
 * Stores string settings by section and key name. Overloads take a string transform applied on
 * read or on write, and there are methods to load settings and to write a backup with a checksum.
 */
namespace Core.Settings {

    using System;

    public interface IPersistSettings {

        string GetSetting(string sectionName, string keyName, string defaultValue);

        string GetSetting(
            string sectionName,
            string keyName,
            string defaultValue,
            Func<string, string> decryptFunction);

        void SaveSetting(string sectionName, string keyName, string setting);

        void SaveSetting(
            string sectionName,
            string keyName,
            string setting,
            Func<string, string> encryptFunction);

        void Load();

        void WriteBackupAndChecksum();
    }
}
