/*
 * Objective that completes once the champion has spawned and the player's current area is the
 * mission's target area. The spawner's event sets a flag, and RunUpdateCheck tests both conditions
 * on each call. SetUp must supply mission data before GetText, GetAssociatedArea or an update
 * check after the spawn, since each of them reads it. Completion is latched and nothing here
 * clears it.
 */
using UnityEngine;

public class MissionObjectiveLocateChampionDynamic : MissionObjectiveDynamic
{
    [SerializeField] private PhasmidChampionSpawnerDynamicMission m_spawner;

    private bool m_hasBeenCompleted;
    private bool m_hasSpawned;
    private float m_completionTime;
    
    private MissionDataDynamic m_missionData;

    private void Awake()
    {
        m_spawner.OnChampionSpawn += OnSpawn;
    }

    private void OnSpawn()
    {
        m_hasSpawned = true;
    }

    public override void SetUp(MissionDataDynamic missionData, MissionPrefab missionPrefab)
    {
        m_missionData = missionData;
    }

    /// <summary>
    /// Never reports Failed; the objective stays InProgress until the latch in RunUpdateCheck is
    /// set.
    /// </summary>
    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        if (m_hasBeenCompleted)
        {
            return ObjectiveManager.MissionObjectiveState.Complete;
        }

        return ObjectiveManager.MissionObjectiveState.InProgress;
    }
    
    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
    }
    
    public override ProcessedLanguageData.ProcessedString GetText()
    {
        // The champion's name is itself a named-text key; it is looked up and processed before
        // being inserted into the objective text.
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_locate_champion")
            .GetProcessed(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_missionData.GetPhasmidChampion().GetName()).GetProcessed());
    }

    public override void RunUpdateCheck()
    {
        if (!m_hasBeenCompleted)
        {
            // Being in the target area before the spawn does not count; the test repeats on each
            // call until both conditions hold together.
            if (m_hasSpawned)
            {
                if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == GetAssociatedArea())
                {
                    m_hasBeenCompleted = true;
                }
            }
        }
        
        // The base check runs after this call's completion test, so it sees the updated flag.
        base.RunUpdateCheck();
    }

    public override AreaData GetAssociatedArea()
    {
        return m_missionData.GetTargetArea();
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }
}
