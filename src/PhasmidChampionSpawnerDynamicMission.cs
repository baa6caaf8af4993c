/*
 * Starts at Start and waits until the player is in the mission data's target area. It then waits
 * m_spawnDelay seconds and checks the area again, then waits out any hyperspace jump. If
 * MissionManager reports no champion yet, it places the mission's champion at a random offset
 * around the player ship and raises OnChampionSpawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhasmidChampionSpawnerDynamicMission : MissionEventAction
{
    [SerializeField]
    private float m_distance = 1500;

    [SerializeField]
    private float m_verticality = 0.5f;

    [SerializeField]
    private MissionDataDynamicPassthrough m_passthroughData;

    [SerializeField]
    private float m_spawnDelay = 15.0f;

    private bool m_shouldSpawnOnEnable = false;
    public event System.Action OnChampionSpawn;

    void Start()
    {
        PerformAction();
    }

    public override void PerformAction()
    {
        StartCoroutine(DoSpawn());
    }

    IEnumerator DoSpawn()
    {
        // The champion is read once, when the coroutine starts.
        var phasmidChampion = m_passthroughData.GetMissionData().GetPhasmidChampion();

        while (true)
        {
            if (m_passthroughData.GetMissionData().GetTargetArea() == AreaManager.Instance.GetCurrentAreaInformation().GetAreaData())
            {
                break;
            }

            yield return null;
        }

        // Measured in scaled seconds from the first arrival in the target area.
        yield return new WaitForSeconds(m_spawnDelay);

        // Checked again because the player may have left the target area during the delay.
        while (true)
        {
            if (m_passthroughData.GetMissionData().GetTargetArea() == AreaManager.Instance.GetCurrentAreaInformation().GetAreaData())
            {
                break;
            }

            yield return null;
        }

        while (ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Jumping)
        {
            yield return null;
        }

        // The spawned flag in MissionManager is shared, so if a champion already exists nothing is
        // placed and OnChampionSpawn is not raised.
        if (!MissionManager.Instance.HasChampionSpawned())
        {
            MissionManager.Instance.SetChampionHasSpawned();

            Vector3 position = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
            if (position.magnitude == 0)
            {
                position = new Vector3(1, 0, 0);
            }
            else
            {
                position = position.normalized;
            }

            // With the default 1500 the horizontal distance is 1200 to 1800, and height is plus or
            // minus 750.
            position *= m_distance * Random.Range(0.8f, 1.2f);

            Vector3 relative = new Vector3(position.x, Random.Range(-m_distance, m_distance) * m_verticality, position.z);

            var pos = ContextControl.Instance.GetShipSpawner().GetShipSystems().transform.position + relative;

            var go = Instantiate(phasmidChampion.GetInMissionPrefab());
            go.transform.position = pos;
            go.transform.parent = AreaManager.Instance.GetCurrentSpawningHierarchy();

            //speak outside ev list
            go.GetComponent<EnemyChampionInMission>().SetUp(true, false);

            // Raised only after the champion has been placed and set up.
            if (OnChampionSpawn != null)
            {
                OnChampionSpawn.Invoke();
            }
        }
    }
}
