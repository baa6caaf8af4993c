/*
 * Makes every enemy ship target flee and clears its tag in DoBegin; each target must carry a
 * NonPlayerShipStandardAIPlaylist component. Run finishes on its first call, and DoFinish does
 * nothing.
 */
using UnityEngine;

public class TutorialInstructionFleeFighters : TutorialInstructionBase
{
    public override void DoBegin()
    {
        foreach( TargetIdentifier t in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
        {
            t.GetComponent<NonPlayerShipStandardAIPlaylist>().Flee();
            t.GetTaggableItem().ClearTag();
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
