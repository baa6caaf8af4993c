/*
 * Keeps a character collapsed for as long as its health state reports Incapacitated, and refuses
 * cancellation during that time. It finishes on the first Run after the state changes.
 */
using UnityEngine;

public class CharacterInstructionIncapacitated : CharacterInstructionBase
{
    public CharacterInstructionIncapacitated(CharacterAvatar avatar) : base(avatar)
    {
    }

    public override bool CanCancel ()
    {
        if(GetAvatar().GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated)
        {
            return false;
        }
        return true;
    }

    public override void DoCancel ()
    {
        
    }

    public override void DoBegin ()
    {
        
    }

    public override void DoFinish ()
    {
        
    }

    public override InstructionBaseRunResult Run ()
    {
        if(GetAvatar().GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated)
        {
            // The collapse animation is requested on every frame while the character stays
            // incapacitated.
            GetAvatar().GetAnimation().SetCollapsed();
            return InstructionBaseRunResult.IsStillRunning;
        }
        return InstructionBaseRunResult.IsFinished;
    }
}
