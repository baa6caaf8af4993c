/*
 * Routes gamepad input to the ship camera controller and makes the side action button a
 * hold-to-zoom modifier. The right stick sets camera input scaled by m_cameraStickMultiplier. On
 * the controller stack, Update zeroes that input on any frame with no right-stick event, so the
 * camera stops when the stick goes quiet. While the side button is held, left-stick repeats zoom
 * and most buttons are blocked; a short release with no zooming toggles internal and external
 * view.
 */
using UnityEngine;

public class UIInteractionFilterCameraMovementGamepad : UIInteractionFilter
{
	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		if (axisInput.m_axis == UIInteractionStack.StandardAxis.RightStick)
		{
			// Cleared in each Update, so Update can tell whether the stick reported since the last
			// frame.
			this.m_receivedAxisInputThisFrame = true;
			this.m_cameraController.SetCameraInputAxis(axisInput.m_axisValue * this.m_cameraStickMultiplier);
		}
		if (axisInput.m_axis == UIInteractionStack.StandardAxis.Accelerometer)
		{
			this.m_cameraController.SetAccelerometerInputAxis(axisInput.m_axisValue);
		}
		if (this.m_zoomIsDown)
		{
			JalreFen.Singleton<CameraZoomDisplay>.Instance.OnCameraFocus();
			// Adds deltaTime on every axis event received while the button is held, not once per
			// frame.
			this.m_zoomDownTime += Time.deltaTime;
			if (axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStick)
			{
				if (axisInput.m_axisValueRepeat)
				{
					this.m_scrolledWhileZoomDown = true;
					this.m_cameraController.SetZoom(axisInput.m_axisValueDigital.y);
				}
				// The left stick is consumed while zoom is held, even on events that do not zoom.
				return UIInteractionStack.EventResponse.BlockEventPass;
			}
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override void OnEnterInputStack()
	{
		// Dropping any hold here keeps a press from before the stack change from carrying over.
		this.m_zoomIsDown = false;
	}

	public override void OnLeaveInputStack()
	{
		this.m_zoomIsDown = false;
	}

	public override UIInteractionStack.EventResponse SendHighlightPass()
	{
		if (this.m_zoomIsDown)
		{
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override void SendHighlightBlock()
	{
		this.m_zoomIsDown = false;
	}

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.SideActionButton)
		{
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
			{
				this.m_zoomDownTime = 0f;
				this.m_zoomIsDown = true;
				this.m_scrolledWhileZoomDown = false;
			}
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
			{
				// A release counts as a tap only if the stick never zoomed and the hold lasted
				// under 1.5 seconds.
				if (!this.m_scrolledWhileZoomDown && this.m_zoomDownTime < 1.5f)
				{
					this.m_cameraController.ToggleInternalExternal();
				}
				this.m_zoomIsDown = false;
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		// Start stays usable while zoom is held.
		if (this.m_zoomIsDown && buttonEvent.m_buttonPressed != UIInteractionStack.PressedButton.StartButton)
		{
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	private void Update()
	{
		if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
		{
			if (!this.m_receivedAxisInputThisFrame)
			{
				this.m_cameraController.SetCameraInputAxis(Vector2.zero);
			}
			this.m_receivedAxisInputThisFrame = false;
		}
	}

	[SerializeField]
	private ShipCameraController m_cameraController;

	[SerializeField]
	private float m_cameraStickMultiplier = 8f;

	private bool m_receivedAxisInputThisFrame;

	private bool m_zoomIsDown;

	private bool m_scrolledWhileZoomDown;

	private float m_zoomDownTime;
}
