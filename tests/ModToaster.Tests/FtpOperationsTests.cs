/*
 * Exercises FtpClient's folder, file, upload and listing operations, and RemoteFtpFileSystem's
 * sizing, uploading and login, against a local FTP server whose root is a folder on this machine.
 * Each test instance gets a uniquely named folder under that root, seen on disk at _served, and a
 * local temp folder for source files; Dispose removes both. Client() logs into the instance's
 * folder and collects errors, so each failure is matched by message as well as by return code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Environment;
using Ftp;
using RFS;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>
	/// The FTP client's operations and the FTP backend's, against the FTP stand-in, in a
	/// folder of their own on the server.
	/// </summary>
	public class FtpOperationsTests : IDisposable
	{
		readonly string _name = "ops-" + Guid.NewGuid().ToString("N");
		readonly string _served;
		readonly string _local = Path.Combine(Path.GetTempPath(), "mt-ops-" + Guid.NewGuid().ToString("N"));
		readonly List<string> _errors = new List<string>();

		public FtpOperationsTests()
		{
			// The server's root is Installed.Standins + /ftp, so this folder is the remote folder
			// called _name.
			_served = Installed.Standins + "/ftp/" + _name;
			Directory.CreateDirectory(_served);
			Directory.CreateDirectory(_local);
		}

		public void Dispose()
		{
			Directory.Delete(_served, true);
			Directory.Delete(_local, true);
		}

		FtpClient Client()
		{
			FtpClient client = new FtpClient("127.0.0.1", "modtoaster", "toaster2", 2);
			client.RemotePath = _name;
			client.FtpClientError += (s, e) => _errors.Add(e.ErrorMsg);
			return client;
		}

		[Fact]
		public void MakeAndRemoveFolderAndTheirFailures()
		{
			FtpClient client = Client();
			Assert.Equal(0, client.MakeDir("made"));
			Assert.True(Directory.Exists(_served + "/made"));
			// Making a folder that exists returns -8 and removing one that is gone returns -9;
			// these two messages must be the only errors.
			Assert.Equal(-8, client.MakeDir("made"));
			Assert.Equal(0, client.RemoveDir("made"));
			Assert.False(Directory.Exists(_served + "/made"));
			Assert.Equal(-9, client.RemoveDir("made"));
			Assert.Equal(new[] { "Failed to make folder made", "Failed to remove folder made" }, _errors);
		}

		[Fact]
		public void UploadResumeAndListing()
		{
			File.WriteAllText(_local + "/notes.txt", "0123456789");
			File.WriteAllText(_local + "/other.dat", "x");
			FtpClient client = Client();
			Assert.Equal(0, client.Upload(_local + "/notes.txt"));
			Assert.Equal("0123456789", File.ReadAllText(_served + "/notes.txt"));

			// The server copy is cut to four bytes and the local file changed; resume sends only
			// from offset 4, giving 0123 followed by EFGHIJ.
			File.WriteAllText(_served + "/notes.txt", "0123");
			File.WriteAllText(_local + "/notes.txt", "ABCDEFGHIJ");
			Assert.Equal(0, client.Upload(_local + "/notes.txt", true));
			Assert.Equal("0123EFGHIJ", File.ReadAllText(_served + "/notes.txt"));

			Assert.Equal(0, client.Upload(_local + "/other.dat"));
			// GetFileList takes a wildcard pattern; without one it lists every file in no promised
			// order, hence the sort.
			Assert.Equal(new[] { "notes.txt" }, client.GetFileList("*.txt"));
			Assert.Equal(new[] { "notes.txt", "other.dat" }, client.GetFileList().OrderBy(n => n));

			// A missing local file returns -4 and raises an error that names the full local path.
			Assert.Equal(-4, client.Upload(_local + "/missing.txt"));
			Assert.Equal(new[] { "File: " + _local + "/missing.txt does not exist" }, _errors);
		}

		[Fact]
		public void UploadDirectoryTakesTheMatchingFilesAndRecurses()
		{
			Directory.CreateDirectory(_local + "/pack/sub");
			File.WriteAllText(_local + "/pack/a.txt", "a");
			File.WriteAllText(_local + "/pack/b.dat", "b");
			File.WriteAllText(_local + "/pack/sub/c.txt", "c");
			FtpClient client = Client();
			Assert.Equal(0, client.UploadDirectory(_local + "/pack", true, "*.txt"));
			Assert.Equal("a", File.ReadAllText(_served + "/pack/a.txt"));
			Assert.Equal("c", File.ReadAllText(_served + "/pack/sub/c.txt"));
			Assert.False(File.Exists(_served + "/pack/b.dat"));
			// Back in the folder it started from.
			Assert.Equal("/" + _name, client.RemotePath);

			Assert.Equal(0, client.UploadDirectory(_local + "/pack", false));
			Assert.True(File.Exists(_served + "/pack/b.dat"));
			// A local folder that does not exist returns -10.
			Assert.Equal(-10, client.UploadDirectory(_local + "/none", false));
		}

		[Fact]
		public void DeleteAndRenameAndTheirFailures()
		{
			File.WriteAllText(_served + "/a.txt", "a");
			File.WriteAllText(_served + "/b.txt", "b");
			File.WriteAllText(_served + "/c.txt", "c");
			FtpClient client = Client();
			// With overwrite true the rename replaces b.txt's content; renaming the now missing
			// a.txt with overwrite false returns -7, and deleting a missing file returns -6.
			Assert.Equal(0, client.RenameFile("a.txt", "b.txt", true));
			Assert.Equal("a", File.ReadAllText(_served + "/b.txt"));
			Assert.False(File.Exists(_served + "/a.txt"));
			Assert.Equal(-7, client.RenameFile("a.txt", "d.txt", false));
			Assert.Equal(0, client.DeleteFile("c.txt"));
			Assert.False(File.Exists(_served + "/c.txt"));
			Assert.Equal(-6, client.DeleteFile("c.txt"));
			Assert.Equal(new[] { "Failed to rename a.txt", "Failed to delete c.txt" }, _errors);
		}

		[Fact]
		public void FtpBackendUploadsListsAndSizes()
		{
			File.WriteAllText(_local + "/up.txt", "uploaded");
			// This file sits at the server root, outside the test folder, where
			// RemoteFtpFileSystem works here; it and the uploaded up.txt are deleted by hand at
			// the end.
			string there = Installed.Standins + "/ftp/" + _name + ".txt";
			File.WriteAllText(there, "12345");
			RemoteFtpFileSystem rfs = new RemoteFtpFileSystem("127.0.0.1", "modtoaster", "toaster2", 2);
			ManualResetEvent idle = new ManualResetEvent(false);
			// CopyToRFS returns before the upload is done; the Idle end event is the signal that
			// it has finished, waited for up to ten seconds.
			rfs.OnProgressEnd += (s, e) => { if (e.ProgressEndEnum == ProgressEndEnum.Idle) idle.Set(); };
			Assert.Equal(5, rfs.GetFileSize(_name + ".txt"));
			rfs.CopyToRFS(_local + "/up.txt");
			Assert.True(idle.WaitOne(10000));
			Assert.Equal("uploaded", File.ReadAllText(Installed.Standins + "/ftp/up.txt"));
			Assert.Contains("up.txt", rfs.GetFiles());
			File.Delete(Installed.Standins + "/ftp/up.txt");
			File.Delete(there);
		}

		[Fact]
		public void FtpBackendIsLoggedInOnlyWhenTheServerTookThePassword()
		{
			// Init logs in in the background; OnProgressBegin marks the point where the attempt is
			// settled, after which IsLoggedIn must be true only for the accepted password.
			foreach (string password in new[] { "wrong", "toaster2" })
			{
				RemoteFtpFileSystem rfs = new RemoteFtpFileSystem("127.0.0.1", "modtoaster", password, 2);
				ManualResetEvent ended = new ManualResetEvent(false);
				rfs.OnProgressBegin += (s, e) => ended.Set();
				rfs.Init();
				Assert.True(ended.WaitOne(10000));
				Assert.Equal(password == "toaster2", rfs.IsLoggedIn);
			}
		}
	}
}
