/*
 * Keeps the shared hit-effect and explosion prefabs and spawns pooled instances of them. Awake
 * caches each prefab's instance ID. Every getter and spawn method passes that ID along with the
 * prefab to PoolManager.GetFromPoolNoReparent, so Awake must run before any effect is requested.
 * Impact effects go through DoFX, which parents the instance to the hit object and aims it along
 * the surface normal. Explosions go through DoFxExplosion, which looks up the prefab by
 * ExplosionType and parents it to the area manager's current spawning hierarchy at a given scale.
 */
using JalreFen;
using UnityEngine;

public class CommonObjectPoolReferences : Singleton<CommonObjectPoolReferences>
{
  [SerializeField]
  private GameObject m_fxEnergyVsHull;
  [SerializeField]
  private GameObject m_fxProjectileVsHull;
  [SerializeField]
  private GameObject m_fxEnergyVsShield;
  [SerializeField]
  private GameObject m_fxProjectileVsShield;
  [SerializeField]
  private GameObject m_fxExplosionExtraHuge;
  [SerializeField]
  private GameObject m_fxExplosionHuge;
  [SerializeField]
  private GameObject m_fxExplosionLarge;
  [SerializeField]
  private GameObject m_fxExplosionMed;
  [SerializeField]
  private GameObject m_fxExplosionMegaWeapon;
  [SerializeField]
  private GameObject m_fxExplosionPlasmaLance;
  [SerializeField]
  private GameObject m_fxExplosionMissileImpact;
  /// <summary>
  /// Instance IDs of the prefabs above, filled in Awake and used as the pool key. Each one pairs
  /// with the prefab field of the same suffix.
  /// </summary>
  private int m_orFxEnergyVsHull;
  private int m_orFxProjectileVsHull;
  private int m_orFxEnergyVsShield;
  private int m_orFxProjectileVsShield;
  private int m_orFxExplosionHuge;
  private int m_orFxExplosionExtraHuge;
  private int m_orFxExplosionLarge;
  private int m_orFxExplosionMed;
  private int m_orFxExplosionMegaWeapon;
  private int m_orFxExplosionPlasmaLance;
  private int m_orFxExplosionMissileImpact;

  /// <summary>
  /// The four hit-effect getters return a prefab and, through objectRef, its cached ID, so a caller
  /// can request the same pooled object directly from PoolManager.
  /// </summary>
  public GameObject GetFXEnergyVsHull(out int objectRef)
  {
    objectRef = this.m_orFxEnergyVsHull;
    return this.m_fxEnergyVsHull;
  }

  public GameObject GetFXEnergyVsShield(out int objectRef)
  {
    objectRef = this.m_orFxEnergyVsShield;
    return this.m_fxEnergyVsShield;
  }

  public GameObject GetFXProjectileVsHull(out int objectRef)
  {
    objectRef = this.m_orFxProjectileVsHull;
    return this.m_fxProjectileVsHull;
  }

  public GameObject GetFXProjectileVsShield(out int objectRef)
  {
    objectRef = this.m_orFxProjectileVsShield;
    return this.m_fxProjectileVsShield;
  }

  /// <summary>
  /// Maps each ExplosionType to its prefab and cached ID by name, so the order of the enum's
  /// members does not affect the lookup. A value outside the seven members yields null and an
  /// objectRef of -1.
  /// </summary>
  public GameObject GetFXExplosion(CommonObjectPoolReferences.ExplosionType type, out int objectRef)
  {
    switch (type)
    {
      case CommonObjectPoolReferences.ExplosionType.Huge:
        objectRef = this.m_orFxExplosionHuge;
        return this.m_fxExplosionHuge;
      case CommonObjectPoolReferences.ExplosionType.Large:
        objectRef = this.m_orFxExplosionLarge;
        return this.m_fxExplosionLarge;
      case CommonObjectPoolReferences.ExplosionType.Medium:
        objectRef = this.m_orFxExplosionMed;
        return this.m_fxExplosionMed;
      case CommonObjectPoolReferences.ExplosionType.ExtraHuge:
        objectRef = this.m_orFxExplosionExtraHuge;
        return this.m_fxExplosionExtraHuge;
      case CommonObjectPoolReferences.ExplosionType.MegaWeapon:
        objectRef = this.m_orFxExplosionMegaWeapon;
        return this.m_fxExplosionMegaWeapon;
      case CommonObjectPoolReferences.ExplosionType.PlasmaLance:
        objectRef = this.m_orFxExplosionPlasmaLance;
        return this.m_fxExplosionPlasmaLance;
      case CommonObjectPoolReferences.ExplosionType.MissileImpact:
        objectRef = this.m_orFxExplosionMissileImpact;
        return this.m_fxExplosionMissileImpact;
      default:
        objectRef = -1;
        return null;
    }
  }

