using System;
using UnityEngine;

/// <summary>
/// Filter that is on the input stack while a text field is being typed into. It turns key presses
/// into characters (8 for backspace), ends typing on Return or Confirm, cancels it on Escape or
/// Back, and blocks every other input from the UI below.
/// </summary>
public class TextEditKeyboardInputMask : UIInteractionFilter
{
    public event Action<char> OnKeyPress;
    /// <summary>
    /// The argument is true when typing was cancelled.
    /// </summary>
    public event Action<bool> OnTypingFinished;

    private bool m_isTyping;

    public override void OnEnterInputStack()
    {
        m_isTyping = true;
    }

    public override void OnLeaveInputStack()
    {
        m_isTyping = false;
    }

    private void Update()
    {
        if (!m_isTyping)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            FinishTyping(false);
            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            FinishTyping(true);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            SendKey((char)8);
        }

        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        // Printable key codes carry their ASCII value, lower case for letters.
        for (int code = (int)KeyCode.Space; code <= (int)KeyCode.BackQuote; code++)
        {
            if (Enum.IsDefined(typeof(KeyCode), code) && Input.GetKeyDown((KeyCode)code))
            {
                SendKey((char)code);
            }
        }
        for (int code = (int)KeyCode.A; code <= (int)KeyCode.Z; code++)
        {
            if (Input.GetKeyDown((KeyCode)code))
            {
                char c = (char)code;
                SendKey(shift ? char.ToUpperInvariant(c) : c);
            }
        }
    }

    private void SendKey(char c)
    {
        if (OnKeyPress != null)
        {
            OnKeyPress(c);
        }
    }

    private void FinishTyping(bool cancelled)
    {
        m_isTyping = false;
        if (OnTypingFinished != null)
        {
            OnTypingFinished(cancelled);
        }
    }

    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        if (m_isTyping && buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
        {
            if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.ConfirmButton)
            {
                FinishTyping(false);
            }
            else if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.BackButton)
            {
                FinishTyping(true);
            }
        }
        return UIInteractionStack.EventResponse.BlockEventFinishFrame;
    }

    /// <summary>
    /// Clicking anywhere ends typing and keeps the text.
    /// </summary>
    public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        if (m_isTyping && statusEvent.m_leftMouseButton == UIInteractionStack.MouseButtonType.PressedDownThisFrame)
        {
            FinishTyping(false);
        }
        return UIInteractionStack.EventResponse.BlockEventFinishFrame;
    }

    public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
    {
        return UIInteractionStack.EventResponse.BlockEventFinishFrame;
    }
}
