/*
 * A borderless download-progress window with rounded corners, built from a title control, two info
 * labels, a progress bar and a Cancel button. Its progress handlers are public so they can be
 * subscribed to events raised on worker threads. Each handler first sends itself to the form's
 * thread through MTHandOff and returns, then updates the labels, the bar and the window text. The
 * Cancel button and the title control's close action both ask a Yes/No question and raise
 * MTCanceled only on Yes. Closing the form raises MTCanceled without asking, and minimizing is
 * passed on as MTMinimized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Environment;

namespace GUI
{
    /// <summary>
    /// Summary description for MTProgressForm.
    /// </summary>
	public class MTProgressForm : System.Windows.Forms.Form
	{
		#region Private Fields
		private System.Windows.Forms.PictureBox			pictureBox_Background;
		private System.Windows.Forms.Label				label_InfoTextA;
		private System.Windows.Forms.Label				label_InfoTextB;
		private MTProgressBar							mtProgressBar;
		private MTFormControl							mtFormControl;
		public System.Windows.Forms.ImageList			imageList_Button_Cancel;
		private MTMultiStateButton mtMultiStateButton_Cancel;

		private System.ComponentModel.IContainer components;
		#endregion // Private Fields

		#region Constructor
		public MTProgressForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Overrided Functions
		/// <summary>
		/// Rebuilds the rounded region before every background paint, so the shape follows the
		/// form's current size.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			SetFormRegion();
			base.OnPaintBackground(pevent);
		}

		/// <summary>
		/// Joins four 21-pixel quarter arcs into a rounded rectangle. For the 383 x 175 form, the
		/// arcs sit at (-1,-1), (362,-1), (362,154) and (-1,154), where 362 = 383 - 21 and 154 =
		/// 175 - 21.
		/// </summary>
		private void SetFormRegion()
		{
			int cornerSize = 21;
			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();

			path.AddArc(-1, -1, cornerSize, cornerSize, 180f, 90f);
			path.AddArc(this.Width - cornerSize, -1, cornerSize, cornerSize, -90f, 90f);
			path.AddArc(this.Width - cornerSize, this.Height - cornerSize, cornerSize, cornerSize, 0f, 90f);
			path.AddArc(-1, this.Height - cornerSize, cornerSize, cornerSize, 90f, 90f);

			// The previous region is disposed only after the new one is assigned, so the form
			// never holds a disposed region.
			Region old = this.Region;
			this.Region = new Region(path);
			path.Dispose();
			if (old != null) old.Dispose();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();

			base.Dispose( disposing );
		}
		#endregion // Overrided Functions

		#region Initialize Methods
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MTProgressForm));
			this.pictureBox_Background = new System.Windows.Forms.PictureBox();
			this.mtProgressBar = new GUI.MTProgressBar();
			this.imageList_Button_Cancel = new System.Windows.Forms.ImageList(this.components);
			this.label_InfoTextA = new System.Windows.Forms.Label();
			this.label_InfoTextB = new System.Windows.Forms.Label();
			this.mtFormControl = new GUI.MTFormControl();
			this.mtMultiStateButton_Cancel = new GUI.MTMultiStateButton();
			this.SuspendLayout();
			// 
			// pictureBox_Background
			// 
			this.pictureBox_Background.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox_Background.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox_Background.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Background.Image")));
			this.pictureBox_Background.Location = new System.Drawing.Point(0, 0);
			this.pictureBox_Background.Name = "pictureBox_Background";
			this.pictureBox_Background.Size = new System.Drawing.Size(383, 175);
			this.pictureBox_Background.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Background.TabIndex = 6;
			this.pictureBox_Background.TabStop = false;
			// 
			// mtProgressBar
			// 
			this.mtProgressBar.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(93)), ((System.Byte)(93)), ((System.Byte)(125)));
			this.mtProgressBar.Location = new System.Drawing.Point(10, 100);
			this.mtProgressBar.Maximum = ((long)(100));
			this.mtProgressBar.Name = "mtProgressBar";
			this.mtProgressBar.Size = new System.Drawing.Size(364, 26);
			this.mtProgressBar.TabIndex = 7;
			this.mtProgressBar.Value = ((long)(0));
			// 
			// imageList_Button_Cancel
			// 
			this.imageList_Button_Cancel.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Cancel.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_Cancel.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Cancel.ImageStream")));
			this.imageList_Button_Cancel.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label_InfoTextA
			// 
			this.label_InfoTextA.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(111)), ((System.Byte)(111)), ((System.Byte)(140)));
			this.label_InfoTextA.ForeColor = System.Drawing.Color.White;
			this.label_InfoTextA.Location = new System.Drawing.Point(11, 50);
			this.label_InfoTextA.Name = "label_InfoTextA";
			this.label_InfoTextA.Size = new System.Drawing.Size(363, 20);
			this.label_InfoTextA.TabIndex = 11;
			this.label_InfoTextA.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label_InfoTextB
			// 
			this.label_InfoTextB.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(111)), ((System.Byte)(111)), ((System.Byte)(140)));
			this.label_InfoTextB.ForeColor = System.Drawing.Color.White;
			this.label_InfoTextB.Location = new System.Drawing.Point(11, 75);
			this.label_InfoTextB.Name = "label_InfoTextB";
			this.label_InfoTextB.Size = new System.Drawing.Size(363, 20);
			this.label_InfoTextB.TabIndex = 12;
			this.label_InfoTextB.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// mtFormControl
			// 
			this.mtFormControl.EnableClosing = true;
			this.mtFormControl.EnableMinimizing = true;
			this.mtFormControl.Location = new System.Drawing.Point(38, 10);
			this.mtFormControl.MTMainWindowStyle = false;
			this.mtFormControl.MTText = "Title";
			this.mtFormControl.Name = "mtFormControl";
			this.mtFormControl.Size = new System.Drawing.Size(336, 20);
			this.mtFormControl.TabIndex = 16;
			this.mtFormControl.MTClosed += new GUI.MTEvent(this.mtMultiStateButton_Cancel_MTClick);
			this.mtFormControl.MTMinimized += new GUI.MTEvent(this.mtFormControl_MTMinimized);
			// 
			// mtMultiStateButton_Cancel
			// 
			this.mtMultiStateButton_Cancel.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_Cancel.ImageList = this.imageList_Button_Cancel;
			this.mtMultiStateButton_Cancel.Location = new System.Drawing.Point(285, 138);
			this.mtMultiStateButton_Cancel.Name = "mtMultiStateButton_Cancel";
			this.mtMultiStateButton_Cancel.Size = new System.Drawing.Size(89, 26);
			this.mtMultiStateButton_Cancel.TabIndex = 17;
			this.mtMultiStateButton_Cancel.MTClick += new GUI.MTEvent(this.mtMultiStateButton_Cancel_MTClick);
			// 
			// MTProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(383, 175);
			this.Controls.Add(this.mtMultiStateButton_Cancel);
			this.Controls.Add(this.mtFormControl);
			this.Controls.Add(this.label_InfoTextB);
			this.Controls.Add(this.label_InfoTextA);
			this.Controls.Add(this.mtProgressBar);
			this.Controls.Add(this.pictureBox_Background);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MTProgressForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Download Progress";
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.Closed += new System.EventHandler(this.MTProgressForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion // Initialize Methods

		#region Button Events Methods
		private void mtSingleStateButton_CloseWindow_MTClick(object sender, System.EventArgs e)
		{
			this.Close();
		}
		#endregion // Button Events Methods

		#region Event Methods
		/// <summary>
		/// Only the Check stage changes what is shown, putting its InfoString in the first label;
		/// Assign and any other stage leave the form unchanged.
		/// </summary>
		public void mtProgressCreationHandler(object sender, ProgressCreationEventArgs e)
		{
			// Raised on worker threads: the form is updated on its own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new ProgressCreationEvent(mtProgressCreationHandler), new object[] { sender, e }); return; }
			switch (e.ProgressCreation)
			{
				case ProgressCreationEnum.Check:
					this.InfoTextA = e.InfoString;
					break;

				case ProgressCreationEnum.Assign:
					break;
			}
		}

		public void mtProgressBeginHandler(object sender, ProgressBeginEventArgs e)
		{
			// Raised on worker threads: the form is updated on its own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new ProgressBeginEvent(mtProgressBeginHandler), new object[] { sender, e }); return; }
			try
			{
				// The title is reset for every new transfer, overwriting the "Title" placeholder
				// set by the designer.
				this.ProgressTitle	= "ModToaster";
				// Maximum is set before Value, here and in mtProgressHandler; the bar is emptied
				// first, so a new file smaller than the last one's end is not refused. The empty
				// catch swallows any exception, so a failed update keeps the previous display.
				this.mtProgressBar.Value   = 0;
				this.mtProgressBar.Maximum = e.FileSize;
				this.mtProgressBar.Value   = e.StartPosition;
				this.InfoTextA = e.InfoString;
				this.InfoTextB = "";
			}
			catch {}
		}

		public void mtProgressHandler(object sender, ProgressEventArgs e)
		{
			// Raised on worker threads: the form is updated on its own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new ProgressEvent(mtProgressHandler), new object[] { sender, e }); return; }
			try
			{
				// The window title shows the percentage before the file name; for example, 25 of
				// 200 bytes of setup.exe gives "(12.5%) setup.exe".
				this.Text = "(" + GetPrecentage(e.Size, e.TotalSize) + ") " + e.FileName;
				this.InfoTextA = e.InfoString + " " + e.FileName + "...";
				this.InfoTextB = GetKBString(e.Size) + "/" + GetKBString(e.TotalSize) + " kb, " + GetPrecentage(e.Size, e.TotalSize) + " completed";
				// Maximum is assigned before Value for the same reason given in
				// mtProgressBeginHandler.
				this.mtProgressBar.Maximum = e.TotalSize;
				this.mtProgressBar.Value = e.Size;
			}
			catch {}
		}

		/// <summary>
		/// Disconnecting and Idle update the same labels. Any other value leaves both labels unchanged.
		/// </summary>
		public  void mtProgressEndHandler(object sender, ProgressEndEventArgs e)
		{
			// Raised on worker threads: the form is updated on its own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new ProgressEndEvent(mtProgressEndHandler), new object[] { sender, e }); return; }
			switch (e.ProgressEndEnum)
			{
				case ProgressEndEnum.Disconnecting:
					this.InfoTextA = e.InfoString;
					this.InfoTextB = e.FileName;
					break;

				case ProgressEndEnum.Idle:
					this.InfoTextA = e.InfoString;
					this.InfoTextB = e.FileName;
					break;
			}
		}
		#endregion // Event Methods

		#region Public Properties
		public string ProgressTitle
		{
			get
			{
				return this.mtFormControl.MTText;
			}
			set
			{
				if (value == null) return;
				this.mtFormControl.MTText = value;
			}
		}
		/// <summary>
		/// Null is ignored here and in InfoTextB and ProgressTitle, so an event with a null
		/// InfoString leaves the label's text as it was.
		/// </summary>
		public string InfoTextA
		{
			get 
			{ 
				return label_InfoTextA.Text;
			}
			set 
			{
				if (value == null) return;
				label_InfoTextA.Text = value;
			}
		}
		public string InfoTextB
		{
			get 
			{ 
				return label_InfoTextB.Text;
			}
			set 
			{
				if (value == null) return;
				label_InfoTextB.Text = value;
			}
		}

		/// <summary>
		/// ProgressMaximum and ProgressValue write straight to the bar; callers should set Maximum
		/// first, as the handlers do.
		/// </summary>
		public long ProgressMaximum
		{
			get 
			{ 
				return mtProgressBar.Maximum;
			}
			set 
			{ 
				mtProgressBar.Maximum = value;
			}
		}

		public long ProgressValue
		{
			get 
			{ 
				return mtProgressBar.Value;
			}
			set 
			{ 
				mtProgressBar.Value = value;
			}
		}
		#endregion // Public Properties

		#region Events

		/// <summary>
		/// Both events are raised only when there is a subscriber, with this form as sender and
		/// empty EventArgs.
		/// </summary>
		public event MTEvent MTCanceled;
		public event MTEvent MTMinimized;

		private void FireMTCanceldEvent()
		{
			if(MTCanceled != null)
				MTCanceled(this, new System.EventArgs());
		}

		private void FireMTMinimizedEvent()
		{
			if(MTMinimized != null)
				MTMinimized(this, new System.EventArgs());
		}
		#endregion // Events

		/// <summary>
		/// Handles both the Cancel button's MTClick and the title control's MTClosed. A "No" answer
		/// does nothing, and even "Yes" does not close the form; it only raises MTCanceled.
		/// </summary>
		private void mtMultiStateButton_Cancel_MTClick(object sender, System.EventArgs e)
		{
			MTDialogResult diagRes = MTDialogs.YesNoDialog("ModToaster", "Are you sure you want to cancel the current progress?");

			if (diagRes == MTDialogResult.Yes)
			{
				this.FireMTCanceldEvent();
			}
		}

		/// <summary>
		/// Drops the last three decimal digits and groups the rest in threes. For example, 1234567
		/// becomes "1234", then "1,234"; any value of 999 or less gives "0".
		/// </summary>
		private string GetKBString(long val)
		{
			// turn back into longs
			string ret = val.ToString();
			// less than one kb
			if (ret.Length <= 3)
				return "0";
			// remove 3
			ret = ret.Remove(ret.Length-3,3);
			
			// inset a comma every 3rd one UNLESS its 4 or less since that should be fine in plain text
			if (ret.Length > 3)
			{
				// Commas are inserted from right to left, so earlier insertions do not shift the
				// positions still to come: 123456789 becomes "123456", then "123,456".
				for (int x = ret.Length-3; x > 0; x = x-3)
				{
					ret = ret.Insert(x, ",");
				}

			}

			// return the string
			return ret;
		}

		/// <summary>
		/// Keeps one digit after the dot. For example, 1 of 3 gives 33.33333, which becomes
		/// "33.3%"; a whole result with no dot, such as 50, is returned as "50%".
		/// </summary>
		private string GetPrecentage(long val, long outOf)
		{
			float ret = (((float)val / (float)outOf) * 100.0f);
			string text = ret.ToString();
			int dotIndex = text.IndexOf(".");
			if (dotIndex < 0)
				return text + "%";
			return text.Substring(0, dotIndex+2) + "%";
		}

		private void mtFormControl_MTMinimized(object sender, EventArgs e)
		{
			this.FireMTMinimizedEvent();
		}

		/// <summary>
		/// Any close, including one made after a confirmed cancel, raises MTCanceled again.
		/// </summary>
		private void MTProgressForm_Closed(object sender, EventArgs e)
		{
			this.FireMTCanceldEvent();
		}
	}
}
