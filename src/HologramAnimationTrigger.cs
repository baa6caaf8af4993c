/*
 * Runs as a coroutine from Start: every m_delay seconds it flips the named animator bool,
 * beginning with true, and it repeats for as long as the component runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HologramAnimationTrigger : MonoBehaviour {
  [SerializeField]
  Animator m_animator;

  [SerializeField]
  float m_delay;

  [SerializeField]
  string m_boolToSet;

  public IEnumerator Start( ) {
    bool boolToSet = true;
    while( true ) {
      yield return new WaitForSeconds( m_delay );
      m_animator.SetBool( m_boolToSet, boolToSet );
      boolToSet = !boolToSet;
    }
  }
}
