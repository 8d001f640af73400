/*
 * A single tool window holding an ActiveX web browser, reached through Instance, which builds a
 * new form on first use and again after the old one is disposed. Its constructor loads the default
 * page without showing it; Navigate2 sets _show so the window appears only once a navigation
 * completes, while a navigation error hides it and shows a message. Closing the window hides it
 * and keeps the instance.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GUI {
	public class MTNewsForm : System.Windows.Forms.Form {
		private AxSHDocVw.AxWebBrowser WebBrowser;
		private string defaultUrl;
		private string _url;
		private bool _show;
		public static MTNewsForm Instance {
			get {
				if (instance==null || _recreate==true) {
					instance=new MTNewsForm();
					_recreate=false;
				}
				return instance;
			}
		}
		public string DefaultUrl {
			get {
				return defaultUrl;
			}
			set {
				defaultUrl=value;
			}
		}
		private MTNewsForm() {
			InitializeComponent();
			_url=defaultUrl="http://www.brivivia.example/toasternews.html";
			object flags=0;
			object targetFrameName="";
			object url=_url;
			WebBrowser.Navigate2(ref url,ref flags,ref flags,ref targetFrameName,ref targetFrameName);
		}
		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
			// Makes the next Instance call build a fresh form rather than return this disposed
			// one.
			_recreate=true;
		}
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MTNewsForm));
			this.WebBrowser = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.WebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// WebBrowser
			// 
			this.WebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WebBrowser.Enabled = true;
			this.WebBrowser.Location = new System.Drawing.Point(0, 0);
			this.WebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("WebBrowser.OcxState")));
			this.WebBrowser.Size = new System.Drawing.Size(554, 602);
			this.WebBrowser.TabIndex = 0;
			this.WebBrowser.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(this.WebBrowser_NavigateError);
			this.WebBrowser.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.WebBrowser_NavigateComplete2);
			// 
			// MTNewsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(554, 602);
			this.Controls.Add(this.WebBrowser);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "MTNewsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Brivivia News";
			this.TransparencyKey = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(64)));
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MTNewsForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.WebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		public void Navigate2(string url) {
			try {
				_show=true;
				object flags=0;
				object targetFrameName="";
				object urlToNavigate=url;
				WebBrowser.Navigate2(ref urlToNavigate,ref flags,ref flags,ref targetFrameName,ref targetFrameName);
			} catch {
				// ignore
			}
		}
		private void NewsForm_Load(object sender, System.EventArgs e) {
			Update();
		}
		private void WebBrowser_NavigateError(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateErrorEvent e) {
			_show=false;
			this.Hide();
			MTDialogs.MessageBox("ModToaster","Brivivia news URL is not available.");
		}
		private void WebBrowser_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e) {
			// The page loaded by the constructor completes with _show still false, so the form
			// stays hidden until Navigate2 is called.
			if (_show==true) {
				Show();
				Focus();
			}
		}
		private static bool _recreate=true;
		private static MTNewsForm instance=null;

		private void MTNewsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			e.Cancel=true;
			Hide();
		}
	}
}
