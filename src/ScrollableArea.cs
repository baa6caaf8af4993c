/*
 * Scrolls a content node vertically inside a box collider window, with momentum. The scroll
 * position is stored in world units from 0 to m_scrollLength, and RefreshBounds sets that range
 * from the children's box colliders. Drags on the area, calls from ScrollableThumb and calls from
 * input filters all go through MoveBy or MoveByT. These move the node at once and add to a
 * velocity. Update coasts that velocity with damping whenever neither the area nor the thumb is
 * held, and it keeps the thumb's position in step.
 */
using JalreFen;
using UnityEngine;

public class ScrollableArea : UISelectable
{
    [SerializeField]
    private float m_padding = 40f;
    [SerializeField]
    private float m_velocityContributionRate = 2f;
    [SerializeField]
    private float m_dampingRate = 6f;
    [SerializeField]
    private Transform m_contentsTransform;
    [SerializeField]
    private Transform m_movingNode;
    [SerializeField]
    private BoxCollider m_scrollableAreaCollider;
    [SerializeField]
    private ScrollableThumb m_thumb;

    /// <summary>
    /// m_scrollLength is the farthest the content can move up. m_currentScroll is kept within [0,
    /// m_scrollLength] and written straight to the moving node's local y.
    /// </summary>
    private Vector3 m_boundsSize;
    private float m_scrollLength;
    private float m_currentScroll;

    private Vector3 m_pressDownPosition;
    private Vector3 m_startPosition;
    
    private bool m_isDown;
    /// <summary>
    /// Velocity is in world units per second. m_lastMovement sums this frame's moves and is cleared
    /// at the end of each Update.
    /// </summary>
    private float m_currentVelocity;
    private float m_lastMovement;

    public BoxCollider GetScrollArea()
    {
        return m_scrollableAreaCollider;
    }

    public override bool ExcludeFromDirectionalSearches()
    {
        return true;
    }

