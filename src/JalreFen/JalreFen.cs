/*
 * Defines a handler signature taking one UIPopUp and returning nothing.
 */
namespace JalreFen {
	public delegate void PopupEventDelegate(UIPopUp popup);
}
