/*
 * Main behaviour loop for an attacking enemy boarder. It wanders between randomly chosen ship
 * rooms, preferring ones not yet visited. When a countdown runs out, it decides whether to fight
 * crew or attack a nearby system and queues that fight as a sub-action. The dangerous and very
 * dangerous flags shorten waits, raise attack counts and bias the crew-or-system choice. An
 * optional start wait holds back every decision, while room tracking and target finding still run.
 * Run always returns IsStillRunning, so the instruction ends only when cancelled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterInstructionEnemyBoarderMixedAttackSearch : CharacterInstructionBase
{
	private enum SearchStates
	{
		IdleTimer,
		MoveToAnotherRoom,
		DoingAttack
	}

	private SearchStates m_currentState;

	private float m_startWait;

	private ShipRoomArea m_targetRoomArea;

	private float m_countdownTime = 2f;

	private List<ShipRoomArea> m_exploredRooms = new List<ShipRoomArea>();

	private EnemyBoarderVoiceAudio m_voiceAudio;

	/// <summary>
	/// Added to both bounds of each attack-count roll. The dangerous variant starts at 5; otherwise
	/// it starts at 0 and grows by one per decision, capped at 5, so later fights last longer.
	/// </summary>
	private int m_lethalBump;

	/// <summary>
	/// DoBegin sets this to float.MaxValue, so the recently-damaged check fails until the first
	/// hit.
	/// </summary>
	private float m_timeSinceDamageTaken;

	private bool m_dangerousVariant;

	private bool m_veryDangerousVariant;

	public CharacterInstructionEnemyBoarderMixedAttackSearch(CharacterAvatar ca, EnemyBoarderVoiceAudio voiceAudio, bool dangerous, bool veryDangerous, float startWait)
		: base(ca)
	{
		m_startWait = startWait;
		m_dangerousVariant = dangerous;
		m_veryDangerousVariant = veryDangerous;
		m_voiceAudio = voiceAudio;
		if (dangerous)
		{
			m_lethalBump = 5;
		}
	}

	public override bool CanCancel()
	{
		return true;
	}

	public override void DoCancel()
	{
	}

	public override void DoBegin()
	{
		GetAvatar().GetTargetFinder().SetIgnoreSeated(ignore: false);
		m_timeSinceDamageTaken = float.MaxValue;
	}

	public override void DoFinish()
	{
	}

	/// <summary>
	/// Nearest targetable player-ship system by straight-line distance, or null when none is
	/// targetable.
	/// </summary>
	private OnBoardSystemTarget GetNearestSystemTarget()
	{
		float nearestDistance = 0f;
		OnBoardSystemTarget result = null;
		foreach (OnBoardSystemTarget systemTarget in JalreFen.Singleton<OnBoardTargetManager>.Instance.GetPlayerShipSystemTarget())
		{
			if (systemTarget.IsTargetable())
			{
				float distance = Vector3.Distance(systemTarget.transform.position, GetAvatar().transform.position);
				if (result == null || distance < nearestDistance)
				{
					result = systemTarget;
					nearestDistance = distance;
				}
			}
		}
		return result;
	}

	public override InstructionBaseRunResult Run()
	{
		// Reaching the target room zeroes the countdown. The decrement below then makes it
		// negative, so the current state advances on this same run.
		if (m_targetRoomArea == GetAvatar().GetMovementController().GetRoomArea())
		{
			m_countdownTime = 0f;
			m_targetRoomArea = null;
		}
		if (m_targetRoomArea == null)
		{
			ShipRoomArea[] allRooms = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipRoomLookup()
				.GetAllRooms();
			List<ShipRoomArea> candidateRooms = new List<ShipRoomArea>();
			candidateRooms.AddRange(allRooms);
			// Visited rooms are excluded. Once every room has been visited, the history is cleared
			// and all rooms become candidates again.
			foreach (ShipRoomArea exploredRoom in m_exploredRooms)
			{
				candidateRooms.Remove(exploredRoom);
			}
			if (candidateRooms.Count == 0)
			{
				m_exploredRooms.Clear();
				candidateRooms.AddRange(allRooms);
			}
			m_targetRoomArea = candidateRooms[UnityEngine.Random.Range(0, candidateRooms.Count)];
		}
		if (!m_exploredRooms.Contains(GetAvatar().GetMovementController().GetRoomArea()))
		{
			m_exploredRooms.Add(GetAvatar().GetMovementController().GetRoomArea());
		}
		m_countdownTime -= Time.deltaTime;
		m_timeSinceDamageTaken += Time.deltaTime;
		if (GetAvatar().GetHealthState().WasDamagedThisFrame())
		{
			m_timeSinceDamageTaken = 0f;
		}
		// Timers and room history still advance during the start wait; only the state machine is
		// held back.
		if (m_startWait > 0f)
		{
			m_startWait -= Time.deltaTime;
			GetAvatar().GetTargetFinder().UpdateTarget();
			return InstructionBaseRunResult.IsStillRunning;
		}
		switch (m_currentState)
		{
		case SearchStates.IdleTimer:
			if (GetAvatar().GetTargetFinder().GetCurrentTarget() == null)
			{
				// With no target, a full own grid square queues an idle-avoid sub-action on each
				// run where that holds.
				if (JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.IsSquareFull(GetAvatar().GetSelfTarget().GetCurrentGridSquare(), GetAvatar().GetSelfTarget()))
				{
					GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionDoIdleAvoid(GetAvatar()), this);
				}
				if (m_countdownTime < 0f)
				{
					m_countdownTime = ((!m_dangerousVariant) ? UnityEngine.Random.Range(1.5f, 4f) : UnityEngine.Random.Range(0.5f, 2f));
					m_targetRoomArea = null;
					m_currentState = SearchStates.MoveToAnotherRoom;
				}
			}
			else if (m_countdownTime < 0f)
			{
				m_countdownTime = 0f;
				m_targetRoomArea = null;
				m_currentState = SearchStates.MoveToAnotherRoom;
			}
			break;
		case SearchStates.MoveToAnotherRoom:
			if (m_countdownTime < 0f)
			{
				bool attackCrew = false;
				bool attackSystem = false;
				OnBoardSystemTarget nearestSystemTarget = GetNearestSystemTarget();
				if (GetAvatar().GetTargetFinder().GetCurrentTarget() != null)
				{
					if (nearestSystemTarget != null)
					{
						// A system is considered only if it is closer than 1.5 times the crew
						// target's distance. With the system at 6 and crew at 5, 6 < 7.5, so the
						// variant rolls decide; with the system at 8, crew is attacked.
						if ((nearestSystemTarget.transform.position - GetAvatar().transform.position).magnitude < (GetAvatar().GetTargetFinder().GetCurrentTarget().transform.position - GetAvatar().transform.position).magnitude * 1.5f)
						{
							// Integer Random.Range excludes its upper bound. Very dangerous picks
							// crew 1 time in 4, dangerous 1 in 2. Others always pick crew if hit
							// within the last 5 seconds, and otherwise 1 in 2.
							if (m_veryDangerousVariant)
							{
								attackCrew = UnityEngine.Random.Range(0, 4) == 0;
							}
							else if (m_dangerousVariant)
							{
								attackCrew = UnityEngine.Random.Range(0, 2) == 1;
							}
							else if (m_timeSinceDamageTaken < 5f)
							{
								attackCrew = true;
							}
							else
							{
								attackCrew = UnityEngine.Random.Range(0, 2) == 1;
							}
							attackSystem = !attackCrew;
						}
						else
						{
							attackCrew = true;
						}
					}
					else
					{
						attackCrew = true;
					}
				}
				else
				{
					attackSystem = true;
				}
				if (attackCrew)
				{
					// The attack count also uses the exclusive bound: with a bump of 0 it is 1 or
					// 2, with a bump of 5 it is 6 or 7.
					GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionEnemyBoarderAttackTarget(GetAvatar(), UnityEngine.Random.Range(1 + m_lethalBump, 3 + m_lethalBump)), this);
					m_targetRoomArea = null;
					m_currentState = SearchStates.MoveToAnotherRoom;
					m_countdownTime = UnityEngine.Random.Range(1.5f, 6f);
				}
				else if (attackSystem)
				{
					// System attacks get one more possible count: 1 to 3 at a bump of 0.
					GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionEnemyBoarderAttackSystem(GetAvatar(), UnityEngine.Random.Range(1 + m_lethalBump, 4 + m_lethalBump), nearestSystemTarget), this);
					m_targetRoomArea = null;
					m_currentState = SearchStates.MoveToAnotherRoom;
					m_countdownTime = ((!m_dangerousVariant) ? UnityEngine.Random.Range(1.5f, 6f) : UnityEngine.Random.Range(0.5f, 3f));
				}
				else
				{
					m_countdownTime = ((!m_dangerousVariant) ? UnityEngine.Random.Range(1.5f, 1.75f) : UnityEngine.Random.Range(0.25f, 1f));
					m_currentState = SearchStates.IdleTimer;
					m_voiceAudio.DoIdleAudio();
				}
				m_lethalBump++;
				if (m_lethalBump > 5)
				{
					m_lethalBump = 5;
				}
			}
			else if (m_targetRoomArea != null)
			{
				// Until the countdown runs out, the boarder keeps walking toward the chosen room's
				// nav-mesh point.
				Vector3 position = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_targetRoomArea.GetRoomPosition());
				CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(position);
				GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.2f, this);
			}
			break;
		}
		GetAvatar().GetTargetFinder().UpdateTarget();
		return InstructionBaseRunResult.IsStillRunning;
	}
}
