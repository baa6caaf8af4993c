/*
 * Builds a new crew member for a tractor-beam escape pod when this object wakes, then announces
 * that crew member once a watched mission objective completes. Awake scans the current crew twice.
 * The first pass finds the lowest onboard XP total (primary plus secondary role) and the highest
 * primary-role XP. The second pass gathers every crew member tied at that lowest total. A random
 * tie supplies the role type for a fresh CrewMemberData, which is levelled from the highest XP and
 * handed to the escape pod. Update later reads that same data to build its speech, so it relies on
 * Awake having run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class EscapePodNewCrewmember : MonoBehaviour
{
    [SerializeField] private TractorBeamEscapePod m_escapePod;

    [SerializeField] private MissionObjectiveBase m_missionObjectiveToMonitor;

    [SerializeField, NamedText] private string m_missionSpeech;

    private bool m_hasAnnounced;

    private CrewMemberData m_crewMemberData;

    private void Awake()
    {
        CrewMemberData lowestDataItem = null;

        int lowestXPTotal = int.MaxValue;

        // Holds the largest primary-role XP seen, not a level. Starting at -1 lets any XP of zero
        // or more replace it, and it is converted to a level near the end of Awake.
        int highestLevel = -1;

        foreach (CharacterAvatar crewMember in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            CrewMemberData data = crewMember.GetCrewMemberData();

            int XPSum = data.GetRolePrimary().GetXP();

            int onboardXPSum = XPSum;

            if (data.GetRoleSecondary() != null)
            {
                onboardXPSum += data.GetRoleSecondary().GetXP();
            }

            // Strict less-than keeps only the first crew member found at the lowest total. Other
            // members tied at that total are gathered by the second pass.
            if (onboardXPSum < lowestXPTotal)
            {
                lowestDataItem = data;

                lowestXPTotal = onboardXPSum;
            }

            // Only primary-role XP is compared here, unlike the two-role total used for the lowest
            // search.
            if (XPSum > highestLevel)
            {
                highestLevel = XPSum;
            }
        }

        List<CrewMemberData> options = new List<CrewMemberData>();

        foreach (CharacterAvatar crewMember in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            CrewMemberData data = crewMember.GetCrewMemberData();

            int XPSum = data.GetRolePrimary().GetXP();

            if (data.GetRoleSecondary() != null)
            {
                XPSum += data.GetRoleSecondary().GetXP();
            }

            // The total is recomputed exactly as in the first pass, so the member picked there
            // always matches here. With at least one crew member, options therefore holds one or
            // more entries.
            if (XPSum == lowestXPTotal)
            {
                options.Add(crewMember.GetCrewMemberData());
            }
        }

        if (options.Count > 0)
        {
            // The new member copies only the chosen member's primary role type, taken fresh from
            // the role catalogue. The chosen member's own XP and names are not carried over.
            m_crewMemberData = new CrewMemberData(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(options[Random.Range(0, options.Count)].GetRolePrimary().GetRoleType()));
        }
        else
        {
            string roleName = lowestDataItem.GetRolePrimary().GetRoleType();

            m_crewMemberData = new CrewMemberData(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(roleName));
        }

        int targetLevel = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(highestLevel);

        // Targets one level above the strongest crew, capped at 11. For example, if the highest
        // primary XP maps to zero-based level 4, the new member receives the total XP needed for
        // level 5.
        int xpTarget = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetTotalXPRequiredForLevel(Mathf.Min(11, targetLevel + 1));

        m_crewMemberData.GetRolePrimary().ModifyXP(xpTarget);

        m_escapePod.SetCrewMemberData(m_crewMemberData);
    }

    private void Update()
    {
        // m_hasAnnounced makes the speech fire once, on the first frame the objective reads
        // Complete. Later frames skip it even while the objective stays complete.
        if (m_missionObjectiveToMonitor.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete
            && !m_hasAnnounced)
        {
            m_hasAnnounced = true;

            // The mission text is processed with three values: the localized title of the new
            // member's role, then the first and second names. It is queued as command speech
            // framed by the external-ship start and stop cues, with 5.0 as the final argument.
            JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(
                TopBarInfoQueue.TopBarRequest.Speech(
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_missionSpeech).GetProcessed(
                        JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(m_crewMemberData.GetRolePrimary().GetRoleType()).GetNamedTextTitle()).GetProcessed(), m_crewMemberData.GetFirstName(), m_crewMemberData.GetSecondName()),
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandSpeaker(), 
                    "SPEECH_SHIP_EXTERNAL_START",
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandJabberText(), 
                    "SPEECH_SHIP_EXTERNAL_STOP",
                    JalreFen.Singleton<Jabberer>.Instance.GetStandardExternalSetting(),
                    5.0f));
        }
    }
}
