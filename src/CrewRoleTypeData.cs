/*
 * Describes one crew role as an editor-created asset: its identifier, icon names, text keys, the
 * level at which a secondary role opens, which role identifiers may fill that secondary slot, and
 * the on/off skills and scaling boosts it grants. AddToCatalogue hands the asset to the role
 * catalogue, which indexes it by identifier and by each skill and boost.
 */
using JalreFen;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Role Type")]
public class CrewRoleTypeData : CatalogueScriptableObject {
    [SerializeField]
    private string m_roleIdentifier = "";
    [SerializeField]
    private string m_iconName;
    [SerializeField]
    private string m_mediumIconName;
    [SerializeField]
    private string m_smallIconName;

    [SerializeField]
    [NamedText]
    private string m_namedTextTitle;

    [SerializeField]
    [NamedText]
    private string m_namedTextDescription;

    [SerializeField]
    private int m_unlockSecondarySkillAtLevel = 5;
    [SerializeField]
    private string[] m_secondarySkillAvailability = new string[0];

    [SerializeField]
    private CrewSkillAbilityBool[] m_skillAbilities;
    [SerializeField]
    private CrewSkillAbilityFloat[] m_skillImprovements;

    public int GetUnlockSecondarySkillLevel() {
        return m_unlockSecondarySkillAtLevel;
    }

    public string[] GetUnlockSecondarySkillAvailability() {
        return m_secondarySkillAvailability;
    }

    public override string GetIdentifierName() {
        return m_roleIdentifier;
    }

    public CrewSkillAbilityBool[] GetSkillAbilities() {
        return m_skillAbilities;
    }

    public CrewSkillAbilityFloat[] GetSkillAbilityImprovements() {
        return m_skillImprovements;
    }

    /// <summary>
    /// Both bounds are zero-based levels, shifted by one to compare with the one-based unlock
    /// levels; (2, 4) returns skills unlocking at one-based levels 4 or 5, the ones gained moving
    /// from level 2 to level 4.
    /// </summary>
    public List<CrewSkillAbilityBool> GetSkillAbilitiesBetweenLevels(int levelLowerExclusive, int levelInclusive) {
        List<CrewSkillAbilityBool> skillsWithinRange = new List<CrewSkillAbilityBool>();
        foreach(CrewSkillAbilityBool skill in m_skillAbilities) {
            if (skill.GetUnlockLevel1Based() > levelLowerExclusive + 1 && skill.GetUnlockLevel1Based() <= levelInclusive + 1) {
                skillsWithinRange.Add(skill);
            }
        }
        return skillsWithinRange;
    }

    public string GetNamedTextTitle() {
        return m_namedTextTitle;
    }

    public string GetNamedTextDescription() {
        return m_namedTextDescription;
    }

    public override void AddToCatalogue() {
        Singleton<CrewRoleCatalogue>.Instance.Add(this);
    }

    public string GetIcon() {
        return m_iconName;
    }

    public string GetSmallIcon() {
        return m_smallIconName;
    }

    public string GetMediumIcon() {
        return m_mediumIconName;
    }
}
