/*
 * Switches an engine nacelle between its repaired and damaged hierarchies as its system health is
 * destroyed and repaired. At Start it connects each spawned engine prefab node to the motion
 * controller, the damage flash and the repair outline. While the nacelle is destroyed, Update
 * grows a radiation source from minimum to maximum strength and radius, each over its own time
 * span.
 */
using Common;
using UnityEngine;

public class ShipEngineNacelle : MonoBehaviour
{
    [SerializeField]
    private GameObject m_repairedHierarchy;

    [SerializeField]
    private GameObject m_damagedHierarchy;

    [SerializeField]
    private ShipSystemHealth m_systemHealth;

    [SerializeField]
    private ShipUpgradeSystemReference m_systemReference;

    [SerializeField]
    private DamageFlash m_damageFlash;

    [SerializeField]
    private InteractiveItemUISelectable m_repairSelectable;

    [SerializeField]
    private GenericShipMotionController m_motionController;

    [SerializeField]
    private bool m_isRight;

    [SerializeField]
    private float m_damagedEffectiveness = 0.5f;

    [SerializeField]
    private RadiationSource m_radiationSource;

    [SerializeField]
    private float m_radiationDamageMin;

    [SerializeField]
    private float m_radiationRadiusMin = 6f;

    [SerializeField]
    private float m_radiationDamageMax;

    [SerializeField]
    private float m_radiationRadiusMax = 35f;

    [SerializeField]
    private float m_radiationDamageIncreaseTime;

    [SerializeField]
    private float m_radiationRadiusIncreaseTime = 240f;
    /// <summary>
    /// Seconds since the last destruction; reset on each destroy event and advanced only while the
    /// nacelle is destroyed.
    /// </summary>
    private float m_timeDestroyed;

    public bool IsDamaged()
    {
        return m_systemHealth.IsDestroyed();
    }

    private void Start()
    {
        // Starts with the repaired look whatever the current health.
        m_repairedHierarchy.SetActive(true);
        m_damagedHierarchy.SetActive(false);
        
        m_systemHealth.OnDestroy += OnNacelleDestroyed;
        m_systemHealth.OnRepair += OnNacelleRepaired;

        // For each spawn node, the exhaust controller is given to the motion controller under this
        // nacelle's side. The flash setters run once per node, so with several nodes the last
        // node's managers are the ones kept.
        foreach (Transform nodeTransform in m_systemReference.GetPrefabSpawnNodes())
        {
            Component node = nodeTransform;
            EffectEngineExhaustController controller = node.GetComponentInChildren<EffectEngineExhaustController>(true);
            controller.SetUp(this);
            m_motionController.SetEngine(m_isRight, controller);
            ShipEngineFlashManagers flashManagers = node.GetComponentInChildren<ShipEngineFlashManagers>(true);

            m_damageFlash.SetFlashManager(flashManagers.GetDamageFlash());
            m_repairSelectable.SetOutlineMesh(flashManagers.GetOutlineFlash());
        }
    }

    private void OnNacelleRepaired()
    {
        m_repairedHierarchy.SetActive(true);
        m_damagedHierarchy.CustomActivate(false);
    }

    private void OnNacelleDestroyed()
    {
        m_repairedHierarchy.SetActive(false);
        m_damagedHierarchy.CustomActivate(true);

        // Radiation starts again from its minimum values on each destruction.
        m_radiationSource.SetStrength(m_radiationDamageMin);
        m_radiationSource.SetRadius(m_radiationRadiusMin);

        m_timeDestroyed = 0;
        JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.EnginesDamaged, null, null);
        JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerShockLong().Kick();
    }

    private void Update()
    {
        if (m_systemHealth.IsDestroyed())
        {
            // Each value is interpolated by elapsed time over its own span and held at the maximum
            // afterwards; e.g. with radius min 6, max 35 and span 240, the radius is 20.5 after
            // 120 seconds and 35 from 240 seconds on.
            m_radiationSource.SetStrength(Mathf.Lerp(m_radiationDamageMin, m_radiationDamageMax, Mathf.Clamp01(m_timeDestroyed / m_radiationDamageIncreaseTime)));
            m_radiationSource.SetRadius(Mathf.Lerp(m_radiationRadiusMin, m_radiationRadiusMax, Mathf.Clamp01(m_timeDestroyed / m_radiationRadiusIncreaseTime)));
            // Time is added after the values are set, so the first destroyed frame uses zero.
            m_timeDestroyed += Time.deltaTime;
        }
    }
}
