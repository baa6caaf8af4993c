/*
 * Shows a crew member's primary role and optional secondary role, each as an icon plus a one-based
 * level, using a single-skill layout or a dual-skill layout. Setup reads everything from the given
 * CrewMemberData and the CrewRoleCatalogue in one pass and holds no link to the data afterwards,
 * so it must be called again to reflect XP or role changes.
 */
using JalreFen;
using UnityEngine;

public class CrewMemberRoleDisplay : MonoBehaviour
{
    [SerializeField] private GameObject m_singleSkillHierarchy = null;
    [SerializeField] private GameObject m_dualSkillHierarchy = null;

    [SerializeField] private tk2dSprite[] m_primarySkillSprites = null;
    [SerializeField] private tk2dSprite[] m_secondarySkillSprite = null;

    [SerializeField] private tk2dTextMeshMulti[] m_primarySkillLevels = null;
    [SerializeField] private tk2dTextMeshMulti[] m_secondarySkillLevels = null;

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumberPrimary = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumberSecondary = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    
    public void Setup(CrewMemberData cmd)
    {
        // A null secondary role selects the single layout; the secondary sprites and texts are
        // then left as they were.
        bool hasSecondarySkills = cmd.GetRoleSecondary() != null;

        m_singleSkillHierarchy.SetActive(!hasSecondarySkills);
        m_dualSkillHierarchy.SetActive(hasSecondarySkills);

        foreach(tk2dSprite primarySprite in m_primarySkillSprites)
        {
            // Each role's icon is looked up by role type in the catalogue, and every sprite in the
            // array gets the same one.
            primarySprite.SetSprite(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRolePrimary().GetRoleType()).GetMediumIcon());
        }

        // The catalogue returns a zero-based level from XP, and 1 is added for display, so level 0
        // shows as "1".
        int levelNumberPrimary = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(cmd.GetRolePrimary().GetXP()) + 1;
        m_levelNumberPrimary.SetValue(levelNumberPrimary);

        foreach (tk2dTextMeshMulti textMesh in m_primarySkillLevels)
        {
            textMesh.SetText(m_levelNumberPrimary.GetProcessed());
        }
        
        if (hasSecondarySkills)
        {
            foreach (tk2dSprite primarySprite in m_secondarySkillSprite)
            {
                primarySprite.SetSprite(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRoleSecondary().GetRoleType()).GetMediumIcon());
            }

            int levelNumberSecondary = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(cmd.GetRoleSecondary().GetXP()) + 1;
            m_levelNumberSecondary.SetValue(levelNumberSecondary);

            foreach (tk2dTextMeshMulti textMesh in m_secondarySkillLevels)
            {
                textMesh.SetText(m_levelNumberSecondary.GetProcessed());
            }
        }
    }
}
