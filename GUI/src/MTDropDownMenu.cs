/*
 * A drop-down panel of MTMenuItem rows that lays its items out 18 pixels apart, sizes itself to
 * fit them, and hides itself after a delay. ShowMenu and each item's mouse-leave start a
 * TimerThread on a new thread, which sleeps and then raises MTTimerEnd. Each start stamps
 * _currentTimerID with the current tick count, and a finished timer whose ID no longer matches is
 * ignored. The end handler hands off to the control's own thread and skips hiding while any item
 * is Selected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace GUI
{	
	[DesignTimeVisible(false)]public class MTDropDownMenu : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Defaults in milliseconds, slept by TimerThread; they are also the DefaultValue
		/// attributes of the two delay properties.
		/// </summary>
		private const int showDelay = 1200;
		private const int leaveDelay = 500;

		System.ComponentModel.Container components = null;

		Color _outlineColor;
		Color _disabledItemColor;
		Color _selectedItemColor;
		Color _selectionLineColor;
		int _delayAfterShow;
		int _delayAfterLeave;

		/// <summary>
		/// Tick count of the most recently started timer; only a timer reporting this same ID may
		/// hide the menu.
		/// </summary>
		long _currentTimerID;
		MTMenuItem[] _items;

		public MTDropDownMenu()
		{
			_outlineColor = this.ForeColor;
			_disabledItemColor = Color.Gray;
			_selectedItemColor = this.BackColor;	
			_selectionLineColor = this.ForeColor;
			_delayAfterShow = showDelay;
			_delayAfterLeave = leaveDelay;

			InitializeComponent();
			
			// Going through the property puts an empty array in place, so _items is never null
			// afterwards; the next layout over zero items sets Height to 6.
			this.MTItems = new MTMenuItem[]{};

			InitializeMTItems();

			this.Visible = false;

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}   

       #region Control designer generated code

       private void InitializeComponent()
	   {
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Name = "MTDropDownMenu";
            this.Size = new System.Drawing.Size(144, 88);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MTDropDownMenu_Paint);

		}
       #endregion

		/// <summary>
		/// Each call attaches item_MTMouseLeave once to each item: it is detached first, so a menu
		/// shown again does not start several timers per leave.
		/// </summary>
		public void InitializeMTItems()
		{
			// Items sit 3 pixels inside the edges: with three items their tops are 3, 21 and 39,
			// and Height becomes 18 * 3 + 6 = 60.
			int left = 3;
			int top = 3;
			foreach(MTMenuItem item in _items)
			{
				item.NormalForeColor = this.ForeColor;
				item.NormalBackColor = this.BackColor;
				item.DisabledForeColor = _disabledItemColor;
				item.SelectedForeColor = _selectedItemColor;
				item.SelectedBackColor = _selectionLineColor;

				//Height should always be the same but Width depends on what MTMenu is used
				item.Width = this.Width - 6;
				item.Height = 18;

				item.Location = new Point(left, top);
				item.MTMouseLeave -= new MTEvent(this.item_MTMouseLeave);
				item.MTMouseLeave += new MTEvent(this.item_MTMouseLeave);

				top += 18;
			}

			this.Height = (18) * _items.Length + 6;
		}

		private void MTDropDownMenu_Paint(object sender, PaintEventArgs e)
		{
			// One pixel is taken off each size because DrawRectangle draws one pixel past its
			// width and height, which would put the right and bottom edges outside the control.
			Size s = new Size(this.Width - 1, this.Height - 1);
			Rectangle r = new Rectangle(new Point(0,0), s);
			using (Pen pen = new Pen(_outlineColor)) e.Graphics.DrawRectangle(pen, r);
		}

		#region Public Properties
		
		[System.ComponentModel.Category("Appearance")]
		public Color OutlineColor
		{
			// Color setters neither repaint nor re-lay out, so items pick up new colors at the
			// next ShowMenu or MTItems assignment.
			set {_outlineColor = value;}
			get {return _outlineColor;}
		}

		[System.ComponentModel.Category("Appearance")]
		public Color DisabledItemColor
		{
			set {_disabledItemColor = value;}
			get {return _disabledItemColor;}
		}

		[System.ComponentModel.Category("Appearance")]
		public Color SelectedItemColor
		{
			set {_selectedItemColor = value;}
			get {return _selectedItemColor;}
		}

		[System.ComponentModel.Category("Appearance")]
		public Color SelectionLineColor
		{
			set {_selectionLineColor = value;}
			get {return _selectionLineColor;}
		}

		[System.ComponentModel.Category("Behavior")]
		public MTMenuItem[] MTItems
		{
			get {return _items;}
			set
			{ 
				// InitializeMTItems and the timer handler enumerate _items, so a null array is
				// rejected here.
				if (value == null) throw new Exception("Null items array!");
				_items = value;
				this.Controls.Clear();
				this.Controls.AddRange(_items);
				InitializeMTItems();
			}
		}

		[Category("Behavior")]
		[Description("Set or get timer delay time for hiding menu after show without entering it")]
		[DefaultValue(showDelay)]
		public int MTDelayAfterShow
		{
			get {return _delayAfterShow;}
			// Negative values are ignored and the previous delay is kept.
			set {if (value >= 0) _delayAfterShow = value;}
		}

		[Category("Behavior")]
		[Description("Set or get timer delay time for hiding menu after mouse leave")]
		[DefaultValue(leaveDelay)]
		public int MTDelayAfterLeave
		{
			get {return _delayAfterLeave;}
			set {if (value >= 0) _delayAfterLeave = value;}
		}

		#endregion

		#region Public Methods
		public void ShowMenu()
		{
			InitializeMTItems();
			// A fresh ID turns every timer still sleeping from earlier shows or leaves stale.
			_currentTimerID = DateTime.Now.Ticks;
			this.Show();
			TimerThread timer = new TimerThread(this._currentTimerID, this._delayAfterShow);
			timer.MTTimerEnd += new TimerEvent(EndTimerEventHandler);
			// The sleep runs on its own thread so the UI thread is not blocked during the delay.
			System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(timer.ThreadStart));
			thread.Start();
		}
		#endregion

		#region Private Methods
		private void item_MTMouseLeave(object sender, System.EventArgs e) 
		{ 
			// Each leave restarts the countdown: the menu hides MTDelayAfterLeave ms after the
			// latest leave, unless an item is selected by then.
			_currentTimerID = DateTime.Now.Ticks;
			
			TimerThread timer = new TimerThread(this._currentTimerID, this._delayAfterLeave);
			timer.MTTimerEnd += new TimerEvent(EndTimerEventHandler);
			System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(timer.ThreadStart));
			thread.Start();
		}

		private void EndTimerEventHandler(object sender, TimerEventArgs e)
		{
			// Raised on the timer's thread: handled on the menu's own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new TimerEvent(EndTimerEventHandler), new object[] { sender, e }); return; }
			Application.DoEvents(); //allow event thread to run so the check if mouse is inside the control will work
			// Example: ShowMenu stamps A at 0 ms and a leave stamps B at 300 ms. B ends at 800 ms
			// and may hide the menu; A ends at 1200 ms, no longer matches and returns.
			if (e.ThreadID != _currentTimerID) return;
			// No new timer is started here, so a menu kept open by a selected item stays open
			// until the next item leave.
			foreach (MTMenuItem item in _items)
				if (item.Selected) return;

			this.Hide();
			// Repaints the parent so the area the menu covered is redrawn.
			this.Parent.Refresh();
		}
		#endregion

		#region Mouse events
		//MTMouseLeave event
		[Category("Mouse")]
		public event MTEvent MTMouseLeave;
		private void FireMTMouseLeaveEvent()
		{
			if (MTMouseLeave != null) MTMouseLeave(this, new System.EventArgs());		
		}
		#endregion
	}

	#region TimerEventArgs class
	/// <summary>
	/// Carries the ID the timer was stamped with when it started.
	/// </summary>
	public class TimerEventArgs : System.EventArgs
	{
		private long threadID;

		public TimerEventArgs(long threadID)
		{
			this.threadID = threadID;
		}
		public long ThreadID
		{
			get {return this.threadID;}
		}
	}
	#endregion		

	#region TimerThread class
	public class TimerThread
	{
		private int ms;
		private long id;
		public event TimerEvent MTTimerEnd;

		public TimerThread(long id, int ms)
		{
			this.id = id;
			this.ms = ms;
		}

		/// <summary>
		/// Runs on the worker thread, and MTTimerEnd is raised on that same thread, which is why
		/// the menu's handler hands off to its own thread.
		/// </summary>
		public void ThreadStart()
		{
			System.Threading.Thread.Sleep(ms);
			FireEndTimerNotifyEvent();
		}

		private void FireEndTimerNotifyEvent()
		{
			if (MTTimerEnd != null)	MTTimerEnd(this,new TimerEventArgs(this.id));
		}
	}
	#endregion
}
