using System;
using System.IO;
using Core.Files;
using Core.Model.Settings;
using Core.Settings;
using Xunit;

namespace Tests.Core
{
    public class SettingsTests
    {
        private static string TempFolder() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        // A saved setting is read back; a main file changed behind the checksum's back, no
        // longer readable, or held open elsewhere, gives way to the backup.
        [Fact]
        public void XmlSettings_SavesAndRecoversFromBackup()
        {
            var file = Path.Combine(TempFolder(), "settings.xml");
            var settings = new XmlSettings("Tests", file);
            settings.SaveSetting("Section", "Key", "saved");
            settings.WriteBackupAndChecksum();
            Assert.Equal("saved", new XmlSettings("Tests", file).GetSetting("Section", "Key", "default"));

            File.WriteAllText(file, File.ReadAllText(file).Replace("saved", "tampered"));
            Assert.Equal("saved", new XmlSettings("Tests", file).GetSetting("Section", "Key", "default"));

            File.WriteAllText(file, "<ApplicationSettings><Section");
            Assert.Equal("saved", new XmlSettings("Tests", file).GetSetting("Section", "Key", "default"));

            // A main file held open by another process is read from the backup, and a save does not
            // overwrite it with only the new setting.
            settings.SaveSetting("Section", "Key", "saved");
            var before = File.ReadAllText(file);
            XmlSettings locked;
            using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.None))
                locked = new XmlSettings("Tests", file);
            Assert.Equal("saved", locked.GetSetting("Section", "Key", "default"));
            locked.SaveSetting("Section", "Other", "new");
            Assert.Equal(before, File.ReadAllText(file));
        }

        // A missing JSON file is created with the default; a written value is read back; an
        // unreadable file gives the default and the error.
        [Fact]
        public void JsonFilePersistence_WritesReadsAndFallsBack()
        {
            var folder = TempFolder();
            var persistence = new JsonFilePersistence<ClientSettingsData>(Indicator.Log, new FileHelper(), folder, "client.json",
                new ClientSettingsData {CurrentUserModeId = "default"});

            Assert.Equal((null, "default"), (persistence.Read().Item1, persistence.Read().Item2.CurrentUserModeId));
            Assert.Equal("", persistence.Write(new ClientSettingsData {CurrentUserModeId = "user"}));
            Assert.Equal("user", persistence.Read().Item2.CurrentUserModeId);

            File.WriteAllText(Path.Combine(folder, "client.json"), "{ broken");
            var (error, value) = persistence.Read();
            Assert.NotNull(error);
            Assert.Equal("default", value.CurrentUserModeId);
        }
    }
}
