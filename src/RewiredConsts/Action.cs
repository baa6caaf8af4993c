/*
 * Maps each Rewired input action to a named integer id, so code can refer to actions by name
 * instead of by bare number. Every field is a compile-time constant tagged with the category
 * "Default" and a friendly name, and each id from 0 through 35 appears exactly once. Because these
 * are const, their values are copied into calling code when it compiles, so changing an id here
 * means rebuilding everything that uses it.
 */
namespace RewiredConsts {
	public static class Action {
		/// <summary>
		/// Declaration order does not follow id order: ids 11 to 14 sit among lower ids, so scan
		/// the values, not the positions, when choosing a free id.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "StartPause")] public const int StartPause = 0;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "AcceptButton")] public const int AcceptButton = 1;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "CancelButton")] public const int CancelButton = 2;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "LeftStickXAxis")] public const int LeftStickXAxis = 3;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "LeftStickYAxis")] public const int LeftStickYAxis = 4;
		/// <summary>
		/// The right stick axes use ids 11 and 12, after the keyboard up and down ids 9 and 10,
		/// even though they are declared beside the left stick axes.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "RightStickXAxis")] public const int RightStickXAxis = 11;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "RightStickYAxis")] public const int RightStickYAxis = 12;
		/// <summary>
		/// The left stick has three pairs of ids: plain axes 3 and 4, digital 5 and 6, and analog
		/// 13 and 14.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "LeftStickDigitalX")] public const int LeftStickDigitalX = 5;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "LeftStickDigitalY")] public const int LeftStickDigitalY = 6;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "LeftStickAnalogX")] public const int LeftStickAnalogX = 13;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "LeftStickAnalogY")] public const int LeftStickAnalogY = 14;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "LeftBumper")] public const int LeftBumper = 7;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "RightBumper")] public const int RightBumper = 8;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardUp")] public const int KeyboardUp = 9;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardDown")] public const int KeyboardDown = 10;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "SideAction")] public const int SideAction = 15;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "TopAction")] public const int TopAction = 16;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "LeftTrigger")] public const int LeftTrigger = 17;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "RightTrigger")] public const int RightTrigger = 18;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardSpace")] public const int KeyboardSpace = 19;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardCtrl")] public const int KeyboardCtrl = 20;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardTab")] public const int KeyboardTab = 21;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardA")] public const int KeyboardA = 22;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardD")] public const int KeyboardD = 23;
		/// <summary>
		/// The friendly name here is "Action0", not the field name. Anything that looks this action
		/// up by friendly name must use "Action0", while code using the constant gets id 24.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Action0")] public const int KeyboardLeftShift = 24;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "ClickLeftStick")] public const int ClickLeftStick = 25;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "ClickRightStick")] public const int ClickRightStick = 26;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "SelectMinusMenu")] public const int SelectMinusMenu = 27;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardH")] public const int KeyboardH = 28;
		/// <summary>
		/// Number keys 1 to 6 map to consecutive ids 29 to 34, so a key's id is its digit plus 28;
		/// for example, Keyboard4 is 4 + 28 = 32.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Keyboard1")] public const int Keyboard1 = 29;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Keyboard2")] public const int Keyboard2 = 30;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Keyboard3")] public const int Keyboard3 = 31;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Keyboard4")] public const int Keyboard4 = 32;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Keyboard5")] public const int Keyboard5 = 33;
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Keyboard6")] public const int Keyboard6 = 34;
		/// <summary>
		/// This is the highest id in use, so a new action would take 36.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "KeyboardZ")] public const int KeyboardZ = 35;
	}
}
