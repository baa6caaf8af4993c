/*
 * Produces per-target aim offsets that make a shooter miss evasive or hard-to-hit targets. A phase
 * value cycles from 0 to 1 every m_phaseLength seconds in Tick, which UpdateList calls while the
 * component is enabled, and each cycle picks a new random direction. StartAttackRun picks one
 * direction and one fixed value for the whole run. Both offsets are scaled per axis by the
 * target's inaccuracy size.
 */
using UnityEngine;

public class EvasivenessHelpers : MonoBehaviour, UpdateList.ManualUpdateable
{
	[SerializeField] private float m_phaseLength = 10f;

	private Vector3 m_currentOffsetPhase;
	private Vector3 m_currentOffsetRun;
	private float m_t;
	private float m_attackRunThreshold;

	private void Start()
	{
		// A random starting phase keeps separate instances from changing direction together.
		m_t = Random.Range(0f, 1f);
		m_currentOffsetPhase = Random.onUnitSphere;
		m_currentOffsetRun = Random.onUnitSphere;
	}

	private void OnEnable()
	{
		UpdateList.RegisterUpdate(this);
	}

	private void OnDisable()
	{
		UpdateList.DeregisterUpdate(this);
	}

	public void Tick()
	{
		m_t += Time.deltaTime/m_phaseLength;

		if (m_t > 1f)
		{
			m_currentOffsetPhase = UnityEngine.Random.onUnitSphere;
			m_t--;
		}
	}

	public void StartAttackRun()
	{
		m_attackRunThreshold = Random.Range(0f, 1f);
		m_currentOffsetRun = Random.onUnitSphere;
	}

	private float AimInaccurateAmountForAttackRun(float evasiveness, float accuracy)
	{
		// The threshold is evasiveness plus (1 - accuracy), clamped: 0.2 and 0.8 give 0.4.
		// Strength sqrt(sin(pi*x/threshold)) rises from 0 to 1 at x = 0.2, falls back to 0 at 0.4,
		// and stays 0 beyond that. A zero threshold never passes the strict test, so there is no
		// division by zero.
		float runThreshold = Mathf.Clamp01(evasiveness + (1f - accuracy));
		if (m_attackRunThreshold < runThreshold)
		{
			return Mathf.Sqrt(Mathf.Sin((m_attackRunThreshold/runThreshold) * Mathf.PI));
		}
		else
		{
			return 0f;
		}
	}

	private float AimInaccurateAmountForPhase(float evasiveness, float accuracy)
	{
		// Uses the same curve, driven by the cycling phase instead of the per-run value.
		float phaseThreshold = Mathf.Clamp01(evasiveness + (1f - accuracy));
		if (m_t < phaseThreshold)
		{
			return Mathf.Sqrt(Mathf.Sin((m_t/phaseThreshold) * Mathf.PI));
		}
		else
		{
			return 0f;
		}
	}

	public Vector3 GetAttackRunOffset(TargetIdentifier target, float accuracy)
	{
		Vector3 randomOffset = m_currentOffsetRun*AimInaccurateAmountForAttackRun(target.GetEvasiveness(), accuracy);

		Vector3 sizeMultiplier = target.GetInaccuracySize();
		return new Vector3(randomOffset.x*sizeMultiplier.x, randomOffset.y*sizeMultiplier.y, randomOffset.z*sizeMultiplier.z);
	}

	public Vector3 GetPhaseOffset(TargetIdentifier target, float accuracy)
	{
		Vector3 randomOffset = m_currentOffsetPhase*AimInaccurateAmountForPhase(target.GetEvasiveness(), accuracy);

		Vector3 sizeMultiplier = target.GetInaccuracySize();
		return new Vector3(randomOffset.x*sizeMultiplier.x, randomOffset.y*sizeMultiplier.y, randomOffset.z*sizeMultiplier.z);

	}
}
