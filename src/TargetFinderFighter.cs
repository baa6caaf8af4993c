/*
 * Chooses a fighter's target on a randomised timer. UpdateList calls Tick, which runs
 * DoTargetUpdate every 0.5–1.5 seconds, and GetBestTarget returns the cached result. A wing
 * follower copies its lead's target. Otherwise the finder either watches only the player ship or
 * picks the visible, non-fleeing target of the configured type with the smallest weighted
 * distance. m_currentState records whether a target is held now or has been held before.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetFinderFighter : TargetFinderBase, UpdateList.ManualUpdateable
{
	/// <summary>
	/// Once a target has been found, the state never returns to NeverSeen; losing it gives
	/// FoundPreviously.
	/// </summary>
	public enum CurrentState
	{
		NeverSeen,
		FoundCurrently,
		FoundPreviously
	}
	
	[SerializeField]
	private TargetManager.TargetType m_targetTypeToLookFor;
	[SerializeField]
	private bool m_onlyLookForPlayerShip;
	[SerializeField]
	private FighterWingMember m_wingOptional;

	[SerializeField]
	private float m_playerRangeMultiplierMax = 0.9f;
	[SerializeField]
	private float m_prioritisePlayerChance = 0.5f;

	private CurrentState m_currentState = CurrentState.NeverSeen;
	private TargetIdentifier m_bestTarget;

	private float m_t;
	private float m_refreshTime;

	/// <summary>
	/// A random phase and first delay stagger fighters spawned in the same frame.
	/// </summary>
	private void Start() {
		m_t = UnityEngine.Random.Range(0f, 1000f);
		m_refreshTime = UnityEngine.Random.Range(0f, 1f);
	}
	
	public override bool DoVisibilityCheck(TargetIdentifier tid, Vector3 thisPosition) {
		return !tid.IsStealthed() && !tid.ShouldIgnore();
	}

	public override TargetIdentifier GetBestTarget() {
		return m_bestTarget;
	}

	public CurrentState GetTargetState() {
		return m_currentState;
	}

	public override bool HasTarget() {
		return m_currentState == CurrentState.FoundCurrently;
	}

	/// <summary>
	/// 0.5 + 0.5·sin(0.05·m_t) sweeps from 0 to 1 over about 126 seconds. With a chance of 0.5,
	/// this is true for roughly half of each cycle.
	/// </summary>
	private bool ShouldPrioritisePlayer() {
		return (0.5f + Mathf.Sin(m_t * 0.05f) * 0.5f) < m_prioritisePlayerChance;
	}
	
	public override void Clear() {
		m_bestTarget = null;
		// A zero refresh time makes the next Tick run a target update at once.
		m_refreshTime = 0f;
	}
	
	public override void DoTargetUpdate() {
		Vector3 posn = transform.position;
		bool doReg = true;
		if (m_wingOptional != null) {
			var lead = m_wingOptional.GetFighterWing().GetLeadMember();
			// A member that is its own lead, or a wing without a lead, falls through to the
			// regular search.
			if (lead != m_wingOptional && lead != null) {
				doReg = false;
				m_bestTarget = m_wingOptional.GetFighterWing().GetLeadMember().GetShip().GetTargetFinder().GetBestTarget();
				if (m_bestTarget != null) {
					m_currentState = CurrentState.FoundCurrently;
				} else {
					if (m_currentState != CurrentState.NeverSeen) {
						m_currentState = CurrentState.FoundPreviously;
					}
				}
			}
		}
		if (doReg) {
			// regular logic!
			if (m_onlyLookForPlayerShip) {
				TargetIdentifier tid = TargetManager.Instance.GetPlayerShip();
				if (tid != null && DoVisibilityCheck(tid, posn)) {
					m_bestTarget = tid;
					m_currentState = CurrentState.FoundCurrently;
				} else {
					m_bestTarget = null;
					if (m_currentState != CurrentState.NeverSeen) {
						m_currentState = CurrentState.FoundPreviously;
					}
				}
			} else {
				List<TargetIdentifier> tids = TargetManager.Instance.GetTargetList(m_targetTypeToLookFor);
				TargetIdentifier playerId = 
					m_targetTypeToLookFor == TargetManager.TargetType.PlayerTeam 
						? TargetManager.Instance.GetPlayerShip()
						: null;

				float bestD = float.MaxValue;
				TargetIdentifier bestT = null;
				foreach (TargetIdentifier tid in tids) {
					if (DoVisibilityCheck(tid, posn) &&
						DoIsFleeingCheck(tid)) {
						Vector3 delta = FastVectors.Subtract(tid.GetPosition(), posn);
						bool isPlayer = (tid == playerId);
						// The kept target counts 0.8 of its distance, or 0.5 if it is the player
						// and prioritised. A non-player within 500 units of the player counts
						// triple. Example: a kept target at 100 compares as 80 and beats another
						// at 90.
						if (tid == m_bestTarget) {
							// favour the best target....
							if ((m_targetTypeToLookFor == TargetManager.TargetType.PlayerTeam)
								&& isPlayer
								&& ShouldPrioritisePlayer()) {
								delta *= 0.5f;
							} else {
								delta *= 0.8f;
							}
						}
						
						if (m_targetTypeToLookFor == TargetManager.TargetType.PlayerTeam) {
							if (!isPlayer && playerId != null) {
								// always favour the player target...
								Vector3 delta2 =
									FastVectors.Subtract(playerId.GetPosition(), tid.GetPosition());
								if (FastVectors.IsLessThanLength(delta2, 500f)) {
									delta *= 3.0f;
								}
							}
						}

						if (FastVectors.IsLessThanLength(delta, bestD)) {
							// bestD holds the weighted length, so later candidates compare against
							// the weighted value.
							bestD = delta.magnitude;
							bestT = tid;
						}
					}
				}

				m_bestTarget = bestT;
				if (m_bestTarget != null) {
					m_currentState = CurrentState.FoundCurrently;
				} else {
					if (m_currentState != CurrentState.NeverSeen) {
						m_currentState = CurrentState.FoundPreviously;
					}
				}
			}
		}
	}

	private void OnEnable() {
		UpdateList.RegisterUpdate(this);
	}
	private void OnDisable() {
		UpdateList.DeregisterUpdate(this);
	}

	public void Tick() {
		m_t += Time.deltaTime;
		// Wrapping m_t makes the sine phase jump.
		if (m_t > 10000f) {
			m_t = 0f;
		}
		
		m_refreshTime -= Time.deltaTime;
		if (m_refreshTime < 0f) {
			DoTargetUpdate();
			m_refreshTime = UnityEngine.Random.Range(0.5f, 1.5f);
		}
	}

	private bool DoIsFleeingCheck(TargetIdentifier ti) {
		if (ti.IsFleeingMidDistance()) {
			return false;
		}
		return true;
	}
}
