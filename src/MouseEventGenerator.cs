/*
 * Polls Unity's mouse input once per frame in LateUpdate, turns it into a
 * UIInteractionStack.MouseStatusEvent and sends it to the UIInteractionStack singleton. It also
 * shows and unlocks the cursor, or hides and locks it, following the stack's mouse visibility and
 * controller state. Button edges come from comparing this frame's states with those stored on the
 * last call.
 */
using UnityEngine;

public class MouseEventGenerator : MonoBehaviour
{
    private bool[] m_buttonStatesPrevious = new bool[3];
    private Vector2 m_lastMousePosition;
    private bool m_hasLastMousePosition;
    private bool m_cursorVisible = true;
    private bool m_cursorSet = false;
    /// <summary>
    /// Maps a button's state this frame and last frame to one of four types; for example, down now
    /// and up before gives PressedDownThisFrame.
    /// </summary>
    private UIInteractionStack.MouseButtonType GetPressType(bool current, bool previous)
    {
        if(current)
        {
            if(previous)
            {
                return UIInteractionStack.MouseButtonType.Held;
            }
            else
            {
                return UIInteractionStack.MouseButtonType.PressedDownThisFrame;
            }
        }
        else
        {
            if(previous)
            {
                return UIInteractionStack.MouseButtonType.ReleasedThisFrame;
            }
            else
            {
                return UIInteractionStack.MouseButtonType.NotPressed;
            }
        }
    }
    void LateUpdate()
    {
        UIInteractionStack.MouseStatusEvent mouseEvent = new UIInteractionStack.MouseStatusEvent();

        bool showMouse = JalreFen.Singleton<UIInteractionStack>.Instance.IsMouseVisible();

        if(JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack()) {
            showMouse = false;
        }

        // m_cursorSet forces the first call to write the cursor state, and later calls touch
        // Cursor only when the wanted visibility changes.
        if(m_cursorVisible != showMouse || !m_cursorSet)
        {
            m_cursorSet = true;
            m_cursorVisible = showMouse;

            if(!showMouse)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            else
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
        }

        // Indices 0, 1 and 2 are Unity's left, right and middle buttons, matching the order of the
        // three event fields below.
        bool[] buttonStates = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            buttonStates[i] = Input.GetMouseButton(i);
        }

        mouseEvent.m_leftMouseButton = GetPressType(buttonStates[0], m_buttonStatesPrevious[0]);
        mouseEvent.m_rightMouseButton = GetPressType(buttonStates[1], m_buttonStatesPrevious[1]);
        mouseEvent.m_middleMouseButton = GetPressType(buttonStates[2], m_buttonStatesPrevious[2]);


        Vector3 mousePosition = Input.mousePosition;
        mouseEvent.m_screenPosition = new Vector2(mousePosition.x, mousePosition.y);

        Vector2 mouseWheelDelta = Input.mouseScrollDelta;
        // Horizontal and vertical scroll are folded into one value, so (0, 1) gives 1 and (-1, 1)
        // gives 0.
        mouseEvent.m_mouseWheelDelta = mouseWheelDelta.x + mouseWheelDelta.y;

        mouseEvent.m_delta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        m_lastMousePosition = mouseEvent.m_screenPosition;
        m_hasLastMousePosition = true;
        

        //remember
        for (int i = 0; i < 3; i++)
        {
            // These are copied only after all three press types are computed, so the next frame
            // compares against this frame's buttons.
            m_buttonStatesPrevious[i] = buttonStates[i];
        }

        JalreFen.Singleton<UIInteractionStack>.Instance.SendMouseEvent(mouseEvent);
    }
}
