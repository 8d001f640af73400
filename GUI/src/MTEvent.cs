using System;
using System.Windows.Forms;

namespace GUI
{

	#region Delegates
	/// <summary>
	/// MTEvent has the same signature as EventHandler, but it is a separate delegate type.
	/// </summary>
	public delegate void MTEvent(object sender, EventArgs e);
	public delegate void MTModEvent(object sender, MTModEventArgs e);
	public delegate void TimerEvent(object sender, TimerEventArgs e);
	internal delegate void DelegateRefresh();
	#endregion // Delegates

	#region MTModEventArgs class
	public class MTModEventArgs : System.EventArgs
	{
		private string modName;

		public MTModEventArgs(string modName)
		{
			this.modName = modName;
		}
		public string ModName
		{
			get {return this.modName;}
		}
	}
	#endregion
}
