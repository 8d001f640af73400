using System;
using System.IO;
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
			key.Close();
		}
	}

	[CollectionDefinition("program")]
	public class ProgramCollection : ICollectionFixture<Installed> { }
}
