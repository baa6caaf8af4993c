/*
 * Base class for entries in UIInteractionStack. Each event hook defaults to returning
 * PassEventThrough or doing nothing, so subclasses override only the input they handle. Serialized
 * flags can make a filter add itself to the stack's mouse list, controller list or both on enable,
 * and remove itself on disable. The entry type and sort equivalence layer are exposed for the
 * stack to read.
 */
using UnityEngine;

public abstract class UIInteractionFilter : MonoBehaviour 
{
    [SerializeField]
    private bool m_autoAddRemoveMouse = false;
    [SerializeField]
    private bool m_autoAddRemoveController = false;

    [SerializeField]
    private int m_sortEquivalenceLayer = 0;

    [SerializeField]
    private UIInteractionStack.StackEntryType m_stackEntryType;

    public UIInteractionStack.StackEntryType GetEntryType()
    {
        return m_stackEntryType;
    }

    public int GetSortEquivalence()
    {
        return m_sortEquivalenceLayer;
    }

    /// <summary>
    /// Overrides must call base.OnEnable, as TabDisplayButtons does, or the automatic adding is
    /// skipped.
    /// </summary>
    public virtual void OnEnable()
    {
        if (m_autoAddRemoveMouse)
        {
            JalreFen.Singleton<UIInteractionStack>.Instance.AddUIInteractionFilterMouse(this);
        }
        if (m_autoAddRemoveController)
        {
            JalreFen.Singleton<UIInteractionStack>.Instance.AddUIInteractionFilterController(this);
        }
    }

    public virtual void OnDisable()
    {
        // Reads the same flags as OnEnable, so the filter leaves each list it joined.
        if (m_autoAddRemoveMouse)
        {
            JalreFen.Singleton<UIInteractionStack>.Instance.RemoveUIInteractionFilterMouse(this);
        }
        if (m_autoAddRemoveController)
        {
            JalreFen.Singleton<UIInteractionStack>.Instance.RemoveUIInteractionFilterController(this);
        }
    }

    public virtual UIInteractionStack.MouseVisibility IsMouseVisible()
    {
        // By default a filter leaves the mouse visible.
        return UIInteractionStack.MouseVisibility.Visible;
    }

    /// <summary>
    /// Default: the event continues with PassEventThrough rather than being stopped with
    /// BlockEventPass.
    /// </summary>
    public virtual UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public virtual UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public virtual UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }
    
    public virtual void SendMouseBlank()
    {

    }

    public virtual UIInteractionStack.EventResponse SendHighlightPass()
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public virtual void SendHighlightBlock()
    {

    }

    public virtual void SetInputStackChanged(InputType it)
    {

    }

    public virtual void OnLeaveInputStack()
    {

    }

    public virtual void OnEnterInputStack()
    {

    }

    public enum InputType
    {
        Mouse,
        Controller
    }

    /// <summary>
    /// Holds data about a single pointer interaction: a collider, its selectable and a
    /// screen-position offset.
    /// </summary>
    public class PointInteraction
    {
        public Collider m_collider;
        public UISelectable m_selectable;
        public Vector2 m_screenPositionOffset;
    }
}
