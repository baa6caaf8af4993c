/*
 * Makes all of the ship's power conduits briefly invulnerable, then restores the oxygen system,
 * gravity generator and shield recharger to full health.
 */
using UnityEngine;

public class MissionEventActionBuffHiddenHealthSystems : MissionEventAction
{
    public override void PerformAction()
    {
        foreach (var pc in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAllPowerConduits())
        {
            pc.SetInvulnerableShort();
        }

        ShipSystemHealth shsBreach = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetOxygenSystem();
        // Destroyed systems are skipped, so only systems that are damaged but still standing are
        // healed to full.
        if (!shsBreach.IsDestroyed())
        {
            shsBreach.SetHealthNormalised(1.0f);
        }

        ShipSystemHealth shsGrav = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().GetSystemHealth();
        if (!shsGrav.IsDestroyed())
        {
            shsGrav.SetHealthNormalised(1.0f);
        }

        ShipSystemHealth shsRecharger = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShieldRecharger().GetSystemHealth();
        if (!shsRecharger.IsDestroyed())
        {
            shsRecharger.SetHealthNormalised(1.0f);
        }
    }
}
