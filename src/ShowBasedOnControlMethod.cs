/*
 * Activates either the controller hierarchy or the mouse-and-keyboard hierarchy, depending on
 * whether UIInteractionStack reports a controller stack. OnEnable applies both states at once, and
 * Update rechecks every frame, calling SetActive only when a state changes.
 */
using UnityEngine;

public class ShowBasedOnControlMethod : MonoBehaviour
{
    [SerializeField]
    private GameObject m_controllerHierarchy;

    [SerializeField]
    private GameObject m_mouseKeyboardHierarchy;

    private bool m_currentlyShowingController;
    private bool m_currentlyShowingMouse;

    private void OnEnable()
    {
        Set(true);
    }

    private void Set(bool initial)
    {
        bool showController = JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack();
        bool showMouse = !showController;

        // initial forces the write on enable, since the cached flags may not match the
        // hierarchies' actual active states.
        if (m_currentlyShowingController != showController || initial)
        {
            if (m_controllerHierarchy != null)
            {
                m_controllerHierarchy.SetActive(showController);
            }

            m_currentlyShowingController = showController;
        }

        if (m_currentlyShowingMouse != showMouse || initial)
        {
            if (m_mouseKeyboardHierarchy != null)
            {
                m_mouseKeyboardHierarchy.SetActive(showMouse);
            }

            m_currentlyShowingMouse = showMouse;
        }
    }

    private void Update()
    {
        Set(false);
    }
}
