using UnityEngine;

/// <summary>
/// Holds one Animator float and only writes it when it changes. With setEveryTick the value falls
/// back to 0 after each Update, so callers must set it every frame; without it the value is kept.
/// </summary>
public class AnimatorFloatSetter
{
	private int m_hash;
	private bool m_setEveryTick;
	private float m_value;
	private float m_lastSent;
	private bool m_hasSent;

	public AnimatorFloatSetter(string parameterName, bool setEveryTick = true)
	{
		m_hash = Animator.StringToHash(parameterName);
		m_setEveryTick = setEveryTick;
	}

	public void SetValue(float value)
	{
		m_value = value;
	}

	/// <summary>
	/// Forgets what was last sent, so the next Update writes the value again.
	/// </summary>
	public void Reset()
	{
		m_hasSent = false;
	}

	public void Update(Animator animator)
	{
		if (!m_hasSent || m_lastSent != m_value)
		{
			animator.SetFloat(m_hash, m_value);
			m_lastSent = m_value;
			m_hasSent = true;
		}
		if (m_setEveryTick)
		{
			m_value = 0f;
		}
	}
}
