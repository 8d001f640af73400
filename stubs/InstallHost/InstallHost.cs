// Example host of the uninstall part's CustomInstaller: it does the Windows installer's part and no
// more, which Mono's installutil cannot (it gives no InstallContext). It passes the installer
// assembly's path as Windows does, with backslashes, and calls Install or Uninstall with a fresh
// state dictionary. Usage: InstallHost.exe install|uninstall
using System;
using System.Collections;
using System.Configuration.Install;
using uninstall;

class InstallHost
{
	static int Main(string[] args)
	{
		CustomInstaller installer = new CustomInstaller();
		installer.Context = new InstallContext();
		installer.Context.Parameters["assemblypath"] = typeof(CustomInstaller).Assembly.Location.Replace('/', '\\');
		if (args.Length == 1 && args[0] == "install")
			installer.Install(new Hashtable());
		else if (args.Length == 1 && args[0] == "uninstall")
			installer.Uninstall(new Hashtable());
		else
		{
			Console.Error.WriteLine("usage: InstallHost.exe install|uninstall");
			return 2;
		}
		return 0;
	}
}
