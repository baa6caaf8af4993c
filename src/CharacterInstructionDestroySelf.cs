/*
 * Removes an avatar by destroying its game object on the first Run; the instruction cannot be
 * cancelled, and Run never reports finished.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class CharacterInstructionDestroySelf : CharacterInstructionBase
{
    public CharacterInstructionDestroySelf(CharacterAvatar avatar) : base(avatar)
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
        UnityEngine.Object.Destroy(GetAvatar().gameObject);
        return InstructionBaseRunResult.IsStillRunning;
    }
}
