/*
 * Coordinates the transfers for one game: downloading a mod's files over FTP, importing them from
 * a zip, exporting an installed mod to a zip, and fetching the update index. Each transfer fills a
 * queue in _taskList, creates a file system in _rfs, subscribes the progress forwarders and a
 * matching end handler, and then calls that handler once with null to start. Because the file
 * system raises OnProgressEnd after each file, the end handler runs again and pops the next entry.
 * When the queue is empty, the handler unsubscribes and raises OnLogicProgressEnd. Both _taskList
 * and _rfs are shared, so a second transfer replaces the first one's state, and a finished
 * download goes straight on into Import.
 */
using System;
using System.IO;
using System.Reflection;
using Environment;
using RFS;
using Mods;
using System.Diagnostics;
using System.Drawing;

namespace Logic
{
	/// <summary>
	/// Derived classes supply the game paths, the file names and the Download, Import, Export and
	/// RemoveMod entry points, and they call into the queue-driven transfer logic kept here.
	/// </summary>
	public abstract class LogicStateBase
	{
		/// <summary>
		/// The forwarding handlers below raise these events, so the UI sees the file system's
		/// progress with the original sender kept.
		/// </summary>
		public event Environment.ProgressBeginEvent OnProgressBegin = null;
		public event ProgressCreationEvent OnProgressCreation = null;
		public event ProgressEvent OnProgress = null;
		public event ProgressEndEvent OnProgressEnd = null;
		/// <summary>
		/// OnLogicProgressBegin fires before each queued file, and OnLogicProgressEnd fires when a
		/// whole transfer finishes or fails.
		/// </summary>
		public event LogicProgressEvent OnLogicProgressBegin = null;
		public event LogicProgressEvent OnLogicProgressEnd = null;

		public event ModInstalledEvent OnModInstalled = null;
		public event LogicListEvent ListEvent = null;
		public event LogicImageEvent ImageEvent = null;
		public event LogicNewsEvent NewsEvent = null;
		public event LogicErrorEvent ErrorEvent = null;

		protected readonly string _settingsFile = "modtoaster.cfg";
		/// <summary>
		/// The name of the game file list, which a full update check fetches from the game's FTP
		/// folder and which ViewCCZHFilesList later shows as text.
		/// </summary>
		private readonly string _setupGameDir = "game.lst";
		/// <summary>
		/// The current FTP or zip file system. Each transfer replaces it, and AbortDownload reads
		/// it.
		/// </summary>
		private RemoteFileSystemBase _rfs = null;

		protected ModsControl _modsControl = null;
		/// <summary>
		/// A shared queue of file paths, together with the target directory, the resume flag and
		/// the progress type; each end event takes one entry from it.
		/// </summary>
		protected cTaskList _taskList = null;

		/// <summary>
		/// The mod that is being downloaded, imported or exported. Its Files fill the queue, so it
		/// must be set before any Copy method runs.
		/// </summary>
		protected InstalledNode _installedNode = null;

		/// <summary>
		/// The retry count given to every FTP file system that this class creates.
		/// </summary>
		private int _retries = 5;

		protected void ProgressCreationEventHandler(object sender, ProgressCreationEventArgs e)
		{
			if(OnProgressCreation != null)
			{
				OnProgressCreation(sender, e);
			}
		}

		protected void ProgressBeginEventHandler(object sender, ProgressBeginEventArgs e)
		{
			if(OnProgressBegin != null)
			{
				OnProgressBegin(sender, e);
			}
		}

		protected void ProgressEventHandler(object sender, ProgressEventArgs e)
		{
			if(OnProgress != null)
			{
				OnProgress(sender, e);
			}
		}

		protected void ProgressEndEventHandler(object sender, ProgressEndEventArgs e)
		{
			if(OnProgressEnd != null)
			{
				OnProgressEnd(sender, e);
			}
		}

		/// <summary>
		/// Any remote error clears the queue and resets its target before it is reported. Text up
		/// to the first colon is dropped, so "Net: timeout" becomes " timeout". A message without a
		/// colon is kept whole, because IndexOf returns -1 and the substring then starts at 0.
		/// </summary>
		protected void ErrorEventHandler(object sender, RFS.RFSErrorArgs e)
		{
			ResetTaskList();
			if(this.ErrorEvent != null)
			{
				ErrorEvent(sender,
					new LogicErrorEventArgs(
					e.ErrorMsg.Substring(e.ErrorMsg.IndexOf(":") + 1)));
			}
		}

