namespace JalreFen {
	/// <summary>
	/// What to run around one shown pop-up: the start callback runs once the pop-up instance exists,
	/// the dismissed callback when it is closed.
	/// </summary>
	public class UIPopupData {
		public PopupEventDelegate PopupStartCallback;
		public PopupEventDelegate PopupDismissedCallback;
	}
}
