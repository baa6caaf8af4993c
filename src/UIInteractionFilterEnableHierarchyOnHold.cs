/*
 * Shows a chosen GameObject while a configured gamepad button or mouse button is held, and hides
 * it again on release. The input stack feeds this filter mouse and button events. Mouse events
 * always pass through, while the configured gamepad button can optionally be consumed. Separate
 * down flags make a release hide the object only after a press this filter saw. Entering or
 * leaving the stack, a blank mouse frame or a highlight block clear that state, and leaving also
 * hides the object.
 */
using UnityEngine;

public class UIInteractionFilterEnableHierarchyOnHold : UIInteractionFilter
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
    private float m_dragMax;

    [SerializeField]
    private int m_mouseButtonIndex = 0;

    [SerializeField]
    private GameObject m_hierarchyToEnable;

    private bool m_gamepadIsDown = false;
    private bool m_mouseIsDown = false;
    private float m_mouseMoveDelta = 0f;

    public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        UIInteractionStack.MouseButtonType bt;

        // Indices 0, 1 and 2 select the left, right and middle buttons; any other value, such as
        // 5, falls back to the left button.
        switch (m_mouseButtonIndex)
        {
            case 0:
                bt = statusEvent.m_leftMouseButton;
                break;
            case 1:
                bt = statusEvent.m_rightMouseButton;
                break;
            case 2:
                bt = statusEvent.m_middleMouseButton;
                break;
            default:
                bt = statusEvent.m_leftMouseButton;
                break;
        }

        // The down flag is tracked whether or not m_useMouseButton is set; only the show and hide
        // calls depend on it. A second press report while already down is ignored.
        if (bt == UIInteractionStack.MouseButtonType.PressedDownThisFrame && m_mouseIsDown == false)
        {
            m_mouseMoveDelta = 0f;
            m_mouseIsDown = true;

            if (m_useMouseButton)
            {
                m_hierarchyToEnable.SetActive(true);
            }
        }

        // A release counts only after a press seen here, so a release whose press arrived before
        // this filter got events leaves the hierarchy as it is.
        if (bt == UIInteractionStack.MouseButtonType.ReleasedThisFrame && m_mouseIsDown)
        {
            m_mouseIsDown = false;

            if (m_useMouseButton)
            {
                m_hierarchyToEnable.SetActive(false);
            }
        }

        // This runs after the press and release checks, so the press frame's movement is counted
        // and the release frame's is not.
        if (m_mouseIsDown)
        {
            m_mouseMoveDelta += statusEvent.m_delta.magnitude;
        }

        // Mouse input is never consumed, so filters further down still receive every mouse event.
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override void SendMouseBlank()
    {
        // A blank mouse frame hides the object only when the mouse drives it; a held gamepad
        // button is not cancelled here.
        if (m_useMouseButton)
        {
            m_hierarchyToEnable.SetActive(false);
        }
        m_mouseIsDown = false;
    }

    public override void OnLeaveInputStack()
    {
        // Leaving the stack hides the object whichever input showed it.
        m_hierarchyToEnable.SetActive(false);
        m_gamepadIsDown = false;
        m_mouseIsDown = false;
    }

    public override void OnEnterInputStack()
    {
        // Only the flags are reset; the hierarchy's active state is left untouched.
        m_gamepadIsDown = false;
        m_mouseIsDown = false;
    }

    public override void SendHighlightBlock()
    {
        // Only a gamepad hold is cancelled; an object shown by a held mouse button stays visible.
        if (m_gamepadIsDown)
        {
            m_gamepadIsDown = false;
            m_hierarchyToEnable.SetActive(false);
        }
    }

    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        // Other buttons, and every button while gamepad use is off, pass through untouched.
        if (buttonEvent.m_buttonPressed == m_gamepadButton && m_useGamepadButton)
        {
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
            {
                m_hierarchyToEnable.SetActive(true);
                m_gamepadIsDown = true;
            }

            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release &&
               m_gamepadIsDown)
            {
                m_gamepadIsDown = false;
                m_hierarchyToEnable.SetActive(false);
            }

            // Once the button matches, blocking applies to every action type, press and release
            // alike.
            if (m_blockThisButton)
            {
                return UIInteractionStack.EventResponse.BlockEventPass;
            }
        }

        return UIInteractionStack.EventResponse.PassEventThrough;
    }
}