		protected void FireListEvent(LogicListEventArgs e)
		{
			if(ListEvent != null)
			{
				ListEvent(this, e);
			}
		}

		protected void FireImageEvent(LogicImageEventArgs e)
		{
			if(ImageEvent != null)
			{
				ImageEvent(this, e);
			}
		}

		protected void FireNewsEvent(LogicNewsEventArgs e)
		{
			if(NewsEvent != null)
			{
				NewsEvent(this, e);
			}
		}

		protected void FireModInstalledEvent(ModInstalledEventArgs e)
		{
			if(OnModInstalled != null)
			{
				// OnModInstalled gets only the arguments, with no sender.
				OnModInstalled(e);
			}
		}

		public LogicStateBase()
		{
			// The index and installed-file paths are read here through abstract properties.
			// Derived overrides of IndexFileName and InstalledFileName therefore run before any
			// derived constructor body, and they must not rely on state that body sets.
			_modsControl = new ModsControl(GetIndexFile, GetInstallFile);

			_taskList = new cTaskList();
		}

		/// <summary>
		/// An empty link throws instead of starting a process. Any other value goes to
		/// Process.Start, which opens it with the program registered for it.
		/// </summary>
		public void NavigateToUrl(string url)
		{
			if(url == "")
			{
				throw new Exception("No link found");
			}
			Process p = new Process();
			ProcessStartInfo pStartInfo   = new  ProcessStartInfo(url);
      
			p.StartInfo = pStartInfo;
			p.Start();
		}

		public abstract void Download(string displayName, bool resume);

		public abstract void NavigateToModUrl(string modName);

		public abstract bool CheckVersion();

		/// <summary>
		/// Returns the full file version string of the running assembly.
		/// </summary>
		public string GetModToasterFileVersion()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

			return myFileVersionInfo.FileVersion;
		}
		public string GetModToasterAppVersion()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

