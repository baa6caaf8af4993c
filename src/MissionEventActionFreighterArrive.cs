/*
 * Brings a freighter into play after m_delay seconds. The action registers the defend objective,
 * puts the freighter in manual mode and hides it. A coroutine then queues a hyperjump arrival,
 * which cancels other instructions, followed by gate deployment. It shows the freighter and
 * signals the objective once the arrival instruction stops running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionEventActionFreighterArrive : MissionEventAction
{
	[SerializeField] private float m_delay;
	[SerializeField] private NonPlayerShipFreighterBehaviour m_freighter;
	[SerializeField] private MissionObjectiveDefendFreighter m_defendFreighterObjective;
	[SerializeField] private FreighterInstructionHyperjumpArriveStandalone m_hyperjumpInBehaviour;
	[SerializeField] private FreighterInstructionDeployHyperspaceGate m_deployGateInstruction;

	public override void PerformAction() {
		m_defendFreighterObjective.SignalRegisterFreighterObjective();
		m_freighter.EnableManualMode();
		m_freighter.gameObject.SetActive(false);

		StartCoroutine(DoFreighterArrive());
	}

	private IEnumerator DoFreighterArrive() {
		yield return new WaitForSeconds(m_delay);

		// The gate deployment is queued second without cancelling, so it runs after the arrival.
		m_freighter.GetInstructionRunner().QueueAction(m_hyperjumpInBehaviour, true);
		m_freighter.GetInstructionRunner().QueueAction(m_deployGateInstruction, false);
		m_freighter.DoDifferentAreaUpdate();
		// One frame passes after the area update before the freighter is reactivated.
		yield return null;
		m_freighter.gameObject.SetActive(true);

		while (m_hyperjumpInBehaviour.IsRunning()) {
			yield return null;
		}
		m_defendFreighterObjective.SignalFreighterObjectiveComplete();
	}
}
