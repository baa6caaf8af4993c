/*
 * Maps one controller button onto a linked UISelectable, pressing it down and up as the button
 * goes down and up. Presses are ignored while the selectable has interaction disabled. The
 * monitored button is always consumed.
 */
using UnityEngine;

public class UIInteractionFilterButtonPressForUISelectable : UIInteractionFilter
{
    [SerializeField]
    private UIInteractionStack.PressedButton m_buttonToMonitor;
    [SerializeField]
    private UISelectable m_linkedSelectable;

    private bool m_isDown = false;

    public void SetButton(UIInteractionStack.PressedButton pb)
    {
        m_buttonToMonitor = pb;
    }

    public void SetUISelectable(UISelectable uis)
    {
        m_linkedSelectable = uis;
    }

	/// <summary>
	/// Returns BlockEventPass for the monitored button even when the selectable ignores it.
	/// </summary>
	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
        if (buttonEvent.m_buttonPressed == m_buttonToMonitor)
        {
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown && m_linkedSelectable.IsInteractionEnabled())
            {
                m_isDown = true;
                m_linkedSelectable.PressDown();
            }
            // Release always clears m_isDown, but PressUp reaches the selectable only while it is
            // interactive.
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
            {
                if (m_linkedSelectable.IsInteractionEnabled())
                {
                    m_isDown = false;
                    m_linkedSelectable.PressUp();
                }
                else
                {
                    m_isDown = false;
                }
            }
            return UIInteractionStack.EventResponse.BlockEventPass;
        }
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override void OnLeaveInputStack()
    {
        // Cancels a held press with Release rather than PressUp when input leaves this filter.
        if (m_isDown && m_linkedSelectable.IsInteractionEnabled())
        {
            m_linkedSelectable.Release();
        }
    }
}
