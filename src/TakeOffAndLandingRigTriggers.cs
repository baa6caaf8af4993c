/*
 * Holds a public main-thruster value and exposes thruster and landing-leg trigger methods for
 * other components to call.
 */
using UnityEngine;

public class TakeOffAndLandingRigTriggers : MonoBehaviour
{
	public float m_mainThrustersValue;

	public void EnableDownwardsThrusters()
	{
	}

	public void DisableDownwardsThrusters()
	{
	}

	public void SetMainThrustersValue(float m_mainThrustersValue)
	{
	}

	public void RetractLandingLegs()
	{
	}

	public void ExtendLandingLegs()
	{
	}
}
