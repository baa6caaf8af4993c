/*
 * Shows one ship upgrade catalogue item as a clickable button: SetUp stores the item, gives the
 * icon its own material and fills in the icon and localized title, and Refresh repeats that fill
 * for the stored item. Clicks are wired once in Awake and report the stored item through
 * OnSelectItem, while SetEquipped and SetHighlighted only switch the visual state.
 */
using System;
using JalreFen;
using UnityEngine;

public class ShipUpgradeItemButton : MonoBehaviour
{
    [SerializeField]
    private Renderer m_itemIcon;

    [SerializeField]
    private UISelectable m_button;

    [SerializeField]
    private GameObject m_equippedHierarchy;

    [SerializeField]
    private GameObject m_notEquippedHierarchy;

    [SerializeField]
    private TwoStateButton m_highlightButton;

    [SerializeField]
    private TextSetter m_tmpText;

    private ShipUpgradeEquippableCatalogueItem m_currentItem;

    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event Action<ShipUpgradeEquippableCatalogueItem> OnSelectItem = delegate
    {
    };

    private void Awake()
    {
        // Reads m_currentItem when the click happens, so a click before SetUp reports null.
        m_button.OnClick += delegate
        {
            OnSelectItem(m_currentItem);
        };
    }

    public void SetUp(ShipUpgradeEquippableCatalogueItem item)
    {
        m_highlightButton.HoverOff();
        m_currentItem = item;

        // Copies the material so the texture set below changes only this icon and not other
        // renderers that share the material.
        Material material = Instantiate(m_itemIcon.material);
        m_itemIcon.sharedMaterial = material;

        m_itemIcon.sharedMaterial.mainTexture = item.GetIcon();
        // The mark index goes into m_markNumber first, so the next line can put its processed form
        // into the title text.
        m_markNumber.SetValue(item.GetMarkIndex());
        m_tmpText.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(item.GetNamedTextTitle()).GetProcessed(m_markNumber.GetProcessed()));
    }

    /// <summary>
    /// Needs SetUp to have run first, since it relies on the stored item and the copied material.
    /// </summary>
    public void Refresh()
    {
        m_itemIcon.sharedMaterial.mainTexture = m_currentItem.GetIcon();
        m_markNumber.SetValue(m_currentItem.GetMarkIndex());
        m_tmpText.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_currentItem.GetNamedTextTitle()).GetProcessed(m_markNumber.GetProcessed()));
    }

    public ShipUpgradeEquippableCatalogueItem GetItem()
    {
        return m_currentItem;
    }

    public void SetEquipped(bool equipped)
    {
        m_equippedHierarchy.SetActive(equipped);
        m_notEquippedHierarchy.SetActive(!equipped);
    }

    public void SetHighlighted(bool highlight)
    {
        m_highlightButton.SetHighlighted(highlight);
    }

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_markNumber = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
}
