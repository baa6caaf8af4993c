/*
 * Builds the set of areas for a mission and precomputes routing between them. LoadAreas creates
 * each area from its prefab, or as a placeholder with generated exit waypoints. It enables the
 * waypoints whose targets are in the loaded set and fills per-area tables of minimum jump counts,
 * plus the safest and fastest next hop to every reachable loaded area. JumpToArea then changes
 * which area object is active, first clearing pooled objects from the previous one, and the route
 * getters answer from the tables built at load. Spawning hierarchies are fetched through the
 * mission prefab passed to RegisterMissionPrefab, so it must be registered before they are
 * requested.
 */
using System.Collections.Generic;
using UnityEngine;
using JalreFen;
using System;

public class AreaManager : Singleton<AreaManager>
{
    /// <summary>
    /// Loaded area objects keyed by AreaData.GetID(); filled by LoadAreas and emptied by
    /// TearDownAreas.
    /// </summary>
    private Dictionary<int, AreaInformation> m_loadedAreas = new Dictionary<int, AreaInformation>();
    /// <summary>
    /// For each start area, the fewest jumps to every area reachable through GetPaths, with the
    /// start itself at 0; unlike the route tables, this walk is not limited to the loaded list.
    /// </summary>
    private Dictionary<AreaData, Dictionary<AreaData, int>> m_jumpDistances = new Dictionary<AreaData, Dictionary<AreaData, int>>();
    /// <summary>
    /// [from][to] gives the next area to jump to on the chosen route, not the whole route; pairs
    /// with no route inside the loaded set have no entry. The Length tables hold the jump count of
    /// the same route.
    /// </summary>
    private Dictionary<AreaData, Dictionary<AreaData, AreaData>> m_safestRoute = new Dictionary<AreaData, Dictionary<AreaData, AreaData>>();
    private Dictionary<AreaData, Dictionary<AreaData, AreaData>> m_fastestRoute = new Dictionary<AreaData, Dictionary<AreaData, AreaData>>();
    private Dictionary<AreaData, Dictionary<AreaData, int>> m_safestRouteLength = new Dictionary<AreaData, Dictionary<AreaData, int>>();
    private Dictionary<AreaData, Dictionary<AreaData, int>> m_fastestRouteLength = new Dictionary<AreaData, Dictionary<AreaData, int>>();
    [SerializeField] private Transform m_areasParent = null;
    [SerializeField] private GameObject m_tempWaypointSpawnerPrefab = null;
    [SerializeField] private AreaArriveInfoDisplay m_areaArriveInfoDisplay = null;

    private AreaInformation m_currentAreaInfo = null;
    private MissionPrefab m_missionPrefab = null;
    /// <summary>
    /// Only ever set to true here; nothing in this class clears it.
    /// </summary>
    private bool m_canFreeHyperjump = false;

    public event Action<AreaData> OnEnterArea = null;

    /// <summary>
    /// A list, not a set: each true call adds an entry and each false call removes one, so marking
    /// an area twice and unmarking it once leaves it marked.
    /// </summary>
    private List<AreaData> m_championWillSpawnInAreas = new List<AreaData>();
    /// <summary>
    /// Reset to 0 by JumpToArea and raised only through IncreaseSpawnsSinceAreaStart.
    /// </summary>
    private int m_numSpawnsSinceAreaStart;

    public void SetCanFreeHyperjump() { m_canFreeHyperjump = true; }
    public bool CanFreeHyperjump() { return m_canFreeHyperjump; }

    public void SetPlaceInformation(AreaData ad) 
    { 
        m_areaArriveInfoDisplay.ShowForNewArea(ad); 
    }

    public AreaInformation GetCurrentAreaInformation() { return m_currentAreaInfo; }

    public void SetChampionWillSpawnInArea(AreaData ad, bool willSpawn)
    {
        if (willSpawn) m_championWillSpawnInAreas.Add(ad);
        else m_championWillSpawnInAreas.Remove(ad);
    }
    public bool WillChampionSpawnInArea(AreaData ad)
    {
        return m_championWillSpawnInAreas.Contains(ad);
    }

