/*
 * Names the kinds of work a progress report can belong to.
 */
namespace Environment
{
	public enum ProgressTypeEnum
	{
		Download,
		Import,
		Export,
		CheckForUpdates,
		IniCopy,
		Fail
	}
}
