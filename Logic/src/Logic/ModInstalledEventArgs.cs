using System;
using Environment;
using RFS;
using Mods;

namespace Logic
{
	/// <summary>
	/// Arguments to pass after a mod is installed or tried to be installed
	/// </summary>
	public class ModInstalledEventArgs : System.EventArgs
	{
		#region Member Variables
		ModInstalleEnum _modsEnum;
		string _zipFile;
		string _modName;
		string[] _modFiles;
		#endregion

		/// <summary>
		/// The files array is stored as given, so ModFiles returns the caller's own array.
		/// </summary>
		public ModInstalledEventArgs(ModInstalleEnum modInstalleEnum, string zipFilePath,string modName, string[] modFiles):base()
		{
			_modsEnum = modInstalleEnum;
			_zipFile = zipFilePath;
			_modName = modName;
			_modFiles = modFiles;
		}

		#region Properties
		/// <summary>
		/// Carries outcomes such as modExists or filesExists, which Import sends when it stops
		/// before copying.
		/// </summary>
		public ModInstalleEnum ModInstalleEnum 
		{
			get {return _modsEnum;}
		}
		public string ZipFilePath
		{
			get {return _zipFile;}
		}
		public string ModName
		{
			get {return _modName;}
		}
		public string[] ModFiles
		{
			get {return _modFiles;}
		}
		#endregion

	} //End of class
} //End of namespace
