/*
 * Runs CustomInstaller's Install, Uninstall and DeleteMods with the test install folder and game
 * folder, then checks registry values, copied pictures, backed-up scripts and mod records. The
 * constructor creates the game scripts that install should back up, if they are missing, and
 * remembers which ones it made. Dispose restores the registry values the other tests need and
 * removes what install and uninstall may leave behind. Host builds an installer with the context
 * an install host would supply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using uninstall;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>
	/// The installer class, hosted the way the example host (stubs/InstallHost) hosts it: install,
	/// uninstall and DeleteMods, on the test folder as the install folder.
	/// </summary>
	[Collection("program")]
	public class InstallerTests : IDisposable
	{
		static readonly string Dir = Installed.Dir;
		static readonly string Game = Installed.GameDir;
		static readonly string[] Scripts = { "MultiplayerScripts.scb", "Scripts.ini", "SkirmishScripts.scb" };
		readonly List<string> _made = new List<string>();

		public InstallerTests()
		{
			// Only missing scripts are created and added to _made, so scripts that were already
			// present are never deleted by Dispose.
			foreach (string script in Scripts)
				if (!File.Exists(Game + "Data/Scripts/" + script))
				{
					File.WriteAllText(Game + "Data/Scripts/" + script, "script " + script);
					_made.Add(Game + "Data/Scripts/" + script);
				}
		}

		public void Dispose()
		{
			// Uninstall deletes the whole key, so here it is rebuilt with InstallPath and, if
			// absent, a fresh comInterface of 32 hex digits.
			RegistryKey key = Registry.LocalMachine.CreateSubKey(Installed.Key);
			key.SetValue("InstallPath", Dir);
			if (key.GetValue("comInterface") == null)
				key.SetValue("comInterface", Guid.NewGuid().ToString("N"));
			key.Close();
			foreach (string made in _made)
				File.Delete(made);
			foreach (string file in new[] { "installed.ml", "Install_Final.bmp", "launcher.bmp", "ZHAI.big" })
				File.Delete(Dir + "/" + file);
			foreach (string dir in new[] { "images", "backup" })
				if (Directory.Exists(Dir + "/" + dir))
					Directory.Delete(Dir + "/" + dir, true);
		}

		static CustomInstaller Host()
		{
			CustomInstaller installer = new CustomInstaller();
			installer.Context = new InstallContext();
			// The installer locates its folder through assemblypath, given here with backslashes.
			installer.Context.Parameters["assemblypath"] = typeof(CustomInstaller).Assembly.Location.Replace('/', '\\');
			return installer;
		}

		static void WriteInstalledList(string path, params string[] files)
		{
			// An installed.ml is a DataSet with an oldmod table that has a single file column,
			// written with its schema so it reads back in the same shape.
			DataSet list = new DataSet();
			DataTable table = list.Tables.Add("oldmod");
			table.Columns.Add("file");
			foreach (string file in files)
				table.Rows.Add(file);
			list.WriteXml(path, XmlWriteMode.WriteSchema);
		}

		static void MarkInstalledBefore(bool installed)
		{
			// The installed value marks an earlier install; removing it makes the next Install
			// behave as a first one and ask its question.
			RegistryKey key = Registry.LocalMachine.CreateSubKey(Installed.Key);
			if (installed)
				key.SetValue("installed", true);
			else if (key.GetValue("installed") != null)
				key.DeleteValue("installed");
			key.Close();
		}

		[Fact]
		public void InstallThenUninstallLeavesTheGameAsItWas()
		{
			File.WriteAllText(Dir + "/Install_Final.bmp", "bmp");
			File.WriteAllText(Dir + "/launcher.bmp", "bmp");
			File.WriteAllText(Dir + "/ZHAI.big", "ai");
			Directory.CreateDirectory(Dir + "/images");
			File.WriteAllText(Dir + "/images/installer.jpg", "jpg");
			File.WriteAllText(Dir + "/images/installer.png", "png");
			WriteInstalledList(Dir + "/installed.ml", "oldmod.big");
			MarkInstalledBefore(true);

			// installed was set beforehand, so this install does not stop at the first-install
			// question.
			Host().Install(new Hashtable());
			RegistryKey key = Registry.LocalMachine.OpenSubKey(Installed.Key);
			Assert.Equal(Dir.Replace('/', '\\'), key.GetValue("InstallPath"));
			Assert.Matches("^[0-9a-f]{32}$", (string)key.GetValue("comInterface"));
			// oldmod.big, listed in installed.ml, must appear as a filename entry in
			// cncgenerals.md, so earlier records carry over.
			Assert.Contains("<filename>oldmod.big</filename>", File.ReadAllText(Dir + "/cncgenerals.md"));
			foreach (string file in new[] { "Install_Final.bmp", "launcher.bmp", "installer.jpg", "installer.png", "ZHAI.big" })
				Assert.True(File.Exists(Game + file), file);
			Assert.False(File.Exists(Dir + "/launcher.bmp"));
			// The scripts are moved out of Data/Scripts into backup, and uninstall must move them
			// back and remove backup.
			foreach (string script in Scripts)
			{
				Assert.False(File.Exists(Game + "Data/Scripts/" + script));
				Assert.True(File.Exists(Dir + "/backup/" + script));
			}
			Assert.Contains("<UserAction>Install</UserAction>", File.ReadAllText(Dir + "/system.dat"));

			// The user's own picture in the game folder is not one that install put there.
			File.WriteAllText(Game + "mine.jpg", "mine");
			// Listed in _made so that Dispose deletes it; uninstall must remove only the pictures
			// install copied and leave this one.
			_made.Add(Game + "mine.jpg");
			Host().Uninstall(new Hashtable());
			Assert.Null(Registry.LocalMachine.OpenSubKey(Installed.Key));
			foreach (string file in new[] { "Install_Final.bmp", "launcher.bmp", "installer.jpg", "installer.png", "ZHAI.big" })
				Assert.False(File.Exists(Game + file), file);
			Assert.True(File.Exists(Game + "mine.jpg"));
			foreach (string script in Scripts)
				Assert.True(File.Exists(Game + "Data/Scripts/" + script));
			Assert.False(Directory.Exists(Dir + "/backup"));
		}

		[Fact]
		public void OnlyTheFirstInstallAsksAboutTheHelpFile()
		{
			MarkInstalledBefore(false);
			// Answers "No" to the question the way a user at the keyboard does.
			Process answer = Process.Start(new ProcessStartInfo("bash", "-c \"w=$(xdotool search --sync --onlyvisible --name '^Open help file.$' | head -1); xdotool windowfocus $w; sleep 0.3; xdotool key Tab; sleep 0.2; xdotool key Return\"") { UseShellExecute = false });
			Host().Install(new Hashtable());
			Assert.True(answer.WaitForExit(10000));
			Assert.NotNull(Registry.LocalMachine.OpenSubKey(Installed.Key).GetValue("installed"));

			// Runs on its own thread with a 20-second limit, since a second prompt with nobody to
			// answer it would block forever; the installed value must skip the question.
			Thread second = new Thread(() => Host().Install(new Hashtable()));
			second.Start();
			Assert.True(second.Join(20000), "the second install asked again");
			// Uninstall clears the key, installed included, for later tests.
			Host().Uninstall(new Hashtable());
		}

		[Fact]
		public void DeleteModsRemovesTheListedFilesOrTheirRenamedTwins()
		{
			string dir = Path.Combine(Path.GetTempPath(), "mt-old-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				// old1.big is listed and present, old2.big is listed but only its .Mod twin
				// exists, and old3.big is not listed; DeleteMods must remove the first two and
				// keep the third.
				WriteInstalledList(dir + "/installed.ml", "old1.big", "old2.big");
				foreach (string file in new[] { "old1.big", "old2.Mod", "old3.big" })
					File.WriteAllText(Game + file, file);
				new CustomInstaller().DeleteMods(dir);
				Assert.False(File.Exists(Game + "old1.big"));
				Assert.False(File.Exists(Game + "old2.Mod"));
				Assert.True(File.Exists(Game + "old3.big"));
			}
			finally
			{
				File.Delete(Game + "old3.big");
				Directory.Delete(dir, true);
			}
		}
	}
}
