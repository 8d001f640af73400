/*
 * Builds the main window and checks its image lists, its game label and the installed games list.
 * Also round-trips the shared settings object through a temporary file. The two reflection helpers
 * reach a private field and the private method that unhooks the window from the game state;
 * UpdateTests reuses them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Environment;
using GUI;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>
	/// Both this class and UpdateTests are in the "program" collection, so xUnit runs them one
	/// after another. Both use the single logic state and the single settings instance.
	/// </summary>
	[Collection("program")]
	public class StartTests
	{
		/// <summary>
		/// For a misspelt name, GetField returns null, so this throws NullReferenceException
		/// instead of returning null.
		/// </summary>
		internal static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
		}

		internal static void Detach(MTMainForm form)
		{
			form.GetType().GetMethod("DetachStateHandlers", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
		}

		[Fact]
		public void MainWindowIsBuiltWithItsResourcesAndTheGamesLists()
		{
			using (MTMainForm form = new MTMainForm())
			{
				MTModsTree lists = (MTModsTree)Field(form, "mtModsLists");
				Assert.Contains("C&C Zero Hour", lists.InstalledMods);
				// The doubled ampersand is how a Label shows a literal & when mnemonics are on.
				Assert.Equal("C&&C Generals : Zero Hour", ((Label)Field(form, "label_Game")).Text);
				Assert.Equal(4, form.imageList_Button_PlayNow.Images.Count);
				Assert.Equal(new System.Drawing.Size(219, 46), form.imageList_Button_PlayNow.Images[3].Size);
				Assert.Equal(6, form.imageList_TreeView_Icons.Images.Count);
				// The window stays attached to the game state until the program ends; here it goes.
				Detach(form);
			}
		}

		[Fact]
		public void SettingsFileReadsBackWhatItWrote()
		{
			Settings settings = Settings.Instance;
			string file = Path.GetTempFileName();
			try
			{
				settings.RemoteDirectory = "ftp.test.example";
				settings.FtpUserName = "someone";
				settings.FtpPassword = "secret word";
				settings.SaveSettings(file);
				settings.RemoteDirectory = settings.FtpUserName = settings.FtpPassword = "";
				settings.LoadSettings(file);
				Assert.Equal("ftp.test.example", settings.RemoteDirectory);
				Assert.Equal("someone", settings.FtpUserName);
				Assert.Equal("secret word", settings.FtpPassword);
				// The password reads back intact but never appears as plain text in the saved
				// file.
				Assert.DoesNotContain("secret", File.ReadAllText(file));
			}
			finally
			{
				File.Delete(file);
				// Reloads the default config so later tests see its values. The assertion after
				// the finally block checks that the remote directory came back.
				settings.LoadSettings("modtoaster.cfg");
			}
			Assert.Equal("127.0.0.1", settings.RemoteDirectory);
		}
	}
}
