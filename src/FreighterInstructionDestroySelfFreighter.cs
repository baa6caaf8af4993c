/*
 * Spins the ship, fades in a flash through a FlashManager, then spawns a huge explosion and
 * destroys the game object. It cannot be cancelled and never reports itself finished. DoBegin
 * enables the explosion spawner and fixes a per-frame rotation about a random axis. Each Run
 * applies that rotation and advances a timer. The flash and the destruction each fire once, when
 * the timer crosses their delays.
 */
using System;
using UnityEngine;

public class FreighterInstructionDestroySelfFreighter : FreighterInstructionBase
{
  [SerializeField]
  private float m_skewSpinRevolutionsPerSecond = 0.3f;
  [SerializeField]
  private FlashManager m_flashManager;
  
  [SerializeField]
  private GameObject m_explosionSpawnerEnabler;

  [SerializeField]
  private float m_delayBeforeFlash;
  
  [SerializeField]
  private float m_delayBeforeDestruction;
  
  private float m_time;
  private float m_intensity;
  private Quaternion m_skewAxis;
  
  FlashManager.ActiveFlash m_activeFlash;
  
  public override bool CanCancel()
  {
    return false;
  }

  public override void DoBegin()
  {
    m_explosionSpawnerEnabler.SetActive(true);
    // The rotation step is computed once from this frame's deltaTime and then applied unchanged on
    // every Run.
    m_skewAxis = Quaternion.AngleAxis(m_skewSpinRevolutionsPerSecond * 2f * Mathf.PI * Time.deltaTime, UnityEngine.Random.insideUnitSphere);
  }

  public override void DoCancel()
  {
    
  }

  public override void DoFinish()
  {
    
  }

  public override InstructionBaseRunResult Run()
  {
    transform.rotation *= m_skewAxis;

    // Keeping the previous time lets each threshold test fire only on the single frame where the
    // timer crosses its delay.
    var oldTime = m_time;
    m_time += Time.deltaTime;
    
    if (oldTime < m_delayBeforeFlash && m_time >= m_delayBeforeFlash)
    {
      m_activeFlash = m_flashManager.AddOrUpdateFlash(
        0f,
        6f,
        0f,
        255, 1f - m_intensity,
        new Color(m_intensity, m_intensity, m_intensity),
        m_activeFlash
      );
    }

    if (m_activeFlash != null)
    {
      // Intensity rises by one per second up to 1, so the flash colour brightens toward white
      // while 1 - intensity falls to zero.
      m_intensity = Mathf.Clamp01(m_intensity + Time.deltaTime);
      
      m_activeFlash = m_flashManager.AddOrUpdateFlash(
        0f,
        6f,
        0f,
        255, 1f - m_intensity,
        new Color(m_intensity, m_intensity, m_intensity),
        m_activeFlash
      );
    }
    
    if (oldTime < m_delayBeforeDestruction && m_time >= m_delayBeforeDestruction)
    {
      m_flashManager.FadeExistingFlash(m_activeFlash, 1.0f, 1.0f);
      
      JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(CommonObjectPoolReferences.ExplosionType.Huge, transform.position, 1.0f);
      // This destroys the object this instruction lives on, which is how the sequence ends; Run
      // itself only ever returns IsStillRunning.
      Destroy(gameObject);
    }
    
    return InstructionBaseRunResult.IsStillRunning;
  }
}
