/*
 * Plays one melee attack. Each run requests the melee animation, optionally mirrored, until the
 * Melee01 state has been entered, and the instruction finishes once that state has exited.
 * Handlers on the avatar's animation state events, added on begin and removed on finish, set the
 * started and done flags and invoke the completion callback.
 */
using UnityEngine;

public class CharacterInstructionDoMeleeAttack : CharacterInstructionBase {
    private System.Action m_onComplete;
    private bool m_hasStarted;
    private bool m_isDone;
    private bool m_mirrorPunch;
    public CharacterInstructionDoMeleeAttack(CharacterAvatar ca, System.Action onAnimComplete, bool mirrorPunch) : base(ca) {
        m_onComplete = onAnimComplete;
        m_isDone = false;
        m_mirrorPunch = mirrorPunch;
    }
    public override bool CanCancel() {
        return false;
    }
    public override void DoBegin() {
        GetAvatar().GetAnimation().OnExitState += ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState += EnterAnimReceive;
    }
    /// <summary>
    /// The callback fires before the done flag is set, so it has already run by the time the next
    /// Run reports finished.
    /// </summary>
    private void ExitAnimReceive(AnimatorStateInfo asi) {
        if (asi.IsName("Melee01")) {
            if (m_onComplete != null) {
                m_onComplete();
            }
            m_isDone = true;
        }
    }
    private void EnterAnimReceive(AnimatorStateInfo asi) {
        if (asi.IsName("Melee01")) {
            m_hasStarted = true;
        }
    }
    public override void DoFinish() {
        // Both animation handlers are removed here.
        GetAvatar().GetAnimation().OnExitState -= ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState -= EnterAnimReceive;
    }
    public override InstructionBaseRunResult Run() {
        // Flipping is requested on every run while mirrored, not just once.
        if(m_mirrorPunch) {
            GetAvatar().GetAnimation().SetFlipped();
        }
        // The attack is requested again on each run until the enter event confirms it started, so
        // a request that does not take effect at once is repeated.
        if (!m_hasStarted) {


            GetAvatar().GetAnimation().SetAttackingMelee();
        }
        if (m_isDone) {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
