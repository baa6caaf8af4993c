/*
 * Template variant that builds a mission to recover a crew member picked from the campaign save's
 * rescuable list. CanGenerate offers it only while that list has entries and the rescued list
 * holds fewer than five. Generate draws the crew member first and then the target and prefabs as
 * the base template does. It switches off tractor beam events and stores the crew member on the
 * mission for the hologram title and portrait. It then adds four dynamic strings in order: target
 * name, the title of the crew member's primary role, first name and second name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Missions/Dynamic Mission Template (Rescue)")]
public class MissionDataTemplateRescue : MissionDataTemplate
{
    public override bool CanGenerate()
    {
        // Reads the same save data Generate uses, so a true result means Generate indexes a
        // non-empty list and avoids a zero modulo.
        SaveData sd = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        int rescueable = sd.GetRescuableList().Count;
        int rescued = sd.GetRescuedList().Count;

        if (rescueable > 0 && rescued < 5)
            return true;
        return false;
    }

    public override MissionDataDynamic Generate(int seed)
    {
        SaveData sd = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        List<CrewMemberData> cmds = sd.GetRescuableList();

        System.Random random = new System.Random(seed);
        // First draw from the generator, so target and prefab picks differ from the base template
        // for the same seed.
        CrewMemberData cmd = cmds[random.Next() % cmds.Count];
        MissionDataDynamic m = ScriptableObject.CreateInstance<MissionDataDynamic>();
        // Unlike the other templates, rescue missions turn tractor beam events off.
        m.SetAllowTractorBeamEvents(false);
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


        // Makes the hologram title the crew member's full name and the portrait their portrait
        // texture, which SetHologramPreviewPortraitInUse switches on and off.
        m.SetCrewMemberRescue(cmd);
        m.SetSpawnSetups(spawns, m_objectivePrefab, m_balancePrefab, target, m_startArea);
        m.AddDynamicString(target.GetFullNameFormattedInline());

        // The role title is looked up in the crew role catalogue by the primary role's type and
        // then localised; it becomes argument 1, with first and second name as arguments 2 and 3.
        m.AddDynamicString(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRolePrimary().GetRoleType()).GetNamedTextTitle()).GetProcessed());
        m.AddDynamicString(cmd.GetFirstName());
        m.AddDynamicString(cmd.GetSecondName());
        return m;
    }
}