    /// <summary>
    /// Depth-first enumeration of every simple path from startArea to endArea that uses only areas
    /// in allAreas. visited is the path so far, starting with the origin, and a copy is stored each
    /// time endArea is reached, so every stored route includes both ends. Removing ad after the
    /// recursion lets other branches pass through it. Example: with links A-B, B-C and A-C, the
    /// routes from A to C are [A,B,C] and [A,C].
    /// </summary>
    static private void RecursePaths(List<AreaData> allAreas, AreaData startArea, AreaData endArea, List<List<AreaData>> allPaths, List<AreaData> visited)
    {
        foreach (AreaData ad in startArea.GetPaths())
        {
            if (!allAreas.Contains(ad)) continue;
            if (visited.Contains(ad)) continue;

            visited.Add(ad);
            
            if (ad == endArea)
            {
                List<AreaData> completed = new List<AreaData>();
                completed.AddRange(visited);
                allPaths.Add(completed);
            }
            else
            {
                RecursePaths(allAreas, ad, endArea, allPaths, visited);
            }
            
            visited.Remove(ad);
        }
    }

    /// <summary>
    /// Reads the tables built by LoadAreas; when b had no route from a at load time, the dictionary
    /// lookup throws KeyNotFoundException. The returned area is the first hop, and length counts
    /// jumps.
    /// </summary>
    public AreaData GetFastestRoute(AreaData a, AreaData b, out int length)
    {
        if (a == b) { length = 0; return a;  }

        length = m_fastestRouteLength[a][b];
        return m_fastestRoute[a][b];
    }

    /// <summary>
    /// Same lookup as GetFastestRoute but from the safest-route tables; a equal to b returns a with
    /// length 0.
    /// </summary>
    public AreaData GetSafestRoute(AreaData a, AreaData b, out int length)
    {
        if (a == b) { length = 0; return a; }

        length = m_safestRouteLength[a][b];
        return m_safestRoute[a][b];
    }

    /// <summary>
    /// Picks the first route with the fewest entries and returns the whole list; length is entries
    /// minus one, the number of jumps. Example: [A,B,C] gives length 2. With no routes it returns
    /// null and a length of int.MaxValue - 1.
    /// </summary>
    static public List<AreaData> GetFastestRouteFull(List<List<AreaData>> allRoutes, out int length)
    {
        List<AreaData> bestRoute = null;
        int bestLength = int.MaxValue;

        foreach (List<AreaData> route in allRoutes)
        {
            if (route.Count <  bestLength)
            {
                bestRoute = route;
                bestLength = route.Count;
            }
        }

        length = bestLength-1;
        return bestRoute;
    }

    /// <summary>
    /// Scores each route by summing the difficulty modifier of every area after the first, so the
    /// starting area never counts. The lowest score wins, equal scores go to the shorter route, and
    /// a full tie keeps the earlier one. Example: routes [A,B,C] scoring 4 and [A,D,E,C] scoring 1
    /// pick the second, with length 3. A null missionPrefabReference makes every score 0, which
    /// reduces this to the first shortest route.
    /// </summary>
    static public List<AreaData> GetSafestRouteFull(List<List<AreaData>> allRoutes, out int length, MissionPrefab missionPrefabReference)
    {
        List<AreaData> bestRoute = null;
        int bestLength = int.MaxValue;
        int bestDifficultyScore = int.MaxValue;

        foreach (List<AreaData> route in allRoutes)
        {
            int position = 0;
            int currentDifficultyScore = 0;
            foreach (AreaData ad in route)
            {
                if (position > 0 && missionPrefabReference != null)
                {
                    MissionAreaDifficultyInformation difInfo = missionPrefabReference.GetAreaHierarchy(ad, true).GetComponentInChildren<MissionAreaDifficultyInformation>(true);
                    if (difInfo != null) 
                    { 
                        currentDifficultyScore += difInfo.GetDifficultyModifier(); 
                    }
                }
                position ++;
            }

            if (currentDifficultyScore <= bestDifficultyScore)
            {
                if (currentDifficultyScore < bestDifficultyScore || route.Count < bestLength)
                {
                    bestRoute = route;
                    bestLength = route.Count;
                    bestDifficultyScore = currentDifficultyScore;
                }
            }
        }

        length = bestLength - 1;
        return bestRoute;
    }

    /// <summary>
    /// Same choice as GetFastestRouteFull but returns only route[1], the hop after the start;
    /// callers must pass at least one route between distinct start and end areas so that index
    /// exists.
    /// </summary>
    static private AreaData GetFastestRoute(List<List<AreaData>> allRoutes, out int length)
    {
        List<AreaData> bestRoute = null;
        int bestLength = int.MaxValue;

        foreach (List<AreaData> route in allRoutes)
        {
            if (route.Count < bestLength)
            {
                bestRoute = route;
                bestLength = route.Count;
            }
        }

        length = bestLength - 1;
        return bestRoute[1];
    }

