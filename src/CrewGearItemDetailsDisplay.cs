/*
 * Fills the details view for one catalogue item, measured against a given crew member: stock
 * count, prices for one member and for the whole crew, title and description, four stat
 * comparisons and an avatar preview. The two buttons only raise OnEquipPressed and
 * OnEquipAllPressed. CrewGearBrowserPanel does the buying and then calls SetUpWithItem again, so
 * the view shows the new state. Each "already equipped" pair of hierarchies switches between an
 * equip button and an equipped marker.
 */
using UnityEngine;
using System;
using WingroveAudio;
using JalreFen;

/// <summary>
/// Contains the actual specs for one gear item, showing them and binding to the purchase button.
/// </summary>
public class CrewGearItemDetailsDisplay : MonoBehaviour
{
    /// <summary>
    /// Gear stat displays
    /// </summary>
    [SerializeField] UpgradeableStatDisplaySmall m_armourStatSetter;
    [SerializeField] UpgradeableStatDisplaySmall m_speedStatSetter;
    [SerializeField] UpgradeableStatDisplaySmall m_radiationStatSetter;
    [SerializeField] UpgradeableStatDisplaySmall m_vacuumStatSetter;

    [SerializeField] TextSetter m_titleTextSetter;
    [SerializeField] TextSetter m_descriptionTextSetter;

    /// <summary>
    /// m_purchaseButton prices the item for the given crew member alone; m_purchaseButtonAll prices
    /// it for the whole crew.
    /// </summary>
    [SerializeField] PurchaseEquipButton m_purchaseButton;
    [SerializeField] PurchaseEquipButton m_purchaseButtonAll;

    [SerializeField] GameObject m_alreadyEquippedHierarchy;
    [SerializeField] GameObject m_notAlreadyEquippedHierarchy;

    [SerializeField] GameObject m_alreadyEquippedHierarchyAll;
    [SerializeField] GameObject m_notAlreadyEquippedHierarchyAll;

    [SerializeField] UISelectable m_purchaseButtonSelectable;
    [SerializeField] UISelectable m_purchaseButtonSelectableAll;

    [SerializeField] TextSetter m_stockCounterText;

    [SerializeField] BattleStationCrewInfoPanel m_crewInfoPanel;

    /// <summary>
    /// Invoked when the crew wants to equip something
    /// </summary>
    public event Action OnEquipPressed;
    public event Action OnEquipAllPressed;

    private void Start()
    {
        // Handle when the equip button is pressed
        m_purchaseButtonSelectable.OnClick += this.OnEquip;

        m_purchaseButtonSelectableAll.OnClick += this.OnEquipAll;
    }

    private void OnEquipAll()
    {
        if (this.OnEquipAllPressed != null)
        {
            this.OnEquipAllPressed();
        }
    }

    private void OnEquip()
    {
        if (OnEquipPressed != null)
        {
            OnEquipPressed();
        }
    }

