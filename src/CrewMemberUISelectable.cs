/*
 * A selectable that clicks only when a press-up follows a press-down with no release in between,
 * and shows a hover hierarchy while hovered. SetMatchingSelectable lets a second selectable drive
 * the same hover hierarchy through its hover events.
 */
using UnityEngine;

public class CrewMemberUISelectable : UISelectable
{
    [SerializeField] private GameObject m_hoverHierarchy = null;

    /// <summary>
    /// Hover begin and end on the given selectable show and hide this button's hover hierarchy; the
    /// handlers check the hierarchy for null before using it.
    /// </summary>
    public void SetMatchingSelectable(UISelectable uis)
    {
        uis.OnHoverBegin += () =>
        {
            if (m_hoverHierarchy != null)
            {
                m_hoverHierarchy.SetActive(true);
            }
        };

        uis.OnHoverEnd += () =>
        {
            if (m_hoverHierarchy != null)
            {
                m_hoverHierarchy.SetActive(false);
            }
        };
    }

    /// <summary>
    /// Set by PressDown and cleared by Release or any interaction change; PressUp clicks only while
    /// it is set.
    /// </summary>
    private bool m_isPressedDown = false;
    
    public override void PressDown()
    {
        m_isPressedDown = true;
    }

    /// <summary>
    /// PressUp does not clear the flag itself, so clearing depends on Release or an interaction
    /// change.
    /// </summary>
    public override void PressUp()
    {
        if (m_isPressedDown)
        {
            DoOnClick();
        }
    }

    public override void Release()
    {
        m_isPressedDown = false;
    }

    public override void HoverOver()
    {
        base.HoverOver();
        m_hoverHierarchy.SetActive(true);
    }

    public override void HoverOff()
    {
        base.HoverOff();
        m_hoverHierarchy.SetActive(false);
    }

    /// <summary>
    /// Disabling hides the hover look, and any change, enabling or disabling, drops a pending press
    /// so it cannot click afterwards.
    /// </summary>
    public override void OnInteractionEnabledChange(bool enabledChange)
    {
        if (!enabledChange)
        {
            m_hoverHierarchy.SetActive(false);
        }

        m_isPressedDown = false;
    }
}
