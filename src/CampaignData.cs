/*
 * Holds the campaign's mission and champion assets and builds the lists the player chooses from,
 * reading progress from the saved campaign data on each call. The champion lists filter by
 * research and by defeat or encounter state, then cap at two. GetMissionSelection chooses between
 * two mission pickers depending on whether mission C04_M01 is completed. Each picker builds a pool
 * of eligible missions, then fills slots in a fixed order: a critical mission, a
 * below-average-risk mission, then missions not played lately, choosing at random within each
 * group.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Space Crew/Missions/Campaign Data")]
public class CampaignData : ScriptableObject
{
    [SerializeField] private CampaignMissionData[] m_allMissions;
    [SerializeField] private PhasmidChampionData[] m_allChampions;

    public PhasmidChampionData[] GetAllChampions()
    {
        return m_allChampions;
    }

    /// <summary>
    /// Linear scan in array order; returns the first asset whose identifier matches exactly, or
    /// null when none does.
    /// </summary>
    public PhasmidChampionData GetChampion(string identifier)
    {
        foreach (PhasmidChampionData data in m_allChampions)
        {
            if (data.GetUniqueIdentifier() == identifier)
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps champions the player has enough research for and has not defeated, in array order, so
    /// the order of m_allChampions decides which two survive the cap.
    /// </summary>
    public List<PhasmidChampionData> GetPotentialChampions()
    {
        List<PhasmidChampionData> datas = new List<PhasmidChampionData>();
        SaveData saveData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();

        foreach (PhasmidChampionData check in m_allChampions)
        {
            if (saveData.GetResearch() >= check.GetResearchRequired() &&
                !saveData.HasChampionBeenDefeated(check.GetUniqueIdentifier()))
            {
                datas.Add(check);
            }
        }

        // Only display two of them to the player
        if (datas.Count > 2)
        {
            datas.RemoveRange(2, datas.Count - 2);
        }

        // Never show our sneaky guy as the only option
        if (datas.Count == 2 && saveData.GetNumberOfDefeatedChampions() == 0)
        {
            datas.RemoveAt(1);
        }

        return datas;
    }

    /// <summary>
    /// Same filtering and trimming as GetPotentialChampions, except a champion must also have been
    /// encountered in the save.
    /// </summary>
    public List<PhasmidChampionData> GetPotentialChampionsDiscoveredOnly()
    {
        List<PhasmidChampionData> datas = new List<PhasmidChampionData>();
        SaveData saveData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();

        foreach (PhasmidChampionData check in m_allChampions)
        {
            if (saveData.GetResearch() >= check.GetResearchRequired())
            {
                bool isDefeated = saveData.HasChampionBeenDefeated(check.GetUniqueIdentifier());
                bool isKnown = saveData.HasChampionBeenEncountered(check.GetUniqueIdentifier());

                if (!isDefeated && isKnown)
                {
                    datas.Add(check);
                }
            }
        }

        // Only display two of them to the player
        if (datas.Count > 2)
        {
            datas.RemoveRange(2, datas.Count - 2);
        }

        // Never show our sneaky guy as the only option
        if (datas.Count == 2 && saveData.GetNumberOfDefeatedChampions() == 0)
        {
            datas.RemoveAt(1);
        }

        return datas;
    }

    public CampaignMissionData[] GetAllMissionData()
    {
        return m_allMissions;
    }

    public List<CampaignMissionData> GetMissionSelection()
    {
        // The completed-game picker is chosen only by C04_M01 being in the completed list;
        // research thresholds and prerequisites are not checked on that path.
        if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetCompletedMissions().Contains("C04_M01"))
        {
            return GetMissionSelectionCompletedGame();
        }

        return GetMissionSelectionNormal();
    }

    /// <summary>
    /// The pool is every valid mission whose GetNumMissionsSince is above 1, plus C04_M01 whenever
    /// it is valid, whatever its recency. When C04_M01 is in the pool it always takes the first
    /// slot, and up to six missions are returned.
    /// </summary>
    public List<CampaignMissionData> GetMissionSelectionCompletedGame()
    {
        List<CampaignMissionData> missionSelection = new List<CampaignMissionData>();
        List<CampaignMissionData> allPossibleMissions = new List<CampaignMissionData>();

        SaveData saveData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        List<string> completedMissions = saveData.GetCompletedMissions();
        int research = saveData.GetResearch();

        foreach (CampaignMissionData check in m_allMissions)
        {
            if (check.IsValid())
            {
                if (saveData.GetNumMissionsSince(check) > 1 || check.m_uniqueReference == "C04_M01")
                {
                    allPossibleMissions.Add(check);
                }
            }
        }

        bool addedCriticalMission = false;
        bool addedRiskyMission = false;

        CampaignMissionData champMission = null;
        foreach (CampaignMissionData check in allPossibleMissions)
        {
            if (check.m_uniqueReference == "C04_M01")
            {
                champMission = check;
            }
        }

        if (champMission != null)
        {
            allPossibleMissions.Remove(champMission);
            missionSelection.Add(champMission);
        }

        // Each pass either adds a mission or spends a phase flag, and the last branch either adds
        // a mission or breaks, so the loop always ends. Its condition also keeps the pool
        // non-empty for the average and the random picks below.
        while (allPossibleMissions.Count > 0 && missionSelection.Count < 6)
        {
            if (!addedCriticalMission)
            {
                List<CampaignMissionData> criticalMissions = new List<CampaignMissionData>();
                foreach (CampaignMissionData check in allPossibleMissions)
                {
                    if (check.m_isCriticalMission)
                    {
                        criticalMissions.Add(check);
                    }
                }

                if (criticalMissions.Count > 0)
                {
                    // Random.Range with int arguments excludes the upper bound, so each index from
                    // 0 to Count-1 is equally likely.
                    CampaignMissionData result = criticalMissions[Random.Range(0, criticalMissions.Count)];
                    allPossibleMissions.Remove(result);
                    missionSelection.Add(result);
                }

                addedCriticalMission = true;
            }
            else if (!addedRiskyMission)
            {
                float totalRisk = 0.0f;
                foreach (CampaignMissionData check in allPossibleMissions)
                {
                    totalRisk += check.m_riskValue;
                }

                // Example: risks 1, 2 and 6 average 3, so only the first two qualify; if every
                // pooled mission has the same risk, none is below average and this slot is
                // skipped.
                float averageRisk = totalRisk / allPossibleMissions.Count;

                List<CampaignMissionData> riskLessMissions = new List<CampaignMissionData>();
                foreach (CampaignMissionData check in allPossibleMissions)
                {
                    if (check.m_riskValue < averageRisk)
                    {
                        riskLessMissions.Add(check);
                    }
                }

                if (riskLessMissions.Count > 0)
                {
                    CampaignMissionData result = riskLessMissions[Random.Range(0, riskLessMissions.Count)];
                    allPossibleMissions.Remove(result);
                    missionSelection.Add(result);
                }

                addedRiskyMission = true;
            }
            else
            {
                List<CampaignMissionData> notPlayedLately = new List<CampaignMissionData>();
                foreach (CampaignMissionData check in allPossibleMissions)
                {
                    // Templated missions qualify whatever their recency.
                    if (saveData.GetNumMissionsSince(check) >= 2 || check.IsDynamic())
                    {
                        notPlayedLately.Add(check);
                    }
                }

                if (notPlayedLately.Count > 0)
                {
                    CampaignMissionData result = notPlayedLately[Random.Range(0, notPlayedLately.Count)];
                    allPossibleMissions.Remove(result);
                    missionSelection.Add(result);
                }
                else
                {
                    // Once no mission in the pool passes the recency filter, recently played ones
                    // only pad the selection up to three entries.
                    if (missionSelection.Count >= 3)
                    {
                        break;
                    }

                    CampaignMissionData result = allPossibleMissions[Random.Range(0, allPossibleMissions.Count)];
                    allPossibleMissions.Remove(result);
                    missionSelection.Add(result);
                }
            }
        }

        return missionSelection;
    }

    /// <summary>
    /// A mission enters the pool when research is at or above its threshold and below its maximum,
    /// where a maximum of 0 means no cap. It must also be valid, have every required mission
    /// completed, have no listed conflict completed, and have GetNumMissionsSince above 0. Up to
    /// five missions are returned.
    /// </summary>
    public List<CampaignMissionData> GetMissionSelectionNormal()
    {
        List<CampaignMissionData> missionSelection = new List<CampaignMissionData>();
        List<CampaignMissionData> allPossibleMissions = new List<CampaignMissionData>();

        SaveData saveData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        List<string> completedMissions = saveData.GetCompletedMissions();
        int research = saveData.GetResearch();

        foreach (CampaignMissionData check in m_allMissions)
        {
            if (research >= check.m_researchRequiredThreshold)
            {
                if (research < check.m_maximumResearchToShow || check.m_maximumResearchToShow == 0)
                {
                    if (check.IsValid())
                    {
                        bool conditionsMet = true;
                        foreach (string required in check.m_missionCompletionsRequired)
                        {
                            if (!completedMissions.Contains(required))
                            {
                                conditionsMet = false;
                            }
                        }

                        bool completedConflict = false;
                        foreach (string conflict in check.m_dontShowIfComplete)
                        {
                            if (completedMissions.Contains(conflict))
                            {
                                completedConflict = true;
                            }
                        }

                        if (saveData.GetNumMissionsSince(check) > 0)
                        {
                            if (conditionsMet && !completedConflict)
                            {
                                allPossibleMissions.Add(check);
                            }
                        }
                    }
                }
            }
        }

        bool addedCriticalMission = false;
        bool addedRiskyMission = false;

        while (allPossibleMissions.Count > 0 && missionSelection.Count < 5)
        {
            if (!addedCriticalMission)
            {
                // The loop does not break, so when several uncompleted critical missions are
                // eligible, the last one in m_allMissions order is chosen rather than a random
                // one.
                CampaignMissionData missionInProgress = null;
                foreach (CampaignMissionData check in allPossibleMissions)
                {
                    if (check.m_isCriticalMission && !completedMissions.Contains(check.m_uniqueReference))
                    {
                        missionInProgress = check;
                    }
                }

                if (missionInProgress != null)
                {
                    allPossibleMissions.Remove(missionInProgress);
                    missionSelection.Add(missionInProgress);
                }

                addedCriticalMission = true;
            }
            else if (!addedRiskyMission)
            {
                // Figure out the average risk of all missions
                float totalRisk = 0.0f;
                foreach (CampaignMissionData check in allPossibleMissions)
                {
                    totalRisk += check.m_riskValue;
                }

                float averageRisk = totalRisk / allPossibleMissions.Count;

                List<CampaignMissionData> riskLessMissions = new List<CampaignMissionData>();
                foreach (CampaignMissionData check in allPossibleMissions)
                {
                    if (check.m_riskValue < averageRisk)
                    {
                        riskLessMissions.Add(check);
                    }
                }

                if (riskLessMissions.Count > 0)
                {
                    CampaignMissionData result = riskLessMissions[Random.Range(0, riskLessMissions.Count)];
                    allPossibleMissions.Remove(result);
                    missionSelection.Add(result);
                }

                addedRiskyMission = true;
            }
            else
            {
                // Filter based on not being played recently
                List<CampaignMissionData> notPlayedLately = new List<CampaignMissionData>();
                foreach (CampaignMissionData check in allPossibleMissions)
                {
                    if (saveData.GetNumMissionsSince(check) >= 2 || check.IsDynamic())
                    {
                        notPlayedLately.Add(check);
                    }
                }

                if (notPlayedLately.Count > 0)
                {
                    CampaignMissionData result = notPlayedLately[Random.Range(0, notPlayedLately.Count)];
                    allPossibleMissions.Remove(result);
                    missionSelection.Add(result);
                }
                else
                {
                    if (missionSelection.Count >= 3)
                    {
                        break;
                    }

                    CampaignMissionData result = allPossibleMissions[Random.Range(0, allPossibleMissions.Count)];
                    allPossibleMissions.Remove(result);
                    missionSelection.Add(result);
                }
            }
        }

        return missionSelection;
    }
}
