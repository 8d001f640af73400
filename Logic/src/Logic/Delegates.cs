/*
 * Declares delegate types for the logic layer's events and for refresh and download callbacks.
 */
namespace Logic
{
	public delegate void LogicErrorEvent(object sender,LogicErrorEventArgs e);
	public delegate void LogicNewsEvent(object sender, LogicNewsEventArgs e);
	public delegate void LogicListEvent (object sender,LogicListEventArgs e);
	public delegate void LogicImageEvent(object sender, LogicImageEventArgs e);
	/// <summary>
	/// Takes no sender argument, only the event arguments.
	/// </summary>
	public delegate void ModInstalledEvent(ModInstalledEventArgs e );

	public delegate void RefreshDelegate();
	public delegate void DownloadDelegate(string displayName, bool resume);

}
