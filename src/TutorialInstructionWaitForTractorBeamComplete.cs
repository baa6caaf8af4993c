/*
 * Tutorial step that waits for the ship's tractor beam to finish. On begin it can lock the player
 * to a cargo bay CCTV view, blocking controls and hiding the UI. It also pushes a feature block
 * mask that finish pops again. Finish undoes the camera setup in reverse order and clears
 * registered requests. Run ends the step once the beam is inactive and the blocking item matches
 * the chosen mode.
 */
using UnityEngine;
using JalreFen;

public class TutorialInstructionWaitForTractorBeamComplete : TutorialInstructionBase
{
    [SerializeField]
    bool m_doCargoBayCamera = true;

    [SerializeField]
    GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    /// <summary>
    /// When true, the step waits for the beam to be idle with no blocking item; when false, it
    /// waits for the beam to be idle with a blocking item present.
    /// </summary>
    [SerializeField]
    bool m_isWaitForEmpty;

    public override void DoBegin()
    {
        if (m_doCargoBayCamera)
        {
            Singleton<ContextControl>.Instance.SetBlockControls(true);
            Singleton<ContextControl>.Instance.SetHideUI(true);
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetManuallyEnabled(true, 4);
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetLocked(true);
        }
        Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        if (m_doCargoBayCamera)
        {
            Singleton<ContextControl>.Instance.SetBlockControls(false);
            Singleton<ContextControl>.Instance.SetHideUI(false);
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetLocked(false);
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetManuallyEnabled(false, 4);
        }
        // Popped with the same mask that DoBegin pushed, so the two calls stay paired.
        Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);

        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        if (m_isWaitForEmpty)
        {
            if (!Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().IsTractorBeamActive() && Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetBlockingItem() == null)
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        else
        {
            if (!Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().IsTractorBeamActive() && Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetBlockingItem() != null)
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
