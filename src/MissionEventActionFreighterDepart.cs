/*
 * Sends a freighter toward the hyperspace waypoint that leads from its current area to
 * m_targetArea. A coroutine queues the navigation instruction and deactivates the freighter once
 * its instruction runner reports idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MissionEventActionFreighterDepart : MissionEventAction
{
	[SerializeField] private AreaData m_targetArea;
	[SerializeField] private NonPlayerShipFreighterBehaviour m_freighter;
	[SerializeField] private FreighterInstructionNavigateToHyperspaceWaypointStandalone m_navigateToWaypointStandalone;

	public override void PerformAction() {
		// The waypoint is looked up in the freighter's own tracked area, not the player's current
		// area.
		HyperspaceWaypoint targetWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_freighter.GetObjectTracker().GetCurrentAreaData()).FindWaypoint(m_targetArea);
		m_navigateToWaypointStandalone.SetWaypoint(targetWaypoint);
		m_freighter.EnableManualMode();

		StartCoroutine(DoFreighterDepart());
	}

	private IEnumerator DoFreighterDepart() {
		// Other cancellable instructions are cancelled so navigation runs first.
		m_freighter.GetInstructionRunner().QueueAction(m_navigateToWaypointStandalone, cancelOthers: true);

		// Waiting one frame first lets the queued instruction start before idleness is polled.
		yield return null;
		while (!m_freighter.GetInstructionRunner().IsIdle()) {
			yield return null;
		}

		m_freighter.gameObject.SetActive(false);
	}
}
