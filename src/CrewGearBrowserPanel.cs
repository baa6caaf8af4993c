/*
 * Coordinates the crew gear screen: category buttons choose an equipment type, the item list and
 * the preset list report what the player picked, and two details views show either one item or a
 * preset, each with equip buttons. Selecting an item clears the current preset, and selecting a
 * non-null preset clears the current item, so the equip handlers act on whichever selection is
 * current. Equipping refunds the replaced item to stock. It then takes one of the new item from
 * stock, or charges its price in credits, and writes the item into the crew equipment. After that
 * it refreshes the gear strip, both lists, the details view and the category icons. When the gear
 * screen controller reports a crew member change, the current selection is replayed against the
 * new member.
 */
using UnityEngine;
using System;
using WingroveAudio;
using JalreFen;

/// <summary>
/// Top-level class for the crew gear panel. Acts as a back-bone between the category button, 
/// the item browser and the item details views 
/// </summary>
public class CrewGearBrowserPanel : MonoBehaviour
{
    /// <summary>
    /// Each button's selection event is wired to SelectGearType in Awake, and OnEnable
    /// force-selects index 0, so this array needs at least one entry.
    /// </summary>
    [SerializeField] CrewGearCategorySelectButton[] m_categories;
    [SerializeField] CrewGearListPopulator m_listPopulator;
    [SerializeField] CrewGearPresetListPopulator m_listPopulatorPresets;
    [SerializeField] CrewGearItemDetailsDisplay m_itemDetailsDisplay;
    [SerializeField] CrewGearScreenController m_gearScreenController;

    [SerializeField] CrewGearPresetDetailsDisplay m_presetDetailsDisplay;

    /// <summary>
    /// Variant of m_currentItem; it is handed to SetItem and to the details view, and only has
    /// meaning while m_currentItem is set.
    /// </summary>
    private int m_currentVariantIndex;
    /// <summary>
    /// OnItemIsSelected nulls m_currentPreset, and OnPresetIsSelected with a non-null preset nulls
    /// m_currentItem, so at most one of these two fields is set.
    /// </summary>
    private CrewEquipmentCatalogueItem m_currentItem;
    private CrewEquipmentCataloguePreset m_currentPreset;

