/*
 * Claims every axis, button, highlight and mouse event, and ends the mouse visibility walk as
 * visible, so no lower filter can hide the cursor.
 */
using UnityEngine;

public class UIInteractionFilterTotalBlock : UIInteractionFilter {
	public override UIInteractionStack.EventResponse SendAxisEvent (UIInteractionStack.AxisInputEvent axisInput)
	{	
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public override UIInteractionStack.EventResponse SendButtonEvent (UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	/// <summary>
	/// Claiming the highlight sends SendHighlightBlock to every filter below.
	/// </summary>
	public override UIInteractionStack.EventResponse SendHighlightPass ()
	{
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public override UIInteractionStack.EventResponse SendMouseEvent (UIInteractionStack.MouseStatusEvent statusEvent)
	{
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public override UIInteractionStack.MouseVisibility IsMouseVisible ()
	{
		return UIInteractionStack.MouseVisibility.VisibleAndBlock;
	}
}
