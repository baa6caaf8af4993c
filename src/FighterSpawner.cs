/*
 * Spawns groups of fighters around the player ship when run as a mission action, stepping through
 * an ordered list of presets on each call. Each call picks a weighted random wave from the current
 * preset, one or more times, and instantiates its fighters. It places them either near a
 * registered spawn-behind point or at a random offset from the ship. It then applies XP rules and
 * wing membership, and records the spawned targets for FighterWaveSpawner to read back. Afterwards
 * it bumps the area's spawn counter and advances the preset index, looping or holding on the last
 * preset.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class FighterSpawner : MissionEventAction
{
    [SerializeField] private float m_distance = 1500.0f;
    [SerializeField] private float m_verticality = 0.5f;
    [SerializeField] private FighterSpawnerPreset[] m_orderedPresets;
    [SerializeField] private int[] m_wavesToSpawn;

    [SerializeField] private bool m_repeat;
    [SerializeField] private int m_repeatFromIndex;
    [SerializeField] private bool m_setNoXp;
    [SerializeField] private bool m_noXpUnlessFirstSpawner;

    /// <summary>
    /// Cleared at the start of every PerformAction, so it only ever holds the fighters from the
    /// most recent call.
    /// </summary>
    private List<TargetIdentifier> m_lastActionSpawnedFighters = new List<TargetIdentifier>();

    /// <summary>
    /// Indexes m_orderedPresets directly and m_wavesToSpawn modulo its length, so both lists
    /// advance together.
    /// </summary>
    private int m_spawnIndex;

    public List<TargetIdentifier> GetLastActionSpawnedFighters()
    {
        return m_lastActionSpawnedFighters;
    }

    public override void PerformAction()
    {
        PerformAction(1.0f);
    }

    /// <summary>
    /// amt below 1 cuts each wave short once that fraction of its fighters has spawned; the
    /// parameterless overload passes 1 for a full spawn.
    /// </summary>
    public override void PerformAction(float amt)
    {
        PlayerShipMotionControl.HyperspaceState ourHyperState = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState();

        m_lastActionSpawnedFighters.Clear();
        int maxLengthOfSpawn = 1;
        if (m_wavesToSpawn.Length > 0)
        {
            // Example: with m_wavesToSpawn {1, 3} and m_spawnIndex 3, index 3 % 2 = 1 gives three
            // waves this call.
            maxLengthOfSpawn = m_wavesToSpawn[m_spawnIndex % m_wavesToSpawn.Length];
        }

        for (int i = 0; i < maxLengthOfSpawn; i++)
        {
            FighterSpawnerPreset.FighterSpawnerWave specificWave = m_orderedPresets[m_spawnIndex].GetRandomWave();
            // Fetched once per wave, so all fighters in one wave share the same spawn-behind
            // point, or all use the random offset if it is null.
            FighterSpawnBehindObject sbo = JalreFen.Singleton<TargetManager>.Instance.GetPotentialSpawnPoint();

            Vector3 spawnPosOffsetNoHeight = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
            // Normalizing a zero vector would give zero, so a fixed x direction stands in to keep
            // the distance scaling meaningful.
            if (spawnPosOffsetNoHeight.magnitude == 0.0f)
            {
                spawnPosOffsetNoHeight = new Vector3(1.0f, 0.0f, 0.0f);
            }
            else
            {
                spawnPosOffsetNoHeight = spawnPosOffsetNoHeight.normalized;
            }
            spawnPosOffsetNoHeight *= (m_distance * Random.Range(0.8f, 1.2f));
            // Horizontal distance is 0.8 to 1.2 times m_distance, and height is uniform within
            // ±m_distance×m_verticality; with 1500 and 0.5 that is ±750.
            Vector3 spawnPosOffset = new Vector3(spawnPosOffsetNoHeight.x, Random.Range(-m_distance, m_distance) * m_verticality, spawnPosOffsetNoHeight.z);
            Vector3 spawnPosition = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position + spawnPosOffset;

            float pitchAmt = Random.Range(-5.0f, 5.0f);
            float yawAmt = Random.Range(-5.0f, 5.0f);
            float rollAmt = Random.Range(-5.0f, 5.0f);
            // Points the wing back toward the player ship with up to 5 degrees of jitter per axis;
            // this rotation comes from the random offset even when a spawn-behind point supplies
            // the position.
            Quaternion spawnRotation = (Quaternion.Euler(pitchAmt, yawAmt, rollAmt) * Quaternion.LookRotation(-spawnPosOffset));

            int maxNumToSpawn = specificWave.m_fightersToSpawn.Length;
            int currentSpawnNum = 0;

            FighterWing fighterWing = new FighterWing();

            foreach (GameObject fighterToSpawn in specificWave.m_fightersToSpawn)
            {
                float frac = (float)currentSpawnNum / (float)maxNumToSpawn;
                // Fallback line along world x: frac runs from 0 to (n-1)/n, so four fighters sit
                // at -25, -12.5, 0 and 12.5.
                Vector3 targetPos = spawnPosition + new Vector3(-25.0f + (frac * 50.0f), 0.0f, 0.0f);
                if (sbo != null)
                {
                    targetPos = sbo.GetSpawnPosition(frac);
                }

                GameObject newSpawned = Instantiate(fighterToSpawn, targetPos, spawnRotation, JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(true));
                currentSpawnNum++;

                m_lastActionSpawnedFighters.Add(newSpawned.GetComponent<TargetIdentifier>());

                // When this flag is set, m_setNoXp is ignored and XP is zeroed only once the area
                // spawn count, raised at the end of each call, has reached 2.
                if (m_noXpUnlessFirstSpawner)
                {
                    if (JalreFen.Singleton<AreaManager>.Instance.GetNumSpawnsSinceAreaStart() >= 2)
                    {
                        newSpawned.GetComponent<NonPlayerShip>().GetShipHull().SetXP(0);
                    }
                }
                else
                {
                    if (m_setNoXp)
                    {
                        newSpawned.GetComponent<NonPlayerShip>().GetShipHull().SetXP(0);
                    }
                }

                FighterWingMember fwm = newSpawned.GetComponent<FighterWingMember>();
                if (fwm != null)
                {
                    fwm.AddToWing(fighterWing);
                }

                GenericShipMotionController asteroidController = newSpawned.GetComponent<GenericShipMotionController>();
                if (asteroidController != null)
                {
                    asteroidController.DoIntroMovement(2000.0f);
                }

                // Example: four fighters with amt 0.5 stop after the second, since 2/4 ≥ 0.5; the
                // break leaves only this wave, so later waves in the call still spawn.
                if (amt != 1.0f)
                {
                    if (((float)currentSpawnNum / (float)specificWave.m_fightersToSpawn.Length) >= amt)
                    {
                        break;
                    }
                }
            }
        }

        JalreFen.Singleton<AreaManager>.Instance.IncreaseSpawnsSinceAreaStart();

        m_spawnIndex++;
        // Repeating wraps past the last preset to m_repeatFromIndex modulo the preset count: with
        // 3 presets and index 1, the order is 0,1,2,1,2,…; otherwise the index stays on the last
        // preset.
        if (m_repeat)
        {
            if (m_spawnIndex == m_orderedPresets.Length)
            {
                m_spawnIndex = (m_repeatFromIndex % m_orderedPresets.Length);
            }
        }
        else
        {
            if (m_spawnIndex == m_orderedPresets.Length)
            {
                m_spawnIndex = m_spawnIndex - 1;
            }
        }
    }
}
