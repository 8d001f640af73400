/*
 * The main window of a mod launcher: Main allows one running instance and checks the game version,
 * then runs the form. The form subscribes to the events of the game object that
 * LogicStateControl.Instance.State returns at that moment (mod lists, banner image, news, errors,
 * install conflicts, progress begin and end). It turns clicks on the mods tree, buttons and
 * drop-down menus into calls on that same object. Handlers raised on worker threads are passed to
 * the form's thread through MTHandOff.Invoke before they touch controls. The progressForm field is
 * shared state: while it is set, play and update checks are refused, and the progress-end handler
 * clears it and refreshes the lists. Switching games detaches every handler, changes
 * CurrentLogicState, then attaches them again.
 */
using System;
using Logic;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Environment;

namespace GUI
{
	// This an override of the main form
	public class MTMainForm:System.Windows.Forms.Form
	{
		#region Member Variables

		// This members are used for moving the window
		private bool draggingStateActive = false;
		/// <summary>
		/// The grab point, in background-picture coordinates, recorded when a drag starts.
		/// MouseMove subtracts it from the pointer position to get the window shift.
		/// </summary>
		private int refX;
		private int refY;

		// Background progress image
		Image defaultImage;
		
		// Pointer to tasbar like progress bar form
		private MTProgressForm progressForm = null;

		#region GUI

		// main background image
		private System.Windows.Forms.PictureBox pictureBox_Background;

		// Game banner box
		private System.Windows.Forms.PictureBox pictureBox_Banner;
		/// <summary>
		/// The game name shown above the banner. It is rewritten from State.Game on every game
		/// switch.
		/// </summary>
		private System.Windows.Forms.Label label_Game;
		/// <summary>
		/// Its SelecedMod is the current mod for Play Now, Export, Delete, Manual, the website
		/// button and the Options labels. It is null when nothing is selected.
		/// </summary>
		private MTModsTree mtModsLists;
		private MTDropDownMenu mtDropDownMenu_Options;
		private MTMenuItem mtMenuItem_Import;
		private MTMenuItem mtMenuItem_Export;
		public System.Windows.Forms.ImageList imageList_Button_VisitModWebsite;
		public System.Windows.Forms.ImageList imageList_Button_Submit;
		public System.Windows.Forms.ImageList imageList_ProgressBar_Edges;
		public System.Windows.Forms.ImageList imageList_Button_CheckForUpdates;
		public System.Windows.Forms.ImageList imageList_TreeView_Icons;
		public System.Windows.Forms.ImageList imageList_Button_PlayNow;
		public System.Windows.Forms.ImageList imageList_Button_Options;
		public System.Windows.Forms.ImageList imageList_Button_SelectGame;
		private MTSingleStateButton mtSingleStateButton_MinimizeWindow;
		private MTSingleStateButton mtSingleStateButton_CloseWindow;
		private MTMultiStateButton mtMultiStateButton_Options;
		private MTMultiStateButton mtMultiStateButton_SelectGame;
		private MTDropDownMenu mtDropDownMenu_SelectGame;
		private MTMenuItem mtMenuItem_CnCGenerals;
		private MTMenuItem mtMenuItem_UnrealTournament;
		private MTMenuItem mtMenuItem_Battlefield;
		public System.Windows.Forms.ImageList imageList_Button_Help;
		private MTMultiStateButton mtMultiStateButton_Help;
		private MTMultiStateButton mtMultiStateButton_PlayNow;
		private MTMultiStateButton mtMultiStateButton_CheckForUpdates;
		private MTMultiStateButton mtMultiStateButton_VisitModWebsite;
		private MTMenuItem mtMenuItem_About;
		private MTMenuItem mtMenuItem_Delete;
		private MTMenuItem mtMenuItem_CleanGameDir;
		private MTMenuItem mtMenuItem_ShowModManual;
		private MTMenuItem mtMenuItem_ViewCCZHFilesList;
		private MTMenuItem mtPrint;
		private MTMenuItem mtRestoreCnC;
		private MTMenuItem mtViewCleanedList;
		/// <summary>
		/// Owns the image lists created with it, so they are released when Dispose disposes it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion
		
		#endregion
		
		#region Main
		
		/// <summary>
		/// The order of steps matters: controls must exist before the banner is read, and handlers
		/// must be attached before the first Refresh raises events.
		/// </summary>
		public MTMainForm()
		{			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();			

			// The designer banner is kept as the fallback image for mods without one, before any
			// image event can replace it.
			defaultImage = pictureBox_Banner.Image;

			AttachStateHandlers(); 
			// Refresh runs after the handlers are attached so its list and image events reach this
			// form.
			LogicStateControl.Instance.State.Refresh(); //Now call refresh event handler

		}
		
		#endregion
		
		#region User Code
		
		// Attaches the event handlers of the current game state
		void AttachStateHandlers() 
		{
			// Each handler is attached to the object State returns now, not to later game objects.
			// Calling this twice without DetachStateHandlers would subscribe twice, and every
			// event would then run its handler twice.
			LogicStateControl.Instance.State.ListEvent +=new LogicListEvent(this.EventHandler_ListEvent); 
			LogicStateControl.Instance.State.ImageEvent +=new LogicImageEvent(this.EventHandler_ImageEvent); 
			LogicStateControl.Instance.State.NewsEvent +=new LogicNewsEvent(this.EventHandler_NewsEvent); 
			LogicStateControl.Instance.State.ErrorEvent +=new LogicErrorEvent(this.EventHandler_ErrorEvent); 
			LogicStateControl.Instance.State.OnModInstalled +=new ModInstalledEvent(this.EventHandler_ModEvent);
			LogicStateControl.Instance.State.OnLogicProgressBegin +=new LogicProgressEvent(this.LogicProgressBeginEventHandler);
			LogicStateControl.Instance.State.OnLogicProgressEnd +=new LogicProgressEvent(this.LogicProgressEndEventHandler);
		}   

		// Detaches the event handlers of the current game state
		void DetachStateHandlers() 
		{
			// Removing a freshly created delegate works because .NET delegates compare equal by
			// target and method. This removes exactly the handlers AttachStateHandlers added, as
			// long as State still returns the same object.
			LogicStateControl.Instance.State.ListEvent -=new LogicListEvent(this.EventHandler_ListEvent); 
			LogicStateControl.Instance.State.ImageEvent -=new LogicImageEvent(this.EventHandler_ImageEvent); 
			LogicStateControl.Instance.State.NewsEvent -=new LogicNewsEvent(this.EventHandler_NewsEvent); 
			LogicStateControl.Instance.State.ErrorEvent -=new LogicErrorEvent(this.EventHandler_ErrorEvent); 
			LogicStateControl.Instance.State.OnModInstalled -=new ModInstalledEvent(this.EventHandler_ModEvent);
			LogicStateControl.Instance.State.OnLogicProgressBegin -=new LogicProgressEvent(this.LogicProgressBeginEventHandler);
			LogicStateControl.Instance.State.OnLogicProgressEnd -=new LogicProgressEvent(this.LogicProgressEndEventHandler);
		}   

