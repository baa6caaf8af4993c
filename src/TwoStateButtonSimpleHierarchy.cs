/*
 * A lighter selectable that shows its state only by switching two child objects on and off, one
 * for hover and one for highlight, and posts audio events on press and on click. PressUp also
 * raises DoOnClick, while Release does not.
 */
using UnityEngine;
using WingroveAudio;

public class TwoStateButtonSimpleHierarchy : UISelectable
{
    [SerializeField] private GameObject m_hoverHierarchy;
    [SerializeField] private GameObject m_selectedHierarchy;

    [SerializeField] private string m_audioEventOnDownPress;
    [SerializeField] private string m_audioEventOnSuccessfulClick;

    private bool m_isHighlighted = false;
    private bool m_isDown = false;

    public override void PressDown()
    {
        m_isDown = true;
        WingroveRoot.Instance.PostEvent(m_audioEventOnDownPress);
    }

    public override void PressUp()
    {
        m_isDown = false;
        WingroveRoot.Instance.PostEvent(m_audioEventOnSuccessfulClick);
        DoOnClick();
    }

    public override void Release()
    {
        m_isDown = false;
    }

    public void SetHighlighted(bool highlighted)
    {
        // Repeated calls with the same value leave the object as it is.
        if (m_isHighlighted != highlighted)
        {
            m_isHighlighted = highlighted;
            m_selectedHierarchy.SetActive(m_isHighlighted);
        }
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

    public override void OnInteractionEnabledChange(bool enabledChange)
    {
        // The hover object is hidden on both enabling and disabling.
        m_hoverHierarchy.SetActive(false);
    }
}
