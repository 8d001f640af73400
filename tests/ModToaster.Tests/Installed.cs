using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Logic.WebReference;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModToaster.Tests
{
	/// <summary>
	/// The tests run as the installed program does: the program's key points at the test folder
	/// (which holds the parts and modtoaster.cfg) and the working directory is that folder. The
	/// game keys, game folders and servers come from stubs/setup.sh. The key is restored after.
	/// </summary>
	public class Installed : IDisposable
	{
		public const string Key = @"SOFTWARE\Brivivia\ModToaster";
		public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
		public static readonly string Standins = System.Environment.GetEnvironmentVariable("MT_STANDINS") ?? "/tmp/modtoaster";
		public static readonly string GameDir = Standins + "/zh/";
		readonly object _oldPath;
		readonly bool _existed;

		public Installed()
		{
			_existed = Registry.LocalMachine.OpenSubKey(Key) != null;
			RegistryKey key = Registry.LocalMachine.CreateSubKey(Key);
			_oldPath = key.GetValue("InstallPath");
			key.SetValue("InstallPath", Dir);
			if (key.GetValue("comInterface") == null)
				key.SetValue("comInterface", Guid.NewGuid().ToString("N"));
			key.Close();
			Directory.SetCurrentDirectory(Dir);

			// Under the test host (which has no entry assembly) Mono's System.Web.Services replaces
			// the configuration system on first use, and the replacement finds no appSettings; the
			// program's own exe does not meet this. The client configuration system is put back, so
			// that MetricsService reads the test's App.config, and no test may post anywhere else.
			FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
			string url = ConfigurationManager.AppSettings["Logic.WebReference.MetricsService"];
			object client = system.GetValue(null);
			new MetricsService();
			system.SetValue(null, client);
			if (!url.StartsWith("http://127.0.0.1:") || new MetricsService().Url != url)
				throw new InvalidOperationException("the metrics service must be the stand-in on this machine");
		}

		public void Dispose()
		{
			if (!_existed)
			{
				Registry.LocalMachine.DeleteSubKeyTree(Key);
				return;
			}
			RegistryKey key = Registry.LocalMachine.CreateSubKey(Key);
			key.SetValue("InstallPath", _oldPath);
			key.Flush();
			key.Close();
		}
	}

	[CollectionDefinition("program")]
	public class ProgramCollection : ICollectionFixture<Installed> { }
}
