// Stand-in for AxSHDocVw.AxWebBrowser, the Windows web browser control, which cannot be had
// under Mono. It renders no page: it shows the address it was sent to as its text and raises
// NavigateComplete2. Only the members that MTNewsForm uses are here.
using System.ComponentModel;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object uRL;

		public DWebBrowserEvents2_NavigateComplete2Event(object uRL)
		{
			this.uRL = uRL;
		}
	}

	public class DWebBrowserEvents2_NavigateErrorEvent
	{
	}

	public class AxWebBrowser : Label, ISupportInitialize
	{
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;

		public AxHost.State OcxState { get; set; }

		public void Navigate2(ref object URL, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			Text = URL as string;
			if (NavigateComplete2 != null)
			{
				NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(URL));
			}
		}

		public void BeginInit() {}
		public void EndInit() {}
	}
}
