/*
 * Common contract that fighters and turrets implement and that callers query for the current best
 * target.
 */
using UnityEngine;

public abstract class TargetFinderBase : MonoBehaviour
{
	public abstract TargetIdentifier GetBestTarget();
	public abstract bool HasTarget();
	public abstract bool DoVisibilityCheck(TargetIdentifier tid, Vector3 thisPosition);
	public abstract void DoTargetUpdate();
	public abstract void Clear();
}