		// Applies a circular region on the current form
		void SetFormRegion() 
		{
			int diameter = 21;
			GraphicsPath buttonPath = new GraphicsPath();
			// Each corner is a 21-pixel arc, giving the borderless form rounded corners. The -1
			// offsets pull the top and left arcs one pixel past the edge.
			buttonPath.AddArc(-1, -1, diameter, diameter, 180, 90);     
			buttonPath.AddArc(this.Width - diameter, -1, diameter, diameter, -90, 90);      
			buttonPath.AddArc(this.Width - diameter, this.Height - diameter, diameter, diameter, 0, 90);      
			buttonPath.AddArc(-1, this.Height - diameter, diameter, diameter, 90, 90);                     
			this.Region = new Region(buttonPath);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed members are released only on an explicit dispose. When called from a
			// finalizer, only the base cleanup runs.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// An open progress window goes with the main window, so that a worker waiting
				// for it is let go (see MTHandOff).
				if(progressForm != null)
				{
					progressForm.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		

		#endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MTMainForm));
			this.pictureBox_Background = new System.Windows.Forms.PictureBox();
			this.mtModsLists = new GUI.MTModsTree();
			this.imageList_Button_Options = new System.Windows.Forms.ImageList(this.components);
			this.pictureBox_Banner = new System.Windows.Forms.PictureBox();
			this.imageList_Button_PlayNow = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_CheckForUpdates = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_VisitModWebsite = new System.Windows.Forms.ImageList(this.components);
			this.label_Game = new System.Windows.Forms.Label();
			this.mtDropDownMenu_Options = new GUI.MTDropDownMenu();
			this.mtMenuItem_CleanGameDir = new GUI.MTMenuItem();
			this.mtViewCleanedList = new GUI.MTMenuItem();
			this.mtRestoreCnC = new GUI.MTMenuItem();
			this.mtMenuItem_ShowModManual = new GUI.MTMenuItem();
			this.mtMenuItem_Import = new GUI.MTMenuItem();
			this.mtMenuItem_Export = new GUI.MTMenuItem();
			this.mtMenuItem_Delete = new GUI.MTMenuItem();
			this.mtMenuItem_ViewCCZHFilesList = new GUI.MTMenuItem();
			this.mtPrint = new GUI.MTMenuItem();
			this.mtMenuItem_About = new GUI.MTMenuItem();
			this.imageList_Button_Submit = new System.Windows.Forms.ImageList(this.components);
			this.imageList_ProgressBar_Edges = new System.Windows.Forms.ImageList(this.components);
			this.imageList_TreeView_Icons = new System.Windows.Forms.ImageList(this.components);
			this.imageList_Button_SelectGame = new System.Windows.Forms.ImageList(this.components);
			this.mtSingleStateButton_MinimizeWindow = new GUI.MTSingleStateButton();
			this.mtSingleStateButton_CloseWindow = new GUI.MTSingleStateButton();
			this.mtMultiStateButton_Options = new GUI.MTMultiStateButton();
			this.mtMultiStateButton_SelectGame = new GUI.MTMultiStateButton();
			this.mtDropDownMenu_SelectGame = new GUI.MTDropDownMenu();
			this.mtMenuItem_CnCGenerals = new GUI.MTMenuItem();
			this.mtMenuItem_UnrealTournament = new GUI.MTMenuItem();
			this.mtMenuItem_Battlefield = new GUI.MTMenuItem();
			this.imageList_Button_Help = new System.Windows.Forms.ImageList(this.components);
			this.mtMultiStateButton_Help = new GUI.MTMultiStateButton();
			this.mtMultiStateButton_PlayNow = new GUI.MTMultiStateButton();
			this.mtMultiStateButton_CheckForUpdates = new GUI.MTMultiStateButton();
			this.mtMultiStateButton_VisitModWebsite = new GUI.MTMultiStateButton();
			this.mtDropDownMenu_Options.SuspendLayout();
			this.mtDropDownMenu_SelectGame.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox_Background
			// 
			this.pictureBox_Background.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox_Background.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Background.Image")));
			this.pictureBox_Background.Location = new System.Drawing.Point(0, 0);
			this.pictureBox_Background.Name = "pictureBox_Background";
			this.pictureBox_Background.Size = new System.Drawing.Size(241, 626);
			this.pictureBox_Background.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Background.TabIndex = 0;
			this.pictureBox_Background.TabStop = false;
			this.pictureBox_Background.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Dragging_UpperBackground_MouseUp);
			this.pictureBox_Background.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Dragging_UpperBackground_MouseMove);
			this.pictureBox_Background.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Dragging_UpperBackground_MouseDown);
			// 
			// mtModsLists
			// 
			this.mtModsLists.BackColor = System.Drawing.Color.FromArgb(46, 46, 87);
			this.mtModsLists.InstalledMods = new string[0];
			this.mtModsLists.Location = new System.Drawing.Point(10, 219);
			this.mtModsLists.Name = "mtModsLists";
			this.mtModsLists.NotInstalledMods = new string[0];
			this.mtModsLists.Size = new System.Drawing.Size(221, 273);
			this.mtModsLists.TabIndex = 1;
			this.mtModsLists.MTModDeleted += new MTModEvent(this.EventHandler_ModDeleted);
			this.mtModsLists.MTModSelected += new MTModEvent(this.EventHandler_ModSelected);
			this.mtModsLists.MTModActivated += new MTModEvent(this.EventHandler_ModActivated);
			// 
			// imageList_Button_Options
			// 
			this.imageList_Button_Options.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Options.ImageSize = new System.Drawing.Size(166, 26);
			this.imageList_Button_Options.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Options.ImageStream")));
			this.imageList_Button_Options.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pictureBox_Banner
			// 
			this.pictureBox_Banner.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.pictureBox_Banner.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_Banner.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Banner.Image")));
			this.pictureBox_Banner.Location = new System.Drawing.Point(12, 129);
			this.pictureBox_Banner.Name = "pictureBox_Banner";
			this.pictureBox_Banner.Size = new System.Drawing.Size(217, 81);
			this.pictureBox_Banner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Banner.TabIndex = 7;
			this.pictureBox_Banner.TabStop = false;
			// 
			// imageList_Button_PlayNow
			// 
			this.imageList_Button_PlayNow.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_PlayNow.ImageSize = new System.Drawing.Size(219, 46);
			this.imageList_Button_PlayNow.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_PlayNow.ImageStream")));
			this.imageList_Button_PlayNow.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_CheckForUpdates
			// 
			this.imageList_Button_CheckForUpdates.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_CheckForUpdates.ImageSize = new System.Drawing.Size(219, 26);
			this.imageList_Button_CheckForUpdates.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_CheckForUpdates.ImageStream")));
			this.imageList_Button_CheckForUpdates.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_VisitModWebsite
			// 
			this.imageList_Button_VisitModWebsite.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_VisitModWebsite.ImageSize = new System.Drawing.Size(219, 26);
			this.imageList_Button_VisitModWebsite.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_VisitModWebsite.ImageStream")));
			this.imageList_Button_VisitModWebsite.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label_Game
			// 
			this.label_Game.BackColor = System.Drawing.Color.FromArgb(46, 46, 87);
			this.label_Game.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.label_Game.ForeColor = System.Drawing.Color.White;
			this.label_Game.Location = new System.Drawing.Point(16, 85);
			this.label_Game.Name = "label_Game";
			this.label_Game.Size = new System.Drawing.Size(209, 21);
			this.label_Game.TabIndex = 11;
			this.label_Game.Text = "C&&C Generals : Zero Hour";
			this.label_Game.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// mtDropDownMenu_Options
			// 
			this.mtDropDownMenu_Options.BackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtDropDownMenu_Options.Controls.Add(this.mtMenuItem_CleanGameDir);
			this.mtDropDownMenu_Options.Controls.Add(this.mtViewCleanedList);
			this.mtDropDownMenu_Options.Controls.Add(this.mtRestoreCnC);
			this.mtDropDownMenu_Options.Controls.Add(this.mtMenuItem_ShowModManual);
			this.mtDropDownMenu_Options.Controls.Add(this.mtMenuItem_Import);
			this.mtDropDownMenu_Options.Controls.Add(this.mtMenuItem_Export);
			this.mtDropDownMenu_Options.Controls.Add(this.mtMenuItem_Delete);
			this.mtDropDownMenu_Options.Controls.Add(this.mtMenuItem_ViewCCZHFilesList);
			this.mtDropDownMenu_Options.Controls.Add(this.mtPrint);
			this.mtDropDownMenu_Options.Controls.Add(this.mtMenuItem_About);
			this.mtDropDownMenu_Options.DisabledItemColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtDropDownMenu_Options.ForeColor = System.Drawing.Color.White;
			this.mtDropDownMenu_Options.Location = new System.Drawing.Point(13, 67);
			this.mtDropDownMenu_Options.MTItems = new GUI.MTMenuItem[] {
                                                                           this.mtMenuItem_CleanGameDir,
                                                                           this.mtViewCleanedList,
                                                                           this.mtRestoreCnC,
                                                                           this.mtMenuItem_ShowModManual,
                                                                           this.mtMenuItem_Import,
                                                                           this.mtMenuItem_Export,
                                                                           this.mtMenuItem_Delete,
                                                                           this.mtMenuItem_ViewCCZHFilesList,
                                                                           this.mtPrint,
                                                                           this.mtMenuItem_About};
			this.mtDropDownMenu_Options.Name = "mtDropDownMenu_Options";
			this.mtDropDownMenu_Options.OutlineColor = System.Drawing.Color.FromArgb(46, 46, 87);
			this.mtDropDownMenu_Options.SelectedItemColor = System.Drawing.Color.FromArgb(0, 0, 50);
			this.mtDropDownMenu_Options.SelectionLineColor = System.Drawing.Color.FromArgb(185, 199, 199);
			this.mtDropDownMenu_Options.Size = new System.Drawing.Size(164, 186);
			this.mtDropDownMenu_Options.TabIndex = 12;
			this.mtDropDownMenu_Options.Visible = false;
			// 
			// mtMenuItem_CleanGameDir
			// 
			this.mtMenuItem_CleanGameDir.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_CleanGameDir.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_CleanGameDir.ItemEnabled = true;
			this.mtMenuItem_CleanGameDir.Location = new System.Drawing.Point(3, 3);
			this.mtMenuItem_CleanGameDir.MTText = "Clean Game Directory";
			this.mtMenuItem_CleanGameDir.Name = "mtMenuItem_CleanGameDir";
			this.mtMenuItem_CleanGameDir.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_CleanGameDir.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_CleanGameDir.Selected = false;
			this.mtMenuItem_CleanGameDir.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_CleanGameDir.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_CleanGameDir.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_CleanGameDir.TabIndex = 3;
			this.mtMenuItem_CleanGameDir.MTItemActivated += new MTEvent(this.mtMenuItem_CleanGameDir_MTItemActivated);
			// 
			// mtViewCleanedList
			// 
			this.mtViewCleanedList.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtViewCleanedList.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtViewCleanedList.ItemEnabled = true;
			this.mtViewCleanedList.Location = new System.Drawing.Point(3, 21);
			this.mtViewCleanedList.MTText = "View Relocated Files List";
			this.mtViewCleanedList.Name = "mtViewCleanedList";
			this.mtViewCleanedList.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtViewCleanedList.NormalForeColor = System.Drawing.Color.White;
			this.mtViewCleanedList.Selected = false;
			this.mtViewCleanedList.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtViewCleanedList.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtViewCleanedList.Size = new System.Drawing.Size(138, 18);
			this.mtViewCleanedList.TabIndex = 4;
			this.mtViewCleanedList.MTItemActivated += new MTEvent(this.mtViewCleanedList_MTItemActivated);
			// 
			// mtRestoreCnC
			// 
			this.mtRestoreCnC.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtRestoreCnC.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtRestoreCnC.ItemEnabled = true;
			this.mtRestoreCnC.Location = new System.Drawing.Point(3, 39);
			this.mtRestoreCnC.MTText = "Restore Cleaned files";
			this.mtRestoreCnC.Name = "mtRestoreCnC";
			this.mtRestoreCnC.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtRestoreCnC.NormalForeColor = System.Drawing.Color.White;
			this.mtRestoreCnC.Selected = false;
			this.mtRestoreCnC.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtRestoreCnC.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtRestoreCnC.Size = new System.Drawing.Size(138, 18);
			this.mtRestoreCnC.TabIndex = 4;
			this.mtRestoreCnC.MTItemActivated += new MTEvent(this.mtRestoreCnC_MTItemActivated);
			// 
			// mtMenuItem_ShowModManual
			// 
			this.mtMenuItem_ShowModManual.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_ShowModManual.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_ShowModManual.ItemEnabled = true;
			this.mtMenuItem_ShowModManual.Location = new System.Drawing.Point(3, 57);
			this.mtMenuItem_ShowModManual.MTText = "Show Manual";
			this.mtMenuItem_ShowModManual.Name = "mtMenuItem_ShowModManual";
			this.mtMenuItem_ShowModManual.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_ShowModManual.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_ShowModManual.Selected = false;
			this.mtMenuItem_ShowModManual.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_ShowModManual.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_ShowModManual.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_ShowModManual.TabIndex = 4;
			this.mtMenuItem_ShowModManual.MTItemActivated += new MTEvent(this.mtMenuItem_ShowModManual_MTItemActivated);
			// 
			// mtMenuItem_Import
			// 
			this.mtMenuItem_Import.BackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_Import.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_Import.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_Import.ForeColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_Import.ItemEnabled = true;
			this.mtMenuItem_Import.Location = new System.Drawing.Point(3, 75);
			this.mtMenuItem_Import.MTText = "Import...";
			this.mtMenuItem_Import.Name = "mtMenuItem_Import";
			this.mtMenuItem_Import.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_Import.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_Import.Selected = false;
			this.mtMenuItem_Import.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_Import.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_Import.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_Import.TabIndex = 0;
			this.mtMenuItem_Import.MTItemActivated += new MTEvent(this.mtMenuItem_Import_MTItemSelected);
			// 
			// mtMenuItem_Export
			// 
			this.mtMenuItem_Export.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMenuItem_Export.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_Export.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_Export.ForeColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_Export.ItemEnabled = true;
			this.mtMenuItem_Export.Location = new System.Drawing.Point(3, 93);
			this.mtMenuItem_Export.MTText = "Export...";
			this.mtMenuItem_Export.Name = "mtMenuItem_Export";
			this.mtMenuItem_Export.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_Export.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_Export.Selected = false;
			this.mtMenuItem_Export.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_Export.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_Export.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_Export.TabIndex = 1;
			this.mtMenuItem_Export.MTItemActivated += new MTEvent(this.mtMenuItem_Export_MTItemSelected);
			// 
			// mtMenuItem_Delete
			// 
			this.mtMenuItem_Delete.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_Delete.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_Delete.ItemEnabled = true;
			this.mtMenuItem_Delete.Location = new System.Drawing.Point(3, 111);
			this.mtMenuItem_Delete.MTText = "Delete";
			this.mtMenuItem_Delete.Name = "mtMenuItem_Delete";
			this.mtMenuItem_Delete.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_Delete.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_Delete.Selected = false;
			this.mtMenuItem_Delete.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_Delete.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_Delete.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_Delete.TabIndex = 4;
			this.mtMenuItem_Delete.MTItemActivated += new MTEvent(this.mtMenuItem_Delete_MTItemActivated);
			// 
			// mtMenuItem_ViewCCZHFilesList
			// 
			this.mtMenuItem_ViewCCZHFilesList.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_ViewCCZHFilesList.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_ViewCCZHFilesList.ItemEnabled = true;
			this.mtMenuItem_ViewCCZHFilesList.Location = new System.Drawing.Point(3, 129);
			this.mtMenuItem_ViewCCZHFilesList.MTText = "View CCZH Files List";
			this.mtMenuItem_ViewCCZHFilesList.Name = "mtMenuItem_ViewCCZHFilesList";
			this.mtMenuItem_ViewCCZHFilesList.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_ViewCCZHFilesList.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_ViewCCZHFilesList.Selected = false;
			this.mtMenuItem_ViewCCZHFilesList.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_ViewCCZHFilesList.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_ViewCCZHFilesList.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_ViewCCZHFilesList.TabIndex = 5;
			this.mtMenuItem_ViewCCZHFilesList.MTItemActivated += new MTEvent(this.mtMenuItem_ViewCCZHFilesList_MTItemActivated);
			// 
			// mtPrint
			// 
			this.mtPrint.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtPrint.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtPrint.ItemEnabled = true;
			this.mtPrint.Location = new System.Drawing.Point(3, 147);
			this.mtPrint.MTText = "Print CCZH Files List";
			this.mtPrint.Name = "mtPrint";
			this.mtPrint.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtPrint.NormalForeColor = System.Drawing.Color.White;
			this.mtPrint.Selected = false;
			this.mtPrint.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtPrint.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtPrint.Size = new System.Drawing.Size(138, 18);
			this.mtPrint.TabIndex = 6;
			this.mtPrint.MTItemActivated += new MTEvent(this.mtPrint_MTItemActivated);
			// 
			// mtMenuItem_About
			// 
			this.mtMenuItem_About.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_About.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_About.ItemEnabled = true;
			this.mtMenuItem_About.Location = new System.Drawing.Point(3, 165);
			this.mtMenuItem_About.MTText = "About ModToaster 2";
			this.mtMenuItem_About.Name = "mtMenuItem_About";
			this.mtMenuItem_About.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_About.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_About.Selected = false;
			this.mtMenuItem_About.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_About.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_About.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_About.TabIndex = 2;
			this.mtMenuItem_About.MTItemActivated += new MTEvent(this.mtMenuItem_About_MTItemActivated);
			// 
			// imageList_Button_Submit
			// 
			this.imageList_Button_Submit.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Submit.ImageSize = new System.Drawing.Size(89, 26);
			this.imageList_Button_Submit.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Submit.ImageStream")));
			this.imageList_Button_Submit.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_ProgressBar_Edges
			// 
			this.imageList_ProgressBar_Edges.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_ProgressBar_Edges.ImageSize = new System.Drawing.Size(4, 26);
			this.imageList_ProgressBar_Edges.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_ProgressBar_Edges.ImageStream")));
			this.imageList_ProgressBar_Edges.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_TreeView_Icons
			// 
			this.imageList_TreeView_Icons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_TreeView_Icons.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList_TreeView_Icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_TreeView_Icons.ImageStream")));
			this.imageList_TreeView_Icons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_Button_SelectGame
			// 
			this.imageList_Button_SelectGame.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_SelectGame.ImageSize = new System.Drawing.Size(125, 26);
			this.imageList_Button_SelectGame.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_SelectGame.ImageStream")));
			this.imageList_Button_SelectGame.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mtSingleStateButton_MinimizeWindow
			// 
			this.mtSingleStateButton_MinimizeWindow.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mtSingleStateButton_MinimizeWindow.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtSingleStateButton_MinimizeWindow.Image = ((System.Drawing.Image)(resources.GetObject("mtSingleStateButton_MinimizeWindow.Image")));
			this.mtSingleStateButton_MinimizeWindow.Location = new System.Drawing.Point(187, 7);
			this.mtSingleStateButton_MinimizeWindow.Name = "mtSingleStateButton_MinimizeWindow";
			this.mtSingleStateButton_MinimizeWindow.Size = new System.Drawing.Size(20, 20);
			this.mtSingleStateButton_MinimizeWindow.TabIndex = 14;
			this.mtSingleStateButton_MinimizeWindow.MTClick += new MTEvent(this.mtFormControl_MTMinimized);
			// 
			// mtSingleStateButton_CloseWindow
			// 
			this.mtSingleStateButton_CloseWindow.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mtSingleStateButton_CloseWindow.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtSingleStateButton_CloseWindow.Image = ((System.Drawing.Image)(resources.GetObject("mtSingleStateButton_CloseWindow.Image")));
			this.mtSingleStateButton_CloseWindow.Location = new System.Drawing.Point(207, 7);
			this.mtSingleStateButton_CloseWindow.Name = "mtSingleStateButton_CloseWindow";
			this.mtSingleStateButton_CloseWindow.Size = new System.Drawing.Size(20, 20);
			this.mtSingleStateButton_CloseWindow.TabIndex = 13;
			this.mtSingleStateButton_CloseWindow.MTClick += new MTEvent(this.mtFormControl_MTClosed);
			// 
			// mtMultiStateButton_Options
			// 
			this.mtMultiStateButton_Options.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_Options.ImageList = this.imageList_Button_Options;
			this.mtMultiStateButton_Options.Location = new System.Drawing.Point(12, 42);
			this.mtMultiStateButton_Options.Name = "mtMultiStateButton_Options";
			this.mtMultiStateButton_Options.Size = new System.Drawing.Size(166, 26);
			this.mtMultiStateButton_Options.TabIndex = 15;
			this.mtMultiStateButton_Options.MTClick += new MTEvent(this.mtMultiStateButton_Options_MTClick);
			// 
			// mtMultiStateButton_SelectGame
			// 
			this.mtMultiStateButton_SelectGame.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_SelectGame.ImageList = this.imageList_Button_SelectGame;
			this.mtMultiStateButton_SelectGame.Location = new System.Drawing.Point(12, 7);
			this.mtMultiStateButton_SelectGame.Name = "mtMultiStateButton_SelectGame";
			this.mtMultiStateButton_SelectGame.Size = new System.Drawing.Size(125, 26);
			this.mtMultiStateButton_SelectGame.TabIndex = 20;
			this.mtMultiStateButton_SelectGame.MTClick += new MTEvent(this.mtMultiStateButton_SelectGame_MTClick);
			// 
			// mtDropDownMenu_SelectGame
			// 
			this.mtDropDownMenu_SelectGame.BackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtDropDownMenu_SelectGame.Controls.Add(this.mtMenuItem_CnCGenerals);
			this.mtDropDownMenu_SelectGame.Controls.Add(this.mtMenuItem_UnrealTournament);
			this.mtDropDownMenu_SelectGame.Controls.Add(this.mtMenuItem_Battlefield);
			this.mtDropDownMenu_SelectGame.DisabledItemColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtDropDownMenu_SelectGame.ForeColor = System.Drawing.Color.White;
			this.mtDropDownMenu_SelectGame.Location = new System.Drawing.Point(13, 32);
			this.mtDropDownMenu_SelectGame.MTItems = new GUI.MTMenuItem[] {
                                                                           this.mtMenuItem_CnCGenerals,
                                                                           this.mtMenuItem_UnrealTournament,
                                                                           this.mtMenuItem_Battlefield};
			this.mtDropDownMenu_SelectGame.Name = "mtDropDownMenu_SelectGame";
			this.mtDropDownMenu_SelectGame.OutlineColor = System.Drawing.Color.FromArgb(46, 46, 87);
			this.mtDropDownMenu_SelectGame.SelectedItemColor = System.Drawing.Color.FromArgb(0, 0, 50);
			this.mtDropDownMenu_SelectGame.SelectionLineColor = System.Drawing.Color.FromArgb(185, 199, 199);
			this.mtDropDownMenu_SelectGame.Size = new System.Drawing.Size(164, 60);
			this.mtDropDownMenu_SelectGame.TabIndex = 21;
			this.mtDropDownMenu_SelectGame.Visible = false;
			// 
			// mtMenuItem_CnCGenerals
			// 
			this.mtMenuItem_CnCGenerals.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_CnCGenerals.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_CnCGenerals.ItemEnabled = true;
			this.mtMenuItem_CnCGenerals.Location = new System.Drawing.Point(3, 3);
			this.mtMenuItem_CnCGenerals.MTText = "C&&C Generals : Zero Hour";
			this.mtMenuItem_CnCGenerals.Name = "mtMenuItem_CnCGenerals";
			this.mtMenuItem_CnCGenerals.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_CnCGenerals.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_CnCGenerals.Selected = false;
			this.mtMenuItem_CnCGenerals.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_CnCGenerals.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_CnCGenerals.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_CnCGenerals.TabIndex = 0;
			this.mtMenuItem_CnCGenerals.MTItemActivated += new MTEvent(this.mtMenuItem_CnCGenerals_MTItemActivated);
			// 
			// mtMenuItem_UnrealTournament
			// 
			this.mtMenuItem_UnrealTournament.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_UnrealTournament.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_UnrealTournament.ItemEnabled = true;
			this.mtMenuItem_UnrealTournament.Location = new System.Drawing.Point(3, 21);
			this.mtMenuItem_UnrealTournament.MTText = "Unreal Tournament 2004";
			this.mtMenuItem_UnrealTournament.Name = "mtMenuItem_UnrealTournament";
			this.mtMenuItem_UnrealTournament.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_UnrealTournament.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_UnrealTournament.Selected = false;
			this.mtMenuItem_UnrealTournament.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_UnrealTournament.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_UnrealTournament.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_UnrealTournament.TabIndex = 1;
			this.mtMenuItem_UnrealTournament.MTItemActivated += new MTEvent(this.mtMenuItem_UnrealTournament_MTItemActivated);
			// 
			// mtMenuItem_Battlefield
			// 
			this.mtMenuItem_Battlefield.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mtMenuItem_Battlefield.DisabledForeColor = System.Drawing.Color.FromArgb(209, 209, 218);
			this.mtMenuItem_Battlefield.ItemEnabled = true;
			this.mtMenuItem_Battlefield.Location = new System.Drawing.Point(3, 39);
			this.mtMenuItem_Battlefield.MTText = "Battlefield 2";
			this.mtMenuItem_Battlefield.Name = "mtMenuItem_Battlefield";
			this.mtMenuItem_Battlefield.NormalBackColor = System.Drawing.Color.FromArgb(116, 116, 143);
			this.mtMenuItem_Battlefield.NormalForeColor = System.Drawing.Color.White;
			this.mtMenuItem_Battlefield.Selected = false;
			this.mtMenuItem_Battlefield.SelectedBackColor = System.Drawing.SystemColors.ControlText;
			this.mtMenuItem_Battlefield.SelectedForeColor = System.Drawing.SystemColors.Control;
			this.mtMenuItem_Battlefield.Size = new System.Drawing.Size(138, 18);
			this.mtMenuItem_Battlefield.TabIndex = 2;
			this.mtMenuItem_Battlefield.MTItemActivated += new MTEvent(this.mtMenuItem_Battlefield_MTItemActivated);
			// 
			// imageList_Button_Help
			// 
			this.imageList_Button_Help.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_Button_Help.ImageSize = new System.Drawing.Size(48, 26);
			this.imageList_Button_Help.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Button_Help.ImageStream")));
			this.imageList_Button_Help.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mtMultiStateButton_Help
			// 
			this.mtMultiStateButton_Help.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_Help.ImageList = this.imageList_Button_Help;
			this.mtMultiStateButton_Help.Location = new System.Drawing.Point(182, 42);
			this.mtMultiStateButton_Help.Name = "mtMultiStateButton_Help";
			this.mtMultiStateButton_Help.Size = new System.Drawing.Size(48, 26);
			this.mtMultiStateButton_Help.TabIndex = 16;
			this.mtMultiStateButton_Help.MTClick += new MTEvent(this.mtMenuItem_Help_MTItemActivated);
			// 
			// mtMultiStateButton_PlayNow
			// 
			this.mtMultiStateButton_PlayNow.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_PlayNow.ImageList = this.imageList_Button_PlayNow;
			this.mtMultiStateButton_PlayNow.Location = new System.Drawing.Point(11, 506);
			this.mtMultiStateButton_PlayNow.Name = "mtMultiStateButton_PlayNow";
			this.mtMultiStateButton_PlayNow.Size = new System.Drawing.Size(219, 46);
			this.mtMultiStateButton_PlayNow.TabIndex = 17;
			this.mtMultiStateButton_PlayNow.MTClick += new MTEvent(this.mtMultiStateButton_PlayNow_MTClick);
			// 
			// mtMultiStateButton_CheckForUpdates
			// 
			this.mtMultiStateButton_CheckForUpdates.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_CheckForUpdates.ImageList = this.imageList_Button_CheckForUpdates;
			this.mtMultiStateButton_CheckForUpdates.Location = new System.Drawing.Point(11, 558);
			this.mtMultiStateButton_CheckForUpdates.Name = "mtMultiStateButton_CheckForUpdates";
			this.mtMultiStateButton_CheckForUpdates.Size = new System.Drawing.Size(219, 26);
			this.mtMultiStateButton_CheckForUpdates.TabIndex = 18;
			this.mtMultiStateButton_CheckForUpdates.MTClick += new MTEvent(this.mtMultiStateButton_CheckForUpdates_MTClick);
			// 
			// mtMultiStateButton_VisitModWebsite
			// 
			this.mtMultiStateButton_VisitModWebsite.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mtMultiStateButton_VisitModWebsite.ImageList = this.imageList_Button_VisitModWebsite;
			this.mtMultiStateButton_VisitModWebsite.Location = new System.Drawing.Point(11, 590);
			this.mtMultiStateButton_VisitModWebsite.Name = "mtMultiStateButton_VisitModWebsite";
			this.mtMultiStateButton_VisitModWebsite.Size = new System.Drawing.Size(219, 26);
			this.mtMultiStateButton_VisitModWebsite.TabIndex = 19;
			this.mtMultiStateButton_VisitModWebsite.MTClick += new MTEvent(this.mtMultiStateButton_VisitModWebsite_MTClick);
			// 
			// MTMainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(240, 625);
			this.Controls.Add(this.mtDropDownMenu_SelectGame);
			this.Controls.Add(this.mtMultiStateButton_VisitModWebsite);
			this.Controls.Add(this.mtMultiStateButton_CheckForUpdates);
			this.Controls.Add(this.mtMultiStateButton_PlayNow);
			this.Controls.Add(this.mtMultiStateButton_Help);
			this.Controls.Add(this.mtMultiStateButton_Options);
			this.Controls.Add(this.mtMultiStateButton_SelectGame);
			this.Controls.Add(this.mtSingleStateButton_MinimizeWindow);
			this.Controls.Add(this.mtSingleStateButton_CloseWindow);
			this.Controls.Add(this.mtDropDownMenu_Options);
			this.Controls.Add(this.label_Game);
			this.Controls.Add(this.pictureBox_Banner);
			this.Controls.Add(this.mtModsLists);
			this.Controls.Add(this.pictureBox_Background);
			this.ForeColor = System.Drawing.Color.Transparent;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MTMainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ModToaster";
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.Load += new System.EventHandler(this.MTMainForm_Load);
			this.Move += new System.EventHandler(this.MTMainForm_Move);
			this.mtDropDownMenu_Options.ResumeLayout(false);
			this.mtDropDownMenu_SelectGame.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region Method Invocation
		
