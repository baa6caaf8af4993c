/*
 * Central in-mission controller holding crew selection, tagging mode, cinematic mode and the
 * counters that hide the UI and block controls. Start spawns the player ship and then the crew. It
 * then wires crew clicks, walk-collider clicks and right-clicks to selection and walk orders,
 * which means the ship must exist before the crew spawns and before walk colliders are read. Items
 * added through RegisterInteractive get click handling. Each frame, Update syncs the letterbox
 * overlay, drops a selection that can no longer be selected, and cancels an abort request in areas
 * that block call-in skills. Update also pushes the selected crew member's state to every
 * interactive item, every walk collider and the station panel.
 */
using System.Collections.Generic;
using Common;
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class ContextControl : Singleton<ContextControl>
{
    [SerializeField]
        private GameObject m_crewmanIsSelectedNode;
    
    [SerializeField]
        private GameObject m_noCrewmanIsSelectedNode;
    
    [SerializeField]
        private GameObject m_taggingModeEnable;

    [SerializeField]
        private PlayerShipSpawner m_shipSpawner;

    [SerializeField]
        private CrewSpawner m_crewSpawner;

    [SerializeField]
        private UIInteractionFilterHookToEvent m_rightClickEventHook;

    [SerializeField]
        private Camera m_mainCamera;

    [SerializeField]
        private Camera m_main2DUICamera;

    [SerializeField]
        private TagManager m_tagManager;

    [SerializeField]
        private StationPanelSwitcher m_stationPanelDisplay;

    [SerializeField]
        private PathPreview m_pathPreview;

    [SerializeField]
        private PathPreview m_pathPreviewOther;

    /// <summary>
    /// Items added by RegisterInteractive. Update refreshes each one's interactivity every frame,
    /// and ClickInteractive stays subscribed to each listed item's OnClick.
    /// </summary>
    private List<InteractiveItem> m_allInteractiveItems = new List<InteractiveItem>();

    [SerializeField]
        private GameObject m_taggingModeEnableHierarchy;

    [SerializeField]
        private GameObject m_taggingModeDisableHierarchy;

    [SerializeField]
        private GameObject m_blockGameControls;

    [SerializeField]
        private Transform m_tagMarkerHierarchy;

    [SerializeField]
        private GameObject m_uiHideHierarchy;

    /// <summary>
    /// Set active or inactive together with the cutscene UI visibility in
    /// ShowInGameCutsceneHiddenUI.
    /// </summary>
    [SerializeField]
        private GameObject[] m_hideElementsWhileInCutscene;

    [SerializeField]
        private Camera m_mainOutlineCamera;

    [SerializeField]
        private LayerMask m_outlineLayer;

    [SerializeField]
        private MissionEndDetection m_missionEndDetection;

    [SerializeField]
        private ShipProximityScanner m_scanner;

    [SerializeField]
        private GameObject m_cinematicLetterBoxOverlay;

    [SerializeField]
        private SharedMaterialHolder m_sharedMaterialHolder;

    private LandableStation m_athenaStationBase;
    
    private CharacterAvatar m_currentlySelectedAvatar;
    
    private bool m_isInTaggingMode;
    
    /// <summary>
    /// Number of outstanding LockTaggingMode(true) calls; while it is nonzero, SetTaggingMode
    /// ignores every request.
    /// </summary>
    private int m_lockTaggingRequests;

    private bool m_hasRequestedAbortMission = false;

    /// <summary>
    /// Number of outstanding SetBlockControls(true) calls. The control blocker stays active until
    /// this returns to zero.
    /// </summary>
    private int m_gameControlBlockReqs = 0;

    private bool m_isInMovementMode;

    private bool m_isInSelectionMode;

    private bool m_shouldShowUIOverlays;

    private bool m_shouldShowSystemUIOverlays = true;

    /// <summary>
    /// Camera mode saved on entering tagging mode and restored on leaving it.
    /// </summary>
    private ShipCameraController.CameraMode m_lastCameraMode;

    /// <summary>
    /// Panel name that, when non-empty, Update shows instead of the carried item's own panel.
    /// </summary>
    private string m_carryableItemPanelOverride;

    /// <summary>
    /// Tracks what the letterbox overlay currently shows. m_shouldBeInCinematicMode holds the
    /// requested state, and Update copies it here so the overlay is toggled only when the request
    /// changes.
    /// </summary>
    private bool m_isInCinematicMode;

    private bool m_shouldBeInCinematicMode;

    /// <summary>
    /// Net count of SetHideUI(true) calls minus SetHideUI(false) calls. The UI hierarchy is hidden
    /// while it is above zero.
    /// </summary>
    private int m_hideUICounter;

    public void SetAthenaStation(LandableStation athena)
    {
        m_athenaStationBase = athena;
    }

    public LandableStation GetAthenaStation()
    {
        return m_athenaStationBase;
    }
    
    public Transform GetTagMarkerHierarchy()
    {
        return m_tagMarkerHierarchy;
    }

    public bool IsStationPanelShowing()
    {
        return m_stationPanelDisplay.IsStationPanelShowing();
    }

    /// <summary>
    /// The tagging-mode hierarchy is changed only while tagging mode is on, so showing the UI again
    /// cannot turn it on when tagging is off. The listed cutscene elements follow isShowing
    /// unconditionally.
    /// </summary>
    public void ShowInGameCutsceneHiddenUI(bool isShowing)
    {
        if (!isShowing && m_isInTaggingMode)
        {
            m_taggingModeEnableHierarchy.SetActive(false);
        }
        else if (isShowing && m_isInTaggingMode)
        {
            m_taggingModeEnableHierarchy.SetActive(true);
        }
        foreach(var go in m_hideElementsWhileInCutscene)
        {
            go.SetActive(isShowing);
        }
    }

    /// <summary>
    /// Puts the UI in its starting state, with tagging off and nobody selected, then spawns the
    /// ship and the crew.
    /// </summary>
    private void Start()
    {
        m_taggingModeEnableHierarchy.SetActive(false);
        m_taggingModeDisableHierarchy.SetActive(true);
        m_noCrewmanIsSelectedNode.SetActive(true);
        m_crewmanIsSelectedNode.SetActive(false);
        m_shipSpawner.Spawn();
        // The crew spawner reads ship systems from the ship spawner, so the ship must be spawned
        // first.
        m_crewSpawner.Spawn(m_shipSpawner);

        foreach(var ca in m_crewSpawner.GetAllCrew())
        {
            // Each lambda captures its own local copy, so a click selects the avatar its handler
            // was attached to.
            CharacterAvatar thisCa = ca;
            ca.GetSelectable().OnClick += () => { SelectCrewCharacter(thisCa); };
        }

        foreach(var nma in m_shipSpawner.GetShipSystems().GetWalkColliders())
        {
            WalkCollider targ = nma;
            // The handler passes its own collider along so the walk order knows which nav mesh
            // area was clicked.
            nma.OnClickWalk += (Vector3 x) => { ClickWalk(x, targ); };
        }

        // Any right-click reported by this hook clears the selection.
        m_rightClickEventHook.OnAction += () => { SelectCrewCharacter(null); };
    }

    /// <summary>
    /// Each call also adds or removes one hide-UI count, so true and false calls need to be paired.
    /// The letterbox overlay itself changes in the next Update.
    /// </summary>
    public void SetCinematicMode(bool cinematic)
    {
        m_shouldBeInCinematicMode = cinematic;
        SetHideUI(cinematic);
    }

    public bool IsInMovementMode()
    {
        return m_isInMovementMode;
    }

    public bool IsInSelectionMode()
    {
        return m_isInSelectionMode;
    }

    public void SetIsInSelectionMode(bool isInSelectionMode)
    {
        m_isInSelectionMode = isInSelectionMode;
    }

    public void SetIsInMovementMode(bool isInMovementMode)
    {
        m_isInMovementMode = isInMovementMode;
    }

    /// <summary>
    /// Outlines are shown by letting the outline camera render only the outline layer; a mask of 0
    /// makes it render nothing.
    /// </summary>
    public void SetShouldShowOutlines(bool enabled)
    {
        if (enabled)
        {
            m_mainOutlineCamera.cullingMask = m_outlineLayer.value;
        }
        else
        {
            m_mainOutlineCamera.cullingMask = 0;
        }
    }

    /// <summary>
    /// Reference-counted. For example, two hide calls and one show call leave the counter at 1 and
    /// the UI hidden; a second show brings it to 0 and reveals the UI.
    /// </summary>
    public void SetHideUI(bool hide)
    {
        if (hide)
        {
            m_hideUICounter += 1;
        }
        else
        {
            m_hideUICounter -= 1;
        }
        if (m_hideUICounter > 0)
        {
            m_uiHideHierarchy.SetActive(false);
        }
        else
        {
            m_uiHideHierarchy.SetActive(true);
        }
    }

    /// <summary>
    /// Also reference-counted. The blocker is activated on every block call but deactivated only
    /// when the count returns exactly to zero.
    /// </summary>
    public void SetBlockControls(bool block)
    {
        if (block)
        {
            ++m_gameControlBlockReqs;
            m_blockGameControls.SetActive(true);
        }
        else
        {
            --m_gameControlBlockReqs;
            if (m_gameControlBlockReqs == 0)
            {
                m_blockGameControls.SetActive(false);
            }
        }
    }

    public void SetShouldShowUIOverlays(bool showUIOverlays)
    {
        m_shouldShowUIOverlays = showUIOverlays;
    }

    public bool GetShouldShowUIOverlays()
    {
        return m_shouldShowUIOverlays;
    }

    public void SetShouldShowSystemUIOverlays(bool showSystemUIOverlays)
    {
        m_shouldShowSystemUIOverlays = showSystemUIOverlays;
    }

    public bool GetShouldShowSystemUIOverlays()
    {
        return m_shouldShowSystemUIOverlays;
    }

    /// <summary>
    /// A walk click issues an order only when someone is selected. The clicked collider supplies
    /// the nav mesh area for the order.
    /// </summary>
    private void ClickWalk(Vector3 target, WalkCollider nma)
    {
        if (m_currentlySelectedAvatar != null)
        {
            m_currentlySelectedAvatar.GetInMissionController().GiveWalkOrder(target, nma.GetNavMeshArea());
        }
    }

    public bool HasRequestedAbortMission()
    {
        return m_hasRequestedAbortMission;
    }

    /// <summary>
    /// Flipping the request re-evaluates the return-to-base objective immediately.
    /// </summary>
    public void ToggleAbortMission()
    {
        m_hasRequestedAbortMission = !m_hasRequestedAbortMission;
        Singleton<ObjectiveManager>.Instance.CheckReturnToBaseObjective();
    }

    public TagManager GetTagManager()
    {
        return m_tagManager;
    }

    public CrewSpawner GetCrewSpawner()
    {
        return m_crewSpawner;
    }

    public Camera GetMainCamera()
    {
        return m_mainCamera;
    }

    public Camera GetMainUICamera()
    {
        return m_main2DUICamera;
    }

    public PathPreview GetPathPreview()
    {
        return m_pathPreview;
    }

    public PathPreview GetPathPreviewOther()
    {
        return m_pathPreviewOther;
    }

    /// <summary>
    /// Builds an interaction contract for the selected crew member when the item offers that
    /// character an option. A null option means nothing is offered, and the click is ignored.
    /// </summary>
    private void ClickInteractive(InteractiveItem ii)
    {
        if (m_currentlySelectedAvatar != null)
        {
            var ios = ii.GetInteraction(m_currentlySelectedAvatar);

            if (ios != null)
            {
                var ic = ii.CreateContract(m_currentlySelectedAvatar, ios);

                m_currentlySelectedAvatar.GetInMissionController().GiveInteractionOrder(ic);
            }
        }
    }

    public void ToggleTaggingMode()
    {
        SetTaggingMode(!m_isInTaggingMode);
    }

    public bool IsInTaggingMode()
    {
        return m_isInTaggingMode;
    }

    /// <summary>
    /// Ignored while any lock is held, and otherwise acts only when the mode actually changes.
    /// Entering tagging mode hides both selection nodes and saves the current camera mode before
    /// switching to the tagging camera. Leaving it restores the selection nodes from the current
    /// selection and restores the saved camera mode.
    /// </summary>
    public void SetTaggingMode(bool to)
    {
        if (m_lockTaggingRequests != 0)
            return;

        if (to != m_isInTaggingMode)
        {
            m_taggingModeEnableHierarchy.CustomActivate(to);

            m_taggingModeDisableHierarchy.SetActive(!to);

            m_isInTaggingMode = to;
            m_taggingModeEnable.SetActive(to);

            if (!to)
            {
                var isSelected = (m_currentlySelectedAvatar != null);

                m_crewmanIsSelectedNode.SetActive(isSelected);
                m_noCrewmanIsSelectedNode.SetActive(!isSelected);
            }
            else
            {
                m_crewmanIsSelectedNode.SetActive(false);
                m_noCrewmanIsSelectedNode.SetActive(false);
            }

            m_tagManager.SetTaggingMode(to);

            if (to)
            {
                // Must be read before SetCameraMode on the next line, or the saved mode would
                // already be TaggingMode.
                m_lastCameraMode = m_shipSpawner.GetShipSystems().GetCameraController().GetMode();
                m_shipSpawner.GetShipSystems().GetCameraController().SetCameraMode(ShipCameraController.CameraMode.TaggingMode);
            }
            else
            {
                m_shipSpawner.GetShipSystems().GetCameraController().SetCameraMode(m_lastCameraMode);
            }
        }
    }

    /// <summary>
    /// Each lock must be matched by an unlock; tagging requests resume only when the count is back
    /// to zero.
    /// </summary>
    public void LockTaggingMode(bool locked)
    {
        if (locked)
        {
            ++m_lockTaggingRequests;
        }
        else
        {
            --m_lockTaggingRequests;
        }
    }

    public CharacterAvatar GetCurrentlySelectedCrewCharacter()
    {
        return m_currentlySelectedAvatar;
    }

    /// <summary>
    /// Selecting the already selected avatar does nothing. On a change, the old avatar's outline is
    /// cleared before the field is overwritten. The audio cue and the selection nodes then follow
    /// whether the new value is null.
    /// </summary>
    public void SelectCrewCharacter(CharacterAvatar ca)
    {
        if (m_currentlySelectedAvatar != ca)
        {
            GetPathPreview().SetShowing(false);
            GetPathPreview().StopFlashing();

            if (m_currentlySelectedAvatar != null)
            {
                m_currentlySelectedAvatar.GetOutlines().SetSelected(false);
            }

            m_currentlySelectedAvatar = ca;

            if (m_currentlySelectedAvatar != null)
            {
                WingroveRoot.Instance.PostEvent("CLICK_SELECT_CREW");

                m_currentlySelectedAvatar.GetOutlines().SetSelected(true);
                m_crewmanIsSelectedNode.SetActive(true);
                m_noCrewmanIsSelectedNode.SetActive(false);
            }
            else
            {
                WingroveRoot.Instance.PostEvent("CLICK_DESELECT_CREW");
                m_crewmanIsSelectedNode.SetActive(false);
                m_noCrewmanIsSelectedNode.SetActive(true);

                GetPathPreview().SetShowing(false);
                GetPathPreviewOther().SetShowing(false);
            }
        }
    }

    public void SetCarryableItemOverride(string panelOverride)
    {
        this.m_carryableItemPanelOverride = panelOverride;
    }

    private void Update()
    {
        if (this.m_shouldBeInCinematicMode != this.m_isInCinematicMode)
        {
            this.m_isInCinematicMode = this.m_shouldBeInCinematicMode;
            this.m_cinematicLetterBoxOverlay.CustomActivate(this.m_isInCinematicMode);
        }

        // A selected avatar that reports it cannot be selected is deselected this frame, which
        // also hides both path previews.
        if(m_currentlySelectedAvatar != null && !m_currentlySelectedAvatar.CanSelect())
        {
            SelectCrewCharacter(null);
        }

        // An abort request is switched back off whenever the current area blocks call-in skills.
        // The toggle also re-checks the return-to-base objective.
        if(m_hasRequestedAbortMission == true)
        {
            if(Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData().BlocksCallInSkills())
            {
                ToggleAbortMission();
            }
        }

        if(m_currentlySelectedAvatar != null)
        {
            // The character counts as non-interactive while seated at a station it cannot leave or
            // is locked to. In that case every item is set non-interactive and no walk collider
            // allows walking.
            bool isInteractive = true;

            if(m_currentlySelectedAvatar.GetInMissionController().GetCurrentStation() != null)
            {
                if(m_currentlySelectedAvatar.GetInMissionController().GetCurrentStation().CanLeaveStation() == false ||
                        m_currentlySelectedAvatar.GetInMissionController().IsLockedToStation() == true)
                {
                    isInteractive = false;
                }
            }

            foreach(var ii in m_allInteractiveItems)
            {
                if (isInteractive == true)
                {
                    ii.SetInteractive(m_currentlySelectedAvatar);
                }
                else
                {
                    ii.SetNotInteractive();
                }
            }

            var nmas = m_shipSpawner.GetShipSystems().GetWalkColliders();

            // Areas outside the ship also need the tutorial setting to allow external movement.
            // For example, with isInteractive true and m_blockExternalMovement true, external
            // areas get false and internal ones get true.
            bool externalMovementOkay = !JalreFen.Singleton<GameFeatureBlockSettings>.Instance.GetTutorialBlockSettingDetails().m_blockExternalMovement;

            foreach(var nma in nmas)
            {
                if (nma.GetNavMeshArea().IsExternalToShip())
                {
                    nma.SetCanWalk(isInteractive && externalMovementOkay);
                }
                else
                {
                    nma.SetCanWalk(isInteractive);
                }
            }

            // Panel priority is the fully seated station's panel, then the override name if set,
            // then the carried item's panel, and otherwise null.
            var stat = m_currentlySelectedAvatar.GetInMissionController().GetCurrentStationFullySeated();

            if(stat != null)
            {
                m_stationPanelDisplay.SetCurrentStationPanel(stat.GetUIPanelReference(), m_currentlySelectedAvatar);
            }
            else
            {
                var ca = m_currentlySelectedAvatar.GetInMissionController().GetCurrentCarriedItem();

                if(ca != null)
                {
                    if(!string.IsNullOrEmpty(this.m_carryableItemPanelOverride))
                    {
                        m_stationPanelDisplay.SetCurrentStationPanel(this.m_carryableItemPanelOverride, m_currentlySelectedAvatar);
                    }
                    else
                    {
                        m_stationPanelDisplay.SetCurrentStationPanel(ca.GetUIPanelReference(), m_currentlySelectedAvatar);
                    }
                }
                else
                {
                    m_stationPanelDisplay.SetCurrentStationPanel(null, m_currentlySelectedAvatar);
                }
            }
        }
        else
        {
            // With no selection, nothing is interactive, nobody can walk and the station panel is
            // cleared.
            foreach(var ii in m_allInteractiveItems)
            {
                ii.SetNotInteractive();
            }

            foreach(var nma in m_shipSpawner.GetShipSystems().GetWalkColliders())
            {
                nma.SetCanWalk(false);
            }

            m_stationPanelDisplay.SetCurrentStationPanel(null, m_currentlySelectedAvatar);
        }
    }

    /// <summary>
    /// RemoveInteractive undoes both steps. An item registered twice is listed and subscribed
    /// twice.
    /// </summary>
    public void RegisterInteractive(InteractiveItem ii)
    {
        m_allInteractiveItems.Add(ii);
        ii.OnClick += ClickInteractive;
    }

    public void RemoveInteractive(InteractiveItem ii)
    {
        m_allInteractiveItems.Remove(ii);
        ii.OnClick -= ClickInteractive;
    }

    public PlayerShipSpawner GetShipSpawner()
    {
        return m_shipSpawner;
    }

    public MissionEndDetection GetMissionEndDetection()
    {
        return m_missionEndDetection;
    }

    public ShipProximityScanner GetScanner()
    {
        return m_scanner;
    }
}
