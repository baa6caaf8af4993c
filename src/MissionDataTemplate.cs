/*
 * Designer-made asset that turns a seed into a MissionDataDynamic. It picks a target area and
 * walks the area graph from the start area. It then counts jumps between every pair of reachable
 * areas and keeps only the areas on shortest routes from start to target. Each kept area except
 * the start gets a random prefab. The text getters choose localised briefing, title and reward
 * strings with a seed and fill them with the mission's dynamic strings. Subclasses override
 * CanGenerate and Generate and reuse FillJumpDistances and AddCloserChildren. A given seed and
 * area graph always give the same mission, since every pick comes from one seeded System.Random in
 * a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Missions/Dynamic Mission Template")]
public class MissionDataTemplate : ScriptableObject
{
    /// <summary>
    /// Indexed with random.Next() % Length; Next() is never negative so the index is in range, but
    /// an empty array throws DivideByZeroException.
    /// </summary>
    [SerializeField] protected AreaData[] m_potentialTargetAreas = null;
    [SerializeField] protected AreaData m_startArea = null;
    [SerializeField] protected GameObject[] m_generalAreaPrefabsRandom = null;
    [SerializeField] protected GameObject[] m_targetAreaPrefabsRandom = null;
    [SerializeField] protected GameObject m_objectivePrefab = null;
    [SerializeField] protected GameObject m_balancePrefab = null;

    [SerializeField][NamedText] protected string[] m_missionBriefingNamedText = null;
    [SerializeField][NamedText] protected string[] m_missionBriefingTitleText = null;
    [SerializeField][NamedText] protected string m_missionDebriefingObjectiveText;
    [SerializeField][NamedText] protected string[] m_missionAdditionalRewardInfo;

    [SerializeField] private GameObject m_hologramPreviewObject;
    [SerializeField] private bool m_useHologramPreviewNamedText;
    [SerializeField] private bool m_combineHologramPreviewNamedText;
    [SerializeField][NamedText] private string m_hologramPreviewNamedText;
    [SerializeField] private Texture2D m_hologramPortrait;

    [Serializable]
    public class BlockedArea
    {
        [SerializeField]
        public AreaData m_target;
        [SerializeField]
        public List<AreaData> m_blockedAreas;
    }
    
    /// <summary>
    /// Per-target exclusions: AddCloserChildren uses the entry whose m_target is the mission
    /// target, and never enters its blocked areas on the way there.
    /// </summary>
    [SerializeField] private List<BlockedArea> m_blockedAreas;

    public virtual bool CanGenerate()
    {
        return true;
    }

    public AreaData[] GetPotentialTargetAreas()
    {
        return m_potentialTargetAreas;
    }

    public MissionDataDynamic EditorGenerate(AreaData target)
    {
        // Builds the same area selection as Generate for a target chosen by the caller, with no
        // randomness, and sets no spawn setups, prefabs or dynamic strings.
        MissionDataDynamic m = ScriptableObject.CreateInstance<MissionDataDynamic>();
        m.SetAllowTractorBeamEvents(true);
        m.SetStartArea(m_startArea);
        m.SetTargetArea(target);

        List<AreaData> globalAreas = new List<AreaData>();
        List<AreaData> exploredGlobalAreas = new List<AreaData>();

        // Breadth-first walk: toExploreGlobal is a queue, and an area joins it only if not already
        // explored or queued, so each reachable area is processed once even when paths form
        // cycles.
        List<AreaData> toExploreGlobal = new List<AreaData>();
        toExploreGlobal.Add(m_startArea);
        globalAreas.Add(m_startArea);
        while(toExploreGlobal.Count > 0)
        {
            AreaData cur = toExploreGlobal[0];
            foreach(AreaData p in cur.GetPaths())
            {
                if(!exploredGlobalAreas.Contains(p) && !toExploreGlobal.Contains(p))
                {
                    toExploreGlobal.Add(p);
                }
                if(!globalAreas.Contains(p))
                {
                    globalAreas.Add(p);
                }
            }
            exploredGlobalAreas.Add(cur);
            toExploreGlobal.RemoveAt(0);
        }

        // jumpDistances[a][b] is the fewest jumps from a to b, keyed by cached object id; a pair
        // with no route has no entry.
        Dictionary<int, Dictionary<int, int>> jumpDistances = new Dictionary<int, Dictionary<int, int>>();
        foreach (AreaData currentNode in globalAreas)
        {
            jumpDistances[currentNode.GetCachedObjectId()] = new Dictionary<int, int>();
            List<int> alreadyCounted = new List<int>();
            FillJumpDistances(jumpDistances[currentNode.GetCachedObjectId()], currentNode, alreadyCounted, 0);
        }

        // Start and target are listed first, so AddCloserChildren never recurses into them.
        List<AreaData> validAreas = new List<AreaData>();
        validAreas.Add(m_startArea);
        validAreas.Add(target);
        AddCloserChildren(m_startArea, target, validAreas, jumpDistances);

        List<MissionData.MissionArea> areas = new List<MissionData.MissionArea>();
        foreach (AreaData area in validAreas)
        {
            MissionData.MissionArea ma = new MissionData.MissionArea();
            ma.m_area = area;
            areas.Add(ma);
        }

        m.SetValidAreas(areas);

        return m;
    }

    public virtual MissionDataDynamic Generate(int seed)
    {
        // All picks below draw from this one generator in a fixed order: first the target, then
        // one prefab per non-start area in validAreas order. Reordering the draws changes what a
        // seed produces.
        System.Random random = new System.Random(seed);

        MissionDataDynamic m = ScriptableObject.CreateInstance<MissionDataDynamic>();
        m.SetAllowTractorBeamEvents(true);
        m.SetStartArea(m_startArea);
        AreaData target = m_potentialTargetAreas[random.Next() % m_potentialTargetAreas.Length];
        m.SetTargetArea(target);

        List<AreaData> globalAreas = new List<AreaData>();
        List<AreaData> exploredGlobalAreas = new List<AreaData>();

        List<AreaData> toExploreGlobal = new List<AreaData>();
        toExploreGlobal.Add(m_startArea);
        globalAreas.Add(m_startArea);
        while (toExploreGlobal.Count > 0)
        {
            AreaData cur = toExploreGlobal[0];
            foreach (AreaData p in cur.GetPaths())
            {
                if (!exploredGlobalAreas.Contains(p) && !toExploreGlobal.Contains(p))
                {
                    toExploreGlobal.Add(p);
                }
                if (!globalAreas.Contains(p))
                {
                    globalAreas.Add(p);
                }
            }
            exploredGlobalAreas.Add(cur);
            toExploreGlobal.RemoveAt(0);
        }

        Dictionary<int, Dictionary<int, int>> jumpDistances = new Dictionary<int, Dictionary<int, int>>();
        foreach (AreaData currentNode in globalAreas)
        {
            jumpDistances[currentNode.GetCachedObjectId()] = new Dictionary<int, int>();
            List<int> alreadyCounted = new List<int>();
            FillJumpDistances(jumpDistances[currentNode.GetCachedObjectId()], currentNode, alreadyCounted, 0);
        }

        List<AreaData> validAreas = new List<AreaData>();
        validAreas.Add(m_startArea);
        validAreas.Add(target);
        AddCloserChildren(m_startArea, target, validAreas, jumpDistances);
        
        List<MissionData.MissionArea> areas = new List<MissionData.MissionArea>();
        foreach(AreaData area in validAreas)
        {
            MissionData.MissionArea ma = new MissionData.MissionArea();
            ma.m_area = area;
            areas.Add(ma);
        }

        m.SetValidAreas(areas);

        List<MissionDataDynamic.MissionDataDynamicAreaSpawn> spawns = new List<MissionDataDynamic.MissionDataDynamicAreaSpawn>();
        // The start area gets no spawn, the target gets a target prefab and every other kept area
        // a general one; for validAreas S, T, A, T draws from the target array and A from the
        // general array.
        foreach (AreaData area in validAreas)
        {
            if(area != m_startArea)
            {
                MissionDataDynamic.MissionDataDynamicAreaSpawn s = new MissionDataDynamic.MissionDataDynamicAreaSpawn();
                s.m_forArea = area;
                if (area == target)
                {
                    s.m_prefab = m_targetAreaPrefabsRandom[random.Next() % m_targetAreaPrefabsRandom.Length];
                } else
                {
                    s.m_prefab = m_generalAreaPrefabsRandom[random.Next() % m_generalAreaPrefabsRandom.Length];
                }
                spawns.Add(s);
            }
        }

        m.SetSpawnSetups(spawns, m_objectivePrefab, m_balancePrefab, target, m_startArea);
        // Becomes argument 0 of every briefing text; subclasses append further strings after it.
        m.AddDynamicString(target.GetFullNameFormattedInline());

        return m;
    }

    public ProcessedLanguageData.ProcessedString GetBriefingText(int seed, MissionDataDynamic md)
    {
        // A fresh generator with the same seed, so for one seed the first Next() value here equals
        // the one in GetTitleText and GetAdditionalRewardInfo, and arrays of equal length pick the
        // same index.
        System.Random random = new System.Random(seed);
        string s = m_missionBriefingNamedText[random.Next() % m_missionBriefingNamedText.Length];
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(s).GetProcessed(md.GetDynamicStrings().ToArray());
    }

    public ProcessedLanguageData.ProcessedString GetDebriefingObjectiveText(MissionDataDynamic md)
    {
        string s = m_missionDebriefingObjectiveText;
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(s).GetProcessed(md.GetDynamicStrings().ToArray());
    }

    public ProcessedLanguageData.ProcessedString GetAdditionalRewardInfo(int seed, MissionDataDynamic md)
    {
        // With no reward info configured the result is ProcessedString.Empty instead of an
        // exception.
        if (m_missionAdditionalRewardInfo != null && m_missionAdditionalRewardInfo.Length > 0)
        {
            System.Random random = new System.Random(seed);
            string s = m_missionAdditionalRewardInfo[random.Next() % m_missionAdditionalRewardInfo.Length];
            return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(s).GetProcessed(md.GetDynamicStrings().ToArray());
        }
        return ProcessedLanguageData.ProcessedString.Empty;
    }

    public ProcessedLanguageData.ProcessedString GetTitleText(int seed, MissionDataDynamic md)
    {
        System.Random random = new System.Random(seed);
        string s = m_missionBriefingTitleText[random.Next() % m_missionBriefingTitleText.Length];
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(s).GetProcessed(md.GetDynamicStrings().ToArray());
    }

    public GameObject GetHologramPreviewObject(int seed, MissionDataDynamic md)
    {
        // A preview object set on the template overrides the mission's champion hologram.
        if (m_hologramPreviewObject != null)
            return m_hologramPreviewObject;
        return md.GetHologramPreviewObject();
    }
    public Texture GetHologramPreviewPortrait(int seed, MissionDataDynamic md)
    {
        return md.GetHologramPreviewPortrait();
    }

    public void SetHologramPreviewPortraitInUse(int seed, MissionDataDynamic md, bool inUse)
    {
        md.SetHologramPreviewPortraitInUse(inUse);
    }

    public ProcessedLanguageData.ProcessedString GetHologramPreviewObjectTitle(int seed, MissionDataDynamic md)
    {
        // With named text on, combining passes the mission's preview text as the named text's
        // argument, otherwise the named text stands alone. With it off, the result is null when
        // the mission has neither champion nor crew member.
        if (m_useHologramPreviewNamedText)
        {
            if (m_combineHologramPreviewNamedText)
                return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_hologramPreviewNamedText).GetProcessed(md.GetHologramPreviewObjectText());
            else
                return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_hologramPreviewNamedText).GetProcessed();
        }
        return md.GetHologramPreviewObjectText();
    }

    /// <summary>
    /// Depth-first walk over simple paths from the root. alreadyExplored holds only the current
    /// path, because each node is removed on the way back, so a node can be reached again by
    /// another route and keeps the smallest val seen. Example with paths A-B, B-C, A-C from A: A
    /// gets 0, B gets 1, C first gets 2 via B and then 1 via the direct path. The work grows with
    /// the number of simple paths.
    /// </summary>
    protected void FillJumpDistances(Dictionary<int, int> toFill, AreaData currentNode, List<int> alreadyExplored, int val)
    {
        int oldVal = 0;
        if (toFill.TryGetValue(currentNode.GetCachedObjectId(), out oldVal))
        {
            if (val <= oldVal)
            {
                toFill[currentNode.GetCachedObjectId()] = val;
            }
        }
        else
        {
            toFill[currentNode.GetCachedObjectId()] = val;
        }

        alreadyExplored.Add(currentNode.GetCachedObjectId());

        foreach (AreaData ad in currentNode.GetPaths())
        {
            if (!alreadyExplored.Contains(ad.GetCachedObjectId()))
            {
                FillJumpDistances(toFill, ad, alreadyExplored, val + 1);
            }
        }

        // Removing the node lets sibling branches pass through it on other routes.
        alreadyExplored.Remove(currentNode.GetCachedObjectId());
    }

    /// <summary>
    /// Adds every area on a shortest route from start to end. A child is one jump from start, so
    /// its distance is at least start's minus one, and the strict &lt; keeps only children exactly
    /// one jump closer. Example: S reaches T through A or B in two jumps and through C, D in three.
    /// A and B have distance 1 against S's 2 and are added; C has 2 and is skipped.
    /// </summary>
    protected void AddCloserChildren(AreaData start, AreaData end, List<AreaData> list, Dictionary<int, Dictionary<int, int>> jumpDistances)
    {
        List<AreaData> blockedAreas = null;
        foreach (BlockedArea blockedArea in m_blockedAreas)
        {
            // There is no break, so if several entries match, the last one wins.
            if (blockedArea.m_target == end)
            {
                blockedAreas = blockedArea.m_blockedAreas;
            }
        }
        foreach (AreaData child in start.GetPaths())
        {
            // A blocked area is neither added nor passed through, so areas reachable only via it
            // drop out; end itself was already added by the caller.
            if (blockedAreas == null || (!blockedAreas.Contains(child)))
            {
                // The Contains check runs first and skips the lookup for listed areas; for an
                // unlisted child, both child and start need an entry towards end, or the indexer
                // throws KeyNotFoundException.
                if (!list.Contains(child) && jumpDistances[child.GetCachedObjectId()][end.GetCachedObjectId()] < jumpDistances[start.GetCachedObjectId()][end.GetCachedObjectId()])
                {
                    list.Add(child);
                    AddCloserChildren(child, end, list, jumpDistances);
                }
            }
        }
    }
}
