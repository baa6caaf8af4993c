/*
 * Picks a turret's target on every Tick from UpdateList. In player-only mode it keeps the player
 * ship if it is visible from the aim node. Otherwise it walks tagged, visible, targetable
 * enemy-team targets and decides for each whether it replaces the running best, so the result
 * depends on list order. The current target is favoured by scaling its distance by 0.65 and its
 * alignment dot by 1.3.
 */
using UnityEngine;

public class TargetFinderTurret : TargetFinderBase, UpdateList.ManualUpdateable
{
	[SerializeField]
	private TargetManager.TargetType m_targetTypeToLookFor;
	[SerializeField]
	private bool m_onlyLookForPlayerShip;
	[SerializeField]
	private float m_maxVisibilityRange;
	[SerializeField]
	private Transform m_basicAimForwardNode;
	[SerializeField]
	private float m_fovAngle;
	[SerializeField]
	private float m_minDistance;

	private TargetIdentifier m_bestTarget;

	public override bool DoVisibilityCheck(TargetIdentifier tid, Vector3 thisPosition) {
		if ((tid.GetPosition() - thisPosition).magnitude < m_maxVisibilityRange
		    && !tid.IsStealthed()
		    && !tid.ShouldIgnore()) {
			return true;
		}
		return false;
	}
	
	public override TargetIdentifier GetBestTarget() {
		return m_bestTarget;
	}
	
	public override bool HasTarget() {
		return m_bestTarget != null;
	}
	
	public override void Clear() {
		m_bestTarget = null;
	}
	
	public override void DoTargetUpdate() {
		if (m_onlyLookForPlayerShip) {
			Vector3 originPos = m_basicAimForwardNode.position;
			TargetIdentifier res = TargetManager.Instance.GetPlayerShip();
			if (res != null && DoVisibilityCheck(res, originPos)) {
				m_bestTarget = res;
			} else {
				m_bestTarget = null;
			}
		} else {
			TargetIdentifier bestTarget = null;
			TargetIdentifier currentTarget = m_bestTarget;
			// Stays false until the first candidate is accepted, which must be farther than
			// m_minDistance; later candidates are not checked against that distance.
			bool hasTarget = false;
			Vector3 tgtForward = m_basicAimForwardNode.forward;
			Vector3 normalizedTgtForward = tgtForward.normalized;
			Vector3 nodePos = m_basicAimForwardNode.position;
			float bestFocusedMultiDot = 0f;
			float bestFocusedMultiDistance = 0f;

			foreach (var targ in TargetManager.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam)) {
				if (targ.IsTagged() && DoVisibilityCheck(targ, nodePos)
										&& targ.CanTargetFromPosition(nodePos)) {
					Vector3 toTargDelta = targ.GetPosition() - nodePos;
					float toTargDeltaDist = FastVectors.Subtract(targ.GetPosition(), nodePos).magnitude;

					float compareDistance = hasTarget ? bestFocusedMultiDistance : float.MaxValue;

					float rawDistance = toTargDeltaDist;

					// take in additional considerations...
					// distance...
					float currMultDistance = (targ == currentTarget) ? (rawDistance * 0.65f) : rawDistance;
					float compareMultiDot = hasTarget ? bestFocusedMultiDot : 0f;
					float rawDot = Vector3.Dot(toTargDelta.normalized, normalizedTgtForward);
					float currMultiDot = (targ == currentTarget) ? (rawDot * 1.3f) : rawDot;

					bool isCompareHighPrio =
						(hasTarget && bestTarget.IsHighPriority());
					bool thisIsHighPrio = targ.IsHighPriority();

					bool doShiftTo = false;

					// While the running best is not high priority, a candidate replaces it in two
					// cases. It replaces it if it is closer by weighted distance and better
					// aligned by weighted or raw dot, or closer by raw distance and better by
					// weighted dot. Example: the best is the current target at 200 with dot 0.5,
					// compared as 130 and 0.65, and a candidate at 120 with dot 0.7 replaces it.
					if (hasTarget == false) {
						if (toTargDeltaDist > m_minDistance) {
							doShiftTo = true;
						}
					} else if (currMultDistance < compareDistance
					           && (currMultiDot > compareMultiDot)
					           && !isCompareHighPrio) {
						doShiftTo = true;
					} else if (currMultDistance < compareDistance
					           && (rawDot > compareMultiDot)
					           && !isCompareHighPrio) {
						// even at this point we favour distance over direction...
						doShiftTo = true;
					} else if (toTargDeltaDist < compareDistance
					           && (currMultiDot > compareMultiDot)
					           && !isCompareHighPrio) {
						doShiftTo = true;
					} else if (compareMultiDot < 0f && rawDot > 0f) {
						doShiftTo = true;
					} else if ((rawDot > 0f) && thisIsHighPrio) {
						doShiftTo = true;
					}

					if (doShiftTo) {
						hasTarget = true;

						bestTarget = targ;
						// The stored values are the weighted ones, so later comparisons against
						// the current target use its scaled figures.
						bestFocusedMultiDistance = currMultDistance;
						bestFocusedMultiDot = currMultiDot;
					}
				}
			}

			m_bestTarget = bestTarget;
		}
	}

	private void OnEnable() {
		UpdateList.RegisterUpdate(this);
	}
	private void OnDisable() {
		UpdateList.DeregisterUpdate(this);
	}
	
	public void Tick() {
		DoTargetUpdate();
	}
}
