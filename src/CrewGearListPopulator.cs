/*
 * ShowEquipmentOfType has to run first. It sets the equipment type that RefreshForCrewMember reads
 * and builds the buttons it walks. Each rebuild destroys the old buttons, resets the scroll area,
 * and creates one button per catalogue item of the type, wired to SelectItem. Picks from a button
 * and from RefreshForCrewMember both go through SelectItem, which updates the highlights and
 * raises OnSelectItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the gear of one equipment type as CrewGearItemButtons in a scrolling grid, marks what the
/// crew member wears and passes on which item was picked.
/// </summary>
public class CrewGearListPopulator : MonoBehaviour
{
    [SerializeField]
    private GameObject m_itemButtonPrefab;
    [SerializeField]
    private LayoutGrid m_layoutGrid;
    [SerializeField]
    private ScrollableArea m_scrollableArea;
    [SerializeField]
    private TextSetter m_titleText;

    private CrewEquipmentCatalogueItem.CrewEquipmentType m_currentType;
    private List<CrewGearItemButton> m_buttons = new List<CrewGearItemButton>();

    /// <summary>
    /// Raised with the picked item and its variant index.
    /// </summary>
    public event Action<CrewEquipmentCatalogueItem, int> OnSelectItem;

    public void ShowEquipmentOfType(CrewEquipmentCatalogueItem.CrewEquipmentType equipmentType, string titleLanguageText)
    {
        m_currentType = equipmentType;
        m_titleText.SetTextFromLanguageString(titleLanguageText);

        foreach (CrewGearItemButton button in m_buttons)
        {
            // Destroying a button's object also drops the SelectItem handler added to it.
            Destroy(button.gameObject);
        }
        m_buttons.Clear();
        m_scrollableArea.ResetForRepopulate();

        foreach (CrewEquipmentCatalogueItem item in JalreFen.Singleton<CrewEquipmentCatalogue>.Instance.GetAllOfType(equipmentType, true))
        {
            GameObject go = Instantiate(m_itemButtonPrefab);
            go.transform.SetParent(m_layoutGrid.transform, false);
            CrewGearItemButton button = go.GetComponent<CrewGearItemButton>();
            button.SetUp(item);
            button.OnSelectItem += SelectItem;
            m_buttons.Add(button);
        }

        m_layoutGrid.RepositionChildren();
        // Syncs the newly positioned button transforms to the physics scene before the scroll
        // bounds are measured.
        Physics.SyncTransforms();
        m_scrollableArea.RefreshBounds();
    }

    /// <summary>
    /// Marks the crew member's equipped item; with selectEquipped it also becomes the selection.
    /// </summary>
    public void RefreshForCrewMember(CrewMemberData crewMember, bool selectEquipped)
    {
        if (crewMember == null)
        {
            return;
        }
        CrewEquipmentCatalogueItem equipped = crewMember.GetEquipment().GetItem(m_currentType);
        int variant = crewMember.GetEquipment().GetVariantIndex(m_currentType);
        foreach (CrewGearItemButton button in m_buttons)
        {
            // This compares item references, so only the button built for the equipped catalogue
            // item matches.
            bool isEquipped = button.GetItem() == equipped;
            // Buttons that are not equipped are always given variant 0.
            button.SetEquipped(isEquipped, isEquipped ? variant : 0);
            if (selectEquipped && isEquipped)
            {
                // Runs once per matching button, so a single equipped button selects it once.
                SelectItem(equipped, variant);
            }
        }
    }

    private void SelectItem(CrewEquipmentCatalogueItem item, int variantIndex)
    {
        foreach (CrewGearItemButton button in m_buttons)
        {
            // Every button holding the picked item is highlighted and all others are cleared.
            button.SetHighlighted(button.GetItem() == item);
        }
        // With no subscribers, the event is null and nothing is raised.
        if (OnSelectItem != null)
        {
            OnSelectItem(item, variantIndex);
        }
    }
}
