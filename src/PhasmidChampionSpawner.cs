/*
 * A mission event action that rolls against MissionManager's champion spawn chance and, on
 * success, runs a spawn coroutine. The first spawner to run picks and announces a champion; later
 * ones reuse the stored choice. It waits a minimum time, and optionally for the main objectives,
 * then flags the locator's area. It waits until the player is there and any hyperspace jump is
 * over, and may skip based on difficulty. If no champion has spawned yet, it places the champion's
 * prefab at a random offset around the player ship.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhasmidChampionSpawner : MissionEventAction
{
    /// <summary>
    /// Horizontal spawn distance before a 0.8 to 1.2 scale; it also sets the vertical range.
    /// </summary>
    [SerializeField]
    private float m_distance = 1500;

    [SerializeField]
    private float m_verticality = 0.5f;

    /// <summary>
    /// The threshold the mission's spawn chance is compared against.
    /// </summary>
    [SerializeField]
    private float m_chanceOfSpawn;

    [SerializeField]
    private float m_minTimeBeforeSpawn;

    [SerializeField]
    private bool m_autoStart = false;

    [SerializeField]
    private MissionObjectLocator m_locator;

    [SerializeField]
    private bool m_onlySpawnAfterMainObjectivesComplete;

    [SerializeField]
    private bool m_debugSpawn;

    [SerializeField]
    private int m_debugSpawnIndex = 0;

    private bool m_shouldSpawnOnEnable = false;

    void Start()
    {
        if (m_autoStart)
        {
            PerformAction();
        }
    }

    public override void PerformAction()
    {
        // Spawns only when the mission value is at or below the threshold. A value of 0.3 against
        // 0.5 proceeds; 0.6 against 0.5 does not.
        if (MissionManager.Instance.GetChampionSpawnChance() <= m_chanceOfSpawn)
        {
            StartCoroutine(DoSpawn());
        }
    }

    public float GetChanceOfSpawn() => m_chanceOfSpawn;

    IEnumerator DoSpawn()
    {
        var potentialChampions = CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData().GetPotentialChampions();
        // Debug mode draws from all champions and picks m_debugSpawnIndex, which must be a valid
        // index into that list.
        if (m_debugSpawn)
        {
            potentialChampions = new List<PhasmidChampionData>(CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData().GetAllChampions());
        }
        if (potentialChampions.Count > 0)
        {
            PhasmidChampionData pcd = null;
            // The shared announced flag means only the first spawner to get here picks and
            // announces a champion.
            if (!MissionManager.Instance.HasChampionBeenAnnounced())
            {
                if (m_debugSpawn)
                {
                    pcd = potentialChampions[m_debugSpawnIndex];
                }
                else
                {
                    pcd = potentialChampions[Random.Range(0, potentialChampions.Count)];
                }

                TopBarInfoQueue.Instance.RegisterRequest(TopBarInfoQueue.TopBarRequest.Speech(LanguageCatalogue.Instance.GetNamedText("commander_announce_champion").GetProcessed(LanguageCatalogue.Instance.GetNamedText(pcd.GetName()).GetProcessed()),
                    TopBarInfoQueue.Instance.GetCommandSpeaker(), "SPEECH_SHIP_EXTERNAL_START", TopBarInfoQueue.Instance.GetCommandJabberText(), "SPEECH_SHIP_EXTERNAL_STOP", Jabberer.Instance.GetStandardExternalSetting(), 0, false, false));

                MissionManager.Instance.SetSelectedChampion(pcd);
                MissionManager.Instance.SetChampionHasBeenAnnounced();
            }
            else
            {
                pcd = MissionManager.Instance.GetSelectedChampionForMission();
            }

            // Counts down frame by frame; a value of zero or less skips the wait.
            float timeToWait = m_minTimeBeforeSpawn;
            while (timeToWait > 0)
            {
                timeToWait -= Time.deltaTime;
                yield return null;
            }

            // Polled every frame, and each poll also fires ObjectiveManager's
            // UpdateObjectiveEvents.
            if (m_onlySpawnAfterMainObjectivesComplete)
            {
                while (!ObjectiveManager.Instance.IsCompleteExcludingReturnToBase())
                {
                    yield return null;
                }
            }

            // The flag stays on while waiting; both exits below clear it.
            AreaManager.Instance.SetChampionWillSpawnInArea(m_locator.GetCurrentAreaData(), true);
            while (true)
            {
                // Another spawner already placed the champion, so this one clears its area flag
                // and stops.
                if (MissionManager.Instance.HasChampionSpawned())
                {
                    AreaManager.Instance.SetChampionWillSpawnInArea(m_locator.GetCurrentAreaData(), false);
                    yield break;
                }

                if (m_locator.GetCurrentAreaData() == AreaManager.Instance.GetCurrentAreaInformation().GetAreaData())
                {
                    break;
                }

                yield return null;
            }

            // Waits until a hyperspace jump finishes, so the offset is measured from the ship
            // after it arrives.
            while (ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Jumping)
            { 
                yield return null;
            }

            AreaManager.Instance.SetChampionWillSpawnInArea(m_locator.GetCurrentAreaData(), false);
            //critical shields or higher? reduce chance of a champ showing up
            if (BalanceReactionState.Instance.GetDifficultyAdjust() > -0.2f)
            {
                // An adjust of 0.2 gives a 0.6 chance of skipping, and 0 gives 0.5; at -0.2 or
                // below the roll is never made. A skip leaves the spawned flag unset, so another
                // spawner can still spawn.
                var chanceOfChampShowingUpThisArea = BalanceReactionState.Instance.GetDifficultyAdjust() * 0.5f + 0.5f;
                if (Random.Range(0.0f, 1.0f) < chanceOfChampShowingUpThisArea)
                {
                    yield break;
                }
            }

            // Checked again because another spawner may have spawned the champion during the waits
            // above.
            if (!MissionManager.Instance.HasChampionSpawned())
            {
                MissionManager.Instance.SetChampionHasSpawned();

                // Picks a random horizontal direction; an all-zero roll falls back to +x, because
                // a zero vector cannot be normalised.
                Vector3 position = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
                if (position.magnitude == 0)
                {
                    position = new Vector3(1, 0, 0);
                }
                else
                {
                    position = position.normalized;
                }

                // With m_distance 1500 the horizontal distance falls between 1200 and 1800.
                position *= m_distance * UnityEngine.Random.Range(0.8f, 1.2f);
                
                // Height is rolled separately in plus or minus m_distance times m_verticality,
                // which is plus or minus 750 with the defaults.
                Vector3 relative = new Vector3(position.x, UnityEngine.Random.Range(-m_distance, m_distance) * m_verticality, position.z);

                var pos = ContextControl.Instance.GetShipSpawner().GetShipSystems().transform.position + relative;

                var go = Instantiate(pcd.GetInMissionPrefab());
                go.transform.position = pos;
                // Parented after positioning; setting parent keeps the world position already set.
                go.transform.parent = AreaManager.Instance.GetCurrentSpawningHierarchy();

                //speak within evlist
                go.GetComponent<EnemyChampionInMission>().SetUp(false, true);
            }
        }
    }
}
