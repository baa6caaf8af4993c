/*
 * Tracks one power conduit's destroyed and repaired states and turns destruction into fire on the
 * ship's tactical grid. Start looks up the grid square from m_fireX and m_fireZ, which
 * BakeFireSpot writes, and hooks the system health's OnDestroy and OnRepair events. On
 * destruction, a chance based on difficulty decides whether the conduit ignites, which swaps to
 * the damaged visuals and gives the other conduits a short invulnerability, or instead drops to
 * 40–60% health. While the health reports destroyed, Update spawns fire on the square after
 * m_fireTime and emits sparks; otherwise it counts down the invulnerability and re-enables the
 * damageable object.
 */
using System;
using UnityEngine;
using FullInspector;
using JalreFen;
using WingroveAudio;

public class PowerConduitInteractive : MonoBehaviour
{
    [SerializeField] private GameObject m_repairedHierarchy;
    [SerializeField] private GameObject m_damagedHierarchy;
    [SerializeField] private ShipSystemHealth m_systemHealth;
    [SerializeField] private GameObject m_damageableObject;
    /// <summary>
    /// Seconds of accumulated destroyed time, with the square not burning and no recent repair,
    /// before a fire is spawned.
    /// </summary>
    [SerializeField] private float m_fireTime;
    [SerializeField] private Transform m_fireSpawnNode;
    /// <summary>
    /// Invulnerability length set on repair; SetInvulnerableShort uses a fixed 15 s instead.
    /// </summary>
    [SerializeField] private float m_invulnerableTime;
    [SerializeField] private ParticleSystem m_particleSystem;
    [SerializeField] private WingroveAudio.WingroveAudioVoice m_audioVoice;
    [SerializeField] private ShipSystems m_shipSystems;
    [SerializeField] private RepairableInteractiveItem m_repairableInteractive;
    /// <summary>
    /// Grid coordinates stored by BakeFireSpot and read only in Start, so they must match the grid
    /// in use at runtime.
    /// </summary>
    [SerializeField] private int m_fireX;
    [SerializeField] private int m_fireZ;

    /// <summary>
    /// Counts up while destroyed and the square is not burning, and drains back toward 0 after a
    /// recent repair.
    /// </summary>
    private float m_fireTimer = 0;
    /// <summary>
    /// While positive and the conduit is not destroyed, Update counts it down; dropping below zero
    /// reactivates m_damageableObject.
    /// </summary>
    private float m_invulnerableCountdownTimer;
    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_fireSquare;
    private float m_sparkingCounter;

    public void SetInvincible(bool invincible)
    {
        m_systemHealth.SetInvincible(invincible);
    }

    public bool IsDestroyed()
    {
        return m_systemHealth.IsDestroyed();
    }

    public void BakeFireSpot()
    {
        // The spawn node is projected onto the ship's nav mesh and y is zeroed, so only x and z
        // pick the square; the editor form of the grid lookup is used.
        Vector3 worldPosOnShipNavMesh = m_shipSystems.WorldToNavMeshPoint(m_fireSpawnNode.position);
        worldPosOnShipNavMesh.y = 0.0f;
        OnBoardCombatShipTacticalGrid.ShipGridSquare sq1 = Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquareEditor(worldPosOnShipNavMesh);
        m_fireX = sq1.m_gridX;
        m_fireZ = sq1.m_gridZ;
        // Logs whether the chosen square is fire accessible.
        Debug.Log(sq1.IsFireAccessible());
    }

