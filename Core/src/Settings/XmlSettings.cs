using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Security.Cryptography;
using System.Text;


namespace Core.Settings
{
	/// <summary>
	/// Class provides the code to deal with XML Configuration files
	/// 
	/// It reads a check-sum file and attempts to recover using the earlier backup of the configuration XML, if there is an error while loading the data.
	/// 
	/// It also helps recover settings, if the the XML file get deleted it is recreated with the earlier stored settings
	/// </summary>
	public class XmlSettings : IPersistSettings
	{
		/// <summary>
		/// Sentinel returned by RetrieveSetting for a missing section or key. A stored value equal
		/// to this text reads back as the default.
		/// </summary>
		private const string NOTFOUND = "<<nothing>>";
		private XmlDocument m_xmlDoc;
		private string m_xmlFilename = "";
		private bool m_mainFileUnreadable;


		private static string AppName
		{
			get
			{
				// GetExecutingAssembly is the assembly holding this class, so the name is this
				// library's, not the calling program's.
				var thisAsssembly = Assembly.GetExecutingAssembly().GetName();
				return thisAsssembly.Name;
			}
		}


		/// <summary>
		/// The name of the XML Settings file
		/// </summary>
		// ReSharper disable once MemberCanBePrivate.Global
		public string XmlFilename
		{
			get => m_xmlFilename;
			// Throws on null; surrounding spaces are dropped, so " App.xml " and "App.xml" name
			// the same file.
			set => m_xmlFilename = value.Trim();
		}
		
		
		/// <summary>
		/// Companion files are named by suffix, e.g. "C:\Data\App.xml" gives "C:\Data\App.xml.bak"
		/// and "C:\Data\App.xml.chk".
		/// </summary>
		private string XmlBackupFile => XmlFilename + ".bak";

        private string XmlChecksumFilename => XmlFilename + ".chk";


