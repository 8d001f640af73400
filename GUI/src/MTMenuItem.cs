/*
 * A menu entry made of one label docked over the whole control, drawn in one of three colour
 * schemes: normal, selected or disabled. Moving the pointer onto the label selects the item and
 * moving it off deselects it, while a click raises MTItemActivated only if ItemEnabled is true.
 * Every colour and state setter ends in SetColors, which reads the _enabled and _selected fields
 * to pick the label's colours. The Selected and ItemEnabled setters return early when the value is
 * unchanged, so their events fire only on a real change.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GUI {
	[DefaultEvent("MTItemActivated"),DesignTimeVisible(false)]
	public class MTMenuItem : System.Windows.Forms.UserControl {
		private System.Windows.Forms.Label label_Text;
		/// <summary>
		/// False by default, so with the early return in Selected the constructor's Selected =
		/// false raises no event.
		/// </summary>
		private bool _selected;
		/// <summary>
		/// Also false by default, so the constructor's ItemEnabled = true does run the setter and
		/// sets the hand cursor; no handler is attached yet, so its event reaches no one.
		/// </summary>
		private bool _enabled;
		/// <summary>
		/// Filled in the constructor from the control's own ForeColor and BackColor, not from the
		/// label's designer colours, which SetColors then overwrites.
		/// </summary>
		private Color _normalForeColor;
		private Color _normalBackColor;
		private Color _disabledForeColor;
		private Color _selectedForeColor;
		private Color _selectedBackColor;
		/// <summary>
		/// Each event keeps its handlers in one of these fields through its add and remove
		/// accessors; a field stays null until a handler is added.
		/// </summary>
		private MTEvent _mtItemSelected;
		private MTEvent _mtItemDeselected;
		private MTEvent _mtItemEnabled;
		private MTEvent _mtItemDisabled;
		private MTEvent _mtUpArrowKeyPressed;
		private MTEvent _mtDownArrowKeyPressed;
		private MTEvent _mtItemActivated;
		private MTEvent _mtMouseEnter;
		private MTEvent _mtMouseLeave;
		private System.ComponentModel.Container components = null;
		public MTMenuItem() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			_normalForeColor = ForeColor;
			_normalBackColor = BackColor;
			
			_disabledForeColor = Color.Gray;
			// The selected scheme starts as the normal one swapped: for white text on grey, the
			// selected look is grey text on white.
			_selectedForeColor = BackColor;
			_selectedBackColor = ForeColor;
			Selected = false;
			ItemEnabled = true;
			SetColors();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Left empty so the control never paints its own background; the docked label covers the
		/// whole area.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) {
		}
		/// <summary>
		/// A single click activates the item through label_Text_Click, and a double-click
		/// activates it once, through its first click.
		/// </summary>
		private void InitializeComponent() {
			this.label_Text = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label_Text
			// 
			this.label_Text.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(116)), ((System.Byte)(116)), ((System.Byte)(143)));
			this.label_Text.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label_Text.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.label_Text.ForeColor = System.Drawing.Color.White;
			this.label_Text.Location = new System.Drawing.Point(0, 0);
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = new System.Drawing.Size(176, 24);
			this.label_Text.TabIndex = 0;
			this.label_Text.Text = "Text";
			this.label_Text.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_Text.Click += new System.EventHandler(this.label_Text_Click);
			this.label_Text.MouseEnter += new System.EventHandler(this.label_Text_MouseEnter);
			this.label_Text.MouseLeave += new System.EventHandler(this.label_Text_MouseLeave);
			// 
			// MTMenuItem
			// 
			this.Controls.Add(this.label_Text);
			this.Name = "MTMenuItem";
			this.Size = new System.Drawing.Size(176, 24);
			this.ResumeLayout(false);

		}
		[Category("Appearance")]
		public string MTText {
			get {
				return label_Text.Text;
			}
			set {
				// A null text is ignored and the previous text stays.
				if (value==null) {
					return;
				}
				label_Text.Text=value;
			}
		}
		[Category("Appearance"), Description("Get or set the text fore color")]
		public Color NormalForeColor {
			get {
				return _normalForeColor;
			}
			set {
				_normalForeColor = value;
				// Each colour setter calls SetColors, so the new colour shows at once when its
				// scheme is the active one.
				SetColors();
			}
		}
		[Category("Appearance"), Description("Get or set the back color of the control")]
		public Color NormalBackColor {
			get {
				return _normalBackColor;
			}
			set {
				_normalBackColor = value;
				SetColors();
			}
		}
		[Category("Appearance"), Description("Get or set the text fore color when disabled")]
		public Color DisabledForeColor {
			get {
				return _disabledForeColor; 
			}
			set {
				_disabledForeColor = value;
				SetColors();
			}
		}
		[Category("Appearance"), Description("Get or set the text fore color when selected")]
		public Color SelectedForeColor {
			get {
				return _selectedForeColor; 
			}
			set { 
				_selectedForeColor = value;
				SetColors();
			}
		}
		[Category("Appearance"), Description("Get or set the back color when selected")]
		public Color SelectedBackColor {
			get {
				return _selectedBackColor; 
			}
			set {
				_selectedBackColor = value; 
				SetColors();
			}
		}
		[Category("Appearance"), Description("Get or set the item selectection state")]
		public bool Selected {
			get {
				return _selected;
			}
			set {
				if (value == _selected) {
					return;
				}
				_selected = value;
				// Colours change before the event fires, so handlers already see the new look.
				SetColors();
				if (value==true) {
					FireMTItemSelectedEvent();
				} else {
					FireMTItemDeselectedEvent();
				}
			}
		}
		[Category("Appearance"), Description("Get or set if the item is enabled or disabled")]
		public bool ItemEnabled {
			get {
				return _enabled;
			}
			set {
				if (value == _enabled) {
					return;
				}
				_enabled = value;
				SetColors();
				if (value==true) {
					// Only the cursor and colours change; the control's own Enabled is left as it
					// is, so a disabled item still gets mouse events and can still become
					// Selected.
					Cursor=Cursors.Hand;
					FireMTItemEnabledEvent();
				} else {
					Cursor=Cursors.Default;
					FireMTItemDisabledEvent();
				}
			}
		}
		private void SetColors() {
			// Disabled wins over selected: a disabled item under the pointer keeps the disabled
			// fore colour and the normal back colour.
			if (ItemEnabled==true) {
				// enabled
				if (_selected==true) {
					// selected
					label_Text.ForeColor=_selectedForeColor;
					label_Text.BackColor=_selectedBackColor;
				} else {
					// not selected
					label_Text.ForeColor=_normalForeColor;
					label_Text.BackColor=_normalBackColor;
				}
			} else {
				// not enabled
				label_Text.ForeColor=_disabledForeColor;
				label_Text.BackColor=_normalBackColor;
			}
		}
		//event Selected
		[Category("Action")]
		public event MTEvent MTItemSelected {
			add     {_mtItemSelected += value;}
			remove  {_mtItemSelected -= value;}
		}
		//event Deselected
		[Category("Action")]
		public event MTEvent MTItemDeselected {
			add     {_mtItemDeselected += value;}
			remove  {_mtItemDeselected -= value;}
		}
		//event MTItemEnabled
		[Category("Action")]
		public event MTEvent MTItemEnabled {
			add     {_mtItemEnabled += value;}
			remove  {_mtItemEnabled -= value;}
		}
		//event MTItemDisabled
		[Category("Action")]
		public event MTEvent MTItemDisabled {
			add     {_mtItemDisabled += value;}
			remove  {_mtItemDisabled -= value;}
		}

		//event MTUpArrowKeyPressed
		[Category("Action")]
		public event MTEvent MTUpArrowKeyPressed {
			add     {_mtUpArrowKeyPressed += value;}
			remove  {_mtUpArrowKeyPressed -= value;}
		}
		//event MTDownArrowKeyPressed
		[Category("Action")]
		public event MTEvent MTDownArrowKeyPressed {
			add     {_mtDownArrowKeyPressed += value;}
			remove  {_mtDownArrowKeyPressed -= value;}
		}
		//event MTItemActivated
		[Category("Action")]
		public event MTEvent MTItemActivated {
			add     {_mtItemActivated += value;}
			remove  {_mtItemActivated -= value;}
		}
		//event MTMouseEnter
		[Category("Action")]
		public event MTEvent MTMouseEnter {
			add     {_mtMouseEnter += value;}
			remove  {_mtMouseEnter -= value;}
		}
		//event MTMouseLeave
		[Category("Action")]
		public event MTEvent MTMouseLeave {
			add     {_mtMouseLeave += value;}
			remove  {_mtMouseLeave -= value;}
		}
		private void FireMTItemSelectedEvent() {
			// The null check covers an event with no handlers; each call passes this item as
			// sender and a new empty EventArgs.
			if (_mtItemSelected != null) {
				_mtItemSelected(this,new EventArgs());
			}
		}
		private void FireMTItemDeselectedEvent() {
			if (_mtItemDeselected != null) {
				_mtItemDeselected(this,new EventArgs());
			}
		}
		private void FireMTItemEnabledEvent() {
			if (_mtItemEnabled != null) {
				_mtItemEnabled(this,new EventArgs());
			}
		}
		private void FireMTItemDisabledEvent() {
			if (_mtItemDisabled != null) {
				_mtItemDisabled(this,new EventArgs());
			}
		}
		private void FireMTUpArrowKeyPressedEvent() {
			if (_mtUpArrowKeyPressed != null) {
				_mtUpArrowKeyPressed(this,new EventArgs());
			}
		}
		private void FireMTDownArrowKeyPressedEvent() {
			if (_mtDownArrowKeyPressed != null) {
				_mtDownArrowKeyPressed(this,new EventArgs());
			}
		}
		private void FireMTItemActivatedEvent() {
			if (_mtItemActivated != null) {
				_mtItemActivated(this,new EventArgs());
			}
		}
		private void FireMTMouseEnterEvent() {
			if (_mtMouseEnter != null) {
				_mtMouseEnter(this,new EventArgs());
			}
		}
		private void FireMTMouseLeaveEvent() {
			if (_mtMouseLeave != null) {
				_mtMouseLeave(this,new EventArgs());
			}
		}
		private void label_Text_MouseEnter(object sender, System.EventArgs e) {
			// Selection is set first, so MTItemSelected reaches handlers before MTMouseEnter;
			// likewise leaving fires MTItemDeselected before MTMouseLeave.
			Selected=true;
			FireMTMouseEnterEvent();
		}
		private void label_Text_MouseLeave(object sender, System.EventArgs e) {
			Selected=false;
			FireMTMouseLeaveEvent();
		}
		private void label_Text_Click(object sender, System.EventArgs e) {
			// The pointer has usually selected the item already, so this raises no second
			// MTItemSelected; a disabled item is still selected here but not activated.
			Selected=true;
			if (ItemEnabled==true) {
				FireMTItemActivatedEvent();
			}
		}
	}
}
