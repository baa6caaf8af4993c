/*
 * Keeps a UI list of objective items in step with the objectives that the ObjectiveManager
 * singleton reports, changing only what differs from the previous frame. Each Update copies the
 * current objectives and matches them against the stored pairings. It destroys items whose
 * objective has gone and instantiates items for the objectives left unmatched, placing optional
 * ones under the optional grid and the rest under the overall grid. Layout is refreshed only when
 * an item was added or removed. The win and fail hierarchies are set every frame from the
 * manager's lose and completion flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionObjectiveListDisplay : MonoBehaviour
{
    /// <summary>
    /// Links one instantiated UI item to the objective it shows, so that the item can be found and
    /// destroyed when the objective disappears.
    /// </summary>
    private class ObjectiveUIPairing
    {
        public GameObject m_createdObjectiveItem;
        public MissionObjective m_forMissionObjective;
    }

    [SerializeField] private GameObject m_missionObjectivePrefab;
    /// <summary>
    /// Used for objectives whose display type is HealthBar; every other objective uses
    /// m_missionObjectivePrefab.
    /// </summary>
    [SerializeField] private GameObject m_missionObjectivePrefabChampion;
    [SerializeField] private LayoutGrid m_layoutGridOverall;
    [SerializeField] private LayoutGrid m_layoutGridOptional;
    [SerializeField] private GameObject m_optionalObjectiveDisplay;
    [SerializeField] private TextSetter m_mainObjectiveText;
    [SerializeField] private SetActiveWrapper m_failHierarchy;
    [SerializeField] private SetActiveWrapper m_winHierarchy;

    /// <summary>
    /// One pairing per objective currently on screen; it persists across frames so unchanged
    /// objectives keep their existing items.
    /// </summary>
    private List<ObjectiveUIPairing> m_uiPairingList = new List<ObjectiveUIPairing>();

    private void Start()
    {
        // Without campaign data the title text is left as it is.
        if (JalreFen.Singleton<MissionManager>.Instance.GetCampaignData() != null)
        {
            m_mainObjectiveText.SetText(JalreFen.Singleton<MissionManager>.Instance.GetCampaignData().GetMissionTitle(JalreFen.Singleton<MissionManager>.Instance.GetCurrentSeed()));
        }
    }

    private void Update()
    {
        // A working copy: matched objectives are removed from it, so whatever remains after the
        // first loop is new and needs an item.
        List<MissionObjective> missionObjectives = new List<MissionObjective>();
        missionObjectives.AddRange(JalreFen.Singleton<ObjectiveManager>.Instance.GetAllObjectives());

        List<ObjectiveUIPairing> toDestroy = new List<ObjectiveUIPairing>();
        bool showOptional = false;
        
        foreach (ObjectiveUIPairing objectiveUIPairing in m_uiPairingList)
        {
            if (!missionObjectives.Contains(objectiveUIPairing.m_forMissionObjective))
            {
                toDestroy.Add(objectiveUIPairing);
            }
            else
            {
                // Remove drops only one match, so if the manager lists the same objective twice,
                // the second copy ends up with its own item.
                missionObjectives.Remove(objectiveUIPairing.m_forMissionObjective);
                // Existing optional items also raise the flag, so the optional header stays
                // visible while any optional objective is shown, not only newly added ones.
                if (objectiveUIPairing.m_forMissionObjective.CategoriseAsOptional())
                {
                    showOptional = true;
                }
            }
        }

        bool objectiveListChanged = false;
        // Removal happens in a second loop so m_uiPairingList is not modified while the first loop
        // enumerates it.
        foreach (ObjectiveUIPairing objectiveUIPairing in toDestroy)
        {
            // DestroyImmediate removes the item this frame, before the grids are repositioned
            // below.
            GameObject.DestroyImmediate(objectiveUIPairing.m_createdObjectiveItem);
            m_uiPairingList.Remove(objectiveUIPairing);
            objectiveListChanged = true;
        }

        foreach (MissionObjective missionObjective in missionObjectives)
        {
            ObjectiveUIPairing objectiveUIPairing = new ObjectiveUIPairing();

            GameObject prefabToUse = m_missionObjectivePrefab;
            if (missionObjective.GetDisplayType() == ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar)
            {
                prefabToUse = m_missionObjectivePrefabChampion;
            }
            
            // Created without a parent; it is placed under one of the grids just below.
            objectiveUIPairing.m_createdObjectiveItem = Instantiate(prefabToUse);
            objectiveUIPairing.m_createdObjectiveItem.GetComponent<MissionObjectiveDisplay>().SetUp(missionObjective);
            objectiveUIPairing.m_forMissionObjective = missionObjective;

            if (objectiveUIPairing.m_forMissionObjective.CategoriseAsOptional())
            {
                showOptional = true;
                objectiveUIPairing.m_createdObjectiveItem.transform.parent = m_layoutGridOptional.transform;
            }
            else
            {
                objectiveUIPairing.m_createdObjectiveItem.transform.parent = m_layoutGridOverall.transform;
            }

            m_uiPairingList.Add(objectiveUIPairing);
            objectiveListChanged = true;
        }

        // Both the header toggle and the grid layout change only on frames where an item was added
        // or destroyed. Changes inside existing items do not trigger them.
        if (objectiveListChanged)
        {
            if (showOptional)
            {
                m_optionalObjectiveDisplay.SetActive(true);
            }
            else
            {
                m_optionalObjectiveDisplay.SetActive(false);
            }
            
            m_optionalObjectiveDisplay.transform.SetAsLastSibling();
            m_layoutGridOptional.RepositionChildren();
            m_layoutGridOverall.RepositionChildren();
        }

        // Lose takes priority: if both lose and completion are reported, only the fail hierarchy
        // is shown.
        if (JalreFen.Singleton<ObjectiveManager>.Instance.ShouldShowLoseUI())
        {
            m_winHierarchy.SetActiveFast(false);
            m_failHierarchy.SetActiveFast(true);
        }
        else if (JalreFen.Singleton<ObjectiveManager>.Instance.ShouldShowCompletionUI())
        {
            m_winHierarchy.SetActiveFast(true);
            m_failHierarchy.SetActiveFast(false);
        }
        else
        {
            m_winHierarchy.SetActiveFast(false);
            m_failHierarchy.SetActiveFast(false);
        }
    }
}
