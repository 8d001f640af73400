/*
 * Static helpers that each build a modal MTDialogForm with a particular button set, fill in its
 * title and text, block in ShowDialog until the user closes it, and return the form's MTResult.
 * The using block disposes the form once the result has been read.
 */
namespace GUI
{
	public class MTDialogs
	{
		public static MTDialogResult YesNoDialog(string title, string infoText)
		{
			using (MTDialogForm f = new MTDialogForm(MTDialogResult.Yes, MTDialogResult.Null, MTDialogResult.No))
			{
				f.MTInfoText = infoText;
				f.MTTitle = title;
				f.ShowDialog();
				// MTResult is read inside the using block, before the form is disposed.
				return f.MTResult;
			}
		}

		public static MTDialogResult MessageBox(string title, string infoText)
		{
			using (MTDialogForm f = new MTDialogForm(MTDialogResult.Null, MTDialogResult.Close, MTDialogResult.Null))
			{
				f.MTTitle = title;
				f.MTInfoText = infoText;
				f.ShowDialog();
				return f.MTResult;
			}
		}

		public static MTDialogResult ResumeCancelDialog(string title, string modName, string zipFileName)
		{
			using (MTDialogForm form = new MTDialogForm(MTDialogResult.Resume, MTDialogResult.Null, MTDialogResult.Cancel))
			{
				form.MTTitle = title;
				form.MTInfoText = "Would you like to resume the previous download of " + modName + " ?";
				form.MTTitle = title;
				form.ShowDialog();
				return form.MTResult;
			}
		}
	}
}
