/*
 * Draws a mission's route preview on the campaign map, with marker prefabs on each area node and
 * line prefabs for the safest and fastest routes between the start and target areas. Awake builds
 * two lookups between configured nodes and areas, and later spawning depends on them. SetMission
 * first calls ResetNoMission to destroy everything spawned last time and clear both camera target
 * groups. It then spawns node markers, adds each node to one target group, draws the route
 * segments and switches from the overview camera to the matching route camera. Each SetMission
 * call moves to the other target group and route camera.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class CampaignMapRoutePreviewDisplay : MonoBehaviour
{
    /// <summary>
    /// Pairs an area with the scene transform that marks it on the map; both lookups are filled
    /// from these pairs.
    /// </summary>
    [System.Serializable]
    public class AreaConfig
    {
        public AreaData m_area;
        public Transform m_node;
    }

    [SerializeField]
    private AreaConfig[] m_areas;

    [SerializeField]
    private GameObject m_overviewCamera;

    [SerializeField]
    private GameObject[] m_routeCameras;

    [SerializeField]
    private CinemachineTargetGroup[] m_targetGroups;

    [SerializeField]
    private GameObject m_lineDisplayPrefab;

    [SerializeField]
    private GameObject m_lineDisplayPrefabFastestRoute;

    [SerializeField]
    private GameObject m_nodeDisplayPrefab;

    [SerializeField]
    private GameObject m_dangerousNodeDisplayPrefab;

    [SerializeField]
    private GameObject m_homeBaseDisplayNodePrefab;

    [SerializeField]
    private GameObject m_targetDisplayNodePrefab;

    [SerializeField]
    private Material[] m_routeMaterialsToScroll;

    [SerializeField]
    private float m_routeMaterialScrollSpeed = 1f;

    /// <summary>
    /// Index of the route camera and target group the next SetMission call uses; it alternates 0,
    /// 1, 0, and so on.
    /// </summary>
    private int m_currentRouteCameraIndex = 0;

    /// <summary>
    /// Every marker and line spawned by SetMission, kept so ResetNoMission can destroy them all.
    /// </summary>
    private List<GameObject> m_objectsCreated = new List<GameObject>();

    private Dictionary<Transform, AreaData> m_areaConfigLookup = new Dictionary<Transform, AreaData>();

    private Dictionary<AreaData, Transform> m_areaConfigLookupReverse = new Dictionary<AreaData, Transform>();

    /// <summary>
    /// Fills both lookups from the inspector list; if a node or area appears twice, the later entry
    /// wins in that lookup.
    /// </summary>
    private void Awake()
    {
        foreach (AreaConfig config in m_areas)
        {
            m_areaConfigLookup[config.m_node] = config.m_area;
            m_areaConfigLookupReverse[config.m_area] = config.m_node;
        }
    }

    /// <summary>
    /// Returns the map to its no-mission state: spawned objects destroyed, overview camera on, both
    /// route cameras off and both target groups emptied.
    /// </summary>
    public void ResetNoMission()
    {
        foreach (GameObject go in m_objectsCreated)
        {
            DestroyImmediate(go);
        }

        m_objectsCreated.Clear();

        m_overviewCamera.SetActive(true);

        foreach (AreaConfig config in m_areas)
        {
            // Every configured node is removed from both groups, whichever group SetMission added
            // it to.
            m_targetGroups[0].RemoveMember(config.m_node);
            m_targetGroups[1].RemoveMember(config.m_node);
            // Hidden areas have their node objects switched off here; nothing in SetMission
            // switches them back on.
            if (config.m_area.IsHiddenArea())
            {
                config.m_node.gameObject.SetActive(false);
            }
        }
        
        // GetPositionForArea returns null for areas with no configured node, and SetMission adds
        // that null as a member, so it is cleared here too.
        m_targetGroups[0].RemoveMember(null);
        m_targetGroups[1].RemoveMember(null);

        m_routeCameras[0].SetActive(false);
        m_routeCameras[1].SetActive(false);
    }

    /// <summary>
    /// Returns true if the area appears in any configured pair, not only the start area.
    /// </summary>
    public bool IsForStartArea(AreaData ad)
    {
        foreach (AreaConfig config in m_areas)
        {
            if (config.m_area == ad)
            {
                return true;
            }
        }

        return false;
    }

    public void SetMission(MissionData data)
    {
        ResetNoMission();

        List<AreaData> areas = data.GetAreas();
        // One flag per mission area, set when the area's hierarchy in the mission prefab holds a
        // MissionAreaDifficultyInformation; inactive children count as well.
        bool[] areasWithSpecialWatchers = new bool[areas.Count];

        MissionPrefab referenceSceneData = data.GetMissionObjectsPrefab() == null ? null : data.GetMissionObjectsPrefab().GetComponent<MissionPrefab>();

        if (referenceSceneData != null)
        {
            for (int i = 0; i < areas.Count; i++)
            {
                AreaData areaData = areas[i];
                Transform refDataTransform = referenceSceneData.GetAreaHierarchy(areaData, true);
                
                MissionAreaDifficultyInformation difficultyInfo = refDataTransform.GetComponentInChildren<MissionAreaDifficultyInformation>(true);

                if (difficultyInfo != null)
                {
                    areasWithSpecialWatchers[i] = true;
                }
            }
        }

        for (int i = 0; i < areas.Count; i++)
        {
            // Nodes go into the group selected by the current index, which is the group behind the
            // route camera switched on at the end of this method.
            m_targetGroups[m_currentRouteCameraIndex].AddMember(GetPositionForArea(areas[i]), 1f, 0.25f);

            AreaData ad = areas[i];
            GameObject prefab = m_nodeDisplayPrefab;

            // Marker priority is start, then target, then flagged-dangerous, then plain; a start
            // area with a difficulty flag still gets the home base marker.
            if (ad == data.GetStartArea())
            {
                prefab = m_homeBaseDisplayNodePrefab;
            }
            else if (ad == data.GetTargetArea())
            {
                prefab = m_targetDisplayNodePrefab;
            }
            else if (areasWithSpecialWatchers[i])
            {
                prefab = m_dangerousNodeDisplayPrefab;
            }

            // The indexer throws if a mission area has no configured node, unlike
            // GetPositionForArea, which returns null.
            GameObject createdObject = Instantiate(prefab, m_areaConfigLookupReverse[ad].transform.position, m_areaConfigLookupReverse[ad].transform.rotation, transform);
            // The marker keeps the node's position, but its rotation is reset to match this
            // object's transform.
            createdObject.transform.localRotation = Quaternion.identity;
            m_objectsCreated.Add(createdObject);
        }

        if (data.GetTargetArea() != null)
        {
            List<List<AreaData>> allRoutesToArea = AreaManager.GetAllRoutesToArea(data.GetStartArea(), data.GetTargetArea(), areas);

            int safetyRating = 0;
            // All candidate routes are collected once and passed to both selectors, so the safest
            // and fastest routes come from the same set.
            List<AreaData> safestRouteToArea = AreaManager.GetSafestRouteFull(allRoutesToArea, out safetyRating, referenceSceneData);
            List<AreaData> fastestRoute = AreaManager.GetFastestRouteFull(allRoutesToArea, out safetyRating);
            List<KeyValuePair<AreaData, AreaData>> routeSegments = new List<KeyValuePair<AreaData, AreaData>>();

            // A route of N areas gives N-1 segments; for a route A, B, C the segments are A-B and
            // B-C.
            for (int i = 0; i < safestRouteToArea.Count - 1; i++)
            {
                AreaData a = safestRouteToArea[i];
                AreaData b = safestRouteToArea[i + 1];

                routeSegments.Add(new KeyValuePair<AreaData, AreaData>(a, b));

                CreatePath(a, b, false);
            }

            for (int i = 0; i < fastestRoute.Count - 1; i++)
            {
                AreaData a = fastestRoute[i];
                AreaData b = fastestRoute[i + 1];
                
                bool exists = false;
                // Direction is ignored, so a fastest-route step C-B is skipped when the safest
                // route already drew B-C; only segments unique to the fastest route get the
                // fastest-route prefab.
                foreach (KeyValuePair<AreaData, AreaData> segment in routeSegments)
                {
                    if (segment.Key == a && segment.Value == b)
                    {
                        exists = true;
                    }
                    if (segment.Key == b && segment.Value == a)
                    {
                        exists = true;
                    }
                }

                if (!exists)
                {
                    CreatePath(a, b, true);
                }
            }
        }

        m_overviewCamera.SetActive(false);
        m_routeCameras[m_currentRouteCameraIndex].SetActive(true);

        // Example: with index 0, camera 0 goes on, the index becomes 1 and camera 1 is forced off;
        // the next call uses group 1 and camera 1.
        m_currentRouteCameraIndex++;

        if (m_currentRouteCameraIndex == 2)
        {
            m_currentRouteCameraIndex = 0;
        }

        m_routeCameras[m_currentRouteCameraIndex].SetActive(false);
    }

    /// <summary>
    /// Spawns one lane display as a child of this object and links it to the two areas' node
    /// transforms; both areas must have configured nodes.
    /// </summary>
    private void CreatePath(AreaData a, AreaData b, bool fastest)
    {
        GameObject display = Instantiate(fastest ? m_lineDisplayPrefabFastestRoute : m_lineDisplayPrefab);
        display.transform.parent = transform;
        display.GetComponent<CampaignMapJumpLaneDisplay>().SetUp(m_areaConfigLookupReverse[a], m_areaConfigLookupReverse[b]);
        m_objectsCreated.Add(display);
    }

    /// <summary>
    /// Looks up the area's node without throwing and returns null if the area has no node.
    /// </summary>
    private Transform GetPositionForArea(AreaData ad)
    {
        Transform result = null;
        m_areaConfigLookupReverse.TryGetValue(ad, out result);
        return result;
    }
}
