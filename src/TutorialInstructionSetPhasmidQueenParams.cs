/*
 * Runs a one-shot tutorial step whose Run finds the PhasmidQueenController under the set area's
 * information object and applies its settings. DoBegin and DoFinish do nothing.
 */
using UnityEngine;

public class TutorialInstructionSetPhasmidQueenParams : TutorialInstructionBase
{
    [SerializeField] private AreaData m_area;
    [SerializeField] private bool m_setActive;
    [SerializeField] private bool m_setOpen;
    [SerializeField] private bool m_doReleaseSpores;
    [SerializeField] private bool m_activateWormhole;

    public override void DoBegin()
	{

	}

	public override void DoFinish()
    {
	}

	public override InstructionBaseRunResult Run()
    {
        PhasmidQueenController controller = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_area).GetComponentInChildren<PhasmidQueenController>();
        // Enabled and open are always set to the set values. Spores and the wormhole are triggered
        // only when their flags are true.
        controller.SetQueenEnabled(m_setActive);
        controller.SetOpen(m_setOpen);
        if (m_doReleaseSpores)
        {
            controller.ReleaseSpores();
        }
        if (m_activateWormhole)
        {
            controller.ActivateWormhole();
        }
        return InstructionBaseRunResult.IsFinished;
    }
}