    /// <summary>
    /// Same scoring as GetSafestRouteFull, returning only route[1], the first area to jump to.
    /// </summary>
    static private AreaData GetSafestRoute(List<List<AreaData>> allRoutes, out int length, MissionPrefab missionPrefabReference)
    {
        List<AreaData> bestRoute = null;
        int bestLength = int.MaxValue;
        int bestDifficultyScore = int.MaxValue;

        foreach (List<AreaData> route in allRoutes)
        {
            int position = 0;
            int currentDifficultyScore = 0;
            foreach (AreaData ad in route)
            {
                if (position > 0 && missionPrefabReference != null)
                {
                    MissionAreaDifficultyInformation difInfo = missionPrefabReference.GetAreaHierarchy(ad, true).GetComponentInChildren<MissionAreaDifficultyInformation>(true);
                    if (difInfo != null)
                    {
                        currentDifficultyScore += difInfo.GetDifficultyModifier();
                    }
                }
                position++;
            }

            if (currentDifficultyScore <= bestDifficultyScore)
            {
                if (currentDifficultyScore < bestDifficultyScore || route.Count < bestLength)
                {
                    bestRoute = route;
                    bestLength = route.Count;
                    bestDifficultyScore = currentDifficultyScore;
                }
            }
        }

        length = bestLength - 1;
        return bestRoute[1];
    }

    /// <summary>
    /// Seeds the visited path with startArea so it is never re-entered and appears first in each
    /// returned route; an unreachable endArea yields an empty list.
    /// </summary>
    static public List<List<AreaData>> GetAllRoutesToArea(AreaData startArea, AreaData endArea, List<AreaData> allAreas)
    {
        List<List<AreaData>> allRoutes = new List<List<AreaData>>();
        List<AreaData> visited = new List<AreaData>();
        visited.Add(startArea);
        RecursePaths(allAreas, startArea, endArea, allRoutes, visited);
        return allRoutes;
    }

    /// <summary>
    /// Greedy walk toward endArea using the jump-distance tables. From the current area it takes
    /// the first neighbour, in GetPaths order, whose distance to endArea is no greater than the
    /// current one, then restarts the queue from that neighbour's links; areas already in the path
    /// are skipped. Neighbours without a jump table are ignored unless they are endArea itself. The
    /// result starts with startArea and ends with endArea when it is reached; if no neighbour
    /// qualifies, the queue empties and the partial path is returned.
    /// </summary>
    public List<AreaData> GetPathToArea(AreaData startArea, AreaData endArea)
    {
        int jumpDistance = GetJumpDistance(startArea, endArea);
        List<AreaData> path = new List<AreaData>();
        List<AreaData> explored = new List<AreaData>();
        explored.Add(startArea);
        while (explored.Count > 0)
        {
            AreaData nextCheck = explored[0];
            explored.RemoveAt(0);
            if (path.Contains(nextCheck)) continue;
            if (nextCheck == endArea)
            {
                path.Add(nextCheck);
                break;
            }

            if (m_jumpDistances.ContainsKey(nextCheck))
            {
                int distanceHere = GetJumpDistance(nextCheck, endArea);
                if (distanceHere <= jumpDistance)
                {
                    jumpDistance = distanceHere;
                    path.Add(nextCheck);
                    explored.Clear();
                    explored.AddRange(nextCheck.GetPaths());
                }
            }
        }

        return path;
    }

    /// <summary>
    /// Returns null when no area with that ID is loaded.
    /// </summary>
    public AreaInformation GetAreaInformation(AreaData ad)
    {
        AreaInformation ai = null;
        m_loadedAreas.TryGetValue(ad.GetID(), out ai);
        return ai;
    }

