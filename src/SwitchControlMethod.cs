/*
 * Subscribes two button handlers in Awake. The gamepad button calls the UI interaction stack's
 * ChangeStack with false, and the mouse button calls it with true.
 */
using UnityEngine;
using Rewired;

public class SwitchControlMethod : MonoBehaviour
{
    [SerializeField]
    private UISelectable m_switchToGamepadButton;
    [SerializeField]
    private UISelectable m_switchToMouseButton;

    private void Awake()
    {
        m_switchToGamepadButton.OnClick += delegate ()
        {
            JalreFen.Singleton<UIInteractionStack>.Instance.ChangeStack(false);
            return;
        };
        m_switchToMouseButton.OnClick += delegate ()
        {
            JalreFen.Singleton<UIInteractionStack>.Instance.ChangeStack(true);
            return;
        };
    }
}
