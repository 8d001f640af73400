using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections;
using Mods;
using RFS;
using Environment;
using System.Windows.Forms;

namespace Logic
{
	/// <summary>
	/// Summary description for UnrealTournamentState , it implements the LogicStateBase 
	/// and add the code to reflect the methods as apply to UnrealTournament2004
	/// </summary>
	public class UnrealTournamentState : LogicStateBase
	{
		string _gameDir;
		readonly string _modsIndexFile = "unrealtournament.mi";
		readonly string _installedModsDataFile = "unrealtournament.md";

		/// <summary>
		/// Constructor, initializes the game´s paths
		/// </summary>
		public UnrealTournamentState()
		{	
			//Get game´s folder
			RegistryKey regKey =Registry.LocalMachine.OpenSubKey(GameRegKey); 
			// A missing key is reported and leaves GameDir empty, so every path built from it
			// becomes relative.
			if (null == regKey)
			{
				//if ut not installed , then this class should not be instantiated !!
				ErrorEventHandler(this,new RFSErrorArgs("UnrealTournament2004 game isn't installed",""));
				_gameDir = "";
			}
			else
			{
				// GameDir ends with "\System\", so GameDir plus a file name needs no separator.
				// GameDir+@"\"+modName yields a doubled backslash, which Windows path calls
				// accept.
				_gameDir = (string) regKey.GetValue("Folder") +@"\System\";
				regKey.Close();
			}
		}

		#region Properties
		public override Environment.GamesEnum Game
		{
			get { return GamesEnum.UnrealTournament;  }
		}
		#endregion

		#region Methods
		//=======================
		/// <summary>
		/// Download file from sever and copy it to the game folder
		/// </summary>
		/// <param name="displayName">File to download</param>
		public override void Download(string displayName, bool resume)
		{
			try
			{ 
				string zipFile =_modsControl.GetZipFileName(displayName); 
				ArrayList installedList = new ArrayList();
				// The server path is the FTP folder, which ends with a backslash, followed by the
				// zip file name.
				installedList.Add (GameFTPFolder+ zipFile);
				_installedNode = new InstalledNode(displayName, installedList);			
				_taskList.TargetDirectory = this.GameDir;
				_taskList.Resume = resume;

				// CopyFromFtp works from _installedNode and _taskList, so both must be set before
				// this call.
				CopyFromFtp();
			}
			catch (Exception ex)
			{
				ErrorEventHandler(this,new RFSErrorArgs("download error! "+ ex.Message, _modsControl.GetZipFileName(displayName)));
			}
		}

		
		//=======================
		/// <summary>
		/// Specific to every game ,try to navigate to a mod´s url
		/// </summary>
		/// <param name="modName">Mod name</param>
		public override void NavigateToModUrl(string modName)
		{
			string url = _modsControl.GetModUrl(modName);
			NavigateToUrl(url);
		}
		
