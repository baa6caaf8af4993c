/*
 * Dynamic-mission version of the clear-all-enemies objective. SetUp stores the mission data whose
 * target area it watches. RunUpdateCheck marks it complete once enemies have been seen in that
 * area and the enemy list has then stayed empty, with no spawners running, for more than 7.5
 * seconds. Being away from the area only resets the completion wait and never fails the objective;
 * the state is InProgress until complete.
 */
using UnityEngine;

public class MissionObjectiveClearAllEnemiesDynamic : MissionObjectiveDynamic
{
    private bool m_hasBeenCompleted;
    private float m_completionTime;
    private MissionDataDynamic m_forMission;
    /// <summary>
    /// Unlike the completion timer, this flag is never cleared, so enemies seen on an earlier stay
    /// in the area still count after returning.
    /// </summary>
    private bool m_hasStarted;

    public override void SetUp(MissionDataDynamic missionData, MissionPrefab missionPrefab)
    {
        // SetUp must run before any area or update check, since GetAssociatedArea reads the stored
        // mission data.
        m_forMission = missionData;
    }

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
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_destroy_fighters").GetProcessed();
    }

    public override void RunUpdateCheck()
    {
        if (!m_hasBeenCompleted)
        {
            if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == GetAssociatedArea())
            {
                int numEnemies = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count;

                if (numEnemies != 0)
                {
                    m_hasStarted = true;
                }

                // The wait builds only on frames meeting every condition; one frame with an enemy
                // or a running spawner restarts it from zero.
                if (m_hasStarted && numEnemies == 0 && !JalreFen.Singleton<TargetManager>.Instance.GetActiveSpawnersRunning())
                {
                    m_completionTime += Time.deltaTime;
                    if (m_completionTime > 7.5f)
                    {
                        m_hasBeenCompleted = true;
                    }
                }
                else
                {
                    m_completionTime = 0f;
                }
            }
            else
            {
                m_completionTime = 0f;
            }
        }
        base.RunUpdateCheck();
    }

    public override AreaData GetAssociatedArea()
    {
        return m_forMission.GetTargetArea();
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }
}
