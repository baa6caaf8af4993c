/*
 * One page entry in the how-to-play list. Setup ties it to a section, its category and page
 * indices, and the owning HowToPlayPage, and labels it with the section title. Clicks call back
 * into ShowPage.
 */
using UnityEngine;

public class HowToPlaySectionButton : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField]
    TwoStateButtonScrollableArea m_button;
#pragma warning restore 0649

    int m_pageIndex;
    int m_categoryIndex;

    HowToPlayPage m_page;
    HowToPlayInfoSection m_section;

    public HowToPlayInfoSection GetSection()
    {
        return m_section;
    }

    public void Setup(HowToPlayInfoSection forSection, HowToPlayPage page, int categoryIndex, int pageIndex, ScrollableArea ca)
    {
        m_page = page;
        m_section = forSection;
        m_pageIndex = pageIndex;
        m_categoryIndex = categoryIndex;

        m_button.OnClick += OnClick;

        m_button.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_section.m_titleText).GetProcessed());
        m_button.SetScrollArea(ca);
    }

    void OnClick()
    {
        // Passes false, so the list does not scroll when the entry is clicked.
        m_page.ShowPage(m_categoryIndex, m_pageIndex, false);
    }

    /// <summary>
    /// Highlights only the matching entry and returns whether it matched. ShowPage uses that to
    /// decide which button to scroll to.
    /// </summary>
    public bool NotifyNewSelection (HowToPlayInfoSection newSection)
    {
        m_button.SetHighlighted(newSection == m_section);
        return newSection == m_section;
    }

    public UISelectable GetSelectable()
    {
        return m_button;
    }
}
