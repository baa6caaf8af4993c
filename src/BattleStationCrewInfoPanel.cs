/*
 * Shows one crew member's names, bio, four stats and primary and secondary role details, and
 * previews how the stats would change with an equipment item or preset.
 * SetDisplayedCrewMemberDefault must run first, because it stores the member and avatar that the
 * comparison methods and the edit popup read. Edit buttons open a character-edit popup. Dismissing
 * the popup only sets a flag, and the next Update then reloads the portrait and names, saves the
 * campaign data and asks the linked select list to refresh that member's panel.
 */
using UnityEngine;
using JalreFen;

public class BattleStationCrewInfoPanel : MonoBehaviour {

    [SerializeField] TextSetter m_firstName = null;
    [SerializeField] TextSetter m_secondName = null;
    [SerializeField] UISelectable[] m_editButtons = null;
    [SerializeField] GameObject m_editCharacterPopupPrefab = null;

    [SerializeField] TextSetter m_bioField = null;

    [SerializeField] UpgradeableStatDisplay m_armourStat = null;
    [SerializeField] UpgradeableStatDisplay m_movementStat = null;
    [SerializeField] UpgradeableStatDisplay m_radiationStat = null;
    [SerializeField] UpgradeableStatDisplay m_vacuumResistStat = null;

    [SerializeField] GameObject m_secondarySkillLockedHierarchy = null;
    [SerializeField] GameObject m_secondarySkillActiveHierarchy = null;
    [SerializeField] GameObject m_secondarySkillUnlockedBlankHierarchy = null;

    [SerializeField] TextSetter m_primarySkillText = null;
    /// <summary>
    /// Formats the primary role level for display: SetValue stores the number and GetProcessed
    /// gives the text put on the label.
    /// </summary>
    ProcessedLanguageDataHelpers.ProcessedLanguageInt m_primarySkillLevel = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    [SerializeField] TextSetter m_primarySkillLevelText = null;
    [SerializeField] tk2dBaseSprite m_primarySkillIcon = null;

    [SerializeField] TextSetter m_secondarySkillText = null;
    /// <summary>
    /// Used in both secondary states: the active case formats the secondary role level, and the
    /// locked case formats the unlock level that goes into the format string.
    /// </summary>
    ProcessedLanguageDataHelpers.ProcessedLanguageInt m_secondarySkillLevel = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    [SerializeField] TextSetter m_secondarySkillLevelText = null;
    [SerializeField] tk2dBaseSprite m_secondarySkillIcon = null;

    [SerializeField] TextSetter m_secondarySkillUnlocksAtText = null;
    /// <summary>
    /// Key of a named language text; its processed form receives the unlock level string.
    /// </summary>
    [SerializeField, NamedText] string m_unlocksAtLevelFormat = "";

    [SerializeField] BattleStationCrewSelectList m_selectListToRefresh = null;

    /// <summary>
    /// Set by the popup's dismissed callback and consumed once in Update.
    /// </summary>
    bool m_requiresRefresh = false;
    CrewMemberData m_currentCrewMember = null;
    CharacterAvatar m_avatar;

