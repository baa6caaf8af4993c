/*
 * When m_enabled is set, Awake plays the animation with autoplay off and freezes every state at
 * m_normalisedTime by setting its speed to zero.
 */
using UnityEngine;

public class SetAndPauseAnimationToNormalisedTime : MonoBehaviour {

    [SerializeField]
    private bool m_enabled = false;

    [SerializeField]
    float m_normalisedTime = 0f;

    [SerializeField]
	Animation m_animation = null;

	//=====================================================================================
	void Awake () {
		
		if( m_enabled == true )
        {
            m_animation.playAutomatically = false;

            m_animation.Play();

            foreach (AnimationState child in m_animation)
			{
				child.normalizedTime = m_normalisedTime;
				child.speed = 0;
			}
		}

	}
}
