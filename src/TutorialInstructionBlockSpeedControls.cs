/*
 * Sets the game-speed controls blocked or unblocked per m_setBlocked on the first Run and
 * finishes; nothing is undone at finish.
 */
using UnityEngine;

public class TutorialInstructionBlockSpeedControls : TutorialInstructionBase
{
    [SerializeField]
    private bool m_setBlocked;

    public override void DoBegin()
    {
    }

    public override void DoFinish()
    {        
    }

    public override InstructionBaseRunResult Run()
    {
        JalreFen.Singleton<GameSpeedControls>.Instance.SetSpeedControlsBlocked(m_setBlocked);
        return InstructionBaseRunResult.IsFinished;        
    }
}
