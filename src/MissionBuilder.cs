/*
 * Launches one mission for testing: on start it loads a configured scene, and once GameStartup
 * exists after a load it hands over the mission, an optional save slot, the balance flag and an
 * equipment overlay. It also switches which area is visible under its two roots, and draws the
 * mission's areas and links as gizmos.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MissionBuilder : MonoBehaviour
{
    [SerializeField]
    private MissionData m_missionData;
    [SerializeField]
    private Transform m_areaDataRoot;
    [SerializeField]
    private Transform m_missionPrefabRoot;
    [SerializeField]
    private bool m_useSaveSlot;
    [SerializeField]
    private bool m_useMissionBalance;
    [SerializeField, Range(0, 6)]
    private int m_skipSaveSlot = 0;
    [SerializeField]
    private bool m_drawWorldMapArea = true;

    [SerializeField]
    private ShipUpgradeSpecification m_equipmentOverlay = null;

    [SerializeField]
    private string m_sceneToLoad = "InitialLoad";


    // Start is called before the first frame update
    void Start()
    {
        // Subscribe before loading so the callback sees the load this call triggers.
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(m_sceneToLoad);
    }

    private void OnSceneLoaded(Scene sc, LoadSceneMode mode)
    {
        // If GameStartup is not there yet, the handler stays subscribed and tries again on the
        // next scene load.
        if (GameStartup.Instance != null)
        {
            // A null slot is passed when m_useSaveSlot is off, so m_skipSaveSlot (0 to 6) only
            // counts when it is on.
            if (m_useSaveSlot)
                GameStartup.Instance.SetSkipMission(m_missionData, m_skipSaveSlot, m_useMissionBalance, m_equipmentOverlay);
            else
                GameStartup.Instance.SetSkipMission(m_missionData, null, m_useMissionBalance, m_equipmentOverlay);

            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    public MissionData GetMissionData()
    {
        return m_missionData;
    }

    public Transform GetAreaDataRoot()
    {
        return m_areaDataRoot;
    }

    public Transform GetMissionPrefabRoot()
    {
        return m_missionPrefabRoot;
    }

    private Vector3 ConvertPoint(Vector3 point)
    {
        // Swaps y and z so map coordinates lie on the XZ ground plane: (1, 2, 3) becomes (1, 3,
        // 2).
        return new Vector3(point.x, point.z, point.y);
    }

    public bool IsCurrentlyShowing(AreaData ad)
    {
        AreaInformation[] allInformation = m_areaDataRoot.GetComponentsInChildren<AreaInformation>(true);
        foreach (AreaInformation ai in allInformation)
        {
            // Any inactive AreaInformation for this area means it is not showing, whatever the
            // mission prefab says.
            if (ai.GetAreaData() == ad && !ai.gameObject.activeInHierarchy)
                return false;
        }

        MissionPrefab mp = m_missionPrefabRoot.GetComponentInChildren<MissionPrefab>(true);

        // Only the first MissionPrefab found, inactive ones included, is asked.
        return mp != null && mp.IsAreaActive(ad);
    }

    public void ShowArea(AreaData ad)
    {
        AreaInformation[] allInformation = m_areaDataRoot.GetComponentsInChildren<AreaInformation>(true);
        foreach (AreaInformation ai in allInformation)
        {
            if (ai.GetAreaData() == ad)
                ai.gameObject.SetActive(true);
            else
                ai.gameObject.SetActive(false);
        }

        // Without a MissionPrefab under the root this call throws.
        m_missionPrefabRoot.GetComponentInChildren<MissionPrefab>(true).ShowArea(ad);
    }

    void OnDrawGizmos()
    {
        Color mainCol = Gizmos.color;
        if (m_drawWorldMapArea)
        {
            Gizmos.color = Color.green;

            // The start area's sphere is green; the others use the gizmo color found on entry.
            AreaData ad = m_missionData.GetStartArea();
            Gizmos.DrawSphere(ConvertPoint(ad.GetMapPosition()), 1.0f);

            Gizmos.color = mainCol;
            List<AreaData> areas = m_missionData.GetAreas();
            foreach (AreaData a in areas)
            {
                if (a != ad)
                {
                    Gizmos.DrawSphere(ConvertPoint(a.GetMapPosition()), 1.0f);
                }

                AreaData[] paths = a.GetPaths();
                foreach (AreaData path in paths)
                {
                    // Links to areas outside this mission are skipped; the start area's links are
                    // still drawn even though its sphere is skipped above.
                    if (areas.Contains(path))
                    {
                        Gizmos.DrawLine(ConvertPoint(a.GetMapPosition()), ConvertPoint(path.GetMapPosition()));
                    }
                }
            }
        }
    }
}
