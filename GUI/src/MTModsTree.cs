/*
 * A user control that lists mod names in a tree with two fixed category roots: index 0 holds
 * ready-to-play mods and index 1 holds mods that are not installed. Callers replace either list
 * through InstalledMods or NotInstalledMods, which sort the names and rebuild that root's
 * children. Selecting, double-clicking, or pressing Enter or Delete on a mod node raises
 * MTModSelected, MTModActivated or MTModDeleted with the node's text, while category nodes raise
 * nothing. Root icons follow the expanded state, and the horizontal scrollbar is hidden on every
 * layout pass.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;

namespace GUI
{
	/// <summary>
	/// Summary description for MTModsTree.
	/// </summary>
	public class MTModsTree : System.Windows.Forms.UserControl
	{
		#region Private Fileds
		/// <summary>
		/// Win32 call that the Layout handler uses to hide the tree's horizontal scrollbar.
		/// </summary>
		[DllImport("User32.dll")]  
		private static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

		private System.Windows.Forms.ImageList imageList_TreeView_Icons;
		/// <summary>
		/// Win32 bar selector for the horizontal scrollbar, passed to ShowScrollBar.
		/// </summary>
		private const int SB_HORZ = 0x0;
		private System.Windows.Forms.TreeView treeView_ModsTree;

		/// <summary>
		/// Text of the selected mod node, or null when a category root is selected or nothing has
		/// been selected yet; the KeyDown handler ignores keys while this is null.
		/// </summary>
		private string _selectedMod;

		private System.ComponentModel.IContainer components;
		#endregion // Private Fileds

		#region Constructor
		/// <summary>
		/// The two category roots come from InitializeComponent, and the rest of the control
		/// reaches them only as Nodes[0] and Nodes[1].
		/// </summary>
		public MTModsTree()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			Color nColor = System.Drawing.Color.FromArgb(135,135,190);
			Font nFont = new Font("Microsoft Sans Serif", 8.5f, FontStyle.Bold);

			// Setting properties of Ready to Play Mods
			this.treeView_ModsTree.Nodes[0].ForeColor = nColor;
			this.treeView_ModsTree.Nodes[0].NodeFont = nFont;
			this.treeView_ModsTree.Nodes[0].Text = "Ready to Play      ";
			// Collapsing first means SetParentNodesIcons assigns the closed-state icons, indexes 0
			// and 1, before the node is expanded again.
			this.treeView_ModsTree.Nodes[0].Collapse();
			this.SetParentNodesIcons(treeView_ModsTree.Nodes[0]);
			this.treeView_ModsTree.Nodes[0].Expand();

			// Setting properties of Not Installed Mods
			this.treeView_ModsTree.Nodes[1].ForeColor = nColor;
			this.treeView_ModsTree.Nodes[1].NodeFont = nFont;
			this.treeView_ModsTree.Nodes[1].Text = "Not Installed      ";
			this.treeView_ModsTree.Nodes[1].Collapse();
			this.SetParentNodesIcons(treeView_ModsTree.Nodes[1]);
			this.treeView_ModsTree.Nodes[1].Expand();

			// Nothing counts as selected until AfterSelect reports a mod node.
			_selectedMod = null;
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MTModsTree));
			this.treeView_ModsTree = new System.Windows.Forms.TreeView();
			this.imageList_TreeView_Icons = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// treeView_ModsTree
			// 
			this.treeView_ModsTree.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(47)), ((System.Byte)(46)), ((System.Byte)(88)));
			this.treeView_ModsTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.treeView_ModsTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView_ModsTree.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(180)), ((System.Byte)(180)), ((System.Byte)(200)));
			this.treeView_ModsTree.ImageIndex = 4;
			this.treeView_ModsTree.ImageList = this.imageList_TreeView_Icons;
			this.treeView_ModsTree.Location = new System.Drawing.Point(0, 0);
			this.treeView_ModsTree.Name = "treeView_ModsTree";
			this.treeView_ModsTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																						  new System.Windows.Forms.TreeNode("Ready to Play", new System.Windows.Forms.TreeNode[] {
																																													 new System.Windows.Forms.TreeNode("An Act of War"),
																																													 new System.Windows.Forms.TreeNode("Blitzkrieg 2"),
																																													 new System.Windows.Forms.TreeNode("Contra004"),
																																													 new System.Windows.Forms.TreeNode("Imperial Assault")}),
																						  new System.Windows.Forms.TreeNode("Not Installed", new System.Windows.Forms.TreeNode[] {
																																													new System.Windows.Forms.TreeNode("MidEast Crisis"),
																																													new System.Windows.Forms.TreeNode("ShockWave"),
																																													new System.Windows.Forms.TreeNode("NewStrike")})});
			this.treeView_ModsTree.SelectedImageIndex = 5;
			this.treeView_ModsTree.ShowLines = false;
			this.treeView_ModsTree.ShowPlusMinus = false;
			this.treeView_ModsTree.Size = new System.Drawing.Size(176, 200);
			this.treeView_ModsTree.TabIndex = 0;
			this.treeView_ModsTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_ModsTree_KeyDown);
			this.treeView_ModsTree.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView_ModsTree_AfterCollapseExpand);
			this.treeView_ModsTree.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView_ModsTree_AfterCollapseExpand);
			this.treeView_ModsTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_ModsTree_AfterCheck);
			this.treeView_ModsTree.Layout += new System.Windows.Forms.LayoutEventHandler(this.treeView_ModsTree_Layout);
			this.treeView_ModsTree.DoubleClick += new System.EventHandler(this.treeView_ModsTree_DoubleClick);
			this.treeView_ModsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_ModsTree_AfterSelect);
			// 
			// imageList_TreeView_Icons
			// 
			this.imageList_TreeView_Icons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_TreeView_Icons.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList_TreeView_Icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_TreeView_Icons.ImageStream")));
			this.imageList_TreeView_Icons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// MTModsTree
			// 
			this.Controls.Add(this.treeView_ModsTree);
			this.Name = "MTModsTree";
			this.Size = new System.Drawing.Size(176, 200);
			this.ResumeLayout(false);
		}
		#endregion // Initialize Methods

		#region Private Methods
		/// <summary>
		/// Copies the child texts of one root in display order; an empty category gives an empty
		/// array, and a null node gives null.
		/// </summary>
		private string[] GetNodeItems(TreeNode tNode)
		{
			if (tNode == null) return null;
			int iCount = tNode.Nodes.Count;

			string[] tInstalledMods = new string[iCount];
			for (int i = 0; i < iCount; i++)
			{
				tInstalledMods[i] = tNode.Nodes[i].Text;
			}

			return tInstalledMods;
		}

		/// <summary>
		/// Rebuilds one root's children from the given names, one node per entry, so duplicates
		/// appear more than once; a null list leaves the current children unchanged. Only the
		/// children are cleared, so the roots keep their indexes.
		/// </summary>
		private void SetNodesItem(TreeNode tNode, string[] tNodeItems)
		{
			if (tNode == null || tNodeItems == null) return;

			tNode.Nodes.Clear();
			foreach (string sItem in tNodeItems)
			{
				tNode.Nodes.Add(new TreeNode(sItem));
			}

			// A child whose text is exactly "MidEast Crisis" is drawn in white instead of the
			// tree's default color.
			foreach (TreeNode tChildNode in tNode.Nodes)
				if (tChildNode.Text == "MidEast Crisis")
					tChildNode.ForeColor = Color.White;
		}

		/// <summary>
		/// Picks one icon pair from the ImageList by expanded state: 2/3 when open and 0/1 when
		/// closed. Child nodes keep the tree-wide defaults 4 and 5.
		/// </summary>
		private void SetParentNodesIcons(TreeNode tNode)
		{
			if (tNode.IsExpanded)
			{
				tNode.ImageIndex = 2; // Open icon for parent node
				tNode.SelectedImageIndex = 3; // Selected open icon for parent node
			}
			else
			{
				tNode.ImageIndex = 0; // Closed icon for parent node
				tNode.SelectedImageIndex = 1; // Selected closed icon for parent node
			}
		}
		#endregion Private Methods

		#region Public Methods
		public void ExpandNotInstalled()
		{
			treeView_ModsTree.Nodes[1].Expand();
		}

		public void ExpandInstalled()
		{
			treeView_ModsTree.Nodes[0].Expand();
		}
		#endregion Public Methods

		#region Event Methods
		/// <summary>
		/// Shared by AfterExpand and AfterCollapse so a root's icon matches its new state.
		/// </summary>
		private void treeView_ModsTree_AfterCollapseExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			SetParentNodesIcons(e.Node);
		}

		/// <summary>
		/// A node with a parent is a mod; roots have none.
		/// </summary>
		private void treeView_ModsTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// If the mod pressed is not a category but a mod
			if(e.Node.Parent != null)
			{
				_selectedMod = e.Node.Text;
				this.FireMTModSelectedEvent(e.Node.Text);

				return;
			}

			// Selecting a category clears the selection, so SelecedMod returns null and no event
			// is raised.
			_selectedMod = null;
		}

		private void treeView_ModsTree_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			MessageBox.Show("Activated");
		}

		/// <summary>
		/// Acts on the tree's current SelectedNode rather than on a hit test at the click point.
		/// </summary>
		private void treeView_ModsTree_DoubleClick(object sender, EventArgs e)
		{
			// If a node is selected and it is not a category
			if(treeView_ModsTree.SelectedNode != null && treeView_ModsTree.SelectedNode.Parent != null)
				this.FireMTModActivatedEvent(treeView_ModsTree.SelectedNode.Text);
		}
		#endregion Events Methods

		#region KeyBoard Event Methods
		/// <summary>
		/// Enter raises MTModActivated and Delete raises MTModDeleted, both only when a mod node is
		/// selected; other keys do nothing.
		/// </summary>
		private void treeView_ModsTree_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(_selectedMod == null) return;
			if(treeView_ModsTree.SelectedNode.Parent == null) return;

			if(e.KeyCode == Keys.Enter) // Enter
				this.FireMTModActivatedEvent(treeView_ModsTree.SelectedNode.Text);
			if(e.KeyCode == Keys.Delete) // Delete
				this.FireMTModDeletedEvent(treeView_ModsTree.SelectedNode.Text);
		}
		#endregion // KeyBoard Event Methods

		#region Sorting Methods
		/// <summary>
		/// Returns a new array in ArrayList's default string order and leaves the input untouched;
		/// for example, {"b","a"} becomes {"a","b"}.
		/// </summary>
		private string[] SortArray(string[] stringArray)
		{
			ArrayList aList = new ArrayList();
			foreach (string item in stringArray)
			{
				aList.Add(item);
			}

			aList.Sort();

			string[] sortedStringArray = new string[aList.Count];

			for (int i = 0; i < sortedStringArray.Length; i++)
			{
				sortedStringArray[i] = (string)aList[i];
			}
			return sortedStringArray;
		}
		#endregion // Sorting Methods

		#region Public Properties
		/// <summary>
		/// Reading returns the current children of root 0; writing sorts the given names before
		/// replacing them.
		/// </summary>
		public string[] InstalledMods
		{
			get
			{
				return GetNodeItems(treeView_ModsTree.Nodes[0]);
			}
			set
			{
				SetNodesItem(treeView_ModsTree.Nodes[0], SortArray(value));
			}
		}

		public string[] NotInstalledMods
		{
			get
			{
				return GetNodeItems(treeView_ModsTree.Nodes[1]);
			}
			set
			{
				SetNodesItem(treeView_ModsTree.Nodes[1], SortArray(value));
			}
		}

		/// <summary>
		/// Mirrors _selectedMod: the text of the last selected mod, or null.
		/// </summary>
		public string SelecedMod
		{
			get
			{
				return this._selectedMod;
			}
		}

		[ 
		Category("Appearnce"), Description("Items icons collection")
		]
		public ImageList ImageList
		{
			get
			{
				return this.treeView_ModsTree.ImageList;
			}
			// Refuses null with an exception, so the tree always has an icon list for the indexes
			// used above.
			set
			{
				if (value == null)
					throw new Exception("Cannot assign null value to ImageList property!");
				this.treeView_ModsTree.ImageList = value;
			}
		}
		#endregion Public Properties

		#region Events
		[Category("Action")]
		public event MTModEvent MTModSelected;
		[Category("Action")]
		public event MTModEvent MTModActivated;
		public event MTModEvent MTModDeleted;

		#region Event Firers
		/// <summary>
		/// Each firer raises its event only when there is a subscriber, sending this control as
		/// sender and the mod name in MTModEventArgs.
		/// </summary>
		private void FireMTModSelectedEvent(string modName)
		{
			if(MTModSelected != null)
				MTModSelected(this, new MTModEventArgs(modName));
		}

		private void FireMTModActivatedEvent(string modName)
		{
			if(MTModActivated != null)
				MTModActivated(this, new MTModEventArgs(modName));
		}

		private void FireMTModDeletedEvent(string modName)
		{
			if(MTModDeleted != null)
				MTModDeleted(this, new MTModEventArgs(modName));
		}
		#endregion Event Firers
		#endregion Events

		/// <summary>
		/// Runs on each layout of the tree, so the horizontal bar stays hidden after nodes change
		/// or the control is resized.
		/// </summary>
		private void treeView_ModsTree_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			ShowScrollBar(treeView_ModsTree.Handle, SB_HORZ, false);
		}
	}
}
