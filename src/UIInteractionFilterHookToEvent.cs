/*
 * Raises OnAction when a configured mouse button or gamepad button is released after a press this
 * filter saw. On the mouse path, pointer movement is summed while the button is held. On release
 * the action fires unless drag checking is on and the movement reached m_dragMax. On the gamepad
 * path a press arms the action and the matching release fires it, optionally consuming the button.
 * Blank mouse frames and entering or leaving the stack clear the down flags, so a stale press
 * never fires later.
 */
using System;
using UnityEngine;

public class UIInteractionFilterHookToEvent : UIInteractionFilter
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

    private bool m_gamepadIsDown = false;
    private bool m_mouseIsDown = false;
    private float m_mouseMoveDelta = 0f;

    /// <summary>
    /// Handlers run synchronously inside the event call, on release rather than press.
    /// </summary>
    public event Action OnAction;

    public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        // With mouse use off, no mouse state is tracked at all, so turning it on mid-press cannot
        // fire on that release.
        if (m_useMouseButton)
        {
            UIInteractionStack.MouseButtonType bt;

            // Indices 0, 1 and 2 select the left, right and middle buttons; other values use the
            // left button.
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

            if (bt == UIInteractionStack.MouseButtonType.PressedDownThisFrame && m_mouseIsDown == false)
            {
                // Each new press starts its drag measurement from zero.
                m_mouseMoveDelta = 0f;
                m_mouseIsDown = true;
            }

            if (bt == UIInteractionStack.MouseButtonType.ReleasedThisFrame && m_mouseIsDown)
            {
                // With m_ignoreIfDragged off the action always fires. With it on, total movement
                // must be strictly below m_dragMax: 12 units moved against a limit of 10
                // suppresses it, and a limit of 0 suppresses every click.
                m_mouseIsDown = false;

                //Then do action.
                if (m_mouseMoveDelta < m_dragMax || m_ignoreIfDragged == false)
                {
                    if (OnAction != null)
                    {
                        OnAction();
                    }
                }
            }

            // The sum uses the length of each frame's delta, so moving away and back still counts
            // as distance.
            if (m_mouseIsDown)
            {
                m_mouseMoveDelta += statusEvent.m_delta.magnitude;
            }
        }

        // Mouse events are never consumed here.
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override void SendMouseBlank()
    {
        // Dropping the flag means the release that follows a blank frame does not fire the action.
        m_mouseIsDown = false;
    }

    public override void OnLeaveInputStack()
    {
        // Any press in progress is forgotten, so its release after re-entry fires nothing.
        m_gamepadIsDown = false;
        m_mouseIsDown = false;
    }

    public override void OnEnterInputStack()
    {
        // Starting clean on entry keeps a press made before entry from firing the action.
        m_gamepadIsDown = false;
        m_mouseIsDown = false;
    }

    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        if (buttonEvent.m_buttonPressed == m_gamepadButton && m_useGamepadButton)
        {
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
            {
                // A press only arms the action; nothing fires until release.
                m_gamepadIsDown = true;
            }

            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release &&
               m_gamepadIsDown)
            {
                // The flag is cleared before the handlers run, so the next release needs a fresh
                // press.
                m_gamepadIsDown = false;

                if (OnAction != null)
                {
                    OnAction();
                }
            }

            // Blocking covers every action type of the matched button, not only the press that
            // fires.
            if (m_blockThisButton)
            {
                return UIInteractionStack.EventResponse.BlockEventPass;
            }
        }

        return UIInteractionStack.EventResponse.PassEventThrough;
    }
}
