/// <summary>
/// Switches tagging mode from keyboard, mouse and gamepad input. Space and the middle mouse button
/// toggle it on release, and only after a press seen by this filter. The left trigger turns it on
/// while held and off on release. Space and the trigger are consumed, while mouse events pass
/// through. A mouse blank forgets a pending middle press, and a highlight block ends a trigger hold
/// and forgets a pending space press.
/// </summary>
public class UIInteractionFilterTaggingTargetingModeSwitch : UIInteractionFilter
{
	private bool m_toggleButtonDown;

	private bool m_toggleMouseWheelDown;

	private bool m_holdButtonDown;

	public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
	{
		if (statusEvent.m_middleMouseButton == UIInteractionStack.MouseButtonType.PressedDownThisFrame)
		{
			m_toggleMouseWheelDown = true;
		}
		if (statusEvent.m_middleMouseButton == UIInteractionStack.MouseButtonType.ReleasedThisFrame && m_toggleMouseWheelDown)
		{
			m_toggleMouseWheelDown = false;
			JalreFen.Singleton<ContextControl>.Instance.ToggleTaggingMode();
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.KeyboardSpace)
		{
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
			{
				m_toggleButtonDown = true;
			}
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release && m_toggleButtonDown)
			{
				m_toggleButtonDown = false;
				JalreFen.Singleton<ContextControl>.Instance.ToggleTaggingMode();
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.LeftTriggerDigital)
		{
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
			{
				m_holdButtonDown = true;
				JalreFen.Singleton<ContextControl>.Instance.SetTaggingMode(to: true);
			}
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
			{
				m_holdButtonDown = false;
				JalreFen.Singleton<ContextControl>.Instance.SetTaggingMode(to: false);
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override void SendMouseBlank()
	{
		m_toggleMouseWheelDown = false;
	}

	public override void SendHighlightBlock()
	{
		if (m_holdButtonDown)
		{
			m_holdButtonDown = false;
			JalreFen.Singleton<ContextControl>.Instance.SetTaggingMode(to: false);
		}
		m_toggleButtonDown = false;
	}

	public override void OnEnterInputStack()
	{
	}

	public override void OnLeaveInputStack()
	{
	}
}
