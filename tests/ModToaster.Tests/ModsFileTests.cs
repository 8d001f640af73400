/*
 * Exercises the mod catalogue handler and the installed-list handler against files in a temporary
 * folder. Each test writes through one handler, then opens a second handler on the same path and
 * checks what it reads back. The catalogue tests also cover refused duplicates and recovery from a
 * file that will not parse. The installed-list tests cover a repeated mod name, a file already
 * owned by another mod, and recovery from a leftover .swp file.
 */
using System;
using System.Collections;
using System.IO;
using Mods;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>The catalogue (.mi) and installed-list (.md) files of Mods.</summary>
	public class ModsFileTests : IDisposable
	{
		/// <summary>
		/// A new GUID is made per instance, and xUnit builds one instance per test, so every test
		/// starts in its own empty folder.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "mt-mods-" + Guid.NewGuid().ToString("N"));

		public ModsFileTests() { Directory.CreateDirectory(_dir); }
		/// <summary>
		/// The recursive delete also removes any .swp files the handlers left.
		/// </summary>
		public void Dispose() { Directory.Delete(_dir, true); }

		[Fact]
		public void CatalogueReadsBackWhatItWroteAndRefusesClashes()
		{
			string path = Path.Combine(_dir, "cat.mi");
			// No Export is called on this handler. The handler reopened below still sees both
			// entries, so each Add writes through to the file.
			IndexFileHandler index = new IndexFileHandler(path, true);
			index.Add(new IndexNode("alpha", "alpha.zip", "http://alpha.example/"));
			index.Add(new IndexNode("beta", "beta.zip", "http://beta.example/"));
			// Clashes are refused on either key: reusing alpha.zip or reusing the name alpha
			// throws. Neither entry is stored, as the readback of exactly two names shows.
			Assert.Throws<Exception>(() => index.Add(new IndexNode("gamma", "alpha.zip", "http://gamma.example/")));
			Assert.Throws<Exception>(() => index.Add(new IndexNode("alpha", "other.zip", "http://other.example/")));

			IndexFileHandler back = new IndexFileHandler(path, false);
			Assert.Equal(new[] { "alpha", "beta" }, back.IndexModList);
			Assert.Equal("beta.zip", back.GetZipFileName("beta"));
			Assert.Equal("alpha", back.GetModDisplayName("alpha.zip"));
			Assert.Equal("http://alpha.example/", back.GetModUrl("alpha"));
			// Lookups are case-sensitive: "Alpha" is not found, and the lookup throws rather than
			// returning null.
			Assert.Throws<Exception>(() => back.GetZipFileName("Alpha"));
		}

		[Fact]
		public void BrokenCatalogueIsReportedAndReplacedByTheOneHeldElseAnEmptyOne()
		{
			string path = Path.Combine(_dir, "bad.mi");
			File.WriteAllText(path, "not xml");
			// The first open of an unparsable file throws. The next open on the same path succeeds
			// with an empty list, so the failed open left the path readable.
			Exception e = Assert.Throws<Exception>(() => new IndexFileHandler(path, false));
			Assert.StartsWith("Invalid index file!", e.Message);
			IndexFileHandler index = new IndexFileHandler(path, false);
			Assert.Empty(index.IndexModList);

			index.Add(new IndexNode("alpha", "alpha.zip", "http://alpha.example/"));
			File.WriteAllText(path, "not xml");
			// Import fails on the broken file. A fresh open afterwards reads alpha, so the
			// catalogue this handler held was written back over the bad contents.
			Assert.Throws<Exception>(() => index.Import());
			Assert.Equal(new[] { "alpha" }, new IndexFileHandler(path, false).IndexModList);
		}

		[Fact]
		public void InstalledListReadsBackAndRefusesClashes()
		{
			string path = Path.Combine(_dir, "inst.md");
			InstalledFileHandler installed = new InstalledFileHandler(path);
			// The backslash paths are kept verbatim; the readback compares the same strings in the
			// same order.
			installed.notifyAdd(new InstalledNode("alpha", new ArrayList { "g\\alpha.big", "g\\alpha.jpg" }));
			installed.Export();
			// After Export, the handler refuses both a repeated mod name and a file that another
			// mod already owns (g\alpha.big under beta).
			Assert.Throws<Exception>(() => installed.notifyAdd(new InstalledNode("alpha", new ArrayList { "g\\x.big" })));
			Assert.Throws<Exception>(() => installed.notifyAdd(new InstalledNode("beta", new ArrayList { "g\\alpha.big" })));
			// Neither the refused adds nor the earlier Export leave a .swp file behind.
			Assert.False(File.Exists(path + ".swp"));

			InstalledFileHandler back = new InstalledFileHandler(path);
			Assert.Equal(new[] { "alpha" }, back.InstalledModList);
			Assert.Equal(new[] { "g\\alpha.big", "g\\alpha.jpg" }, back.GetInstalledMod("alpha").Files);
			// An unknown name gives null here, whereas the catalogue lookups throw.
			Assert.Null(back.GetInstalledMod("beta"));
		}

		[Fact]
		public void InstalledListIsRecoveredFromItsSwapFile()
		{
			string path = Path.Combine(_dir, "inst.md");
			InstalledFileHandler installed = new InstalledFileHandler(path);
			installed.notifyAdd(new InstalledNode("alpha", new ArrayList { "g\\alpha.big" }));
			installed.Export();
			// Only the .swp copy is left. Opening the handler must read from it and put the main
			// file back, which the last assertion checks.
			File.Move(path, path + ".swp");

			Assert.Equal(new[] { "alpha" }, new InstalledFileHandler(path).InstalledModList);
			Assert.True(File.Exists(path));
		}
	}
}
