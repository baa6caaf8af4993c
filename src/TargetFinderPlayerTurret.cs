/*
 * Scores enemy-team targets for a player turret and caches the highest. Setup supplies the
 * rotation limits and no-fire zone, and IsWithinFiringAngles turns a direction into local yaw and
 * pitch checked against them. DoTargetUpdate adds score for firing angles, priority, alignment
 * with two reference directions, keeping the current target, and distance. Tick runs an update on
 * one tick in four, in the slot given by m_index.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetFinderPlayerTurret : TargetFinderBase, UpdateList.ManualUpdateable
{
	[SerializeField]
	private TargetManager.TargetType m_targetTypeToLookFor;
	[SerializeField]
	private float m_maxVisibilityRange;
	[SerializeField]
	private Transform m_currentDirectionForward;
	[SerializeField]
	private Transform m_alwaysPrioritiseDirection;
	[SerializeField]
	private Transform m_basicAimForwardNode;
	[SerializeField]
	private int m_index;

	private TargetIdentifier m_bestTarget;

	private float m_maxRotationX;
	private float m_minRotationX;
	private float m_maxRotationY;
	private float m_minRotationY;

	private bool m_noFireZone;
	private float m_noFireMinX;
	private float m_noFireMaxX;
	private float m_noFireMinY;
	private float m_noFireMaxY;

	/// <summary>
	/// Until this is called, every limit and zone bound is zero.
	/// </summary>
	public void Setup(float maxRotationX, float minRotationX, float maxRotationY, float minRotationY,
		bool noFireZone, float noFireMinX, float noFireMaxX, float noFireMinY, float noFireMaxY) {
		m_maxRotationX = maxRotationX;
		m_maxRotationY = maxRotationY;
		m_minRotationX = minRotationX;
		m_minRotationY = minRotationY;
		m_noFireZone = noFireZone;
		m_noFireMinX = noFireMinX;
		m_noFireMaxX = noFireMaxX;
		m_noFireMinY = noFireMinY;
		m_noFireMaxY = noFireMaxY;
	}

	public override bool DoVisibilityCheck(TargetIdentifier tid, Vector3 thisPosition) {
		Vector3 delta = FastVectors.Subtract(tid.GetPosition(), thisPosition);
		if (delta.magnitude < m_maxVisibilityRange
		    && !tid.IsStealthed()) {
			return true;
		}
		return false;
	}

	// true if NOT in no fire zone..
	private bool CheckNoFireZone(float angX, float angY) {
		// check...
		bool inX = false;
		if (m_noFireMaxX < m_noFireMinX) {
			if (angX <= m_noFireMaxX) {
				inX = true;
			}
			if (angX >= m_noFireMinX) {
				inX = true;
			}
		} else {
			if (angX >= m_noFireMinX && angX <= m_noFireMaxX) {
				inX = true;
			}
		}
		
		bool inY = false;
		if (m_noFireMaxY < m_noFireMinY) {
			if (angY <= m_noFireMaxY) {
				inY = true;
			}
			if (angY >= m_noFireMinY) {
				inY = true;
			}
		} else {
			if (angY >= m_noFireMinY && angY <= m_noFireMaxY) {
				inY = true;
			}
		}
		
		if (inX && inY) {
			return false;
		}
		return true;
	}

	public void IsWithinFiringAngles(Matrix4x4 worldToLocalMatrix, Vector3 delta, out bool inNoFireZone, out bool outOfValidAngles) {
		var vec = delta;
		Vector3 localVec = worldToLocalMatrix.MultiplyVector(vec);
		// angEx is pitch and is positive when the target is below the local horizon; angEy is yaw
		// from local forward. Both are wrapped before comparison.
		var angEx = Mathf.Atan2(-localVec.y, new Vector3(localVec.x, 0, localVec.z).magnitude) * Mathf.Rad2Deg;
		var angEy = Mathf.Atan2(localVec.x, localVec.z) * Mathf.Rad2Deg;

		angEy = JalreFen.AimingUtils.GetWrappedAngle(angEy);
		angEx = JalreFen.AimingUtils.GetWrappedAngle(angEx);

		// Yaw is passed as X and pitch as Y, matching the X and Y rotation limits below.
		inNoFireZone = !CheckNoFireZone(angEy, angEx);
		outOfValidAngles = false;
		
		if (angEy > m_maxRotationX
			|| angEy < m_minRotationX) {
			outOfValidAngles = true;
		}
		
		if (angEx > m_maxRotationY
			|| angEx < m_minRotationY) {
			outOfValidAngles = true;
		}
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
		Vector3 originPos = m_basicAimForwardNode.position;
		List<TargetIdentifier> tids = TargetManager.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam);

		Vector3 currForward = m_currentDirectionForward.forward;
		Vector3 alwaysForward = m_alwaysPrioritiseDirection.forward;

		// Starting at MinValue means any candidate that passes the filters is taken; ties keep the
		// earlier one.
		float bestScore = float.MinValue;
		TargetIdentifier bestT = null;
		
		Matrix4x4 localMatrix = transform.worldToLocalMatrix;

		foreach (var targ in tids) {
			if (targ.IsTagged() && DoVisibilityCheck(targ, originPos)
			    && targ.CanTargetFromPosition(originPos)) {
				// Example: a current, high-priority target 40 units away, straight along both
				// forwards, inside valid angles and outside the no-fire zone scores
				// 1+2+2+2+1.5+1.5+3+2 = 15.
				float score = 0f;

				Vector3 delta = targ.GetPosition() - originPos;

				bool noFireZone;
				bool outOfVal;

				IsWithinFiringAngles(localMatrix, delta, out noFireZone, out outOfVal);

				if (!noFireZone) {
					score += 1f;
				}

				if (!outOfVal) {
					score += 2f;

					if (targ.IsHighPriority()) {
						score += 2f;
					}
				}

				Vector3 normDelta = delta.normalized;
				float alwaysD = Mathf.Clamp01(Vector3.Dot(normDelta, alwaysForward));
				float currD = Mathf.Clamp01(Vector3.Dot(normDelta, currForward));

				score += alwaysD * 2f;
				score += currD * 1.5f;

				float dist = delta.magnitude;
				if (targ == m_bestTarget && dist < 750f) {
					score += 1.5f;
				}

				// The distance bands are exclusive, so only the first matching band adds.
				if (dist < 150f && !noFireZone && !outOfVal) {
					score += 3f;
					if (dist < 50f) {
						score += 2f;
					}
				} else if (dist < 500f && !outOfVal) {
					score += 2f;
				} else if (dist < 500f) {
					score += 1.5f;
				} else if (dist < 750f) {
					score += 1f;
				}

				if (score > bestScore) {
					bestScore = score;
					bestT = targ;
				}
			}
		}

		m_bestTarget = bestT;
	}

	private void OnEnable() {
		UpdateList.RegisterUpdate(this);
	}
	private void OnDisable() {
		UpdateList.DeregisterUpdate(this);
	}

	private int m_calc;
	public void Tick() {
		m_calc++;
		// m_calc cycles through 1, 2, 3, 0, so m_index must be 0 to 3 or the turret never updates.
		if (m_calc == 4) {
			m_calc = 0;
		}

		if (m_calc % 4 == m_index) {
			DoTargetUpdate();
		}
	}
}
