/*
 * Runs the recruitment screen: a lineup of up to m_maxRecruits candidate avatars with matching
 * selection buttons. The candidates come from one of three tabs: generated recruits for
 * outstanding roles, rescued crew, or imported crew. SetTab picks the source list, and
 * SpawnFromList reconciles the shown Pairings against it, sending away avatars that no longer
 * belong and spawning new ones. Selecting a button walks that avatar to the focus position and
 * fills the info panels. Recruiting it through the summary panel sends it off via RemoveSuccess
 * and rebuilds the current tab. m_currentRecruits, m_createdButtons and m_createdPanels are kept
 * in step, and a Pairing's index in m_currentRecruits is its stand slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecruitmentScreenController : MonoBehaviour
{
    [SerializeField]
    private RecruitmentCrewInfoPanel m_recruitmentSummary = null;

    [SerializeField]
    private BattleStationCrewInfoPanel m_crewInfoPanel = null;

    [SerializeField]
    private GameObject m_recruitPrefab = null;

    /// <summary>
    /// Stand slots by lineup index. Every Pairing in m_currentRecruits is sent to the slot matching
    /// its index, so this needs at least m_maxRecruits entries.
    /// </summary>
    [SerializeField]
    private Transform[] m_recruitStandPositions = null;

    /// <summary>
    /// Spawn points by lineup index; a new avatar is placed at the entry for its own index before
    /// walking to its stand slot.
    /// </summary>
    [SerializeField]
    private Transform[] m_recruitEnterPosition = null;

    [SerializeField]
    private Transform m_focusPosition = null;

    [SerializeField]
    private Transform m_recruitSuccessPosition = null;

    [SerializeField]
    private Transform m_recruitLeavePosition = null;

    [SerializeField]
    private NavMeshArea m_navMeshArea = null;

    /// <summary>
    /// Cap on shown candidates, and the size UpdateRoles tops the generated list up to.
    /// </summary>
    [SerializeField]
    private int m_maxRecruits = 4;

    [SerializeField]
    private GameObject m_recruitSelectionButton = null;

    [SerializeField]
    private LayoutGrid m_recruitSelectionLayout = null;

    [SerializeField]
    private TwoStateButton[] m_modeTabsPC = null;

    [SerializeField]
    private TwoStateButton[] m_modeTabsConsole = null;
    /// <summary>
    /// Active tab set, always pointed at m_modeTabsPC in Awake; tabs are indexed 0 to 2 elsewhere,
    /// so it needs three entries.
    /// </summary>
    private TwoStateButton[] m_modeTabs = null;

    [SerializeField]
    private UIInteractionFilterSelectCrewGamepadBattlestation m_controlsInput = null;

    [SerializeField]
    private UIInteractionFilterHookToEvent m_backButton = null;

    [SerializeField]
    private StandardButton m_autoRecruitButton = null;

    [SerializeField]
    private UIInteractionFilterHookToEvent m_rightTrigger = null;

    [SerializeField]
    private UIInteractionFilterHookToEvent m_leftTrigger = null;

    /// <summary>
    /// Instance ID of the button prefab, passed with the prefab to the pool whenever a selection
    /// button is taken.
    /// </summary>
    private int m_orRecruitSelectionButton = 0;


    [SerializeField]
    private GameObject m_consoleHierarchy = null;
    [SerializeField]
    private GameObject m_pcHierarchy = null;

    /// <summary>
    /// Ties one shown candidate's avatar, crew data and pooled selection button together, so any of
    /// them can be found from the others and all three torn down as a unit.
    /// </summary>
    private class Pairing
    {
        public CharacterAvatar m_avatar;
        public CrewMemberData m_data;
        public GameObject m_button;
    }

    /// <summary>
    /// Lineup order; a Pairing's position here is the stand slot and entry point it uses.
    /// </summary>
    private List<Pairing> m_currentRecruits = new List<Pairing>();
    private List<GameObject> m_createdButtons = new List<GameObject>();
    private List<BattleStationCrewPanel> m_createdPanels = new List<BattleStationCrewPanel>();

    /// <summary>
    /// Generated candidates for tab 0. They are kept between calls, so the same people reappear
    /// across tab switches until UpdateRoles drops or replaces them.
    /// </summary>
    private List<CrewMemberData> m_mainRecruits = new List<CrewMemberData>();

    /// <summary>
    /// Pairing currently at the focus position, or null; OnSelectRecruit uses it to send the
    /// previous pick back to its slot.
    /// </summary>
    private Pairing m_currentlyForwardRecruit = null;


    private void Awake()
    {
        m_orRecruitSelectionButton = m_recruitSelectionButton.GetInstanceID();

        m_recruitmentSummary.OnRecruitCrewMember += OnRecruitCrewMember;
        m_autoRecruitButton.OnClick += AutoRecruit;

        //initialise tabs
        int index = 0;
        // Only the PC tab set and hierarchy are used; the console hierarchy is hidden.
        m_modeTabs = m_modeTabsPC;
        m_consoleHierarchy.SetActive(false);
        m_pcHierarchy.SetActive(true);
        foreach (var tab in m_modeTabs)
        {
            // Copy the shared counter so each closure keeps its own tab number rather than the
            // final value of index.
            int thisIndex = index;
            tab.OnClick += () =>
            {
                SetTab(thisIndex);
            };
            index++;
        }

        // Gamepad deselect and the back button both clear the selection.
        m_controlsInput.OnDeselect += () =>
        {
            OnSelectRecruit(null);
        };

        m_backButton.OnAction += () =>
        {
            OnSelectRecruit(null);
        };

        // Triggers step through tabs, skipping disabled ones.
        m_rightTrigger.OnAction += () =>
        {
            TabInDirection(1);
        };

        m_leftTrigger.OnAction += () =>
        {
            TabInDirection(-1);
        };
    }

    /// <summary>
    /// Looks one tab, then two tabs, in the given direction (+1 or -1) for the nearest
    /// interaction-enabled tab within 0..2, and does nothing if neither qualifies. Example: on tab
    /// 0 with tab 1 disabled and tab 2 enabled, direction 1 skips index 1 and selects 2.
    /// </summary>
    private void TabInDirection(int direction)
    {
        //already on a tab, try 2 tabs in that direction
        // then exit
        int count = 3;
        for(int i = 1; i < count; ++i)
        {
            int newIndex = m_currentTabIndex + i * direction;
            if(newIndex >= 0 && newIndex <= count - 1)
            {
                if (m_modeTabs[newIndex].IsInteractionEnabled())
                {
                    SetTab(newIndex);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Each time the screen opens, the rescued tab is enabled and shown only when the campaign has
    /// rescued crew; otherwise tab 0 is shown. The import tab is enabled only when there is import
    /// crew. Relies on Awake having filled m_modeTabs.
    /// </summary>
    private void OnEnable()
    {
        if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetRescuedList().Count > 0)
        {
            m_modeTabs[1].SetInteractionEnabled(true);
            SetTab(1);
        }
        else
        {
            m_modeTabs[1].SetInteractionEnabled(false);
            SetTab(0);
        }

        if(JalreFen.Singleton<BomberCrewSaveImporterCrewSelect>.Instance.GetImportCrew().Count > 0)
        {
            m_modeTabs[2].SetInteractionEnabled(true);
        }
        else
        {
            m_modeTabs[2].SetInteractionEnabled(false);
        }
    }

    private int m_currentTabIndex = 0;
    /// <summary>
    /// Clears the selection first, so any focused avatar returns to its slot before the lineup
    /// changes. It then highlights only the chosen tab and rebuilds the lineup from that tab's
    /// source. An index outside 0..2 changes the highlight but spawns nothing.
    /// </summary>
    private void SetTab(int index)
    {
        OnSelectRecruit(null);

        SaveData saveData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        int tabIndex = 0;
        foreach (var tab in m_modeTabs)
        {
            tab.SetHighlighted(tabIndex == index);
            tabIndex++;
        }

        m_currentTabIndex = index;
        switch (m_currentTabIndex)
        {
            case 0:
                SpawnAvatarsDefault();
                break;
            case 1:
                SpawnFromList(saveData.GetRescuedList());
                break;
            case 2:
                SpawnFromList(JalreFen.Singleton<BomberCrewSaveImporterCrewSelect>.Instance.GetImportCrew());
                break;
        }
    }

    /// <summary>
    /// Refreshes m_mainRecruits for tab 0: works out which required roles the main crew lacks,
    /// picks up to two of them, discards candidates that no longer fit, and generates new ones
    /// until there are m_maxRecruits.
    /// </summary>
    public void UpdateRoles()
    {
        // get list of all potential roles
        CrewRoleTypeData[] requiredRoles = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetRequiredRoles();
       
        List<CrewRoleTypeData> outstandingRolesRequiredForGame = new List<CrewRoleTypeData>();

        outstandingRolesRequiredForGame.AddRange(requiredRoles);

        // iterate through main crew
        List<CrewMemberData> mainCrew = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew();

        //fill all the roles
        foreach (var crewMem in mainCrew)
        {
            // check roles filled
            var roleData = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(crewMem.GetRolePrimary().GetRoleType());
            // List.Remove takes out only the first match, so a role listed twice in the required
            // roles stays outstanding until two crew members hold it.
            outstandingRolesRequiredForGame.Remove(roleData);
        }

        // chuck the first two outstanding roles into our retrieval list
        List<CrewRoleTypeData> chosenRoles = new List<CrewRoleTypeData>();
        // Takes the first two distinct outstanding roles in required-role order; the Contains
        // check skips repeats.
        foreach (var role in outstandingRolesRequiredForGame)
        {
            if (!chosenRoles.Contains(role))
            {
                chosenRoles.Add(role);
            }

            if (chosenRoles.Count == 2)
            {
                break;
            }
        }


        //remove previous main recruits that have since been filled for the game
        List<CrewMemberData> removeMembers = new List<CrewMemberData>();

        foreach (var role in m_mainRecruits)
        {
            var roleData = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(role.GetRolePrimary().GetRoleType());
            // Drop candidates whose role is no longer among the chosen ones, and any who have
            // already joined the main crew.
            if (!chosenRoles.Contains(roleData))
            {
                removeMembers.Add(role);
            }
            //this recruit is already part of the main crew
            foreach (var crewMem in mainCrew)
            {
                if (role == crewMem)
                {
                    removeMembers.Add(role);
                }
            }
        }

        //do the removal
        foreach (var role in removeMembers)
        {
            m_mainRecruits.Remove(role);
        }

        //setup the newbies!
        GameDifficultySettings.DifficultySetting setting = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetDifficultySettings().GetCurrentDifficultySetting(0);
        // With no outstanding roles nothing is generated, and the loop above has already emptied
        // m_mainRecruits, since no role can be found in an empty list.
        if (chosenRoles.Count > 0)
        {
            // Example: max 4 with one kept candidate gives three new ones, each with a role picked
            // at random from the chosen roles.
            int max = m_maxRecruits - m_mainRecruits.Count;
            for (int i = 0; i < max; ++i)
            {
                CrewMemberData crew = new CrewMemberData(chosenRoles[Random.Range(0, chosenRoles.Count)]);
                // add xp
                for (int levelindex = 0; levelindex < setting.m_newRecruitStartingLevel0Based; ++levelindex)
                {
                    crew.GetRolePrimary().ModifyXP(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetXPRequiredForLevel(levelindex));
                }

                if(setting.m_newRecruitEquipmentPreset != null)
                {
                    foreach (var equipType in setting.m_newRecruitEquipmentPreset.GetAllPresetItems())
                    {
                        // Each preset item is equipped in a random variant.
                        crew.GetEquipment().SetItem(equipType.m_item, Random.Range(0, equipType.m_item.GetNumberOfVariants()));
                    }
                }

                m_mainRecruits.Add(crew);
            }
        }
    }

    /// <summary>
    /// Fills every outstanding required role at once. It adds one new crew member per outstanding
    /// entry straight to the campaign save, with the same starting XP and equipment as generated
    /// candidates. Then it clears the selection and rebuilds tab 0, where candidates for the
    /// now-filled roles drop away, and refreshes the crew spawner.
    /// </summary>
    private void AutoRecruit()
    {
        // get list of all potential roles
        CrewRoleTypeData[] requiredRoles = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetRequiredRoles();

        List<CrewRoleTypeData> outstandingRolesRequiredForGame = new List<CrewRoleTypeData>();

        outstandingRolesRequiredForGame.AddRange(requiredRoles);

        // iterate through main crew
        List<CrewMemberData> mainCrew = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew();

        //fill all the roles
        foreach (var crewMem in mainCrew)
        {
            // check roles filled
            var roleData = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(crewMem.GetRolePrimary().GetRoleType());
            outstandingRolesRequiredForGame.Remove(roleData);
        }

        SaveData saveData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();

        //setup the newbies!
        GameDifficultySettings.DifficultySetting setting = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetDifficultySettings().GetCurrentDifficultySetting(0);
        foreach (var toRecruitRoleData in outstandingRolesRequiredForGame)
        {
            CrewMemberData crew = new CrewMemberData(toRecruitRoleData);
            // add xp
            for (int levelindex = 0; levelindex < setting.m_newRecruitStartingLevel0Based; ++levelindex)
            {
                crew.GetRolePrimary().ModifyXP(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetXPRequiredForLevel(levelindex));
            }

            if (setting.m_newRecruitEquipmentPreset != null)
            {
                foreach (var equipType in setting.m_newRecruitEquipmentPreset.GetAllPresetItems())
                {
                    crew.GetEquipment().SetItem(equipType.m_item, Random.Range(0, equipType.m_item.GetNumberOfVariants()));
                }
            }

            saveData.AddCrewMember(crew);
        }

        OnSelectRecruit(null);
        SetTab(0);
        JalreFen.Singleton<BattleStationCrewSpawner>.Instance.Refresh();
    }

    public List<BattleStationCrewPanel> GetAllPanels()
    {
        // Returns the live list, which changes as candidates spawn and leave.
        return m_createdPanels;
    }

    /// <summary>
    /// Sends a candidate out through the leave position, queueing the avatar's self-destruction
    /// after the walk. It returns the button to the pool and drops the Pairing from every list;
    /// used for candidates missing from a new source list.
    /// </summary>
    private void Remove(Pairing p)
    {
        //walk away!
        p.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionWalkToLocation(p.m_avatar, m_recruitLeavePosition.position, m_navMeshArea, true), true);
        p.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDestroySelf(p.m_avatar), false);

        m_createdButtons.Remove(p.m_button);
        m_createdPanels.Remove(p.m_button.GetComponent<BattleStationCrewPanel>());
        JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(p.m_button);
        // Unhook the select event so a button reused from the pool does not call OnSelectRecruit a
        // second time.
        p.m_button.GetComponent<BattleStationCrewPanel>().OnCrewSelect -= OnSelectRecruit;

        //recruit doesnt exist anymore
        m_currentRecruits.Remove(p);

        //shuffle everyone else over
        m_recruitSelectionLayout.RepositionChildren();
    }

    /// <summary>
    /// Same teardown as Remove, but the avatar walks to the success position; used for a candidate
    /// who has just been recruited.
    /// </summary>
    private void RemoveSuccess(Pairing p)
    {
        //she outta here
        p.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionWalkToLocation(p.m_avatar, m_recruitSuccessPosition.position, m_navMeshArea, true), true);
        p.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDestroySelf(p.m_avatar), false);

        m_createdButtons.Remove(p.m_button);
        m_createdPanels.Remove(p.m_button.GetComponent<BattleStationCrewPanel>());
        JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(p.m_button);
        p.m_button.GetComponent<BattleStationCrewPanel>().OnCrewSelect -= OnSelectRecruit;

        //recruit doesnt exist anymore
        m_currentRecruits.Remove(p);

        //shuffle everyone else over
        m_recruitSelectionLayout.RepositionChildren();
    }

    /// <summary>
    /// Tab 0 source: regenerate the candidate list, then show it.
    /// </summary>
    public void SpawnAvatarsDefault()
    {
        UpdateRoles();

        SpawnFromList(m_mainRecruits);
    }

    /// <summary>
    /// Reconciles the lineup with a source list. Candidates not in the list leave, and entries not
    /// yet shown are spawned in list order until the lineup holds m_maxRecruits. Example: max 4,
    /// two kept and five new entries spawns only the first two new ones.
    /// </summary>
    private void SpawnFromList(List<CrewMemberData> list)
    {
        //remove recruits not in our list
        List<Pairing> removeList = new List<Pairing>();
        foreach (var recruit in m_currentRecruits)
        {
            if (!list.Contains(recruit.m_data))
            {
                removeList.Add(recruit);
            }
        }

        // Removal happens after the scan because Remove changes m_currentRecruits, which cannot be
        // modified while it is being enumerated.
        foreach (var r in removeList)
        {
            Remove(r);
        }

        // create and remove the extra loids from lists
        List<CrewMemberData> createList = new List<CrewMemberData>();
        foreach (var rescue in list)
        {
            bool set = false;

            foreach (var recruit in m_currentRecruits)
            {
                if (recruit.m_data == rescue)
                {
                    set = true;
                }
            }

            if (!set)
            {
                createList.Add(rescue);
            }
        }

        // Counted after the removals, so freed slots can be refilled.
        int currentIndex = m_currentRecruits.Count;
        foreach (var p in createList)
        {
            if(currentIndex >= m_maxRecruits)
            {
                return;
            }

            SpawnFromCrewMemberData(p);
            currentIndex++;
        }
    }

    /// <summary>
    /// Creates the avatar and pooled button for one crew member and appends the Pairing to the
    /// lineup. The avatar is placed at its entry point, then every recruit's walk to the stand slot
    /// matching its current index is queued, so earlier recruits close up after any removal.
    /// </summary>
    private void SpawnFromCrewMemberData(CrewMemberData cmd)
    {
        GameObject go = GameObject.Instantiate(m_recruitPrefab);
        //add the equipment!
        CharacterAvatar avatar = go.GetComponent<CharacterAvatar>();
        avatar.SetUpFromMemberData(cmd);
        avatar.GetMovementController().SetNavMeshArea(m_navMeshArea);

        Pairing p = new Pairing();
        p.m_avatar = avatar;

        GameObject go_button = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_recruitSelectionButton, m_orRecruitSelectionButton);
        // The pool call does not reparent, so the button is put under the layout grid here.
        go_button.transform.parent = m_recruitSelectionLayout.transform;
        // The panel index is the lineup slot this Pairing is about to take.
        go_button.GetComponent<BattleStationCrewPanel>().SetUp(m_currentRecruits.Count, cmd);
        go_button.GetComponent<BattleStationCrewPanel>().OnCrewSelect += OnSelectRecruit;
        m_createdButtons.Add(go_button);
        m_createdPanels.Add(go_button.GetComponent<BattleStationCrewPanel>());

        p.m_button = go_button;

        p.m_data = cmd;

        m_recruitSelectionLayout.RepositionChildren();

        // Must be added before the IndexOf below, which picks its entry point.
        m_currentRecruits.Add(p);

        // put them in their queue position
        go.transform.position = m_recruitEnterPosition[m_currentRecruits.IndexOf(p)].position;

        int i = 0;
        foreach (var recN in m_currentRecruits)
        {
            recN.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionWalkToLocation(recN.m_avatar, m_recruitStandPositions[i].position, m_navMeshArea, true), true);

            recN.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionFaceDirection(recN.m_avatar, m_recruitStandPositions[i], true, m_recruitStandPositions[i].position, 5.0f, 2.5f), false);

            i++;
        }
    }

    /// <summary>
    /// Moves the chosen candidate to the focus position and updates the panels; null clears the
    /// selection. A previously focused candidate walks back to the stand slot at its lineup index,
    /// unless it is the one being chosen again. A non-null cmd must belong to a shown Pairing,
    /// since the info panel reads its avatar.
    /// </summary>
    private void OnSelectRecruit(CrewMemberData cmd)
    {
        if (m_currentlyForwardRecruit != null)
        {
            if (m_currentlyForwardRecruit.m_data != cmd)
            {
                // put back the previous selected one
                int index = m_currentRecruits.IndexOf(m_currentlyForwardRecruit);

                m_currentlyForwardRecruit.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionWalkToLocation(m_currentlyForwardRecruit.m_avatar, m_recruitStandPositions[index].position, m_navMeshArea, true), true);
                m_currentlyForwardRecruit.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionFaceDirection(m_currentlyForwardRecruit.m_avatar, m_recruitStandPositions[index], true, m_recruitStandPositions[index].position, 5.0f, 2.5f), false);
            }

            m_currentlyForwardRecruit = null;
        }

        // set up the new pairing
        foreach (var recN in m_currentRecruits)
        {
            if (recN.m_data == cmd)
            {
                m_currentlyForwardRecruit = recN;
            }
        }

        // update the summary view
        if (cmd != null)
        {
            m_crewInfoPanel.SetDisplayedCrewMemberDefault(cmd, m_currentlyForwardRecruit.m_avatar);
            m_crewInfoPanel.gameObject.SetActive(true);
        }
        else
        {
            m_crewInfoPanel.gameObject.SetActive(false);
        }

        // Summary mode follows the tab: 0 is generated recruits, 1 rescued, anything else
        // imported.
        if (m_currentTabIndex == 0)
        {
            m_recruitmentSummary.SetSelected(cmd, RecruitmentCrewInfoPanel.Mode.Recruit);
        }
        else if (m_currentTabIndex == 1)
        {
            m_recruitmentSummary.SetSelected(cmd, RecruitmentCrewInfoPanel.Mode.Rescued);
        }
        else
        {
            m_recruitmentSummary.SetSelected(cmd, RecruitmentCrewInfoPanel.Mode.Import);
        }

        // highlight this button
        foreach (var go in m_createdButtons)
        {
            var but = go.GetComponent<BattleStationCrewPanel>();
            // Only the button for cmd stays highlighted; with null, none does.
            but.SetHighlighted(but.GetCrewMember() == cmd);
        }

        //start the move to the focus location
        if(m_currentlyForwardRecruit != null)
        {
            m_currentlyForwardRecruit.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionWalkToLocation(m_currentlyForwardRecruit.m_avatar, m_focusPosition.position, m_navMeshArea, true), true);

            m_currentlyForwardRecruit.m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionFaceDirection(m_currentlyForwardRecruit.m_avatar, m_focusPosition, true, m_focusPosition.position, 5.0f, 2.5f), false);
        }
    }

    /// <summary>
    /// Handles a recruit confirmed in the summary panel. The matching candidate walks off through
    /// the success position and the current tab's lineup is rebuilt; on tab 0, UpdateRoles drops
    /// the recruit now in the crew and tops up. Then the crew spawner refreshes.
    /// </summary>
    private void OnRecruitCrewMember(CrewMemberData cmd)
    {
        Pairing toMove = null;
        foreach (var recN in m_currentRecruits)
        {
            if (recN.m_data == cmd)
            {
                toMove = recN;
            }
        }

        if (toMove != null)
        {
            RemoveSuccess(toMove);
        }

        // Cleared before OnSelectRecruit so it does not try to walk the removed Pairing back,
        // whose IndexOf would now be -1.
        m_currentlyForwardRecruit = null;
        OnSelectRecruit(null);
        SetTab(m_currentTabIndex);

        JalreFen.Singleton<BattleStationCrewSpawner>.Instance.Refresh();
    }
}