    /// <summary>
    /// Fills every field from cmd, so cmd must be non-null and have a primary role. Stats use the
    /// single-value SetStat, the same call the comparison methods make when given null.
    /// </summary>
    public void SetDisplayedCrewMemberDefault(CrewMemberData cmd, CharacterAvatar avatar)
    {
        m_avatar = avatar;
        m_currentCrewMember = cmd;
        m_firstName.SetText(cmd.GetFirstName());
        m_secondName.SetText(cmd.GetSecondName());

        m_bioField.SetText(cmd.GetBioText());

        int armourValue = cmd.CalculateArmourValue();
        m_armourStat.SetStat(armourValue);

        int movementValue = cmd.CalculateMovementValue();
        m_movementStat.SetStat(movementValue);

        int radiationValue = cmd.CalculateRadiationResistanceValue();
        m_radiationStat.SetStat(radiationValue);

        int vacuumValue = cmd.CalculateVacuumResistanceValue();
        m_vacuumResistStat.SetStat(vacuumValue);

        CrewRoleTypeData primaryRole = CrewRoleCatalogue.Instance.GetCrewRole(cmd.GetRolePrimary().GetRoleType());

        m_primarySkillText.SetTextFromLanguageString(primaryRole.GetNamedTextTitle());
        // Levels come back zero-based from the catalogue, so adding 1 shows them from 1: XP at
        // level index 0 is displayed as level 1.
        m_primarySkillLevel.SetValue(CrewRoleCatalogue.Instance.GetLevelZeroBased(cmd.GetRolePrimary().GetXP()) + 1);
        m_primarySkillLevelText.SetText(m_primarySkillLevel.GetProcessed());
        m_primarySkillIcon.SetSprite(primaryRole.GetIcon());

        // Exactly one of the three secondary hierarchies ends up active: blank when the skill is
        // unlocked but no secondary role is set, active when a role is assigned, and locked
        // otherwise.
        if (CrewRoleCatalogue.Instance.IsSecondarySkillUnlocked(cmd))
        {
            if (cmd.GetRoleSecondary() == null)
            {
                m_secondarySkillActiveHierarchy.SetActive(false);
                m_secondarySkillLockedHierarchy.SetActive(false);
                m_secondarySkillUnlockedBlankHierarchy.SetActive(true);
            }
            else
            {
                m_secondarySkillActiveHierarchy.SetActive(true);
                m_secondarySkillLockedHierarchy.SetActive(false);
                m_secondarySkillUnlockedBlankHierarchy.SetActive(false);

                CrewRoleTypeData secondaryRole = CrewRoleCatalogue.Instance.GetCrewRole(cmd.GetRoleSecondary().GetRoleType());

                m_secondarySkillText.SetTextFromLanguageString(secondaryRole.GetNamedTextTitle());
                m_secondarySkillLevel.SetValue(CrewRoleCatalogue.Instance.GetLevelZeroBased(cmd.GetRoleSecondary().GetXP()) + 1);
                m_secondarySkillLevelText.SetText(m_secondarySkillLevel.GetProcessed());
                m_secondarySkillIcon.SetSprite(secondaryRole.GetIcon());
            }

            
        }
        else
        {
            m_secondarySkillActiveHierarchy.SetActive(false);
            m_secondarySkillLockedHierarchy.SetActive(true);
            m_secondarySkillUnlockedBlankHierarchy.SetActive(false);
            
            // The unlock level is read from the primary role and shown one-based like the other
            // levels, so a stored value of 4 is shown as 5.
            m_secondarySkillLevel.SetValue(primaryRole.GetUnlockSecondarySkillLevel() + 1);
            m_secondarySkillUnlocksAtText.SetText(LanguageCatalogue.Instance.GetNamedText(m_unlocksAtLevelFormat).GetProcessed(m_secondarySkillLevel.GetProcessed()));
        }
    }

