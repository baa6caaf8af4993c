using UnityEngine;
using WingroveAudio;

/// <summary>
/// Button inside a scrolling list; drags go to the scroll area, and presses count only inside its
/// visible bounds.
/// </summary>
public class TwoStateButtonScrollableArea : TwoStateButton
{
    [SerializeField] private ScrollableArea m_scrollArea;

    [SerializeField] private bool m_scrollOnHoverOnController = false;

    private void Awake()
    {
    }

    public void SetScrollArea(ScrollableArea ca)
    {
        m_scrollArea = ca;
    }

    public override void Drag(InteractionData id)
    {
        m_scrollArea.Drag(id);
    }

    public override void OffDrag(InteractionData id)
    {
        m_scrollArea.OffDrag(id);
    }

    public override void HoverOver(InteractionData id)
    {
        Vector3 position = id.m_worldRaycastHitPosition;

        // Hover is ignored where the hit point lies outside the area, so hidden rows in the list
        // stay unhovered.
        if (m_scrollArea.IsInBounds(position))
        {
            base.HoverOver();
        }
    }

    // the raycast hit depths compared to all buttons means this gets called before the DEPTH-closest thing has the chance to get itself pressed
    public override void PressDown(InteractionData id)
    {
        Vector3 position = id.m_worldRaycastHitPosition;

        if (m_scrollArea.IsInBounds(position))
        {
            base.PressDown();
            m_scrollArea.PressDown(id);
        }
    }

    public override void PressUp(InteractionData id)
    {
        Vector3 position = id.m_worldRaycastHitPosition;

        if (m_scrollArea.IsInBounds(position))
        {
            base.PressUp();
            m_scrollArea.PressUp(id);
        }
        else
        {
            // A press released outside the visible bounds ends without a click or click sound.
            base.Release();
            m_scrollArea.Release();
        }
    }

    /// <summary>
    /// This non-interaction data version is kept for compatibility.
    /// </summary>
    public override void PressDown()
    {
        base.PressDown();
    }

    /// <summary>
    /// This doesn't have any cursor position info available to know whether a child was pressed down first or not
    /// </summary>
    public override void PressUp()
    {
        // Without a cursor position, a button off the visible area is scrolled to the centre
        // before the click.
        if (!m_scrollArea.IsInBounds(transform.position))
        {
            m_scrollArea.SetScrollByCentreTo(transform.localPosition);
        }

        base.PressUp();
    }

    public override void Release()
    {
        base.Release();
        m_scrollArea.Release();
    }

    public override void HoverOver()
    {
        // With controller navigation, a hovered button outside the area is scrolled into view
        // first.
        if (m_scrollOnHoverOnController && JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
        {
            if (!m_scrollArea.IsInBounds(transform.position))
            {
                m_scrollArea.SetScrollByCentreTo(transform.localPosition);
            }
        }
        base.HoverOver();
    }

    public override void HoverOff()
    {
        base.HoverOff();
    }
}
