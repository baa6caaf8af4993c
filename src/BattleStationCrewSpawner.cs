/*
 * Keeps one avatar in the scene for each saved crew member and moves the avatars between node
 * sets. Each link ties a member to its avatar and to that member's position in the saved crew
 * list, which WalkSingle uses to choose a node. ReSpawn compares the saved crew with the existing
 * links: it destroys avatars for removed members, spawns new ones, warps every avatar onto start
 * nodes in link order and queues battle-station idle behaviour. The other methods look up a
 * member's link and queue walk, face or warp steps on its avatar.
 */
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class BattleStationCrewSpawner : Singleton<BattleStationCrewSpawner>
{
    public class BattleStationCrewLink
    {
        public CrewMemberData m_forCrewMember;
        public CharacterAvatar m_spawnedAvatar;
        /// <summary>
        /// Position of m_forCrewMember in the saved crew list, recomputed after each spawn and
        /// respawn. It is -1 if the member is not in that list.
        /// </summary>
        public int m_index;
    }

    [SerializeField] GameObject m_prefabToSpawn = null;
    [SerializeField] Transform[] m_startingNodes = null;
    [SerializeField] NavMeshArea m_navMeshArea = null;
    [SerializeField] BattleStationCrewIdleNavigation m_idleNavigation = null;
    [SerializeField] Camera m_mainCamera = null;

    List<BattleStationCrewLink> m_allSpawnedCrew = new List<BattleStationCrewLink>();

    void Start()
    {
        ReSpawn(m_startingNodes);
    }

    public void Refresh()
    {
        ReSpawn(m_startingNodes);
    }

    public void ClearAll()
    {
        // Works on a copy, because removing from m_allSpawnedCrew while enumerating it would
        // throw.
        List<BattleStationCrewLink> linksToDestroy = new List<BattleStationCrewLink>();
        linksToDestroy.AddRange(m_allSpawnedCrew);
        foreach(BattleStationCrewLink eachCrew in linksToDestroy)
        {
            Destroy(eachCrew.m_spawnedAvatar.gameObject);
            m_allSpawnedCrew.Remove(eachCrew);
        }
    }

    public void SpawnSingle(CrewMemberData cmd)
    {
        CharacterAvatar spawned = Instantiate(m_prefabToSpawn, transform).GetComponent<CharacterAvatar>();

        // Setup the new avatar
        spawned.SetUpFromMemberData(cmd);
        spawned.GetMovementController().SetNavMeshArea(m_navMeshArea);

        BattleStationCrewLink newLink = new BattleStationCrewLink();

        newLink.m_forCrewMember = cmd;
        newLink.m_spawnedAvatar = spawned;

        m_allSpawnedCrew.Add(newLink);

        // Link order follows SaveData.SortCrewFunction, and WarpToNodes and WarpAndWalk hand out
        // nodes in this order.
        m_allSpawnedCrew.Sort((cl1, cl2) =>
        {
            return SaveData.SortCrewFunction(cl1.m_forCrewMember, cl2.m_forCrewMember);
        });

        List<CrewMemberData> allCrew = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew();

        foreach (BattleStationCrewLink each in m_allSpawnedCrew)
        {
            each.m_index = allCrew.IndexOf(each.m_forCrewMember);
        }
    }

    public void ReSpawn(Transform[] startNodes)
    {
        // Create any more avatars if we have added to the crew
        List<CrewMemberData> allCrew = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew();

        // crewToSpawn starts as the whole saved crew and loses each member that already has a
        // link. Example: saved A, B, C with links for A and D, so D's avatar is destroyed and C is
        // spawned.
        List<CrewMemberData> crewToSpawn = new List<CrewMemberData>();
        crewToSpawn.AddRange(allCrew);

        // Removal waits for the next loop so m_allSpawnedCrew is not changed while it is being
        // iterated.
        List<BattleStationCrewLink> toRemove = new List<BattleStationCrewLink>();
        foreach (BattleStationCrewLink each in m_allSpawnedCrew)
        {
            if (crewToSpawn.Contains(each.m_forCrewMember))
            {
                crewToSpawn.Remove(each.m_forCrewMember);
            }

            if (!allCrew.Contains(each.m_forCrewMember))
            {
                toRemove.Add(each);
            }
        }

        foreach (BattleStationCrewLink each in toRemove)
        {
            Destroy(each.m_spawnedAvatar.gameObject);
            m_allSpawnedCrew.Remove(each);
        }

        foreach (CrewMemberData each in crewToSpawn)
        {
            SpawnSingle(each);
        }

        // SpawnSingle already sets the indexes, but this pass also covers runs where nothing was
        // spawned and only removals shifted positions.
        foreach (BattleStationCrewLink each in m_allSpawnedCrew)
        {
            each.m_index = allCrew.IndexOf(each.m_forCrewMember);
        }

        // startNodes needs at least one node per link, because nodes are taken by position in the
        // link list.
        WarpToNodes(startNodes);
        DoIdleNavigation();
    }

    public BattleStationCrewLink GetCrewLinkFor(CrewMemberData cmd)
    {
        foreach(BattleStationCrewLink each in m_allSpawnedCrew)
        {
            if(each.m_forCrewMember == cmd)
            {
                return each;
            }
        }

        return null;
    }

    public void DoIdleNavigation()
    {
        foreach (BattleStationCrewLink each in m_allSpawnedCrew)
        {
            // Each avatar gets a new battle-station idle instruction, queued with the flag set to
            // true.
            if(each != null)
            {
                each.m_spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoBattleStationIdle(each.m_spawnedAvatar,
                                                                                                                    m_idleNavigation,
                                                                                                                    m_navMeshArea), true);
            }
        }
    }

    public List<BattleStationCrewLink> GetAllCrew()
    {
        return m_allSpawnedCrew;
    }

    /// <summary>
    /// Warps avatars to nodes in link order: the first link goes to nodes[0], the next to nodes[1],
    /// and so on.
    /// </summary>
    public void WarpToNodes(Transform[] nodes)
    {
        int index = 0;
        foreach (BattleStationCrewLink each in m_allSpawnedCrew)
        {
            each.m_spawnedAvatar.GetMovementController().WarpToPosition(nodes[index].position, nodes[index].rotation);

            index++;
        }
    }

    /// <summary>
    /// Picks the node by the member's saved-crew index, not by its place in the link list. Nothing
    /// happens if the member has no link.
    /// </summary>
    public void WalkSingle(CrewMemberData cmd, Transform[] nodes)
    {
        BattleStationCrewLink link = JalreFen.Singleton<BattleStationCrewSpawner>.Instance.GetCrewLinkFor(cmd);

        if (link != null)
        {
            Transform location = nodes[link.m_index];

            WalkSingle(cmd, location);
        }
    }

    public void WalkSingle(CrewMemberData cmd, Transform node)
    {
        BattleStationCrewLink link = JalreFen.Singleton<BattleStationCrewSpawner>.Instance.GetCrewLinkFor(cmd);

        if (link != null)
        {
            // The walk is queued with the flag true, and the facing step aimed at the same node is
            // queued with false.
            link.m_spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionWalkToLocation(link.m_spawnedAvatar, node.position, m_navMeshArea, true), true);
            link.m_spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionFaceDirection(link.m_spawnedAvatar, node, true, node.position, 5f, 2.5f), false);
        }
    }

    public void WarpSingle(CrewMemberData cmd, Transform node)
    {
        BattleStationCrewLink link = JalreFen.Singleton<BattleStationCrewSpawner>.Instance.GetCrewLinkFor(cmd);

        if (link != null)
        {
            link.m_spawnedAvatar.GetMovementController().WarpToPosition(node.position, node.rotation);
        }
    }

    /// <summary>
    /// Pairs the i-th link with startNodes[i] and endNodes[i], so both arrays need an entry per
    /// link. The main camera is handed to each optional-warp walk.
    /// </summary>
    public void WarpAndWalk(Transform[] startNodes, Transform[] endNodes)
    {
        int index = 0;
        foreach (BattleStationCrewLink each in m_allSpawnedCrew)
        {
            each.m_spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionWalkToLocationOptionalWarp(each.m_spawnedAvatar, endNodes[index].position, m_navMeshArea, startNodes[index], m_mainCamera), true);
            each.m_spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionFaceDirection(each.m_spawnedAvatar, endNodes[index], true, endNodes[index].position, 5f, 2.5f), false);

            index++;
        }
    }
}
