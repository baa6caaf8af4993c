/*
 * With probability m_chance, picks one of three ship systems (oxygen, gravity generator, shield
 * recharger) that is not destroyed, not already unreliable and has unreliability active, and marks
 * it unreliable. When no system qualifies, nothing changes.
 */
using UnityEngine;

public class MissionEventActionForceSystemUnreliable : MissionEventAction {

	[SerializeField]
	float m_chance;

	public override void PerformAction() {
		// Random.Range with floats includes both ends, so a chance of 1 always passes; a chance of
		// 0.25 passes on about a quarter of calls.
		if (UnityEngine.Random.Range(0f, 1f) <= m_chance) {
			//Select a random working system
			ShipSystemHealth[] systems = new ShipSystemHealth[] {

				JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetOxygenSystem(),
				JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().GetSystemHealth(),
				JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShieldRecharger().GetSystemHealth(),
			};

			System.Collections.Generic.List<ShipSystemHealth> validHealthSystems = new System.Collections.Generic.List<ShipSystemHealth>();
			foreach (ShipSystemHealth sys in systems) {
				if (!sys.IsDestroyed() && !sys.IsUnreliable() && sys.UnreliableIsActive()) {
					validHealthSystems.Add(sys);
				}
			}

			if (validHealthSystems.Count > 0) {
				// The int overload excludes its upper bound, so each qualifying system is equally
				// likely.
				validHealthSystems[UnityEngine.Random.Range(0, validHealthSystems.Count)].SetUnreliable(true);
			}
		}
	}
}
