/*
 * A button drawn as a picture taken from an ImageList by state: index 0 up, 1 over, 2 down and 3
 * disabled, so any list given must hold at least four images in that order. The docked
 * PictureBox's mouse handlers track whether the pointer is inside and swap images, and a
 * left-button release inside raises MTClick. The control is clipped to a rounded rectangle rebuilt
 * on every paint and whenever a new ImageList is set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GUI {
	[DefaultEvent("MTClick")]
	public class MTMultiStateButton : System.Windows.Forms.UserControl {
		private enum StateEnum {
			Up = 0,
			Over = 1,
			Down = 2,
			Disable = 3
		};
		/// <summary>
		/// Updated by enter and leave even while disabled, so it is correct when the button is
		/// enabled again.
		/// </summary>
		private bool mouseInArea=false;
		private MTEvent _mtClick;
		/// <summary>
		/// Rebuilding the region on each paint makes the rounded corners follow any change of size.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			SetControlRegion();
			base.OnPaint (e);
		}
		/// <summary>
		/// Enabling or disabling shows the Up or the Disable image at once.
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged(e);
			SetButtonStateImage(StateEnum.Up);
		}
		private System.Windows.Forms.PictureBox pictureBox_Image;
		private System.Windows.Forms.ImageList imageList_Images;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public MTMultiStateButton() {

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			SetButtonStateImage(StateEnum.Up);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MTMultiStateButton));
			this.pictureBox_Image = new System.Windows.Forms.PictureBox();
			this.imageList_Images = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// pictureBox_Image
			// 
			this.pictureBox_Image.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(93)), ((System.Byte)(93)), ((System.Byte)(125)));
			this.pictureBox_Image.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox_Image.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox_Image.Location = new System.Drawing.Point(0, 0);
			this.pictureBox_Image.Name = "pictureBox_Image";
			this.pictureBox_Image.Size = new System.Drawing.Size(120, 48);
			this.pictureBox_Image.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Image.TabIndex = 0;
			this.pictureBox_Image.TabStop = false;
			this.pictureBox_Image.MouseEnter += new System.EventHandler(this.pictureBox_Image_MouseEnter);
			this.pictureBox_Image.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_Image_MouseUp);
			this.pictureBox_Image.MouseLeave += new System.EventHandler(this.pictureBox_Image_MouseLeave);
			this.pictureBox_Image.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_Image_MouseDown);
			// 
			// imageList_Images
			// 
			this.imageList_Images.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Images.ImageSize = new System.Drawing.Size(20, 20);
			this.imageList_Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Images.ImageStream")));
			this.imageList_Images.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// MTMultiStateButton
			// 
			this.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.Controls.Add(this.pictureBox_Image);
			this.Name = "MTMultiStateButton";
			this.Size = new System.Drawing.Size(120, 48);
			this.ResumeLayout(false);

		}
		#endregion
		private void SetControlRegion() {
			int RoundingFactor = 10;
			System.Drawing.Drawing2D.GraphicsPath elipse = new System.Drawing.Drawing2D.GraphicsPath();
			// Four 10-by-10 quarter arcs, one per corner, joined into one outline; for a 120-by-48
			// button they sit at x -1 and 110, y -1 and 38.
			elipse.AddArc(-1,-1,RoundingFactor,RoundingFactor,180,90);
			elipse.AddArc(Width-RoundingFactor,-1,RoundingFactor,RoundingFactor,-90,90);
			elipse.AddArc(Width-RoundingFactor,Height-RoundingFactor,RoundingFactor,RoundingFactor,0,90);
			elipse.AddArc(-1,Height-RoundingFactor,RoundingFactor,RoundingFactor,90,90);
			// The old region is kept until the new one is in place and only then disposed.
			System.Drawing.Region old = Region;
			Region = new System.Drawing.Region(elipse);
			elipse.Dispose();
			if (old != null) old.Dispose();
		}
		private void pictureBox_Image_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (this.Enabled==false) {
				return;
			}
			if (mouseInArea==false) {
				return;
			}
			// While disabled, with the pointer outside, or for any button but the left, the image
			// stays as it is.
			if (e.Button!=MouseButtons.Left) {
				return;
			}
			SetButtonStateImage(StateEnum.Down);
		}
		private void pictureBox_Image_MouseEnter(object sender, System.EventArgs e) {
			mouseInArea=true;
			if (this.Enabled==false) {
				return;
			}
			SetButtonStateImage(StateEnum.Over);

		}

		private void pictureBox_Image_MouseLeave(object sender, System.EventArgs e) {
			mouseInArea=false;
			if (this.Enabled==false) {
				return;
			}
			mouseInArea=false;
			SetButtonStateImage(StateEnum.Up);
		}

		private void pictureBox_Image_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (this.Enabled==false) {
				return;
			}
			if (mouseInArea==false) {
				return;
			}
			if (e.Button!=MouseButtons.Left) {
				return;
			}
			// MTClick gets the MouseEventArgs of the release and runs before the image returns to
			// Up, not Over, though the pointer is still inside.
			if (_mtClick != null) {
				_mtClick(this,e);
			}
			SetButtonStateImage(StateEnum.Up);
		}
		private void SetButtonStateImage(StateEnum state) {
			// A disabled button shows image 3 whatever state is asked for.
			if (this.Enabled==true) {
				pictureBox_Image.Image=imageList_Images.Images[(int)state];
			} else {
				pictureBox_Image.Image=imageList_Images.Images[(int)StateEnum.Disable];
			}
		}
		public System.Windows.Forms.ImageList ImageList {
			get {
				return imageList_Images;
			}
			set {
				if (value==null) {
					return;
				}
				// The control takes the list's image size, so images show at their own size; a
				// 20-by-20 list gives a 20-by-20 button. A null list is ignored.
				Width=value.ImageSize.Width;
				Height=value.ImageSize.Height;
				imageList_Images=value;
				SetControlRegion();
				SetButtonStateImage(StateEnum.Up);
			}
		}
		//event MTClick
		[Category("Action")]
		public event MTEvent MTClick {
			add     {_mtClick += value;}
			remove  {_mtClick -= value;}
		}
	}
}
