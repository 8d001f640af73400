/*
 * Switches LogicStateControl between GamesEnum states and checks the behaviour that differs by
 * game: where an imported mod lands, which executable and arguments Play launches, the version
 * gate, and what CleanGameDir moves. ImportGmod builds a zip that has nested folders and waits for
 * the import's end event; launches are read back from game.log. Dispose removes gmod from the
 * current state and switches back to CnCGenerals, so later tests in the shared program collection
 * start from that state.
 */
using System;
using System.IO;
using System.Linq;
using Environment;
using Logic;
using Microsoft.Win32;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>
	/// Unreal Tournament 2004 and Battlefield 2, selected through LogicStateControl, where their
	/// code differs from Zero Hour's: import paths, play arguments, the version rule and the
	/// cleaning of the game folder.
	/// </summary>
	[Collection("program")]
	public class GamesTests : IDisposable
	{
		/// <summary>
		/// The UnrealTournament state reads the Version value under this key before it plays.
		/// </summary>
		const string UtKey = @"SOFTWARE\Unreal Technology\Installed Apps\UT2004";
		static readonly string Ut = Installed.Standins + "/ut2004/system/";
		static readonly string Bf = Installed.Standins + "/bf2/";
		static readonly string GameLog = Installed.Standins + "/game.log";
		readonly string _dir = Path.Combine(Path.GetTempPath(), "mt-games-" + Guid.NewGuid().ToString("N"));

		public GamesTests()
		{
			Directory.CreateDirectory(_dir);
			File.Delete(GameLog);
		}

		public void Dispose()
		{
			LogicStateControl.Instance.State.RemoveMod("gmod");
			LogicStateControl.Instance.CurrentLogicState = GamesEnum.CnCGenerals;
			Directory.Delete(_dir, true);
		}

		static LogicStateBase Select(GamesEnum game)
		{
			// Setting CurrentLogicState replaces State; the Game check confirms the switch before
			// the state is used.
			LogicStateControl.Instance.CurrentLogicState = game;
			Assert.Equal(game, LogicStateControl.Instance.State.Game);
			return LogicStateControl.Instance.State;
		}

		void ImportGmod(LogicStateBase state)
		{
			using (StateEvents events = new StateEvents())
			{
				// Zip.Make takes the zip's path and then name and content pairs; entries two
				// levels deep test that import keeps subfolders.
				state.Import(Zip.Make(_dir + "/gmod.zip", "gmod.u", "package", "sub/gmod.ini", "settings", "sub/deeper/gmod.dat", "data"), "gmod");
				// Import runs in the background, so the Import end event has to arrive, with no
				// errors, before the mod is checked.
				Assert.True(events.WaitForEnd(ProgressTypeEnum.Import));
				Assert.Empty(events.ErrorList);
			}
			Assert.True(state.IsModExist("gmod"));
		}

		[Fact]
		public void SelectingAGameSwitchesTheStateAndBack()
		{
			LogicStateBase zh = LogicStateControl.Instance.State;
			Assert.NotSame(zh, Select(GamesEnum.UnrealTournament));
			Assert.NotSame(zh, Select(GamesEnum.Battlefield));
			// Switching back gives the same CnCGenerals instance, so each game's state object is
			// kept rather than rebuilt.
			Assert.Same(zh, Select(GamesEnum.CnCGenerals));
		}

		[Fact]
		public void UnrealTournamentImportsIntoItsSystemFolderAndPlaysWithTheModArgument()
		{
			LogicStateBase state = Select(GamesEnum.UnrealTournament);
			ImportGmod(state);
			Assert.Equal("package", File.ReadAllText(Ut + "gmod/gmod.u"));
			Assert.Equal("settings", File.ReadAllText(Ut + "gmod/sub/gmod.ini"));
			state.Play("gmod");
			// Each log line records the executable, its arguments and the active files; this game
			// gets the mod through -mod= and has no files switched on.
			Assert.Equal(new[] { "UT2004.exe args: -mod=gmod | active: " }, File.ReadAllLines(GameLog));
			state.RemoveMod("gmod");
			Assert.False(Directory.Exists(Ut + "gmod"));
		}

		[Fact]
		public void UnrealTournamentBelowVersion3186IsNotSupported()
		{
			LogicStateBase state = Select(GamesEnum.UnrealTournament);
			ImportGmod(state);
			RegistryKey key = Registry.LocalMachine.CreateSubKey(UtKey);
			try
			{
				key.SetValue("Version", "3185");
				// 3185 makes Play throw a plain Exception with this message and launch nothing,
				// while 3186 is accepted and launches once.
				Exception e = Assert.Throws<Exception>(() => state.Play("gmod"));
				Assert.Equal("Game version not supported", e.Message);
				key.SetValue("Version", "3186");
				state.Play("gmod");
				Assert.Single(File.ReadAllLines(GameLog));
			}
			finally
			{
				// Puts back the version the other tests rely on, so that the gate does not stop
				// them.
				key.SetValue("Version", "3369");
				key.Close();
			}
		}

		[Fact]
		public void BattlefieldImportsIntoItsModsFolderAndPlaysWithTheModPath()
		{
			LogicStateBase state = Select(GamesEnum.Battlefield);
			ImportGmod(state);
			Assert.Equal("package", File.ReadAllText(Bf + "mods/gmod/gmod.u"));
			state.Play("gmod");
			// The mod goes in as the relative mods/gmod after +modPath, following fixed menu and
			// fullscreen flags.
			Assert.Equal(new[] { "BF2.exe args: +menu 1 +fullscreen 1 +modPath mods/gmod | active: " }, File.ReadAllLines(GameLog));
			state.RemoveMod("gmod");
			Assert.False(Directory.Exists(Bf + "mods/gmod"));
		}

		[Fact]
		public void RefusedImportKeepsTheInstalledModAndDeleteRemovesItsNestedFolders()
		{
			foreach (GamesEnum game in new[] { GamesEnum.UnrealTournament, GamesEnum.Battlefield })
			{
				LogicStateBase state = Select(game);
				string folder = (game == GamesEnum.Battlefield ? Bf + "mods/" : Ut) + "gmod/";
				ImportGmod(state);
				using (StateEvents events = new StateEvents())
				{
					// Importing the same name again raises a single ModExists event and leaves the
					// installed files untouched down to the deepest one; RemoveMod must then
					// delete the whole nested tree.
					state.Import(_dir + "/gmod.zip", "gmod");
					Assert.Equal(ModInstalleEnum.ModExists, events.ModEvents.Single().ModInstalleEnum);
					Assert.Equal("data", File.ReadAllText(folder + "sub/deeper/gmod.dat"));
					state.RemoveMod("gmod");
					Assert.Empty(events.ErrorList);
				}
				Assert.False(Directory.Exists(folder));
			}
		}

		[Fact]
		public void CleaningMovesIniArtAndForBattlefieldModsIntoBackup()
		{
			foreach (string game in new[] { Ut, Bf })
			{
				// Each game folder gets Data/INI holding a file and an empty Art folder, both of
				// which cleaning should move.
				Directory.CreateDirectory(game + "Data/INI");
				File.WriteAllText(game + "Data/INI/user.ini", "ini");
				Directory.CreateDirectory(game + "Art");
			}
			try
			{
				Select(GamesEnum.UnrealTournament).CleanGameDir();
				Select(GamesEnum.Battlefield).CleanGameDir();
				// Cleaning moves Data/INI to BACKUP/INI and Art to BACKUP/Art, and for the
				// Battlefield state it also moves the mods folder to BACKUP/mods.
				Assert.Equal("ini", File.ReadAllText(Ut + "BACKUP/INI/user.ini"));
				Assert.True(Directory.Exists(Ut + "BACKUP/Art"));
				Assert.False(Directory.Exists(Ut + "Data/INI"));
				Assert.Equal("ini", File.ReadAllText(Bf + "BACKUP/INI/user.ini"));
				Assert.True(Directory.Exists(Bf + "BACKUP/Art"));
				Assert.True(Directory.Exists(Bf + "BACKUP/mods"));
				Assert.False(Directory.Exists(Bf + "mods"));

				// A second clean finds BACKUP/INI there already, and says so.
				foreach (GamesEnum game in new[] { GamesEnum.UnrealTournament, GamesEnum.Battlefield })
				{
					LogicStateBase state = Select(game);
					Directory.CreateDirectory((game == GamesEnum.Battlefield ? Bf : Ut) + "Data/INI");
					using (StateEvents events = new StateEvents())
					{
						// With BACKUP/INI already present, a second clean must raise exactly one
						// error for each game.
						state.CleanGameDir();
						Assert.Single(events.ErrorList);
					}
				}
			}
			finally
			{
				// Moves Battlefield's mods folder back before BACKUP is deleted, so that a failed
				// assertion does not lose it.
				if (Directory.Exists(Bf + "BACKUP/mods") && !Directory.Exists(Bf + "mods"))
					Directory.Move(Bf + "BACKUP/mods", Bf + "mods");
				foreach (string game in new[] { Ut, Bf })
					foreach (string dir in new[] { "BACKUP", "Data", "Art" })
						if (Directory.Exists(game + dir))
							Directory.Delete(game + dir, true);
			}
		}
	}
}
