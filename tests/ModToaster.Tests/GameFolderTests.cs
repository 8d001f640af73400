/*
 * Checks the game-folder jobs of the current LogicStateBase against game.lst, which names the
 * known files and folders, relative to the game folder, under :files: and :folders: headers.
 * ListTheGameFolder writes that list from whatever the folder holds at that moment, so anything
 * added afterwards counts as foreign for CheckGameDir and CleanGameDir. The viewer and print jobs
 * are observed through files written outside the program and read after a delay. Dispose restores
 * anything relocated and removes what the tests added.
 */
using System;
using System.IO;
using System.Linq;
using Logic;
using Microsoft.Win32;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>
	/// The game folder jobs of the Zero Hour state: view the files list, clean, view relocated
	/// files, restore and print, and the reading of game.lst they rest on.
	/// </summary>
	[Collection("program")]
	public class GameFolderTests : IDisposable
	{
		readonly LogicStateBase _state = LogicStateControl.Instance.State;
		static readonly string Game = Installed.GameDir;
		static readonly string List = Installed.Dir + "/game.lst";
		static readonly string Notepad = Installed.Standins + "/notepad.log";

		public GameFolderTests()
		{
			// Deleted first, so that each test reads only what its own viewer launch wrote.
			File.Delete(Notepad);
		}

		public void Dispose()
		{
			// Restores first, so that relocated items are back in the game folder before the added
			// files are deleted.
			_state.RestoreGameDir();
			File.Delete(Game + "stray.txt");
			File.Delete(Game + "Data/INI/extra.ini");
			if (Directory.Exists(Game + "newfolder"))
				Directory.Delete(Game + "newfolder", true);
		}

		/// <summary>Writes game.lst naming everything now in the game folder.</summary>
		static void ListTheGameFolder(params string[] extraLines)
		{
			// Paths become relative by cutting off the Game prefix, which ends in a separator, and
			// use backslashes as the list does; for example, Game + Data/INI becomes Data\INI.
			string[] folders = Directory.GetDirectories(Game, "*", SearchOption.AllDirectories).Select(d => d.Substring(Game.Length).Replace('/', '\\')).ToArray();
			string[] files = Directory.GetFiles(Game, "*", SearchOption.AllDirectories).Select(f => f.Substring(Game.Length).Replace('/', '\\')).ToArray();
			File.WriteAllLines(List, new[] { ":files:" }.Concat(files).Concat(new[] { ":folders:" }).Concat(folders).Concat(extraLines).ToArray());
		}

		[Fact]
		public void ViewFilesListOpensACopyInNotepad()
		{
			ListTheGameFolder();
			_state.ViewCCZHFilesList();
			System.Threading.Thread.Sleep(1000);
			// The viewer is given game.txt, a copy beside game.lst, rather than the list itself;
			// its log starts with == and that path, followed by the list's text.
			Assert.StartsWith("== " + Installed.Dir + "/game.txt\n:files:", File.ReadAllText(Notepad));
		}

		[Fact]
		public void CleanMovesWhatTheListDoesNotNameAndRestorePutsEachItemBack()
		{
			ListTheGameFolder();
			// Right after listing nothing is foreign, so CheckGameDir is false; a new folder tree,
			// a stray file at the top and an extra file inside a listed folder each make it true.
			Assert.False(_state.CheckGameDir());
			Directory.CreateDirectory(Game + "newfolder/sub");
			File.WriteAllText(Game + "newfolder/sub/a.txt", "a");
			File.WriteAllText(Game + "stray.txt", "b");
			File.WriteAllText(Game + "Data/INI/extra.ini", "c");
			Assert.True(_state.CheckGameDir());

			// Clean moves only unlisted items, whole new folders included, into MT2 Relocated
			// Files in the install folder, keeping their relative paths; listed files such as
			// GameData.ini stay where they are.
			_state.CleanGameDir();
			Assert.False(Directory.Exists(Game + "newfolder"));
			Assert.False(File.Exists(Game + "stray.txt"));
			Assert.False(File.Exists(Game + "Data/INI/extra.ini"));
			Assert.True(File.Exists(Game + "Data/INI/GameData.ini"));
			Assert.False(_state.CheckGameDir());

			_state.ViewRelocatedFilesList();
			System.Threading.Thread.Sleep(1000);
			// The first log line is the header; the remaining lines are the relocated paths,
			// turned to forward slashes and sorted for comparison.
			string[] shown = File.ReadAllLines(Notepad).Skip(1).Select(l => l.Replace('\\', '/')).OrderBy(l => l).ToArray();
			string relocated = Installed.Dir + "/MT2 Relocated Files/";
			Assert.Equal(new[] { relocated + "Data/INI/extra.ini", relocated + "newfolder/sub/a.txt", relocated + "stray.txt" }, shown);

			_state.RestoreGameDir();
			Assert.Equal("a", File.ReadAllText(Game + "newfolder/sub/a.txt"));
			Assert.Equal("b", File.ReadAllText(Game + "stray.txt"));
			Assert.Equal("c", File.ReadAllText(Game + "Data/INI/extra.ini"));
			// Restore returns every item to its place and leaves no relocated folder behind.
			Assert.False(Directory.Exists(relocated));
		}

		[Fact]
		public void RestoreFromAnMtFolderWithAHyphenKeepsWhatIsBackInTheGameFolder()
		{
			// The relocated folder is found under the registry's InstallPath, which here points to
			// a temp folder whose name contains a hyphen.
			string mt = Path.Combine(Path.GetTempPath(), "mt-restore");
			string relocated = mt + "/MT2 Relocated Files/";
			Directory.CreateDirectory(relocated + "Data/INI");
			File.WriteAllText(relocated + "Data/INI/extra.ini", "c");
			File.WriteAllText(relocated + "stray.txt", "b");
			File.WriteAllText(Game + "stray.txt", "again");
			RegistryKey key = Registry.LocalMachine.CreateSubKey(Installed.Key);
			try
			{
				key.SetValue("InstallPath", mt);
				_state.RestoreGameDir();
				Assert.Equal("c", File.ReadAllText(Game + "Data/INI/extra.ini"));
				// stray.txt already exists in the game folder, so restore keeps that copy and
				// leaves the relocated one in place, while extra.ini has no clash and goes back.
				Assert.Equal("again", File.ReadAllText(Game + "stray.txt"));
				Assert.Equal("b", File.ReadAllText(relocated + "stray.txt"));
			}
			finally
			{
				key.SetValue("InstallPath", Installed.Dir);
				key.Close();
				Directory.Delete(mt, true);
			}
		}

		[Fact]
		public void ListIsReadBySectionIgnoringCaseBlankLinesAndTrailingSpaces()
		{
			ListTheGameFolder();
			string[] lines = File.ReadAllLines(List);
			// Each line is upper-cased and given two trailing spaces, blank lines are added, and
			// stray.txt is put before the first header; the folder still checks clean, so matching
			// ignores case, blank lines and trailing spaces.
			File.WriteAllLines(List, new[] { "stray.txt", "" }.Concat(lines.Select(l => l.ToUpper() + "  ")).Concat(new[] { "" }).ToArray());
			Assert.False(_state.CheckGameDir());

			// A name listed before any section header counts for nothing.
			File.WriteAllText(Game + "stray.txt", "b");
			Assert.True(_state.CheckGameDir());
			File.Delete(Game + "stray.txt");

			// A folder named only under :files: is not a known folder.
			string data = lines.First(l => l.Equals("Data", StringComparison.OrdinalIgnoreCase));
			// Data moves from :folders: to a new trailing :files: section, so the Data folder on
			// disk becomes foreign.
			File.WriteAllLines(List, lines.Where(l => l != data).Concat(new[] { ":files:", data }).ToArray());
			Assert.True(_state.CheckGameDir());
		}

		[Fact]
		public void PrintPutsTheListsLinesOnPagesOneAfterAnother()
		{
			// Long enough to go on to a second page.
			ListTheGameFolder(Enumerable.Range(1, 80).Select(i => "extra" + i + ".txt").ToArray());
			// The printed output is expected as a new file under Personal/PDF; files that were
			// there before printing are excluded, so only the new one is read.
			string pdf = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/PDF";
			string[] before = Directory.Exists(pdf) ? Directory.GetFiles(pdf) : new string[0];
			_state.PrintList();
			string text = null;
			// Polls up to 100 times at 100 ms, about ten seconds in all, because the file may
			// appear before it is complete and PdfText returns null until then.
			for (int i = 0; i < 100 && text == null; i++)
			{
				System.Threading.Thread.Sleep(100);
				string printed = Directory.Exists(pdf) ? Directory.GetFiles(pdf).Except(before).FirstOrDefault() : null;
				if (printed != null)
					text = PdfText(printed);
			}
			Assert.NotNull(text);
			// pdftotext separates pages with form feeds; the 80 extra lines plus the folder's
			// entries must fill exactly two pages, and the pages' lines joined in order must equal
			// the list's lines.
			string[] pages = text.Split('\f').Where(p => p.Trim() != "").ToArray();
			Assert.Equal(2, pages.Length);
			string[] printedLines = string.Join("\n", pages).Split('\n').Select(l => l.Trim()).Where(l => l != "").ToArray();
			Assert.Equal(File.ReadAllLines(List), printedLines);
		}

		/// <summary>The PDF's text by poppler's pdftotext, or null while the file is not complete.</summary>
		static string PdfText(string pdf)
		{
			var run = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			string text = run.StandardOutput.ReadToEnd();
			run.WaitForExit();
			// A non-zero exit, as for a half-written file, yields null so that the caller keeps
			// polling.
			return run.ExitCode == 0 ? text : null;
		}

		[Fact]
		public void PrintWithoutAListThrowsForTheCallersAnswer()
		{
			File.Delete(List);
			// With no game.lst, PrintList lets the FileNotFoundException out to its caller.
			Assert.Throws<FileNotFoundException>(() => _state.PrintList());
		}
	}
}
