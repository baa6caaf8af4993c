/*
 * Motion instruction whose Run always reports it is still running, so it never ends on its own. It
 * can be cancelled at any time, and its begin, cancel and finish hooks do nothing.
 */
using UnityEngine;

public class PlayerShipMotionInstructionAnimation : PlayerShipMotionInstructionBase {

    private Animation m_animation;
    private AnimationClip m_animationCilp;
    private Transform m_toFollow;

    public PlayerShipMotionInstructionAnimation(ShipSystems shipSystems, Animation an, AnimationClip ac, Transform toFollow, float blendTime) : base(shipSystems) {
        

    }

    public override bool CanCancel() {
        return true;
    }

    public override void DoCancel() {
        
    }

    public override void DoBegin() {
        
    }

    public override void DoFinish() {
        
    }

    public override InstructionBaseRunResult Run() {


        return InstructionBaseRunResult.IsStillRunning;
    }
}
