/*
 * Shows one display object per tab, with each tab button's click switching to its index. A
 * controller's left and right buttons press the nearest active neighbouring tab button. The filter
 * tracks which side is held, so only one neighbour is pressed at a time and none stays pressed
 * when input leaves this filter.
 */
using UnityEngine;

public class TabDisplayButtons : UIInteractionFilter
{
    [SerializeField]
    private GameObject[] m_tabDisplays;
    [SerializeField]
    private TwoStateButton[] m_tabButtons;

    /// <summary>
    /// for controller support.
    /// </summary>
    [SerializeField]
    private UIInteractionStack.PressedButton m_tabLeftButton;
    [SerializeField]
    private UIInteractionStack.PressedButton m_tabRightButton;

    [SerializeField]
    private int m_defaultIndex;

    /// <summary>
    /// Starts at -1 so the first SwitchToTab call always applies.
    /// </summary>
    private int m_currentIndex = -1;
    private bool m_leftIsDown;
    private bool m_rightIsDown;

    private void Awake()
    {
        for (int i = 0; i < m_tabButtons.Length; ++i)
        {
            // Copies i because a delegate capturing the shared loop variable would see its final
            // value.
            int ind = i;
            m_tabButtons[i].OnClick += delegate() { SwitchToTab(ind); };
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Resets to the default tab on each enable; if that tab is already current, nothing
        // changes.
        SwitchToTab(m_defaultIndex);
    }

    public void SwitchToTab(int tab)
    {
        if (tab != m_currentIndex)
        {
            m_currentIndex = tab;

            // Highlights only the chosen button and turns off every other display first.
            for (int i = 0; i < m_tabButtons.Length; ++i)
            {
                m_tabButtons[i].SetHighlighted(i == m_currentIndex);
                if (i != m_currentIndex)
                {
                    m_tabDisplays[i].SetActive(false);
                }
            }

            // A second pass activates the chosen display after the others are off.
            for (int i = 0; i < m_tabButtons.Length; ++i)
            {
                if (i == m_currentIndex)
                {
                    m_tabDisplays[i].SetActive(true);
                }
            }
        }
    }


    /// <summary>
    /// Left and right events are consumed even when no neighbour exists; any other button passes
    /// through.
    /// </summary>
    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        bool canUseLeft = GetButtonLeft() != null;
        bool canUseRight = GetButtonRight() != null;

        if (buttonEvent.m_buttonPressed == m_tabLeftButton)
        {
            if (canUseLeft)
            {
                if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
                {
                    // Pressing one side cancels a held press on the other, so only one neighbour
                    // is ever held.
                    if (m_rightIsDown)
                    {
                        GetButtonRight().Release();
                        m_rightIsDown = false;
                    }
                    GetButtonLeft().PressDown();
                    m_leftIsDown = true;
                }
                else if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
                {
                    // A release counts only if this filter saw the matching press.
                    if (m_leftIsDown)
                    {

                        if (m_rightIsDown)
                        {
                            GetButtonRight().Release();
                            m_rightIsDown = false;
                        }
                        // The held side finishes with PressUp, while the opposite side is only
                        // cancelled with Release.
                        GetButtonLeft().PressUp();
                        m_leftIsDown = false;
                    }
                }
            }
            return UIInteractionStack.EventResponse.BlockEventPass;
        }
        else if (buttonEvent.m_buttonPressed == m_tabRightButton)
        {
            if (canUseRight)
            {
                if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
                {
                    if (m_leftIsDown)
                    {
                        GetButtonLeft().Release();
                        m_leftIsDown = false;
                    }
                    GetButtonRight().PressDown();
                    m_rightIsDown = true;
                }
                else if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
                {
                    if (m_rightIsDown)
                    {
                        if (m_leftIsDown)
                        {
                            GetButtonLeft().Release();
                            m_leftIsDown = false;
                        }
                        GetButtonRight().PressUp();
                        m_rightIsDown = false;
                    }
                }
            }
            return UIInteractionStack.EventResponse.BlockEventPass;
        }
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    /// <summary>
    /// Cancels any held neighbour so no button stays pressed after input moves elsewhere.
    /// </summary>
    public override void OnLeaveInputStack()
    {
        if (m_leftIsDown)
        {
            GetButtonLeft().Release();
            m_leftIsDown = false;
        }
        if (m_rightIsDown)
        {
            GetButtonRight().Release();
            m_rightIsDown = false;
        }
        m_leftIsDown = false;
        m_rightIsDown = false;
    }

    private TwoStateButton GetButtonLeft()
    {
        // Walks left from the current tab to the nearest button active in the hierarchy. With
        // current 2, button 1 inactive and button 0 active, it returns button 0; it returns null
        // if none qualifies.
        for (int i = (m_currentIndex - 1); i >= 0; --i)
        {
            if (m_tabButtons[i].gameObject.activeInHierarchy)
            {
                return m_tabButtons[i];
            }
        }
        return null;
    }

    private TwoStateButton GetButtonRight()
    {
        // Same search as GetButtonLeft but moving right.
        for (int i = (m_currentIndex + 1); i < m_tabButtons.Length; ++i)
        {
            if (m_tabButtons[i].gameObject.activeInHierarchy)
            {
                return m_tabButtons[i];
            }
        }
        return null;
    }

    public override void OnEnterInputStack()
    {
        // Clears held flags so a press begun before entering is not finished here.
        m_leftIsDown = false;
        m_rightIsDown = false;
    }
}
