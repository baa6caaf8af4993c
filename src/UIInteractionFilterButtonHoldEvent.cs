/*
 * Turns a chosen mouse button or gamepad button into OnPress and OnRelease events. Separate flags
 * track whether each input is held, so a release fires only after a press this filter saw. Mouse
 * movement is summed while the button is held. Leaving the input stack fires a release and clears
 * both flags.
 */
using UnityEngine;

public class UIInteractionFilterButtonHoldEvent : UIInteractionFilter
{
    [SerializeField]
    private bool m_useGamepadButton = false;

    [SerializeField]
    private UIInteractionStack.PressedButton m_gamepadButton;

    [SerializeField]
    private bool m_blockThisButton = false;

    [SerializeField]
    private bool m_useMouseButton = false;
    [SerializeField]
    private bool m_ignoreIfDragged = false;
    [SerializeField]
    private float m_dragMax = 0.0f;
    [SerializeField]
    private int m_mouseButtonIndex = 0;

    public event System.Action OnPress;
    public event System.Action OnRelease;

    private bool m_gamepadIsDown = false;
    private bool m_mouseIsDown = false;

    /// <summary>
    /// Summed path length while held, reset on each press. Moving 3 right then 3 left adds 6, not
    /// 0.
    /// </summary>
    private float m_mouseMoveDelta = 0.0f;

    public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        UIInteractionStack.MouseButtonType mbt;
        // Index 0 is left, 1 is right and 2 is middle; any other index falls back to left.
        switch(m_mouseButtonIndex)
        {
            case 0:
            {
                mbt = statusEvent.m_leftMouseButton;
                break;
            }
            case 1:
            {
                mbt = statusEvent.m_rightMouseButton;
                break;
            }
            case 2:
            {
                mbt = statusEvent.m_middleMouseButton;
                break;
            }
            default:
            {
                mbt = statusEvent.m_leftMouseButton;
                break;
            }
        }
        // The held state is tracked even when m_useMouseButton is off; only firing the event
        // depends on it.
        if (mbt == UIInteractionStack.MouseButtonType.PressedDownThisFrame && !m_mouseIsDown)
        {
            m_mouseIsDown = true;
            m_mouseMoveDelta = 0.0f;
            if (m_useMouseButton && OnPress != null)
            {
                OnPress();
            }
        }

        if (mbt == UIInteractionStack.MouseButtonType.ReleasedThisFrame && m_mouseIsDown)
        {
            m_mouseIsDown = false;
            if (m_useMouseButton && OnRelease != null)
            {
                OnRelease();
            }
        }

        if (m_mouseIsDown)
        {
            m_mouseMoveDelta += statusEvent.m_delta.magnitude;
        }
        // Mouse events are never blocked.
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override void SendMouseBlank()
    {
        // Fires OnRelease whenever mouse use is on, even if nothing was held.
        if (m_useMouseButton && OnRelease != null)
        {
            OnRelease();
        }
        m_mouseIsDown = false;
    }

    public override void OnLeaveInputStack()
    {
        // Fires OnRelease regardless of held state or which inputs are in use.
        if (OnRelease != null)
        {
            OnRelease();
        }
        m_gamepadIsDown = false;
        m_mouseIsDown = false;
    }

    public override void OnEnterInputStack()
    {
        m_gamepadIsDown = false;
        m_mouseIsDown = false;
    }

    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        if (buttonEvent.m_buttonPressed == m_gamepadButton && m_useGamepadButton)
        {
            // Each PressDown fires OnPress, even if one is already held, so repeated downs fire
            // repeatedly.
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
            {
                if (OnPress != null)
                {
                    OnPress();
                }
                m_gamepadIsDown = true;
            }
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release && m_gamepadIsDown)
            {
                m_gamepadIsDown = false;
                if (OnRelease != null)
                {
                    OnRelease();
                }
            }
            // Blocking applies only to the configured button, and only while gamepad use is on.
            if (m_blockThisButton)
            {
                return UIInteractionStack.EventResponse.BlockEventPass;
            }
        }
        return UIInteractionStack.EventResponse.PassEventThrough;
    }
}
