/*
 * Runs the import, export, delete, play, select and resume jobs of the CnCGenerals state on a mod
 * called tmod, built from a zip holding a .big archive, a .jpg and a .pdf. Background jobs are
 * awaited through StateEvents, which gathers one test's end, mod and error events. Dispose removes
 * tmod and the files RemoveMod leaves in the game folder, so every test starts with no tmod
 * installed.
 */
using System;
using System.IO;
using System.Linq;
using Environment;
using Logic;
using RFS;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>
	/// The local mod jobs of the Zero Hour state, as LogicStateControl builds it: import, export,
	/// delete, play, select, and the rules they rest on.
	/// </summary>
	[Collection("program")]
	public class ModJobsTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "mt-jobs-" + Guid.NewGuid().ToString("N"));
		readonly LogicStateBase _state = LogicStateControl.Instance.State;
		static readonly string Game = Installed.GameDir;

		public ModJobsTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			// RemoveMod keeps the image, so it and any zip leftovers are deleted here.
			_state.RemoveMod("tmod");
			foreach (string f in new[] { "tmod.jpg", "tmod.zip", "tmod.zip.swp" })
				File.Delete(Game + f);
			Directory.Delete(_dir, true);
		}

		string ImportTmod()
		{
			string zip = Zip.Make(_dir + "/tmod.zip", "tmod.big", "archive", "tmod.jpg", "not an image", "tmod.pdf", "manual");
			using (StateEvents events = new StateEvents())
			{
				_state.Import(zip, "tmod");
				Assert.True(events.WaitForEnd(ProgressTypeEnum.Import));
				Assert.Empty(events.ErrorList);
			}
			return zip;
		}

		[Fact]
		public void ImportPutsTheFilesInPlaceAsModAndRefusesClashesAndBadZips()
		{
			string zip = ImportTmod();
			Assert.True(_state.IsModExist("tmod"));
			// An imported .big is stored switched off as .mod while other files keep their names,
			// and the record in cncgenerals.md still names tmod.big.
			Assert.Equal("archive", File.ReadAllText(Game + "tmod.mod"));
			Assert.False(File.Exists(Game + "tmod.big"));
			Assert.True(File.Exists(Game + "tmod.pdf"));
			Assert.Contains("tmod.big", File.ReadAllText(Installed.Dir + "/cncgenerals.md"));

			using (StateEvents events = new StateEvents())
			{
				// These imports are all refused: the same mod name gives ModExists, another mod's
				// file name gives FileExists, an entry that climbs out with ../ is an error naming
				// that entry, and a file that is not a zip gives the corrupted error; none of them
				// changes the installed tmod.
				_state.Import(zip, "tmod");
				_state.Import(Zip.Make(_dir + "/other.zip", "tmod.big", "x"), "other");
				_state.Import(Zip.Make(_dir + "/climb.zip", "../evil.big", "x"), "climb");
				File.WriteAllText(_dir + "/bad.zip", "not a zip");
				_state.Import(_dir + "/bad.zip", "bad");
				Assert.Equal(new[] { ModInstalleEnum.ModExists, ModInstalleEnum.FileExists }, events.ModEvents.Select(e => e.ModInstalleEnum).ToArray());
				Assert.Equal(new[] { " ../evil.big", "Zip corrupted! " + _dir + "/bad.zip" }, events.ErrorList);
			}
			Assert.False(_state.IsModExist("other"));
			Assert.Equal("archive", File.ReadAllText(Game + "tmod.mod"));
			Assert.False(File.Exists(Path.GetDirectoryName(Game.TrimEnd('/')) + "/evil.big"));
		}

		[Fact]
		public void ExportZipsEveryFileOfTheModAndSwitchesThemOffAgain()
		{
			ImportTmod();
			using (StateEvents events = new StateEvents())
			{
				_state.Export("tmod", _dir);
				Assert.True(events.WaitForEnd(ProgressTypeEnum.Export));
				Assert.Empty(events.ErrorList);
			}
			// Export switches the .big on so it is packed under its .big name, then leaves the mod
			// switched off as .mod again.
			Assert.Equal(new[] { "tmod.big", "tmod.jpg", "tmod.pdf" }, new RemoteZipFileSystem(_dir + "/tmod.zip").GetFiles().OrderBy(n => n));
			Assert.True(File.Exists(Game + "tmod.mod"));
			Assert.False(File.Exists(Game + "tmod.big"));
		}

		[Fact]
		public void PlaySwitchesTheModOnWhileTheGameRunsAndTheBaseGamePlaysPlain()
		{
			ImportTmod();
			string log = Installed.Standins + "/game.log";
			File.Delete(log);
			_state.Play("tmod");
			_state.Play("C&C Zero Hour");
			// The .big is active only for the mod's own launch; the base-game entry launches with
			// nothing active, and the mod is back to .mod afterwards.
			Assert.Equal(new[] { "generals.exe args:  | active: tmod.big", "generals.exe args:  | active: " }, File.ReadAllLines(log));
			Assert.True(File.Exists(Game + "tmod.mod"));
		}

		[Fact]
		public void DeleteRemovesTheFilesAndTheRecordButKeepsTheImage()
		{
			ImportTmod();
			_state.RemoveMod("tmod");
			Assert.False(_state.IsModExist("tmod"));
			Assert.False(File.Exists(Game + "tmod.mod"));
			Assert.False(File.Exists(Game + "tmod.pdf"));
			// Delete removes every file and the record but keeps the image.
			Assert.True(File.Exists(Game + "tmod.jpg"));
			Assert.DoesNotContain("tmod", File.ReadAllText(Installed.Dir + "/cncgenerals.md"));
		}

		[Fact]
		public void SelectShowsTheModsImageElseTheDefault()
		{
			ImportTmod();
			System.Drawing.Image shown = null;
			LogicImageEvent onImage = (s, e) => shown = e.Image;
			_state.ImageEvent += onImage;
			try
			{
				// A valid 4 by 4 JPEG replaces the non-image tmod.jpg so that SelectMod can load
				// it; a mod with no image must report a null image.
				new System.Drawing.Bitmap(4, 4).Save(Game + "tmod.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
				_state.SelectMod("tmod");
				Assert.NotNull(shown);
				_state.SelectMod("missing");
				Assert.Null(shown);
			}
			finally
			{
				_state.ImageEvent -= onImage;
			}
		}

		[Fact]
		public void WebsiteAndManualOfAModWithoutThemEndInTheirErrors()
		{
			using (StateEvents events = new StateEvents())
			{
				_state.NavigateToModUrl("tmod");
				_state.ViewModManual("tmod");
				// tmod is not installed in this test, so the website job reports that no mod was
				// selected and the manual job reports the missing pdf.
				Assert.Equal(new[] { "No mod was selected!", "tmod.pdf not found!" }, events.ErrorList);
			}
		}

		[Fact]
		public void ResumeIsOfferedForAPartialDownloadOrALeftOverZip()
		{
			using (StateEvents events = new StateEvents())
			{
				// The update check must finish before CheckForResume is asked about shockwave;
				// with no partial file it is not offered.
				_state.CheckForUpdates(false);
				Assert.True(events.WaitForEnd(ProgressTypeEnum.CheckForUpdates));
			}
			Assert.False(_state.CheckForResume("shockwave"));
			// A leftover shockwave.zip offers resume and is moved away, to the shockwave.zip.swp
			// that the cleanup deletes, and that partial file keeps resume offered.
			File.WriteAllText(Game + "shockwave.zip", "part");
			Assert.True(_state.CheckForResume("shockwave"));
			Assert.False(File.Exists(Game + "shockwave.zip"));
			Assert.True(_state.CheckForResume("shockwave"));
			File.Delete(Game + "shockwave.zip.swp");
		}
	}
}