		/// <summary>
		/// Constructor
		/// </summary>
        /// <param name="appName">Name of the application to use as the settings file name</param>
        /// <param name="settingsFile">The settings file to be used to store the settings. If full file path given, the file will be used. If just and filename, it is created relative to the application's executable</param>
        public XmlSettings(string appName, string settingsFile)
        {
            // A backslash after the first character marks a full path, e.g.
            // "%{APPDATA}\App\settings.xml". A bare name such as "settings.xml" goes under the
            // current working directory.
            if (settingsFile.IndexOf(@"\", StringComparison.Ordinal) > 0)
            {
                // Placeholders are replaced only on the full-path branch, with case-sensitive
                // literal matching.
                settingsFile = settingsFile.Replace(@"%{APPDATA}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                settingsFile = settingsFile.Replace(@"%{COMMONAPPDATA}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                settingsFile = settingsFile.Replace(@"%{LOCALAPPDATA}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                settingsFile = settingsFile.Replace(@"%{PERSONAL}", Environment.GetFolderPath(Environment.SpecialFolder.Personal));

                XmlFilename = settingsFile;
            }
            else
            {
                XmlFilename = Path.Combine(Environment.CurrentDirectory, settingsFile);
				
            }

            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - Settings file location: {XmlFilename}");

            // OpenXmlFile logs its exceptions rather than throwing them, so construction succeeds
            // even when the file is unreadable. The store then starts empty.
            OpenXmlFile();
		}


		/// <summary>
		/// Constructor  - uses AppName+".xml" for settings file name
		/// </summary>
		public XmlSettings()
		{
			XmlFilename = Path.Combine(Environment.CurrentDirectory, AppName + ".xml");

            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - Settings file location: {XmlFilename}");

            OpenXmlFile();
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="appName">Name of the application to use as the settings file name</param>
		public XmlSettings(string appName)
		{
            XmlFilename = Path.Combine(Environment.CurrentDirectory, appName + ".xml");

            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - Settings file location: {XmlFilename}");

            OpenXmlFile();
		}


		/// <summary>
		/// Get a setting from the settings store
		/// </summary>
		/// <param name="sectionName">The section to be used</param>
		/// <param name="keyName">The key name</param>
		/// <param name="defaultValue">This value is returned if the sectionName and keyName are not valid</param>
		/// <returns></returns>
		public string GetSetting(string sectionName, string keyName, string defaultValue)
		{
			var stringValue = RetrieveSetting(sectionName, keyName);
			if (stringValue == NOTFOUND)
			{
				stringValue = defaultValue;
			}
			return stringValue;
		}


	    /// <summary>
	    /// Get a setting from the settings store
	    /// </summary>
	    /// <param name="sectionName">The section to be used</param>
	    /// <param name="keyName">The key name</param>
	    /// <param name="defaultValue">This value is returned if the sectionName and keyName are not valid</param>
	    /// <param name="decryptFunction">Method to use to decrypt the value</param>
	    /// <returns>A string with the value</returns>
	    public string GetSetting(string sectionName, string keyName, string defaultValue,
	        Func<string, string> decryptFunction)
	    {
	        // With no decrypt function the stored text is returned as is.
	        if (decryptFunction == null) return GetSetting(sectionName, keyName, defaultValue);
	        var settingString = GetSetting(sectionName, keyName, defaultValue);
	        // A result equal to defaultValue is returned undecrypted, so a missing key never
	        // reaches the decrypt function.
	        return string.CompareOrdinal(settingString, defaultValue) == 0
	            ? defaultValue
	            : decryptFunction.Invoke(settingString);
	    }


	    /// <summary>
		/// Save a setting in the settings store
		/// </summary>
		/// <param name="sectionName">The section to be used</param>
		/// <param name="keyName">The key name</param>
		/// <param name="setting">The setting to be saved</param>
        public void SaveSetting(string sectionName, string keyName, string setting)
		{
			 StoreSetting(sectionName, keyName, setting);
		}


	    /// <summary>
	    /// Save a setting in the settings store
	    /// </summary>
	    /// <param name="sectionName">The section to be used</param>
	    /// <param name="keyName">The key name</param>
	    /// <param name="setting">The setting to be saved</param>
	    /// <param name="encryptFunction">Method to use to encrypt the value</param>
	    public void SaveSetting(string sectionName, string keyName, string setting, Func<string, string> encryptFunction)
	    {
	        // The stored text is the encrypted form. Read it back through the matching decrypt
	        // overload.
	        if (encryptFunction != null)
	        {
	            var encryptedSetting = encryptFunction.Invoke(setting);
	            SaveSetting(sectionName, keyName, encryptedSetting);
	            return;
	        }

	        SaveSetting(sectionName, keyName, setting);
	    }


		/// <summary>
		/// Explicitly Load the settings XML file
		/// </summary>
        public void Load()
		{
			OpenXmlFile();
		}


	    /// <summary>
	    /// Replaces m_xmlDoc with the backup's content. forceLoad skips the hash check and is used
	    /// when the main file would not parse.
	    /// </summary>
	    private void LoadSettingsFromBackupFile(string storedHash, bool forceLoad = false)
	    {
	        if (File.Exists(XmlBackupFile))
	        {
	            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - backup settings file exists, attempt to load and verify it...");

	            using (var bXmlReader = XmlReader.Create(XmlBackupFile))
	            {
	                try
	                {
	                    // The new document is assigned before Load, so a backup that fails to
	                    // parse leaves the store empty rather than holding the main file.
	                    m_xmlDoc = new XmlDocument();
	                    m_xmlDoc.Load(bXmlReader);
	                    bXmlReader.Close();
	                }
	                catch (Exception ex)
	                {
	                    System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - Exception reading backup settings file - {ex}");

	                    return;
	                }
	            }

	            // Only load the backup, if check-sum matches
	            if (forceLoad)
	            {
	                System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - force loaded backup settings.");
	            }
	            else
	            {
	                // The hash covers the re-serialised OuterXml, not the raw file bytes, matching
	                // how WriteBackupAndChecksum computes it.
	                var backupStoredHash = CalculateHash(m_xmlDoc.OuterXml);

	                if (!storedHash.Equals(backupStoredHash))
	                {
	                    System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - backup comm settings file do not match hash.");

	                    throw new Exception("The XML file is corrupt.");
	                }

	                System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - backup settings file hash is fine, using backup settings");
	            }
	        }
	        else
	        {
	            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - backup settings file does not exist...");
	        }
	    }


	    /// <summary>
	    /// Order is: parse the main file, read the checksum, compare, then fall back to the backup.
	    /// Any error loading the main file triggers the forced backup load. A non-XML error also
	    /// marks the main file unreadable so that saves do not overwrite it.
	    /// </summary>
	    private void OpenXmlFile()
		{
			try
			{
				var parsingError = false;

				// A fresh document keeps a reload from retaining old nodes. A missing main file
				// leaves it without a root element.
				m_xmlDoc = new XmlDocument();
				m_mainFileUnreadable = false;

                try
                {
                    if (File.Exists(XmlFilename))
                    {
                        System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - settings file exists, attempt to load it...");
                        
                        using (var xmlReader = XmlReader.Create(XmlFilename))
                        {
                            m_xmlDoc.Load(xmlReader);
                            xmlReader.Close();
                        }
                    }
                }
                catch (XmlException xmlException)
                {
                    System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - {xmlException}");
                    parsingError = true;
                }
                catch (Exception readException)
                {
                    System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - {readException}");
                    m_mainFileUnreadable = true;
                    parsingError = true;
                }

				var storedHash = string.Empty;
				var calculatedHash = string.Empty;

				// With no checksum file both hashes stay empty and compare equal, so the main file
				// is used unchecked.
				if (File.Exists(XmlChecksumFilename))
				{
					System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - comm settings hash file exists, loading hash values");

					try
					{
						storedHash = File.ReadAllText(XmlChecksumFilename);
						calculatedHash = CalculateHash(m_xmlDoc?.OuterXml ?? "");
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - Exception reading checksum file - {ex}");
					}
				}
				else
				{
					System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - comm settings hash file does not exist or cannot be accessed.");
				}

				// Test for file not readable or hashfile mismatch
				if (parsingError)
				{
					System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - main settings file inaccessable, attempting to read from backup.");

					// try to use settings in the backup file if it exists
					LoadSettingsFromBackupFile(storedHash, true);
				}
				else if (!storedHash.Equals(calculatedHash))
				{
					System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - comm settings file do not match hash, attempting to read from backup.");

					// try to use settings in the backup file if it exists
					LoadSettingsFromBackupFile(storedHash);
				}
				else
				{
					System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - settings file hash is fine, using normal settings");
				}
			}
			catch(Exception ex)
			{
                System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - {ex}");
            }
		}


		/// <summary>
		/// "//Section" matches at any depth and the first match wins. The key is then searched
		/// among that section's descendants.
		/// </summary>
		private string RetrieveSetting(string sectionName, string keyName)
		{
			var stringValue = NOTFOUND;

			var keyNode = m_xmlDoc.SelectSingleNode("//Section[@Name='" + sectionName + "']")?.SelectSingleNode("descendant::Key[@Name='" + keyName + "']");

			if (keyNode?.Attributes != null)
			{

				stringValue = keyNode.Attributes["Value"].Value;
			}

			return stringValue;
		}


		/// <summary>
		/// Every call rewrites the whole file but not the checksum, unless the main file could not
		/// be read at load time; then the change stays in memory only. Call WriteBackupAndChecksum
		/// afterwards, or the next load sees a hash mismatch and turns to the backup.
		/// </summary>
		private void StoreSetting(string sectionName, string keyName, string setting)
		{
			// See if the XML file has been opened
			if (m_xmlDoc.DocumentElement == null)
			{
				try
				{
					// Create a blank XML document
					var blankXmldocContents = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<ApplicationSettings>\r\n</ApplicationSettings>";

					// Reached when the file was missing or failed to load, giving the root every
					// section is appended to.
					m_xmlDoc.LoadXml(blankXmldocContents);
				}
				catch (XmlException ex)
				{
                    System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - {ex}");
                }
			}

			// Now see if <Section> tag exist within the XML document
			var sectionNode = m_xmlDoc.SelectSingleNode("//Section[@Name='" + sectionName + "']");

			if (sectionNode == null)
			{
				// Create a XmlElement node called <Section> 
				sectionNode = m_xmlDoc.CreateNode(XmlNodeType.Element, "Section", "");
				// Create a <Section Name="sectionName"> attribute
				var sectionName_Att = m_xmlDoc.CreateAttribute("Name");
				sectionName_Att.Value = sectionName;
				sectionNode.Attributes?.SetNamedItem(sectionName_Att);
				// Append this node to the root node
				m_xmlDoc.DocumentElement?.AppendChild(sectionNode);
			}

			// Now find <Key Name="keyName">...</Key> in this node...

			var keyNode = sectionNode.SelectSingleNode("descendant::Key[@Name='" + keyName + "']");

			if (keyNode == null)
			{
				try
				{
					// Create a XmlElement node called <Key>
					keyNode = m_xmlDoc.CreateNode(XmlNodeType.Element, "Key", "");
					// Create a <Key Name="keyName"> attribute
					var keyName_Att = m_xmlDoc.CreateAttribute("Name");
					keyName_Att.Value = keyName;

					if (keyNode.Attributes != null)
					{
						keyNode.Attributes.SetNamedItem(keyName_Att);
						// Create a <Key Value="Setting"> attribute
						keyName_Att = m_xmlDoc.CreateAttribute("Value");
						keyName_Att.Value = setting;

						keyNode.Attributes.SetNamedItem(keyName_Att);
					}

					sectionNode.AppendChild(keyNode);
				}
				catch (XmlException ex)
				{
                    System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - {ex}");
                }
			}
			else if (keyNode.Attributes != null)
			{
				var keyName_Att = keyNode.Attributes["Value"];
				keyName_Att.Value = setting;
			}


			try
			{
				try
				{
					// Creating the folder first lets the first save land in a path that does not
					// exist yet, such as one under %{APPDATA}.
					if (!Directory.Exists(Path.GetDirectoryName(XmlFilename)))
					{
						// ReSharper disable once AssignNullToNotNullAttribute
						Directory.CreateDirectory(Path.GetDirectoryName(XmlFilename) ?? string.Empty);
					}
				}
				catch(Exception ex)
				{
                    System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - {ex}");
                }

				// Save failures are only logged. The in-memory value has already changed and stays
				// readable.
				if (!m_mainFileUnreadable)
				{
					m_xmlDoc.Save(XmlFilename);
				}
			}
			catch (Exception ex)
			{
                System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - {ex}");
            }
		}


		/// <summary>
		/// Function to create the checksum file and also a backup of the current XML file
		/// </summary>
		/// <returns>void</returns>
		public void WriteBackupAndChecksum()
		{
			// Hash the in-memory document, write the checksum, then replace the backup. The
			// checksum matches the file on disk only if the document was saved unchanged since, as
			// StoreSetting does.
			try
			{
				var hashValue = CalculateHash(m_xmlDoc.OuterXml);

				// Create a hash file
				File.WriteAllText(XmlChecksumFilename, hashValue);

				// File.Copy without overwrite throws when the target exists, hence the delete.
				// File.Delete does not throw for a missing file.
				File.Delete(XmlBackupFile);
				File.Copy(XmlFilename, XmlBackupFile);  // Backup original XML file
			}
			catch (Exception ex)
			{
                System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {GetType().Name} - {ex}");
            }
		}


		/// <summary>
		/// SHA-1 of the UTF-8 bytes as 40 uppercase hex digits. BitConverter gives "AB-CD-..." and
		/// the dashes are stripped.
		/// </summary>
		private static string CalculateHash(string contents)
		{
			var hashProvider = new SHA1CryptoServiceProvider();

			return BitConverter.ToString(hashProvider.ComputeHash(Encoding.UTF8.GetBytes(contents))).Replace("-", string.Empty);
		}
	}
}
