/*
 * Each frame, this component checks whether the ship has working gravity and fires the lost or
 * restored callbacks when that changes. Gravity is on when the system is neither destroyed nor
 * disabled and the reactor supplies power. While gravity is off, it supplies a per-frame drift
 * force: a slowly wandering direction minus a share of the ship's velocity. Start routes the
 * system's destruction event to ship computer speech.
 */
using UnityEngine;

public class ShipGravityGenerator : MonoBehaviour
{
	[SerializeField]
	private float m_driftAmbientStrengthMax = 0.5f;

	[SerializeField]
	private float m_driftInvMotionStrength = 0.05f;

	[SerializeField]
	private ShipSystemHealth m_shipSystemHealth;

	[SerializeField]
	private ReactorDrivenSystem m_reactorPowerRouting;

	[SerializeField]
	private BeamDisableableSystem m_beamDisableSystem;

	/// <summary>
	/// Starts true, so if gravity is off on the first Update, OnGravityLost fires once. If gravity
	/// is on, nothing fires.
	/// </summary>
	private bool m_hadGravity = true;

	public System.Action OnGravityRestored;

	public System.Action OnGravityLost;

	/// <summary>
	/// Accumulated scaled time. It serves only as the phase of the drift direction.
	/// </summary>
	private float m_t;

	private void Start()
	{
		m_shipSystemHealth.OnDestroy += DoShipComputerSpeech;
	}

	private void DoShipComputerSpeech()
	{
		JalreFen.Singleton<ShipComputerSpeechHooks>.Instance.DoGravitySystem();
	}

	public ShipSystemHealth GetSystemHealth()
	{
		return m_shipSystemHealth;
	}

	public bool IsGravityOn_SlowCheck()
	{
		return !m_shipSystemHealth.IsDestroyed() && !m_shipSystemHealth.IsDisabled() && m_reactorPowerRouting.GetCurrentFunctionalPowerUnits() > 0;
	}

	public bool WasGravityOnLastFrame()
	{
		return m_hadGravity;
	}

	private void Update()
	{
		m_t += Time.deltaTime;
		bool hasGravity = IsGravityOn_SlowCheck();
		// The callbacks fire only on a change between frames, never every frame the state holds.
		if (m_hadGravity && !hasGravity && OnGravityLost != null)
		{
			OnGravityLost();
		}
		if (!m_hadGravity && hasGravity && OnGravityRestored != null)
		{
			OnGravityRestored();
		}
		m_hadGravity = hasGravity;
	}

	public Vector3 GetGravityDriftForce()
	{
		// Uses the state cached by the last Update rather than calling the slower check again.
		if (!m_hadGravity)
		{
			// Each axis adds a sine and a cosine at different slow rates, so each component
			// wanders within -2 to 2 and rarely repeats.
			Vector3 driftDirection = new Vector3(Mathf.Sin(m_t * 0.2f) + Mathf.Cos(m_t * 0.07f), Mathf.Sin(m_t * 0.18f) + Mathf.Cos(m_t * 0.06f), Mathf.Sin(m_t * 0.16f) + Mathf.Cos(m_t * 0.09f));
			// The velocity term pushes against the ship's motion, and the sum is scaled by
			// deltaTime. Example: with velocity (10,0,0) and strength 0.05, x gets -0.5 before
			// scaling.
			return (driftDirection * m_driftAmbientStrengthMax + -JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController()
				.GetVelocity() * m_driftInvMotionStrength) * Time.deltaTime;
		}
		return Vector3.zero;
	}
}
