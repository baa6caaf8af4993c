/*
 * Moves the object along local z in a repeating cycle m_time seconds long. With the defaults, it
 * rests for 1 s, then a sine wobble grows in until 4 s, then it moves out to depth -3.5 by 8 s,
 * and then the cycle restarts.
 */
using UnityEngine;

public class HologramDroneAnimation : MonoBehaviour {
  [SerializeField]
  float m_timeOscillateMax = 4.0f;

  [SerializeField]
  float m_nothingTime = 1.0f;

  [SerializeField]
  float m_oscillateRate = 2.0f;

  [SerializeField]
  float m_amplitude = 3.5f;

  [SerializeField]
  float m_time = 8.0f;

  [SerializeField]
  int m_index;

  float m_t;


	void Update( ) {
    m_t += Time.deltaTime;
    float nothingLerp     = Mathf.Clamp01( ( m_t - m_nothingTime ) / ( m_timeOscillateMax - m_nothingTime ) );
    float timeOscillateLerp     = Mathf.Clamp01( ( m_t - m_timeOscillateMax ) / ( this.m_time - m_timeOscillateMax ) );
    float v = m_index + ( m_t * m_oscillateRate );
    float lerpPos    = Mathf.Lerp( ( 0.5f + ( Mathf.Sin( v ) * 0.5f ) ) * nothingLerp, 1f, timeOscillateLerp ) * m_amplitude;
    // Eases toward the target position each frame instead of jumping to it.
    this.transform.localPosition = Vector3.Lerp( this.transform.localPosition, new Vector3( 0f, 0f,-lerpPos ), Mathf.Clamp01( Time.deltaTime * 5f ) );
    if( m_t >= this.m_time ) {
      m_t = 0f;
    }
  }
}
