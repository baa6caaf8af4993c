/*
 * UI selectable for an interactive item. A click fires only when a press-up follows a press-down
 * on it, and hovering or dragging raises OnHoverPreviewPath. Hovering over also adds a yellow
 * outline flash, while hovering off or releasing hides both path previews.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InteractiveItemUISelectable : UISelectable
{
    [SerializeField]
    FlashManager m_outlineMesh;

    [SerializeField]
    UIInteractionStack.PressedButton[] m_hotkeyButtons;

    /// <summary>
    /// Raised repeatedly while hovering or dragging, so subscribers redraw the preview each time.
    /// </summary>
    public event Action OnHoverPreviewPath;

    public void SetOutlineMesh(FlashManagerOutline outlineMesh)
    {
        m_outlineMesh = outlineMesh;
    }

    FlashManager.ActiveFlash m_outlineFlash;

    /// <summary>
    /// Set by PressDown and cleared by PressUp or Release, so a release cancels a pending click.
    /// </summary>
    bool m_isDown = false;

    public override void PressDown()
    {
        m_isDown = true;
    }

    public override void Drag(UISelectable.InteractionData id)
    {
        base.Drag(id);

        if (OnHoverPreviewPath != null)
        {
            OnHoverPreviewPath();
        }
    }

    public override void PressUp()
    {
        if (m_isDown)
        {
            m_isDown = false;
            DoOnClick();
        }
    }

    public override void Release()
    {
        m_isDown = false;
        JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().SetShowing(false);
        JalreFen.Singleton<ContextControl>.Instance.GetPathPreviewOther().SetShowing(false);
    }

    public override void Hovering()
    {
        if (OnHoverPreviewPath != null)
        {
            OnHoverPreviewPath();
        }

        base.Hovering();
    }

    public override void HoverOver()
    {
        if (OnHoverPreviewPath != null)
        {
            OnHoverPreviewPath();
        }

        // Passing the previous flash lets the flash manager update it instead of stacking a new
        // outline.
        m_outlineFlash = m_outlineMesh.AddOrUpdateFlash(0f, 0f, 0f, 1, 0f, Color.yellow, m_outlineFlash);
    }

    public override void HoverOff()
    {
        JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().SetShowing(false);
        JalreFen.Singleton<ContextControl>.Instance.GetPathPreviewOther().SetShowing(false);

        // Only removed when a flash exists; the reference is kept after removal and reused on the
        // next hover.
        if (m_outlineFlash != null)
        {
            m_outlineMesh.RemoveFlash(m_outlineFlash);
        }
    }

    public UIInteractionStack.PressedButton[] GetHotkeyButtons()
    {
        return m_hotkeyButtons;
    }
}
