/*
 * Triggers a grenade throw: the first run calls the grenade attack's throw and reports finished.
 * Begin subscribes handlers to the avatar's animation enter and exit events, and finish
 * unsubscribes them. When the ThrowingGrenade state exits, the optional completion callback is
 * invoked.
 */
using UnityEngine;

public class CharacterInstructionDoGrenadeThrow : CharacterInstructionBase {
    private CharacterGrenadeAttack m_grenadeAttackTMP;
    private System.Action m_onComplete;
    private bool m_hasStarted;
    private bool m_isDone;
    public CharacterInstructionDoGrenadeThrow(CharacterAvatar ca, CharacterGrenadeAttack grenadeAttackTMP, System.Action onAnimComplete = null) : base(ca) {
        m_grenadeAttackTMP = grenadeAttackTMP;
        m_onComplete = onAnimComplete;
        m_isDone = false;
    }
    /// <summary>
    /// The instruction cannot be cancelled, so the subscribed handlers are removed only in
    /// DoFinish.
    /// </summary>
    public override bool CanCancel() {
        return false;
    }
    public override void DoBegin() {
        GetAvatar().GetAnimation().OnExitState += ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState += EnterAnimReceive;
    }
    private void ExitAnimReceive(AnimatorStateInfo asi) {
        if (asi.IsName("ThrowingGrenade")) {
            // onAnimComplete defaults to null, so the callback is checked before it is invoked.
            if (m_onComplete != null) {
                m_onComplete();
            }
            m_isDone = true;
        }
    }
    private void EnterAnimReceive(AnimatorStateInfo asi) {
        if (asi.IsName("ThrowingGrenade")) {
            m_hasStarted = true;
        }
    }
    public override void DoFinish() {
        GetAvatar().GetAnimation().OnExitState -= ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState -= EnterAnimReceive;
    }

    public override InstructionBaseRunResult Run() {
        m_grenadeAttackTMP.ThrowGrenade();
        return InstructionBaseRunResult.IsFinished;
    }
}