    public void SetUpWithItem(CrewEquipmentCatalogueItem item, int variantIndex, CrewMemberData crewMember)
    {
        // The crew member's item in the same slot, which may be null; it decides the equipped
        // state and supplies the baseline for the stat comparisons.
        CrewEquipmentCatalogueItem currentItem = crewMember.GetEquipment().GetItem(item.GetCrewEquipmentType());

        bool isCurrentItem = item == currentItem;

        bool isSameVariant = false;
        if (isCurrentItem)
        {
            // The variant is compared only when the item matches, so a different item never counts
            // as the same variant.
            isSameVariant = crewMember.GetEquipment().GetVariantIndex(item.GetCrewEquipmentType()) == variantIndex;
        }

        int numberInStock = SaveTypeAccess.Instance.GetCampaignData().GetData().GetNumberInStock(item);
        int credits = SaveTypeAccess.Instance.GetCampaignData().GetData().GetCredits();

        m_stockCounterText.SetText(new ProcessedLanguageDataHelpers.ProcessedLanguageInt(numberInStock).GetProcessed());

        // A full price is shown only when the item is neither in stock nor the equipped item;
        // otherwise it is free. For example, price 50, credits 40 and stock 0 on a different item
        // shows 50, marked unaffordable.
        if (!isCurrentItem || !isSameVariant)
        {
            m_notAlreadyEquippedHierarchy.SetActive(true);
            m_alreadyEquippedHierarchy.SetActive(false);

            // Work out whether we already have one of these 
            if (numberInStock == 0 && !isCurrentItem)
            {
                m_purchaseButton.SetPrice(item.GetPrice(), item.GetPrice() <= credits);
            } else
            {
                m_purchaseButton.SetPrice(0, true);
            }
        } else
        {
            m_notAlreadyEquippedHierarchy.SetActive(false);
            m_alreadyEquippedHierarchy.SetActive(true);
        }

        // Check how many items we need to buy for other crew members
        var crewMembers = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew();

        bool allFor = true;
        bool someNotMatched = false;
        int numberWithItem = 0;
        int numberTotal = 0;
        // Counts every crew member and how many already hold this item, whatever its variant.
        foreach (var crew in crewMembers)
        {
            numberTotal++;

            if (crew.GetEquipment().GetItem(item.GetCrewEquipmentType()) != item)
            {
                allFor = false;
            }
            else
            {
                // Becomes true if any holder of this item uses a different variant, which keeps
                // the equip-all button available.
                someNotMatched |= crew.GetEquipment().GetVariantIndex(item.GetCrewEquipmentType()) != variantIndex;
                numberWithItem++;
            }
        }

        if (!allFor || someNotMatched)
        {
            m_notAlreadyEquippedHierarchyAll.SetActive(true);
            m_alreadyEquippedHierarchyAll.SetActive(false);

            // Holders with another variant are not counted as needing a purchase. For example,
            // with 5 crew, 2 holding the item and stock 1, max(3 - 1, 0) = 2 must be bought; with
            // stock 4 the result clamps to 0 and the cost is free.
            int numberNeeded = Mathf.Max((numberTotal - numberWithItem) - numberInStock, 0);
            int costForThem = item.GetPrice() * numberNeeded;

            m_purchaseButtonAll.SetPrice(costForThem, costForThem <= credits);
        } else
        {
            m_notAlreadyEquippedHierarchyAll.SetActive(false);
            m_alreadyEquippedHierarchyAll.SetActive(true);
        }

        m_markNumber.SetValue(item.GetMarkIndex());
        m_titleTextSetter.SetText(LanguageCatalogue.Instance.GetNamedText(item.GetNamedTextTitle()).
            GetProcessed(m_markNumber.GetProcessed()));
        m_descriptionTextSetter.SetText(LanguageCatalogue.Instance.GetNamedText(item.GetNamedTextDescription()).
            GetProcessed());


        // The values for the cases where it's the same or nothing is equipped
        int armor = item.GetArmorValue();
        // An empty slot compares as 0 for every stat.
        int currentArmor = currentItem == null ? 0 : currentItem.GetArmorValue();
        m_armourStatSetter.SetDisplayStat(armor, currentArmor);

        int speed = item.GetSpeedBoostPercent();
        int currentSpeed = currentItem == null ? 0 : currentItem.GetSpeedBoostPercent();
        m_speedStatSetter.SetDisplayStat(speed, currentSpeed);

        int radiation = item.GetRadiationResistanceValue();
        int currentRadiation = currentItem == null ? 0 : currentItem.GetRadiationResistanceValue();
        m_radiationStatSetter.SetDisplayStat(radiation, currentRadiation);

        int vacuum = item.GetVacuumResistanceValue();
        int currentVacuum = currentItem == null ? 0 : currentItem.GetVacuumResistanceValue();
        m_vacuumStatSetter.SetDisplayStat(vacuum, currentVacuum);

        // Set comparison between currently held item and this one
        m_crewInfoPanel.SetComparisonItem(item);

        // Set purchase preview with prefabs
        var newLink = BattleStationCrewSpawner.Instance.GetCrewLinkFor(crewMember);
        // The preview is rebuilt from the crew member's real equipment first, so it shows the
        // actual loadout with only this item's slot swapped in, before the model is rebuilt and
        // the preview flash plays.
        newLink.m_spawnedAvatar.GetCharacterGraphics().SetFromEquipment(newLink.m_spawnedAvatar.GetCrewMemberData().GetEquipment());
        newLink.m_spawnedAvatar.GetCharacterGraphics().SetItem(item, variantIndex);
        newLink.m_spawnedAvatar.GetCharacterGraphics().SetModel();
        newLink.m_spawnedAvatar.GetCharacterGraphics().GetPreviewFlashes().
            Preview(item, variantIndex);
    }

    /// <summary>
    /// The mark index is formatted into the title text as its processed parameter.
    /// </summary>
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_markNumber = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
}
