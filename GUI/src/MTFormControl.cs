/*
 * Provides a custom title bar for a form: a title label that drags the parent form, plus minimize
 * and close buttons. Mouse down, move and up on the label share the dragging flag and grab point,
 * so a move only shifts the form between a down and an up. The buttons and the PerformClose and
 * PerformMinimize methods only raise the MTMinimized or MTClosed events, so subscribers must do
 * the actual minimizing or closing.
 */
namespace GUI
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Resources;

    public class MTFormControl : UserControl
    {
        private bool draggingStateActive = false;
        /// <summary>
        /// Grab point in label coordinates, recorded on mouse down and used as the reference for
        /// each later move.
        /// </summary>
        private int refX = 0, refY = 0;
        private bool _mainWindowStyle = false;
        private Label label_Title;
        private MTSingleStateButton mtSingleStateButton_MinimizeWindow;
        private MTSingleStateButton mtSingleStateButton_CloseWindow;
        private MTEvent MTClosedEvent;
        private MTEvent MTMinimizedEvent;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region constructor, destructor etc.
        public MTFormControl()
        {
            InitializeComponent();
            this._mainWindowStyle = false;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The label spans 0 to 312, minimize sits at 312 and close at 332 in a 352-wide control;
        /// the anchors keep the buttons on the right edge while the label stretches on resize.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager resources = new System.Resources.ResourceManager(typeof(MTFormControl));
            this.label_Title = new System.Windows.Forms.Label();
            this.mtSingleStateButton_MinimizeWindow = new GUI.MTSingleStateButton();
            this.mtSingleStateButton_CloseWindow = new GUI.MTSingleStateButton();
            this.SuspendLayout();
            // 
            // label_Title
            // 
            this.label_Title.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Title.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(111)), ((System.Byte)(111)), ((System.Byte)(142)));
            this.label_Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold);
            this.label_Title.ForeColor = System.Drawing.Color.White;
            this.label_Title.Location = new System.Drawing.Point(0, 0);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new System.Drawing.Size(312, 20);
            this.label_Title.TabIndex = 0;
            this.label_Title.Text = "Title";
            this.label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_Title.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Dragging_MouseUp);
            this.label_Title.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Dragging_MouseMove);
            this.label_Title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Dragging_MouseDown);
            // 
            // mtSingleStateButton_MinimizeWindow
            // 
            this.mtSingleStateButton_MinimizeWindow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mtSingleStateButton_MinimizeWindow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.mtSingleStateButton_MinimizeWindow.Image = ((System.Drawing.Image)(resources.GetObject("mtSingleStateButton_MinimizeWindow.Image")));
            this.mtSingleStateButton_MinimizeWindow.Location = new System.Drawing.Point(312, 0);
            this.mtSingleStateButton_MinimizeWindow.Name = "mtSingleStateButton_MinimizeWindow";
            this.mtSingleStateButton_MinimizeWindow.Size = new System.Drawing.Size(20, 20);
            this.mtSingleStateButton_MinimizeWindow.TabIndex = 5;
            this.mtSingleStateButton_MinimizeWindow.MTClick += new GUI.MTEvent(this.mtSingleStateButton_MinimizeWindow_MTClick);
            // 
            // mtSingleStateButton_CloseWindow
            // 
            this.mtSingleStateButton_CloseWindow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mtSingleStateButton_CloseWindow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.mtSingleStateButton_CloseWindow.Image = ((System.Drawing.Image)(resources.GetObject("mtSingleStateButton_CloseWindow.Image")));
            this.mtSingleStateButton_CloseWindow.Location = new System.Drawing.Point(332, 0);
            this.mtSingleStateButton_CloseWindow.Name = "mtSingleStateButton_CloseWindow";
            this.mtSingleStateButton_CloseWindow.Size = new System.Drawing.Size(20, 20);
            this.mtSingleStateButton_CloseWindow.TabIndex = 4;
            this.mtSingleStateButton_CloseWindow.MTClick += new GUI.MTEvent(this.mtSingleStateButton_CloseWindow_MTClick);
            // 
            // MTFormControl
            // 
            this.Controls.Add(this.mtSingleStateButton_MinimizeWindow);
            this.Controls.Add(this.mtSingleStateButton_CloseWindow);
            this.Controls.Add(this.label_Title);
            this.Name = "MTFormControl";
            this.Size = new System.Drawing.Size(352, 20);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        private void Dragging_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.draggingStateActive == true)
            {
                // The label moves with the form, so the cursor's offset from the grab point is the
                // distance to move. For example, grabbing at (50,10) and moving to (58,7) shifts
                // the form by (8,-3), after which the cursor is back at (50,10) in label
                // coordinates.
                int xInc = e.X - this.refX;
                int yInc = e.Y - this.refY; 
                if ((xInc != this.ParentForm.Location.X) || (yInc != this.ParentForm.Location.Y))
                {
                    // move the parent form
                    this.ParentForm.Location = new Point( 
                        xInc + this.ParentForm.Location.X, 
                        yInc + this.ParentForm.Location.Y);
                }
            }
        }


        private void Dragging_MouseDown(object sender, MouseEventArgs e)
        {
            // A down during an active drag is ignored, so the first grab point is kept until mouse
            // up.
            if (this.draggingStateActive == false)
            {
                if (e.X < this.Width && e.Y < 35) 
                {
                    this.draggingStateActive = true;
                    this.refX = e.X;
                    this.refY = e.Y;
                }
            }
        }

        private void Dragging_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing the flag makes later moves do nothing until the next mouse down.
            if (this.draggingStateActive)
                this.draggingStateActive = false;
        }


        /// <summary>
        /// Raises the same event as the close button, even when EnableClosing has hidden that
        /// button.
        /// </summary>
        public void PerformClose()
        {
            this.FireMTClosedEvent();
        }

        public void PerformMinimize()
        {
            this.FireMTMinimizedEvent();
        }
 
        #region MTProperties
        [System.ComponentModel.Category( "Appearance" ),
        System.ComponentModel.DefaultValue( "False" )]
        public bool MTMainWindowStyle
        {
            get{return this._mainWindowStyle;}
            set{this._mainWindowStyle = value;}
        }

        [System.ComponentModel.Category( "Appearance" )]
        public string MTText
        {
            get{ return label_Title.Text; }
            set
            {
                // A null value is ignored and the previous title is kept.
                if (value != null) 
                {
                    label_Title.Text = value; 
                }
            }
        }

        [System.ComponentModel.Category( "Behavior" )]
        public bool EnableClosing
        {
            // Hiding the button blocks closing by click only; PerformClose still raises MTClosed.
            get{return this.mtSingleStateButton_CloseWindow.Visible;}
            set{this.mtSingleStateButton_CloseWindow.Visible = value;}
        }

        [System.ComponentModel.Category( "Behavior" )]
        public bool EnableMinimizing
        {
            get{return this.mtSingleStateButton_MinimizeWindow.Visible;}
            set{this.mtSingleStateButton_MinimizeWindow.Visible = value;}
        }

        #endregion

        #region MTEvents
        [System.ComponentModel.Category("Action")]
        public event MTEvent MTClosed
        {
            // Custom accessors store handlers in the private delegate so the Fire methods can
            // invoke it.
            add{MTClosedEvent += value;}
            remove{MTClosedEvent -= value;}
        }

        [System.ComponentModel.Category("Action")]
        public event MTEvent MTMinimized
        {
            add{MTMinimizedEvent += value;}
            remove{MTMinimizedEvent -= value;}
        }

        private void FireMTClosedEvent()
        {
            // With no subscribers the delegate is null and nothing happens; each call passes a new
            // EventArgs.
            if (this.MTClosedEvent != null) { this.MTClosedEvent(this, new EventArgs()); }
        }

        private void FireMTMinimizedEvent()
        {
            if (this.MTMinimizedEvent != null) { this.MTMinimizedEvent(this, new EventArgs()); }
        }
         #endregion


        private void mtSingleStateButton_MinimizeWindow_MTClick(object sender, EventArgs e)
        {
            // Only raises MTMinimized; the form is not minimized here.
            this.FireMTMinimizedEvent();
        }

        private void mtSingleStateButton_CloseWindow_MTClick(object sender, EventArgs e)
        {
            this.FireMTClosedEvent();
        }
    }
}
