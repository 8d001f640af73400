/*
 * A user control that works as an image button. A docked, stretched PictureBox fills the control,
 * and clicks on the picture are raised as MTClick with the button itself as sender. Setting Image
 * resizes the control to the image's own size.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GUI
{
	/// <summary>
	/// Summary description for MTSingleStateButton.
	/// </summary>
	[DefaultEvent("MTClick")]
	public class MTSingleStateButton : System.Windows.Forms.UserControl
	{
		#region Private Fields
		private System.Windows.Forms.PictureBox pictureBox_Image;
		private System.ComponentModel.Container components = null;
		#endregion // Private Fields

		#region Constructor
		public MTSingleStateButton()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion // Constructor

		#region Overrided Functions	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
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
			this.pictureBox_Image = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox_Image
			// 
			this.pictureBox_Image.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(93)), ((System.Byte)(93)), ((System.Byte)(125)));
			this.pictureBox_Image.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox_Image.Location = new System.Drawing.Point(0, 0);
			this.pictureBox_Image.Name = "pictureBox_Image";
			this.pictureBox_Image.Size = new System.Drawing.Size(89, 26);
			this.pictureBox_Image.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Image.TabIndex = 0;
			this.pictureBox_Image.TabStop = false;
			this.pictureBox_Image.Click += new System.EventHandler(this.pictureBox_Image_Click);
			// 
			// MTSingleStateButton
			// 
			this.Controls.Add(this.pictureBox_Image);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Name = "MTSingleStateButton";
			this.Size = new System.Drawing.Size(89, 26);
			this.ResumeLayout(false);
		}
		#endregion // Initialize Methods

		#region UI Events Methods
		/// <summary>
		/// The picture's click is forwarded with this control as sender and the original EventArgs;
		/// without a subscriber nothing happens.
		/// </summary>
		private void pictureBox_Image_Click(object sender, System.EventArgs e)
		{
			if(MTClick != null)
				MTClick(this, e);
		}
		#endregion // UI Evnets Methods

		#region Public Properties
		[
		Category("Appearance"), Description("Button image")
		]
		public Image Image
		{
			get 
			{
				return this.pictureBox_Image.Image;
			}
			// A null image is ignored, and the previous picture stays. The control is sized to the
			// image before the image is shown, so the stretch mode draws it at its natural size.
			set 
			{ 
				if (value == null) return;
					this.Width = value.Width;
					this.Height = value.Height;
					this.pictureBox_Image.Image = value;
			}
		}
		#endregion Public Properties
	
		#region Events
		/// <summary>
		/// MTClick is the class's default event, so designers attach handlers to it first.
		/// </summary>
		[Category("Action")]
		public event MTEvent MTClick;
		#endregion Events
	}
}