    /// <summary>
    /// Previews the stats the member would have with every item of the preset fitted. Null shows
    /// only the current values; otherwise each stat gets its current value and a compared value.
    /// </summary>
    public void SetComparisonItem(CrewEquipmentCataloguePreset preset)
    {
        int armourValue = m_currentCrewMember.CalculateArmourValue();
        int movementValue = m_currentCrewMember.CalculateMovementValue();
        int radiationValue = m_currentCrewMember.CalculateRadiationResistanceValue();
        int vacuumValue = m_currentCrewMember.CalculateVacuumResistanceValue();
        if (preset == null)
        {
            m_armourStat.SetStat(armourValue);

            m_movementStat.SetStat(movementValue);

            m_radiationStat.SetStat(radiationValue);

            m_vacuumResistStat.SetStat(vacuumValue);

            return;
        }

        // Armour, radiation and vacuum add up differences. Movement is a product of (1 + speed
        // boost) factors that starts at 1.
        int armourBoost = 0;
        float movementBoost = 1f;
        int radiationBoost = 0;
        int vacuumBoost = 0;

        // For each fitted item, a preset item of the same type replaces its speed factor, and
        // unmatched fitted items keep their own. Every matching preset entry multiplies in, so two
        // preset entries of one type both count.
        foreach (CrewEquipmentCatalogueItem eachCurrentItem in m_currentCrewMember.GetEquipment().GetAllItems())
        {
            bool isInPreset = false;
            foreach (CrewEquipmentCataloguePreset.PresetItemVariantPair eachPresetVariantOption in preset.GetAllPresetItems())
            {
                if (eachPresetVariantOption.m_item.GetCrewEquipmentType() == eachCurrentItem.GetCrewEquipmentType())
                {
                    isInPreset = true;
                    float equipmentBoostPreset = eachPresetVariantOption.m_item.GetSpeedBoost();
                    movementBoost *= 1f + equipmentBoostPreset;
                }
            }

            if(!isInPreset)
            {
                float equipmentBoostIndividual = eachCurrentItem.GetSpeedBoost();
                movementBoost *= 1f + equipmentBoostIndividual;
            }
        }

        // Calculate stats
        foreach (CrewEquipmentCataloguePreset.PresetItemVariantPair eachPresetVariantOption in preset.GetAllPresetItems())
        {
            // Unlike the speed loop, this also counts preset items for slots the member has
            // nothing fitted in, and multiplies in their speed factors here.
            CrewEquipmentCatalogueItem itemToCompare = m_currentCrewMember.GetEquipment().GetItem(eachPresetVariantOption.m_item.GetCrewEquipmentType());

            // An empty slot adds no factor in the first loop, so the preset item's factor goes in
            // here. Example: fitted boosts 0.1 and 0.2, with the preset replacing the 0.2 item by
            // 0.5 and filling an empty slot with 0.0, gives 1.1 × 1.5 × 1.0 = 1.65, shown as 165.
            if (itemToCompare == null)
            {
                movementBoost *= 1f + eachPresetVariantOption.m_item.GetSpeedBoost();
            }

            int presetItemArmourValue = eachPresetVariantOption.m_item.GetArmorValue();
            // An empty slot compares against 0. A preset item with 5 armour in an empty slot adds
            // 5, while replacing a fitted 3-armour item adds 2.
            int currentItemArmourValue = itemToCompare == null ? 0 : itemToCompare.GetArmorValue();

            int presetItemRadiationValue = eachPresetVariantOption.m_item.GetRadiationResistanceValue();
            int currentItemRadiationValue = itemToCompare == null ? 0 : itemToCompare.GetRadiationResistanceValue();

            int presetItemVacuumValue = eachPresetVariantOption.m_item.GetVacuumResistanceValue();
            int currentItemVacuumValue = itemToCompare == null ? 0 : itemToCompare.GetVacuumResistanceValue();

            armourBoost += presetItemArmourValue - currentItemArmourValue;
            radiationBoost += presetItemRadiationValue - currentItemRadiationValue;
            vacuumBoost += presetItemVacuumValue - currentItemVacuumValue;
        }

        m_armourStat.SetStat(armourValue, armourValue + armourBoost);
        // The compared movement is the multiplier scaled by 100 and rounded, not an offset from
        // movementValue, so 1.32 becomes 132.
        m_movementStat.SetStat(movementValue, Mathf.RoundToInt(movementBoost * 100f));
        m_radiationStat.SetStat(radiationValue, radiationValue + radiationBoost);
        m_vacuumResistStat.SetStat(vacuumValue, vacuumValue + vacuumBoost);
    }

