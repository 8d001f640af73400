/*
 * Holds the installed and not-installed mod names. The constructor clones both arrays, so later
 * changes by the caller do not show here, and a null array throws.
 */
namespace Logic
{
	public class LogicListEventArgs
	{
		private string[] _installedMods;
		private string[] _notInstalled;
		public LogicListEventArgs(string[] installed, string[] notinstalled)
		{
			_installedMods = (string[])installed.Clone();
			_notInstalled = (string[])notinstalled.Clone();
		}

		public string[] InstalledMods
		{
			get { return _installedMods; }
		}

		public string[] NotInstalled
		{
			get { return _notInstalled; }
		}
	}
}
