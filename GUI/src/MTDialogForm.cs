/*
 * Shows a borderless modal dialog with a title control, an info label and three skinned buttons,
 * and records which button closed it. The constructor takes one result per slot. After
 * InitializeComponent builds the controls, SetDialogButtons either gives each slot the image list
 * for its result or hides it. A button click stores that slot's result and then closes the form.
 * Callers read MTResult after ShowDialog returns, while MTTitle and MTInfoText write through to
 * the title control and the label.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace GUI
{
	/// <summary>
	/// Borderless dialog with up to three skinned buttons; MTResult reports which one closed it, or
	/// MTDialogResult.Null if closed another way.
	/// </summary>
	public class MTDialogForm : System.Windows.Forms.Form
    {
		MTDialogResult _result;
		
		MTDialogResult _left;
		MTDialogResult _middle;
		MTDialogResult _right;

        public MTDialogForm(MTDialogResult left, MTDialogResult middle, MTDialogResult right)
        {
            InitializeComponent();
			// Stays Null unless a button click sets it, so closing from the title control reports
			// Null.
			_result = MTDialogResult.Null;

			this._left = left;
			this._middle = middle;
			this._right = right;

			SetDialogButtons();
        }

		/// <summary>
		/// Any result without its own image list, including Null, hides the button, so a slot given
		/// Null leaves a gap.
		/// </summary>
		private void SetDialogButton(MTMultiStateButton button, MTDialogResult buttonResult)
		{
			// Made visible first so that only the default branch hides the button; a slot can then
			// be reset by a later call.
			button.Visible = true;
			switch (buttonResult)
			{
				case MTDialogResult.Yes:
					button.ImageList = imageList_Button_Yes;
					break;
				case MTDialogResult.No:
					button.ImageList = imageList_Button_No;
					break;
				case MTDialogResult.Cancel:
					button.ImageList = imageList_Button_Cancel;
					break;
				case MTDialogResult.Close:
					button.ImageList = imageList_Button_Close;
					break;
				case MTDialogResult.OK:
					button.ImageList = imageList_Button_OK;
					break;
				case MTDialogResult.Resume:
					button.ImageList = imageList_Button_Resume;
					break;
				default:
					button.Visible = false;
					break;
			}

		}

		/// <summary>
		/// Called from the constructor after InitializeComponent, so it overrides the designer's
		/// default Yes/No/Cancel images.
		/// </summary>
		private void SetDialogButtons()
		{
			SetDialogButton(mtMultiStateButton_Left, this._left);
			SetDialogButton(mtMultiStateButton_Middle, this._middle);
			SetDialogButton(mtMultiStateButton_Right, this._right);
		}

		//Set the round region of the form
		private void SetFormRegion()
		{
			// With diameter 21 each corner is a quarter circle of radius 10.5; arcs start at -1 so
			// the left and top edges sit one pixel outside the form.
			int diameter = 21;
			GraphicsPath path = new GraphicsPath();
			// Arcs run clockwise from the top-left corner (start 180), then top-right (270),
			// bottom-right (0) and bottom-left (90). GraphicsPath joins each arc's end to the next
			// arc's start with a straight edge. With a width of 301, the right-hand arcs start at
			// x = 301 - 21 = 280.
			path.AddArc(-1, -1, diameter, diameter, 180, 90);
			path.AddArc(this.Width - diameter, -1, diameter, diameter, 270, 90);
			path.AddArc(this.Width - diameter, this.Height - diameter, diameter, diameter, 0, 90);
			path.AddArc(-1, this.Height - diameter, diameter, diameter, 90, 90);
			// The form's size must be final before this runs or the corners end up in the wrong
			// place.
			this.Region = new Region(path);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Adds nothing to the base background painting.
			base.OnPaintBackground (pevent);
		}

		protected override void Dispose( bool disposing )
		{
			// The image lists were created with components as their container, so disposing it
			// releases them too.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Private Methods

        /// <summary>
        /// Builds a 301x127 layout. The background picture fills the form, and the three 89x26
        /// buttons sit at x 11, 107 and 203 on y 96. Pixels painted in the system Control colour
        /// become see-through because of TransparencyKey. The title control's MTClosed and each
        /// button's MTClick are wired to the handlers below.
        /// </summary>
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MTDialogForm));
			this.pictureBox_Background = new System.Windows.Forms.PictureBox();
			this.imageList_Button_Cancel = new System.Windows.Forms.ImageList(this.components);
			this.label_InfoText = new System.Windows.Forms.Label();
			this.imageList_Button_No = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_Yes = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_Resume = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_Close = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_OK = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_Agree = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_Accept = new System.Windows.Forms.ImageList(this.components);
			this.mtFormControl = new GUI.MTFormControl();
			this.mtMultiStateButton_Left = new GUI.MTMultiStateButton();
			this.mtMultiStateButton_Middle = new GUI.MTMultiStateButton();
			this.mtMultiStateButton_Right = new GUI.MTMultiStateButton();
			this.SuspendLayout();
			// 
			// pictureBox_Background
			// 
			this.pictureBox_Background.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox_Background.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox_Background.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Background.Image")));
			this.pictureBox_Background.Location = new System.Drawing.Point(0, 0);
			this.pictureBox_Background.Name = "pictureBox_Background";
			this.pictureBox_Background.Size = new System.Drawing.Size(301, 127);
			this.pictureBox_Background.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Background.TabIndex = 6;
			this.pictureBox_Background.TabStop = false;
			// 
			// imageList_Button_Cancel
			// 
			this.imageList_Button_Cancel.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Cancel.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_Cancel.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Cancel.ImageStream")));
			this.imageList_Button_Cancel.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label_InfoText
			// 
			this.label_InfoText.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(111)), ((System.Byte)(111)), ((System.Byte)(141)));
			this.label_InfoText.ForeColor = System.Drawing.Color.White;
			this.label_InfoText.Location = new System.Drawing.Point(9, 41);
			this.label_InfoText.Name = "label_InfoText";
			this.label_InfoText.Size = new System.Drawing.Size(284, 55);
			this.label_InfoText.TabIndex = 11;
			this.label_InfoText.Text = "MTText";
			this.label_InfoText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// imageList_Button_No
			// 
			this.imageList_Button_No.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_No.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_No.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_No.ImageStream")));
			this.imageList_Button_No.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_Yes
			// 
			this.imageList_Button_Yes.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Yes.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_Yes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Yes.ImageStream")));
			this.imageList_Button_Yes.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_Resume
			// 
			this.imageList_Button_Resume.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Resume.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_Resume.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Resume.ImageStream")));
			this.imageList_Button_Resume.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_Close
			// 
			this.imageList_Button_Close.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Close.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_Close.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Close.ImageStream")));
			this.imageList_Button_Close.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_OK
			// 
			this.imageList_Button_OK.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_OK.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_OK.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_OK.ImageStream")));
			this.imageList_Button_OK.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_Agree
			// 
			this.imageList_Button_Agree.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Agree.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_Agree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Agree.ImageStream")));
			this.imageList_Button_Agree.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_Accept
			// 
			this.imageList_Button_Accept.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Accept.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_Accept.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Accept.ImageStream")));
			this.imageList_Button_Accept.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mtFormControl
			// 
			this.mtFormControl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(110)), ((System.Byte)(110)), ((System.Byte)(140)));
			this.mtFormControl.EnableClosing = true;
			this.mtFormControl.EnableMinimizing = false;
			this.mtFormControl.Location = new System.Drawing.Point(39, 10);
			this.mtFormControl.MTMainWindowStyle = false;
			this.mtFormControl.MTText = "Title";
			this.mtFormControl.Name = "mtFormControl";
			this.mtFormControl.Size = new System.Drawing.Size(252, 20);
			this.mtFormControl.TabIndex = 14;
			this.mtFormControl.MTClosed += new GUI.MTEvent(this.mtSingleStateButton_CloseWindow_MTClick);
			// 
			// mtMultiStateButton_Left
			// 
			this.mtMultiStateButton_Left.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_Left.ImageList = this.imageList_Button_Yes;
			this.mtMultiStateButton_Left.Location = new System.Drawing.Point(11, 96);
			this.mtMultiStateButton_Left.Name = "mtMultiStateButton_Left";
			this.mtMultiStateButton_Left.Size = new System.Drawing.Size(89, 26);
			this.mtMultiStateButton_Left.TabIndex = 13;
			this.mtMultiStateButton_Left.MTClick += new GUI.MTEvent(this.mtMultiStateButton_Left_MTClick);
			// 
			// mtMultiStateButton_Middle
			// 
			this.mtMultiStateButton_Middle.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_Middle.ImageList = this.imageList_Button_No;
			this.mtMultiStateButton_Middle.Location = new System.Drawing.Point(107, 96);
			this.mtMultiStateButton_Middle.Name = "mtMultiStateButton_Middle";
			this.mtMultiStateButton_Middle.Size = new System.Drawing.Size(89, 26);
			this.mtMultiStateButton_Middle.TabIndex = 1;
			this.mtMultiStateButton_Middle.MTClick += new GUI.MTEvent(this.mtMultiStateButton_Middle_MTClick);
			// 
			// mtMultiStateButton_Right
			// 
			this.mtMultiStateButton_Right.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_Right.ImageList = this.imageList_Button_Cancel;
			this.mtMultiStateButton_Right.Location = new System.Drawing.Point(203, 96);
			this.mtMultiStateButton_Right.Name = "mtMultiStateButton_Right";
			this.mtMultiStateButton_Right.Size = new System.Drawing.Size(89, 26);
			this.mtMultiStateButton_Right.TabIndex = 0;
			this.mtMultiStateButton_Right.MTClick += new GUI.MTEvent(this.mtMultiStateButton_Right_MTClick);
			// 
			// MTDialogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(301, 127);
			this.Controls.Add(this.mtMultiStateButton_Right);
			this.Controls.Add(this.mtMultiStateButton_Middle);
			this.Controls.Add(this.mtMultiStateButton_Left);
			this.Controls.Add(this.mtFormControl);
			this.Controls.Add(this.label_InfoText);
			this.Controls.Add(this.pictureBox_Background);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MTDialogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MTProgressForm";
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Closing from the title control leaves _result unchanged.
		/// </summary>
		private void mtSingleStateButton_CloseWindow_MTClick(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#endregion

		#region Public Methods
		public string MTTitle
		{
			// Defaults to "Title" from InitializeComponent until a non-null value is set.
			get { return mtFormControl.MTText; }
			set 
			{
				// Null is ignored, so the previous title stays.
				if (value == null) return;
				mtFormControl.MTText = value;
			}
		}

		public string MTInfoText
		{
			// Defaults to "MTText" from InitializeComponent.
			get { return label_InfoText.Text; }
			set 
			{
				// Null is ignored, so the designer text stays until a real string is set.
				if (value == null) return;
				label_InfoText.Text = value;
			}
		}

		/// <summary>
		/// Shows the button even if SetDialogButton hid it, but its click still returns the result
		/// given to the constructor.
		/// </summary>
		public void SetLeftButton(ImageList imageList)
		{
			mtMultiStateButton_Left.ImageList = imageList;
			mtMultiStateButton_Left.Visible = true;
		}

		/// <summary>
		/// Any ImageList can be passed, including the public Agree and Accept lists, which no
		/// dialog result selects on its own.
		/// </summary>
		public void SetMiddleButton(ImageList imageList)
		{
			mtMultiStateButton_Middle.ImageList = imageList;
			mtMultiStateButton_Middle.Visible = true;
		}

		public void SetRightButton(ImageList imageList)
		{
			mtMultiStateButton_Right.ImageList = imageList;
			mtMultiStateButton_Right.Visible = true;
		}		
		#endregion

		#region Private Methods
		/// <summary>
		/// The result must be set before Close so that MTResult is already valid when ShowDialog
		/// returns.
		/// </summary>
		private void mtMultiStateButton_Left_MTClick(object sender, System.EventArgs e)
		{
			_result = _left;
			this.Close();
		}

		private void mtMultiStateButton_Middle_MTClick(object sender, System.EventArgs e)
		{
			_result = _middle;
			this.Close();
		}

		private void mtMultiStateButton_Right_MTClick(object sender, System.EventArgs e)
		{
			_result = _right;
			this.Close();
		}
		#endregion

		#region Public Properties
		public MTDialogResult MTResult
		{
			// Returns the value given to the constructor for the clicked slot, so two slots given
			// the same result cannot be told apart.
			get { return _result; }
		}
		#endregion

		#region Private Variables
		/// <summary>
		/// The image lists are public so callers can pass them to SetLeftButton, SetMiddleButton or
		/// SetRightButton.
		/// </summary>
		public System.Windows.Forms.ImageList imageList_Button_Cancel;
		private System.Windows.Forms.PictureBox pictureBox_Background;
		private System.Windows.Forms.Label label_InfoText;
		public System.Windows.Forms.ImageList imageList_Button_Resume;
		public System.Windows.Forms.ImageList imageList_Button_Yes;
		public System.Windows.Forms.ImageList imageList_Button_Close;
		public System.Windows.Forms.ImageList imageList_Button_OK;
		public System.Windows.Forms.ImageList imageList_Button_No;
		public System.Windows.Forms.ImageList imageList_Button_Agree;
		public System.Windows.Forms.ImageList imageList_Button_Accept;
		private GUI.MTMultiStateButton mtMultiStateButton_Left;
		private GUI.MTMultiStateButton mtMultiStateButton_Middle;
		private GUI.MTMultiStateButton mtMultiStateButton_Right;
		private GUI.MTFormControl mtFormControl;
		private System.ComponentModel.IContainer components;
		#endregion
	}
}
