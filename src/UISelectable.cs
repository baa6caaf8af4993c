using System;
using UnityEngine;

/// <summary>
/// Base of everything the UI interaction filters can hover, press and drag. The versions taking
/// InteractionData fall back to the plain versions, so subclasses override whichever they need.
/// </summary>
public class UISelectable : MonoBehaviour
{
    /// <summary>
    /// Where a pointer met the selectable: the world hit point and, for mesh hits, the texture
    /// coordinate.
    /// </summary>
    public class InteractionData
    {
        public Vector3 m_worldRaycastHitPosition;
        public Vector2 m_texCoord;
        public Vector2 m_screenPositionOffset;
        public Collider m_collider;

        public InteractionData(UIInteractionFilterMask.PointInteraction pi)
        {
            m_worldRaycastHitPosition = pi.m_raycastHitWorldPosition;
            m_texCoord = pi.m_texCoord;
            m_screenPositionOffset = pi.m_screenPositionOffset;
            m_collider = pi.m_collider;
        }

        public InteractionData(Vector3 worldPosition)
        {
            m_worldRaycastHitPosition = worldPosition;
        }
    }

    [SerializeField]
    protected bool m_interactionEnabled = true;

    [SerializeField]
    private bool m_isDefault;

    [SerializeField]
    private UISelectable m_upHint;
    [SerializeField]
    private UISelectable m_downHint;
    [SerializeField]
    private UISelectable m_leftHint;
    [SerializeField]
    private UISelectable m_rightHint;

    public event Action OnClick;
    public event Action OnHover;
    public event Action OnHoverBegin;
    public event Action OnHoverEnd;
    public event Action OnDrag;

    public bool IsInteractionEnabled()
    {
        return m_interactionEnabled;
    }

    /// <summary>
    /// OnInteractionEnabledChange runs only when the flag actually changes.
    /// </summary>
    public void SetInteractionEnabled(bool enabled)
    {
        if (m_interactionEnabled != enabled)
        {
            m_interactionEnabled = enabled;
            OnInteractionEnabledChange(enabled);
        }
    }

    public virtual void OnInteractionEnabledChange(bool enabledChange)
    {
    }

    public bool IsDefault()
    {
        return m_isDefault;
    }

    public void SetIsDefault(bool isDefault)
    {
        m_isDefault = isDefault;
    }

    public virtual bool ExcludeFromDirectionalSearches()
    {
        return false;
    }

    public void SetDownHint(UISelectable hint)
    {
        m_downHint = hint;
    }

    /// <summary>
    /// The hint for the dominant axis of the direction; a tie counts as horizontal.
    /// </summary>
    public UISelectable GetHint(Vector2 direction)
    {
        if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
        {
            return direction.x > 0f ? m_rightHint : m_leftHint;
        }
        return direction.y > 0f ? m_upHint : m_downHint;
    }

    protected void DoOnClick()
    {
        if (OnClick != null)
        {
            OnClick();
        }
    }

    public virtual void PressDown()
    {
    }

    public virtual void PressDown(InteractionData id)
    {
        PressDown();
    }

    public virtual void PressUp()
    {
        DoOnClick();
    }

    public virtual void PressUp(InteractionData id)
    {
        PressUp();
    }

    /// <summary>
    /// A press that ends without a click.
    /// </summary>
    public virtual void Release()
    {
    }

    public virtual void HoverOver()
    {
        if (OnHoverBegin != null)
        {
            OnHoverBegin();
        }
        if (OnHover != null)
        {
            OnHover();
        }
    }

    public virtual void HoverOver(InteractionData id)
    {
        HoverOver();
    }

    public virtual void Hovering()
    {
        if (OnHover != null)
        {
            OnHover();
        }
    }

    public virtual void Hovering(InteractionData id)
    {
        Hovering();
    }

    public virtual void HoverOff()
    {
        if (OnHoverEnd != null)
        {
            OnHoverEnd();
        }
    }

    public virtual void Drag(InteractionData id)
    {
        if (OnDrag != null)
        {
            OnDrag();
        }
    }

    /// <summary>
    /// Dragging while the pointer has left this selectable.
    /// </summary>
    public virtual void OffDrag(InteractionData id)
    {
    }
}
