/*
 * Indexes crew role assets by identifier and answers role, skill and level questions about crew
 * members. Each role asset registers through Add, which fills the lookups for roles by identifier,
 * allowed secondary roles, and the roles granting each on/off skill or scaling boost. Queries
 * resolve a member's role types through GetCrewRole and turn stored XP into a zero-based level
 * with GetLevelZeroBased, so roles must be added before members are queried. All level maths reads
 * the serialized per-level XP table.
 */
using JalreFen;
using System.Collections.Generic;
using UnityEngine;

public class CrewRoleCatalogue : Singleton<CrewRoleCatalogue> {
    /// <summary>
    /// XP needed to get through each level in turn, and its length is the top level; with {100,
    /// 200, 300}, 0–99 XP is level 0, 100–299 level 1, 300–599 level 2 and 600 or more level 3.
    /// </summary>
    [SerializeField]
    private int[] m_xpRequiredPerLevel;

    private Dictionary<string, CrewRoleTypeData> m_allCrewRoles = new Dictionary<string, CrewRoleTypeData>();
    /// <summary>
    /// Role identifier to the identifiers it may take as a secondary role; a role listing none gets
    /// no entry.
    /// </summary>
    private Dictionary<string, List<string>> m_validSecondaryRoles = new Dictionary<string, List<string>>();
    /// <summary>
    /// Reverse lookups from a skill or boost asset to every role that grants it.
    /// </summary>
    private Dictionary<CrewSkillAbilityBool, List<CrewRoleTypeData>> m_skillsToRoleLookUp = new Dictionary<CrewSkillAbilityBool, List<CrewRoleTypeData>>();
    private Dictionary<CrewSkillAbilityFloat, List<CrewRoleTypeData>> m_skillImprovementsToRoleLookUp = new Dictionary<CrewSkillAbilityFloat, List<CrewRoleTypeData>>();

    /// <summary>
    /// Re-adding a role with the same identifier replaces it in the identifier lookup, while the
    /// skill and boost lists skip a role they already hold.
    /// </summary>
    public void Add(CrewRoleTypeData crtd) {
        string roleIdentifier = crtd.GetIdentifierName();
        m_allCrewRoles[roleIdentifier] = crtd;

        // Secondary identifiers are appended with no duplicate check, so adding the same asset
        // twice lists each one twice.
        foreach(string otherRole in crtd.GetUnlockSecondarySkillAvailability()) {
           
            List<string> validOtherRoles = null;
            if (!m_validSecondaryRoles.TryGetValue(crtd.GetIdentifierName(), out validOtherRoles)) {
                validOtherRoles = new List<string>();
                m_validSecondaryRoles.Add(crtd.GetIdentifierName(), validOtherRoles);
            }
            validOtherRoles.Add(otherRole);
        }

        foreach (CrewSkillAbilityBool skill in crtd.GetSkillAbilities()) {
            List<CrewRoleTypeData> roles = null;
            m_skillsToRoleLookUp.TryGetValue(skill, out roles);
            if (roles == null) {
                roles = new List<CrewRoleTypeData>();
                m_skillsToRoleLookUp[skill] = roles;
            }
            if (!roles.Contains(crtd)) {
                roles.Add(crtd);
            }
        }

        foreach (CrewSkillAbilityFloat skill in crtd.GetSkillAbilityImprovements()) {
            List<CrewRoleTypeData> roles = null;
            m_skillImprovementsToRoleLookUp.TryGetValue(skill, out roles);
            if (roles == null) {
                roles = new List<CrewRoleTypeData>();
                m_skillImprovementsToRoleLookUp[skill] = roles;
            }
            if (!roles.Contains(crtd)) {
                roles.Add(crtd);
            }
        }
    }

    /// <summary>
    /// Compares the primary role's zero-based level with the role's unlock level, so an unlock
    /// level of 5 needs zero-based level 5. Throws if the primary role type was never added.
    /// </summary>
    public bool IsSecondarySkillUnlocked(CrewMemberData cmd) {
        return GetLevelZeroBased(cmd.GetRolePrimary().GetXP()) >= GetCrewRole(cmd.GetRolePrimary().GetRoleType()).GetUnlockSecondarySkillLevel();
    }

    /// <summary>
    /// Returns the stored list itself, or null when the primary role allows no secondary roles.
    /// </summary>
    public List<string> GetAllSecondaryRoles(CrewMemberData cmd) {
        List<string> subRoles = null;
        m_validSecondaryRoles.TryGetValue(cmd.GetRolePrimary().GetRoleType(), out subRoles);
        return subRoles;
    }

    public CrewRoleTypeData GetCrewRole(string identifier) {
        CrewRoleTypeData crtd = null;
        m_allCrewRoles.TryGetValue(identifier, out crtd);
        return crtd;
    }

