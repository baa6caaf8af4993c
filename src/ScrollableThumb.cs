/*
 * Draws and drives the scroll bar thumb for a ScrollableArea. SetThumbSize and SetThumbPosition
 * are called by the area when its bounds or scroll change. Drag and OffDrag turn pointer movement
 * into a fraction of the scroll range and pass it back through MoveByT. While m_isDown is true,
 * the area's momentum stops, as its Update checks IsDown. The track runs downward from the thumb
 * transform's origin, m_maxHeight long.
 */
using JalreFen;
using UnityEngine;

public class ScrollableThumb : UISelectable
{
    [SerializeField]
    private float m_maxHeight;
    [SerializeField]
    private float m_minThumbHeight = 50f;
    /// <summary>
    /// When true, the collider covers the whole track so a press anywhere on it grabs the thumb.
    /// Otherwise, the collider follows the thumb.
    /// </summary>
    [SerializeField]
    private bool m_maxHeightThumb = true;
    [SerializeField]
    private tk2dSlicedSprite m_thumbSprite;
    [SerializeField]
    private BoxCollider m_thumbCollider;
    [SerializeField]
    private Vector2 m_thumbPadding;
    [SerializeField]
    private Transform m_thumb;
    [SerializeField]
    private ScrollableArea m_scrollableArea;

    private float m_currentHeight;
    private bool m_isDown;
    private Vector3 m_lastDownPosition;

    public override bool ExcludeFromDirectionalSearches()
    {
        return true;
    }

    /// <summary>
    /// Thumb height is the visible share of the content times the track height, clamped to
    /// [m_minThumbHeight, m_maxHeight]. Zero scroll length fills the whole track.
    /// </summary>
    public void SetThumbSize(float scrollLength, float windowSize)
    {  
        if (scrollLength == 0.0f)
        { 
            m_thumbSprite.dimensions = new Vector2(m_thumbSprite.dimensions.x, m_maxHeight);
            m_currentHeight = m_maxHeight;

            if (m_maxHeightThumb)
            {
                // The collider center at -m_maxHeight / 2 puts the collider right along the track,
                // which extends downward.
                m_thumbCollider.size = new Vector3(m_thumbPadding.x, m_maxHeight + m_thumbPadding.y, m_thumbCollider.size.z);
                m_thumbCollider.center = new Vector3(0f, -m_maxHeight / 2f, 0f);
            }
            else
            {
                m_thumbCollider.size = new Vector3(m_thumbPadding.x, m_currentHeight + m_thumbPadding.y, m_thumbCollider.size.z);
                m_thumbCollider.center = new Vector3(0f, m_thumb.localPosition.y + (-m_currentHeight / 2f), 0);
            }
            return;
        }
        
        // For example, with window 400, scroll length 600 and m_maxHeight 300, the height is 400 /
        // 1000 * 300 = 120.
        float height = Mathf.Clamp(windowSize / (scrollLength + windowSize) * m_maxHeight, m_minThumbHeight, m_maxHeight);

        m_thumbSprite.dimensions = new Vector2(m_thumbSprite.dimensions.x, height);
        m_currentHeight = height;

        if (m_maxHeightThumb)
        {
            m_thumbCollider.size = new Vector3(m_thumbPadding.x, m_maxHeight + m_thumbPadding.y, m_thumbCollider.size.z);
            m_thumbCollider.center = new Vector3(0f, -m_maxHeight / 2f, 0f);
        }
        else
        {
            m_thumbCollider.size = new Vector3(m_thumbPadding.x, m_currentHeight + m_thumbPadding.y, m_thumbCollider.size.z);
            m_thumbCollider.center = new Vector3(0f, m_thumb.localPosition.y + (-m_currentHeight / 2f), 0);
        }
    }

    public bool IsDown()
    {
        return m_isDown;
    }

    /// <summary>
    /// The thumb moves down by t times the free travel. With m_maxHeight 300, height 120 and t 0.5,
    /// y is -90.
    /// </summary>
    public void SetThumbPosition(float t)
    {
        float scrollableArea = m_maxHeight - m_currentHeight;

        Vector3 newPos = m_thumb.localPosition;
        newPos.y = -t * scrollableArea;
        m_thumb.localPosition = newPos;

        if (!m_maxHeightThumb)
        {
            m_thumbCollider.center = new Vector3(0f, m_thumb.localPosition.y + (-m_currentHeight / 2f), 0);
        }
    }

    /// <summary>
    /// Pointer y change divided by the free travel gives t. Moving down 18 with 180 of travel gives
    /// 0.1, which scrolls 10% of the length. The height check skips a full-height thumb, whose
    /// travel would be zero.
    /// </summary>
    public override void Drag(InteractionData id)
    {
        if (m_isDown && m_maxHeight > m_currentHeight)
        {
            Vector3 delta = id.m_worldRaycastHitPosition - m_lastDownPosition;
            m_lastDownPosition = id.m_worldRaycastHitPosition;
            float scrollableArea = m_maxHeight - m_currentHeight;
            float t = -delta.y / scrollableArea;
            m_scrollableArea.MoveByT(t);
        }
    }
    public override void OffDrag(InteractionData id)
    {
        if (m_isDown && m_maxHeight > m_currentHeight)
        {
            Vector3 delta = id.m_worldRaycastHitPosition - m_lastDownPosition;
            m_lastDownPosition = id.m_worldRaycastHitPosition;
            float scrollableArea = m_maxHeight - m_currentHeight;
            float t = -delta.y / scrollableArea;
            m_scrollableArea.MoveByT(t);
        }
    }

    /// <summary>
    /// Stores the start point so each drag step uses only the movement since the last event.
    /// </summary>
    public override void PressDown(InteractionData id)
    {
        m_isDown = true;
        m_lastDownPosition = id.m_worldRaycastHitPosition;
    }
    public override void PressUp(InteractionData id)
    {
        m_isDown = false;
    }

    public override void Release()
    {
        m_isDown = false;
    }
}
