/*
 * Runs a one-shot tutorial step that turns protection on or off, following m_setOn, for the
 * reactor, shields, crew, the oxygen, gravity and shield-recharger systems, two engines and every
 * power conduit. Reactor, shield and crew health get the nearly-invincible setting, and the other
 * systems get full invincibility. DoFinish undoes none of it, so another step of this kind with
 * m_setOn false is needed to switch it off.
 */
using UnityEngine;

public class TutorialInstructionSetCrewAndShipHealthSettings : TutorialInstructionBase
{
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField] private bool m_setOn = false;

    public override void DoBegin()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetHealthStatus().SetNearlyInvincible(m_setOn);

        foreach (ShipShieldDamageable shield in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShields())
            shield.SetNearlyInvincible(m_setOn);

        // Only the crew that GetAllCrew returns when DoBegin runs are changed.
        foreach(CharacterAvatar character in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
            character.GetHealthState().SetNearlyInvincible(m_setOn);

        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetOxygenSystem().SetInvincible(m_setOn);
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().GetSystemHealth().SetInvincible(m_setOn);
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShieldRecharger().GetSystemHealth().SetInvincible(m_setOn);
        // Engines 0 and 1 are indexed directly, so the ship needs at least two engines; any
        // further engines are left unchanged.
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetEngines()[0].SetInvincible(m_setOn);
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetEngines()[1].SetInvincible(m_setOn);

        foreach (PowerConduitInteractive conduit in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAllPowerConduits())
            conduit.SetInvincible(m_setOn);
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
