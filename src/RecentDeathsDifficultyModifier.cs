/*
 * On Awake, builds a difficulty value from crew and ship losses over the last five and the last
 * two missions. It clamps the value to the range -1 to 1 and hands it to the influencer. A
 * negative value turns on monitoring in Update, which resets the influencer to 0 once a crew
 * member dies or exactly two are incapacitated.
 */
using UnityEngine;

public class RecentDeathsDifficultyModifier : MonoBehaviour
{
    [SerializeField]
    private BalanceReactionInfluencer m_influencer;

    private bool m_active = false;

    private void Awake()
    {
        var allCrewNoShipKilled = SaveTypeAccess.Instance.GetCampaignData().GetData().GetCrewLossesInLastMissions(5);
        var crewKilled = SaveTypeAccess.Instance.GetCampaignData().GetData().GetCrewLossesInLastMissions(2);
        var allShipsNoneLost = SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipLossesInLastMissions(5);
        var shipsLost = SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipLossesInLastMissions(2);

        var setting = 0.0f;
        // The crew term is -0.5 with no losses in five missions and -0.25 with none in two. It is
        // +0.5 for 2 to 4 losses in two missions, +0.75 for 5 or more, and 0 for exactly one.
        if(allCrewNoShipKilled == 0)
        {
            setting -= 0.5f;
        }
        else if(crewKilled == 0)
        {
            setting -= 0.25f;
        }
        else if(crewKilled >= 2)
        {
            if(crewKilled >= 5)
            {
                setting += 0.75f;
            }
            else
            {
                setting += 0.5f;
            }
        }

        // The ship term is -0.25 with no losses in five missions and -0.125 with none in two. Any
        // loss in two adds 0.125, plus 0.35 more when five missions hold 3 or more.
        if(allShipsNoneLost == 0)
        {
            setting -= 0.25f;
        }
        else if(shipsLost == 0)
        {
            setting -= 0.125f;
        }
        else if(shipsLost >= 1)
        {
            setting += 0.125f;
            if(allShipsNoneLost >= 3)
            {
                setting += 0.35f;
            }
        }

        // This stacks with the 0.35 above. Three crew and one ship lost in two missions, with
        // three ships in five, gives 0.5 + 0.125 + 0.35 + 0.25 = 1.225, clamped to 1.
        if(allShipsNoneLost >= 3)
        {
            setting += 0.25f;
        }

        // Only a negative setting is monitored; for example, crew lost only in older missions plus
        // no ship losses gives -0.25 - 0.25 = -0.5.
        if(setting < 0)
        {
            m_active = true;
        }

        m_influencer.SetDifficultyValue(Mathf.Clamp(setting,-1,1));
    }

    private void Update()
    {
        if(m_active)
        {
            int incapCount = 0;
            foreach(var character in ContextControl.Instance.GetCrewSpawner().GetAllCrew())
            {
                if(character.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead)
                {
                    m_influencer.SetDifficultyValue(0);
                    m_active = false;
                } else if (character.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated)
                {
                    incapCount++;
                }
            }
            // The count is rebuilt every frame and must be exactly two. Once reset, m_active stays
            // false, so the reset happens only once.
            if(incapCount == 2)
            {
                m_influencer.SetDifficultyValue(0);
                m_active = false;
            }
        }
    }
}
