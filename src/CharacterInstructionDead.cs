/*
 * Holds a dead crew member in the collapsed animation: the instruction cannot be cancelled, and
 * Run sets the collapse on every call and never reports finished, so it remains the running
 * instruction.
 */
using UnityEngine;

public class CharacterInstructionDead : CharacterInstructionBase
{
    public CharacterInstructionDead(CharacterAvatar avatar) : base(avatar)
    {
    }

    public override bool CanCancel()
    {
        return false;
    }

    public override void DoCancel()
    {
    }

    public override void DoBegin()
    {
    }

    public override void DoFinish()
    {
    }

    public override InstructionBaseRunResult Run()
    {
        GetAvatar().GetAnimation().SetCollapsed();
        return InstructionBaseRunResult.IsStillRunning;
    }
}
