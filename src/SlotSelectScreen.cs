/*
 * Screen listing one SaveSlotDisplay per campaign slot. Each enable destroys the previous tiles,
 * builds fresh ones under the layout grid and sets them up in index order with the current mode.
 * It then marks one tile as default and repositions the grid, so SetModeIsLoading must run before
 * the screen is enabled. The tiles call GoToBattleStation once a save is chosen or created.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using JalreFen;

public class SlotSelectScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject m_slotSelectPrefab;
    [SerializeField]
    private GameObject m_newGameHierarchy;
    [SerializeField]
    private GameObject m_loadGameHierarchy;
    [SerializeField]
    private LayoutGrid m_layoutGrid;
    [SerializeField]
    private UISelectable m_backButton;
    [SerializeField]
    private UIScreen m_mainMenu;

    [SerializeField]
    private string m_sceneToLoad;

    [SerializeField]
    private string m_sceneToLoadStraightToMission;

    List<GameObject> m_slotPrefabs = new List<GameObject>();

    bool m_modeIsLoading;
    
    void Awake()
    {
        m_backButton.OnClick += GoBack;
    }

    void GoBack()
    {
        Singleton<UIScreenManager>.Instance.ShowScreen(m_mainMenu);
    }

    public void SetModeIsLoading(bool isLoading)
    {
        m_modeIsLoading = isLoading;

        m_newGameHierarchy.SetActive(!m_modeIsLoading);
        m_loadGameHierarchy.SetActive(m_modeIsLoading);
    }

    void OnEnable()
    {
        foreach (GameObject g in m_slotPrefabs)
        {
            // DestroyImmediate removes the old tiles at once, so the repositioning below sees only
            // the new ones.
            DestroyImmediate(g);
        }
        m_slotPrefabs.Clear();

        int n = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetNumSlots();
        for (int i = 0; i < n; i++)
        {
            GameObject g = Instantiate(m_slotSelectPrefab);
            g.transform.parent = m_layoutGrid.transform;
            
            m_slotPrefabs.Add(g);
        }

        // Tiles are set up only after all of them exist. j follows creation order, so the first
        // tile gets slot 0.
        int j = 0;
        foreach(GameObject g in m_slotPrefabs)
        {
            g.GetComponent<SaveSlotDisplay>().SetUp(j, m_modeIsLoading, this);
            j++;
        }

        SaveSlotDisplay defaultSelection = null;
        System.DateTime mostRecent = new System.DateTime(0);

        // Load mode picks the latest save time; ties keep the earlier slot, and slots at tick 0
        // are never picked. For example, times of 5, 0 and 9 ticks pick slot 2. New mode picks the
        // first empty slot. If nothing qualifies, defaultSelection stays null and no tile is
        // marked.
        foreach (GameObject g in m_slotPrefabs)
        {
            SaveSlotDisplay ssd = g.GetComponent<SaveSlotDisplay>();
            if (m_modeIsLoading)
            {
                if (ssd.GetSaveTime() > mostRecent)
                {
                    mostRecent = ssd.GetSaveTime();
                    defaultSelection = ssd;
                }
            }
            else
            {
                if (ssd.IsEmpty())
                {
                    defaultSelection = ssd;
                    break;
                }
            }
        }


        foreach (GameObject g in m_slotPrefabs)
        {
            SaveSlotDisplay ssd = g.GetComponent<SaveSlotDisplay>();

            ssd.SetDefault(ssd == defaultSelection);
        }

        m_layoutGrid.RepositionChildren();
        
    }

    /// <summary>
    /// A save with no completed missions goes straight into the first mission of the first
    /// selection, through the direct scene. Otherwise the normal scene loads, and the callback
    /// passed to LoadToScene starts its flow in normal mode.
    /// </summary>
    public void GoToBattleStation()
    {
        // Go to the Battle Station
        if (Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetCompletedMissions().Count == 0)
        {
            CampaignMissionData c = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetCampaignData().GetMissionSelection()[0];
            Singleton<CurrentGameState>.Instance.SetCurrentMissionData(c, c.GetMissionData(0), 0);
            Singleton<GameSceneLoader>.Instance.LoadToScene(m_sceneToLoadStraightToMission);
        }
        else
        {
            Singleton<GameSceneLoader>.Instance.LoadToScene(m_sceneToLoad,
                () => {
                // Direct into crew mode after it loads
                Singleton<BattleStationGameFlow>.Instance.StartNormal();
                });
        }
    }
}
