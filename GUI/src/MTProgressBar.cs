/*
 * A progress bar built from two 4-pixel end images and a middle panel holding a filled
 * MovingPanel, whose width is the Value-to-Maximum fraction of the space between the ends. Both
 * setters store the new number and then call UpdateProgress, which throws when Value exceeds
 * Maximum. The rounded outline is rebuilt each time the middle panel paints.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GUI {
	public class MTProgressBar : System.Windows.Forms.UserControl {
		private System.Windows.Forms.PictureBox OuterLeft;
		private System.Windows.Forms.PictureBox OuterRight;
		private System.Windows.Forms.Panel MiddlePanel;
		private System.Windows.Forms.Panel MovingPanel;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private long maximum;
		private long val;
		public MTProgressBar() {
			maximum=100;
			val=0;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MTProgressBar));
			this.MiddlePanel = new System.Windows.Forms.Panel();
			this.MovingPanel = new System.Windows.Forms.Panel();
			this.OuterRight = new System.Windows.Forms.PictureBox();
			this.OuterLeft = new System.Windows.Forms.PictureBox();
			this.MiddlePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// MiddlePanel
			// 
			this.MiddlePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.MiddlePanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MiddlePanel.BackgroundImage")));
			this.MiddlePanel.Controls.Add(this.MovingPanel);
			this.MiddlePanel.Location = new System.Drawing.Point(4, 0);
			this.MiddlePanel.Name = "MiddlePanel";
			this.MiddlePanel.Size = new System.Drawing.Size(336, 26);
			this.MiddlePanel.TabIndex = 2;
			this.MiddlePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.MiddlePanel_Paint);
			// 
			// MovingPanel
			// 
			this.MovingPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left));
			this.MovingPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(185)), ((System.Byte)(185)), ((System.Byte)(199)));
			this.MovingPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MovingPanel.BackgroundImage")));
			this.MovingPanel.Location = new System.Drawing.Point(0, 4);
			this.MovingPanel.Name = "MovingPanel";
			this.MovingPanel.Size = new System.Drawing.Size(168, 18);
			this.MovingPanel.TabIndex = 0;
			// 
			// OuterRight
			// 
			this.OuterRight.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.OuterRight.BackColor = System.Drawing.Color.Transparent;
			this.OuterRight.Image = ((System.Drawing.Image)(resources.GetObject("OuterRight.Image")));
			this.OuterRight.Location = new System.Drawing.Point(340, 0);
			this.OuterRight.Name = "OuterRight";
			this.OuterRight.Size = new System.Drawing.Size(4, 26);
			this.OuterRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.OuterRight.TabIndex = 1;
			this.OuterRight.TabStop = false;
			// 
			// OuterLeft
			// 
			this.OuterLeft.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left);
			this.OuterLeft.BackColor = System.Drawing.Color.Transparent;
			this.OuterLeft.Image = ((System.Drawing.Image)(resources.GetObject("OuterLeft.Image")));
			this.OuterLeft.Location = new System.Drawing.Point(0, 0);
			this.OuterLeft.Name = "OuterLeft";
			this.OuterLeft.Size = new System.Drawing.Size(4, 26);
			this.OuterLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.OuterLeft.TabIndex = 0;
			this.OuterLeft.TabStop = false;
			// 
			// MTProgressBar
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(93)), ((System.Byte)(93)), ((System.Byte)(125)));
			this.Controls.Add(this.MiddlePanel);
			this.Controls.Add(this.OuterLeft);
			this.Controls.Add(this.OuterRight);
			this.Name = "MTProgressBar";
			this.Size = new System.Drawing.Size(344, 26);
			this.MiddlePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void SetControlRegion() {
			int RoundingFactor = 10;
			System.Drawing.Drawing2D.GraphicsPath elipse = new System.Drawing.Drawing2D.GraphicsPath();
			elipse.AddArc(-1,-1,RoundingFactor,RoundingFactor,180,90);
			elipse.AddArc(Width-RoundingFactor,-1,RoundingFactor,RoundingFactor,-90,90);
			elipse.AddArc(Width-RoundingFactor,Height-RoundingFactor,RoundingFactor,RoundingFactor,0,90);
			elipse.AddArc(-1,Height-RoundingFactor,RoundingFactor,RoundingFactor,90,90);

			System.Drawing.Region old = Region;
			Region = new System.Drawing.Region(elipse);
			elipse.Dispose();
			if (old != null) old.Dispose();
		}
		#region Public Section
		[Category("Behavior"),DefaultValue(100),Description("Upper Bound ,int32")]
		public long Maximum {
			get {
				return maximum;
			}
			set {
				if (value<1) {
					// Rejected before storing, so Maximum is never below 1 and the division in
					// UpdateProgress never divides by zero.
					throw(new System.Exception("Ilegal maximum value!"));
				}
				maximum=value;
				UpdateProgress();
			}
		}
		[Category("Behavior"),DefaultValue(0),Description("Sets or Gets the current value, can't be less then 1")]
		public long Value {
			get {
				return val;
			}
			set {
				// Stored before the check, so after a value above Maximum throws, Value still
				// returns that value; lowering Maximum below Value behaves the same way.
				val=value;
				UpdateProgress();
			}
		}
		#endregion

		private void UpdateProgress() {
			if (val>maximum) {
				throw(new System.Exception("Value is out of range!"));
			}
			if (val<=0) {
				// Zero and negative values both give an empty bar of the usual 18-pixel height.
				MovingPanel.Size=new Size(0,18); 
				return;
			}
			float valueDP=((float)val)/maximum;
			// Width minus the two 4-pixel ends; for a 344-pixel bar at 25 of 100 the fill is 336
			// times 0.25, which is 84 pixels.
			MovingPanel.Width=(int)((Width-8)*valueDP);
		}

		private void MiddlePanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			SetControlRegion();
		}
	}
}
