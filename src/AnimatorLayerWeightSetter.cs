using UnityEngine;

/// <summary>
/// Switches an Animator layer between weight 0 and its on weight. Like the bool setter, the state
/// drops back to off after each Update, so callers must set it every frame to keep the layer on.
/// </summary>
public class AnimatorLayerWeightSetter
{
	private string m_layerName;
	private float m_onWeight;
	private bool m_value;
	private bool m_lastSent;
	private bool m_hasSent;
	private Animator m_layerIndexFor;
	private int m_layerIndex = -1;

	/// <summary>
	/// on is the state before the first frame; onWeight is the layer weight used while on.
	/// </summary>
	public AnimatorLayerWeightSetter(string layerName, bool on, float onWeight = 1f)
	{
		m_layerName = layerName;
		m_value = on;
		m_onWeight = onWeight;
	}

	public void SetValue(bool value)
	{
		m_value = value;
	}

	public bool GetValue()
	{
		return m_value;
	}

	/// <summary>
	/// Forgets what was last sent, so the next Update writes the weight again.
	/// </summary>
	public void Reset()
	{
		m_hasSent = false;
	}

	public void Update(Animator animator)
	{
		// The index is looked up once per animator and then kept.
		if (m_layerIndexFor != animator)
		{
			m_layerIndexFor = animator;
			m_layerIndex = animator.GetLayerIndex(m_layerName);
			m_hasSent = false;
		}
		if (m_layerIndex >= 0 && (!m_hasSent || m_lastSent != m_value))
		{
			animator.SetLayerWeight(m_layerIndex, m_value ? m_onWeight : 0f);
			m_lastSent = m_value;
			m_hasSent = true;
		}
		m_value = false;
	}
}