    /// <summary>
    /// Rebuilds the loaded set for the given list, and each area object starts inactive until
    /// JumpToArea activates it. The route and distance tables are not cleared, only overwritten for
    /// each area in the list. Two areas that share an ID make m_loadedAreas.Add throw.
    /// </summary>
    public void LoadAreas(List<AreaData> areas, MissionPrefab missionPrefabReference)
    {
        // Tear down the areas we have at the moment
        TearDownAreas();

        // Go through and spawn our areas
        foreach (AreaData ad in areas)
        {
            GameObject areaRoot;
            AreaInformation ai;

            // If the area has a prefab we can use it
            if (ad.GetAreaPrefab() != null)
            {
                areaRoot = GameObject.Instantiate(ad.GetAreaPrefab());
                areaRoot.transform.parent = m_areasParent;
                areaRoot.transform.position = Vector3.zero;
                areaRoot.transform.rotation = Quaternion.identity;
                areaRoot.SetActive(false);
            }
            // Otherwise we need to create a placeholder with an area info script on something but leave it empty
            // and create waypoints to the initial areas that it points to
            else
            {
                // Placeholder root; it gets its AreaInformation and one generated waypoint per
                // path below.
                areaRoot = new GameObject("TempPrefabStandIn");
                areaRoot.transform.parent = m_areasParent;
                areaRoot.transform.position = Vector3.zero;
                areaRoot.transform.rotation = Quaternion.identity;
                areaRoot.SetActive(false);

                AreaInformation areaInfo = areaRoot.AddComponent<AreaInformation>();
                areaInfo.SetAreaData(ad);

                // Create and register the exit waypoints
                foreach (AreaData connection in ad.GetPaths())
                {
                    GameObject newWaypoint = GameObject.Instantiate(m_tempWaypointSpawnerPrefab);
                    newWaypoint.GetComponent<HyperspaceWaypoint>().SetTargetArea(connection);

                    // Places the waypoint 1000 units from the area origin in the direction of the
                    // connection on the map, with map y turned into world z. Example: an area at
                    // (0,0) and a connection at (3,4) give direction (3,0,4), normalized
                    // (0.6,0,0.8), and local position (600,0,800).
                    Vector3 spawnPos = (connection.GetMapPosition() - ad.GetMapPosition());
                    spawnPos.z = spawnPos.y;
                    spawnPos.y = 0.0f;

                    newWaypoint.transform.parent = areaRoot.transform;
                    newWaypoint.transform.localPosition = spawnPos.normalized * 1000f;

                    areaInfo.EnsureWaypointRegistered(newWaypoint.GetComponent<HyperspaceWaypoint>());
                }
            }

            // Ensure any of the spawning points are referenced properly
            foreach (MissionObjectLocator mol in areaRoot.GetComponentsInChildren<MissionObjectLocator>(true))
            {
                mol.SetCurrentAreaData(ad);
            }

            // Get and display exit points for AI calculation purposes
            ai = areaRoot.GetComponent<AreaInformation>();

            foreach (AreaData connection in ad.GetPaths())
            {
                // Disabled hides the waypoint's enabled hierarchy; SetState leaves a Broken
                // waypoint unchanged.
                HyperspaceWaypoint.State state = HyperspaceWaypoint.State.Disabled;
                if (areas.Contains(connection)) state = HyperspaceWaypoint.State.Available;

                ai.FindWaypoint(connection).SetState(state);
            }

            // Register the area info
            m_loadedAreas.Add(ad.GetID(), ai);

            // Get all the jump distances and the safest route for this area
            m_jumpDistances[ad] = new Dictionary<AreaData, int>();
            // Path stack for FillJumpDistances; it is empty again when the call returns.
            List<AreaData> alreadyExplored = new List<AreaData>();
            FillJumpDistances(m_jumpDistances[ad], ad, alreadyExplored, 0);

            m_safestRoute[ad] = new Dictionary<AreaData, AreaData>();
            m_fastestRoute[ad] = new Dictionary<AreaData, AreaData>();
            m_safestRouteLength[ad] = new Dictionary<AreaData, int>();
            m_fastestRouteLength[ad] = new Dictionary<AreaData, int>();
            foreach (AreaData connectionD in areas)
            {
                // We don't want to include routes to ourself
                if (connectionD == ad) continue;

                // Routes are limited to areas in this list, and pairs without any route are left
                // out of all four tables, so later lookups for them throw.
                List<List<AreaData>> allRoutes = GetAllRoutesToArea(ad, connectionD, areas);
                if (allRoutes.Count == 0) continue;
                int safeLength;
                AreaData safest = GetSafestRoute(allRoutes, out safeLength, missionPrefabReference);
                int fastLength;
                AreaData fastest = GetFastestRoute(allRoutes, out fastLength);
                m_safestRoute[ad][connectionD] = safest;
                m_fastestRoute[ad][connectionD] = fastest;
                m_safestRouteLength[ad][connectionD] = safeLength;
                m_fastestRouteLength[ad][connectionD] = fastLength;
            }
        }
    }

    /// <summary>
    /// Refreshes the jump-distance tables for the given areas without instantiating anything or
    /// touching the route tables, then enumerates every route from start to end within those areas.
    /// </summary>
    public List<List<AreaData>> EditorGetPaths(AreaData start, AreaData end, List<AreaData> areas)
    {
        foreach (AreaData ad in areas)
        {
            // Get all the jump distances for this area
            m_jumpDistances[ad] = new Dictionary<AreaData, int>();
            List<AreaData> alreadyExplored = new List<AreaData>();
            FillJumpDistances(m_jumpDistances[ad], ad, alreadyExplored, 0);
        }

        return GetAllRoutesToArea(start, end, areas);
    }

