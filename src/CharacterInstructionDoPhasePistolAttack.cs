/*
 * Plays one phase pistol shot from the holster. Enter and exit handlers on the avatar's animation
 * events count the holster fire states, both normal and zero-gravity. Run keeps the holster item
 * held and requests firing until the first entry, then finishes once every entered fire state has
 * exited.
 */
using UnityEngine;

public class CharacterInstructionDoPhasePistolAttack : CharacterInstructionBase {
    private System.Action m_onComplete;
    private bool m_hasStarted;
    /// <summary>
    /// Counts fire states entered but not yet exited: each entry adds one and each exit subtracts
    /// one.
    /// </summary>
    private int m_isDone;
    public CharacterInstructionDoPhasePistolAttack(CharacterAvatar ca, System.Action onAnimComplete) : base(ca) {
        m_onComplete = onAnimComplete;
    }
    public override bool CanCancel() {
        return false;
    }
    public override void DoBegin() {
        GetAvatar().GetAnimation().OnExitState += ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState += EnterAnimReceive;
    }
    private void ExitAnimReceive(AnimatorStateInfo asi) {
        if (asi.IsName("HolsterItemFire") || asi.IsName("HolsterItemFireZeroG")) {
            // The callback runs on every exit of a fire state, so two exits call it twice.
            if (m_onComplete != null) {
                m_onComplete();
            }
            m_isDone--;
        }
    }
    private void EnterAnimReceive(AnimatorStateInfo asi) {
        if (asi.IsName("HolsterItemFire") || asi.IsName("HolsterItemFireZeroG")) {
            m_hasStarted = true;
            m_isDone++; //using as int because was breaking when two enters and 1 exit.
        }
    }
    public override void DoFinish() {
        GetAvatar().GetAnimation().OnExitState -= ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState -= EnterAnimReceive;
    }
    public override InstructionBaseRunResult Run() {
        GetAvatar().GetAnimation().SetIsHoldingHolsterItem();
        if (!m_hasStarted) {
            GetAvatar().GetAnimation().SetFiringHolster();
            
        }
        // Example: enter, enter, exit leaves the count at 1, so the instruction keeps running; a
        // second exit brings it to 0 and it finishes. The count is also 0 before any entry, which
        // is why m_hasStarted is checked too.
        if (m_hasStarted && m_isDone == 0) {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
