/*
 * Supplies the targeting data for the player's ship, registering it with the target manager when
 * enabled. Velocity and evasiveness come from the motion controller, with a debug override for
 * evasiveness.
 */
using UnityEngine;
using UnityEngine.Scripting;
using JalreFen;
using Rewired;

public class PlayerShipTargetIdentifier : TargetIdentifier
{
	[SerializeField]
	private ShipSystems m_shipSystems;

	[SerializeField]
	private PlayerShipMotionControl m_shipMotionController;

	/// <summary>
	/// Negative means no override; otherwise it holds the evasiveness reported in place of the
	/// controller's.
	/// </summary>
	private float m_debugOverrideEvasiveness = -1f;

	private void Start()
	{
	}

	private string GetEvasivenessOption()
	{
		if (this.m_debugOverrideEvasiveness < 0f)
		{
			return "Evasiveness: no override";
		}
		return "Evasiveness: " + this.m_debugOverrideEvasiveness;
	}

	/// <summary>
	/// Each call steps the override: no override, 0, 0.25, 0.5, 0.75, 1, then 1.25 exceeds 1 and it
	/// returns to -1.
	/// </summary>
	private void SetEvasivenessOption()
	{
		if (this.m_debugOverrideEvasiveness < 0f)
		{
			this.m_debugOverrideEvasiveness = 0f;
		}
		else
		{
			this.m_debugOverrideEvasiveness += 0.25f;
			if (this.m_debugOverrideEvasiveness > 1f)
			{
				this.m_debugOverrideEvasiveness = -1f;
			}
		}
	}

	private void OnEnable()
	{
		Singleton<TargetManager>.Instance.RegisterPlayerShip(this);
	}

	private void OnDisable()
	{
	}

	public override bool IsStealthed()
	{
		// Being landed anywhere counts as stealthed, as does the controller's own stealth state.
		return this.m_shipMotionController.IsStealthed() || this.m_shipSystems.GetNavigationSystem().GetLandedAt() != null;
	}

	public override Vector3 GetVelocity()
	{
		return this.m_shipMotionController.GetVelocity();
	}

	public override Vector3 GetPosition()
	{
		return base.transform.position;
	}

	public override float GetEvasiveness()
	{
		if (this.m_debugOverrideEvasiveness < 0f)
		{
			return this.m_shipMotionController.GetEvasiveness();
		}
		return this.m_debugOverrideEvasiveness;
	}
}
