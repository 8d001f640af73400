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

	#region MTHandOff class
	/// <summary>
	/// Runs an event raised on a worker thread on the control's own thread and waits for it, as
	/// Control.Invoke does, but only while the control lives: a window that closes first never runs
	/// the call (its message loop is gone), and a worker left waiting for it would keep the program
	/// from ending. A disposed control is skipped.
	/// </summary>
	internal class MTHandOff
	{
		internal static void Invoke(Control control, Delegate method, object[] args)
		{
			if (control.IsDisposed) return;
			IAsyncResult result = control.BeginInvoke(method, args);
			while (!result.AsyncWaitHandle.WaitOne(100, false))
				if (control.IsDisposed) return;
			control.EndInvoke(result);
		}
	}
	#endregion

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