    private void Awake()
    {
        // Handle which category the details are referring to
        foreach (var category in m_categories)
        {
            category.OnSelectGearType += SelectGearType;
        }

        // Handle when the crew member wants to change their item
        m_listPopulator.OnSelectItem += OnItemIsSelected;
        m_listPopulatorPresets.OnSelectItem += OnPresetIsSelected;

        // If the preset list is already active with a selection when Awake runs, the preset
        // details view is filled at once instead of waiting for the list's next selection event.
        if (m_listPopulatorPresets.gameObject.activeInHierarchy && m_listPopulatorPresets.GetCurrentlySelectedItem() != null)
        {
            OnPresetIsSelected(m_listPopulatorPresets.GetCurrentlySelectedItem());
        }

        // OnEquip and OnEquipAll dereference m_currentItem, so these buttons assume an item has
        // been selected before they are pressed.
        m_itemDetailsDisplay.OnEquipPressed += OnEquip;
        m_itemDetailsDisplay.OnEquipAllPressed += OnEquipAll;

        // OnEquipPreset and OnEquipPresetAll iterate m_currentPreset's items, so these buttons
        // assume a preset is current.
        m_presetDetailsDisplay.OnEquipPressed += OnEquipPreset;
        m_presetDetailsDisplay.OnEquipAllPressed += OnEquipPresetAll;

        // Handle events from the gear screen
        m_gearScreenController.OnCrewMemberChange += () =>
                {
                    // Passes false for selectEquipped. The equip handlers pass true to the item
                    // list.
                    RefreshCurrent(false);
                };

        // The panel starts in preset view; the item details view is shown only after an item is
        // selected.
        m_itemDetailsDisplay.gameObject.SetActive(false);

        m_presetDetailsDisplay.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs every time the panel is enabled, so reopening it always returns to the first category,
    /// which through SelectGearType also hides the item details.
    /// </summary>
    void OnEnable()
    {
        // Ensure at least one selection
        m_categories[0].ForceSelect();
    }

    /// <summary>
    /// Handle telling the game to refresh based on a change in crew member
    /// </summary>
    private void RefreshCurrent(bool selectEquipped)
    {
        // With no crew member selected, nothing is refreshed.
        if (m_gearScreenController.GetCrewMemberData() != null)
        {
            // Replaying a preset nulls m_currentItem, so when a preset is current the item branch
            // below is skipped.
            if (m_currentPreset != null)
            {
                this.OnPresetIsSelected(m_currentPreset);
            }

            if (m_currentItem != null)
            {
                this.OnItemIsSelected(m_currentItem, m_currentVariantIndex);
            }

            // Lists that are inactive in the hierarchy are not refreshed here.
            if (m_listPopulator.gameObject.activeInHierarchy)
            {
                m_listPopulator.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), selectEquipped);
            }

            if (m_listPopulatorPresets.gameObject.activeInHierarchy)
            {
                m_listPopulatorPresets.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), selectEquipped);
            }


            // Change icons where relevant
            foreach (var category in m_categories)
            {
                category.RefreshIcon(m_gearScreenController.GetCrewMemberData());
            }
        }
    }

    /// <summary>
    /// Type of gear being selected
    /// </summary>
    private void SelectGearType(CrewEquipmentCatalogueItem.CrewEquipmentType equipmentType, string titleLanguageText)
    {
        // Clears this category's flag in the campaign data; CrewGearCategorySelectButton.Update
        // reads IsCrewGearCategoryUnlocked with the same int to drive its alert marker.
        SaveTypeAccess.Instance.GetCampaignData().GetData().ClearCrewGearCategory((int)equipmentType);

        // Switching category always returns to the preset view, but m_currentItem is kept, so
        // RefreshCurrent can still reopen it.
        m_itemDetailsDisplay.gameObject.SetActive(false);

        m_presetDetailsDisplay.gameObject.SetActive(true);

        // The list is first filtered to the type, then refreshed for the current crew member with
        // selectEquipped true.
        m_listPopulator.ShowEquipmentOfType(equipmentType, titleLanguageText);
        m_listPopulator.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), true);

        // Set any highlights
        foreach (var category in m_categories) {
            // Only the button whose type matches is highlighted and marked as default; every other
            // button is cleared.
            category.SetHighlighted(category.GetSelectionType() == equipmentType);
        }
    }

    /// <summary>
    /// Item of gear being selected
    /// </summary>
    private void OnItemIsSelected(CrewEquipmentCatalogueItem item, int variantIndex)
    {
        m_currentPreset = null;

        m_currentItem = item;
        m_currentVariantIndex = variantIndex;
        m_itemDetailsDisplay.gameObject.SetActive(true);
        // The details view compares the item with what the current crew member has in that slot.
        m_itemDetailsDisplay.SetUpWithItem(item, variantIndex, m_gearScreenController.GetCrewMemberData());
    }

    private void OnPresetIsSelected(CrewEquipmentCataloguePreset preset)
    {
        // A null preset only clears the preset view; both current selections and the visible views
        // stay as they were.
        if (preset != null)
        {
            m_currentPreset = preset;
            m_currentItem = null;
            m_itemDetailsDisplay.gameObject.SetActive(false);

            m_presetDetailsDisplay.gameObject.SetActive(true);
            m_presetDetailsDisplay.SetUpWithItem(preset, m_gearScreenController.GetCrewMemberData());
        } else
        {
            m_presetDetailsDisplay.ClearPresetView(m_gearScreenController.GetCrewMemberData());
        }
    }

    private void OnEquipPreset()
    {
        // Set when any slot changes. The effects and refreshes below run only in that case, so a
        // preset the crew member already wears in full does nothing.
        bool modifiedCrew = false;

        // Refund anything replaced
        // Buy things that are new
        foreach (var preset in m_currentPreset.GetAllPresetItems())
        {
            // Slots are compared by item reference only, so a slot that already holds the preset's
            // item is skipped at no cost, even if its variant differs.
            var currentItem = m_gearScreenController.GetCrewMemberData().GetEquipment().GetItem(preset.m_item.GetCrewEquipmentType());
            if (currentItem != preset.m_item)
            {
                if (currentItem != null)
                {
                    // Give back the price
                    SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyStock(currentItem, 1);
                }

                // Stock is read fresh for each slot. With stock 2, one is taken and no credits are
                // spent; with stock 0, credits drop by the item's price.
                if (SaveTypeAccess.Instance.GetCampaignData().GetData().GetNumberInStock(preset.m_item) > 0)
                {
                    SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyStock(preset.m_item, -1);
                } else
                {
                    SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyCredits(-preset.m_item.GetPrice());
                }

                m_gearScreenController.GetCrewMemberData().GetEquipment().SetItem(preset.m_item, preset.m_variantIndex);

                modifiedCrew = true;
            }
        }

        if (modifiedCrew)
        {
            // The purchase flash plays on the avatar linked to the selected crew member.
            var item = BattleStationCrewSpawner.Instance.GetCrewLinkFor(m_gearScreenController.GetCrewMemberData());

            // Show purchase effect
            item.m_spawnedAvatar.GetCharacterGraphics().GetPreviewFlashes().
                Purchase(m_currentPreset);

            // Refresh bottom
            m_gearScreenController.RefreshCrewGear();

            m_presetDetailsDisplay.SetUpWithItem(m_currentPreset, m_gearScreenController.GetCrewMemberData());

            WingroveRoot.Instance.PostEvent("EQUIP_CREW_GEAR");

            ControllerRumble.Instance.GetRumbleMixerStamp().Kick();

            m_listPopulator.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), true);

            m_listPopulatorPresets.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), true);

            foreach(var categoryButton in this.m_categories)
            {
                categoryButton.RefreshIcon(m_gearScreenController.GetCrewMemberData());
            }
        }
    }

    // Check all crew members that could also buy. Purchase all for you, if you can and remove all for others.
    // Show a special effect when you have bought something for other crew members too. 
    private void OnEquipPresetAll()
    {
        bool modifiedCrew = false;

        // All crew in the campaign data are processed, not just the selected member.
        var crewMembers = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew();

        // Refund anything replaced
        // Buy things that are new
        foreach (var preset in m_currentPreset.GetAllPresetItems())
        {
            // Stock is read once per preset item and then decremented locally as each crew member
            // is served. For example, with stock 1 and three crew lacking the item, the first
            // takes it from stock and the other two are each charged the price.
            int numberInStock = SaveTypeAccess.Instance.GetCampaignData().GetData().GetNumberInStock(preset.m_item);

            foreach (var crew in crewMembers)
            { 
                var currentItem = crew.GetEquipment().GetItem(preset.m_item.GetCrewEquipmentType());
                if (currentItem != preset.m_item)
                {
                    if (currentItem != null)
                    {
                        // Give back the price
                        SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyStock(currentItem, 1);
                    }

                    if (numberInStock > 0)
                    {
                        SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyStock(preset.m_item, -1);
                        numberInStock--; // decrement the number that we believe are left
                    }
                    else
                    {
                        SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyCredits(-preset.m_item.GetPrice());
                    }

                    crew.GetEquipment().SetItem(preset.m_item, preset.m_variantIndex);

                    modifiedCrew = true;
                }
            }
        }

        if (modifiedCrew)
        {
            // Several crew may have changed, but only the selected member's avatar plays the
            // flash.
            var item = BattleStationCrewSpawner.Instance.GetCrewLinkFor(m_gearScreenController.GetCrewMemberData());

            // Show purchase effect
            item.m_spawnedAvatar.GetCharacterGraphics().GetPreviewFlashes().
                Purchase(m_currentPreset);

            // Refresh bottom
            m_gearScreenController.RefreshAllCrewGear();

            // RefreshAllCrewGear is used above because other crew members' gear may have changed
            // as well.
            m_presetDetailsDisplay.SetUpWithItem(m_currentPreset, m_gearScreenController.GetCrewMemberData());

            WingroveRoot.Instance.PostEvent("EQUIP_CREW_GEAR");

            ControllerRumble.Instance.GetRumbleMixerStamp().Kick();

            m_listPopulator.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), true);

            m_listPopulatorPresets.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), true);

            foreach (var categoryButton in this.m_categories)
            {
                categoryButton.RefreshIcon(m_gearScreenController.GetCrewMemberData());
            }
        }
    }

    /// <summary>
    /// Choice to equip
    /// </summary>
    private void OnEquip()
    {
        // Stock and credits change only when the slot holds a different item. SetItem and the
        // refreshes below run on every press, so re-equipping the same item with another variant
        // just switches the variant for free.
        var equippedItem = m_gearScreenController.GetCrewMemberData().GetEquipment().GetItem(m_currentItem.GetCrewEquipmentType());
        if (equippedItem != m_currentItem)
        {
            if (equippedItem != null)
            {
                // Give back the price
                SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyStock(equippedItem, 1);
            }

            if (SaveTypeAccess.Instance.GetCampaignData().GetData().GetNumberInStock(m_currentItem) > 0)
            {
                SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyStock(m_currentItem, -1);
            }
            else
            {
                SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyCredits(-m_currentItem.GetPrice());
            }
        }
        // Also stores m_currentVariantIndex, which is how a variant-only change takes effect.
        m_gearScreenController.GetCrewMemberData().GetEquipment().SetItem(m_currentItem, m_currentVariantIndex);

        // Sets view up again to display changes
        m_itemDetailsDisplay.SetUpWithItem(m_currentItem, m_currentVariantIndex, m_gearScreenController.GetCrewMemberData());

        // Refrewsh bottom
        m_gearScreenController.RefreshCrewGear();

        // Boots post their own audio event; every other type posts the generic one.
        if (m_currentItem.GetCrewEquipmentType() == CrewEquipmentCatalogueItem.CrewEquipmentType.Boots)
        {
            WingroveRoot.Instance.PostEvent("EQUIP_CREW_GEAR_BOOTS");
        } else
        {
            WingroveRoot.Instance.PostEvent("EQUIP_CREW_GEAR");
        }

        ControllerRumble.Instance.GetRumbleMixerStamp().Kick();

        {
            // Show preview 
            var newLink = BattleStationCrewSpawner.Instance.GetCrewLinkFor(m_gearScreenController.GetCrewMemberData());
            newLink.m_spawnedAvatar.GetCharacterGraphics().GetPreviewFlashes().
                Purchase(m_currentItem);
        } 

        m_listPopulator.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), true);
        // The preset list is refreshed with selectEquipped false, unlike the item list.
        m_listPopulatorPresets.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), false);

        // Change icons where relevant
        foreach (var category in m_categories)
        {
            category.RefreshIcon(m_gearScreenController.GetCrewMemberData());
        }
    }

    /// <summary>
    /// Equip this gear for all crew members
    /// </summary>
    private void OnEquipAll()
    {
        var crewMembers = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew();
        // Stock is read once and decremented locally. For example, with stock 2 and four crew
        // where one already has the item, two are served from stock and one is charged the price.
        int numberInStock = SaveTypeAccess.Instance.GetCampaignData().GetData().GetNumberInStock(m_currentItem);

        // Only necessary to buy for crew members that don't already have the item
        foreach (var crew in crewMembers)
        {
            var crewItem = crew.GetEquipment().GetItem(m_currentItem.GetCrewEquipmentType());
            // Crew who already hold this item are not charged.
            if (crewItem != m_currentItem)
            {
                // Refund the replaced item
                if (crewItem != null)
                {
                    // Give back the price
                    SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyStock(crewItem, 1);
                }

                // Buy a new one
                if (numberInStock > 0)
                {
                    SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyStock(m_currentItem, -1);
                    numberInStock--;
                }
                else
                {
                    SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyCredits(-m_currentItem.GetPrice());
                }
            }

            // Runs for every crew member, including those who already held the item, so the chosen
            // variant is applied across the whole crew.
            crew.GetEquipment().SetItem(m_currentItem, m_currentVariantIndex);
        }

        if (m_currentItem.GetCrewEquipmentType() == CrewEquipmentCatalogueItem.CrewEquipmentType.Boots)
        {
            WingroveRoot.Instance.PostEvent("EQUIP_CREW_GEAR_BOOTS");
        }
        else
        {
            WingroveRoot.Instance.PostEvent("EQUIP_CREW_GEAR");
        }

        ControllerRumble.Instance.GetRumbleMixerStamp().Kick();

        {
            // Show preview of currently selected character
            var newLink = BattleStationCrewSpawner.Instance.GetCrewLinkFor(m_gearScreenController.GetCrewMemberData());
            newLink.m_spawnedAvatar.GetCharacterGraphics().GetPreviewFlashes().
                Purchase(m_currentItem);
        }

        // Sets view up again to display changes
        m_itemDetailsDisplay.SetUpWithItem(m_currentItem, m_currentVariantIndex, m_gearScreenController.GetCrewMemberData());

        // Refrewsh bottom
        m_gearScreenController.RefreshAllCrewGear();

        // The item list reselects the equipped entry; the preset list does not.
        m_listPopulator.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), true);
        m_listPopulatorPresets.RefreshForCrewMember(m_gearScreenController.GetCrewMemberData(), false);

        // Change icons where relevant
        foreach (var category in m_categories)
        {
            category.RefreshIcon(m_gearScreenController.GetCrewMemberData());
        }
    }
}
