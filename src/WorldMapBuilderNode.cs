/*
 * A map node tied either to an area or to an environmental body, placed at its map position by the
 * matching SetUp. Its gizmos check the area data: lines show links to other nodes, and the
 * sphere's color flags a moved node, a missing prefab or waypoints that do not match the links;
 * environmental bodies get a small yellow sphere.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMapBuilderNode : MonoBehaviour
{
    [SerializeField]
    private WorldMapBuilder m_worldMapBuilder;
    [SerializeField]
    private AreaData m_areaData;
    [SerializeField]
    private AreaEnvironmentalBody m_environmentalBody;


    public void SetUp(AreaData ad, WorldMapBuilder wmb)
    {
        m_areaData = ad;
        m_worldMapBuilder = wmb;


        // Local position, so the node sits at the map position relative to the builder, which
        // Reload moves to the origin.
        transform.localPosition = ad.GetMapPosition();
    }

    public AreaEnvironmentalBody GetEnvironmentalBody()
    {
        return m_environmentalBody;
    }

    public void SetUp(AreaEnvironmentalBody ab, WorldMapBuilder wmb)
    {
        m_environmentalBody = ab;
        m_worldMapBuilder = wmb;

        transform.localPosition = ab.GetPosition();
    }

    private void OnDrawGizmos()
    {
        if (m_areaData != null)
        {
            // Keeps the GameObject name in step with the asset name, as CreateArea set it.
            if (transform.name != m_areaData.name)
            {
                transform.name = m_areaData.name;
            }

            Color mainColor = Gizmos.color;

            AreaData[] paths = m_areaData.GetPaths();
            foreach (AreaData ad in paths)
            {
                if (ad != null)
                {
                    WorldMapBuilderNode wmbn = m_worldMapBuilder.GetNodeFor(ad);
                    if (wmbn != null)
                    {
                        // otherGoing tells whether the target links back here; one-way links are
                        // drawn blue.
                        bool otherGoing = false;
                        AreaData[] otherPaths = ad.GetPaths();
                        foreach (AreaData otherAd in otherPaths)
                        {
                            if (otherAd == m_areaData)
                            {
                                otherGoing = true;
                            }
                        }

                        if (!otherGoing) { Gizmos.color = Color.blue; }
                        Gizmos.DrawLine(transform.position, wmbn.transform.position);
                        Gizmos.color = mainColor;
                    }
                }
            }

            // Red when the node's world x and y differ from the area's map position; the checks
            // below can override it.
            if ((Vector2)transform.position != m_areaData.GetMapPosition())
            {
                Gizmos.color = Color.red;
            }

            // Blue for an area without a prefab overrides red.
            if (m_areaData.GetAreaPrefab() == null)
            {
                Gizmos.color = Color.blue;
            }
            else
            {
                HyperspaceWaypoint[] wayPoints = m_areaData.GetAreaPrefab().GetComponentsInChildren<HyperspaceWaypoint>(true);
                // Magenta when the prefab's waypoint count differs from the path count, or a path
                // has no waypoint aimed at it: paths [B, C] with waypoints to B and B leave C
                // unmatched.
                if (wayPoints.Length == m_areaData.GetPaths().Length)
                {
                    List<AreaData> aps = new List<AreaData>();
                    aps.AddRange(m_areaData.GetPaths());
                    foreach (HyperspaceWaypoint hw in wayPoints)
                    {
                        AreaData target = hw.GetTargetArea();
                        aps.Remove(target);
                    }

                    if (aps.Count != 0)
                    {
                        Gizmos.color = Color.magenta;
                    }
                }
                else
                {
                    Gizmos.color = Color.magenta;
                }
            }

            Gizmos.DrawSphere(transform.position, 1.0f);
            Gizmos.color = mainColor;
        }
        else
        {
            // Environmental nodes are named with a leading underscore, as CreateEnv does.
            if (transform.name != "_" + m_environmentalBody.name)
            {
                transform.name = "_" + m_environmentalBody.name;
            }

            Color mainColor = Gizmos.color;
            Gizmos.color = Color.yellow;

            Gizmos.DrawSphere(transform.position, 0.5f);
            Gizmos.color = mainColor;
        }
    }

    public AreaData GetAreaData()
    {
        return m_areaData;
    }
}
