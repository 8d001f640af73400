/*
 * Manages mods for a game whose folder comes from the program settings. Mod archives unpack
 * straight into the game folder, and an installed mod's .big files are kept under .mod names; Play
 * renames them to .big for the run and back afterward. A downloaded game.lst in the settings' MT
 * folder lists the game's own files and folders. CheckGameDir compares the game folder with it,
 * CleanGameDir moves the extras to a relocation folder, RestoreGameDir moves them back, and
 * ShowCleanedList and PrintList display them. Each folder scan resets the shared static FileSystem
 * map first.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Net;
using System.Drawing;
using System.Drawing.Printing;

namespace Logic
{
	public class CnCGeneralsState: LogicStateBase
	{
		/// <summary>
		/// Game folder taken from the settings; it stays null when the lookup throws in the
		/// constructor.
		/// </summary>
		private string _gameDir;
		/// <summary>
		/// Open reader over game.lst. PrintList sets it before printing, and the PrintListPage
		/// calls, one per page, read it in turn.
		/// </summary>
		private TextReader _printReader;

		private readonly string _modsIndexFile = "cncgenerals.mi";
		private readonly string _installedModsDataFile = "cncgenerals.md";

		public CnCGeneralsState()
		{
			try
			{
				_gameDir = Environment.Settings.Instance.GetGamePath();
			}
			catch{}
		}

		/// <summary>
		/// Downloads url into game.lst in the MT folder in 8 KB chunks, replacing any existing
		/// file. Every failure is swallowed, so a caller learns of success only by checking whether
		/// game.lst exists afterward, as CheckGameDir and CleanGameDir do.
		/// </summary>
		public override void GetGameConfig(string url)
		{
			try
			{
				string MtPath = Environment.Settings.Instance.GetMtPath();
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
				HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
				Stream respStream = resp.GetResponseStream();
				FileStream fs = new FileStream (MtPath + "\\game.lst", FileMode.Create, FileAccess.Write);
				byte[] buffer = new byte[8192];
				int bytesRead = 0;
				// Read returns 0 only at the end of the response, which ends the loop; shorter
				// reads are written as they arrive.
				do
				{
					bytesRead = respStream.Read(buffer, 0, buffer.Length);

					if (bytesRead != 0)
					{
						fs.Write (buffer, 0, bytesRead);
					}

				} while (bytesRead > 0);
				fs.Close();
			}
			catch{}
		}

		public override Environment.GamesEnum Game
		{
			get { return Environment.GamesEnum.CnCGenerals; }
		}

		/// <summary>
		/// Works like the other game's Download, but the target is the game folder itself, because
		/// mod archives unpack there.
		/// </summary>
		public override void Download(string displayName, bool resume)
		{
			try
			{
				string fileName = _modsControl.GetZipFileName(displayName);
				ArrayList fileList = new ArrayList();
				fileList.Add(GameFTPFolder + fileName);
				_installedNode = new Mods.InstalledNode(displayName, fileList);
				_taskList.TargetDirectory = GameDir;
				_taskList.Resume = resume;
				CopyFromFtp();
			}
			catch(Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs("download error! " + e.Message, _modsControl.GetZipFileName(displayName)));
			}
		}

		/// <summary>
		/// Any exception from the URL lookup or the navigation is reported as no mod having been
		/// selected.
		/// </summary>
		public override void NavigateToModUrl(string modName)
		{
			string url = "";
			try
			{
				url = _modsControl.GetModUrl(modName);
				NavigateToUrl(url);
			}
			catch{ErrorEventHandler(this, new RFS.RFSErrorArgs("No mod was selected!", modName));}
		}

		/// <summary>
		/// Supported means only that the settings return a game path without throwing.
		/// </summary>
		public override bool CheckVersion()
		{
			try
			{
				Environment.Settings.Instance.GetGamePath();
				return true;
			}
			catch{return false;}
		}

		/// <summary>
		/// Starts generals.exe and blocks until it exits. For a mod, each non-image file is
		/// switched from its .mod name to its .big name before the launch and back to .mod after
		/// the game closes, so the mod's archives carry .big names only while the game runs.
		/// </summary>
		public override void Play(string displayName)
		{
			try
			{
				if (!CheckVersion())
				{
					ErrorEventHandler(this, new RFS.RFSErrorArgs(Game.ToString() + "version is not supported", "Unknown file"));
					return;
				}
			}
			catch{ErrorEventHandler(this, new RFS.RFSErrorArgs(Game.ToString() + " is not installed", "Unknown file")); return;}
               
			Mods.InstalledNode modNode = null;
			// This display name stands for the game without a mod, so it is treated like null and
			// no files are renamed.
			if (displayName == "C&C Zero Hour")
				displayName = null;
			if (displayName != null)
			{
				modNode = _modsControl.GetInstalledMod(displayName);
				// A missing mod, or one with no files, returns without launching.
				if (modNode == null || modNode.Files.Length == 0)
					return;
				foreach(string file in modNode.Files)
				{
					if (!file.EndsWith(".jpg"))
						if (File.Exists(file.Replace(".big", ".mod")))
							File.Move(file.Replace(".big", ".mod"), file.Replace(".mod", ".big"));
				}
				try
				{
					Metrics.Instance.AddLogEntry("Play mod " + displayName + " ,game " + this.Game, displayName, "Play");
				}
				catch(Exception e)
				{
					ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to write metrics \n" + e.Message, ""));
				}
			}

       
			System.Diagnostics.Process process = new System.Diagnostics.Process();
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(GameDir + "generals.exe");

			process.StartInfo = startInfo;
			try
			{
				process.Start();
				process.WaitForExit();
				process.Close();
			}
			catch { ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to run " + displayName, "")); }
			// modNode is always set here, because an unknown mod already returned above.
			if (displayName != null)
			{
				foreach(string file in modNode.Files)
				{
					if (!file.EndsWith(".jpg"))
						if (File.Exists(file))
							File.Move(file, file.Replace(".big", ".mod"));
				}
			}
		}

		public override void Refresh()
		{
			string[] installedMods = _modsControl.GetInstalledList();
			string[] notInstalled = _modsControl.GetNotInstalledList();
			FireListEvent(new LogicListEventArgs(installedMods, notInstalled));
		}

		/// <summary>
		/// Returns true when the game folder holds anything game.lst does not list: a top-level
		/// folder not under :folders:, or a file at any depth, other than .jpg or .mod, not under
		/// :files:. Returns false when the list cannot be fetched or read, and when everything
		/// matches.
		/// </summary>
		public override bool CheckGameDir()
		{
			string gameDir = Environment.Settings.Instance.GetGamePath();
			string mtDir = Environment.Settings.Instance.GetMtPath();
			if (!File.Exists(mtDir + "\\game.lst"))
			{
				GetGameConfig("http://www.modlist.example/game.lst");
			}
			if (File.Exists(mtDir + "\\game.lst"))
			{
				ArrayList files = new ArrayList();
				ArrayList folders = new ArrayList();
				// The game folder itself is seeded as a known folder.
				folders.Add(gameDir.ToLower());
				TextReader reader = new StreamReader(mtDir + "\\game.lst");
				string section = "";
				string line;
				try
				{
					while ((line = reader.ReadLine()) != null)
					{
						// Names are lower-cased, trailing spaces trimmed and written with this
						// system's separator; a ":files:" or ":folders:" line selects the section
						// for the lines after it, and lines before any header are dropped.
						line = line.ToLower().TrimEnd().Replace('\\', Path.DirectorySeparatorChar);
						if (line != "")
						{
							if (line == ":files:" || line == ":folders:")
							{
								section = line;
							}
							else
							{
								switch(section)
								{
									case ":files:":
										// Entries are joined to the game path as stored and
										// lower-cased. With game path C:\G\ the line
										// Data\INI\a.ini becomes c:\g\data\ini\a.ini, which is
										// then compared with names on disk lower-cased the same
										// way.
										files.Add((gameDir + line).ToLower());
										break;

									case ":folders:":
										folders.Add((gameDir + line).ToLower());
										break;
								}
							}
						}
					}
				}
				catch
				{
					return false;
				}
				reader.Close();
				// Only the folders directly inside the game folder are compared with the list; the
				// first unknown one ends the check with true.
				string[] dirs = Directory.GetDirectories(gameDir);
				foreach (string dirFull in dirs)
				{
					string dir = dirFull.ToLower();
					bool dirExists = false;
					foreach (string cfgDirFull in folders)
					{
						if (cfgDirFull == dir)
						{
							dirExists = true;
							break;
						}
					}
					if (!dirExists)
						return true;
				}
				// The shared map is cleared before each scan because MapDirectory only appends;
				// after the scan it holds every file below the game folder.
				FileSystem.ResetMap();
				FileSystem.MapDirectory(gameDir);
				foreach (string fileNameFromCfg in FileSystem.DirectoryContent)
				{
					string fileName = fileNameFromCfg.ToLower();
					if (!fileName.EndsWith(".jpg") && !fileName.EndsWith(".mod"))
					{
						bool fileExists = false;
						foreach (string cfgFileFull in files)
						{
							if (cfgFileFull == fileName)
							{
								fileExists = true;
								break;
							}
						}
						if (!fileExists)
							return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Reads game.lst the same way as CheckGameDir and relocates what the list leaves out into
		/// the MT2 Relocated Files folder. Unknown top-level folders are copied there whole and
		/// then deleted, and unknown files are moved. Each failing item is skipped silently, and
		/// nothing is relocated when game.lst is missing or unreadable.
		/// </summary>
		public override void CleanGameDir()
		{
			string gameDir = Environment.Settings.Instance.GetGamePath();
			string mtDir = Environment.Settings.Instance.GetMtPath();
			if (!Directory.Exists(mtDir + "\\MT2 Relocated Files"))
			{
				Directory.CreateDirectory (mtDir + "\\MT2 Relocated Files");
			}
			string tempDir = mtDir + "\\MT2 Relocated Files\\";
			if (!File.Exists(mtDir + "\\game.lst"))
			{
				GetGameConfig("http://www.modlist.example/game.lst");
			}
			if (File.Exists(mtDir + "\\game.lst"))
			{
				ArrayList files = new ArrayList();
				ArrayList folders = new ArrayList();
				folders.Add(gameDir.ToLower());
				TextReader reader = new StreamReader(mtDir + "\\game.lst");
				string section = "";
				string line;
				try
				{
					while ((line = reader.ReadLine()) != null)
					{
						line = line.ToLower().TrimEnd().Replace('\\', Path.DirectorySeparatorChar);
						if (line != "")
						{
							if (line == ":files:" || line == ":folders:")
							{
								section = line;
							}
							else
							{
								switch(section)
								{
									case ":files:":
										files.Add((gameDir + line).ToLower());
										break;

									case ":folders:":
										folders.Add((gameDir + line).ToLower());
										break;
								}
							}
						}
					}
				}
				catch {return;}
				reader.Close();
				string[] dirs = Directory.GetDirectories(gameDir);
				foreach (string dirFull in dirs)
				{
					string dir = dirFull.ToLower();
					bool dirExists = false;
					foreach (string cfgDirFull in folders)
					{
						if (cfgDirFull == dir)
						{
							dirExists = true;
							break;
						}
					}
					if (!dirExists)
					{
						try
						{
							// This copies and then deletes rather than moving; if the copy throws,
							// the delete is never reached and the folder stays in place.
							FileSystem.CopyDirectory(dirFull, tempDir + Path.GetFileName(dirFull));
							Directory.Delete(dirFull, true);
						}
						catch
						{
						}
					}
				}
				FileSystem.ResetMap();
				FileSystem.MapDirectory(gameDir);
				foreach (string fileName in FileSystem.DirectoryContent)
				{
					// The map is taken after the folder moves, so entries under a relocated folder
					// no longer exist and are skipped.
					if (File.Exists(fileName))
					{
						string file = fileName.ToLower();
						if (!file.EndsWith(".jpg") && !file.EndsWith(".mod"))
						{
							bool fileExists = false;
							foreach (string cfgFileFull in files)
							{
								if (cfgFileFull == file)
								{
									fileExists = true;
									break;
								}
							}
							if (!fileExists)
							{
								try
								{
									// The path under the game folder is kept, so that Restore puts the
									// file back where it was.
									string target = tempDir + fileName.Substring(gameDir.Length);
									// With game path C:\G\, the file C:\G\Data\x.txt goes to
									// Data\x.txt inside the relocation folder, and that subfolder
									// is created first.
									Directory.CreateDirectory(Path.GetDirectoryName(target));
									File.Move(fileName, target);
								}
								catch
								{
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Puts relocated files back into the game folder; it returns at once when there is no
		/// relocation folder.
		/// </summary>
		public override void RestoreGameDir()
		{
			string mtDir = Environment.Settings.Instance.GetMtPath();
			string gameDir = Environment.Settings.Instance.GetGamePath();
			if (!Directory.Exists(mtDir + "\\MT2 Relocated Files"))
			{
				return;
			}
			FileSystem.ResetMap();
			FileSystem.MapDirectory(mtDir + "\\MT2 Relocated Files");
			string mtReplaced = mtDir.Replace("\\", "/");
			foreach (string fileName in FileSystem.DirectoryContent)
			{
				string file = fileName.Replace("\\", "/");
				// The pattern is a character class of the MT path's characters (escaped, "]" and "-"
				// included), so it skips the first character not in that set and captures the rest.
				Match regmatch = Regex.Match(file, "[^" + Regex.Escape(mtReplaced).Replace("]", "\\]").Replace("-", "\\-") + "](?<filename>.+)", RegexOptions.IgnoreCase|RegexOptions.Compiled);
				if (regmatch.Success)
				{
					// The captured remainder is turned back into backslash form, cut after its
					// first backslash, and split at its last backslash into a relative folder and
					// a file name.
					file = regmatch.Groups["filename"].Value.Replace("/", "\\");
					file = file.Substring(file.IndexOf("\\") + 1);
					string path = file.Substring(0, file.LastIndexOf("\\") + 1);
					file = file.Substring(file.LastIndexOf("\\") + 1);
					DirectoryInfo dirInfo = new DirectoryInfo (gameDir);
					try
					{
						dirInfo.CreateSubdirectory (path);
					}
					catch{}
					try
					{
						// File.Copy does not overwrite, so a file that exists again in the game
						// folder is not restored; only a copied file leaves the relocation folder.
						File.Copy (fileName, gameDir + path + file);
						File.Delete(fileName);
					}
					catch{}
				}
			}
			try
			{
				// The relocation folder goes only when no file was left in it.
				if (Directory.GetFiles(mtDir + "\\MT2 Relocated Files", "*", SearchOption.AllDirectories).Length == 0)
					Directory.Delete(mtDir + "\\MT2 Relocated Files\\", true);
			}
			catch{}
		}

		/// <summary>
		/// Writes every relocated file path to cleanlist.tmp in the MT folder, overwriting any
		/// earlier list, and opens it in notepad.exe. A missing relocation folder is reported
		/// instead.
		/// </summary>
		public override void ShowCleanedList()
		{
			string mtDir = Environment.Settings.Instance.GetMtPath();
			FileSystem.ResetMap();
			try
			{
				FileSystem.MapDirectory(mtDir + "\\MT2 Relocated Files");
			}
			catch
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs("No allocated files found", " "));
				return;
			}
			TextWriter writer = new StreamWriter(mtDir + "\\cleanlist.tmp", false);
			foreach (string fileName in FileSystem.DirectoryContent)
			{
				writer.WriteLine(fileName);
			}
			writer.Close();
			System.Diagnostics.Process process = new System.Diagnostics.Process();
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("notepad.exe", "\"" + mtDir + "\\cleanlist.tmp\"");

			process.StartInfo = startInfo;
			try
			{
				// Started without WaitForExit, so this call returns while the viewer stays open.
				process.Start();
			}
			catch { ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to open view"+ mtDir + "\\cleanlist.tmp", " ")); }
		}

		/// <summary>
		/// Prints the lines of game.lst in the MT folder; a missing list or a printer failure throws.
		/// </summary>
		public override void PrintList()
		{
			// _printReader must be open before Print, which raises PrintPage for each page before
			// it returns. The finally closes the reader even when printing throws.
			PrintDocument pd = new PrintDocument();
			string mtDir = Environment.Settings.Instance.GetMtPath();
			pd.DocumentName = mtDir + "\\game.lst";
			_printReader = new StreamReader(pd.DocumentName);
			pd.PrintPage += new PrintPageEventHandler(PrintListPage);
			try
			{
				pd.Print();
			}
			finally
			{
				_printReader.Close();
			}
		}

		/// <summary>
		/// Draws the list's lines one under another inside the page's margins; what does not fit
		/// goes on the next page.
		/// </summary>
		private void PrintListPage(object sender, PrintPageEventArgs e)
		{
			// Drawn in points; the margins are given in hundredths of an inch.
			e.Graphics.PageUnit = GraphicsUnit.Point;
			Font font = new Font("Consolas", 10);
			float lineHeight = font.GetHeight(e.Graphics);
			// A top margin of 100 hundredths of an inch becomes 100 × 0.72 = 72 points, one inch
			// down; the bottom margin converts the same way.
			float y = e.MarginBounds.Top * 0.72f;
			string line;
			// A line is drawn only if it fits fully above the bottom margin. The fit check comes
			// before ReadLine, so no line is read and lost at a page break.
			while (y + lineHeight <= e.MarginBounds.Bottom * 0.72f && (line = _printReader.ReadLine()) != null)
			{
				e.Graphics.DrawString(line, font, Brushes.Black, e.MarginBounds.Left * 0.72f, y);
				y += lineHeight;
			}
			// Peek shows whether any text is left; if so, the print system calls this handler
			// again for the next page.
			e.HasMorePages = _printReader.Peek() != -1;
			font.Dispose();
		}

		/// <summary>
		/// A .swp file in the game folder marks a partial download. A finished archive there is
		/// renamed to the .swp name, so it also counts as resumable.
		/// </summary>
		public override bool CheckForResume(string displayName)
		{
			string zipFileName = _modsControl.GetZipFileName(displayName);
			if (File.Exists(GameDir + zipFileName + ".swp"))
			{
				return true;
			}
			if (File.Exists(GameDir + zipFileName))
			{
				File.Move(GameDir + zipFileName, GameDir + "" + zipFileName + ".swp");
				return true;
			}
			return false;
		}
        
		/// <summary>
		/// Before zipping, each file found under its .mod name is renamed to its stored .big name,
		/// so the archive holds the active names. The handler attached to OnLogicProgressEnd
		/// renames them back once the copy ends.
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
				foreach(string file in fileArrayList)
				{
					if(File.Exists(file.Replace(".big", ".mod")))
						File.Move(file.Replace(".big", ".mod"), file);
				}
				_installedNode = new Mods.InstalledNode(modName, fileArrayList);
				_taskList.TargetDirectory = targetDirectory;
				_taskList.Resume = false;
				// The handler is attached for each export and detaches itself, so it runs once for
				// this copy.
				OnLogicProgressEnd += new Environment.LogicProgressEvent(CnCGeneralsState_OnLogicProgressEnd);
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
				RFS.RemoteZipFileSystem zipFileSystem = new RFS.RemoteZipFileSystem(zipFilePath);
				fileList = zipFileSystem.GetFiles();
			}
			catch(Exception)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs("Zip corrupted! " + zipFilePath, zipFilePath));
				return;
			}
			foreach(string name in fileList)
			{
				// Every entry must resolve inside the game folder before any is recorded; one
				// escaping entry rejects the whole archive.
				if (!StaysInside(GameDir, name))
				{
					ErrorEventHandler(this, new RFS.RFSErrorArgs("Invalid file name in zip: " + name, zipFilePath));
					return;
				}
			}
			ArrayList modList = new ArrayList();
			foreach(string name in fileList)
			{
				string file = name;
				// Entries without a dot are not recorded. Every other entry, whether .big, .jpg or
				// anything else, is recorded as the game folder plus a backslash plus the entry.
				if(file.IndexOf(".") != -1)
				{
					if(file.ToLower().EndsWith(".big"))
					{
						modList.Add(GameDir + "\\" + file);
					}
					else
					{
						string zipFileName = zipFilePath.Substring(zipFilePath.LastIndexOf("\\") + 1);
						zipFileName = zipFileName.Substring(0, zipFileName.LastIndexOf("."));
						if (file.EndsWith(".jpg"))
						{
							modList.Add(GameDir + "\\" + file);
						}
						else
							modList.Add(GameDir + "\\" + file);
					}
				}
			}
			_installedNode = new Mods.InstalledNode(modName, modList);
			_taskList.TargetDirectory = GameDir;
			_taskList.Resume = false;
			// On a clash, the ModInstalled event reports ModExists or FileExists with the proposed
			// file list, and nothing on disk changes.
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
			// Only once the checks passed, so that a refused import changes nothing: a stale .mod
			// copy of the same archive is cleared, read-only flag first, so the new .big is not
			// shadowed by an old disabled one, and an existing image of the same name is removed
			// before copying.
			foreach(string file in fileList)
			{
				if(file.ToLower().EndsWith(".big") && File.Exists(GameDir + file.Replace(".big", ".mod")))
				{
					File.SetAttributes(GameDir + file.Replace(".big", ".mod"), FileAttributes.Normal);
					File.Delete(GameDir + file.Replace(".big", ".mod"));
				}
				if(file.EndsWith(".jpg"))
					File.Delete(GameDir + "\\" + file);
			}
			CopyFromZip(zipFilePath);
		}

		/// <summary>
		/// Resolves entry under baseDir, or under the current folder when baseDir is empty, and
		/// accepts it only if the result still starts with that folder plus a separator, ignoring
		/// case. For base C:\G, Data\a.big passes and ..\a.big fails. A path that cannot be
		/// resolved is rejected.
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
		/// Renames each existing file of the pending _installedNode from .big to .mod. Attributes
		/// are reset first, so a read-only file can still be renamed.
		/// </summary>
		protected override void ChangeSuffix()
		{
			foreach(string file in _installedNode.Files)
			{
				if(File.Exists(file))
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Move(file, file.Replace(".big", ".mod"));
				}
			}
		}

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
		/// Deletes both the .big and the .mod name of each non-image file, since a mod's archives
		/// may sit under either; File.Delete skips a name that does not exist. Images are kept. A
		/// delete failure is reported and returns before the metrics entry and NotifyDeleteMod.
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
						if (!fileName.EndsWith(".jpg"))
						{
							File.Delete(fileName);
							File.Delete(fileName.Replace(".big", ".mod"));
						}
					}
				}
			}
			catch(Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to delete file\n" + e.Message, modName));
				return;
			}
			try
			{
				Metrics.Instance.AddLogEntry("Delete mod " + modName + " ,game " + this.Game, modName, "Delete");
			}
			catch(Exception e)
			{
				ErrorEventHandler(this, new RFS.RFSErrorArgs("Failed to write metrics \n" + e.Message, ""));
			}
			try
			{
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
		/// Registry subkey under HKEY_LOCAL_MACHINE for this game. This class reads the game path
		/// from the settings, not from this key.
		/// </summary>
		protected override string GameRegKey
		{
			get { return "SOFTWARE\\Electronic Arts\\EA Games\\Command and Conquer Generals Zero Hour"; }
		}

		protected override string GameFTPFolder
		{
			get { return "ModToaster Generals MODS\\"; }
		}

		protected override string GameDir
		{
			get { return _gameDir; }
		}

		/// <summary>
		/// Mods sit directly in the game folder, so there is no subfolder.
		/// </summary>
		protected override string ModDir(string modName)
		{
			return "";
		}

		/// <summary>
		/// Runs when the export copy ends: it renames the exported files back to .mod and
		/// unsubscribes. Removal works with a new delegate because delegates for the same method
		/// and target compare equal.
		/// </summary>
		private void CnCGeneralsState_OnLogicProgressEnd(object sender, Environment.LogicProgressEventArgs e)
		{
			ChangeSuffix();
			OnLogicProgressEnd -= new Environment.LogicProgressEvent(CnCGeneralsState_OnLogicProgressEnd);
		}
	}
}