		// Recieves invokation
		void InvokeRefresh()
		{
			// Refresh CnC
			LogicStateControl.Instance.State.Refresh();
			
			// After a refresh both list branches are expanded again, so new entries are visible.
			mtModsLists.ExpandNotInstalled(); 
			mtModsLists.ExpandInstalled(); 
		}

		#endregion
		#region Event Handlers
		
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The whole process list is walked once before any game logic is touched, so a second
			// launch quits before checking the version.
			System.Diagnostics.Process[] proc;
			System.Diagnostics.Process currentProcess;
			proc = System.Diagnostics.Process.GetProcesses();
			currentProcess =  System.Diagnostics.Process.GetCurrentProcess(); 
			foreach (System.Diagnostics.Process p in proc)
			{
				// A single instance is enforced by process name "ModToaster", skipping this
				// process by its Id.
				if (p.Id != currentProcess.Id)
				{
					// A process that ends while the list is walked has no name to read: it is skipped.
					string name;
					try { name = p.ProcessName; } catch (InvalidOperationException) { continue; }
					// The match is exact and case-sensitive against the process name without its
					// extension.
					if (name == "ModToaster") 
					{	
						MTDialogs.MessageBox("ModToaster already running!","Error");
						return;
					}
				}
			}

			// Check game version
			try
			{
				// An exception from the version check is taken to mean the game is not installed.
				// A false result means an unsupported version.
				if(!LogicStateControl.Instance.State.CheckVersion())
				{
					MTDialogs.MessageBox("Error","CnC Generals version is not supported!");
					return;
				}
			}
			catch 
			{
				// The bare catch takes any exception, including one from obtaining State itself.
				// Every such case is reported as a missing game, and the program exits.
				MTDialogs.MessageBox("Error","CnC Generals is not installed!");
				return;
			}

