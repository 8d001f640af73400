/*
 * Tests RemoteZipFileSystem against real archives in a temporary folder. It covers listing
 * entries, extracting one entry into a target folder, refusing an entry whose path leaves that
 * folder, and adding files to one archive across several calls. Operations finish asynchronously.
 * Open records every error and progress-end event in order and sets _idle on the Idle end, which
 * each test waits on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Environment;
using RFS;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>The zip backend that import and export run through.</summary>
	public class ZipFileSystemTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "mt-zip-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The archive's callbacks may add to this list off the test thread, so every add takes a
		/// lock.
		/// </summary>
		readonly List<string> _events = new List<string>();
		readonly ManualResetEvent _idle = new ManualResetEvent(false);

		public ZipFileSystemTests() { Directory.CreateDirectory(_dir + "/out"); }
		public void Dispose() { Directory.Delete(_dir, true); }

		RemoteZipFileSystem Open(string zip)
		{
			RemoteZipFileSystem rfs = new RemoteZipFileSystem(zip);
			rfs.NotifyErrorEvent += (s, e) => { lock (_events) _events.Add("error " + e.ErrorMsg); };
			rfs.OnProgressEnd += (s, e) =>
			{
				// Each entry also records whether the extracted file exists yet, so the list shows
				// when the rename happens relative to the events.
				lock (_events) _events.Add(e.ProgressEndEnum + " " + e.Success + " " + File.Exists(_dir + "/out/sub/a.big"));
				if (e.ProgressEndEnum == ProgressEndEnum.Idle) _idle.Set();
			};
			return rfs;
		}

		[Fact]
		public void ExtractEndsEachFileWithIdleAfterItHasItsFinalName()
		{
			RemoteZipFileSystem rfs = Open(Zip.Make(_dir + "/m.zip", "readme.txt", "r", "sub/a.big", "archive"));
			Assert.Equal(new[] { "readme.txt", "sub/a.big" }, rfs.GetFiles());
			rfs.CopyFromRFS("sub/a.big", _dir + "/out", false);
			Assert.True(_idle.WaitOne(10000));
			// Disconnecting arrives before the file has its final name, and Idle arrives after, so
			// a handler reacting to Idle can already use the file.
			Assert.Equal(new[] { "Disconnecting True False", "Idle True True" }, _events);
			Assert.Equal("archive", File.ReadAllText(_dir + "/out/sub/a.big"));
			// Extraction writes through a .swp file and renames it when done, so no .swp is left.
			Assert.False(File.Exists(_dir + "/out/sub/a.big.swp"));
		}

		[Fact]
		public void EntryThatClimbsOutOfTheTargetIsRefused()
		{
			RemoteZipFileSystem rfs = Open(Zip.Make(_dir + "/m.zip", "../evil.txt", "x"));
			rfs.CopyFromRFS("../evil.txt", _dir + "/out", false);
			Assert.True(_idle.WaitOne(10000));
			// The climbing entry is reported as an error, the operation ends Idle with failure,
			// and nothing is written outside the target folder.
			Assert.Equal(new[] { "error Failed to extract ../evil.txt", "Idle False False" }, _events);
			Assert.False(File.Exists(_dir + "/evil.txt"));
		}

		[Fact]
		public void AddsFilesToOneArchiveUntilTheLastFile()
		{
			File.WriteAllText(_dir + "/one.big", "1");
			File.WriteAllText(_dir + "/two.jpg", "2");
			// An older, longer archive of that name is written over, not into.
			Zip.Make(_dir + "/out.zip", "old.big", new string('o', 5000), "older.big", "o");
			RemoteZipFileSystem rfs = Open(_dir + "/out.zip");
			// Backslash paths are passed, and the entry is stored under the file name alone.
			rfs.CopyToRFS(_dir + "\\one.big");
			Assert.True(_idle.WaitOne(10000));
			// Resetting the event means the next wait sees only the second operation's Idle.
			_idle.Reset();
			// Setting LastFile before the final add makes this call finish the archive.
			rfs.LastFile = true;
			rfs.CopyToRFS(_dir + "\\two.jpg");
			Assert.True(_idle.WaitOne(10000));
			Assert.Equal(new[] { "one.big", "two.jpg" }, new RemoteZipFileSystem(_dir + "/out.zip").GetFiles());
			using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(_dir + "/out.zip"))
				Assert.Equal(2, zip.Count);
		}
	}
}
