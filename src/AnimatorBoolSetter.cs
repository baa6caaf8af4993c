using UnityEngine;

/// <summary>
/// Holds one Animator bool and only writes it when it changes. By default the value drops back to
/// false after each Update, so callers must set it every frame to keep it on.
/// </summary>
public class AnimatorBoolSetter
{
	private int m_hash;
	private bool m_resetEveryTick;
	private bool m_value;
	private bool m_lastSent;
	private bool m_hasSent;

	public AnimatorBoolSetter(string parameterName, bool resetEveryTick = true)
	{
		m_hash = Animator.StringToHash(parameterName);
		m_resetEveryTick = resetEveryTick;
	}

	public void SetValue(bool value)
	{
		m_value = value;
	}

	/// <summary>
	/// The value set since the last Update, before Update clears it.
	/// </summary>
	public bool GetCurrentValue()
	{
		return m_value;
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
			animator.SetBool(m_hash, m_value);
			m_lastSent = m_value;
			m_hasSent = true;
		}
		if (m_resetEveryTick)
		{
			m_value = false;
		}
	}

	public void Update(Animator[] animators)
	{
		if (!m_hasSent || m_lastSent != m_value)
		{
			foreach (Animator animator in animators)
			{
				animator.SetBool(m_hash, m_value);
			}
			m_lastSent = m_value;
			m_hasSent = true;
		}
		if (m_resetEveryTick)
		{
			m_value = false;
		}
	}
}
