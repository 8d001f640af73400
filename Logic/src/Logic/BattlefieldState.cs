/*
 * Manages mods for a game whose install folder comes from a registry value, keeping each mod in
 * its own folder under the game's mods directory. Download, Import and Export each fill the
 * inherited _installedNode and _taskList first, then hand off to the base copy routines
 * CopyFromFtp, CopyFromZip or CopyToZip, so those two fields must be set before the copy starts.
 * Play starts the game executable with arguments that select the chosen mod, and it blocks until
 * the game exits. Most failures are reported through ErrorEventHandler rather than thrown; Play
 * throws when CheckVersion fails.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace Logic
{
	public class BattlefieldState: LogicStateBase
	{
		/// <summary>
		/// Install folder taken from the registry value InstallDir; it is empty when the key is
		/// missing.
		/// </summary>
		private string _gameDir;

		/// <summary>
		/// Names of the index and installed-mods data files, handed to the base class through
		/// IndexFileName and InstalledFileName.
		/// </summary>
		private readonly string _modsIndexFile = "battlefield.mi";
		private readonly string _installedModsDataFile = "battlefield.md";

		/// <summary>
		/// Opens the game's key under HKEY_LOCAL_MACHINE. A missing key is reported through
		/// ErrorEventHandler rather than thrown, so the object is still built, with an empty game
		/// folder.
		/// </summary>
		public BattlefieldState()
		{
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GameRegKey);
			if (regKey == null)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs("Battlefield2 game isn't installed", ""));
				_gameDir = "";
			}
			else
			{
				_gameDir = (string)regKey.GetValue("InstallDir");
				regKey.Close();
			}
		}

		/// <summary>
		/// Appends \mods\ to the install folder exactly as stored; Download, CheckForResume, Import
		/// and RemoveMod build their paths on it.
		/// </summary>
		private string ModsDir
		{ get { return GameDir + "\\mods\\"; } }

		public override Environment.GamesEnum Game
		{
			get { return Environment.GamesEnum.Battlefield; }
		}

		/// <summary>
		/// Builds a one-item list holding GameFTPFolder plus the mod's zip name and records it as
		/// the pending _installedNode. It points _taskList at the mods folder before CopyFromFtp
		/// starts the transfer, and any exception is reported, not thrown.
		/// </summary>
		public override void Download(string displayName, bool resume)
		{
			try
			{
				string fileName = _modsControl.GetZipFileName(displayName);
				ArrayList fileList = new ArrayList();
				fileList.Add(GameFTPFolder + fileName);
				_installedNode = new Mods.InstalledNode(displayName, fileList);
				_taskList.TargetDirectory = ModsDir;
				_taskList.Resume = resume;
				CopyFromFtp();
			}
			catch (Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs("download error! " + e.Message, _modsControl.GetZipFileName(displayName)));
			}
		}

		public override void NavigateToModUrl(string modName)
		{
			string url = _modsControl.GetModUrl(modName);
			NavigateToUrl(url);
		}

		/// <summary>
		/// The game counts as supported exactly when its registry key can be opened; an exception
		/// while opening counts as unsupported.
		/// </summary>
		public override bool CheckVersion()
		{
			try
			{
				RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GameRegKey);

				if (regKey == null)
				{
					return false;
				}
				else
				{
					regKey.Close();
					return true;
				}
			}
			catch{}
			return false;
		}

		/// <summary>
		/// With a null displayName the game starts with only the menu and fullscreen switches.
		/// Otherwise the installed mod must exist and list at least one file, or the method returns
		/// without launching.
		/// </summary>
		public override void Play(string displayName)
		{
			if (!CheckVersion())
			{
				throw new Exception("Game version not supported");
			}
			Mods.InstalledNode modNode = null;
			string commandLine = GameDir + "BF2.exe";
			string arguments = "";
			if (displayName != null)
			{
				modNode = _modsControl.GetInstalledMod(displayName);
				if (modNode == null || modNode.Files.Length == 0)
					return;
				// The node's Name is the folder name Import created under mods, so the game is
				// pointed at mods/<that name>.
				arguments = "+menu 1 +fullscreen 1 +modPath mods/" + modNode.Name;
				try
				{
					// A metrics failure is reported but does not stop the launch.
					Metrics.Instance.AddLogEntry("Play mod " + displayName + " ,game " + this.Game, displayName, "Play");
				}
				catch
				{
					ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to write Metrics entry", ""));
				}
			}
			else
				arguments = "+menu 1 +fullscreen 1";

			System.Diagnostics.Process process = new System.Diagnostics.Process();
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(commandLine, arguments);

			process.StartInfo = startInfo;
			try
			{
				process.Start();
				// WaitForExit holds the calling thread until the game closes. A start failure is
				// reported with the display name, which is null for a plain launch.
				process.WaitForExit();
				process.Close();
			}
			catch { ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to run " + displayName, "")); }
		}

		/// <summary>
		/// Publishes the current installed and not-installed names as one list event.
		/// </summary>
		public override void Refresh()
		{
			string[] installedMods = _modsControl.GetInstalledList();
			string[] notInstalled = _modsControl.GetNotInstalledList();
			FireListEvent(new LogicListEventArgs(installedMods, notInstalled));
		}

		/// <summary>
		/// Moves INI, Art and mods into a BACKUP folder inside the game directory; Directory.Move
		/// fails if the target already exists, which stops the moves and is reported, so a partial
		/// move is possible.
		/// </summary>
		public override void CleanGameDir()
		{
			try
			{
				// Every path is appended directly to GameDir, as Play does with BF2.exe; for
				// GameDir C:\G\ the INI folder moves to C:\G\BACKUP\INI.
				string backup = GameDir + "BACKUP";
				string ini = GameDir + "Data\\INI";
				string art = GameDir + "Art";
				string mods = ModsDir;

				if (!Directory.Exists(backup))
				{
					Directory.CreateDirectory(backup);
				}
				if (Directory.Exists(ini))
				{
					Directory.Move(ini, backup + "\\INI");
				}
				if (Directory.Exists(art))
				{
					Directory.Move(art, backup + "\\Art");
				}
				if (Directory.Exists(mods))
				{
					Directory.Move(mods, backup + "\\mods");
				}
			}
			catch (Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to clean the game folder\n" + e.Message, GameDir));
			}
		}

		/// <summary>
		/// A .swp file beside the archive marks a partial download. A complete archive already
		/// present is renamed to that .swp name, so it also counts as resumable. Returns false when
		/// neither file exists.
		/// </summary>
		public override bool CheckForResume(string displayName)
		{
			string zipFileName = _modsControl.GetZipFileName(displayName);
			if (File.Exists(ModsDir + zipFileName + ".swp"))
			{
				return true;
			}
			if (File.Exists(ModsDir + zipFileName))
			{
				File.Move(ModsDir + zipFileName, ModsDir + zipFileName + ".swp");
				return true;
			}
			return false;
		}
        
		/// <summary>
		/// Copies the installed mod's file paths into a fresh list for a new _installedNode, then
		/// lets CopyToZip write them to targetDirectory without resuming. A null from
		/// GetInstalledMod throws inside the try and is reported with the mod name.
		/// </summary>
		public override void Export(string modName, string targetDirectory)
		{
			try
			{
				string[] fileList = _modsControl.GetInstalledMod(modName).Files;
				ArrayList fileArrayList = new ArrayList();
				for(int i=0;i<fileList.Length;i++)
				{
					fileArrayList.Add(fileList[i]);
				}
				_installedNode = new Mods.InstalledNode(modName, fileArrayList);
				_taskList.TargetDirectory = targetDirectory;
				_taskList.Resume = false;
				CopyToZip();
			}
			catch(Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs(e.Message, modName));
			}
		}

		public override void Import(string zipFilePath, string modName)
		{
			string[] fileList = null;
			try
			{
				// A zip that cannot be opened or listed is reported, and nothing is changed.
				RFS.RemoteZipFileSystem zipFileSystem = new RFS.RemoteZipFileSystem(zipFilePath);
				fileList = zipFileSystem.GetFiles();
			}
			catch(Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs(e.Message + " zip file: " + zipFilePath, zipFilePath));
				return;
			}
			// Every entry is checked before anything is recorded. One entry that resolves outside
			// ModsDir\<modName>, such as ..\..\x.dll, rejects the whole archive.
			foreach(string name in fileList)
			{
				if (!StaysInside(ModsDir + "\\" + modName, name))
				{
					ErrorEventHandler(this, new RFS.RFSErrorArgs("Invalid file name in zip: " + name, zipFilePath));
					return;
				}
			}
			ArrayList modList = new ArrayList();
			foreach(string name in fileList)
			{
				string file = name;
				// Entries without a dot, such as bare folder names, are left out of the recorded
				// file list.
				if(file.IndexOf(".") != -1)
				{
					// For C:\dl\Tanks.zip this gives Tanks. A .jpg entry whose name already exists
					// directly in the mods folder is then recorded as Tanks.jpg instead.
					string zipFileName = zipFilePath.Substring(zipFilePath.LastIndexOf("\\") + 1);
					zipFileName = zipFileName.Substring(0, zipFileName.LastIndexOf("."));
					if (file.EndsWith(".jpg"))
					{
						if (File.Exists(ModsDir + file))
							file = zipFileName + ".jpg";
						modList.Add(ModsDir + "\\" + modName + "\\" + file);
					}
					else
						modList.Add(ModsDir + "\\" + modName + "\\" + file);
				}
			}
			// The recorded node and the copy target both point at the mod's own folder, where
			// CopyFromZip unpacks the archive.
			_installedNode = new Mods.InstalledNode(modName, modList);
			_taskList.TargetDirectory = ModsDir + "\\" + modName;
			_taskList.Resume = false;
			// When modConflictExists or filesConflictExists reports a clash, a ModInstalled event
			// with ModExists or FileExists carries the proposed file list, and the import stops
			// before anything is copied.
			if (_modsControl.modConflictExists(_installedNode))
			{
				FireModInstalledEvent(new ModInstalledEventArgs(Environment.ModInstalleEnum.ModExists, zipFilePath, _installedNode.Name, _installedNode.Files));
				return;
			}
			if (_modsControl.filesConflictExists(_installedNode))
			{
				FireModInstalledEvent(new ModInstalledEventArgs(Environment.ModInstalleEnum.FileExists, zipFilePath, _installedNode.Name, _installedNode.Files));
				return;
			}
			// Any earlier copy of the mod folder is wiped only once the checks passed, so that a
			// refused import leaves the installed mod as it was.
			if (Directory.Exists(ModsDir + "\\" + modName))
			{
				Directory.Delete(ModsDir + "\\" + modName, true);
			}
			Directory.CreateDirectory(ModsDir + "\\" + modName);
			CopyFromZip(zipFilePath);
		}

		/// <summary>
		/// This game needs no renaming of files after a copy, so the hook does nothing.
		/// </summary>
		protected override void ChangeSuffix()
		{
		}

		/// <summary>
		/// Resolves entry against baseDir, or against the current folder when baseDir is empty, and
		/// accepts it only if the full path still starts with the base plus a separator, ignoring
		/// case. For base C:\G\mods\M, a.txt passes and ..\b.txt fails; the added separator also
		/// keeps C:\G\mods\M2 from passing. A path that cannot be resolved counts as outside.
		/// </summary>
		private static bool StaysInside(string baseDir, string entry)
		{
			try
			{
				string root = Path.GetFullPath(baseDir == null || baseDir.Length == 0 ? "." : baseDir).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
				string full = Path.GetFullPath(Path.Combine(root, entry));
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Linear, case-sensitive search by node name over the installed list.
		/// </summary>
		protected override bool IsModInstalled(string modName)
		{
			foreach (Mods.InstalledNode node in _modsControl.GetInstalledListAsArrayList())
			{
				if (node.Name == modName)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Does nothing for a mod that is not installed. It deletes the listed files, then the
		/// mod's folder, then logs a metrics entry. A delete failure is reported and returns before
		/// NotifyDeleteMod is called.
		/// </summary>
		public override void RemoveMod(string modName)
		{
			if (!IsModInstalled(modName))
				return;
			string[] list = _modsControl.GetInstalledMod(modName).Files;
			try
			{
				if(list != null)
				{
					foreach(string fileName in list)
					{
						File.Delete(fileName);
					}
					DeleteDirectory(ModsDir + "\\" + modName);
					try
					{
						Metrics.Instance.AddLogEntry("Delete mod " + modName + " ,game " + this.Game, modName, "Delete");
					}
					catch(Exception e)
					{
						ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to write metrics \n" + e.Message, ""));
					}
				}
			}
			catch(Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs(e.Message, modName));
				return;
			}
			try
			{
				// Runs only after the files are gone; its own failure is reported separately.
				_modsControl.NotifyDeleteMod(modName);
			}
			catch(Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs(e.Message, modName));
			}
		}

		protected override string IndexFileName
		{
			get { return _modsIndexFile; }
		}

		protected override string InstalledFileName
		{
			get { return _installedModsDataFile; }
		}

		/// <summary>
		/// Subkey of HKEY_LOCAL_MACHINE, read by the constructor and by CheckVersion.
		/// </summary>
		protected override string GameRegKey
		{
			get { return "SOFTWARE\\Electronic Arts\\EA Games\\Battlefield 2"; }
		}

		/// <summary>
		/// Prefix that Download puts before the zip name.
		/// </summary>
		protected override string GameFTPFolder
		{
			get { return "ModToaster Battlefield MODS\\"; }
		}

		protected override string GameDir
		{
			get { return _gameDir; }
		}

		/// <summary>
		/// Mod files live in their own subfolder under mods, relative to the game folder.
		/// </summary>
		protected override string ModDir(string modName)
		{
			return "\\mods\\" + modName + "\\";
		}
	}
}
