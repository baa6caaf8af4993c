/*
 * Keeps localScale equal to m_initialScale scaled by the animatable m_animatedScale. It applies
 * this at once in Awake, then again in Tick whenever the value changes.
 */
using UnityEngine;

public class AnimateScaleRelative : MonoBehaviour, UpdateList.ManualUpdateable {

	[SerializeField]
	private Vector3 m_initialScale;

	[SerializeField]
	public float m_animatedScale;

	float m_lastScaleFloat;

	//===============================================================
	void Awake()
	{
        Vector3 newScale = FastVectors.Multiply(m_initialScale, m_animatedScale);
	
		transform.localScale = newScale;

		m_lastScaleFloat = m_animatedScale;
	}

	//================================================================================
	void OnEnable()
	{
		UpdateList.RegisterUpdate( this );
	}

	//================================================================================
	void OnDisable()
	{
		UpdateList.DeregisterUpdate( this );
	}
	//================================================================================
	public void Tick()
	{
		// Comparing with the last applied value skips rewriting the transform while the scale
		// stays the same.
		if( m_lastScaleFloat != m_animatedScale )
		{
            Vector3 newScale = FastVectors.Multiply(m_initialScale, m_animatedScale);
			transform.localScale = newScale;

			m_lastScaleFloat = m_animatedScale;
		}
	}
}
