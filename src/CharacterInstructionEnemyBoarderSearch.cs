/*
 * Early boarder behaviour that roams between randomly picked unvisited rooms, alternating short
 * idle pauses with walks. It stops once the target finder has a target or the search time runs
 * out. On finishing it queues a follow-up: an unlimited crew attack if a target was found,
 * otherwise a system attack with no set target. DoBegin decides once, at even odds, whether seated
 * characters are ignored as targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterInstructionEnemyBoarderSearch : CharacterInstructionBase
{
	private enum SearchStates
	{
		IdleTimer,
		MoveWithinRoom,
		MoveToAnotherRoom
	}

	private SearchStates m_currentState;

	private ShipRoomArea m_targetRoomArea;

	/// <summary>
	/// Starts at 2, so the first idle pause lasts two seconds before the first walk.
	/// </summary>
	private float m_countdownTime = 2f;

	private float m_totalSearchTime;

	private List<ShipRoomArea> m_exploredRooms = new List<ShipRoomArea>();

	private EnemyBoarderVoiceAudio m_voiceAudio;

	public CharacterInstructionEnemyBoarderSearch(CharacterAvatar ca, float searchTime, EnemyBoarderVoiceAudio voiceAudio)
		: base(ca)
	{
		m_totalSearchTime = searchTime;
		m_voiceAudio = voiceAudio;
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
		float value = UnityEngine.Random.Range(0f, 1f);
		GetAvatar().GetTargetFinder().SetIgnoreSeated(value < 0.5f);
	}

	public override void DoFinish()
	{
		if ((bool)GetAvatar().GetTargetFinder().GetCurrentTarget())
		{
			// A max-attacks value of zero means the attack instruction has no limit.
			GetAvatar().GetInstructionRunner().QueueAction(new CharacterInstructionEnemyBoarderAttackTarget(GetAvatar(), 0));
		}
		else
		{
			GetAvatar().GetInstructionRunner().QueueAction(new CharacterInstructionEnemyBoarderAttackSystem(GetAvatar(), 0, null));
		}
	}

	public override InstructionBaseRunResult Run()
	{
		// A new room is picked when none is set or the current one has been reached. IdleTimer
		// also clears it, so a fresh room is chosen on the next run.
		if (m_targetRoomArea == null || m_targetRoomArea == GetAvatar().GetMovementController().GetRoomArea())
		{
			ShipRoomArea[] allRooms = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipRoomLookup()
				.GetAllRooms();
			List<ShipRoomArea> list = new List<ShipRoomArea>();
			list.AddRange(allRooms);
			foreach (ShipRoomArea exploredRoom in m_exploredRooms)
			{
				list.Remove(exploredRoom);
			}
			if (list.Count == 0)
			{
				m_exploredRooms.Clear();
				list.AddRange(allRooms);
			}
			m_targetRoomArea = list[UnityEngine.Random.Range(0, list.Count)];
		}
		if (!m_exploredRooms.Contains(GetAvatar().GetMovementController().GetRoomArea()))
		{
			m_exploredRooms.Add(GetAvatar().GetMovementController().GetRoomArea());
		}
		m_totalSearchTime -= Time.deltaTime;
		m_countdownTime -= Time.deltaTime;
		switch (m_currentState)
		{
		case SearchStates.IdleTimer:
			if (m_countdownTime < 0f)
			{
				// A full own grid square triggers an idle-avoid sub-action only at the end of an
				// idle pause.
				if (JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.IsSquareFull(GetAvatar().GetSelfTarget().GetCurrentGridSquare(), GetAvatar().GetSelfTarget()))
				{
					GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionDoIdleAvoid(GetAvatar()), this);
				}
				m_countdownTime = UnityEngine.Random.Range(0.5f, 1.25f);
				m_targetRoomArea = null;
				m_currentState = SearchStates.MoveToAnotherRoom;
			}
			break;
		case SearchStates.MoveToAnotherRoom:
			if (m_targetRoomArea != null)
			{
				Vector3 position = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_targetRoomArea.GetRoomPosition());
				CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(position);
				GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.2f, this);
			}
			// Walks last 0.5 to 1.25 seconds, then 1.5 to 1.75 seconds of idle with an idle voice
			// line. A walk can end before the room is reached.
			if (m_countdownTime < 0f)
			{
				m_countdownTime = UnityEngine.Random.Range(1.5f, 1.75f);
				m_currentState = SearchStates.IdleTimer;
				m_voiceAudio.DoIdleAudio();
			}
			break;
		}
		GetAvatar().GetTargetFinder().UpdateTarget();
		if ((bool)GetAvatar().GetTargetFinder().GetCurrentTarget() || m_totalSearchTime < 0f)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}
}
