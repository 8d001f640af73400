/*
 * Drives the shared logic state end to end: checking for updates, downloading and installing a
 * mod, a failed download, and cancelling a transfer. StateEvents collects the progress and error
 * events. Each operation runs asynchronously, so every test waits for an end event with a timeout
 * before it asserts. Files under Installed.Dir and Installed.GameDir belong to the program, so
 * tests delete or restore what they change in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Environment;
using GUI;
using Logic;
using Logic.WebReference;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>Check for updates and download a mod, through the FTP and metrics stand-ins.</summary>
	[Collection("program")]
	public class UpdateTests
	{
		/// <summary>
		/// Each metrics upload that arrives is one line in this file; a missing file counts as no
		/// rows.
		/// </summary>
		static readonly string MetricsLog = Installed.Standins + "/metrics.log";

		static string[] MetricsRows()
		{
			return File.Exists(MetricsLog) ? File.ReadAllLines(MetricsLog) : new string[0];
		}

		[Fact]
		public void CheckForUpdatesFetchesTheCatalogueAndGameListAndUploadsTheMetrics()
		{
			// Confirms that metrics go to a local endpoint before any upload is triggered.
			Assert.StartsWith("http://127.0.0.1:", new MetricsService().Url);
			// Deleting the cached catalogue, game list and system.dat makes the check fetch them
			// afresh.
			File.Delete(Installed.Dir + "/cncgenerals.mi");
			File.Delete(Installed.Dir + "/game.lst");
			File.Delete(Installed.Dir + "/system.dat");
			Metrics.Instance.AddLogEntry("Play mod a", "a", "Play");
			Metrics.Instance.AddLogEntry("Delete mod b", "b", "Delete");
			// Only rows added after this point are counted, so uploads from earlier runs do not
			// affect the result.
			int before = MetricsRows().Length;
			LogicStateBase state = LogicStateControl.Instance.State;
			using (StateEvents events = new StateEvents())
			{
				state.CheckForUpdates(false);
				Assert.True(events.WaitForEnd(ProgressTypeEnum.CheckForUpdates));
				Assert.Empty(events.ErrorList);
				state.Refresh();
				// The names are sorted before comparing, so the order in which they arrive does
				// not matter.
				Assert.Equal(new[] { "contra", "missing", "shockwave" }, events.Lists.NotInstalled.OrderBy(n => n));
			}
			Assert.Contains(":files:", File.ReadAllText(Installed.Dir + "/game.lst"));
			// The check does not recreate system.dat.
			Assert.False(File.Exists(Installed.Dir + "/system.dat"));
			string[] sent = MetricsRows().Skip(before).ToArray();
			// Exactly the two logged actions are sent, in the order they were added.
			Assert.Equal(2, sent.Length);
			Assert.Contains("UserAction=Play", sent[0]);
			Assert.Contains("UserAction=Delete", sent[1]);
		}

		[Fact]
		public void DownloadInstallsTheModAndMissingModEndsInTheError()
		{
			LogicStateBase state = LogicStateControl.Instance.State;
			using (StateEvents events = new StateEvents())
			{
				// Download looks the mod up in the catalogue, so a check for updates runs first.
				state.CheckForUpdates(false);
				Assert.True(events.WaitForEnd(ProgressTypeEnum.CheckForUpdates));
			}
			try
			{
				using (StateEvents events = new StateEvents())
				{
					state.Download("contra", false);
					// A successful download ends with the Import progress type, not with a
					// download type.
					Assert.True(events.WaitForEnd(ProgressTypeEnum.Import));
					Assert.Empty(events.ErrorList);
				}
				Assert.True(state.IsModExist("contra"));
				Assert.True(File.Exists(Installed.GameDir + "contra.mod"));
				Assert.True(File.Exists(Installed.GameDir + "contra.jpg"));
				// The archive is extracted and then removed, and the installed list records
				// contra.big taken from it.
				Assert.False(File.Exists(Installed.GameDir + "contra.zip"));
				Assert.Contains("contra.big", File.ReadAllText(Installed.Dir + "/cncgenerals.md"));

				using (StateEvents events = new StateEvents())
				{
					state.Download("missing", false);
					// A failed download may raise its error and its end in either order, so the
					// wait covers both.
					Assert.True(events.WaitFor(() => events.Errors.Count > 0 && events.Ends.Count > 0));
					Assert.Equal(new[] { "Download operation failed" }, events.ErrorList);
					Assert.False(events.Ends[0].Success);
				}
				Assert.False(state.IsModExist("missing"));
			}
			finally
			{
				// Runs even when an assertion failed. RemoveMod undoes the install, and the image
				// file is also deleted by path.
				state.RemoveMod("contra");
				File.Delete(Installed.GameDir + "contra.jpg");
			}
		}
		[Fact]
		public void CancelStopsADownloadInProgress()
		{
			string served = Installed.Standins + "/ftp/ModToaster Generals MODS/cancelled.zip";
			// Twenty million bytes make the transfer long enough to abort midway. Seed 1 makes the
			// content the same on every run.
			byte[] data = new byte[20000000];
			new Random(1).NextBytes(data);
			File.WriteAllBytes(served, data);
			// Adding the entry to the served catalogue makes the mod visible to the next check.
			// The finally block removes it and exports again.
			Mods.IndexFileHandler catalogue = new Mods.IndexFileHandler(Installed.Standins + "/ftp/ModToaster Generals MODS/cncgenerals.mi", false);
			catalogue.Add(new Mods.IndexNode("cancelled", "cancelled.zip", "http://cancelled.example/"));
			LogicStateBase state = LogicStateControl.Instance.State;
			string swp = Installed.GameDir + "cancelled.zip.swp";
			try
			{
				using (StateEvents events = new StateEvents())
				{
					state.CheckForUpdates(false);
					Assert.True(events.WaitForEnd(ProgressTypeEnum.CheckForUpdates));
				}
				// Aborts on the first progress report, so the transfer stops once it has begun.
				ProgressEvent cancel = (s, e) => state.AbortDownload();
				using (StateEvents events = new StateEvents())
				{
					state.OnProgress += cancel;
					state.Download("cancelled", false);
					Assert.True(events.WaitFor(() => events.Ends.Count > 0));
					// Unsubscribing here keeps the abort from firing during the later download in
					// this test.
					state.OnProgress -= cancel;
					Assert.False(events.Ends[0].Success);
				}
				Assert.False(File.Exists(Installed.GameDir + "cancelled.zip"));
				// The partial data stays in the .swp file, shorter than the source, and never gets
				// the final .zip name.
				Assert.True(new FileInfo(swp).Length < data.Length);
				Assert.False(state.IsModExist("cancelled"));

				// Closing the main window during a transfer (its close handler's Yes: abort, then
				// close) while the worker waits for the windows' thread ends the transfer.
				File.Delete(swp);
				using (StateEvents events = new StateEvents())
				using (MTMainForm form = new MTMainForm())
				{
					form.Show();
					state.Download("cancelled", false);
					// Pumps window messages for up to 30 seconds until the swap file holds data,
					// so the transfer is really under way when it is aborted.
					for (DateTime until = DateTime.Now.AddSeconds(30); DateTime.Now < until && !(File.Exists(swp) && new FileInfo(swp).Length > 0); )
						Application.DoEvents();
					MTProgressForm progress = (MTProgressForm)StartTests.Field(form, "progressForm");
					state.AbortDownload();
					form.Close();
					bool ended = events.WaitFor(() => events.Ends.Count > 0, 5);
					StartTests.Detach(form);
					// The progress window's handlers are still attached to the shared state, so
					// they are removed here before the next test.
					state.OnProgressCreation -= progress.mtProgressCreationHandler;
					state.OnProgressBegin -= progress.mtProgressBeginHandler;
					state.OnProgress -= progress.mtProgressHandler;
					state.OnProgressEnd -= progress.mtProgressEndHandler;
					Assert.True(ended);
					// Closing the main window also disposed the progress window.
					Assert.True(progress.IsDisposed);
				}
				Assert.True(new FileInfo(swp).Length < data.Length);
				Assert.False(state.IsModExist("cancelled"));
			}
			finally
			{
				catalogue.RemoveByModName("cancelled");
				catalogue.Export();
				File.Delete(served);
				File.Delete(swp);
			}
		}
	}
}
