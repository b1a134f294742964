/// <summary>
/// The kinds of popup that PopupManager shows.
/// </summary>
public static class PopupConstants
{
	public enum PopupType
	{
		LoadingPopup,
		OneButton,
		TwoButton
	}
}
