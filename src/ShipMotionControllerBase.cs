/*
 * Gives ship motion controllers a common base whose defaults do nothing: commands are ignored and
 * queries return zero, false, or the component's own transform. Subclasses override the members
 * they support.
 */
using UnityEngine;
using JalreFen;

public class ShipMotionControllerBase : MonoBehaviour, IBlendableMotionTarget
{
	public virtual void Accelerate(float delta)
	{
	}

	public virtual void RotateTowards(Quaternion towards)
	{
	}

	public virtual void RotateTowards(Quaternion towards, float maneuverMultiply)
	{
	}

	public virtual float GetMaxSpeed()
	{
		return 0f;
	}

	public virtual Vector3 GetVelocity()
	{
		return Vector3.zero;
	}

	public virtual Vector3 GetPredictVelocity()
	{
		return Vector3.zero;
	}

	public virtual Transform GetTransform()
	{
		return base.transform;
	}

	public virtual bool IsInParentedMode()
	{
		return false;
	}

	/// <summary>
	/// Does nothing by default, so a target without its own override ignores blending.
	/// </summary>
	public virtual void SetBlendStateForFrame(IBlendableMotionTarget toBlendWith, float blendAmt, float regularMotionAmount, Vector3 blendTargetLocalSpacePosition, Quaternion targetRotation, float alignStrength)
	{
	}
}