    /// <summary>
    /// Returns -1 when end is null or unreachable; throws if start has no table.
    /// </summary>
    public int GetJumpDistance(AreaData start, AreaData end)
    {
        int outVal = -1;
        if (end != null && m_jumpDistances[start].TryGetValue(end, out outVal))
        {
            return outVal;
        }
        return -1;
    }

    /// <summary>
    /// Depth-first walk over every simple path from the table's origin, storing the smallest depth
    /// at which each area is met, so the table ends up holding the fewest jumps. Example: with A-B,
    /// B-C and A-C, C is met at depth 2 via B and at depth 1 directly, and keeps 1. alreadyExplored
    /// holds only the current path, so an area can be reached again along a different path, and the
    /// walk is not restricted to any loaded list.
    /// </summary>
    private void FillJumpDistances(Dictionary<AreaData, int> toFill, AreaData currentNode, List<AreaData> alreadyExplored, int val)
    {
        // Now update ourselves if need be
        int currentVal = 0;
        if (toFill.TryGetValue(currentNode, out currentVal))
        {
            if (val <= currentVal)
            {
                toFill[currentNode] = val;
            }
        }
        else
        {
            toFill[currentNode] = val;
        }
        alreadyExplored.Add(currentNode);
        foreach (AreaData nextNode in currentNode.GetPaths())
        {
            if (alreadyExplored.Contains(nextNode)) continue;

            FillJumpDistances(toFill, nextNode, alreadyExplored, val + 1);
        }
        alreadyExplored.Remove(currentNode);
    }

    public void RegisterMissionPrefab(MissionPrefab mp)
    {
        m_missionPrefab = mp;
    }

    /// <summary>
    /// Deactivates the current area after returning its pooled objects and destroying the hierarchy
    /// fetched with the flag false, then activates the target. Leaving an area needs a registered
    /// mission prefab, since GetCurrentSpawningHierarchy goes through it, and the target must have
    /// been loaded or the ID lookup throws. OnEnterArea is raised last, after the mission prefab,
    /// skybox and spawn counter are updated.
    /// </summary>
    public void JumpToArea(AreaData ad)
    {
        if (m_currentAreaInfo != null)
        {
            // Return any objects that are in the area to their pool
            Transform currentHierarchy = GetCurrentSpawningHierarchy(false);
            PooledObject[] allPooledObjects = currentHierarchy.GetComponentsInChildren<PooledObject>();
            foreach (PooledObject po in allPooledObjects)
            {
                PoolManager.Instance.ReturnToPool(po.gameObject);
            }

            // Destroy the parent of those pooled-objects and the parent's children
            Destroy(currentHierarchy.gameObject);

            // Disable the area info
            m_currentAreaInfo.gameObject.SetActive(false);
        }

        m_currentAreaInfo = m_loadedAreas[ad.GetID()];
        m_currentAreaInfo.gameObject.SetActive(true);

        if (m_missionPrefab != null)
        {
            m_missionPrefab.ShowArea(ad);
        }

        m_currentAreaInfo.CommitSkyboxSettings();
        m_numSpawnsSinceAreaStart = 0;

        if (OnEnterArea != null)
        {
            OnEnterArea(ad);
        }
    }

    public int GetNumSpawnsSinceAreaStart() { return m_numSpawnsSinceAreaStart; }
    public void IncreaseSpawnsSinceAreaStart() { m_numSpawnsSinceAreaStart++; }

    public Transform GetSpawningHierarchy(AreaData ad, bool permanent)
    {
        return m_missionPrefab.GetAreaHierarchy(ad, permanent);
    }

    /// <summary>
    /// Needs both a registered mission prefab and a current area; isPickup goes into the second
    /// argument of GetAreaHierarchy, the slot GetSpawningHierarchy calls permanent.
    /// </summary>
    public Transform GetCurrentSpawningHierarchy(bool isPickup = true)
    {
        return m_missionPrefab.GetAreaHierarchy(m_currentAreaInfo.GetAreaData(), isPickup);
    }

    private void OnDestroy()
    {
        // Need to pool all the deployable stuff back
        TearDownAreas();
    }

    /// <summary>
    /// With nothing loaded it only clears the current area; the route, distance and champion tables
    /// are left as they are.
    /// </summary>
    public void TearDownAreas()
    {
        m_currentAreaInfo = null;
        // Need to destroy all the areas we have
        foreach (AreaInformation ai in m_loadedAreas.Values)
        {
            ai.TearDown();
            Destroy(ai.gameObject);
        }
        m_loadedAreas.Clear();
    }
}
