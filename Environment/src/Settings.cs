/*
 * Keeps one shared object holding the FTP settings and the application's install path, and reads
 * and writes the FTP settings with BinaryFormatter. The object is built on first use of Instance,
 * and its constructor reads the registry, so that first access throws when the install key is
 * missing. Property setters change only memory; nothing reaches disk until SaveSettings runs.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;



namespace Environment
{
	/// <summary>
	/// Summary description for Settings.
	/// </summary>
	public class Settings
	{

		private string _settingsFile;
		private string _currentDirectory;

		private FTPSettings _FTPSsettings;
		private static Settings _settings = null;

		public static  Settings Instance
		{
			
			get
			{
				if ( _settings == null) 
				{
					_settings = new Settings();
				}

				return _settings;
			}
		}
		
		/// <summary>
		/// Prefers the first registry key and appends a backslash to its folder value; otherwise it
		/// uses the second key's path as stored, and it throws when neither key exists.
		/// </summary>
		public string GetGamePath()
		{
			RegistryKey rk;
			rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Electronic Arts\\EA Games\\Command and Conquer The First Decade");
			if (rk == null)
			{
				rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Electronic Arts\\EA Games\\Command and Conquer Generals Zero Hour");
				if (rk == null)
				{
					throw new Exception("Zero Hour not installed");
				}
				using (rk) return (string)rk.GetValue("InstallPath");
			}
			using (rk) return (string)rk.GetValue("zh_folder") + "\\";
		}
		
		public string GetMtPath()
		{
			// A present key that has no InstallPath value yields null rather than an exception.
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Brivivia\\ModToaster");
			if (rk==null)
			{ 
				throw new Exception("ModToaster 2 is not installed properly please reinstall the application");
			}
		
			return (string)rk.GetValue("InstallPath");
		}

		private Settings()
		{
			_FTPSsettings = new FTPSettings();

			_currentDirectory = GetMtPath();

		}

		public void SaveSettings(string filePath)
		{
			_settingsFile = filePath;
			
			// An existing file is removed first, then FileMode.Create writes a new one with no
			// sharing, so only the current settings remain.
			if(File.Exists(_settingsFile))
			{
				try
				{
					File.Delete(_settingsFile);
				}
				catch(Exception)
				{
					throw;
				}
			}
			
						
			IFormatter formatter = new BinaryFormatter(); 
			using (Stream stream = new FileStream(_settingsFile, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				formatter.Serialize(stream, _FTPSsettings);
			}
		}

		/// <summary>
		/// Loads the Modtoaster settings
		/// </summary>
		/// <param name="filePath"></param>
		public void LoadSettings(string filePath)
		{

			if (! File.Exists(filePath))
			{
				throw new Exception("Can't find file: modtoaster.cfg");
			}
			
			_settingsFile = filePath;

			if(!File.Exists(_settingsFile))
			{
				throw new Exception("File: " + _settingsFile + " does not exist");
				

			}
	
			// deserialize the object
			try
			{
				IFormatter formatter = new BinaryFormatter(); 
				// The binder admits only FTPSettings and byte arrays, so the stream cannot create
				// any other type.
				formatter.Binder = new FtpSettingsBinder();
				using (Stream stream = new FileStream(_settingsFile, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					_FTPSsettings = (FTPSettings) formatter.Deserialize(stream);
				}
			}
			catch(Exception)
			{
				// Any read failure, including a type refused by the binder or a bad cipher block,
				// rewrites the file from memory, replacing it with the defaults or the last loaded
				// values.
				SaveSettings(filePath);
			}


		}
		
		/// <summary>
		/// Maps to Server in the FTP settings.
		/// </summary>
		public string RemoteDirectory
		{
			get
			{
				return _FTPSsettings.Server;
			}
			set
			{
				_FTPSsettings.Server = value;
			}		
		}
		
		public string FtpPassword
		{
			get
			{
				return _FTPSsettings.Password;
			}
			set
			{
				_FTPSsettings.Password = value;
			}
		}
		
		public string FtpUserName
		{
			get
			{
				return _FTPSsettings.UserName;
			}
			set
			{
				_FTPSsettings.UserName = value;
			}
		}
		
		public string CurrentDirectory
		{
			get
			{
				return _currentDirectory;
			}
		}

		// only the settings type may be read back from the settings file
		private sealed class FtpSettingsBinder : SerializationBinder
		{
			/// <summary>
			/// Matches on type name alone and ignores the assembly name; any other type throws
			/// SerializationException.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(FTPSettings).FullName)
				{
					return typeof(FTPSettings);
				}
				if (typeName == typeof(byte[]).FullName)
				{
					return typeof(byte[]);
				}
				throw new SerializationException("Unexpected type in settings file: " + typeName);
			}
		}
		
	}
}
