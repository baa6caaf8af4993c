/*
 * Turns right-button mouse drags into ship camera rotation, and the wheel and keys into zoom.
 * Rotation is active while the right button is held or the tag manager is in tagging mode. In that
 * case the mouse delta is sent and the event is blocked; otherwise camera input is zeroed. The
 * accumulated drag distance decides when the cursor is hidden.
 */
using UnityEngine;

public class UIInteractionFilterCameraMovementMouse : UIInteractionFilter
{
	private bool CurrentlyMovingMouse()
	{
		return this.m_isDown || JalreFen.Singleton<ContextControl>.Instance.GetTagManager().IsInTaggingMode();
	}

	public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
	{
		UIInteractionStack.EventResponse result = UIInteractionStack.EventResponse.PassEventThrough;
		if (statusEvent.m_rightMouseButton == UIInteractionStack.MouseButtonType.PressedDownThisFrame)
		{
			this.m_mouseDelta = 0f;
			this.m_isDown = true;
		}
		else if (statusEvent.m_rightMouseButton != UIInteractionStack.MouseButtonType.Held)
		{
			this.m_mouseDelta = 0f;
			this.m_isDown = false;
		}
		if (this.CurrentlyMovingMouse())
		{
			// Total drag distance since the press, in delta units.
			this.m_mouseDelta += statusEvent.m_delta.magnitude;
			this.m_cameraController.SetCameraInputAxis(statusEvent.m_delta);
			result = UIInteractionStack.EventResponse.BlockEventPass;
		}
		else
		{
			this.m_cameraController.SetCameraInputAxis(Vector2.zero);
		}
		// Wheel zoom is sent on every mouse event, whether dragging or not.
		this.m_cameraController.SetZoom(statusEvent.m_mouseWheelDelta);
		return result;
	}

	public override void SendMouseBlank()
	{
		this.m_cameraController.SetCameraInputAxis(Vector2.zero);
		// Zeroes rotation and ends the drag, so a stale press cannot resume it.
		this.m_isDown = false;
	}

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		// Only repeat events zoom, in steps of 0.1.
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.KeyboardUpOrW && buttonEvent.m_repeat)
		{
			this.m_cameraController.SetZoom(0.1f);
		}
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.KeyboardDownOrS && buttonEvent.m_repeat)
		{
			this.m_cameraController.SetZoom(-0.1f);
		}
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.KeyboardZ && buttonEvent.m_repeat)
		{
			this.m_cameraController.ToggleInternalExternal();
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override UIInteractionStack.EventResponse SendHighlightPass()
	{
		if (this.CurrentlyMovingMouse())
		{
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override UIInteractionStack.MouseVisibility IsMouseVisible()
	{
		// The cursor hides once the drag passes 20 units, or in tagging mode, so a short right
		// click keeps it visible.
		if (this.CurrentlyMovingMouse() && (this.m_mouseDelta > 20f || JalreFen.Singleton<ContextControl>.Instance.GetTagManager().IsInTaggingMode()))
		{
			return UIInteractionStack.MouseVisibility.HiddenAndBlock;
		}
		return UIInteractionStack.MouseVisibility.Visible;
	}

	[SerializeField]
	private ShipCameraController m_cameraController;

	private bool m_isDown;

	private float m_mouseDelta;
}
