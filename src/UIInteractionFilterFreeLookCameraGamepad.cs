/*
 * Maps gamepad input onto a free-look camera and blocks every axis and button event from passing
 * further. The sticks feed movement and look deltas. The triggers, right bumper and back button
 * move vertically on any button event, while reset, UI toggle and ship tracking fire only on press
 * down.
 */
using UnityEngine;

public class UIInteractionFilterFreeLookCameraGamepad : UIInteractionFilter
{
	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		if (axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStick)
		{
			// Stick y maps to local z, so pushing up moves forward.
			this.m_freeLook.AddToMoveDeltaLocal(new Vector3(axisInput.m_axisValue.x, 0f, axisInput.m_axisValue.y));
		}
		else if (axisInput.m_axis == UIInteractionStack.StandardAxis.RightStick)
		{
			this.m_freeLook.AddToLookDelta(axisInput.m_axisValue);
		}
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		// World-space vertical movement. There is no action-type check, so every event from these
		// buttons adds a step.
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.LeftTriggerDigital)
		{
			this.m_freeLook.AddToMoveDelta(Vector3.up);
		}
		else if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.RightTriggerDigital)
		{
			this.m_freeLook.AddToMoveDelta(Vector3.down);
		}
		else if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.RightBumper)
		{
			// Local-space vertical movement, following the camera's own up.
			this.m_freeLook.AddToMoveDeltaLocal(Vector3.up);
		}
		else if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.BackButton)
		{
			this.m_freeLook.AddToMoveDeltaLocal(Vector3.down);
		}
		if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
		{
			if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.LeftBumper)
			{
				this.m_freeLook.ResetPosition();
			}
			else if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.SideActionButton)
			{
				this.m_freeLook.ToggleUI();
			}
			else if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.TopActionButton)
			{
				this.m_freeLook.ToggleTrackingShip();
			}
		}
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	[SerializeField]
	private FreeLookCamera m_freeLook;
}
