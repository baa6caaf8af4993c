/*
 * Fires balance-driven groupings on a countdown. Update lowers m_counter each frame and calls
 * TriggerEvent whenever it is negative, which includes the first frame because the counter starts
 * at 0. TriggerEvent runs the first allowed grouping whose filter passes and may register a
 * difficulty influence. It then resets the counter to that grouping's minimum wait plus a delay
 * that grows with each event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionEventEvaluateBalanceStateTimeByDifficulty : MonoBehaviour {

	[Serializable]
	public class Grouping {
		[SerializeField]
		public MissionEventAction[] m_actionsToFire;
		[SerializeField]
		public bool m_repeatableAction;
		[SerializeField]
		public BalanceReactionFilter m_filter;
		[SerializeField]
		public float m_instantAdjustDifficulty;
		[SerializeField]
		public float m_instantAdjustDifficultyWeight;
		/// <summary>
		/// Base seconds before the next TriggerEvent after this grouping fires.
		/// </summary>
		[SerializeField]
		public float m_minimumWaitBeforeAnotherAction;
		[SerializeField]
		public bool m_requiresFightersPresent = false;

		[SerializeField]
		public string m_debugInfoName = "Untitled Action";
	}


	[SerializeField]
	private Grouping[] m_groupingOrdered;

	[SerializeField]
	private bool m_resetOnRevisitArea;

	/// <summary>
	/// Extra seconds added to the wait for each earlier event.
	/// </summary>
	[SerializeField]
	private float m_delayIncreaseOnEachEvent;



	private List<Grouping> m_firedGroupings = new List<Grouping>();

	private float m_counter;
	private int m_numRepeats;

	private List<BalanceReactionState.DebugInfo> m_debugInfoSpawns = new List<BalanceReactionState.DebugInfo>();


	/// <summary>
	/// Resetting the counter to 0 makes the next Update try to trigger at once.
	/// </summary>
	private void OnEnable() {
		if ( m_resetOnRevisitArea ) {
			m_firedGroupings.Clear();
			m_counter = 0f;
			m_numRepeats = 0;
		}
	}

	public void TriggerEvent() {
		foreach (Grouping group in m_groupingOrdered) {
			if (group.m_filter.Passes()) {

				bool allowed = true;
				if (group.m_repeatableAction == false) {
					if (m_firedGroupings.Contains(group)) {
						allowed = false;
					}
				}

				// A grouping needing fighters is skipped when none are active, and a
				// non-repeatable one is only marked fired once it actually runs.
				if (group.m_requiresFightersPresent && allowed && JalreFen.Singleton<TargetManager>.Instance.GetNumActiveEnemies() == 0) {
					allowed = false;
				}

				if (allowed == false) {
					// A blocked grouping lets the search go on to later ones.
					continue;
				}

				if (group.m_repeatableAction == false) {
					m_firedGroupings.Add(group);
				}

				// All actions run synchronously in this frame, with no waits between them.
				foreach (MissionEventAction action in group.m_actionsToFire) {
					action.PerformAction();
				}


				if (group.m_instantAdjustDifficulty != 0f) {
					BalanceReactionState.BalanceInfluence bi = new BalanceReactionState.BalanceInfluence(group.m_instantAdjustDifficulty, 60f, true, group.m_instantAdjustDifficultyWeight, group.m_debugInfoName);
					JalreFen.Singleton<BalanceReactionState>.Instance.RegisterBalanceInfluence(bi);
				}

				// With a 10 s minimum wait and a 2 s increase, the third event is followed by a 10
				// + 2 × 2 = 14 s wait.
				m_counter = group.m_minimumWaitBeforeAnotherAction + m_delayIncreaseOnEachEvent * m_numRepeats;
				m_numRepeats++;

				break;
			}
		}
	}


	void Update() {
		m_counter -= Time.deltaTime;
		// While no grouping qualifies, the counter stays negative, so TriggerEvent is retried
		// every frame.
		if (m_counter < 0f) {
			TriggerEvent();
		}
	}
}
