/*
 * Holds one generated mission: spawn prefabs per area, objective and balance prefabs, an optional
 * enemy champion or missing crew member, and the ordered strings that are filled into briefing
 * text. The templates fill it through the setters. DoMissionStartSpawns then builds a scene object
 * with a MissionPrefab component and places every spawn prefab under its area's hierarchy. It adds
 * the objective and balance prefabs and hands this instance to the objective and passthrough
 * components found below that object. When both a champion and a crew member are set, the hologram
 * preview getters use the champion.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class MissionDataDynamic : MissionData
{
    /// <summary>
    /// Filled by SetSpawnSetups, which stores the caller's list itself rather than a copy; the
    /// templates' Generate methods never give the start area an entry.
    /// </summary>
    [SerializeField] private List<MissionDataDynamicAreaSpawn> m_spawnSetUps = new List<MissionDataDynamicAreaSpawn>();
    [SerializeField] private GameObject m_objectivePrefab;
    [SerializeField] private GameObject m_balancePrefab;

    private PhasmidChampionData m_enemyChampion;
    private CrewMemberData m_missingCrewMember;
    
    /// <summary>
    /// Arguments for the template's briefing, title, reward and debriefing text; the order in which
    /// strings are added is their position in the array passed to GetProcessed.
    /// </summary>
    private List<ProcessedLanguageData.ProcessedString> m_dynamicBriefingText = new List<ProcessedLanguageData.ProcessedString>();

    public void SetPhasmidChampion(PhasmidChampionData champion)
    {
        m_enemyChampion = champion;
    }

    public void SetCrewMemberRescue(CrewMemberData cmd)
    {
        m_missingCrewMember = cmd;
    }
    
    public CrewMemberData GetRescueCrewMember()
    {
        return m_missingCrewMember;
    }

    public PhasmidChampionData GetPhasmidChampion()
    {
        return m_enemyChampion;
    }

    public void AddDynamicString(ProcessedLanguageData.ProcessedString str)
    {
        m_dynamicBriefingText.Add(str);
    }

    public List<ProcessedLanguageData.ProcessedString> GetDynamicStrings()
    {
        // Returns the live list, so anything a caller adds to it also appears in later text.
        return m_dynamicBriefingText;
    }

    public GameObject GetHologramPreviewObject()
    {
        if (m_enemyChampion != null)
            return m_enemyChampion.GetHologramPrefab();
        return null;
    }

    public ProcessedLanguageData.ProcessedString GetHologramPreviewObjectText()
    {
        // A champion takes precedence over a crew member; with neither set the result is null.
        if (m_enemyChampion != null)
        {
            return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_enemyChampion.GetName()).GetProcessed();
        }
        else if (m_missingCrewMember != null)
        {
            return m_missingCrewMember.GetFullName();
        }
        return null;
    }
    public Texture GetHologramPreviewPortrait()
    {
        if (m_enemyChampion != null)
        {
            return m_enemyChampion.GetCharacterIcon();
        }
        else if (m_missingCrewMember != null)
        {
            return m_missingCrewMember.GetPortraitPictureTexture().GetTexture();
        }
        return null;
    }

    public void SetHologramPreviewPortraitInUse(bool inUse)
    {
        // Only the crew member portrait texture is switched with Use and StopUse; a champion icon
        // is left untouched.
        if (m_missingCrewMember != null)
        {
            if (inUse)
                m_missingCrewMember.GetPortraitPictureTexture().Use();
            else
                m_missingCrewMember.GetPortraitPictureTexture().StopUse();
        }
    }

    public void SetSpawnSetups(List<MissionDataDynamicAreaSpawn> spawns, GameObject objective, GameObject balance, AreaData targetArea, AreaData startArea)
    {
        // Besides storing spawns and prefabs, this overwrites the inherited start and target
        // areas.
        m_startArea = startArea;
        m_targetArea = targetArea;
        m_spawnSetUps = spawns;
        m_objectivePrefab = objective;
        m_balancePrefab = balance;
    }

    public void SetAllowTractorBeamEvents(bool allow)
    {
        m_allowTractorBeamEvents = allow;
    }

    /// <summary>
    /// One spawn entry: m_prefab is instantiated under m_forArea's hierarchy, and
    /// m_additionalPrefab beside it when not null.
    /// </summary>
    public class MissionDataDynamicAreaSpawn
    {
        public AreaData m_forArea;
        public GameObject m_prefab;
        public GameObject m_additionalPrefab;
    }

    public override bool AllowScanEvents()
    {
        return true;
    }

    public override bool AllowUncategorisedEvents()
    {
        return false;
    }

    public override bool AllowAssistEvents()
    {
        return true;
    }

    public override bool BlockCompletionAudio()
    {
        // A champion mission blocks the completion audio; rescue and plain missions keep it.
        if (m_enemyChampion != null)
            return true;
        return false;
    }

    public override void DoMissionStartSpawns()
    {
        List<AreaData> areaDatas = new List<AreaData>();
        foreach (MissionDataDynamicAreaSpawn spawn in m_spawnSetUps)
        {
            areaDatas.Add(spawn.m_forArea);
        }
        // The start area has no spawn entry, so it is added separately and gets a hierarchy too.
        areaDatas.Add(m_startArea);

        var missionPrefab = new GameObject("DynamicMissionObject");
        MissionPrefab mp = missionPrefab.AddComponent<MissionPrefab>();
        mp.SetUpPrefab(areaDatas, this);

        foreach (MissionDataDynamicAreaSpawn spawn in m_spawnSetUps)
        {
            Transform t = mp.GetAreaHierarchy(spawn.m_forArea, true);
            // Placed at the world origin with no rotation, as a child of its area's transform.
            GameObject.Instantiate(spawn.m_prefab, Vector3.zero, Quaternion.identity, t);
            if (spawn.m_additionalPrefab != null)
            {
                GameObject.Instantiate(spawn.m_additionalPrefab, Vector3.zero, Quaternion.identity, t);
            }
        }
        
        // Runs after all area prefabs exist but before the objective and balance prefabs are
        // added, so it sees only the area content.
        mp.SetUpForMission();

        var obj = GameObject.Instantiate(m_objectivePrefab);
        obj.transform.parent = missionPrefab.transform;

        // Searched after the objective is parented, so objectives in the objective prefab and in
        // the area prefabs are both found, inactive ones included.
        MissionObjectiveDynamic[] objs = mp.GetComponentsInChildren<MissionObjectiveDynamic>(true);
        foreach (var o in objs)
        {
            o.SetUp(this, mp);
        }

        MissionDataDynamicPassthrough[] dataPassthrough = missionPrefab.GetComponentsInChildren<MissionDataDynamicPassthrough>(true);
        foreach (var dp in dataPassthrough)
        {
            dp.SetExtraInfo(this);
        }

        // The balance prefab is added after both searches, so its components get neither SetUp nor
        // SetExtraInfo from here.
        if (m_balancePrefab != null)
        {
            var bal = GameObject.Instantiate(m_balancePrefab);
            bal.transform.parent = missionPrefab.transform;
        }

        JalreFen.Singleton<AreaManager>.Instance.RegisterMissionPrefab(mp);
    }
}
