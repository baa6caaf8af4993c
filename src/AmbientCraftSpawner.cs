/*
 * Spawns a random number of ambient fighter groups at start, each drawn from a preset wave. Each
 * group gets a point on a horizontal ring at a random orbit distance and a height from one of two
 * bands. Its fighters are laid out in a row there, or at positions from a target-manager spawn
 * point when one is offered. Members of a group share one new FighterWing.
 */
using UnityEngine;

public class AmbientCraftSpawner : MonoBehaviour
{
    [SerializeField]
    private FighterSpawnerPreset m_preset;

    [SerializeField]
    private FighterSpawnerPreset m_presetDemo;

    [SerializeField]
    private int m_minGroupsToSpawn;

    [SerializeField]
    private int m_maxGroupsToSpawn;

    [SerializeField]
    private float m_minYA = -800f, m_maxYA = -300f, m_minYB = 300f, m_maxYB = 800f;

    [SerializeField]
    private float m_minOrbit = 400, m_maxOrbit = 1000f;
    
    public void Start()
    {
        // The int overload of Random.Range excludes its maximum, so with 1 and 4 the count is 1, 2
        // or 3.
        int numFighterAttacks = Random.Range(m_minGroupsToSpawn, m_maxGroupsToSpawn);

        for (int numFA = 0; numFA < numFighterAttacks; numFA++)
        {
            FighterSpawnerPreset.FighterSpawnerWave wave;

            wave = m_preset.GetRandomWave();

            // Special spawn point.
            FighterSpawnBehindObject spawnBehind = JalreFen.Singleton<TargetManager>.Instance.GetPotentialSpawnPoint();

            Vector3 randomPos = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
            // A zero vector has no direction to normalise, so the +X axis is used instead.
            if (randomPos.magnitude == 0)
            {
                randomPos = new Vector3(1f, 0f, 0f);
            }
            else
            {
                randomPos = randomPos.normalized;
            }
            
            float orbitDistance = Random.Range(m_minOrbit, m_maxOrbit); 
            float yPos = 0f;

            // Picks the lower or upper height band with roughly even odds, so groups avoid the
            // heights between m_maxYA and m_minYB.
            if (Random.Range(0f, 1f) > 0.5f)
            {
                yPos = Random.Range(m_minYA, m_maxYA);
            }
            else
            {
                yPos = Random.Range(m_minYB, m_maxYB);
            }

            randomPos = (randomPos * (orbitDistance));
            randomPos.y = yPos;

            Vector3 spawnPoint = randomPos;
            
            int total = wave.m_fightersToSpawn.Length;
            int current = 0;
            
            FighterWing wing = new FighterWing();
            
            foreach (GameObject prefabObject in wave.m_fightersToSpawn)
            {
                // Spreads members along X from -25 towards +25: with four fighters the offsets are
                // -25, -12.5, 0 and 12.5.
                float interpolation = ((float)current) / ((float)total);
                Vector3 spawnPos = spawnPoint + new Vector3(-25 + interpolation * 50, 0, 0);

                if (spawnBehind != null)
                {
                    spawnPos = spawnBehind.GetSpawnPosition(interpolation);
                }

                GameObject g = Instantiate(prefabObject, spawnPos, Quaternion.identity, JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(true));
                current++;

                FighterWingMember wm = g.GetComponent<FighterWingMember>();
                if (wm != null)
                {
                    wm.AddToWing(wing);
                }
            }
        }
    }
}
