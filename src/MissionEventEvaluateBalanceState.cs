/*
 * Schedules balance-driven mission events for an area. A counter climbs from a random offset to
 * m_timer and can then repeat every m_repeatTimer, and each expiry calls TriggerEvent. On enable
 * it may instead roll a break, which fires at once from the break groupings and skips the timed
 * first event. TriggerEvent starts the first eligible grouping's actions in a coroutine with waits
 * between them and may register a difficulty influence. Each enable reports a break or normal
 * event to BalanceReactionState, whose non-break count selects later break chances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MissionEventEvaluateBalanceState : MonoBehaviour {

	/// <summary>
	/// One candidate event: its actions, whether it may fire again, the filter gating it, an
	/// optional instant difficulty influence, and wait conditions for the gaps between actions.
	/// </summary>
	[Serializable]
	public class Grouping {
		[SerializeField]
		public MissionEventAction[] m_actionsToFire;
		[SerializeField]
		public bool m_repeatableAction;
		[SerializeField]
		public BalanceReactionFilter m_filter;
		/// <summary>
		/// A nonzero value registers a BalanceInfluence with the weight below when the grouping
		/// fires; 0 registers nothing.
		/// </summary>
		[SerializeField]
		public float m_instantAdjustDifficulty;
		[SerializeField]
		public float m_instantAdjustDifficultyWeight;

		[SerializeField]
		public string m_debugInfoName = "Untitled Action";

		/// <summary>
		/// Indexed by the gap after each action. The last entry covers all later gaps, and an empty
		/// array means SimpleGrouping everywhere.
		/// </summary>
		[SerializeField]
		public WaitCondition[] m_waitConditions;
	}


	/// <summary>
	/// When false, OnEnable never rolls a break and always registers a normal event.
	/// </summary>
	[SerializeField]
	private bool m_allowTakeABreakHere = true;
	/// <summary>
	/// When true, breaks are rolled only if the objective manager reports completion.
	/// </summary>
	[SerializeField]
	private bool m_allowBreakOnlyIfMissionCompleted = false;
	/// <summary>
	/// Multiplies the random roll rather than the chance. Because a break needs the roll below
	/// m_breakChance, 1.5 makes breaks less likely once the mission is complete.
	/// </summary>
	[SerializeField]
	private float m_missionCompletedBreakChanceMultiplier = 1.5f;


	/// <summary>
	/// Seconds the initial countdown must exceed, counted from the random offset set in Awake.
	/// </summary>
	[SerializeField]
	private float m_timer;
	/// <summary>
	/// Interval between repeat events, counted from 0 after each trigger.
	/// </summary>
	[SerializeField]
	private float m_repeatTimer;
	[SerializeField]
	private bool m_repeat;
	/// <summary>
	/// 0 means unlimited repeats; otherwise Update stops triggering after this many repeats.
	/// </summary>
	[SerializeField]
	private int m_maxRepeats = 1;
	[SerializeField]
	private Grouping[] m_groupingOrdered;
	/// <summary>
	/// Once m_takeABreak is set, these replace the ordered list for every TriggerEvent call,
	/// including repeats.
	/// </summary>
	[SerializeField]
	private Grouping[] m_groupingBreaks;
	/// <summary>
	/// Indexed by the number of non-break events so far, clamped to the last entry. An empty array
	/// disables breaks.
	/// </summary>
	[SerializeField]
	private float[] m_breakChance = new float[1];

	[SerializeField]
	private bool m_resetOnRevisitArea;
	/// <summary>
	/// The counter starts anywhere in ±7.5 s by default, so the first event comes between m_timer −
	/// 7.5 and m_timer + 7.5 seconds.
	/// </summary>
	[SerializeField]
	private float m_initialTimerRandomness = 7.5f;

	/// <summary>
	/// Range for SimpleGrouping waits and for the early-exit timer of FightersLowOrLongGrouping.
	/// </summary>
	[SerializeField]
	private float m_groupingInternalDelayRandomMin = 5f;
	[SerializeField]
	private float m_groupingInternalDelayRandomMax = 20f;
	/// <summary>
	/// Range for the overall cap on a FightersLowOrLongGrouping wait.
	/// </summary>
	[SerializeField]
	private float m_groupingInternalDelayRandomLongMin = 5f;
	[SerializeField]
	private float m_groupingInternalDelayRandomLongMax = 20f;

	/// <summary>
	/// When the difficulty adjust exceeds the threshold below, the roll is scaled by this. At 0.5
	/// it is halved, which makes a break more likely.
	/// </summary>
	[SerializeField]
	private float m_breakChanceMultiplierDifficulty = 0.5f;
	[SerializeField]
	private float m_breakChanceMultiplierThreshold = 0.4f;

	/// <summary>
	/// When the fastest route from mission start to target has four or more jumps, the break index
	/// moves one entry later.
	/// </summary>
	[SerializeField]
	private bool m_allowLongMissionBreakChancePushForward;
	/// <summary>
	/// When true, Update reports the seconds left until the next event to TargetManager on each
	/// frame.
	/// </summary>
	[SerializeField]
	private bool m_countTowardsIncomingEnemies = true;

	/// <summary>
	/// Wait timers drain at a rate lerped from this value at a 0–1 difficulty adjust of 0 to
	/// m_spreadTimerGoingBadly at 1. At 0.2, a 10 s wait takes 50 s.
	/// </summary>
	[SerializeField]
	private float m_spreadTimerGoingWell = 1f;
	[SerializeField]
	private float m_spreadTimerGoingBadly = 0.2f;


	/// <summary>
	/// Non-repeatable groupings that have already fired. The list is cleared only on enable when
	/// m_resetOnRevisitArea is set.
	/// </summary>
	private List<Grouping> m_firedGroupings = new List<Grouping>();

	/// <summary>
	/// Counts up toward m_timer, then restarts at 0 and counts toward m_repeatTimer.
	/// </summary>
	private float m_counter;
	/// <summary>
	/// Switches Update from the initial countdown to repeat mode. A break in OnEnable sets it, so
	/// the timed first event is skipped.
	/// </summary>
	private bool m_hasDoneInitialTime;
	private int m_numRepeats;

	private List<BalanceReactionState.DebugInfo> m_debugInfoSpawns = new List<BalanceReactionState.DebugInfo>();

	/// <summary>
	/// Once set, TriggerEvent draws from the break groupings; only a resetting OnEnable clears it.
	/// </summary>
	private bool m_takeABreak;


	/// <summary>
	/// Awake runs once, so without m_resetOnRevisitArea a re-enabled object keeps its counter and
	/// fired state.
	/// </summary>
	private void Awake() {
		m_counter = UnityEngine.Random.Range(-m_initialTimerRandomness, m_initialTimerRandomness);
	}
		
	public Grouping[] GetAllGroupings() {
		return m_groupingOrdered;
	}

	/// <summary>
	/// Each enable rolls a break or registers a normal event, whether or not the state was reset.
	/// </summary>
	private void OnEnable() {
		if ( m_resetOnRevisitArea ) {
			m_firedGroupings.Clear();
			m_counter = UnityEngine.Random.Range(-m_initialTimerRandomness, m_initialTimerRandomness);;
			m_hasDoneInitialTime = false;
			m_numRepeats = 0;
			m_takeABreak = false;
		}

		bool isChampionArea = JalreFen.Singleton<AreaManager>.Instance.WillChampionSpawnInArea(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData());
		bool checkBreakConditionMet = true;
		float breakChanceMultiplier = 1f;

		bool missionCompleted = JalreFen.Singleton<ObjectiveManager>.Instance.IsComplete();
		if ( missionCompleted == true ) {
			breakChanceMultiplier = m_missionCompletedBreakChanceMultiplier;
		}

		if (m_allowBreakOnlyIfMissionCompleted && !missionCompleted) {
			checkBreakConditionMet = false;
		}

		// A fast jump halves the roll multiplier, which makes a break more likely. The flag is
		// then cleared so only one enable uses it.
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetPilotStation().DidFastJump()) {
			breakChanceMultiplier *= 0.5f;
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetPilotStation().ResetDidFastJumpFlag();
		}

		// Breaks are never rolled in an area where a champion will spawn or in the mission's
		// target area.
		if (m_breakChance.Length > 0 && m_allowTakeABreakHere == true && isChampionArea == false && 
			checkBreakConditionMet == true &&
			(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() != JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetTargetArea())) {
			// With three chances and five non-break events, the index clamps to 2.
			int breakIndex = Mathf.Min(JalreFen.Singleton<BalanceReactionState>.Instance.GetNumberOfNonBreakEvents(), m_breakChance.Length-1);

			int targetJumpsCount = 0;
			JalreFen.Singleton<AreaManager>.Instance.GetFastestRoute(JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea(), JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetTargetArea(), out targetJumpsCount);

			if (m_allowLongMissionBreakChancePushForward && targetJumpsCount >= 4) {
				breakIndex = Mathf.Min(breakIndex + 1, m_breakChance.Length-1);
			}

			// Worked example: a roll of 0.6 × 1.5 gives 0.9. Above the difficulty threshold this
			// is halved to 0.45, which is a break if the chance at the index is 0.5.
			float breakChanceCalc = UnityEngine.Random.Range(0f, 1f) * breakChanceMultiplier;

			if (JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust() > m_breakChanceMultiplierThreshold) {
				breakChanceCalc *= m_breakChanceMultiplierDifficulty;
			}

			if (breakChanceCalc < m_breakChance[breakIndex]) {
				m_takeABreak = true;

				// TriggerEvent fires the break grouping at once. The counter is not reset, so any
				// repeat countdown continues from its current value.
				TriggerEvent();
				m_hasDoneInitialTime = true;
				JalreFen.Singleton<BalanceReactionState>.Instance.RegisterBreakEvent();
			} else {
				JalreFen.Singleton<BalanceReactionState>.Instance.RegisterNormalEvent();
			}
		} else {
			JalreFen.Singleton<BalanceReactionState>.Instance.RegisterNormalEvent();
		}
	}

	/// <summary>
	/// Called from Update and OnEnable. When no grouping qualifies, nothing fires.
	/// </summary>
	public void TriggerEvent() {
		// Only the first grouping whose filter passes and that may still fire is used.
		Grouping[] groupingsToCheck = m_takeABreak ? m_groupingBreaks : m_groupingOrdered;

		foreach (Grouping group in groupingsToCheck) {
			if (group.m_filter.Passes()) {

				bool allowed = true;
				if (group.m_repeatableAction == false) {
					if (m_firedGroupings.Contains(group)) {
						allowed = false;
					} else {
						// The grouping is marked fired before its actions start, so the mark stays
						// even if the coroutine stops early.
						m_firedGroupings.Add(group);
					}
				}

				if (allowed == false) {
					// A non-repeatable grouping that already fired is skipped, so later
					// groupings are tried.
					continue;
				}

				// Actions run in a coroutine on this component, so deactivating the GameObject
				// halts the remaining actions and waits.
				StartCoroutine(DoActions(group.m_actionsToFire, group.m_waitConditions, group.m_filter));

				if (group.m_instantAdjustDifficulty != 0f) {
					BalanceReactionState.BalanceInfluence bi = new BalanceReactionState.BalanceInfluence(group.m_instantAdjustDifficulty, 60f, true, group.m_instantAdjustDifficultyWeight, group.m_debugInfoName);

					JalreFen.Singleton<BalanceReactionState>.Instance.RegisterBalanceInfluence(bi);
				}

				break;
			}
		}
	}

	/// <summary>
	/// Chooses how DoActions waits between consecutive actions of a grouping.
	/// </summary>
	public enum WaitCondition {
		SimpleGrouping,
		FightersLowOrLongGrouping,
	}


	/// <summary>
	/// Runs actions in order. The first two always run at full strength. Later ones run at full
	/// strength only while the filter still passes; otherwise they get a factor that shrinks by
	/// 0.75 per reduced call, giving 0.75, 0.5625, 0.421875 and then 0.4 as a floor.
	/// </summary>
	private IEnumerator DoActions(MissionEventAction[] group, WaitCondition[] wc, BalanceReactionFilter filter) {
		int groupCounter = 0;
		float amt = 1f;

		foreach (MissionEventAction action in group) {

			if (filter.Passes() || groupCounter < 2) {
				action.PerformAction();
			} else {
				amt *= 0.75f;
				if (amt < 0.4f) {
					amt = 0.4f;
				}

				action.PerformAction( amt );
			}

			// No wait follows the last action.
			if (groupCounter != group.Length - 1) {

				WaitCondition cond = WaitCondition.SimpleGrouping;
				if (wc.Length > 0) {
					// With two wait conditions, the first gap uses wc[0] and every later gap uses
					// wc[1].
					cond = wc[Mathf.Min(groupCounter, wc.Length - 1)];
				}

				switch (cond) {
				case WaitCondition.SimpleGrouping:
					{
						// The wait drains at a lerpScale read once here. After more than one
						// second of real time, it ends early whenever at most one enemy is active.
						float randWaitForTime = UnityEngine.Random.Range(m_groupingInternalDelayRandomMin, m_groupingInternalDelayRandomMax);
						float lerpScale = Mathf.Lerp(m_spreadTimerGoingWell, m_spreadTimerGoingBadly, JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust01());                            
						float minWaitTime = 0f;

						while (randWaitForTime > 0f) {
							randWaitForTime -= Time.deltaTime * lerpScale;
							minWaitTime += Time.deltaTime;
							yield return null;

							if (minWaitTime > 1f && JalreFen.Singleton<TargetManager>.Instance.GetNumActiveEnemies() <= 1) {
								break;
							}
						}
					}
					break;

				case WaitCondition.FightersLowOrLongGrouping:
					{
						// The wait ends at the long cap, or after the shorter timer once fewer
						// than three enemies are active, or at any point when at most one enemy is
						// active. lerpScale is re-read each frame.
						float longWaitForTime = UnityEngine.Random.Range(m_groupingInternalDelayRandomLongMin, m_groupingInternalDelayRandomLongMax);
						float waitForTime = UnityEngine.Random.Range(m_groupingInternalDelayRandomMin, m_groupingInternalDelayRandomMax);

						while (longWaitForTime > 0f) {
							float lerpScale = Mathf.Lerp(m_spreadTimerGoingWell, m_spreadTimerGoingBadly, JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust01());

							longWaitForTime -= Time.deltaTime * lerpScale;
							waitForTime -= Time.deltaTime * lerpScale;
							yield return null;



							if (waitForTime < 0f && JalreFen.Singleton<TargetManager>.Instance.GetNumActiveEnemies() < 3) {
								break;
							}
							if (JalreFen.Singleton<TargetManager>.Instance.GetNumActiveEnemies() <= 1) {
								break;
							}
						}
					}
					break;
				}
			}

			groupCounter++;
		}
	}
	// Update is called once per frame
	void Update() {
		// In the initial phase, once the counter passes m_timer the first event fires and the
		// counter restarts at 0 for repeats.
		if (m_hasDoneInitialTime == false) {

			if (m_countTowardsIncomingEnemies) {
				// Early on the remaining time can exceed m_timer, because the counter may start
				// negative.
				JalreFen.Singleton<TargetManager>.Instance.SetIncomingTime(m_timer - m_counter);
			}

			m_counter += Time.deltaTime;
			if (m_counter > m_timer) {
				m_hasDoneInitialTime = true;
				m_counter = 0f;
				TriggerEvent();
			}
		} else if (m_repeat) {
			// A value of 3 allows three repeat events after the first one; 0 never stops. If
			// m_repeat is false, nothing fires after the first event.
			if (m_maxRepeats == 0 || m_numRepeats < m_maxRepeats) {
				if (m_countTowardsIncomingEnemies) {
					JalreFen.Singleton<TargetManager>.Instance.SetIncomingTime(m_repeatTimer - m_counter);
				}

				m_counter += Time.deltaTime;
				if (m_counter > m_repeatTimer) {
					m_counter = 0f;
					m_numRepeats++;
					TriggerEvent();
				}
			}
		}
	}
}
