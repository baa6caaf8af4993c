/*
 * Holds the state of the current mission as a singleton. Awake reads the mission, campaign data
 * and seed from CurrentGameState, and SetMission loads the areas, spawns mission objects and jumps
 * to the start area. SpawnRandomEvent picks a weighted random event from those allowed by category
 * flags and blocking checks. It also keeps a repeat bitmask, so an event that shares a bit with an
 * earlier pick is not offered again while this manager exists. The difficulty setting and the
 * champion spawn chance are computed on first request and then cached; the champion flags are
 * latches set by callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class MissionManager : Singleton<MissionManager>
{
    /// <summary>
    /// Each category maps to one of the allow flags of SpawnRandomEvent; None is controlled by
    /// allowUncategorised.
    /// </summary>
    public enum MissionRandomEventType
    {
        None,
        Scanner,
        Tractor,
        Assist,
    }

    [Serializable]
    public class MissionRandomEventSpawn : RandomWeighting.IRandomWeighting
    {
        /// <summary>
        /// Weight returned to RandomWeighting; a larger value makes this event more likely among
        /// the allowed choices.
        /// </summary>
        [SerializeField]
        public float m_chanceWeight = 1;
        [SerializeField]
        public bool m_spawnPrefab;
        [SerializeField]
        public GameObject m_prefabToSpawn;
        [SerializeField]
        public MissionRandomEventType m_eventType;
        /// <summary>
        /// Bits this event claims once picked. An event is skipped if any of its bits were already
        /// claimed. If mask 1 was picked, an event with mask 3 is then blocked, because 1 &amp; 3
        /// is 1. A mask of 0 is never blocked and never blocks others.
        /// </summary>
        [SerializeField]
        public int m_repeatMask = 1;
        [SerializeField]
        public bool m_blockIfRescuableCrew;
        [SerializeField]
        public bool m_blockIfCargoBayFull;
        [SerializeField]
        public bool m_availableInDemo = true;
        [SerializeField]
        public string m_identifier;
        public float GetRandomWeighting()
        {
            return m_chanceWeight;
        }
    }

    [SerializeField]
    private MissionRandomEventSpawn[] m_randomEvents;
    
    public void SpawnRandomEvent(bool allowScanner, bool allowTractor, bool allowAssist, bool allowUncategorised)
    {
        List<MissionRandomEventSpawn> allowedChoices = new List<MissionRandomEventSpawn>();

        foreach(MissionRandomEventSpawn evt in m_randomEvents)
        {
            bool allow = false;

            // Enum values without a case keep allow false.
            switch(evt.m_eventType)
            {
                case MissionRandomEventType.Assist:
                    allow = allowAssist;
                    break;
                case MissionRandomEventType.None:
                    allow = allowUncategorised;
                    break;
                case MissionRandomEventType.Scanner:
                    allow = allowScanner;
                    break;
                case MissionRandomEventType.Tractor:
                    allow = allowTractor;
                    break;
            }
            // An event with this flag is blocked while the campaign's rescuable crew list has any
            // entries.
            if(evt.m_blockIfRescuableCrew)
            {
                if(Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetRescuableList().Count > 0)
                {
                    allow = false;
                }
            }

            if(evt.m_blockIfCargoBayFull)
            {
                // A non-null blocking item on the tractor beam counts as a full cargo bay.
                if(Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetBlockingItem() != null)
                {
                    allow = false;
                }
            }

            if(allow)
            {
                // Checked only after the category and blocking tests pass.
                if((m_repeatMaskRandomEvents & evt.m_repeatMask) == 0)
                {
                    allowedChoices.Add(evt);
                }
            }
        }

        // The null check below covers the case where nothing is selected, such as an empty allowed
        // list.
        MissionRandomEventSpawn selected = RandomWeighting.GetRandomFromSet(allowedChoices);
        if(selected == null)
        {
            return;
        }
        // The chosen event's bits are recorded before spawning, so later calls exclude events that
        // share them.
        m_repeatMaskRandomEvents |= selected.m_repeatMask;

        if(selected.m_spawnPrefab)
        {
            // Spawned at the origin under the current area's spawning hierarchy.
            GameObject spawnedObj = Instantiate(selected.m_prefabToSpawn, Vector3.zero, Quaternion.identity, Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(false));

            MissionObjectLocator[] locAll = spawnedObj.GetComponentsInChildren<MissionObjectLocator>(true);

            foreach(MissionObjectLocator loc in locAll)
            {
                // Tags every locator in the spawned object, inactive ones included, with the
                // current area, so the event belongs to the area where it happened.
                loc.SetCurrentAreaData(Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData());
            }
        }
    } 

    private MissionData m_currentMission;
    private bool m_hasChampionSpawned;

    private CampaignMissionData m_campaignData;
    private GameDifficultySettings.DifficultySetting m_currentDifficultySetting;

    private PhasmidChampionData m_selectedChampion;

    private bool m_hasChampionBeenAnnounced;

    private bool m_championChanceCalculated;
    private float m_championSpawnChance;

    private int m_currentSeed;

    /// <summary>
    /// Starts at 0 for each manager instance, so repeat blocking lasts only for this mission.
    /// </summary>
    private int m_repeatMaskRandomEvents;
    private void Awake()
    {
        CurrentGameState.CurrentMissionInfo cmi = Singleton<CurrentGameState>.Instance.GetCurrentMissionData();
        // Runs in Awake so the areas are loaded and the start area is entered before other
        // scripts' Start methods run.
        SetMission(cmi.m_campaignMissionData, cmi.m_missionData, cmi.m_seed);
    }

    private void OnDestroy()
    {
    }

    private void OnDisable()
    {
        WingroveAudio.WingroveRoot.Instance.PostEvent("SCENE_EXIT");
    }

    public GameDifficultySettings.DifficultySetting GetCurrentDifficultySetting()
    {
        // Computed once from the campaign's history offset and cached for the rest of the mission.
        if (m_currentDifficultySetting == null)
        {
            int historyOffset = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetHistoryOffset();

            m_currentDifficultySetting = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetDifficultySettings().GetCurrentDifficultySetting(historyOffset);
        }

        return m_currentDifficultySetting;
    }

    public bool IsAreaReachableForward(AreaData ad)
    {
        return m_currentMission.AreaExistsInMission(ad);
    }

    /// <summary>
    /// Reachability has the same meaning as in IsAreaReachableForward. isCloserToObjective is true
    /// when any in-progress objective with an associated area is fewer jumps from ad than from the
    /// current area. For example, 2 jumps from ad against 3 from here gives true.
    /// </summary>
    public bool IsAreaReachable(AreaData ad, out bool isCloserToObjective)
    {
        bool isReachable = m_currentMission.AreaExistsInMission(ad);

        bool closer = false;

        if(isReachable)
        {
            AreaData currentArea = Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
            List<MissionObjective> allObjectives = Singleton<ObjectiveManager>.Instance.GetAllObjectives();

            foreach(MissionObjective obj in allObjectives)
            {
                if(obj.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.InProgress)
                {
                    AreaData objAssocArea = obj.GetAssociatedArea();
    
                    if(objAssocArea != null)
                    {
                        int travelCostFrom = Singleton<AreaManager>.Instance.GetJumpDistance(ad, objAssocArea);
                        int travelCostCurrent = Singleton<AreaManager>.Instance.GetJumpDistance(currentArea, objAssocArea);

                        // A cost of -1 from the candidate area is excluded, because it would
                        // otherwise compare lower than any real cost.
                        if(travelCostFrom < travelCostCurrent && travelCostFrom != -1)
                        {
                            closer = true;
                            break;
                        }
                    }
                }
            }
        }

        isCloserToObjective = closer;

        return isReachable;
    }

    public CampaignMissionData GetCampaignData()
    {
        return m_campaignData;
    }

    public int GetCurrentSeed()
    {
        return m_currentSeed;
    }

    /// <summary>
    /// Order matters: the fields are set before areas load, areas load before objects spawn, and
    /// the jump to the start area comes last. With a mission prefab, LoadAreas gets the prefab
    /// asset's own MissionPrefab, and then an instance is created, set up and registered. Without a
    /// prefab, the areas load with null and the mission's start spawns run instead.
    /// </summary>
    private void SetMission(CampaignMissionData cm, MissionData md, int seed)
    {
        m_campaignData = cm;
        m_currentMission = md;
        m_currentSeed = seed;

        GameObject missionObjectsPrefab = md.GetMissionObjectsPrefab();

        List<AreaData> areas = m_currentMission.GetAreas();

        if (missionObjectsPrefab != null)
        {
            Singleton<AreaManager>.Instance.LoadAreas(areas, md.GetMissionObjectsPrefab().GetComponent<MissionPrefab>());

            GameObject spawnPrefab = Instantiate(missionObjectsPrefab);

            MissionPrefab prefabBase = spawnPrefab.GetComponent<MissionPrefab>();

            prefabBase.SetUpForMission();

            Singleton<AreaManager>.Instance.RegisterMissionPrefab(prefabBase);
        }
        else
        {
            Singleton<AreaManager>.Instance.LoadAreas(areas, null);
            md.DoMissionStartSpawns();
        }

        //spawn in all objects for current mission
        foreach (MissionData.MissionArea area in m_currentMission.GetMissionAreas())
        {
            // Spawns objects in every mission area, not only the start area.
            Singleton<AreaManager>.Instance.GetAreaInformation(area.m_area).SpawnObjects();               
        }

        Singleton<AreaManager>.Instance.JumpToArea(m_currentMission.GetStartArea());
    }

    public float GetChampionSpawnChance()
    {
        if (!m_championChanceCalculated)
        {
            m_championChanceCalculated = true;

            // Drawn once per manager, uniformly in 0..1, so every caller in this mission sees the
            // same value.
            m_championSpawnChance = UnityEngine.Random.Range(0.0f, 1.0f);
        }

        return m_championSpawnChance;
    }
    
    public bool HasChampionBeenAnnounced()
    {
        return m_hasChampionBeenAnnounced;
    }

    public void SetChampionHasBeenAnnounced()
    {
        m_hasChampionBeenAnnounced = true;
    }

    public PhasmidChampionData GetSelectedChampionForMission()
    {
        return m_selectedChampion;
    }

    public void SetSelectedChampion(PhasmidChampionData pcd)
    {
        m_selectedChampion = pcd;
    }

    public bool HasChampionSpawned()
    {
        return m_hasChampionSpawned;
    }

    public void SetChampionHasSpawned()
    {
        m_hasChampionSpawned = true;
    }

    public MissionData GetCurrentMission()
    {
        return m_currentMission;
    }
}
