/*
 * Simulates one burning grid square as an update-list tick, registered in OnEnable and removed in
 * OnDisable. SetUp resets the piece for each use, since it arrives from a pool. While Active, the
 * fire amount grows towards 1, spreads to an orthogonal neighbour after staying full, shrinks with
 * low oxygen, goes out on breach or a locked door, damages the square's colliders and holds its
 * door open. Once out, it waits two seconds and asks the fire manager to remove it. Extinguishing
 * calls from outside only lower the amount, and Tick acts on the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnBoardFirePiece : IFire, UpdateList.ManualUpdateable
{
    private enum State
    {
        Active,
        Removing,
    }

    [SerializeField]
    private FireEffectController m_effectController;

    [SerializeField]
    private float m_shipSystemsDamage = 8.0f;

    [SerializeField]
    private float m_fireIncreaseAmount;

    [SerializeField]
    private float m_fireDecreaseOxygenSpeed;

    [SerializeField]
    private float m_timeToSpawnOtherFire;

    [SerializeField]
    private FireInteractive m_fireInteractive;

    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_gridSquare;

    /// <summary>
    /// Burning level: 0 to 1 while burning, above 0.5 counts as full, and negative after
    /// extinguishing or draining.
    /// </summary>
    private float m_fireAmount;
    private State m_state;

    private float m_removalTimer;
    private float m_secondarySpawnTimer;

    /// <summary>
    /// Spread generation: spawned neighbours get one more; -1 stops spreading, and higher levels
    /// spread more slowly.
    /// </summary>
    private int m_fireLevel;

    /// <summary>
    /// Whether this piece currently holds an open request on its door, so each RequestOpen is
    /// matched by one RequestOpenFinished.
    /// </summary>
    private bool m_isDoorOpenRequested;

    private List<int> m_randomOrder = new List<int>();

    /// <summary>
    /// The four orthogonal neighbours, tried in the order given by m_randomOrder.
    /// </summary>
    private Vector2Int[] m_offsets = new Vector2Int[]
    {
        new Vector2Int(-1, 0),
        new Vector2Int(1, 0),
        new Vector2Int(0, -1),
        new Vector2Int(0, 1),
    };

    public FireInteractive GetInteractiveItem()
    {
        return m_fireInteractive;
    }

    public OnBoardCombatShipTacticalGrid.ShipGridSquare GetGridSquare()
    {
        return m_gridSquare;
    }

    public void SetUp(OnBoardCombatShipTacticalGrid.ShipGridSquare gridSquare, int level)
    {
        m_fireLevel = level;
        m_removalTimer = 0;
        m_gridSquare = gridSquare;
        m_fireAmount = 0f;
        m_secondarySpawnTimer = 0f;
        m_state = State.Active;
        m_effectController.SetState(FireEffectController.State.Smouldering);

        // Filled only on first use; a pooled piece keeps its list and just reshuffles it.
        if (m_randomOrder.Count == 0)
        {
            m_randomOrder.Add(0);
            m_randomOrder.Add(1);
            m_randomOrder.Add(2);
            m_randomOrder.Add(3);
        }

        // Randomise a little bit.
        m_randomOrder.Sort((x, y) => UnityEngine.Random.Range(-1, 2));

        m_isDoorOpenRequested = false;
    }

    public bool IsFireFull()
    {
        return m_fireAmount > 0.5f;
    }

    public float GetIntensity()
    {
        return Mathf.Clamp01(this.m_fireAmount);
    }

    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    public void Tick()
    {
        // Do the same management on the door.
        bool doorOpenDesired = m_state == State.Active;
        // Acts only when the wanted door state changes, so the door gets one open request while
        // Active and one release when Tick first runs in Removing.
        if (m_isDoorOpenRequested != doorOpenDesired)
        {
            m_isDoorOpenRequested = doorOpenDesired;

            if (m_gridSquare.m_relatedDoor != null)
            {
                if (doorOpenDesired)
                {
                    m_gridSquare.m_relatedDoor.RequestOpen();
                }
                else
                {
                    m_gridSquare.m_relatedDoor.RequestOpenFinished();
                }
            }
        }

        if (m_state == State.Active)
        {
            // A piece already put out below zero does not grow back before the out-check below.
            if (m_fireAmount >= 0f)
            {
                m_fireAmount += Time.deltaTime * m_fireIncreaseAmount;
            }

            if (m_fireAmount > 1f)
            {
                m_fireAmount = 1f;

                // Only spawn nearby if already on full.
                m_secondarySpawnTimer += Time.deltaTime / Mathf.Clamp(m_fireLevel, 1, 3);
            }
            else
            {
                m_secondarySpawnTimer = 0f;
            }

            if (m_secondarySpawnTimer > m_timeToSpawnOtherFire && m_fireLevel != -1)
            {
                // Get the fire manager.
                OnBoardFireManager ofm = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager();

                // Tries the four neighbours in shuffled order and stops at the first that accepts
                // a fire, which starts one level higher; the timer resets even when none accept.
                for (int i = 0; i < m_offsets.Length; i++)
                {
                    int index = m_randomOrder[i];
                    Vector2Int offset = m_offsets[index];

                    if (ofm.SpawnFire(m_gridSquare.m_gridX + offset.x, m_gridSquare.m_gridZ + offset.y, m_fireLevel + 1))
                    {
                        break;
                    }
                }

                m_secondarySpawnTimer = 0f;
            }

            if (m_gridSquare.m_relatedRoom != null)
            {
                // A breached room puts the fire out at once and counts it as a decompression
                // extinguish if it was still burning.
                if (m_gridSquare.m_relatedRoom.GetAtmosphere().IsBreached())
                {
                    if (m_fireAmount > 0f)
                    {
                        JalreFen.Singleton<AchievementSystem>.Instance.GetUserStat("FiresExtinguishedViaDecompression").ModifyValue(1);
                    }

                    m_fireAmount = 0f;
                }
                else
                {
                    // Drain based on oxygen availability.
                    float oxFull = m_gridSquare.m_relatedRoom.GetAtmosphere().GetRoomOxygenNormalised();

                    // Drain scales with missing oxygen: at full oxygen there is none, at 25%
                    // oxygen it is 0.75 of m_fireDecreaseOxygenSpeed per second.
                    float oxDecrease = 1f - oxFull;

                    m_fireAmount -= m_fireDecreaseOxygenSpeed * Time.deltaTime * oxDecrease;
                }
            }

            if (m_fireAmount <= 0f)
            {
                m_state = State.Removing;
                m_effectController.SetState(FireEffectController.State.Extinguished);

                // A breached room already counted its fire as a decompression extinguish, so this
                // count is skipped for it. A square without a room always counts.
                if (m_gridSquare.m_relatedRoom == null || !m_gridSquare.m_relatedRoom.GetAtmosphere().IsBreached())
                {
                    JalreFen.Singleton<AchievementSystem>.Instance.GetUserStat("FiresExtinguished").ModifyValue(1);
                }
            }
            else if (m_fireAmount > 0.5f)
            {
                // Uses the same 0.5 threshold as IsFireFull.
                m_effectController.SetState(FireEffectController.State.Burning);
            }
            else
            {
                m_effectController.SetState(FireEffectController.State.Smouldering);
            }

            // Damage the ship.
            foreach (DamageableCollider dr in m_gridSquare.m_damageableColliders)
            {
                // Each collider on the square takes fire damage of m_shipSystemsDamage per second
                // scaled by the fire amount; at amount 0.5 and the default 8 that is 4 per second.
                DamageableCollider.DamageHitInfo hitInfo = new DamageableCollider.DamageHitInfo();
                hitInfo.m_hasUVs = false;
                hitInfo.m_sourcePosition = this.transform.position;
                hitInfo.m_surfaceNormal = Vector3.up;

                dr.DoDirectDamage(ref hitInfo, new DamageInformation(
                    DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.Fire,
                    0f, m_shipSystemsDamage * Time.deltaTime * m_fireAmount, m_shipSystemsDamage * Time.deltaTime * m_fireAmount,
                    DamageInformation.DamageTeam.All, DamageInformation.EffectHintType.NoEffect, null));
            }

            // A locked door on the square snuffs the fire in the same tick and counts it as a
            // normal extinguish.
            if (m_state == State.Active && m_gridSquare.m_relatedDoor != null && m_gridSquare.m_relatedDoor.IsLocked())
            {
                m_fireAmount = 0f;
                m_state = State.Removing;
                m_effectController.SetState(FireEffectController.State.Extinguished);
                JalreFen.Singleton<AchievementSystem>.Instance.GetUserStat("FiresExtinguished").ModifyValue(1);
            }
        }
        // Removing.
        else
        {
            m_removalTimer += Time.deltaTime;

            // Keeps the extinguished effect visible for two seconds before removal.
            if (m_removalTimer > 2.0f)
            {
                // The top of Tick already releases the request once Removing starts, so this
                // branch acts only if the flag is still set.
                if (m_isDoorOpenRequested)
                {
                    if (m_gridSquare.m_relatedDoor != null)
                    {
                        m_gridSquare.m_relatedDoor.RequestOpenFinished();
                    }
                    
                    m_isDoorOpenRequested = false;
                }
                    
                // Remove from fire generator.
                JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().RemoveFire(m_gridSquare.m_gridX, m_gridSquare.m_gridZ);
            }
        }
    }

    public override bool IsOnFire()
    {
        return m_fireAmount > 0;
    }

    public override void DoExtinguishImmediate()
    {
        // A negative amount stops regrowth in Tick, which then moves the piece to Removing on its
        // next Active tick.
        m_fireAmount = -1;
    }

    /// <summary>
    /// Returns true only on the call that takes the amount below zero, so a spray on a fire already
    /// out counts nothing more. Exactly zero still returns false, though Tick will treat it as out.
    /// </summary>
    public override bool PartExtinguish(float extinguishAmount)
    {
        bool wasAlight = m_fireAmount >= 0f;
        m_fireAmount -= extinguishAmount;
        // Example: at 0.3 a spray of 0.5 leaves -0.2 and returns true; a second spray returns
        // false.
        return wasAlight && m_fireAmount < 0f;
    }
}
