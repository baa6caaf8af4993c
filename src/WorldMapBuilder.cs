/*
 * Builds a world map as child nodes: Reload clears the children, walks the area graph
 * breadth-first from the map's starting area creating one node per reachable area, adds a node per
 * environmental body, then precomputes hop counts between areas. The jump-distance table is a
 * plain Dictionary, which Unity does not serialize, so it holds data only after FillJumpDistances
 * has run in the current session.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMapBuilder : MonoBehaviour
{
    [SerializeField]
    private AreaMapData m_mapData;
    [SerializeField]
    private List<WorldMapBuilderNode> m_allNodes = new List<WorldMapBuilderNode>();
    private Dictionary<AreaData, Dictionary<AreaData, int>> m_jumpDistances =
                    new Dictionary<AreaData, Dictionary<AreaData, int>>();


    public AreaData GetStartingAreaData()
    {
        return m_mapData.GetStartingArea();
    }

    public List<WorldMapBuilderNode> GetAllNodes()
    {
        return m_allNodes;
    }

    public int GetJumpDistance(AreaData start, AreaData end)
    {
        int res = -1;
        // Throws KeyNotFoundException if start has no table, such as an area without a node;
        // returns -1 when end is unreachable and 0 when end equals start.
        if (m_jumpDistances[start].TryGetValue(end, out res))
        {
            return res;
        }

        return -1;
    }

    /// <summary>
    /// Depth-first walk storing, for each reached area, the fewest hops from the root;
    /// alreadyExplored holds only the current path, so every simple path is followed and the
    /// smaller count wins.
    /// </summary>
    private void FillJumpDistances(
        Dictionary<AreaData, int> toFill,
        AreaData currentNode,
        List<AreaData> alreadyExplored,
        int val
    )
    {
        int beenInHere = 0;
        if (toFill.TryGetValue(currentNode, out beenInHere))
        {
            // Example: with links A→B, A→C and C→B, B is reached with 1 directly and 2 via C, and
            // 1 is kept whichever comes first.
            if (val <= beenInHere)
            {
                toFill[currentNode] = val;
            }
        }
        else
        {
            toFill[currentNode] = val;
        }
        alreadyExplored.Add(currentNode);

        AreaData[] paths = currentNode.GetPaths();
        foreach (AreaData path in paths)
        {
            if (path != null && !alreadyExplored.Contains(path))
            {
                FillJumpDistances(toFill, path, alreadyExplored, val + 1);
            }
        }

        // Unmark on return so other routes may pass through this area again.
        alreadyExplored.Remove(currentNode);
    }

    public void Reload()
    {
        transform.position = Vector3.zero;
        // Children are gathered first because destroying them while enumerating the transform
        // would change the collection being walked.
        List<GameObject> toBeDestroyed = new List<GameObject>();
        foreach (Transform child in transform)
        {
            toBeDestroyed.Add(child.gameObject);
        }

        foreach (GameObject go in toBeDestroyed)
        {
            DestroyImmediate(go);
        }

        List<AreaData> toBeExplored = new List<AreaData>();
        List<AreaData> explored = new List<AreaData>();
        toBeExplored.Add(m_mapData.GetStartingArea());

        m_allNodes = new List<WorldMapBuilderNode>();

        while (toBeExplored.Count > 0)
        {
            // Taking index 0 and appending at the end makes the list a first-in, first-out queue.
            AreaData currentExploring = toBeExplored[0];
            CreateArea(currentExploring);

            explored.Add(currentExploring);
            toBeExplored.Remove(currentExploring);

            AreaData[] paths = currentExploring.GetPaths();
            foreach (AreaData ad in paths)
            {
                // Skipping areas already queued as well keeps each area from getting two nodes.
                if (ad == null || explored.Contains(ad) || toBeExplored.Contains(ad))
                {
                    continue;
                }
                toBeExplored.Add(ad);
            }
        }

        AreaEnvironmentalBody[] envBodies = m_mapData.GetAllEnvironmentalBodies();
        foreach (AreaEnvironmentalBody aeb in envBodies)
        {
            CreateEnv(aeb);
        }

        FillJumpDistances();
    }

    public WorldMapBuilderNode GetNodeFor(AreaData ad)
    {
        foreach (WorldMapBuilderNode wmbn in m_allNodes)
        {
            if (wmbn.GetAreaData() == ad)
            {
                return wmbn;
            }
        }

        return null;
    }

    public void CreateArea(AreaData ad)
    {
        WorldMapBuilderNode wmbn = new GameObject(ad.name).AddComponent<WorldMapBuilderNode>();
        wmbn.transform.parent = transform;
        wmbn.SetUp(ad, this);

        m_allNodes.Add(wmbn);
    }

    public void CreateEnv(AreaEnvironmentalBody aeb)
    {
        WorldMapBuilderNode wmbn = new GameObject("_" + aeb.name).AddComponent<WorldMapBuilderNode>();
        wmbn.transform.parent = transform;
        wmbn.SetUp(aeb, this);

        m_allNodes.Add(wmbn);
    }

    public void FillJumpDistances()
    {
        m_jumpDistances.Clear();

        foreach (WorldMapBuilderNode node in m_allNodes)
        {
            AreaData ad = node.GetAreaData();
            if (ad != null)
            {
                List<AreaData> alreadyExplored = new List<AreaData>();
                m_jumpDistances[ad] = new Dictionary<AreaData, int>();
                FillJumpDistances(m_jumpDistances[ad], ad, alreadyExplored, 0);
            }
        }
    }
}