			return (myFileVersionInfo.FileMajorPart).ToString() + "." + (myFileVersionInfo.FileMinorPart).ToString();
		}
		/// <summary>
		/// Finds a preview picture for the mod and raises ImageEvent with it. The event carries
		/// null when a load fails or the mod is not installed, and no event is raised when no
		/// picture exists in either place searched.
		/// </summary>
		public void SelectMod(string modName)
		{
			// Colons are removed so the name can be used as a file name.
			modName = modName.Replace(":", "");
			// The base game is handled on its own path: its picture is in the configured game path
			// and not among a mod's files, and any failure gives a null image.
			if(modName.ToLower() == "c&c zero hour")
			{
				try
				{
					FileStream fs = new FileStream(Settings.Instance.GetGamePath() + "\\" + modName + ".jpg",
						FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					FireImageEvent(new LogicImageEventArgs(Image.FromStream(fs)));
					fs.Close();
				}
				catch
				{
					FireImageEvent(new LogicImageEventArgs(null));
				}
				return;
			}
			else
			{
				if(!IsModInstalled(modName))
				{
					FireImageEvent(new LogicImageEventArgs(null));
					return;
				}
			}
			// The first .jpg among the mod's recorded files is used. If opening it fails, the loop
			// breaks and the game directory is tried instead.
			string[] files = _modsControl.GetInstalledMod(modName).Files;
			foreach (string file in files)
			{
				if(file.EndsWith(".jpg"))
				{
					try
					{
						FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
						
						FireImageEvent(new LogicImageEventArgs(Image.FromStream(fs)));
						fs.Close();
					}
					catch
					{
						break;
					}
					return;
				}
			}

			// As a fallback, a picture named after the mod in GameDir is added to the mod's file
			// list and saved through Export, so the next call finds it in the loop above.
			try
			{
				if(System.IO.File.Exists(GameDir + "\\" + modName + ".jpg"))
				{
					_modsControl.GetInstalledMod(modName).AddFile(GameDir + "\\" + modName + ".jpg");
					_modsControl.Export();
					FileStream fs = new FileStream(GameDir + "\\" + modName + ".jpg",
						FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					FireImageEvent(new LogicImageEventArgs(Image.FromStream(fs)));
					fs.Close();
				}				
			}
			catch
			{
				FireImageEvent(new LogicImageEventArgs(null));
			}
			
		}

		/// <summary>
		/// Asks ModsControl directly, unlike the abstract IsModInstalled that derived classes
		/// define.
		/// </summary>
		public bool IsModExist(string modName)
		{
			if(_modsControl.IsModInstalled(modName))
			{
				return true;
			}
			return false;
		}

		public abstract void Play(string displayName);

		public abstract void Refresh();

		public abstract bool CheckForResume(string displayName);

		public string GetModDisplayName(string modZipName)
		{
			return _modsControl.GetModDisplayName(modZipName);
		}

		public string GetModZipName(string displayName)
		{
			return _modsControl.GetZipFileName(displayName);
		}

		public abstract Environment.GamesEnum Game{get;}

		/// <summary>
		/// Adds the mod's files to whatever the queue already holds, and relies on the caller
		/// having set TargetDirectory and Resume. Calling DownloadEndEventHandler with null starts
		/// the first download, and each later end event fetches the next file.
		/// </summary>
		protected void CopyFromFtp()
		{
			_rfs = new RemoteFtpFileSystem(Settings.Instance.RemoteDirectory,
					Settings.Instance.FtpUserName, Settings.Instance.FtpPassword, _retries);

			_rfs.Terminate = false;
			_rfs.NotifyErrorEvent += new RFSErrorEvent(ErrorEventHandler);
			_rfs.OnProgress += new ProgressEvent(ProgressEventHandler);
			_rfs.OnProgressBegin += new ProgressBeginEvent(ProgressBeginEventHandler);
			_rfs.OnProgressCreation += new ProgressCreationEvent(ProgressCreationEventHandler);
			_rfs.OnProgressEnd += new ProgressEndEvent(ProgressEndEventHandler);
			// OnProgressEnd has two subscribers. The forwarder runs first and the chaining handler
			// second, in the order they were added.
			_rfs.OnProgressEnd += new ProgressEndEvent(DownloadEndEventHandler);

			for(int i = 0; i < _installedNode.Files.Length; i++)
			{
				_taskList.TaskList.Add(_installedNode.Files[i]);
			}
			_taskList.ProgressType = ProgressTypeEnum.Download;

			DownloadEndEventHandler(null, null);
		}

		/// <summary>
		/// Silent mode fetches only the index file with a separate file system and only reports
		/// metrics when it ends. Otherwise the index and the game list are both queued through
		/// _rfs, with full progress reporting.
		/// </summary>
		public void CheckForUpdates(bool silentMode)
		{
			if(silentMode)
			{
				RemoteFtpFileSystem rem = new RemoteFtpFileSystem(Settings.Instance.RemoteDirectory, 
					Settings.Instance.FtpUserName, Settings.Instance.FtpPassword, _retries);

				rem.OnProgressEnd += new ProgressEndEvent(ProgressEndEventHandler);
				rem.OnProgressEnd += new ProgressEndEvent(SilentCheckForUpdatesEndEventHandler);				
				rem.CopyFromRFS(GameFTPFolder + IndexFileName,
					Settings.Instance.CurrentDirectory, false);
			}
			else
			{
				_taskList.TaskList.Clear();
				_taskList.TaskList.Add(GameFTPFolder + IndexFileName);
				_taskList.TaskList.Add(GameFTPFolder + "\\" + _setupGameDir);
				_taskList.TargetDirectory = Settings.Instance.CurrentDirectory;
				_taskList.ProgressType = ProgressTypeEnum.CheckForUpdates;

				_rfs = new RemoteFtpFileSystem(Settings.Instance.RemoteDirectory, 
					Settings.Instance.FtpUserName, Settings.Instance.FtpPassword, _retries);

				_rfs.NotifyErrorEvent += new RFSErrorEvent(ErrorEventHandler);
				_rfs.OnProgress += new ProgressEvent(ProgressEventHandler);
				_rfs.OnProgressBegin += new ProgressBeginEvent(ProgressBeginEventHandler);
				_rfs.OnProgressCreation += new ProgressCreationEvent(ProgressCreationEventHandler);
				_rfs.OnProgressEnd += new ProgressEndEvent(ProgressEndEventHandler);
				_rfs.OnProgressEnd += new ProgressEndEvent(CheckForUpdatesEndEventHandler);

				// Starts the queue; the null arguments mean that no file has finished yet.
				CheckForUpdatesEndEventHandler(this, null);
			}
		}

		public abstract void CleanGameDir();

		/// <summary>
		/// The queued names are full paths, but ImportEndEventHandler passes on only the part after
		/// the last backslash. If starting the first extraction throws, the half-installed mod is
		/// removed, an error is reported and the view is refreshed.
		/// </summary>
		protected void CopyFromZip(string zipFileName)
		{
			_rfs = new RemoteZipFileSystem(zipFileName);

			_rfs.Terminate = false;
			_rfs.NotifyErrorEvent += new RFSErrorEvent(ErrorEventHandler);
			_rfs.OnProgress += new ProgressEvent(ProgressEventHandler);
			_rfs.OnProgressBegin += new ProgressBeginEvent(ProgressBeginEventHandler);
			_rfs.OnProgressCreation += new ProgressCreationEvent(ProgressCreationEventHandler);
			_rfs.OnProgressEnd += new ProgressEndEvent(ProgressEndEventHandler);
			_rfs.OnProgressEnd += new ProgressEndEvent(ImportEndEventHandler);

			for(int i = 0; i < _installedNode.Files.Length; i++)
			{
				_taskList.TaskList.Add(_installedNode.Files[i]);
			}
			_taskList.ProgressType = ProgressTypeEnum.Import;

			try
			{
				ImportEndEventHandler(this, null);
			}
			catch
			{
				RemoveMod(_installedNode.Name);
				ErrorEventHandler(this, new RFSErrorArgs("Failed to import mod from zip file!", "zipFileName"));
				Refresh();
			}
		}
		/// <summary>
		/// Clears the queue first, then writes every file of _installedNode into a zip named after
		/// the mod, inside the target directory set before the call.
		/// </summary>
		protected void CopyToZip()
		{
			_taskList.TaskList.Clear();
			_rfs = new RemoteZipFileSystem(_taskList.TargetDirectory + "\\" + _installedNode.Name + ".zip");

			_rfs.Terminate = false;
			_rfs.NotifyErrorEvent += new RFSErrorEvent(ErrorEventHandler);
			_rfs.OnProgress += new ProgressEvent(ProgressEventHandler);
			_rfs.OnProgressBegin += new ProgressBeginEvent(ProgressBeginEventHandler);
			_rfs.OnProgressCreation += new ProgressCreationEvent(ProgressCreationEventHandler);
			_rfs.OnProgressEnd += new ProgressEndEvent(ProgressEndEventHandler);
			_rfs.OnProgressEnd += new ProgressEndEvent(ExportEndEventHandler);

			for(int i = 0; i < _installedNode.Files.Length; i++)
			{
				_taskList.TaskList.Add(_installedNode.Files[i]);
			}
			_taskList.ProgressType = ProgressTypeEnum.Export;

			ExportEndEventHandler(this, null);
		}
		
		/// <summary>
		/// Only sets Terminate on the current file system; before any transfer has been created, it
		/// does nothing.
		/// </summary>
		public void AbortDownload()
		{
			if(_rfs != null)
			{
				_rfs.Terminate = true;
			}
		}

		/// <summary>
		/// Both paths are in the application's current directory, and the constructor gives them to
		/// ModsControl.
		/// </summary>
		protected string GetIndexFile
		{
			get
			{
				return Settings.Instance.CurrentDirectory + "\\" + IndexFileName;
			}
		}
		
		protected string GetInstallFile
		{
			get
			{
				return Settings.Instance.CurrentDirectory + "\\" + InstalledFileName;
			}
		}
				
		public abstract void Export(string modName, string targetDirectory);
		public abstract void Import(string zipFilePath, string modName);

		public abstract void RemoveMod(string modName);

		protected abstract string GameDir{ get; }
		protected abstract string GameFTPFolder{ get; }
		protected abstract string GameRegKey{ get; }

		protected abstract string ModDir(string modName);

		protected abstract bool IsModInstalled(string modName);


		protected abstract string IndexFileName { get; }
		protected abstract string InstalledFileName { get; }
		/// <summary>
		/// Called after every import completion, both on success and when registering the mod
		/// fails.
		/// </summary>
		protected abstract void ChangeSuffix();

		/// <summary>
		/// Removes subdirectories recursively, reports each one that cannot be deleted as an error
		/// and keeps going. dirPath itself is removed only when no files remain directly in it, so
		/// a root that holds files is kept.
		/// </summary>
		protected void DeleteDirectory(string dirPath)
		{
			string[] dirs = System.IO.Directory.GetDirectories(dirPath);
			foreach(string d in dirs)
			{
				if(System.IO.Directory.GetDirectories(d).Length != 0)
				{
					DeleteDirectory(d);
				}
				try
				{
					// The recursion above has already removed a child that held no files.
					if(System.IO.Directory.Exists(d))
					{
						System.IO.Directory.Delete(d, true);
					}
				}
				catch
				{
					ErrorEventHandler(this, new RFSErrorArgs("Failed to delete " + d, d));
				}
			
			}
			string[] files = System.IO.Directory.GetFiles(dirPath);
			if(files.Length == 0)
			{
				System.IO.Directory.Delete(dirPath, true);
			}
		}
		
		/// <summary>
		/// Empties the queue and sets its target back to the current directory, which is the
		/// default target.
		/// </summary>
		protected void ResetTaskList()
		{
			_taskList.TaskList.Clear();
			_taskList.TargetDirectory = Settings.Instance.CurrentDirectory;
		}
		/// <summary>
		/// Opens the PDF named after the mod in GameDir with its registered program. A missing file
		/// or a failed start becomes an error event instead of an exception.
		/// </summary>
		public void ViewModManual(string modName)
		{
			string path = GameDir + "\\" + modName + ".pdf";
			if(System.IO.File.Exists(path))
			{
				Process p = new Process();
				ProcessStartInfo pStartInfo   = new  ProcessStartInfo(path);
      				
				p.StartInfo = pStartInfo;
				try
				{
					p.Start();
				}
				catch
				{
					ErrorEventHandler(this, new RFSErrorArgs("Failed to run manual for " + modName, " "));
				}
			}
			else
			{
				ErrorEventHandler(this, new RFSErrorArgs(modName + ".pdf not found!", " "));
			}

		}
		/// <summary>
		/// Copies the game list to a .txt file beside it, overwriting any earlier copy, and opens
		/// that copy in Notepad. The path is quoted so that spaces in it survive.
		/// </summary>
		public void ViewCCZHFilesList()
		{
			string path = Settings.Instance.CurrentDirectory + "\\" + _setupGameDir;
			if(System.IO.File.Exists(path))
			{
				System.IO.File.Copy(path, path.Replace(".lst", ".txt"), true);
				Process p = new Process();
				ProcessStartInfo pStartInfo   = new  ProcessStartInfo("notepad.exe"
					, "\"" + path.Replace(".lst", ".txt") + "\"");

				p.StartInfo = pStartInfo;
				try
				{
					p.Start();
				}
				catch
				{
					ErrorEventHandler(this, new RFSErrorArgs("Failed to open  " + path + "!", " "));
				}
			}
			else
			{
				ErrorEventHandler(this, new RFSErrorArgs(path + " not found!", " "));
			}
		
		}


		/// <summary>
		/// Hands off to ShowCleanedList, which does nothing unless a derived class overrides it.
		/// </summary>
		public void ViewRelocatedFilesList()
		{
			ShowCleanedList();
		}
		

		protected void ImportEndEventHandler(object sender, Environment.ProgressEndEventArgs e)
		{
			// End states other than Idle are ignored, so only a finished file moves the queue on.
			if((e != null) && (e.ProgressEndEnum != ProgressEndEnum.Idle))
			{
				return;
			}
			// One failed file stops the whole import: the queue is dropped and the partial .swp
			// file in GameDir is deleted.
			if((e != null) && !e.Success)
			{
				_taskList.TaskList.Clear();
				System.IO.File.Delete(GameDir + e.FileName + ".swp");
				
				OnLogicProgressEnd(this, new LogicProgressEventArgs(_taskList.ProgressType, "", true));

				return;
			}
			// The queue is empty, so the handler unsubscribes first to keep stray end events from
			// running it again, then registers the mod. A new delegate removes the old one because
			// delegates are equal when their target and method match.
			if(_taskList.TaskList.Count == 0)
			{
				_rfs.NotifyErrorEvent -= new RFSErrorEvent(ErrorEventHandler);
				_rfs.OnProgress -= new ProgressEvent(ProgressEventHandler);
				_rfs.OnProgressBegin -= new ProgressBeginEvent(ProgressBeginEventHandler);
				_rfs.OnProgressCreation -= new ProgressCreationEvent(ProgressCreationEventHandler);
				_rfs.OnProgressEnd -= new ProgressEndEvent(ProgressEndEventHandler);
				_rfs.OnProgressEnd -= new ProgressEndEvent(ImportEndEventHandler);
				
				try
				{
					// File names are lowercased before the mod is recorded. If registering fails,
					// progress still ends and ChangeSuffix still runs.
					_installedNode.FilesToLower();
					_modsControl.NotifyModDownload(_installedNode);
				}
				catch(Exception ex)
				{
					ErrorEventHandler(this, new RFSErrorArgs(ex.Message, _installedNode.Files[0]));
					OnLogicProgressEnd(this, new LogicProgressEventArgs(_taskList.ProgressType, "", true));
					ChangeSuffix();
					return;
				}
				OnLogicProgressEnd(this, new LogicProgressEventArgs(_taskList.ProgressType, _installedNode.Files[0], true));
				ChangeSuffix();
				// The downloaded zip in GameDir is deleted once the mod is imported. A failed
				// delete is reported but does not undo the install.
				try
				{
					string path = GameDir + _modsControl.GetZipFileName(_installedNode.Name);
					System.IO.File.Delete(path);
				}
				catch(Exception)
				{
					ErrorEventHandler(this, new RFSErrorArgs("Unable to delete " + _modsControl.GetZipFileName(_installedNode.Name),
						_modsControl.GetZipFileName(_installedNode.Name)));
				}
				return;
			}

			string fileName = (string)_taskList.TaskList[0];

			_taskList.TaskList.RemoveAt(0);

			if(OnLogicProgressBegin != null)
			{
				OnLogicProgressBegin(this, new LogicProgressEventArgs(_taskList.ProgressType, "", true));
			}
			// Only the name after the last backslash is passed, so mods\x\a.big becomes a.big, the
			// name looked up in the zip.
			_rfs.CopyFromRFS(fileName.Substring(fileName.LastIndexOf("\\") + 1),
				_taskList.TargetDirectory, _taskList.Resume);
		}

		/// <summary>
		/// Follows the same queue pattern as import, but writes each file into the zip, and it does
		/// not check whether a file succeeded.
		/// </summary>
		protected void ExportEndEventHandler(object sender, Environment.ProgressEndEventArgs e)
		{
			if((e != null) && (e.ProgressEndEnum != ProgressEndEnum.Idle))
			{
				return;
			}
			if(_taskList.TaskList.Count == 0)
			{
				_rfs.NotifyErrorEvent -= new RFSErrorEvent(ErrorEventHandler);
				_rfs.OnProgress -= new ProgressEvent(ProgressEventHandler);
				_rfs.OnProgressBegin -= new ProgressBeginEvent(ProgressBeginEventHandler);
				_rfs.OnProgressCreation -= new ProgressCreationEvent(ProgressCreationEventHandler);
				_rfs.OnProgressEnd -= new ProgressEndEvent(ProgressEndEventHandler);
				_rfs.OnProgressEnd -= new ProgressEndEvent(ExportEndEventHandler);
				
				OnLogicProgressEnd(this, new LogicProgressEventArgs(_taskList.ProgressType, "", true));
				return;
			}
			
			string fileName = (string)_taskList.TaskList[0];

			_taskList.TaskList.RemoveAt(0);
			// LastFile tells the zip file system whether this entry is the last one, and it is
			// decided after the entry is taken off the queue. With two files queued, the first
			// copy gets false and the second gets true.
			if(_taskList.TaskList.Count == 0)
			{
				_rfs.LastFile = true;
			}
			else
			{
				_rfs.LastFile = false;
			}
			if(OnLogicProgressBegin != null)
			{
				OnLogicProgressBegin(this, new LogicProgressEventArgs(_taskList.ProgressType, "", true));
			}
			_rfs.CopyToRFS(fileName);

		}

		/// <summary>
		/// Takes one file per Idle end event. On failure the queue is dropped and progress ends
		/// with the .swp path and a false flag. After the last file, the zip is handed to Import,
		/// which starts the import chain.
		/// </summary>
		protected void DownloadEndEventHandler(object sender, Environment.ProgressEndEventArgs e)
		{
			if((e != null) && (e.ProgressEndEnum != ProgressEndEnum.Idle))
			{
				return;
			}
			if((e != null) && !e.Success)
			{
				_taskList.TaskList.Clear();
				OnLogicProgressEnd(this, new LogicProgressEventArgs(_taskList.ProgressType, GameDir + e.FileName + ".swp", false));

				return;
			}
			if(_taskList.TaskList.Count == 0)
			{
				_rfs.NotifyErrorEvent -= new RFSErrorEvent(ErrorEventHandler);
				_rfs.OnProgress -= new ProgressEvent(ProgressEventHandler);
				_rfs.OnProgressBegin -= new ProgressBeginEvent(ProgressBeginEventHandler);
				_rfs.OnProgressCreation -= new ProgressCreationEvent(ProgressCreationEventHandler);
				_rfs.OnProgressEnd -= new ProgressEndEvent(ProgressEndEventHandler);
				_rfs.OnProgressEnd -= new ProgressEndEvent(DownloadEndEventHandler);
				// Here e is the end event of the last file; a failed file has already returned in
				// the branch above.
				if(e.Success)
				{
					Import(_taskList.TargetDirectory + "\\" + _modsControl.GetZipFileName(_installedNode.Name)
						, _installedNode.Name);
				}
				// The log entry is recorded under "Download" with the mod's name.
				Metrics.Instance.AddLogEntry("The mod " + _installedNode.Name + " downloaded and installed ", _installedNode.Name, "Download");
				return;
			}
			
			string fileName = (string)_taskList.TaskList[0];

			_taskList.TaskList.RemoveAt(0);
			if(OnLogicProgressBegin != null)
			{
				OnLogicProgressBegin(this, new LogicProgressEventArgs(_taskList.ProgressType, "", true));
			}
			_rfs.CopyFromRFS(fileName, _taskList.TargetDirectory, _taskList.Resume);
		}

		/// <summary>
		/// Downloads each queued update file into TargetDirectory. Once the queue is empty, it
		/// reports metrics and calls ModsControl.Import before progress ends.
		/// </summary>
		protected void CheckForUpdatesEndEventHandler(object sender, Environment.ProgressEndEventArgs e)
		{
			if((e != null) && (e.ProgressEndEnum != ProgressEndEnum.Idle))
			{
				return;
			}
			if(_taskList.TaskList.Count == 0)
			{
				Metrics.Instance.ReportMetrics();
				_rfs.NotifyErrorEvent -= new RFSErrorEvent(ErrorEventHandler);
				_rfs.OnProgress -= new ProgressEvent(ProgressEventHandler);
				_rfs.OnProgressBegin -= new ProgressBeginEvent(ProgressBeginEventHandler);
				_rfs.OnProgressCreation -= new ProgressCreationEvent(ProgressCreationEventHandler);
				_rfs.OnProgressEnd -= new ProgressEndEvent(ProgressEndEventHandler);
				_rfs.OnProgressEnd -= new ProgressEndEvent(CheckForUpdatesEndEventHandler);
				_modsControl.Import();
			
				OnLogicProgressEnd(this, new LogicProgressEventArgs(_taskList.ProgressType, "", true));
				return;
			}
			
			string fileName = (string)_taskList.TaskList[0];

			_taskList.TaskList.RemoveAt(0);
			if(OnLogicProgressBegin != null)
			{
				OnLogicProgressBegin(this, new LogicProgressEventArgs(_taskList.ProgressType, "", true));
			}
			// Update files are always fetched whole, whatever the Resume flag says.
			_rfs.CopyFromRFS(fileName, _taskList.TargetDirectory, false);
		}

		/// <summary>
		/// Used only by silent checks, which raise no logic progress events.
		/// </summary>
		protected void SilentCheckForUpdatesEndEventHandler(object sender, Environment.ProgressEndEventArgs e)
		{
			Metrics.Instance.ReportMetrics();
		}

		/// <summary>
		/// Gives the UI the address of the news page through NewsEvent instead of opening it here.
		/// </summary>
		public void ShowNews()
		{
			FireNewsEvent(new LogicNewsEventArgs("http://www.toaster-news.example/toasternews.html"));
		}

		/// <summary>
		/// Optional hooks for derived classes. The base versions do nothing, and CheckGameDir
		/// returns false.
		/// </summary>
		public virtual void GetGameConfig(string url){}
		public virtual bool CheckGameDir(){return false;}
		public virtual void RestoreGameDir(){}
		public virtual void PrintList(){}
		public virtual void ShowCleanedList(){}


	}
}