			// Blocks until the main form closes. The form's constructor runs here, so its first
			// Refresh happens before the message loop starts.
			Application.Run(new MTMainForm());
		
		}
		
		// DRAG HANDLERS
		private void Dragging_UpperBackground_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{			
			// Only moves after a MouseDown in the title strip has set the flag. Otherwise moving
			// over the background does nothing.
			if (draggingStateActive == true)
			{
				// Mouse coordinates are relative to the background picture, and the picture moves
				// with the form. So the distance from the grab point is how far to shift the
				// window. For example, grabbing at (50,10) and moving to (60,12) shifts the form
				// by (10,2).
				int newX = e.X - refX;
				int newY = e.Y - refY;
				if (newX != this.Location.X || newY != this.Location.Y)
				{					
					// The shift is added to the current location. The picture moves with the form,
					// so the pointer stays at the same offset and later deltas stay small.
					this.Location = new Point(newX + this.Location.X , newY + this.Location.Y);					
				}
			}
		}
		
		/// <summary>
		/// The first press in the strip wins. A second MouseDown during a drag does not move the
		/// reference point.
		/// </summary>
		private void Dragging_UpperBackground_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A drag starts only in the top 35 pixels, which act as the title bar. The form has no
			// system border to drag by.
			if (draggingStateActive == false && e.X < this.Width && e.Y < 35) //Over tittle bar
			{
				draggingStateActive = true;
				refX = e.X;
				refY = e.Y;
			}
		}
		
		/// <summary>
		/// Any button release ends the drag without moving the window again.
		/// </summary>
		private void Dragging_UpperBackground_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (draggingStateActive == true)
			{
				draggingStateActive = false;
			}
		}
		
		#region News
		
		// Locates the RSS window at the right of major form
		void SetRSSLocation()
		{
			// MTNewsForm.Instance is one shared news window. Calling this on every form Move and
			// before each navigation keeps that window beside the launcher.
			int openPositionX = 0;
			// The news window goes to the right of the form unless it would pass the primary
			// screen's right edge. For example, with the form at X 1500, width 240, news width 400
			// and a 1920-wide screen: 1500+240+400 = 2140 > 1920, so the news window opens at
			// 1500-400 = 1100.
			if (Location.X + Width + MTNewsForm.Instance.Width > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
			{ // Open at the Left side
				openPositionX = Location.X - MTNewsForm.Instance.Width;
			}
			else
			{
				openPositionX = Location.X + Width;   //Open at the right side
			}							
			// The news window's top edge is always aligned with the launcher's top edge.
			MTNewsForm.Instance.Location = new Point(openPositionX,Location.Y); //Set News position
		}
		
		#endregion
		
		#region State Event Handlers
		
		// Recieves and update the mods lists
		void EventHandler_ListEvent(object sender,LogicListEventArgs e)
		{
			// Both arrays are replaced whole instead of merged. Invalidate only schedules a
			// repaint with the new lists.
			mtModsLists.InstalledMods = e.InstalledMods;
			mtModsLists.NotInstalledMods = e.NotInstalled;
			mtModsLists.Invalidate();
		}   

		// Sets the banner image
		void EventHandler_ImageEvent(object sender,LogicImageEventArgs e)
		{
			// A null image means "no banner for this mod". The game-switch and delete paths pass
			// null on purpose to fall back to the default.
			if(e.Image == null)
			{
				// The designer banner kept in defaultImage is never disposed, because it is
				// reused. Only a mod's own banner is disposed when falling back to the default.
				if(pictureBox_Banner.Image != defaultImage)
				{
					// The mod's image is disposed before the reference is dropped, so its handle
					// is released at once rather than at collection.
					pictureBox_Banner.Image.Dispose();
					pictureBox_Banner.Image = null;
				}
				pictureBox_Banner.Image = defaultImage;
			} 
			else
			{
				// A non-null image is shown as given. The previous image is not disposed on this
				// path.
				pictureBox_Banner.Image = e.Image;
			}
		}   
		
		// Navigate to news link
		void EventHandler_NewsEvent(object sender,LogicNewsEventArgs e)
		{
			// The position is set first so the news window opens beside the launcher wherever it
			// was dragged.
			SetRSSLocation();
			MTNewsForm.Instance.Navigate2(e.Url);
		}   
		
		// Display server error
		void EventHandler_ErrorEvent(object sender,LogicErrorEventArgs e) 
		{
			// Raised on worker threads: handled on the form's own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new LogicErrorEvent(EventHandler_ErrorEvent), new object[] { sender, e }); return; }
			// Shows the message that the logic layer supplied.
			MTDialogs.MessageBox("ModToaster Error Notification",e.ErrorMessage);
			// Any error also closes the progress window through the end handler with a Fail
			// result. An error therefore never leaves a stale progress form that blocks play and
			// update checks.
			LogicProgressEndEventHandler(sender,new LogicProgressEventArgs(ProgressTypeEnum.Fail,"",true));
		}
		
		/// <summary>
		/// Reacts to the install result of an Import. Only the ModExists and FileExists outcomes
		/// lead to any user prompt.
		/// </summary>
		void EventHandler_ModEvent(ModInstalledEventArgs e) 
		{	
			// Raised on worker threads: handled on the form's own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new ModInstalledEvent(EventHandler_ModEvent), new object[] { e }); return; }
			// On Yes, replacing means removing the installed mod and importing again from the same
			// zip under the same name. On No, the existing mod stays and nothing is imported.
			if(e.ModInstalleEnum == ModInstalleEnum.ModExists)
			{
				MTDialogResult result = MTDialogs.YesNoDialog(e.ModName+" exists",e.ModName + " already exists. \nDo you want to replace it?");
				if(result == MTDialogResult.Yes)
				{
					// Remove the mod
					LogicStateControl.Instance.State.RemoveMod(e.ModName);			
					// The second Import may raise this event again, and begin and end progress
					// events as usual.
					LogicStateControl.Instance.State.Import(e.ZipFilePath,e.ModName);
				}
			}

			// Existing files are only reported. No retry or overwrite is offered.
			if(e.ModInstalleEnum == ModInstalleEnum.FileExists)
			{
				MTDialogs.MessageBox(e.ModName+" file exists","One or more files of " + e.ModName + " already exists\n");
			}

		}

		#endregion
		
		#region Progress Event Handlers 
		
		#region LogicProgressEvents

		/// <summary>
		/// Displays a new progress window and attaches the right event handlers
		/// </summary>
		void LogicProgressBeginEventHandler(object sender,LogicProgressEventArgs e)
		{	
			// Raised on worker threads: handled on the form's own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new LogicProgressEvent(LogicProgressBeginEventHandler), new object[] { sender, e }); return; }
			// Only one progress window exists at a time. A second begin while one is open just
			// resets its value to 0 instead of stacking windows and double-subscribing handlers.
			if(progressForm != null)
			{		
				// Keeps the existing window and its subscriptions, so a nested begin only restarts
				// the displayed value.
				progressForm.ProgressValue = 0;
				return;
			}
			
			// Shown without a modal loop, so the launcher stays responsive and can still cancel or
			// quit.
			progressForm = new MTProgressForm();
			progressForm.ProgressTitle = "ModToaster";
			progressForm.Text = "ModToaster"; //Window Taskbar Title
			progressForm.Show();   
			
			// Add event handlers			
			LogicStateControl.Instance.State.OnProgressCreation += new ProgressCreationEvent(progressForm.mtProgressCreationHandler);
			// The four fine-grained progress events go straight to the progress window's own
			// handlers. This form only manages when they are attached and detached.
			LogicStateControl.Instance.State.OnProgressBegin += new ProgressBeginEvent(progressForm.mtProgressBeginHandler);
			LogicStateControl.Instance.State.OnProgress += new ProgressEvent(progressForm.mtProgressHandler);
			LogicStateControl.Instance.State.OnProgressEnd += new ProgressEndEvent(progressForm.mtProgressEndHandler);

			// Cancel aborts the download through the logic layer. Minimize goes to the handler
			// that minimizes only the progress window.
			progressForm.MTCanceled +=new MTEvent(this.mtProgressForm_progressCanceledHandler);
			progressForm.MTMinimized +=new MTEvent(mtProgressForm_progressMinimizedHandler);
		}

		/// <summary>
		/// Removes the progress bar
		/// </summary>
		void LogicProgressEndEventHandler(object sender,LogicProgressEventArgs e)
		{			
			// Raised on worker threads: handled on the form's own thread.
			if (InvokeRequired) { MTHandOff.Invoke(this, new LogicProgressEvent(LogicProgressEndEventHandler), new object[] { sender, e }); return; }
			// The end handler can arrive with no progress window, for example from the error
			// handler, so it must be a no-op then.
			if(progressForm == null)
			{
				return;
			}
			// Paints any pending updates once more before the window is closed.
			progressForm.Update();
			
			// Remove event handlers
			LogicStateControl.Instance.State.OnProgressCreation -= new ProgressCreationEvent(progressForm.mtProgressCreationHandler);
			// Unsubscribing must happen while progressForm still points at this window, because
			// the delegates are built from its methods.
			LogicStateControl.Instance.State.OnProgressBegin -= new ProgressBeginEvent(progressForm.mtProgressBeginHandler);
			LogicStateControl.Instance.State.OnProgress -= new ProgressEvent(progressForm.mtProgressHandler);
			LogicStateControl.Instance.State.OnProgressEnd -= new ProgressEndEvent(progressForm.mtProgressEndHandler);

			// Setting the field to null is what lets Play and update checks run again, and lets
			// the next begin create a new window.
			progressForm.Close();
			progressForm.Dispose();
			progressForm = null;
			
			// Refresh list
			mtModsLists.Invoke(new DelegateRefresh(InvokeRefresh));
			
			// Display news on first time
			if(e.ProgressType == ProgressTypeEnum.CheckForUpdates) 
			{
				// News is shown only after a Check progress ends, not after downloads, imports or
				// exports.
				LogicStateControl.Instance.State.ShowNews();
			}

		}
		
		#endregion
		
		#region ModEvents
		
		// Activates selected mod
		void EventHandler_ModActivated(object sender, MTModEventArgs e) 
		{
			// Activation either plays an installed mod or downloads a missing one. Any exception
			// along the way is shown in one dialog.
			try  
			{

				// Check if progress in action
				if(progressForm != null)
				{
					// Same guard as Play Now: a game never starts while a progress window is open.
					MTDialogs.MessageBox("ModToaster","Unable to run game while in progress.");
					return;
				}

				// Check if the current mod exists
				if(LogicStateControl.Instance.State.IsModExist(e.ModName))
				{
					// The launcher hides while Play runs and shows again once Play returns.
					this.Hide();
					LogicStateControl.Instance.State.Play(e.ModName);	
					this.Show();
				}
				else if(LogicStateControl.Instance.State.CheckForResume(e.ModName)) 
				{
					// Resume continues the partial download. Any other answer passes false, so the
					// download starts over.
					MTDialogResult result = MTDialogs.ResumeCancelDialog("ModToaster",e.ModName,e.ModName);
					if(result == MTDialogResult.Resume) 
					{
						LogicStateControl.Instance.State.Download(e.ModName,true);
					}
					else 
					{
						LogicStateControl.Instance.State.Download(e.ModName,false);
					}	
				}
				else
				{
					// With no partial download to resume, the resume flag is passed as true, the
					// same value as a Resume answer.
					LogicStateControl.Instance.State.Download(e.ModName,true);
				}
					
			}
			catch (Exception exc)
			{
				// Only the exception message reaches the user. The stack is not shown.
				MTDialogs.MessageBox("Failed to activate mod",exc.Message);
			}
		}

		// Select mod in game control
		void EventHandler_ModSelected(object sender, MTModEventArgs e) 
		{
			// Only forwards the name. Any banner or list change comes back through the state's
			// events.
			LogicStateControl.Instance.State.SelectMod(e.ModName);
		}
		
		// Remove mod
		void EventHandler_ModDeleted(object sender, MTModEventArgs e)  
		{   
			// Existence is checked on the list's selected mod, which is also the one removed.
			// e.ModName is used only in the messages.
			if(!LogicStateControl.Instance.State.IsModExist(mtModsLists.SelecedMod))	
				return;
			
			// e.ModName appears in the prompt, while the selected mod is the one actually removed.
			MTDialogResult res = MTDialogs.YesNoDialog("ModToaster","Are you sure you want to delete " + e.ModName + "?");
			if(res == MTDialogResult.Yes)
			{
				// The banner drops back to the default before removal, so the mod's own image is
				// disposed before its files go.
				EventHandler_ImageEvent(this,new LogicImageEventArgs(null));
				// Removes the list's current selection, which the guard above has confirmed is
				// installed.
				LogicStateControl.Instance.State.RemoveMod(mtModsLists.SelecedMod);
				// Invoke on the list from its own thread runs at once, so the lists are refreshed
				// before the check below.
				mtModsLists.Invoke(new DelegateRefresh(InvokeRefresh));
				
				// Success is judged by asking again after removal, not by a result from RemoveMod.
				if(!LogicStateControl.Instance.State.IsModExist(e.ModName))
				{
					MTDialogs.MessageBox("ModToaster","The mod " + e.ModName + " was deleted successfuly.");
				}
				else
				{
					MTDialogs.MessageBox("ModToaster","Unable to delete " + e.ModName + "! Operation failed.");
				}
			}
		}

		#endregion
		
		#region GUI Events

		/// <summary>
		/// Shows the game menu. Its items call SetActiveGame.
		/// </summary>
		private void mtMultiStateButton_SelectGame_MTClick(object sender, System.EventArgs e)
		{
			mtDropDownMenu_SelectGame.ShowMenu();
		}

		// Export mod to zip file
		private void mtMenuItem_Export_MTItemSelected(object sender, System.EventArgs e)
		{
			// With no selection, Export does nothing and shows no message.
			if(mtModsLists.SelecedMod == null)
			{
				return;
			}

			FolderBrowserDialog dlg = new FolderBrowserDialog();
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// Check if zip file already exists
				string pathOfZip = dlg.SelectedPath + @"\"+ mtModsLists.SelecedMod + ".zip";
				// An existing zip is deleted first, and only after a yes. If the user declines,
				// nothing is exported.
				if(File.Exists(pathOfZip))
				{
					// The zip name is the folder plus the mod name. For example, folder D:\out and
					// mod Foo give D:\out\Foo.zip.
					MTDialogResult res = MTDialogs.YesNoDialog("ModToaster","The file " + mtModsLists.SelecedMod + ".zip already exists. \n Do you want to overwrite it?");
					if(res == MTDialogResult.Yes)
					{
						try
						{
							// A failed delete is routed through the error handler. That shows the
							// message, and its progress-end call is a no-op when no progress
							// window exists.
							File.Delete(pathOfZip); //Delete file
						}
						catch 
						{
							EventHandler_ErrorEvent(this,new LogicErrorEventArgs("Failed to delete " + pathOfZip+"\n Aborting export"));
							return;
						}
						// Export receives the chosen folder, not the zip path. The path above is
						// built only for the existence check.
						LogicStateControl.Instance.State.Export(mtModsLists.SelecedMod,dlg.SelectedPath);
					}
				}
				else
				{
					LogicStateControl.Instance.State.Export(mtModsLists.SelecedMod,dlg.SelectedPath);
				}
			}
		}

		// Import a zip file as mod
		private void mtMenuItem_Import_MTItemSelected(object sender, System.EventArgs e)
		{
			// The filter limits the choice to .zip files. Cancel leaves everything unchanged.
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "zip files | *.zip";
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// The mod name is the file name with its last four characters, ".zip", cut off.
				// For example, C:\mods\Foo.zip gives "Foo". The filter limits the dialog to .zip
				// files.
				string name = Path.GetFileName(dlg.FileName);
				// Import gets the full zip path plus the derived mod name. Conflicts come back
				// later through the mod-installed event.
				LogicStateControl.Instance.State.Import(dlg.FileName,name.Remove(name.LastIndexOf("."),4));
			}
		}

		// Updates the current game
		private void mtMultiStateButton_CheckForUpdates_MTClick(object sender, System.EventArgs e)
		{
			// A check while a progress window is open is refused, because its begin event would
			// only reset the current window.
			if(progressForm != null)
			{
				MTDialogs.MessageBox("ModToaster","Unable to check for updates while in progress.");
				return;
			}
			// Passes false here, while the automatic check on load passes true.
			LogicStateControl.Instance.State.CheckForUpdates(false);
		}

		// Start the game with the current mod
		private void mtMultiStateButton_PlayNow_MTClick(object sender, System.EventArgs e)
		{
			// Play Now does not check whether the selected mod is installed. That is left to the
			// logic layer.
			if(progressForm != null)
			{
				MTDialogs.MessageBox("ModToaster","Unable to run game while in progress.");
				return;
			}
			this.Hide();
			LogicStateControl.Instance.State.Play(mtModsLists.SelecedMod);
			this.Show();
		}

		// Show options drop down menu
		private void mtMultiStateButton_Options_MTClick(object sender, System.EventArgs e)
		{
			// Labels use the selected mod's name, shortened below. A null selection keeps the
			// generic labels.
			string text = mtModsLists.SelecedMod;
			// Labels are cut to 14 characters so "Export ", "Delete " and " Manual" still fit the
			// 138-pixel menu items.
			if(text != null && text.Length > 14)
			{
				// For example, "SuperWeaponsMod2", which is 16 characters, becomes
				// "SuperWeaponsMo".
				text = text.Substring(0,14);
			}

			// Reset items status
			mtMenuItem_ShowModManual.MTText = "Show Manual";
			// Every opening resets these items to disabled. They are enabled only when the
			// selected mod is installed, so a stale label for a previously selected mod never
			// remains.
			mtMenuItem_ShowModManual.ItemEnabled = false;
			mtMenuItem_Export.MTText = "Export...";
			mtMenuItem_Export.ItemEnabled = false;
			mtMenuItem_Delete.MTText = "Delete";
			mtMenuItem_Delete.ItemEnabled = false;

			// Set if the selected mod is installed
			if(mtModsLists.SelecedMod != null && LogicStateControl.Instance.State.IsModExist(mtModsLists.SelecedMod))
			{
				
				mtMenuItem_ShowModManual.MTText = text + " Manual";
				mtMenuItem_ShowModManual.ItemEnabled = true;
				mtMenuItem_Export.MTText = "Export " + text;
				mtMenuItem_Export.ItemEnabled = true;
				mtMenuItem_Delete.MTText = "Delete " + text;
				mtMenuItem_Delete.ItemEnabled = true;
			}
			// Shows the menu after every label and enabled flag is set for this opening.
			mtDropDownMenu_Options.ShowMenu();

		}

		// Close the form
		private void mtFormControl_MTClosed(object sender, System.EventArgs e)
		{
			// Confirmation is asked only while a progress window is open. Otherwise the window
			// closes at once.
			MTDialogResult exit;
			if(progressForm != null)
			{
				string msg = "Are you sure you want to terminate the current progress and quit?";
				exit = MTDialogs.YesNoDialog("ModToaster",msg);
			}
			else 
			{
				exit = MTDialogResult.Yes;
			}
			if(exit == MTDialogResult.Yes)
			{
				// Any running download is aborted before closing, whether or not a progress window
				// exists.
				LogicStateControl.Instance.State.AbortDownload();
				// Closing the main form ends Application.Run. Its Dispose also disposes any open
				// progress window.
				this.Close();
			}
		}
	
		// Minmize the form
		private void mtFormControl_MTMinimized(object sender, System.EventArgs e)
		{
			// Minimizes the launcher only. An open progress window stays as it is.
			this.WindowState = FormWindowState.Minimized;
		}	
		
		// Abort download
		private void mtProgressForm_progressCanceledHandler(object sender, System.EventArgs e)
		{
			// Abort download
			LogicStateControl.Instance.State.AbortDownload();
		}

		// Minimize progress form
		private void mtProgressForm_progressMinimizedHandler(object sender, System.EventArgs e)
		{
			// The progress window's minimize button minimizes only that window, not the launcher.
			progressForm.WindowState = FormWindowState.Minimized;
		}		
		
		#region Games

		// Generals main menu option
		private void mtMenuItem_CnCGenerals_MTItemActivated(object sender, System.EventArgs e)
		{
			// Each game item only selects its game value. All switching work happens in
			// SetActiveGame.
			SetActiveGame(GamesEnum.CnCGenerals);
		}
		
		// Tournament main menu option
		private void mtMenuItem_UnrealTournament_MTItemActivated(object sender, System.EventArgs e)
		{
			SetActiveGame(GamesEnum.UnrealTournament);
		}
		
		// Battlefiedl main menu
		private void mtMenuItem_Battlefield_MTItemActivated(object sender, System.EventArgs e)
		{
			SetActiveGame(GamesEnum.Battlefield);
		}
		
		// Sets the active game
		private void SetActiveGame(GamesEnum game)
		{
			// Any failure during the switch is reported through the error handler, which also
			// closes an open progress window.
			try 
			{
				// Handlers must be detached before switching games, because State then refers to
				// the new game's object. Detaching afterwards would leave the old object calling
				// this form.
				DetachStateHandlers(); 
				// After this assignment, State refers to the newly selected game's object.
				LogicStateControl.Instance.CurrentLogicState = game;			
				// The label text comes from the new game's Game value, not from the menu item's
				// text.
				label_Game.Text = LogicStateControl.Instance.State.Game.ToString();
				AttachStateHandlers();   		
				// Switching resets the banner to the default and refreshes, so the lists come from
				// the new game.
				EventHandler_ImageEvent(this,new LogicImageEventArgs(null));		
				LogicStateControl.Instance.State.Refresh();			
			}
			catch (Exception exc)
			{
				EventHandler_ErrorEvent(this,new LogicErrorEventArgs(exc.Message));
			}
		}
	
		#endregion
	
		// Visit mod URI
		private void mtMultiStateButton_VisitModWebsite_MTClick(object sender, System.EventArgs e)
		{
			// The selected mod's name is passed as it is, even when it is null.
			LogicStateControl.Instance.State.NavigateToModUrl(mtModsLists.SelecedMod);
		}
	
		#region Main Menu

		// Help
		private void mtMenuItem_Help_MTItemActivated(object sender, System.EventArgs e)
		{
			try 
			{
				// The help file is opened by name, so the system's handler for that file type
				// shows it.
				System.Diagnostics.Process helpProcess = new System.Diagnostics.Process();
				// The help file is resolved against the current working directory. Any failure to
				// start it is ignored.
				System.Diagnostics.ProcessStartInfo helpInfo = new System.Diagnostics.ProcessStartInfo("ModToasterHelp.chm");
				helpProcess.StartInfo = helpInfo;
				helpProcess.Start();
			}
			catch 
			{
				// fail silently
			}

		}
		
		#endregion

		#endregion	
	
		#endregion
		#endregion
		#region Form Handlers

		/// <summary>
		/// Keeps the news window beside the launcher while it is dragged.
		/// </summary>
		private void MTMainForm_Move(object sender, System.EventArgs e)
		{
			SetRSSLocation();
		}

		/// <summary>
		/// Update checks run automatically on load only when cncgenerals.mi in the ModToaster path
		/// was last written more than 120 hours ago. Otherwise the user must press the button.
		/// </summary>
		private void MTMainForm_Load(object sender, System.EventArgs e)
		{
			//Setup expansion
			mtModsLists.ExpandInstalled();
			// Both branches are expanded before the update check below. The threshold there is 120
			// hours × 3600 s × 1000 ms × 10000 ticks per ms = 4,320,000,000,000 ticks. The L
			// suffix keeps this in 64 bits. A missing file reports a very old write time, so a
			// check runs.
			mtModsLists.ExpandNotInstalled();
			
			//Check for updates if necessary
			FileInfo info = new FileInfo(Settings.Instance.GetMtPath() + "\\cncgenerals.mi");
			// 5 Days between checks for updates
			if(DateTime.Now.Ticks - info.LastWriteTime.Ticks > 120L*60*60*1000*10000)
				LogicStateControl.Instance.State.CheckForUpdates(true);
		}

		/// <summary>
		/// Delete from the menu passes the selection as the event's name. Both the prompt and the
		/// removal therefore refer to the same mod.
		/// </summary>
		private void mtMenuItem_Delete_MTItemActivated(object sender, System.EventArgs e)
		{
			EventHandler_ModDeleted(this,new MTModEventArgs(mtModsLists.SelecedMod));
		}

		private void mtMenuItem_About_MTItemActivated(object sender, System.EventArgs e)
		{
			// Shown modally, so the launcher waits until it is closed.
			MTAboutForm dlg = new MTAboutForm();
			dlg.ShowDialog();
		}

		private void mtMenuItem_CleanGameDir_MTItemActivated(object sender, System.EventArgs e)
		{
			// A true result means the directory needs cleaning. Only then is the user asked.
			if(LogicStateControl.Instance.State.CheckGameDir())
			{
				MTDialogResult res = MTDialogs.YesNoDialog("Clean Zero Hour","Would you like to clean game directory?");
				if(res == MTDialogResult.Yes)
				{
					LogicStateControl.Instance.State.CleanGameDir();
				}
			}
			else 
			{
				MTDialogs.MessageBox("Zero Hour is clean","No cleaning necessary.");
			}
		}

		private void mtMenuItem_ShowModManual_MTItemActivated(object sender, System.EventArgs e)
		{
			LogicStateControl.Instance.State.ViewModManual(mtModsLists.SelecedMod);
		}

		private void mtMenuItem_ViewCCZHFilesList_MTItemActivated(object sender, System.EventArgs e)
		{
			LogicStateControl.Instance.State.ViewCCZHFilesList();
		}

		private void mtRestoreCnC_MTItemActivated(object sender, System.EventArgs e)
		{
			// The confirmation is shown whenever RestoreGameDir returns without throwing.
			LogicStateControl.Instance.State.RestoreGameDir();
			MTDialogs.MessageBox("Allocated files restored","All reallocated files have been restored");
		}
		 private void mtPrint_MTItemActivated(object sender, System.EventArgs e)
		{	
			// Print failures are caught here and shown with the exception message.
			try	{LogicStateControl.Instance.State.PrintList();}
			catch (Exception ex)	{MTDialogs.MessageBox("Failed to print list","Printing opration failed:" + ex.Message); }
		}

		private void mtViewCleanedList_MTItemActivated(object sender, System.EventArgs e)
		{
			// Only forwards to the logic layer, which shows the cleaned files.
			LogicStateControl.Instance.State.ShowCleanedList();
		}
		#endregion
		
	}
}
