using Logic;

namespace GUI
{
	/// <summary>
	/// About dialog: a dialog with only its Close button, giving the program's version.
	/// </summary>
	public class MTAboutForm : MTDialogForm
	{
		public MTAboutForm() : base(MTDialogResult.Null, MTDialogResult.Close, MTDialogResult.Null)
		{
			MTTitle = "About ModToaster 2";
			MTInfoText = "ModToaster version " + LogicStateControl.Instance.State.GetModToasterAppVersion();
		}
	}
}