    /// <summary>
    /// The primary role wins: if it grants the boost the secondary role is not checked. The level
    /// is passed one-based, so 250 XP (level 1 with the table above) asks for level 2. Returns 0
    /// when neither role grants it.
    /// </summary>
    public float GetBoostForSkill(CrewSkillAbilityFloat skill, CharacterAvatar character) {
        List<CrewRoleTypeData> roles = null;
        m_skillImprovementsToRoleLookUp.TryGetValue(skill, out roles);
        if (roles != null) {
            CrewRoleTypeData primaryRole = GetCrewRole(character.GetCrewMemberData().GetRolePrimary().GetRoleType());
            if (roles.Contains(primaryRole)) {
                return skill.GetAmountFor(GetLevelZeroBased(character.GetCrewMemberData().GetRolePrimary().GetXP()) + 1);
            } else if (character.GetCrewMemberData().GetRoleSecondary() != null) {
                CrewRoleTypeData secondaryRole = GetCrewRole(character.GetCrewMemberData().GetRoleSecondary().GetRoleType());
                if (roles.Contains(secondaryRole)) {
                    return skill.GetAmountFor(GetLevelZeroBased(character.GetCrewMemberData().GetRoleSecondary().GetXP()) + 1);
                }
            }

            return 0;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Unlock-for-all skills pass before any lookup. Otherwise a granting role's zero-based level
    /// must reach the one-based unlock level minus one, so unlock level 3 needs 300 XP with the
    /// table above; a primary role that grants the skill but is too low still lets the secondary
    /// role be checked.
    /// </summary>
    public bool DoesCharacterHaveSkill(CrewSkillAbilityBool skill, CrewMemberData cmd) {
        if (skill.IsUnlockedForAll()) {
            return true;
        }
        List<CrewRoleTypeData> roles = null;
        m_skillsToRoleLookUp.TryGetValue(skill, out roles);
        if (roles != null) {
            CrewRoleTypeData primaryRole = GetCrewRole(cmd.GetRolePrimary().GetRoleType());
            if (roles.Contains(primaryRole) && GetLevelZeroBased(cmd.GetRolePrimary().GetXP()) >= (skill.GetUnlockLevel1Based() - 1)) {
                return true;
            } else if (cmd.GetRoleSecondary() != null) {
                CrewRoleTypeData secondaryRole = GetCrewRole(cmd.GetRoleSecondary().GetRoleType());
                if (roles.Contains(secondaryRole) && GetLevelZeroBased(cmd.GetRoleSecondary().GetXP()) >= (skill.GetUnlockLevel1Based() - 1)) {
                    return true;
                }
            }
            return false;
        } else {
            return false;
        }
    }

    public bool DoesCharacterHaveSkill(CrewSkillAbilityBool skill, CharacterAvatar character) {
        return DoesCharacterHaveSkill(skill, character.GetCrewMemberData());
    }

    public int GetMaxLevel() {
        return m_xpRequiredPerLevel.Length;
    }

    /// <summary>
    /// Returns the first level whose cumulative total exceeds the XP; XP at or past the full sum
    /// gives the table length.
    /// </summary>
    public int GetLevelZeroBased(int xp) {
        int runningTotal = 0;
        for (int i = 0; i < m_xpRequiredPerLevel.Length; i++) {
            runningTotal += m_xpRequiredPerLevel[i];
            if (xp < runningTotal) {
                return i;
            }
        }
        return m_xpRequiredPerLevel.Length;
    }

    /// <summary>
    /// Indexes the table directly, so passing the maximum level throws.
    /// </summary>
    public int GetXPRequiredForLevel(int level) {
        return m_xpRequiredPerLevel[level];
    }

    /// <summary>
    /// Sums the entries before the given level, giving the XP at which it starts; 2 gives 300 with
    /// the table above.
    /// </summary>
    public int GetTotalXPRequiredForLevel(int level) {
        int runningTotal = 0;
        for(int i = 0; i < level; i++) {
            runningTotal += m_xpRequiredPerLevel[i];
        }
        return runningTotal;
    }

    public bool IsMaxLevel(int xp) {
        return GetLevelZeroBased(xp) == GetMaxLevel();
    }

    /// <summary>
    /// XP earned inside the current level, 350 - 300 = 50 for 350 XP; 0 at the maximum level.
    /// </summary>
    public int GetCurrentLevelXP(int xp) {
        int runningTotal = 0;
        int previousTotal = 0;
        for (int i = 0; i < m_xpRequiredPerLevel.Length; i++) {
            runningTotal += m_xpRequiredPerLevel[i];
            if (xp < runningTotal) {
                return xp - previousTotal;
            }
            previousTotal = runningTotal;
        }
        return 0;
    }

    /// <summary>
    /// Size of the current level's span, 300 for 350 XP; 0 at the maximum level.
    /// </summary>
    public int GetCurrentLevelXPMax(int xp) {
        int runningTotal = 0;
        int previousTotal = 0;
        for (int i = 0; i < m_xpRequiredPerLevel.Length; i++) {
            runningTotal += m_xpRequiredPerLevel[i];
            if (xp < runningTotal) {
                return runningTotal - previousTotal;
            }
            previousTotal = runningTotal;
        }
        return 0;
    }

    /// <summary>
    /// Fraction through the current level, 50 / 300 ≈ 0.17 for 350 XP, and 1 at the maximum level.
    /// </summary>
    public float GetLevelProgress(int xp) {
        int runningTotal = 0;
        int previousTotal = 0;
        for (int i = 0; i < m_xpRequiredPerLevel.Length; i++) {
            runningTotal += m_xpRequiredPerLevel[i];
            if (xp < runningTotal) {
                return (float)(xp - previousTotal) / (float)(runningTotal - previousTotal);
            }
            previousTotal = runningTotal;
        }
        return 1.0f;
    }
}