    void Start()
    {
        m_repairedHierarchy.SetActive(true);
        m_damagedHierarchy.SetActive(false);
        OnBoardCombatShipTacticalGrid.ShipGridSquare sq1 = Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(m_fireX, m_fireZ);
        m_fireSquare = sq1;
        m_systemHealth.OnDestroy += delegate ()
        {
            // probFire = Lerp(0.25, 0.95, difficulty); at difficulty 0.5 that is 0.6, and with two
            // destroyed conduits in the list it becomes 0.6 × 0.64 = 0.384.
            float pErupt = 0.95f;
            float probFire = Mathf.Lerp(0.25f, pErupt, Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust01());

            foreach (PowerConduitInteractive pci in m_shipSystems.GetAllPowerConduits())
            {
                if (pci.IsDestroyed())
                {
                    probFire *= 0.8f;
                }
            }

            bool isIgniting = false;

            // Ignites only when the draw from [0, 1] is strictly below probFire.
            if (UnityEngine.Random.Range(0.0f, 1.0f) < probFire)
            {
                isIgniting = true;
            }

            if (!isIgniting)
            {
                // Some random percentage between
                m_systemHealth.SetHealthNormalised(UnityEngine.Random.Range(0.4f, 0.6f));
            }
            else
            {
                // Setting the counter to 0 makes the next Update emit a spark burst at once, and
                // the fire countdown restarts from zero.
                m_sparkingCounter = 0.0f;
                m_fireTimer = 0.0f;
                m_repairedHierarchy.SetActive(false);
                m_damagedHierarchy.SetActive(true);
                Singleton<ControllerRumble>.Instance.GetRumbleMixerHit().Kick();

                // Every conduit is called, this one included, but SetInvulnerableShort does
                // nothing to any conduit whose health reports destroyed.
                foreach (PowerConduitInteractive pci in m_shipSystems.GetAllPowerConduits())
                {
                    pci.SetInvulnerableShort();
                }
            }
        };

        m_systemHealth.OnRepair += delegate ()
        {
            m_repairedHierarchy.SetActive(true);
            m_damagedHierarchy.SetActive(false);
            // The repair handler only starts the countdown; m_damageableObject is reactivated when
            // the countdown runs out.
            m_invulnerableCountdownTimer = m_invulnerableTime;
        };
    }

    /// <summary>
    /// For a conduit that is not destroyed, this disables its damageable object, restores full
    /// health and starts a 15 s countdown, after which Update turns the object back on.
    /// </summary>
    public void SetInvulnerableShort()
    {
        if (!m_systemHealth.IsDestroyed())
        {
            m_damageableObject.SetActive(false);
            m_invulnerableCountdownTimer = 15.0f;

            m_systemHealth.SetHealthNormalised(1.0f);
        }
    }

    public RepairableInteractiveItem GetRepairable()
    {
        return m_repairableInteractive;
    }

    void Update()
    {
        if (m_systemHealth.IsDestroyed())
        {
            // Fire is spawned only when the square is not already burning; while it burns the
            // timer is held at 0, so a new fire needs the full m_fireTime after the old one is
            // gone.
            if (!Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().IsSquareOnFire(m_fireSquare.m_gridX, m_fireSquare.m_gridZ))
            {
                if (!m_systemHealth.WasRepairedRecently())
                {
                    m_fireTimer += Time.deltaTime;
                    if (m_fireTimer >= m_fireTime)
                    {
                        Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().SpawnFire(m_fireSquare.m_gridX, m_fireSquare.m_gridZ, 0);
                        
                        WingroveRoot.Instance.PostEventGO("ELECTRICAL_SPARK", m_audioVoice.GetAudioVoiceTarget());
                        m_particleSystem.Emit(UnityEngine.Random.Range(8, 12));
                        m_fireTimer = 0.0f;
                    }
                }
                else
                {
                    // After a recent repair the timer drains at the same rate it would fill, and
                    // is clamped at zero.
                    m_fireTimer -= Time.deltaTime;
                    if (m_fireTimer < 0.0f)
                    {
                        m_fireTimer = 0.0f;
                    }
                }
            }
            else
            {
                m_fireTimer = 0.0f;
            }

            // Sparking particles (but not fire particles)
            m_sparkingCounter -= Time.deltaTime;
            // Sparks run apart from the fire logic, every 0.5–1.25 s; the integer Range excludes
            // its maximum, so each burst has 8 to 11 particles.
            if (m_sparkingCounter < 0.0f)
            {
                m_sparkingCounter = UnityEngine.Random.Range(0.5f, 1.25f);
                WingroveRoot.Instance.PostEventGO("ELECTRICAL_SPARK", m_audioVoice.GetAudioVoiceTarget());
                m_particleSystem.Emit(UnityEngine.Random.Range(8, 12));
            }
        }
        else if (m_invulnerableCountdownTimer > 0.0f)
        {
            m_invulnerableCountdownTimer -= Time.deltaTime;
            if (m_invulnerableCountdownTimer < 0.0f)
            {
                m_damageableObject.SetActive(true);
            }
        }
    }
}
