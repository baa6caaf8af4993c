/*
 * Input stack filter that turns the H key into presses on UI items. It scans the mask's
 * selectables for the first interaction-enabled InteractiveItemUISelectable that lists H as a
 * hotkey, presses it on key down and releases it on key up. m_currentlyDown remembers the pressed
 * item, so a new press or leaving the stack releases it first. Every H event is consumed, while
 * axis, highlight and other button events pass through.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIInteractionFilterUIInteractiveHotkeys : UIInteractionFilter
{
    [SerializeField]
    private UIInteractionFilterMask m_interactionMask;

    private UISelectable m_currentlyDown;

    /// <summary>
    /// Starts with no pressed item each time the filter joins the stack.
    /// </summary>
    public override void OnEnterInputStack()
    {
        m_currentlyDown = null;
    }

    /// <summary>
    /// Releases a still-held item so it does not stay pressed after the filter leaves the stack.
    /// </summary>
    public override void OnLeaveInputStack()
    {
        if (m_currentlyDown != null)
        {
            m_currentlyDown.Release();
            m_currentlyDown = null;
        }
    }

    public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.KeyboardH)
        {
            // Held repeats are ignored here but still blocked below.
            if (buttonEvent.m_actionType != UIInteractionStack.ButtonPressType.Held)
            {
                List<UISelectable> allSelectables = m_interactionMask.GetAllSelectable();

                InteractiveItemUISelectable foundSelectable = null;
                foreach (UISelectable selectable in allSelectables)
                {
                    if (selectable is InteractiveItemUISelectable && selectable.IsInteractionEnabled())
                    {
                        InteractiveItemUISelectable interactive = (InteractiveItemUISelectable)selectable;
                        foreach (UIInteractionStack.PressedButton button in interactive.GetHotkeyButtons())
                        {
                            if (button == buttonEvent.m_buttonPressed)
                            {
                                foundSelectable = interactive;
                                break;
                            }
                        }
                    }

                    // Stops at the first match, so the order of selectables in the mask decides
                    // which item a shared hotkey reaches.
                    if (foundSelectable != null)
                    {
                        break;
                    }
                }

                if (foundSelectable != null)
                {
                    if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
                    {
                        // Only one item can be down at a time, so any previous item is released
                        // before the new press.
                        if (m_currentlyDown != null)
                        {
                            m_currentlyDown.Release();
                            m_currentlyDown = null;
                        }

                        m_currentlyDown = foundSelectable;
                        m_currentlyDown.PressDown();
                    }

                    // PressUp fires only on the item that was pressed down, so a key-up whose
                    // match changed since the press does nothing.
                    if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release &&
                        m_currentlyDown == foundSelectable)
                    {
                        m_currentlyDown.PressUp();
                    }
                }
            }

            // Blocked whether or not any item matched.
            return UIInteractionStack.EventResponse.BlockEventPass;
        }

        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override UIInteractionStack.EventResponse SendHighlightPass()
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }
}
