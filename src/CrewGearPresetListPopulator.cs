/*
 * Builds one button per catalogue preset when the object wakes, then tracks which preset is
 * picked. Every selection path goes through SelectItem, which stores the preset, moves the
 * highlight to its button and raises OnSelectItem. A button click selects its own preset, and
 * RefreshForCrewMember can select a preset the crew member already fully wears. The dictionary
 * maps each button back to its preset for highlighting and for that wearing search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists every gear preset as a button; the picked one is highlighted and passed on.
/// </summary>
public class CrewGearPresetListPopulator : MonoBehaviour
{
    [SerializeField]
    private GameObject m_presetButtonPrefab;
    [SerializeField]
    private LayoutGrid m_layoutGrid;
    [SerializeField]
    private ScrollableArea m_scrollableArea;

    private Dictionary<TwoStateButton, CrewEquipmentCataloguePreset> m_buttons = new Dictionary<TwoStateButton, CrewEquipmentCataloguePreset>();
    private CrewEquipmentCataloguePreset m_currentlySelected;

    public event Action<CrewEquipmentCataloguePreset> OnSelectItem;

    private void Awake()
    {
        foreach (CrewEquipmentCataloguePreset preset in JalreFen.Singleton<CrewEquipmentCatalogue>.Instance.GetAllPresets())
        {
            GameObject go = Instantiate(m_presetButtonPrefab);
            go.transform.SetParent(m_layoutGrid.transform, false);
            TwoStateButton button = go.GetComponent<TwoStateButton>();
            button.SetText(preset.GetNameTitle());
            // Each click handler captures its own preset, so a button always selects the preset it
            // was created for.
            CrewEquipmentCataloguePreset thisPreset = preset;
            button.OnClick += () => { SelectItem(thisPreset); };
            m_buttons[button] = preset;
        }
        m_layoutGrid.RepositionChildren();
        // The grid moves the buttons first, and the moves are pushed to physics before the
        // scrollable area recalculates its bounds, so this order must stay.
        Physics.SyncTransforms();
        m_scrollableArea.RefreshBounds();
    }

    public CrewEquipmentCataloguePreset GetCurrentlySelectedItem()
    {
        return m_currentlySelected;
    }

    /// <summary>
    /// With selectEquipped, the first preset the crew member fully wears becomes the selection.
    /// </summary>
    public void RefreshForCrewMember(CrewMemberData crewMember, bool selectEquipped)
    {
        // In these cases the current selection is kept and no event is raised.
        if (crewMember == null || !selectEquipped)
        {
            return;
        }
        // If no preset is fully worn, nothing changes.
        foreach (CrewEquipmentCataloguePreset preset in m_buttons.Values)
        {
            if (IsWearing(crewMember, preset))
            {
                SelectItem(preset);
                return;
            }
        }
    }

    private bool IsWearing(CrewMemberData crewMember, CrewEquipmentCataloguePreset preset)
    {
        // A preset with no items counts as fully worn.
        foreach (CrewEquipmentCataloguePreset.PresetItemVariantPair pair in preset.GetAllPresetItems())
        {
            if (crewMember.GetEquipment().GetItem(pair.m_item.GetCrewEquipmentType()) != pair.m_item)
            {
                return false;
            }
        }
        return true;
    }

    private void SelectItem(CrewEquipmentCataloguePreset preset)
    {
        m_currentlySelected = preset;
        foreach (KeyValuePair<TwoStateButton, CrewEquipmentCataloguePreset> kvp in m_buttons)
        {
            kvp.Key.SetHighlighted(kvp.Value == preset);
        }
        // Picking the preset that is already selected still raises the event.
        if (OnSelectItem != null)
        {
            OnSelectItem(preset);
        }
    }
}