    public bool IsInBounds(Vector3 worldPos)
    {
        if (worldPos.x > m_scrollableAreaCollider.bounds.min.x &&
            worldPos.x < m_scrollableAreaCollider.bounds.max.x &&
            worldPos.y > m_scrollableAreaCollider.bounds.min.y &&
            worldPos.y < m_scrollableAreaCollider.bounds.max.y)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Used before content is rebuilt. It puts the node back at the top, stops momentum and shows a
    /// full-height thumb until RefreshBounds runs again.
    /// </summary>
    public void ResetForRepopulate()
    {
        m_movingNode.localPosition = Vector3.zero;
        m_currentScroll = 0.0f;
        m_currentVelocity = 0.0f;
        m_lastMovement = 0.0f;
        m_thumb.SetThumbPosition(0.0f);
        m_thumb.SetThumbSize(0.0f, m_scrollableAreaCollider.size.y);
    }

    /// <summary>
    /// Clamps to the valid range, so values past either end stop at the top or bottom.
    /// </summary>
    public void SetScrollByExact(float worldMovement)
    {
        m_currentScroll = Mathf.Clamp(worldMovement, 0.0f, m_scrollLength);
        m_movingNode.localPosition = new Vector3(0.0f, m_currentScroll, 0.0f);
        m_thumb.SetThumbPosition(GetScrollT());
        
        // Pushes the moved transforms to physics so that raycasts later in the same frame hit the
        // content's colliders where they now are.
        Physics.SyncTransforms();
    }

    public void SetScrollByT(float t)
    {
        SetScrollByExact(t * m_scrollLength);
    }

    /// <summary>
    /// Scrolls by minus the given local y. A point at local y -120 gives scroll 120, lifting it by
    /// 120. Momentum is cleared so the view does not drift on afterwards.
    /// </summary>
    public void SetScrollByCentreTo(Vector3 localPos)
    {
        SetScrollByExact(-localPos.y);
        m_currentVelocity = 0.0f;
        m_lastMovement = 0.0f;
    }

    /// <summary>
    /// Returns 0 when the content fits the window, which avoids dividing by zero.
    /// </summary>
    public float GetScrollT()
    {
        if (m_scrollLength != 0.0f)
        {
            return m_currentScroll / m_scrollLength;
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Unions the x and y extents of every BoxCollider under the contents, including inactive ones,
    /// using transform position plus center plus or minus half the size. If there are no colliders,
    /// the size stays zero.
    /// </summary>
    public void RefreshBounds()
    {
        Vector3 boundsMin = new Vector3();
        Vector3 boundsMax = new Vector3();
        bool hasBounds = false;
        var colliders = m_contentsTransform.GetComponentsInChildren<BoxCollider>(true);
        foreach (var collider in colliders)
        {
            Vector3 colliderMin = collider.transform.position - 0.5f * collider.size + collider.center;
            Vector3 colliderMax = collider.transform.position + 0.5f * collider.size + collider.center;
            
            if (!hasBounds)
            {
                hasBounds = true;
                boundsMin = colliderMin;
                boundsMax = colliderMax;
            }
            else
            {
                boundsMin.x = Mathf.Min(colliderMin.x, boundsMin.x);
                boundsMin.y = Mathf.Min(colliderMin.y, boundsMin.y);

                boundsMax.x = Mathf.Max(colliderMax.x, boundsMax.x);
                boundsMax.y = Mathf.Max(colliderMax.y, boundsMax.y);
            }
        }
        m_boundsSize = boundsMax - boundsMin;

        // Content height minus the window height less padding. For example, 1000 - (400 - 40) =
        // 640. Content that fits gives 0, and then there is no scrolling.
        m_scrollLength = Mathf.Max(m_boundsSize.y - (m_scrollableAreaCollider.size.y - m_padding), 0.0f);
        m_thumb.SetThumbSize(m_scrollLength, m_scrollableAreaCollider.size.y);
    }

    /// <summary>
    /// Moves at once and also adds amt * m_velocityContributionRate to the velocity. With the
    /// default of 2, a drag of 5 units in one frame adds 10 units/s, so letting go flings the
    /// content.
    /// </summary>
    public void MoveBy(float amt)
    {
        SetScrollByExact(m_currentScroll + amt);
        m_currentVelocity += amt * m_velocityContributionRate;
        m_lastMovement += amt;
    }

    /// <summary>
    /// Same as MoveBy, but amt is a fraction of the scroll length. Velocity and movement are scaled
    /// back to world units.
    /// </summary>
    public void MoveByT(float amt)
    {
        SetScrollByT(GetScrollT() + amt);
        m_currentVelocity += amt * m_scrollLength * m_velocityContributionRate;
        m_lastMovement += amt * m_scrollLength;
    }

    /// <summary>
    /// Scrolls by how far the pointer moved in y since the last event, so the content follows the
    /// pointer up or down.
    /// </summary>
    public override void Drag(InteractionData id)
    {
        if (m_isDown)
        {
            Vector3 delta = m_pressDownPosition - id.m_worldRaycastHitPosition;
            m_pressDownPosition = id.m_worldRaycastHitPosition;
            MoveBy(-delta.y);
        }
    }
    /// <summary>
    /// Keeps the drag going after the pointer leaves the area while it is still held.
    /// </summary>
    public override void OffDrag(InteractionData id)
    {
        if (m_isDown)
        {
            Vector3 delta = m_pressDownPosition - id.m_worldRaycastHitPosition;
            m_pressDownPosition = id.m_worldRaycastHitPosition;
            MoveBy(-delta.y);
        }
    }

    public override void PressDown(InteractionData id)
    {
        m_pressDownPosition = id.m_worldRaycastHitPosition;
        m_isDown = true;
    }
    /// <summary>
    /// Syncs transforms so release-time raycasts see the final scroll position.
    /// </summary>
    public override void PressUp(InteractionData id)
    {
        Physics.SyncTransforms();
        m_isDown = false;
    }

    public override void Release()
    {
        Physics.SyncTransforms();
        m_isDown = false;
    }

    /// <summary>
    /// Momentum runs only when nothing holds the content, so a drag or thumb grab fully controls
    /// the position.
    /// </summary>
    void Update()
    {
        if (!m_isDown && !m_thumb.IsDown())
        {
            m_currentScroll = Mathf.Clamp(m_currentScroll + m_currentVelocity * Time.deltaTime, 0.0f, m_scrollLength);
            m_movingNode.localPosition = new Vector3(0.0f, m_currentScroll, 0.0f);
            m_thumb.SetThumbPosition(GetScrollT());
            // Speeds under 1 unit/s snap to zero so the coasting ends instead of slowly creeping.
            if (Mathf.Abs(m_currentVelocity) < 1.0f)
            {
                m_currentVelocity = 0.0f;
            }            
            // Damping factor is clamp01(rate * dt). At 60 fps with rate 6, that is 0.1, so
            // velocity loses 10% per frame.
            m_currentVelocity -= m_currentVelocity * Mathf.Clamp01(m_dampingRate * Time.deltaTime);
        }
        else
        {
            if (m_lastMovement == 0.0f)
            {
                m_currentVelocity -= m_currentVelocity * Mathf.Clamp01(m_dampingRate * Time.deltaTime);
            }
            else
            {
                m_currentVelocity -= m_currentVelocity * Mathf.Clamp01(m_dampingRate * Time.deltaTime);
            }
        }
        m_lastMovement = 0.0f;
    }
}
