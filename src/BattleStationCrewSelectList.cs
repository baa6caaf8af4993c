/*
 * Builds the crew selection grid from the saved crew each time it is enabled, taking panels from a
 * pool and returning the previous ones. Panel clicks, the back button and gamepad deselect all go
 * through SelectCrew. SelectCrew re-raises OnSelectCrewMember and highlights only the matching
 * panel, with null meaning no selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class BattleStationCrewSelectList : MonoBehaviour
{
    public event Action<CrewMemberData> OnSelectCrewMember;

    [SerializeField] GameObject m_crewPanelSelectPrefab = null;
    [SerializeField] LayoutGrid m_layoutGrid = null;
    [SerializeField] UIInteractionFilterHookToEvent m_backButtonHook = null;
    [SerializeField] UIInteractionFilterSelectCrewGamepadBattlestation m_gamepadControls = null;

    List<GameObject> m_createdObjects = new List<GameObject>();
    List<BattleStationCrewPanel> m_allPanels = new List<BattleStationCrewPanel>();
    /// <summary>
    /// Instance ID of the panel prefab, passed to the pool together with the prefab.
    /// </summary>
    int m_orCrewPanelSelectPrefab;

    public void RefreshPortraitAndName(CrewMemberData cmd)
    {
        foreach(GameObject each in m_createdObjects)
        {
            BattleStationCrewPanel panel = each.GetComponent<BattleStationCrewPanel>();

            if (panel.GetCrewMember() == cmd)
            {
                panel.RefreshPanel();
            }
        }
    }

    private void Awake()
    {
        m_orCrewPanelSelectPrefab = m_crewPanelSelectPrefab.GetInstanceID();

        m_backButtonHook.OnAction += () => 
        {
            SelectCrew(null);
        };

        m_gamepadControls.OnDeselect += () =>
        {
            SelectCrew(null);
        };
    }

    private void OnEnable()
    {
        foreach (GameObject each in m_createdObjects)
        {
            // Unsubscribing before returning a panel to the pool keeps a reused panel from calling
            // SelectCrew twice.
            each.GetComponent<BattleStationCrewPanel>().OnCrewSelect -= SelectCrew;
            PoolManager.Instance.ReturnToPool(each);
        }

        m_createdObjects.Clear();
        m_allPanels.Clear();

        List<CrewMemberData> allCrew = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew();

        int index = 0;

        foreach(CrewMemberData eachMember in allCrew)
        {
            GameObject newPanel = PoolManager.Instance.GetFromPoolNoReparent(m_crewPanelSelectPrefab, m_orCrewPanelSelectPrefab);
            // Panels are parented to the grid and repositioned after the loop. The running index
            // gives each panel its one-based label through SetUp.
            newPanel.transform.parent = m_layoutGrid.transform;
            newPanel.GetComponent<BattleStationCrewPanel>().SetUp(index, eachMember);
            newPanel.GetComponent<BattleStationCrewPanel>().OnCrewSelect += SelectCrew;
            m_allPanels.Add(newPanel.GetComponent<BattleStationCrewPanel>());

            index++;
            m_createdObjects.Add(newPanel);
        }

        m_layoutGrid.RepositionChildren();
    }

    public List<BattleStationCrewPanel> GetAllPanels()
    {
        return m_allPanels;
    }

    void SelectCrew(CrewMemberData cmd)
    {
        if (OnSelectCrewMember != null)
        {
            OnSelectCrewMember(cmd);
        }

        foreach (GameObject each in m_createdObjects)
        {
            BattleStationCrewPanel panel = each.GetComponent<BattleStationCrewPanel>();

            // Compares with ==, so with null no panel that holds a member stays highlighted.
            panel.SetHighlighted(cmd == panel.GetCrewMember());
        }
    }
}
