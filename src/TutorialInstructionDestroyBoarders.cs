/*
 * Removes every enemy boarder by destroying the game object of each enemy target's avatar in
 * DoBegin; Run finishes on its first call, and DoFinish does nothing.
 */
using UnityEngine;

public class TutorialInstructionDestroyBoarders : TutorialInstructionBase
{
    public override void DoBegin()
    {
        foreach( OnBoardTarget t in JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam))
        {
            GameObject.Destroy(t.GetAvatar().gameObject);
        }
    }

    public override void DoFinish()
    {
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;        
    }
}
