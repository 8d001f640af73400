/*
 * Drives the program's controls through the event paths that users trigger, then checks the
 * outcome: menu activation, a double-click on the mods tree, the progress window moving between
 * files, and a disabled button's image. Private child controls are fetched by field name through
 * StartTests.Field, and their protected On… methods are invoked by reflection, so events fire
 * without a message loop.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Environment;
using GUI;
using Xunit;

namespace ModToaster.Tests
{
	/// <summary>
	/// The program's own controls, where the jobs reach them: a menu item's activation, a
	/// double-click on the mods tree, the progress window between files, a disabled button.
	/// </summary>
	public class ControlsTests
	{
		static void Raise(Control control, string onEvent)
		{
			// The lookup is on Control itself, so only On… methods declared there that take one
			// EventArgs can be raised this way.
			typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void DoubleClickOnAMenuItemActivatesItOnce()
		{
			MTMenuItem item = new MTMenuItem();
			int activated = 0;
			item.MTItemActivated += (s, e) => activated++;
			// A double-click raises Click on its first press, then DoubleClick.
			Raise((Control)StartTests.Field(item, "label_Text"), "OnClick");
			Raise((Control)StartTests.Field(item, "label_Text"), "OnDoubleClick");
			// The first press's Click must activate the item and the DoubleClick that follows must
			// add nothing, so the count stays at 1.
			Assert.Equal(1, activated);
		}

		[Fact]
		public void DoubleClickOnTheModsTreeWithNothingSelectedDoesNothing()
		{
			MTModsTree tree = new MTModsTree();
			string activated = null;
			tree.MTModActivated += (s, e) => activated = e.ModName;
			TreeView view = (TreeView)StartTests.Field(tree, "treeView_ModsTree");
			Assert.Null(view.SelectedNode);
			Raise(view, "OnDoubleClick");
			Assert.Null(activated);
		}

		[Fact]
		public void ProgressWindowFollowsANextFileSmallerThanTheLastOnesEnd()
		{
			using (MTProgressForm form = new MTProgressForm())
			{
				// A 1000-byte file ends at 1000, then a 10-byte file begins; the window must take
				// 10 as its maximum and 0 as its value instead of keeping 1000, which lies past
				// the new maximum.
				form.mtProgressBeginHandler(null, new ProgressBeginEventArgs("big.zip", "first", 1000, 0, true));
				form.mtProgressHandler(null, new ProgressEventArgs(ProgressEnum.Received, "big.zip", "Receiving", 1000, 1000, true));
				form.mtProgressBeginHandler(null, new ProgressBeginEventArgs("small.lst", "second", 10, 0, true));
				Assert.Equal("second", form.InfoTextA);
				Assert.Equal(10, form.ProgressMaximum);
				Assert.Equal(0, form.ProgressValue);
			}
		}

		[Fact]
		public void DisabledButtonShowsItsDisableImage()
		{
			ImageList images = new ImageList();
			images.ColorDepth = ColorDepth.Depth32Bit;
			foreach (Color color in new[] { Color.Red, Color.Green, Color.Blue, Color.Black })
			{
				Bitmap image = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(image))
					g.Clear(color);
				images.Images.Add(image);
			}
			MTMultiStateButton button = new MTMultiStateButton();
			button.ImageList = images;
			button.Enabled = false;
			Bitmap shown = (Bitmap)((PictureBox)StartTests.Field(button, "pictureBox_Image")).Image;
			// The list holds red, green, blue and black, and the disabled button must show the
			// fourth, checked at the centre pixel of the 16 by 16 image.
			Assert.Equal(Color.Black.ToArgb(), shown.GetPixel(8, 8).ToArgb());
		}
	}
}
