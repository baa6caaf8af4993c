/*
 * Lets a controller step through the selectables of a UIInteractionFilterMask with left and right
 * buttons. A release after a seen press moves the hover in that screen direction. If the hover
 * changes, the new item is pressed down and up. The hover starts at the mask's default item on
 * entering the stack and is turned off on leaving. Search is limited to selectables the stack
 * assigns to the same camera as the hovered item.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIInteractionFilterControllerTabBar : UIInteractionFilter
{
    [SerializeField]
    private UIInteractionStack.PressedButton m_leftButton;
    [SerializeField]
    private UIInteractionStack.PressedButton m_rightButton;
    [SerializeField]
    private UIInteractionFilterMask m_filterMask;

    private UISelectable m_hoveredItem = null;
    private bool m_currentHighlightPass = false;

    private bool m_leftDown = false;
    private bool m_rightDown = false;

    /// <summary>
    /// Moves happen on release, not press, and only after a press seen here.
    /// </summary>
    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        if (buttonEvent.m_buttonPressed == m_leftButton)
        {

            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
            {
                m_leftDown = true;
            }
            else if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
            {
                if (m_leftDown)
                {
                    m_leftDown = false;
                    Move(-1);
                }
            }

            return UIInteractionStack.EventResponse.BlockEventPass;
        }
        else if (buttonEvent.m_buttonPressed == m_rightButton)
        {
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
            {
                m_rightDown = true;
            }
            else if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
            {
                if (m_rightDown)
                {
                    m_rightDown = false;
                    Move(1);
                }
            }
            return UIInteractionStack.EventResponse.BlockEventPass;
        }
        else
        {
            return UIInteractionStack.EventResponse.PassEventThrough;
        }
        
    }

    private void Move(int x)
    {
        UISelectable previousHover = m_hoveredItem;
        FindInDirection(new Vector2(x, 0.0f));
        // The simulated click only happens when the hover changed, so pressing toward an empty
        // side does nothing.
        if (m_hoveredItem != null && previousHover != m_hoveredItem)
        {
            m_hoveredItem.PressDown();
            m_hoveredItem.PressUp();
        }
    }

    public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    private void FindInDirection(Vector2 normDir)
    {
        // Falls back to the mask's default item when nothing is hovered or the hovered item is
        // disabled.
        if (m_hoveredItem == null || !m_hoveredItem.IsInteractionEnabled())
        {
            FindBestHover();
        }
        
        
        if (m_hoveredItem != null && m_hoveredItem.IsInteractionEnabled())
        {
            
            List<UISelectable> allChildren = m_filterMask.GetAllSelectable();

            List<UISelectable> cameraSelectable = new List<UISelectable>();

            UIInteractionCamera cam = JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(m_hoveredItem);

            foreach (UISelectable us in allChildren)
            {
                if (JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(us) == cam)
                {
                    cameraSelectable.Add(us);
                }
            }

            Vector3 posRef = cam.GetCamera().WorldToScreenPoint(m_hoveredItem.transform.position);
            
            // Drops the current item so it cannot pick itself.
            cameraSelectable.Remove(m_hoveredItem);

            cameraSelectable.Sort(delegate(UISelectable a, UISelectable b)
            {
                Vector3 posA = cam.GetCamera().WorldToScreenPoint(a.transform.position);
                Vector3 posB = cam.GetCamera().WorldToScreenPoint(b.transform.position);

                float mA = (posA - posRef).magnitude;
                float mB = (posB - posRef).magnitude;
                // Clamping then casting to int makes distances under one pixel apart compare
                // equal; for example, mA - mB = 0.6 gives 0.
                return (int)Mathf.Clamp(mA - mB, -1.0f, 1.0f);
            });

            // Candidates, nearest first, must point within about 41 degrees of the direction to be
            // picked.
            float bestAlignment = 0.75f;

            // If nothing qualifies, the hover stays put.
            UISelectable bestEntry = m_hoveredItem;

            foreach (UISelectable us in cameraSelectable)
            {
                Vector2 diff = cam.GetCamera().WorldToScreenPoint(us.transform.position) - posRef;
                // diff and normDir become Vector3 with z = 0, so only the screen x and y
                // directions count.
                float align = Vector3.Dot(diff.normalized, normDir);
                
                if (align > bestAlignment)
                {
                    bestEntry = us;
                    // A farther item must beat the last match by 0.125. A match at 0.8 raises the
                    // bar to 0.925; a match at 0.9 would give 1.025 and is capped to 0.95. An
                    // alignment above 0.95 ends the search.
                    bestAlignment = align + 0.125f;
                    if (bestAlignment > 0.95f && align <= 0.95f)
                    {
                        bestAlignment = 0.95f;
                    }

                    if (align > 0.95f)
                    {
                        break;
                    }
                }
            }


            m_hoveredItem = bestEntry;
        }
    }

    private void FindBestHover()
    {
        m_hoveredItem = m_filterMask.GetDefaultItem();
    }

    public override void OnLeaveInputStack()
    {
        // Turns off the hover and clears it so the next entry starts from the default.
        m_currentHighlightPass = false;
        if (m_hoveredItem != null)
        {
            m_hoveredItem.HoverOff();
            m_hoveredItem = null;
        }
    }

    public override void OnEnterInputStack()
    {
        // Sets the hover to the default item; no hover effect is applied here.
        FindBestHover();
    }
}
