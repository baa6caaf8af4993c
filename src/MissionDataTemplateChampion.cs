/*
 * Template variant that builds a mission against an enemy champion chosen from the campaign's
 * discovered potential champions. CanGenerate reports whether that list has entries, and Generate
 * relies on this to pick one by seeded modulo. Area selection and spawn assignment follow the base
 * template. The champion is drawn from the generator first, so a seed gives a different target and
 * different prefabs than the base Generate would. The champion is stored on the mission, which
 * makes it the hologram preview source and blocks completion audio, and its localised name is
 * added after the target name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Missions/Dynamic Mission Template (Champion)")]
public class MissionDataTemplateChampion : MissionDataTemplate
{
    public override bool CanGenerate()
    {
        // An empty list would make Generate divide by zero at the champion pick.
        if (JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetCampaignData().GetPotentialChampionsDiscoveredOnly().Count > 0)
            return true;
        return false;
    }

    public override MissionDataDynamic Generate(int seed)
    {
        List<PhasmidChampionData> pcs = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetCampaignData().GetPotentialChampionsDiscoveredOnly();

        System.Random random = new System.Random(seed);
        // First draw from the generator; the target and prefab draws come after it.
        PhasmidChampionData pc = pcs[random.Next() % pcs.Count];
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
        foreach (AreaData area in validAreas)
        {
            MissionData.MissionArea ma = new MissionData.MissionArea();
            ma.m_area = area;
            areas.Add(ma);
        }

        m.SetValidAreas(areas);

        List<MissionDataDynamic.MissionDataDynamicAreaSpawn> spawns = new List<MissionDataDynamic.MissionDataDynamicAreaSpawn>();
        foreach (AreaData area in validAreas)
        {
            if (area != m_startArea)
            {
                MissionDataDynamic.MissionDataDynamicAreaSpawn s = new MissionDataDynamic.MissionDataDynamicAreaSpawn();
                s.m_forArea = area;
                if (area == target)
                {
                    s.m_prefab = m_targetAreaPrefabsRandom[random.Next() % m_targetAreaPrefabsRandom.Length];
                }
                else
                {
                    s.m_prefab = m_generalAreaPrefabsRandom[random.Next() % m_generalAreaPrefabsRandom.Length];
                }
                spawns.Add(s);
            }
        }

        // Makes BlockCompletionAudio return true and makes the champion supply the hologram
        // object, title and portrait.
        m.SetPhasmidChampion(pc);
        m.SetSpawnSetups(spawns, m_objectivePrefab, m_balancePrefab, target, m_startArea);
        m.AddDynamicString(target.GetFullNameFormattedInline());

        // The dynamic strings end as target name then champion name, so briefing texts get the
        // champion name as argument 1.
        LanguageCatalogue lc = JalreFen.Singleton<LanguageCatalogue>.Instance;
        ProcessedLanguageData.ProcessedString enemyChampionName = lc.GetNamedText(pc.GetName()).GetProcessed();
        m.AddDynamicString(enemyChampionName);

        return m;
    }
}
