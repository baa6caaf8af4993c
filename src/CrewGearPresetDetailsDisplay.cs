using System;
using UnityEngine;

/// <summary>
/// Shows a gear preset's name, description and icon with buttons to equip it for the selected crew
/// member or for the whole crew, and previews it on the crew info panel's stats and the avatar.
/// </summary>
public class CrewGearPresetDetailsDisplay : MonoBehaviour
{
    [SerializeField] TextSetter m_titleTextSetter;
    [SerializeField] TextSetter m_descriptionTextSetter;
    [SerializeField] Renderer m_iconRenderer;

    [SerializeField] UISelectable m_equipButton;
    [SerializeField] UISelectable m_equipAllButton;

    [SerializeField] GameObject m_alreadyEquippedHierarchy;
    [SerializeField] GameObject m_notAlreadyEquippedHierarchy;

    [SerializeField] BattleStationCrewInfoPanel m_crewInfoPanel;

    public event Action OnEquipPressed;
    public event Action OnEquipAllPressed;

    private void Start()
    {
        m_equipButton.OnClick += () =>
        {
            if (OnEquipPressed != null)
            {
                OnEquipPressed();
            }
        };
        m_equipAllButton.OnClick += () =>
        {
            if (OnEquipAllPressed != null)
            {
                OnEquipAllPressed();
            }
        };
    }

    public void SetUpWithItem(CrewEquipmentCataloguePreset preset, CrewMemberData crewMember)
    {
        m_titleTextSetter.SetText(preset.GetNameTitle());
        m_descriptionTextSetter.SetText(preset.GetDescription());
        m_iconRenderer.enabled = true;
        m_iconRenderer.material.mainTexture = preset.GetIcon();

        // What equipping costs, as the browser panel charges it: an item not worn is taken from
        // stock while there is some, and paid for otherwise.
        int credits = SaveTypeAccess.Instance.GetCampaignData().GetData().GetCredits();
        int costForThem = 0;
        int costForAll = 0;
        bool wearing = true;
        foreach (CrewEquipmentCataloguePreset.PresetItemVariantPair pair in preset.GetAllPresetItems())
        {
            int numberInStock = SaveTypeAccess.Instance.GetCampaignData().GetData().GetNumberInStock(pair.m_item);
            if (crewMember.GetEquipment().GetItem(pair.m_item.GetCrewEquipmentType()) != pair.m_item)
            {
                wearing = false;
                if (numberInStock <= 0)
                {
                    costForThem += pair.m_item.GetPrice();
                }
            }

            int numberNeeded = 0;
            foreach (CrewMemberData crew in SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew())
            {
                if (crew.GetEquipment().GetItem(pair.m_item.GetCrewEquipmentType()) != pair.m_item)
                {
                    numberNeeded++;
                }
            }
            costForAll += pair.m_item.GetPrice() * Mathf.Max(numberNeeded - numberInStock, 0);
        }

        m_alreadyEquippedHierarchy.SetActive(wearing);
        m_notAlreadyEquippedHierarchy.SetActive(!wearing);
        m_equipButton.SetInteractionEnabled(!wearing && costForThem <= credits);
        m_equipAllButton.SetInteractionEnabled(costForAll <= credits);

        m_crewInfoPanel.SetComparisonItem(preset);

        // As for a single item: the avatar is reset to its real equipment, then wears the preset.
        CharacterGraphics graphics = BattleStationCrewSpawner.Instance.GetCrewLinkFor(crewMember).m_spawnedAvatar.GetCharacterGraphics();
        graphics.SetFromEquipment(crewMember.GetEquipment());
        foreach (CrewEquipmentCataloguePreset.PresetItemVariantPair pair in preset.GetAllPresetItems())
        {
            graphics.SetItem(pair.m_item, pair.m_variantIndex);
        }
        graphics.SetModel();
        graphics.GetPreviewFlashes().Preview(preset);
    }

    /// <summary>
    /// Shown while no preset is selected: no text or icon, and nothing to equip.
    /// </summary>
    public void ClearPresetView(CrewMemberData crewMember)
    {
        m_titleTextSetter.SetText(ProcessedLanguageData.ProcessedString.Empty);
        m_descriptionTextSetter.SetText(ProcessedLanguageData.ProcessedString.Empty);
        m_iconRenderer.enabled = false;
        m_alreadyEquippedHierarchy.SetActive(false);
        m_notAlreadyEquippedHierarchy.SetActive(true);
        m_equipButton.SetInteractionEnabled(false);
        m_equipAllButton.SetInteractionEnabled(false);
    }
}
