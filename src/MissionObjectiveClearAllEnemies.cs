/*
 * An objective that completes once the enemy team has stayed empty in its area for more than 7.5
 * seconds, with no spawners running and m_minimumTime passed. RunUpdateCheck drives the state.
 * Leaving the area either fails the objective or, when a reach-area objective is linked,
 * uncompletes that objective and restarts the wait. OnDisable is overridden as empty, so disabling
 * never removes this objective from ObjectiveManager.
 */
using UnityEngine;

public class MissionObjectiveClearAllEnemies : MissionObjectiveBase
{
    [SerializeField]
    private AreaData m_forArea;

    [SerializeField]
    private bool m_waitForEnemiesToExist;

    [SerializeField]
    private float m_minimumTime;

    [SerializeField]
    private MissionObjectiveReachArea m_reachAreaOptional;

    private ObjectiveManager.MissionObjectiveState m_state;
    private float m_completionTime;
    private bool m_hasStarted;
    private float m_timer;

    protected override void OnDisable()
    {

    }

    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        return m_state;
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
        if (m_state == ObjectiveManager.MissionObjectiveState.InProgress)
        {

            // The minimum-time counter runs in any area while the objective is in progress.
            m_timer += Time.deltaTime;

            // Without m_waitForEnemiesToExist the wait starts at once. With it, at least one enemy
            // must be seen in the area first, so an area that starts empty does not complete.
            if (!m_waitForEnemiesToExist)
            {
                m_hasStarted = true;
            }

            if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == GetAssociatedArea())
            {
                int numEnemies = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count;

                if(numEnemies != 0){
                    m_hasStarted = true;
                }

                // Every condition must hold on each frame; any enemy, any running spawner or too
                // little elapsed time resets the 7.5 second wait to zero.
                if (m_hasStarted && numEnemies == 0 && m_timer > m_minimumTime && !JalreFen.Singleton<TargetManager>.Instance.GetActiveSpawnersRunning())
                {
                    m_completionTime += Time.deltaTime;
                    if (m_completionTime > 7.5f)
                    {
                        m_state = ObjectiveManager.MissionObjectiveState.Complete;
                    }
                }
                else
                {
                    m_completionTime = 0f;
                }
            }
            else
            {
                if (m_reachAreaOptional != null)
                {
                    // Leaving the area with a linked reach-area objective sends the player back to
                    // reach it and requires enemies to appear again before completion.
                    m_reachAreaOptional.Uncomplete();
                    m_hasStarted = false;
                    m_completionTime = 0f;
                }
                else
                {
                    m_state = ObjectiveManager.MissionObjectiveState.Failed;
                }
            }
        }

        base.RunUpdateCheck();
    }

    public override AreaData GetAssociatedArea()
    {
        // With no area set, the current area is returned, so the in-area check always passes and
        // the leave-area branch never runs.
        if(m_forArea == null)
        {
            return JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
        }

        return m_forArea;
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }
}
