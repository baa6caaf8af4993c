/*
 * Shows a crew member's primary role icon and level and, depending on whether a secondary role is
 * assigned or unlocked, either the secondary role's icon and level or a locked or unlockable
 * placeholder. Setup reads role data from CrewRoleCatalogue and writes the same icon or level text
 * to every element of each array.
 */
using UnityEngine;
using Wingrove;

public class CrewMemberDebriefRoleDisplay : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite[] m_primarySkillSprites;
    [SerializeField]
    private tk2dSprite[] m_secondarySkillSprite;

    [SerializeField]
    private tk2dTextMeshMulti[] m_primarySkillLevels;
    [SerializeField]
    private tk2dTextMeshMulti[] m_secondarySkillLevels;

    [SerializeField]
    private bool m_useMediumIcon;

    [SerializeField]
    private GameObject m_secondarySkillHierarchy;

    [SerializeField]
    private GameObject m_lockedSecondarySkillHierarchy;

    [SerializeField]
    private GameObject m_unlockedSecondarySkillHierarchy;

    [SerializeField]
    private TextSetter m_secondarySkillLockedTextSetter;

    [SerializeField]
    [NamedText]
    private string m_secondarySkillLockedNamedText;

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumberPrimary = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumberSecondary = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

    public void Setup(CrewMemberData cmd)
    {
        // Exactly one of the three secondary hierarchies ends up active: assigned, not assigned
        // but unlocked, or not assigned and still locked.
        bool hasSecondary = cmd.GetRoleSecondary() != null;
        bool canUnlockSecondary = JalreFen.Singleton<CrewRoleCatalogue>.Instance.IsSecondarySkillUnlocked(cmd);
        m_secondarySkillHierarchy.SetActive(hasSecondary);
        m_unlockedSecondarySkillHierarchy.SetActive(!hasSecondary && canUnlockSecondary);
        m_lockedSecondarySkillHierarchy.SetActive(!hasSecondary && !canUnlockSecondary);
        // The locked text is filled in every case, even when hidden. It adds one to the role's
        // unlock level, as the level lines below add one to a zero-based level, so a stored value
        // of 4 displays as 5.
        m_secondarySkillLockedTextSetter.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_secondarySkillLockedNamedText).GetProcessed(
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRolePrimary().GetRoleType()).GetUnlockSecondarySkillLevel() + 1).GetProcessed()));

        foreach (tk2dSprite spr in m_primarySkillSprites)
        {
            // The m_useMediumIcon flag chooses between the role's medium and small icon for every
            // sprite in the array.
            if (m_useMediumIcon)
            {
                spr.SetSprite(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRolePrimary().GetRoleType()).GetMediumIcon());
            } else
            {
                spr.SetSprite(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRolePrimary().GetRoleType()).GetSmallIcon());
            }
            
        }

        // The XP maps to a zero-based level, and one is added for display, so zero-based level 0
        // shows as 1.
        int level = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(cmd.GetRolePrimary().GetXP()) + 1;
        m_levelNumberPrimary.SetValue(level);

        foreach(tk2dTextMeshMulti tx in m_primarySkillLevels)
        {
            tx.SetText(m_levelNumberPrimary.GetProcessed());
        }

        // Without a secondary role, the secondary sprites and level texts are not touched and keep
        // whatever they showed before.
        if (hasSecondary)
        {
            foreach (tk2dSprite spr in m_secondarySkillSprite)
            {
                if (m_useMediumIcon)
                {
                    spr.SetSprite(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRoleSecondary().GetRoleType()).GetMediumIcon());
                }
                else
                {
                    spr.SetSprite(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRoleSecondary().GetRoleType()).GetSmallIcon());
                }
                
            }

            level = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(cmd.GetRoleSecondary().GetXP()) + 1;
            m_levelNumberSecondary.SetValue(level);

            foreach (tk2dTextMeshMulti tx in m_secondarySkillLevels)
            {
                tx.SetText(m_levelNumberSecondary.GetProcessed());
            }
        }
    }

}
