/*
 * Stores the weighted set of fighter waves a FighterSpawner picks from. Before each draw,
 * GetRandomWave counts drone carriers, motherships, hackers, dockers and enemy on-board boarders.
 * It marks each wave valid or not from those counts, and blocked waves report zero weight to the
 * shared weighted-random helper.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Fighter Spawner Preset")]
public class FighterSpawnerPreset : ScriptableObject
{
    [System.Serializable]
    public class FighterSpawnerWave : RandomWeighting.IRandomWeighting
    {
        [SerializeField] public GameObject[] m_fightersToSpawn;
        [SerializeField] public float m_weight = 1.0f;

        [SerializeField] public bool m_blockIfDroneCarrierExists;
        [SerializeField] public bool m_blockIfMothershipExists;
        [SerializeField] public bool m_blockIfHackerCount;
        [SerializeField] public int m_blockIfHackerCountOver;
        [SerializeField] public bool m_blockIfDockerCount;
        [SerializeField] public int m_blockIfDockerCountOver;
        [SerializeField] public bool m_blockIfBoarderCount;
        [SerializeField] public int m_blockIfBoarderCountOver;

        /// <summary>
        /// Starts true and is rewritten by SetValidity before every draw, so it reflects the counts
        /// at the latest GetRandomWave call.
        /// </summary>
        private bool m_isValid = true;

        /// <summary>
        /// Reporting zero weight is how a blocked wave is kept out of RandomWeighting's selection.
        /// </summary>
        public float GetRandomWeighting()
        {
            if (!m_isValid)
            {
                return 0.0f;
            }
            return m_weight;
        }

        public void SetValidity(int numDrones, int numMotherships, int numHackers, int numDockers, int numBoarders)
        {
            m_isValid = IsValid(numDrones, numMotherships, numHackers, numDockers, numBoarders);
        }

        /// <summary>
        /// Presence flags block on any count above zero; count flags block only when the count is
        /// strictly above the threshold, so a threshold of 2 blocks at 3 but not at 2.
        /// </summary>
        private bool IsValid(int numDrones, int numMotherships, int numHackers, int numDockers, int numBoarders)
        {
            if (m_blockIfDroneCarrierExists)
            {
                if (numDrones > 0)
                {
                    return false;
                }
            }
            if (m_blockIfMothershipExists)
            {
                if (numMotherships > 0)
                {
                    return false;
                }
            }
            if (m_blockIfHackerCount)
            {
                if (numHackers > m_blockIfHackerCountOver)
                {
                    return false;
                }
            }
            if (m_blockIfDockerCount)
            {
                if (numDockers > m_blockIfDockerCountOver)
                {
                    return false;
                }
            }
            if (m_blockIfBoarderCount)
            {
                if (numBoarders > m_blockIfBoarderCountOver)
                {
                    return false;
                }
            }

            return true;
        }
    }

    [SerializeField] private FighterSpawnerWave[] m_waveSelections;

    public FighterSpawnerWave GetRandomWave()
    {
        int numDrones = JalreFen.Singleton<TargetManager>.Instance.GetNumOfCountableType(TargetManager.CountableShipTypeRegister.DroneCarrier);
        int numMotherships = JalreFen.Singleton<TargetManager>.Instance.GetNumOfCountableType(TargetManager.CountableShipTypeRegister.Mothership);
        int numHackers = JalreFen.Singleton<TargetManager>.Instance.GetNumOfCountableType(TargetManager.CountableShipTypeRegister.Hacker);
        int numDockers = JalreFen.Singleton<TargetManager>.Instance.GetNumOfCountableType(TargetManager.CountableShipTypeRegister.Docker);
        // Boarders are taken as the number of enemy-team on-board targets, not a ship type
        // register.
        int numBoarders = JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam).Count;

        // Validity is refreshed on every wave before drawing, so no wave keeps a stale block from
        // an earlier call.
        foreach (var wave in m_waveSelections)
        {
            wave.SetValidity(numDrones, numMotherships, numHackers, numDockers, numBoarders);
        }

        return RandomWeighting.GetRandomFromSet(m_waveSelections);
    }

    public FighterSpawnerWave[] GetAllWaves()
    {
        return m_waveSelections;
    }
}
