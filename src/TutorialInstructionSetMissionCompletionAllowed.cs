/*
 * Runs a one-shot tutorial step that sets whether the mission end is blocked, with true blocking
 * it. The work is done in Run, not DoBegin, and the step finishes in that same call.
 */
using UnityEngine;

public class TutorialInstructionSetMissionCompletionAllowed : TutorialInstructionBase
{
    [SerializeField] private bool m_blockMissionCompletion = false;

    public override void DoBegin()
    {
        
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        JalreFen.Singleton<MissionEndDetection>.Instance.SetMissionEndBlocked(m_blockMissionCompletion);

		return InstructionBaseRunResult.IsFinished;
    }
}