    /// <summary>
    /// Single-item version of the preset preview: the item replaces whatever is fitted in its slot,
    /// or fills that slot if it is empty. Null resets the display to current values.
    /// </summary>
    public void SetComparisonItem(CrewEquipmentCatalogueItem item)
    {
        int armourValue = m_currentCrewMember.CalculateArmourValue();
        int movementValue = m_currentCrewMember.CalculateMovementValue();
        int radiationValue = m_currentCrewMember.CalculateRadiationResistanceValue();
        int vacuumValue = m_currentCrewMember.CalculateVacuumResistanceValue();
        if (item == null)
        {
            m_armourStat.SetStat(armourValue);

            m_movementStat.SetStat(movementValue);

            m_radiationStat.SetStat(radiationValue);

            m_vacuumResistStat.SetStat(vacuumValue);

            return;
        }

        // The fitted item in the same slot, or null when the slot is empty. It drives both the
        // speed fallback after the loop and the stat differences.
        CrewEquipmentCatalogueItem itemToCompare = m_currentCrewMember.GetEquipment().GetItem(item.GetCrewEquipmentType());

        float movementBoost = 1f;
        // Fitted items contribute their own speed factor, except the slot being replaced, which
        // contributes the new item's factor. If that slot is empty, the new item's factor is
        // multiplied in after the loop.
        foreach (CrewEquipmentCatalogueItem eachCurrentItem in m_currentCrewMember.GetEquipment().GetAllItems())
        {
            bool isToReplace = false;
            if (item.GetCrewEquipmentType() == eachCurrentItem.GetCrewEquipmentType())
            {
                isToReplace = true;
                float equipmentBoostPreset = item.GetSpeedBoost();
                movementBoost *= 1f + equipmentBoostPreset;
            }

            if (!isToReplace)
            {
                float equipmentBoostIndividual = eachCurrentItem.GetSpeedBoost();
                movementBoost *= 1f + equipmentBoostIndividual;
            }
        }

        if (itemToCompare == null)
        {
            movementBoost *= 1f + item.GetSpeedBoost();
        }

        // Calculate stats
        int presetItemArmourValue = item.GetArmorValue();
        int currentItemArmourValue = itemToCompare == null ? 0 : itemToCompare.GetArmorValue();

        int presetItemRadiationValue = item.GetRadiationResistanceValue();
        int currentItemRadiationValue = itemToCompare == null ? 0 : itemToCompare.GetRadiationResistanceValue();

        int presetItemVacuumValue = item.GetVacuumResistanceValue();
        int currentItemVacuumValue = itemToCompare == null ? 0 : itemToCompare.GetVacuumResistanceValue();

        // If a fitted 4-armour item is replaced by a 7-armour one, armourBoost is 3 and the
        // compared armour is armourValue + 3.
        int armourBoost = presetItemArmourValue - currentItemArmourValue;
        int radiationBoost = presetItemRadiationValue - currentItemRadiationValue;
        int vacuumBoost = presetItemVacuumValue - currentItemVacuumValue;

        m_armourStat.SetStat(armourValue, armourValue + armourBoost);
        m_movementStat.SetStat(movementValue, Mathf.RoundToInt(movementBoost * 100f));
        m_radiationStat.SetStat(radiationValue, radiationValue + radiationBoost);
        m_vacuumResistStat.SetStat(vacuumValue, vacuumValue + vacuumBoost);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Every edit button opens the same popup. m_editButtons must be assigned, or the loop
        // throws.
        foreach(UISelectable each in m_editButtons)
        {
            each.OnClick += ShowEditCharacterPopup;
        }
    }

    void ShowEditCharacterPopup()
    {
        // The start callback hands the popup the member and avatar stored by
        // SetDisplayedCrewMemberDefault.
        UIPopupData data = new UIPopupData();

        data.PopupStartCallback = (popup) =>
        {
            popup.GetComponent<EditCharacterPopup>().Setup(m_currentCrewMember, m_avatar);
        };

        // Dismissal only raises the flag; the refresh itself runs on the next Update.
        data.PopupDismissedCallback = (popup) =>
        {
            m_requiresRefresh = true;
        };

        UIPopupManager.Instance.DisplayPopup(m_editCharacterPopupPrefab, data);
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is cleared first so the refresh runs once per dismissal. The portrait is
        // regenerated before the save and before the list panel rebuilds its picture.
        if (m_requiresRefresh)
        {
            m_requiresRefresh = false;
            m_currentCrewMember.RefreshPortrait();

            // Force save
            SaveTypeAccess.Instance.GetCampaignData().Save();

            // The list link is optional in the inspector; without it, only this panel's names
            // update.
            if(m_selectListToRefresh != null)
            {
                m_selectListToRefresh.RefreshPortraitAndName(m_currentCrewMember);
            }

            m_firstName.SetText(m_currentCrewMember.GetFirstName());
            m_secondName.SetText(m_currentCrewMember.GetSecondName());
        }
    }
}
