/*
 * Builds the how-to-play screen from a HowToPlayAllPages asset. One scroll area lists optional
 * category headers and a button per page, and a second shows the selected page's items. Refresh
 * clears and rebuilds the button list, then shows the start page. ShowPage highlights the matching
 * button, can scroll the list to it, and rebuilds the item list only when the page changes.
 * SetStartPage only takes effect on the next Refresh, which Start runs. GoToPage shows a page at
 * once and moves controller hover onto its button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class HowToPlayPage : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField]
    GameObject m_categoryGroupTitlePrefab;
    [SerializeField]
    GameObject m_categoryTitlePrefab;
    [SerializeField]
    LayoutGrid m_categoryScrollArea;
    [SerializeField]
    ScrollableArea m_scrollableAreaCategory;
    [SerializeField]
    GameObject m_sectionItemImage;
    [SerializeField]
    GameObject m_sectionItemTitle;
    [SerializeField]
    GameObject m_sectionItemParagraph;
    [SerializeField]
    GameObject m_sectionItemBulletPoint;
    [SerializeField]
    GameObject m_sectionItemIconPoint;
    [SerializeField]
    GameObject m_sectionItemLink;
    [SerializeField]
    LayoutGrid m_sectionItemLayoutGrid;
    [SerializeField]
    ScrollableArea m_scrollableAreaSectionItems;

    [SerializeField]
    HowToPlayAllPages m_allPages;

    [SerializeField]
    private TextSetter m_titleText;

    [SerializeField]
    UIInteractionFilterStandardControllerDualFilter m_dualFilter;

#pragma warning restore 0649

    /// <summary>
    /// One button per page, in the same order they were created during Refresh.
    /// </summary>
    List<HowToPlaySectionButton> m_allButtons = new List<HowToPlaySectionButton>();

    List<GameObject> m_currentlyCreatedPageItems = new List<GameObject>();
    /// <summary>
    /// Maps each button to its flat index across all categories. ShowPage uses it to work out the
    /// list scroll position.
    /// </summary>
    Dictionary<HowToPlaySectionButton, int> m_allButtonRefs = new Dictionary<HowToPlaySectionButton, int>();

    int m_startCategory = 0;
    int m_startPage = 0;

    /// <summary>
    /// Stops nested Refresh calls while a rebuild, including its ShowPage call, is under way.
    /// </summary>
    bool m_isRefreshing = false;
    
    void Start()
    {
        Refresh();
    }

    int m_currentCategory;
    int m_currentPage;
    /// <summary>
    /// Total page count across all categories, recounted on each Refresh.
    /// </summary>
    int m_totalNum;

    public int GetCurrentCategory()
    {
        return m_currentCategory;
    }
    public int GetCurrentPage()
    {
        return m_currentPage;
    }

    public int GetNumberOfCategories()
    {
        return m_allPages.m_allCategories.Length;
    }
    public int GetPagesInCategory(int category)
    {
        return m_allPages.m_allCategories[category].m_allPages.Length;
    }

    /// <summary>
    /// Destroys the page items, then every child of the category list. This sweep also removes
    /// header rows, which no list tracks.
    /// </summary>
    public void Clear()
    {
        foreach (GameObject go in m_currentlyCreatedPageItems)
        {
            DestroyImmediate(go);
        }
        m_currentlyCreatedPageItems.Clear();
        // Forgetting the shown page makes the next ShowPage rebuild the items even for the same
        // page.
        m_currentlyShowingPage = null;
        m_allButtonRefs.Clear();
        m_allButtons.Clear();

        // Walks backwards because DestroyImmediate removes children at once, which would shift
        // forward indices.
        for (int i = m_categoryScrollArea.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(m_categoryScrollArea.transform.GetChild(i).gameObject);
        }
    }

    public void Refresh()
    {
        if (!m_isRefreshing)
        {
            m_isRefreshing = true;

            Clear();

            int currentCat = 0;
            m_totalNum = 0;
            foreach (var cat in m_allPages.m_allCategories)
            {
                // A header row is only made for categories that ask for one. It is not counted in
                // m_totalNum, so it does not affect scroll positions.
                if (cat.m_hasHeader)
                {
                    GameObject groupTitle = Instantiate(m_categoryGroupTitlePrefab);
                    groupTitle.transform.parent = m_categoryScrollArea.transform;
                    groupTitle.transform.localPosition = Vector3.zero;

                    groupTitle.GetComponentInChildren<TextSetter>().SetTextFromLanguageString(cat.m_categoryName);


                }
                int currentSection = 0;
                foreach (var page in cat.m_allPages)
                {
                    GameObject catTitle = Instantiate(m_categoryTitlePrefab);
                    catTitle.transform.parent = m_categoryScrollArea.transform;
                    catTitle.transform.localPosition = Vector3.zero;

                    var buttonCS = catTitle.GetComponent<HowToPlaySectionButton>();
                    buttonCS.Setup(page, this, currentCat, currentSection,m_scrollableAreaCategory);
                    m_allButtons.Add(buttonCS);
                    // For example, with categories of 3 and 2 pages, the second category's first
                    // page gets index 3.
                    this.m_allButtonRefs[buttonCS] = m_totalNum;

                    currentSection++;
                    m_totalNum++;
                }
                currentCat++;
            }
            m_categoryScrollArea.RepositionChildren();
            // Pushes the new transform positions to physics before the scroll bounds are
            // recomputed from the laid-out list.
            Physics.SyncTransforms();
            m_scrollableAreaCategory.RefreshBounds();


            ShowPage(m_startCategory, m_startPage, true);
            m_isRefreshing = false;
        }
    }

    /// <summary>
    /// Every page is checked and the last match wins. With no match, the previous start category
    /// and page stay unchanged.
    /// </summary>
    public void SetStartPage(string pageRef)
    {
        int currentCategory = 0;
        foreach (var cat in m_allPages.m_allCategories)
        {
            int currentSection = 0;
            foreach (var page in cat.m_allPages)
            {
                if(page.m_jumpToReference == pageRef)
                {
                    m_startCategory = currentCategory;
                    m_startPage = currentSection;
                }
                currentSection++;

            }
            currentCategory++;
        }

    }

    /// <summary>
    /// Returns the first page whose jump reference matches, or null when none does.
    /// </summary>
    public HowToPlayInfoSection GetPage(string pageRef)
    {
        foreach (var cat in m_allPages.m_allCategories)
        {
            foreach (var page in cat.m_allPages)
            {
                if (page.m_jumpToReference == pageRef)
                {
                    return page;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Does not stop at the first match, so each matching page is shown in turn. With no match,
    /// nothing changes.
    /// </summary>
    public void GoToPage(string pageRef)
    {

        int currentCategory = 0;
        foreach (var cat in m_allPages.m_allCategories)
        {
            int currentSection = 0;
            foreach (var page in cat.m_allPages)
            {
                if (page.m_jumpToReference == pageRef)
                {
                    ShowPage(currentCategory, currentSection, true);

                    foreach(var b in m_allButtons)
                    {
                        if(b.GetSection() == page)
                        {
                            // Moves controller hover onto the button for the shown page.
                            m_dualFilter.ResetToHovered(b.GetSelectable());
                        }
                    }
                }
                currentSection++;

            }
            currentCategory++;
        }

    }

    /// <summary>
    /// The page whose items are currently built. Compared by reference so that re-selecting the
    /// same page skips the rebuild.
    /// </summary>
    HowToPlayInfoSection m_currentlyShowingPage;
    public void ShowPage(int category, int page, bool jumpScroller)
    {
        m_currentCategory = category;
        m_currentPage = page;
        // Indices are used as given. A category or page index outside the asset's arrays throws
        // here.
        HowToPlayInfoSection s = m_allPages.m_allCategories[category].m_allPages[page];

        foreach(var button in m_allButtons)
        {
            if(button.NotifyNewSelection(s))
            {
                if (jumpScroller)
                {
                    // The button's flat index is mapped onto 0..1 across all pages. For example,
                    // with 5 pages and index 3 this gives 3/4 = 0.75.
                    float jumpT = Mathf.Clamp01((float)m_allButtonRefs[button] / (float)(m_totalNum - 1));
                    m_scrollableAreaCategory.SetScrollByT(jumpT);
                }
            }
        }

        if(s != m_currentlyShowingPage)
        {
            m_currentlyShowingPage = s;

            foreach (var item in m_currentlyCreatedPageItems)
            {
                DestroyImmediate(item);
            }
            m_currentlyCreatedPageItems.Clear();

            // Header categories title the page by combining the category name and the page title
            // through a named formatting text.
            if (m_allPages.m_allCategories[category].m_hasHeader)
            {
                var title2 = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("util_formatting_x:_y").GetProcessed(
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_allPages.m_allCategories[category].m_categoryName).GetProcessed(),
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(s.m_titleText).GetProcessed()
                    );

                m_titleText.SetText(title2);
            }
            else
            {
                m_titleText.SetTextFromLanguageString(s.m_titleText);
            }

            

            foreach (var itemData in s.m_allItems)
            {
                GameObject toCreate = null;
                // An item type not listed here leaves toCreate null, and that item is skipped.
                switch (itemData.m_itemType)
                {
                    case HowToPlayInfoSection.ItemType.BulletPoint:
                        toCreate = m_sectionItemBulletPoint;
                        break;
                    case HowToPlayInfoSection.ItemType.Image:
                        toCreate = m_sectionItemImage;
                        break;
                    case HowToPlayInfoSection.ItemType.Paragraph:
                        toCreate = m_sectionItemParagraph;
                        break;
                    case HowToPlayInfoSection.ItemType.Title:
                        toCreate = m_sectionItemTitle;
                        break;
                    case HowToPlayInfoSection.ItemType.IconPoint:
                        toCreate = m_sectionItemIconPoint;
                        break;
                    case HowToPlayInfoSection.ItemType.LinkButton:
                        toCreate = m_sectionItemLink;
                        break;
                }

                if(toCreate != null)
                {
                    var newItem = Instantiate(toCreate);
                    newItem.transform.parent = m_sectionItemLayoutGrid.transform;
                    newItem.transform.localPosition = Vector3.zero;

                    var newItemCS = newItem.GetComponent<HowToPlayItemDisplay>();
                    newItemCS.SetUp(itemData, this);

                    m_currentlyCreatedPageItems.Add(newItem);
                }


            }

            // StartCoroutine runs the body up to its first yield right away, so sizing and layout
            // happen during this call.
            StartCoroutine(RefreshScroll(s));
        }
        
    }

    
    public IEnumerator RefreshScroll(HowToPlayInfoSection pageToShow)
    {
        // Lays out only if this page is still the one shown, so a stale request does nothing.
        if (m_currentlyShowingPage == pageToShow) //still on screen
        {
            foreach(var newItem in m_currentlyCreatedPageItems)
            {
                newItem.GetComponent<HowToPlayItemDisplay>().UpdateSize();
            }
            m_sectionItemLayoutGrid.RepositionChildren();
            m_scrollableAreaSectionItems.RefreshBounds();
            // Each newly built page starts with its item list scrolled to t = 0.
            m_scrollableAreaSectionItems.SetScrollByT(0f);
        }
        yield return null;
    }
}