  /// <summary>
  /// Runs once at startup and reads GetInstanceID directly from each serialized prefab, so every
  /// prefab field must be assigned before this component wakes.
  /// </summary>
  private void Awake()
  {
    this.m_orFxEnergyVsHull = this.m_fxEnergyVsHull.GetInstanceID();
    this.m_orFxEnergyVsShield = this.m_fxEnergyVsShield.GetInstanceID();
    this.m_orFxProjectileVsHull = this.m_fxProjectileVsHull.GetInstanceID();
    this.m_orFxProjectileVsShield = this.m_fxProjectileVsShield.GetInstanceID();
    this.m_orFxExplosionExtraHuge = this.m_fxExplosionExtraHuge.GetInstanceID();
    this.m_orFxExplosionHuge = this.m_fxExplosionHuge.GetInstanceID();
    this.m_orFxExplosionLarge = this.m_fxExplosionLarge.GetInstanceID();
    this.m_orFxExplosionMed = this.m_fxExplosionMed.GetInstanceID();
    this.m_orFxExplosionMegaWeapon = this.m_fxExplosionMegaWeapon.GetInstanceID();
    this.m_orFxExplosionPlasmaLance = this.m_fxExplosionPlasmaLance.GetInstanceID();
    this.m_orFxExplosionMissileImpact = this.m_fxExplosionMissileImpact.GetInstanceID();
  }

  /// <summary>
  /// The four public impact methods differ only in which prefab and ID pair they hand to DoFX.
  /// </summary>
  public void DoFxEnergyVsHull(Transform parent, Vector3 position, Vector3 normal)
  {
    this.DoFX(this.m_fxEnergyVsHull, this.m_orFxEnergyVsHull, parent, position, normal);
  }

  public void DoFxEnergyVsShield(Transform parent, Vector3 position, Vector3 normal)
  {
    this.DoFX(this.m_fxEnergyVsShield, this.m_orFxEnergyVsShield, parent, position, normal);
  }

  public void DoFxProjectileVsHull(Transform parent, Vector3 position, Vector3 normal)
  {
    this.DoFX(this.m_fxProjectileVsHull, this.m_orFxProjectileVsHull, parent, position, normal);
  }

  public void DoFxProjectileVsShield(Transform parent, Vector3 position, Vector3 normal)
  {
    this.DoFX(this.m_fxProjectileVsShield, this.m_orFxProjectileVsShield, parent, position, normal);
  }

  /// <summary>
  /// Takes an instance from the pool without reparenting, then sets scale, parent and pose in that
  /// order. Local scale is reset to one before parenting. The transform.parent setter keeps the
  /// world transform, so the effect keeps unit world scale as far as Unity can preserve it under
  /// the parent. The position and rotation set afterwards are therefore world values.
  /// </summary>
  private void DoFX(GameObject go, int reference, Transform parent, Vector3 position, Vector3 normal)
  {
    GameObject fromPoolNoReparent = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(go, reference);
    fromPoolNoReparent.transform.localScale = Vector3.one;
    fromPoolNoReparent.transform.parent = parent;
    // LookRotation points the effect's forward axis along the normal; a normal of (0,0,-1), for
    // example, faces it toward negative Z.
    fromPoolNoReparent.transform.SetPositionAndRotation(position, Quaternion.LookRotation(normal));
  }

  /// <summary>
  /// Explosions go to the current area's spawning hierarchy rather than to a hit object. Position
  /// is set in world space after parenting. Scale is applied last as localScale, so it is relative
  /// to that hierarchy; a scale of 2 gives a localScale of (2,2,2).
  /// </summary>
  public void DoFxExplosion(CommonObjectPoolReferences.ExplosionType type, Vector3 position, float scale = 1f)
  {
    int objectRef = 0;
    GameObject fxExplosion = this.GetFXExplosion(type, out objectRef);
    GameObject fromPoolNoReparent = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(fxExplosion, objectRef);
    fromPoolNoReparent.transform.parent = Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(false);
    fromPoolNoReparent.transform.position = position;
    fromPoolNoReparent.transform.localScale = Vector3.one * scale;
  }

  /// <summary>
  /// GetFXExplosion handles each of these seven values by name. A new member needs its own case,
  /// prefab field and cached ID, or it falls to the default of null and -1.
  /// </summary>
  public enum ExplosionType
  {
    Huge,
    Large,
    Medium,
    ExtraHuge,
    MegaWeapon,
    PlasmaLance,
    MissileImpact,
  }
}
