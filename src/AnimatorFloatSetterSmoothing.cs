using UnityEngine;

/// <summary>
/// Animator float that eases towards the value set each frame instead of jumping to it. The target
/// falls back to 0 after each Update, so the value eases back when callers stop setting it.
/// </summary>
public class AnimatorFloatSetterSmoothing
{
	private const float c_smoothingRate = 10f;

	private int m_hash;
	private float m_target;
	private float m_current;
	private float m_lastSent;
	private bool m_hasSent;

	public AnimatorFloatSetterSmoothing(string parameterName)
	{
		m_hash = Animator.StringToHash(parameterName);
	}

	public void SetValue(float value)
	{
		m_target = value;
	}

	public void Update(Animator animator)
	{
		m_current = Mathf.Lerp(m_current, m_target, Mathf.Clamp01(Time.deltaTime * c_smoothingRate));
		if (!m_hasSent || m_lastSent != m_current)
		{
			animator.SetFloat(m_hash, m_current);
			m_lastSent = m_current;
			m_hasSent = true;
		}
		m_target = 0f;
	}
}