		//=======================
		/// <summary>
		/// Return true if the game has a version compatible with ModToaster
		/// </summary>
		/// <returns></returns>
		public override bool CheckVersion()
		{
			RegistryKey regKey;
			string gameVerStr;
			try
			{
				regKey =Registry.LocalMachine.OpenSubKey(GameRegKey); 
				// When the key is missing the error is reported; the following GetValue then
				// throws and the catch returns false.
				if (null == regKey)
				{
					ErrorEventHandler(this,new RFSErrorArgs(this.Game.ToString() + " not installed","Unknown file"));
				}

				gameVerStr = (string) regKey.GetValue("Version"); 
				regKey.Close();
				// Version must parse as an integer of 3186 or more. For example, "3369" passes,
				// "3120" fails, and non-numeric text returns false through the catch.
				if (System.Int32.Parse(gameVerStr) >= 3186)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

		}

		/// <summary>
		/// Play a mod 
		/// IMPORTANT : The game must be iniatialized after playing a mdo with the
		/// game's menu option 'init game' , to create config files
		/// </summary>
		/// <param name="displayName"></param>
		public override void Play(string displayName)
		{
			//Check first if the corect game's version is installed
			if (!CheckVersion())
			{
				// This is thrown to the caller rather than reported through ErrorEventHandler.
				throw new Exception ("Game version not supported");
			}
			InstalledNode installedNode=null;
			string modCommand = "";
			string modArguments = "";
			if (displayName != null)
			{	//This game only, mod´s name is the same as install folder 
				installedNode = _modsControl.GetInstalledMod(displayName);
				// An unknown mod or one with no recorded files returns silently without launching
				// the game.
				if (null == installedNode || installedNode.Files.Length == 0)
				{
					return;
				}
				else
				{
					modCommand =  GameDir+@"\UT2004.exe";
					// The installed node's name doubles as the mod folder passed to -mod.
					modArguments = "-mod=" +installedNode.Name;
				}
				#region Write to Metrics
				//Add record for metrics
				try
				{
					// A metrics failure is only reported; the game still launches.
					Metrics.Instance.AddLogEntry(@"Play mod "+displayName +" ,game "+this.Game,displayName,"Play");
				}
				catch (Exception ex)
				{
					ErrorEventHandler(ex.Source,new RFSErrorArgs("Failed to write MEtrics\n"+ex.Message,""));
				}
				#endregion
			}//end if displaname != null
			else
			{		//Run the game without any mod parameter
				// With no display name, the plain game starts with empty arguments and no metrics
				// entry is written.
				modCommand =  GameDir+@"\UT2004.exe";
			}

			//try to run the game
			Process process = new Process();
			ProcessStartInfo processStartInfo=new ProcessStartInfo(modCommand, modArguments);
			process.StartInfo = processStartInfo;
			try
			{
				process.Start();
				// This blocks the calling thread until the game exits.
				process.WaitForExit();
				process.Close();
			}
			catch (Exception ex)
			{
				ErrorEventHandler(this,new RFSErrorArgs("Faild to run game "+displayName+"\n"+ex.Message,(null != installedNode ? installedNode.Name : "")));
			}
		}//Play()

		//=======================
		/// <summary>
		/// Refresh game's lists:
		/// - read from files on disk for installed mods
		/// - read from server (via NET) for not installed mods 
		/// </summary>
		public override void Refresh()
		{
			string[] installedList =_modsControl.GetInstalledList();
			string[] notInstalledList = _modsControl.GetNotInstalledList();

			//Fire the event to update list
			FireListEvent(new LogicListEventArgs(installedList,notInstalledList));
		}
		//=======================
		/// <summary>
		/// In this case it means... **** Clean game´s directory !! ****
		/// This is to UnrealTournament that puts shit in my case-insensitive filesystem
		/// It creates INI *and* Ini folders ,but it cannot set the game configuration into
		/// an existing ini folder.
		/// </summary>
		/// Checks for existing folders and backups them to BACKUP.
		public override void CleanGameDir()
		{
			try
			{
				// create name for back folders
				string bakDir = GameDir +@"BACKUP";
				string iniDir = GameDir +@"Data\INI";
				string artDir = GameDir +@"Art";
				if(!System.IO.Directory.Exists(bakDir)) // create caseing backup folder
				{
					System.IO.Directory.CreateDirectory(bakDir);
				}
				// check for old INI and Art folder and move them to caseing backup folder
				if (System.IO.Directory.Exists(iniDir))
				{
					// Directory.Move fails if the target already exists, for example BACKUP\INI
					// from an earlier run. The catch then also skips the Art move and reports it.
					System.IO.Directory.Move(iniDir, bakDir + @"\INI");
				}
				if (System.IO.Directory.Exists(artDir))
				{
					System.IO.Directory.Move(artDir, bakDir + @"\Art");
				}
			}
			catch (Exception ex)
			{
				ErrorEventHandler(this,new RFSErrorArgs("Failed to clean the game folder\n"+ex.Message,GameDir));
			}

		}

		//=======================
		public override bool CheckForResume(string displayName)
		{
			string zipFileName =_modsControl.GetZipFileName(displayName); 
			//Check if file is already there
			if (File.Exists(GameDir+zipFileName+".swp"))
			{
				return true;
			}
			if (File.Exists(GameDir+zipFileName))
			{
				//Rename file to ....swp to indicate a file that needs resume
				try
				{
					File.Move(GameDir+zipFileName,GameDir+zipFileName+".swp");
				}
				catch {} //ignore failure
				return true;
			}
			else
			{
				return false;
			}
		}//CheckForResume()


		public override void Export(string modName,string targetDirectory)
		{
			try
			{
				// An unknown mod makes GetInstalledMod's result null; the resulting exception is
				// caught and reported below.
				string[] files = _modsControl.GetInstalledMod(modName).Files;
				ArrayList modFiles = new ArrayList();
				for (int i=0; i<files.Length; i++)
				{
					modFiles.Add(files[i]);
				}
				_installedNode = new InstalledNode(modName,modFiles);
				_taskList.TargetDirectory = targetDirectory;
				// Export always writes the zip from scratch and never resumes.
				_taskList.Resume = false;

				CopyToZip();
			}
			catch (Exception ex)
			{
				ErrorEventHandler(this,new RFSErrorArgs(ex.Message,modName));
			}
		}


		public override void Import(string zipFilePath, string modName)
		{
			//Open the zip file and get the file list
			string [] modFiles = null;
			try
			{//Read file list from zip
				RemoteZipFileSystem zipfs = new RemoteZipFileSystem (zipFilePath); 
				modFiles = zipfs.GetFiles();
			}
			catch (Exception ex)
			{
				ErrorEventHandler(this,new RFSErrorArgs(ex.Message+" zip file: "+zipFilePath,zipFilePath));
				return;
			}
			//Every file of the zip must stay inside the mod's folder
			string modFolder = this.GameDir+@"\"+modName;
			// Every entry is checked before any folder is deleted or created, so a single bad
			// entry rejects the whole zip.
			foreach (string file in modFiles)
			{
				if (!IsInsideFolder(modFolder, file))
				{
					ErrorEventHandler(this,new RFSErrorArgs("Invalid file path in zip file: "+file,zipFilePath));
					return;
				}
			}
			//Create a filelist with path info to write info to the metadata file
			//for the installed mod.
			ArrayList arrFiles = new ArrayList();
			foreach (string file in modFiles)
			{
				string fileName = file;

				// Entries without a dot, such as folder entries or files with no extension, are
				// left out of the file list.
				if (fileName.IndexOf(".") != -1)
				{//At least has "." for an extension or a picture !!
					//patch the jpg case by converting the screenshot to a fixed name
					string zipFileName =zipFilePath.Substring(zipFilePath.LastIndexOf(@"\")+1);
					zipFileName = zipFileName.Substring(0,zipFileName.LastIndexOf("."));
					if (fileName.EndsWith(".jpg"))
					{
						// A jpg is recorded as <zip name>.jpg only when a file of that name
						// already exists directly in GameDir, not in the mod folder. EndsWith is
						// case-sensitive, so ".JPG" takes the else branch.
						if (File.Exists(GameDir+fileName))
						{
							fileName = zipFileName+".jpg";
						}
						arrFiles.Add(this.GameDir+modName+@"\"+fileName);
					}
					else
					{
						arrFiles.Add(this.GameDir+modName+@"\"+fileName);
					}
				}
				
			}

			//Add the mod to the Installed node (sort of buffer) to continue with the installation process
			_installedNode = new InstalledNode(modName,arrFiles);

			//set the task list
			_taskList.TargetDirectory = this.GameDir+@"\"+modName;
			_taskList.Resume = false;

			// On a conflict, the outcome is only reported through the event and nothing is copied.
			if (_modsControl.modConflictExists(_installedNode) )
			{
				FireModInstalledEvent(new ModInstalledEventArgs (ModInstalleEnum.ModExists,zipFilePath,_installedNode.Name, _installedNode.Files));
				return;
			}
			else
			if (_modsControl.filesConflictExists(_installedNode))
 			{
				FireModInstalledEvent(new ModInstalledEventArgs (ModInstalleEnum.FileExists, zipFilePath,_installedNode.Name, _installedNode.Files));
				return;
			}
			else
			{
				//Create game directory for this new mod
				if (Directory.Exists(GameDir+@"\"+modName))
				{
					// An existing mod folder is deleted recursively only once the conflict checks
					// passed, so a refused import leaves the installed mod's files in place.
					Directory.Delete(GameDir+@"\"+modName,true) ;
				}
				Directory.CreateDirectory(GameDir+@"\"+modName);
				CopyFromZip(zipFilePath);
			}
		}


		#endregion


		/// <summary>
		/// Return true if the entry name resolves to a path inside the folder
		/// </summary>
		private static bool IsInsideFolder(string folder, string entryName)
		{
			try
			{
				// The trailing separator keeps "...\A" from matching a sibling "...\AB". For
				// example, the base C:\G\System\M\ with the entry ..\x resolves outside the folder
				// and returns false.
				string baseFull = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
				string entryFull = Path.GetFullPath(Path.Combine(baseFull, entryName));
				// The comparison ignores case to match the case-insensitive Windows file system.
				return entryFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				// An entry that cannot be resolved, for example one with invalid path characters,
				// counts as outside.
				return false;
			}
		}

		#region Abstractmethods

		protected override void ChangeSuffix()
		{
			//Leaving this blank since game checks the vesrion already
		}

		//=======================
		protected override bool IsModInstalled(string modName)
		{
			foreach (InstalledNode installedNode in _modsControl.GetInstalledListAsArrayList())
			{
				// This is an exact, case-sensitive name match.
				if (installedNode.Name == modName)
				{
					return true;
				}
			}
			return false;
		}

		//=======================
		public override void RemoveMod(string modName)
		{
			//Make sure is installed
			if (!this.IsModInstalled(modName))
			{
				return;
			}
			//Delete all the files first
			string [] files =  _modsControl.GetInstalledMod(modName).Files;
			try
			{
				if (null != files)
				{
					// Only listed files that still exist are deleted; missing ones are skipped.
					foreach (string file in files)
					{
						if(File.Exists(file))
						{
							File.Delete(file);
						}
					}
					//now the directory
					DeleteDirectory(GameDir+@"\"+modName);

					#region Write to Metrics
					//Add record for metrics
					try
					{
						// The metrics entry is logged only after the files and folder were
						// removed.
						Metrics.Instance.AddLogEntry(@"Delete mod "+modName +" ,game "+this.Game,modName,"Delete");
					}
					catch (Exception ex)
					{
						ErrorEventHandler(this,new RFSErrorArgs("Failed to write metrics \n"+ex.Message,""));
					}
					#endregion
				}
			}
			catch (Exception ex)
			{
				ErrorEventHandler(this,new RFSErrorArgs(ex.Message,this.GameDir+@"\"+modName));
				// Returning here skips NotifyDeleteMod, so a mod that failed to delete stays
				// listed as installed.
				return;
			}

			//Then notify
			try
			{
				_modsControl.NotifyDeleteMod(modName);
			}
			catch (Exception ex)
			{
				ErrorEventHandler(this,new RFSErrorArgs(ex.Message,modName));
			}
		}//RemoveMod

		#endregion

		#region AbstractProperties
		protected override string IndexFileName
		{
			get {return _modsIndexFile ;}
		}
		//===================
		protected override string InstalledFileName
		{
			get {return _installedModsDataFile;}
		}

		//===================
		protected override string GameRegKey
		{
			// This HKLM key is also read for "Folder" and "Version".
			get {return @"SOFTWARE\Unreal Technology\Installed Apps\UT2004";}
		}
		//===================
		protected override string GameDir
		{
			get {return _gameDir;}
		}
		//===================
		protected override string GameFTPFolder
		{
			// The trailing backslash lets a zip name be appended directly.
			get { return @"ModToaster UT2004 MODS\";}
		}
				

		protected override string ModDir (string modName)
		{
			try
			{
				string installedName =  _modsControl.GetInstalledMod(modName).Name;
				// The name is wrapped in backslashes, for example "\MyMod\"; an unknown mod
				// returns "".
				return @"\"+installedName+@"\";
			}
			catch (Exception)
			{
				return "";
			}
		}

		#endregion

	} //End of class
} //End of namespace
