/*
 * Scrolls a linked ScrollableArea from the mouse wheel and the right stick as an input filter.
 * Wheel events scroll only when the pointer is over the area's collider, and they always pass on
 * to later handlers. Right-stick axis events always scroll and are blocked from further handlers.
 */
using JalreFen;
using UnityEngine;

public class ScrollableAreaScrollWithInput : UIInteractionFilter
{
    [SerializeField]
    private ScrollableArea m_scrollableArea;
    [SerializeField]
    private float m_mouseScrollMultiplier;
    [SerializeField]
    private float m_axisSpeedMultiplier;

    public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        // The pointer's world point is checked against the collider bounds in x and y only.
        // Unscaled delta time keeps the scroll speed the same when time scale changes.
        if (statusEvent.m_mouseWheelDelta != 0.0f)
        {
            var uiCamera = UIInteractionStack.Instance.GetCameraFor(m_scrollableArea);
            Vector3 screenPos = uiCamera.GetCamera().ScreenToWorldPoint(statusEvent.m_screenPosition);

            BoxCollider scrollableCollider = m_scrollableArea.GetScrollArea();
            if (screenPos.x > scrollableCollider.bounds.min.x &&
                screenPos.x < scrollableCollider.bounds.max.x &&
                screenPos.y > scrollableCollider.bounds.min.y &&
                screenPos.y < scrollableCollider.bounds.max.y)
            {
                m_scrollableArea.MoveBy(statusEvent.m_mouseWheelDelta * m_mouseScrollMultiplier * Time.unscaledDeltaTime);
            }
        }
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
    {
        // Uses only the y component of the stick. The event is consumed so other handlers do not
        // also act on the right stick.
        if (axisInput.m_axis == UIInteractionStack.StandardAxis.RightStick)
        {
            m_scrollableArea.MoveBy(axisInput.m_axisValue.y * m_axisSpeedMultiplier * Time.unscaledDeltaTime);
            return UIInteractionStack.EventResponse.BlockEventPass;
        }
        return UIInteractionStack.EventResponse.PassEventThrough;
    }
}
