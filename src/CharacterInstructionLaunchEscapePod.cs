/*
 * Runs the pod launch once the character has reached an escape pod station. Each frame plays the
 * at-station animation. EjectPod is triggered once, when the pod is Normal and the character is at
 * it. The instruction then waits while the pod is PreppingLaunch, cancelling the ejection and
 * sending the character back to its earlier station if the evacuate flag is cleared. Any other pod
 * state ends the instruction, and finish and cancel both clear the evacuate flag.
 */
using UnityEngine;

public class CharacterInstructionLaunchEscapePod : CharacterInstructionBase
{
    private EscapePodStation m_escapePod;
    private bool m_startedEjection;
    private Station m_returnToStation;

    public CharacterInstructionLaunchEscapePod(CharacterAvatar ca, EscapePodStation eps, Station returnToStation = null)
        : base(ca)
    {
        m_escapePod = eps;
        m_returnToStation = returnToStation;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        base.DoCancel();
        m_escapePod.CancelEjection();
        GetAvatar().GetInMissionController().SetShouldEvacuate(false);
    }

    public override void DoFinish()
    {
        base.DoFinish();
        GetAvatar().GetInMissionController().SetShouldEvacuate(false);
    }

    public override InstructionBaseRunResult Run()
    {
        this.GetAvatar().GetAnimation().SetAtStation();
        // If the character is not at this pod or the pod is not Normal, this step is skipped; with
        // any state other than PreppingLaunch, the instruction then finishes at once.
        if(!m_startedEjection && m_escapePod.GetState() == EscapePodStation.State.Normal && GetAvatar().GetInMissionController().GetCurrentStation() == m_escapePod)
        {
            m_startedEjection = true;
            m_escapePod.EjectPod();
            return InstructionBaseRunResult.IsStillRunning;
        }

        if(m_escapePod.GetState() == EscapePodStation.State.PreppingLaunch)
        {
            if(!this.GetAvatar().GetInMissionController().GetShouldEvacuate())
            {
                m_escapePod.CancelEjection();
                if(m_returnToStation != null)
                {
                    var option = m_returnToStation.GetInteraction(GetAvatar());
                    if(option != null)
                    {
                        // The character returns only if the station still offers it an interaction
                        // and no other contract is held on it.
                        if(m_returnToStation.GetNumCurrentContracts() == 0)
                        {
                            var ocontract = m_returnToStation.CreateContract(GetAvatar(), option);
                            GetAvatar().GetInMissionController().GiveInteractionOrder(ocontract);
                        }
                    }
                }

                return InstructionBaseRunResult.IsFinished;
            }
            return InstructionBaseRunResult.IsStillRunning;
        }

        return InstructionBaseRunResult.IsFinished;
    }
}
