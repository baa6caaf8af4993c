/*
 * Plays a rifle shot, requesting firing on each run until one of the rifle fire states (FireRifle,
 * HoldRifleFire or HoldRifleFireZeroG) is entered. It finishes once every entered state has
 * exited. The enter and exit handlers, added on begin and removed on finish, count fire states
 * entered but not yet exited and call the optional completion callback on each exit.
 */
using UnityEngine;

public class CharacterInstructionDoRifleAttack : CharacterInstructionBase {
    private System.Action m_onComplete;
    private bool m_hasStarted;
    private int m_isDone;
    public CharacterInstructionDoRifleAttack(CharacterAvatar ca, System.Action onAnimComplete = null) : base(ca) {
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
        if (asi.IsName("FireRifle") || asi.IsName("HoldRifleFire") || asi.IsName("HoldRifleFireZeroG")) {
            if (m_onComplete != null) {
                m_onComplete();
            }
            m_isDone--;
        }
    }
    private void EnterAnimReceive(AnimatorStateInfo asi) {
        if (asi.IsName("FireRifle") || asi.IsName("HoldRifleFire") || asi.IsName("HoldRifleFireZeroG")) {
            m_hasStarted = true;
            m_isDone++; //using as int because was breaking when two enters and 1 exit.
        }
    }
    public override void DoFinish() {
        GetAvatar().GetAnimation().OnExitState -= ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState -= EnterAnimReceive;
    }
    public override InstructionBaseRunResult Run() {
        if (!m_hasStarted) {
            GetAvatar().GetAnimation().SetFiring();
        }
        // Checking m_hasStarted keeps the initial count of 0 from finishing the instruction before
        // firing begins. After two enters and one exit the count is 1, so it keeps running.
        if (m_hasStarted && m_isDone == 0) {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
