/*
 * Result codes returned by the custom dialogs, and the dialog layouts they offer.
 */
namespace GUI
{
	#region Enums
	public enum MTDialogResult
	{
		Null = 0,
		// dialog boxes
		Yes,
		No,
		Cancel,
		Resume,
		OK,
		Close,
		Accept,
		Agree
	}

	public enum MTDialogTypes
	{
		YesNo
	}
	#endregion Enums
}
