/*
 * Static builders shared by the hub tests. They load the boot systems with a new campaign save,
 * give the player a UI camera and a mouse to click through, make small labelled buttons and quads,
 * and assemble the briefing and debriefing rooms. CampaignMap and Campaign make the data assets
 * those rooms show, and BriefingStrings supplies text for keys they name. UICamera is shared
 * static state: AddUICameraAndMouseFilter sets it, and Click and the navigation built by
 * LoadDebriefingRoom read whichever camera was set last. LoadDebriefingRoom needs an already
 * loaded BriefingRoom, because it reuses that room's screen controller.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;

/// Shared builders for the hub (BattleStation) scene: the systems and a new campaign, the UI camera
/// and mouse the player clicks through, small UI parts, and the hub's briefing room.
public static class HubScene
{
    // ---- the systems the boot scene leaves, the game's text, and a new campaign save in slot 1. With
    // crewAvatarPrefab, the crew's catalogues too, and crew portraits taken of that avatar. ----
    public static void LoadSystemsAndCampaign(CampaignData campaign, CrewRoleTypeData[] roles, (string key, string text)[] strings,
        System.Func<GameObject> crewAvatarPrefab = null)
    {
        // Everything goes onto one systems object within a single load. The catalogue and save
        // calls that follow depend on those components being present.
        EngineLoop.LoadObjects(() =>
        {
            // The system prefab outlives scene loads, as its loader makes it.
            GameObject systems = new GameObject("SystemPrefab");
            Object.DontDestroyOnLoad(systems);
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<PoolManager>();
            systems.AddComponent<TexturePool>();
            systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systems.AddComponent<LanguageCatalogue>();
            systems.AddComponent<ShipUpgradeEquippableCatalogue>();
            systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200, 300 });
            systems.AddComponent<CurrentGameState>();
            // The system data and the main campaign save are separate containers on the same
            // object.
            systems.AddComponent<SaveTypeAccess>().Set("m_systemData", systems.AddComponent<SystemDataContainer>())
                .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            // The scene loader is given a loading indicator on the same object.
            systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<MouseEventGenerator>();
            systems.AddComponent<RewiredEventGenerator>();
            // Crew catalogues are added only when an avatar prefab is given, with backstory ages
            // from 21 to 50.
            if (crewAvatarPrefab != null)
            {
                systems.AddComponent<CrewNamesCatalogue>();
                systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
                systems.AddComponent<CharacterAppearanceCatalogue>();
                systems.AddComponent<CrewEquipmentCatalogue>();
            }
            // The photo booths are placed under the systems object.
            Host.AddPhotoBooths(systems.transform);
            // This step has to follow AddPhotoBooths. GetComponentInChildren returns the first
            // avatar photo booth found on the systems object or its children, and the prefab
            // factory is called once, here.
            if (crewAvatarPrefab != null)
            {
                // Crew portraits are taken of a crew avatar.
                systems.GetComponentInChildren<CharacterAvatarPhotoBooth>().Set("m_characterPrefab", crewAvatarPrefab());
            }
        });
        // Crew looks are registered only when the crew catalogues were added.
        if (crewAvatarPrefab != null) CrewScene.RegisterCrewLooks();
        // The given key and text pairs become the Language_Main text set, and English is selected
        // after that.
        BootScene.Texts("Language_Main", strings).AddToCatalogue();
        BootScene.UseEnglish();
        foreach (CrewRoleTypeData role in roles)
        {
            role.AddToCatalogue();
        }
        // The game mode carries the campaign, the roles as its requirements, 100 starting credits
        // and a catalogued plain ship.
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign").Set("m_roleRequirements", roles).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_campaignData", campaign).Set("m_startingCredits", 100)
            .Set("m_shipUpgradeSpecification", BootScene.CataloguedPlainShip()).AddToCatalogue();
        // The order is fixed: fresh system data, then campaign slot 1 selected, then a standard
        // new save created in that slot.
        SaveTypeAccess.Instance.GetSystemData().New();
        ((SaveDataContainer)SaveTypeAccess.Instance.GetCampaignData()).SetCurrentSlot(1);
        CurrentGameState.Instance.CreateNewSaveGameStandard();
    }

    // ---- input, as the player gives it: the mouse over a UI camera looking down +z ----
    public static Camera UICamera { get; private set; }

    /// <summary>
    /// Each call makes a new camera and replaces UICamera, so clicks in a scene go through the
    /// camera added last.
    /// </summary>
    public static void AddUICameraAndMouseFilter()
    {
        GameObject cam = new GameObject("UICamera");
        // The camera sits 10 units back on z, facing +z, and is orthographic, so an object's
        // on-screen size does not depend on its depth.
        cam.transform.position = new Vector3(0, 0, -10);
        UICamera = cam.AddComponent<Camera>();
        UICamera.orthographic = true;
        // ~0 sets every bit of the layer mask, so raycasts hit colliders on all layers, and the
        // mouse filter is given a mask-all filter as well.
        cam.AddComponent<UIInteractionCamera>().Set("m_camera", UICamera).Set("m_raycastLayers", (LayerMask)~0);
        cam.AddComponent<UIInteractionFilterStandardMouse>().Set("m_autoAddRemoveMouse", true)
            .Set("m_filterMask", cam.AddComponent<UIInteractionFilterMaskAll>());
    }

    public static void Click(Component button)
    {
        // The pointer comes from elsewhere, so a button clicked before is entered afresh.
        Input.SetMousePosition(new Vector3(-1000, -1000, 0));
        EngineLoop.Frame();
        Input.SetMousePosition(UICamera.WorldToScreenPoint(button.transform.position));
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        // The click lands in the late update; what waits on it carries on the next frame.
        EngineLoop.Frame();
    }

    /// <summary>
    /// The new object comes from Host.Empty under the parent, and the component is added to that
    /// object.
    /// </summary>
    public static T Child<T>(string name, Transform parent) where T : Component
    {
        return Host.Empty(name, parent).AddComponent<T>();
    }

    public static BriefLabel Label(string name, Transform parent)
    {
        return Child<BriefLabel>(name, parent);
    }

    /// <summary>
    /// Each quad gets a material of its own on the Unlit shader, so no two quads share one.
    /// </summary>
    public static MeshRenderer Quad(string name, Transform parent)
    {
        MeshRenderer r = Child<MeshRenderer>(name, parent);
        r.sharedMaterial = new Material(Shader.Find("Unlit"));
        return r;
    }

    /// <summary>
    /// A button with a 1.5 by 1 collider, a label for its text, a background sprite, a bump node
    /// and a hover child.
    /// </summary>
    public static TwoStateButton Button(GameObject on)
    {
        on.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 0.1f);
        return on.AddComponent<TwoStateButton>().Set("m_textSetter", Label("Text", on.transform))
            .Set("m_backgroundSprite", on.AddComponent<tk2dSprite>()).Set("m_textSetterBumpNode", Host.Empty("Bump", on.transform).transform)
            .Set("m_hoverHierarchy", Host.Empty("Hover", on.transform));
    }

    /// <summary>
    /// Placed by local position, so the button sits relative to its parent.
    /// </summary>
    public static TwoStateButton Button(string name, Transform parent, Vector3 position)
    {
        GameObject go = Host.Empty(name, parent);
        go.transform.localPosition = position;
        return Button(go);
    }

    // ---- the briefing room of the hub: its missions, champions, play button and route map over the
    // given areas; addCrewSpawner adds the hub's crew spawner under the hub. ----
    public class BriefingRoom
    {
        /// <summary>
        /// Title, Text, Credits, Research and ChampionName are the same labels the screen
        /// controller writes into, so a test can read what it shows.
        /// </summary>
        public BriefingScreenController Screen;
        public LayoutGrid Missions, Champions;
        public TwoStateButton Play;
        public BriefLabel Title, Text, Credits, Research, ChampionName;
        public CampaignMapRoutePreviewDisplay Map;
        public GameObject Selected, ChampionSelected;

        /// <summary>
        /// Mission buttons are read by their order in the mission grid.
        /// </summary>
        public TwoStateButton MissionButton(int i) { return Missions.transform.GetChild(i).GetComponent<TwoStateButton>(); }
        /// <summary>
        /// Returns the text the Title label of the mission at that index currently holds.
        /// </summary>
        public string MissionTitle(int i) { return Missions.transform.GetChild(i).Find("Title").GetComponent<BriefLabel>().Text; }
        // What the map drew, by the prefab each copy came from.
        public string[] Drawn() { return Map.transform.Cast<Transform>().Select(t => t.name).Where(n => n.EndsWith("(Clone)")).OrderBy(n => n).ToArray(); }
    }

    /// <summary>
    /// addCrewSpawner is called in every case, as the last step of the load, with the hub root, so
    /// it must not be null.
    /// </summary>
    public static BriefingRoom LoadBriefingRoom(AreaData[] areas, System.Action<Transform> addCrewSpawner)
    {
        BriefingRoom b = new BriefingRoom();
        // Each mission button has two risk icons plus rescue, champion, replay and critical icons,
        // laid out by a grid of their own.
        GameObject missionButton = EngineLoop.BuildPrefab("MissionButton", root =>
        {
            Button(root);
            Transform icons = Host.Empty("Icons", root.transform).transform;
            root.AddComponent<MissionSelectionButton>().Set("m_titleText", Label("Title", root.transform))
                .Set("m_riskHierarchies", new[] { Child<SetActiveWrapper>("Risk0", icons), Child<SetActiveWrapper>("Risk1", icons) })
                .Set("m_rescue", Child<SetActiveWrapper>("Rescue", icons)).Set("m_champion", Child<SetActiveWrapper>("Champion", icons))
                .Set("m_replay", Child<SetActiveWrapper>("Replay", icons)).Set("m_critical", Child<SetActiveWrapper>("Critical", icons))
                .Set("m_iconLayoutGrid", icons.gameObject.AddComponent<LayoutGrid>());
        });
        // Each champion button shows a name, a defeated marker and a portrait quad.
        GameObject championButton = EngineLoop.BuildPrefab("ChampionButton", root =>
        {
            Button(root);
            root.AddComponent<BriefingChampionInfo>().Set("m_championName", Label("Name", root.transform))
                .Set("m_defeatedHierarchy", Host.Empty("Defeated", root.transform)).Set("m_portraitRenderer", Quad("Portrait", root.transform));
        });
        // Ordinary jump lanes and the fastest route use separate prefabs, so Drawn can tell their
        // copies apart by name, as in SafeLane(Clone) and FastLane(Clone).
        GameObject lane = EngineLoop.BuildPrefab("SafeLane", root => root.AddComponent<CampaignMapJumpLaneDisplay>().Set("m_lineRenderer", root.AddComponent<LineRenderer>()));
        GameObject fastLane = EngineLoop.BuildPrefab("FastLane", root => root.AddComponent<CampaignMapJumpLaneDisplay>().Set("m_lineRenderer", root.AddComponent<LineRenderer>()));

        EngineLoop.LoadObjects(() =>
        {
            AddUICameraAndMouseFilter();
            Transform hub = new GameObject("Hub").transform;

            Transform room = Host.Empty("BriefingScreen", hub).transform;
            // Missions stack in one column, 2 units apart, from (-5, 3); champions do the same
            // from (5, 3); Play sits below them at (0, -4).
            b.Missions = Child<LayoutGrid>("MissionList", room).Set("m_maxColumns", 1).Set("m_fixedSpacingY", 2f);
            b.Missions.transform.localPosition = new Vector3(-5, 3, 0);
            b.Champions = Child<LayoutGrid>("ChampionList", room).Set("m_maxColumns", 1).Set("m_fixedSpacingY", 2f);
            b.Champions.transform.localPosition = new Vector3(5, 3, 0);
            b.Play = Button("Play", room, new Vector3(0, -4, 0));
            b.Selected = Host.Empty("MissionSelected", room);
            b.ChampionSelected = Host.Empty("ChampionSelected", room);

            // The map: one node per area, two route cameras each with a target group.
            Transform mapRoot = Host.Empty("Map", room).transform;
            // One map node per area, in the order the areas are given.
            CampaignMapRoutePreviewDisplay.AreaConfig[] configs = areas.Select((a, i) => new CampaignMapRoutePreviewDisplay.AreaConfig
            {
                m_area = a, m_node = Host.Empty("Node_" + a.name, mapRoot).transform
            }).ToArray();
            // Nodes are 10 apart along x at y = 20, so five areas sit at x = 0, 10, 20, 30 and 40.
            for (int i = 0; i < configs.Length; i++) configs[i].m_node.localPosition = new Vector3(i * 10, 20, 0);
            // The node, danger, home and target markers are plain prefabs, and the two route
            // cameras pair with the two target groups.
            b.Map = mapRoot.gameObject.AddComponent<CampaignMapRoutePreviewDisplay>().Set("m_areas", configs)
                .Set("m_overviewCamera", Host.Empty("Overview", mapRoot)).Set("m_routeCameras", new[] { Host.Empty("Route0", mapRoot), Host.Empty("Route1", mapRoot) })
                .Set("m_targetGroups", new[] { Child<CinemachineTargetGroup>("Group0", mapRoot), Child<CinemachineTargetGroup>("Group1", mapRoot) })
                .Set("m_lineDisplayPrefab", lane).Set("m_lineDisplayPrefabFastestRoute", fastLane)
                .Set("m_nodeDisplayPrefab", EngineLoop.NewPrefab("Node")).Set("m_dangerousNodeDisplayPrefab", EngineLoop.NewPrefab("Danger"))
                .Set("m_homeBaseDisplayNodePrefab", EngineLoop.NewPrefab("Home")).Set("m_targetDisplayNodePrefab", EngineLoop.NewPrefab("Target"))
                .Set("m_routeMaterialsToScroll", new Material[0]);

            // The assignments inside the chain keep handles to labels the controller also holds,
            // so tests can read what it writes.
            b.Screen = room.gameObject.AddComponent<BriefingScreenController>()
                .Set("m_buttonLayoutControl", b.Missions).Set("m_missionButtonPrefab", missionButton).Set("m_missionSelectedHierarchy", b.Selected)
                .Set("m_briefingText", b.Text = Label("Briefing", room)).Set("m_missionTitleText", b.Title = Label("MissionTitle", room))
                .Set("m_missionAdditionalText", Label("Additional", room)).Set("m_playMissionButton", b.Play)
                .Set("m_missionRewardCreditsText", b.Credits = Label("Credits", room)).Set("m_missionRewardResearchText", b.Research = Label("Research", room))
                .Set("m_riskObjects", new[] { Host.Empty("RiskLow", room), Host.Empty("RiskHigh", room) })
                .Set("m_movementArea", Child<BattleStationCrewMovementArea>("Walk", room).Set("m_startingPositions", new Transform[0]).Set("m_walkPositions", new Transform[0]))
                .Set("m_championIsSelectedHierarchy", b.ChampionSelected).Set("m_championThreatLevels", new GameObject[0])
                .Set("m_championName", b.ChampionName = Label("ChampionName", room)).Set("m_championDescription", Label("ChampionDescription", room))
                .Set("m_championRewardResearch", Label("ChampionResearch", room)).Set("m_championRewardFunds", Label("ChampionFunds", room))
                .Set("m_championButtonPrefab", championButton).Set("m_championButtonLayout", b.Champions).Set("m_mapRouteDisplay", new[] { b.Map })
                .Set("m_backButtonHook", Child<UIInteractionFilterHookToEvent>("Back", room)).Set("m_hologramObjectTransform", Host.Empty("Hologram", room).transform)
                .Set("m_hologramObjectText", Label("HologramText", room)).Set("m_hologramPortrait", Quad("HologramPortrait", room))
                .Set("m_hologramMainMesh", Quad("HologramMesh", room)).Set("m_crewNotFullMessage", Host.Empty("CrewNotFull", room));
            addCrewSpawner(hub);
        });
        return b;
    }

    // ---- the debriefing room of the hub, with the rest of the hub its end hands back to. The
    // variations: the skill and crew result prefabs (bare prefabs unless given), the returning crew's
    // start and end positions (none unless returningCrew), and the hub's own equipment catalogue
    // (left out where the systems already hold one). ----
    public class DebriefingRoom
    {
        /// <summary>
        /// The flow and screen controllers the test drives, with the grids and markers whose state
        /// it checks.
        /// </summary>
        public BattleStationGameFlow Flow;
        public DebriefingScreenController Screen;
        public TwoStateButton Continue;
        public LayoutGrid Objectives, OptionalObjectives, Unlocks, Crew, Skills;
        public GameObject ContinueShown, ShipReturned, ShipDestroyed;
        /// <summary>
        /// The number of entries laid out in a grid.
        /// </summary>
        public int Count(LayoutGrid grid) { return grid.transform.childCount; }
    }

    /// <summary>
    /// The briefing room must already be loaded. Its screen controller goes to the debrief
    /// controller and the game flow, and it also gets the UIScreen of the briefing area.
    /// </summary>
    public static DebriefingRoom LoadDebriefingRoom(BriefingRoom briefing, System.Func<GameObject> skillResultPrefab = null,
        System.Func<GameObject> crewResultPrefab = null, bool returningCrew = false, bool equipmentCatalogue = true)
    {
        DebriefingRoom d = new DebriefingRoom();
        // One objective prefab serves both the required and the optional objective results.
        GameObject objective = EngineLoop.BuildPrefab("ObjectiveResult", root => root.AddComponent<DebriefingObjectiveDisplay>()
            .Set("m_descriptionText", Label("Description", root.transform)).Set("m_successHierarchy", Host.Empty("Success", root.transform))
            .Set("m_failureHierarchy", Host.Empty("Failure", root.transform)).Set("m_backgroundToHide", Host.Empty("Background", root.transform))
            .Set("m_rewardsResearchHierarchy", Host.Empty("ResearchShown", root.transform)).Set("m_rewardsCreditsHierarchy", Host.Empty("CreditsShown", root.transform))
            .Set("m_researchValue", Label("Research", root.transform)).Set("m_creditsValue", Label("Credits", root.transform)));
        GameObject unlock = EngineLoop.BuildPrefab("UnlockResult", root => root.AddComponent<DebriefingUnlockGearDisplay>()
            .Set("m_descriptionText", Label("Description", root.transform)).Set("m_titleText", Label("Title", root.transform))
            .Set("m_previewDisplay", Quad("Preview", root.transform)));
        // A nav button prefab with an alert child, used for all three of the nav bar's prefab
        // slots.
        GameObject navButton = EngineLoop.BuildPrefab("NavButton", root =>
        {
            Button(root);
            GameObject alert = Host.Empty("Alert", root.transform);
            root.AddComponent<AlertNotificationDisplay>().Set("m_showHierarchy", alert).Set("m_sprite", alert.AddComponent<tk2dSprite>())
                .Set("m_spriteNames", new[] { "alert_minor", "alert_major" }).Set("m_changeSpriteByIndex", true);
        });
        EngineLoop.LoadObjects(() =>
        {
            Transform hub = new GameObject("DebriefHub").transform;
            Transform room = Host.Empty("DebriefingScreen", hub).transform;
            // The debrief screen starts inactive, and so does its Continue button, whose own
            // object is also the controller's continue-enable object.
            room.gameObject.SetActive(false);
            d.Continue = Button("Continue", room, new Vector3(3, -2, 0));
            d.ContinueShown = d.Continue.gameObject;
            d.ContinueShown.SetActive(false);
            d.Objectives = Child<LayoutGrid>("Objectives", room);
            d.OptionalObjectives = Child<LayoutGrid>("OptionalObjectives", room);
            d.Unlocks = Child<LayoutGrid>("Unlocks", room);
            // The Unlocks grid is both the scroll contents and the moving node. The thumb refers
            // back to the scroll area, which is why the area is created before its fields are
            // filled.
            Transform scroll = Host.Empty("UnlockScroll", room).transform;
            ScrollableArea scrollArea = scroll.gameObject.AddComponent<ScrollableArea>();
            scrollArea.Set("m_contentsTransform", d.Unlocks.transform).Set("m_movingNode", d.Unlocks.transform)
                .Set("m_scrollableAreaCollider", scroll.gameObject.AddComponent<BoxCollider>())
                .Set("m_thumb", Child<ScrollableThumb>("Thumb", scroll).Set("m_thumbSprite", Child<tk2dSlicedSprite>("ThumbSprite", scroll))
                    .Set("m_thumbCollider", Child<BoxCollider>("ThumbCollider", scroll)).Set("m_thumb", Host.Empty("ThumbNode", scroll).transform).Set("m_scrollableArea", scrollArea));
            d.ShipReturned = Host.Empty("ShipReturned", room);
            d.ShipDestroyed = Host.Empty("ShipDestroyed", room);
            // The mess hall music listens for the outcome; its mixer lives in the audio scene, not here.
            GameObject music = Host.Empty("MessHallMusic", hub);
            music.SetActive(false);
            Transform shipRoom = Host.Empty("ShipUpgradeScreen", hub).transform;
            // The ship upgrade screen starts inactive.
            shipRoom.gameObject.SetActive(false);
            // The ship stands in the hangar whether or not its upgrade screen is open.
            ShipGraphics ship = Child<ShipGraphics>("Ship", hub);
            ship.Set("m_livery", ship.gameObject.AddComponent<SetShipLiveryTexture>().Set("m_materialsToUpdate", new Material[0]));
            ShipUpgradeScreenController shipScreen = shipRoom.gameObject.AddComponent<ShipUpgradeScreenController>().Set("m_shipGraphics", ship)
                .Set("m_subCategorySlotPrefab", EngineLoop.NewPrefab("Slot")).Set("m_subCategorySlotPrefabLivery", EngineLoop.NewPrefab("SlotLivery"))
                .Set("m_upgradeSelectPrefab", EngineLoop.NewPrefab("Upgrade")).Set("m_upgradeSelectPrefabLiveryItem", EngineLoop.NewPrefab("UpgradeLivery"))
                .Set("m_shipRoot", ship.gameObject).Set("m_cameraRoot", Host.Empty("ShipCameras", shipRoom));

            // Results are paced with a 0.5 delay before the ship status and before the objectives.
            // The skill and crew result prefabs come from the factories when given, and are bare
            // prefabs otherwise. The returning crew gets one door start and one table end only
            // when returningCrew is set.
            d.Screen = room.gameObject.AddComponent<DebriefingScreenController>().Set("m_continueButton", d.Continue)
                .Set("m_fastForwardButton", Button("FastForward", room, new Vector3(3, 0, 0))).Set("m_continueButtonEnable", d.ContinueShown)
                .Set("m_fastForwardButtonEnable", Host.Empty("FastForwardShown", room)).Set("m_missionResultHierarchy", Host.Empty("MissionResult", room))
                .Set("m_missionObjectiveResultPrefab", objective).Set("m_missionOptionalObjectiveResultPrefab", objective)
                .Set("m_championObjectiveResultPrefab", EngineLoop.NewPrefab("ChampionResult")).Set("m_shipStatusEnable", Host.Empty("ShipStatus", room))
                .Set("m_shipStatusBackgroundHide", Host.Empty("ShipStatusBackground", room)).Set("m_shipStatusBackgroundReturned", d.ShipReturned)
                .Set("m_shipStatusBackgroundDestroyed", d.ShipDestroyed).Set("m_shipStatusDelay", 0.5f).Set("m_preObjectiveAppear", 0.5f)
                .Set("m_messHallAmbientMusic", music.AddComponent<MessHallAmbientMusic>()).Set("m_newSkillsHierarchy", Host.Empty("NewSkills", room))
                .Set("m_newSkillsObjectPrefab", skillResultPrefab != null ? skillResultPrefab() : EngineLoop.NewPrefab("SkillResult")).Set("m_crewResultHierarchy", Host.Empty("CrewResult", room))
                .Set("m_crewResultPrefab", crewResultPrefab != null ? crewResultPrefab() : EngineLoop.NewPrefab("CrewResult")).Set("m_newUnlocksHierarchy", Host.Empty("NewUnlocks", room))
                .Set("m_newUnlockPrefab", unlock).Set("m_missionResultLayoutGrid", d.Objectives).Set("m_missionResultOptionalLayoutGrid", d.OptionalObjectives)
                .Set("m_crewResultLayoutGrid", d.Crew = Child<LayoutGrid>("CrewGrid", room)).Set("m_skillLayoutGrid", d.Skills = Child<LayoutGrid>("SkillGrid", room))
                .Set("m_newUpgradesLayoutGrid", d.Unlocks).Set("m_upgradesScrollableArea", scrollArea)
                .Set("m_returningCrewPositionsStart", returningCrew ? new[] { Host.Empty("Door", hub).transform } : new Transform[0])
                .Set("m_returningCrewPositionsEnd", returningCrew ? new[] { Host.Empty("Table", hub).transform } : new Transform[0])
                .Set("m_rescuedCrewHierarchy", Host.Empty("Rescued", room)).Set("m_rescuedCrewLayoutHierarchy", Child<LayoutGrid>("RescuedGrid", room))
                .Set("m_shipPortraitRenderer", Quad("ShipPortrait", room)).Set("m_shipNameText", Label("ShipName", room))
                .Set("m_shipUpgradeScreen", shipScreen).Set("m_briefingScreen", briefing.Screen)
                .Set("m_missionResultCamera", Host.Empty("MissionResultCamera", room)).Set("m_shipStatusCamera", Host.Empty("ShipStatusCamera", room))
                .Set("m_crewStatusCamera", Host.Empty("CrewStatusCamera", room)).Set("m_crewUnlockedCamera", Host.Empty("CrewUnlockedCamera", room))
                .Set("m_rescuedCrewCamera", Host.Empty("RescuedCrewCamera", room)).Set("m_fader", Host.Empty("Fader", room));

            // The hub the end of the debrief hands back to: its one area is the briefing room.
            hub.gameObject.AddComponent<UIScreenManager>();
            // The briefing area's screen is a UIScreen added to the briefing controller's object,
            // so choosing this area shows the briefing room.
            BattleStationArea briefingArea = Child<BattleStationArea>("BriefingArea", hub).Set("m_associatedScreen", briefing.Screen.gameObject.AddComponent<UIScreen>())
                .Set("m_screenTitle", "area_briefing").Set("m_alertInformation", Child<BattlestationAlertNone>("NoAlert", hub)).Set("m_howToPlayRef", "briefing");
            GameObject bar = Host.Empty("NavigationBar", hub);
            BattleStationNavigation navigation = Child<BattleStationNavigation>("Navigation", hub);
            // The hub's only selectable area is the briefing area, and three copies of one nav
            // button prefab fill the nav bar's prefab list.
            navigation.Set("m_selectableAreas", new[] { briefingArea }).Set("m_navBarButtonPrefabs", new[] { navButton, navButton, navButton }).Set("m_layoutGrid", Child<LayoutGrid>("NavBar", hub))
                .Set("m_battleStationCameraAnimator", Child<Animator>("BattleStationCamera", hub)).Set("m_enableWhileTransitioning", Host.Empty("Transitioning", hub))
                .Set("m_hookToEvent", navigation.gameObject.AddComponent<UIInteractionFilterHookToEvent>())
                .Set("m_ambientAudioRefresh", navigation.gameObject.AddComponent<SetParameterDegradeOverTime>().Set("m_parameterName", "BATTLESTATION_MOVE"))
                .Set("m_navigationBar", bar.AddComponent<NavigationBar>().Set("m_howToPlaySetter", Label("HowToPlay", bar.transform))
                    .Set("m_optionsButton", Child<UISelectable>("Options", bar.transform)).Set("m_howToPlayButton", Child<UISelectable>("HowToPlayButton", bar.transform)))
                .Set("m_uiCamera", UICamera);
            // The TV has two headline texts and three screen layers: back, middle and front.
            GameObject tv = Host.Empty("TV", hub);
            tv.AddComponent<TVStudioDisplayController>().Set("m_textSetterA", Child<tk2dTextMeshMulti>("HeadlineA", tv.transform))
                .Set("m_textSetterB", Child<tk2dTextMeshMulti>("HeadlineB", tv.transform)).Set("m_screenRendererBack", Quad("Back", tv.transform))
                .Set("m_screenRendererMid", Quad("Mid", tv.transform)).Set("m_screenRendererFront", Quad("Front", tv.transform));
            hub.gameObject.AddComponent<AchievementSystem>();
            hub.gameObject.AddComponent<AchievementMonitor>();
            if (equipmentCatalogue) hub.gameObject.AddComponent<CrewEquipmentCatalogue>();
            // The game flow starts on the briefing area whether or not the crew is full, and has
            // three environments.
            d.Flow = Child<BattleStationGameFlow>("GameFlow", hub).Set("m_battleStation", Host.Empty("Station", hub)).Set("m_npcs", Host.Empty("Npcs", hub))
                .Set("m_debriefScreen", room.gameObject.AddComponent<UIScreen>()).Set("m_navigation", navigation).Set("m_startArea", briefingArea)
                .Set("m_startAreaNotFullCrew", briefingArea).Set("m_debriefingScreen", d.Screen)
                .Set("m_solarSystemEnvironment", Environment("SolarSystem", hub)).Set("m_deepSpaceEnvironment", Environment("DeepSpace", hub))
                .Set("m_phasmidNebulaEnvironment", Environment("Nebula", hub)).Set("m_briefingScreen", briefing.Screen)
                .Set("m_shipUpgradeScreen", shipScreen);
        });
        return d;
    }

    public static BattlestationEnvironment Environment(string name, Transform parent)
    {
        // Each environment gets a new skybox material of its own.
        return Child<BattlestationEnvironment>(name, parent).Set("m_skyboxMaterial", new Material(Shader.Find("Skybox")));
    }

    // ---- the campaign's map: Home links to A and B; A to C; B and C to Target. B is the dangerous short
    // cut. A champion is known, and the campaign's missions are over this map. ----
    public class CampaignMap
    {
        /// <summary>
        /// Five areas, with every link listed from both of its ends.
        /// </summary>
        public readonly AreaData Home, A, B, C, Target;
        public readonly PhasmidChampionData Champion;
        public readonly GameObject PlainPrefab;

        public CampaignMap()
        {
            Home = Area("Area_Home"); A = Area("Area_A"); B = Area("Area_B"); C = Area("Area_C"); Target = Area("Area_Target");
            // Each area lists its own paths, so both ends of a link are set: Home lists A and B,
            // and both A and B list Home. From Home to Target, B takes two jumps, while A then C
            // takes three.
            Link(Home, A, B); Link(A, Home, C); Link(B, Home, Target); Link(C, A, Target); Link(Target, B, C);
            PlainPrefab = EngineLoop.NewPrefab("Plain");
            // The champion pays 700 credits and 70 research, and uses the plain prefab as its
            // hologram and a 1 by 1 texture as its icon.
            Champion = Asset<PhasmidChampionData>("Champion_Mantis").Set("m_championName", "champ_mantis").Set("m_championDescription", "champ_mantis_desc")
                .Set("m_uniqueIdentifier", "mantis").Set("m_hologramPrefab", PlainPrefab).Set("m_characterIcon", new Texture2D(1, 1))
                .Set("m_rewardCredits", 700).Set("m_rewardResearch", 70);
        }

        /// <summary>
        /// Returns a new array on each read, in the order Home, A, B, C, Target.
        /// </summary>
        public AreaData[] Areas { get { return new[] { Home, A, B, C, Target }; } }

        /// <summary>
        /// Each call builds new assets: a mission from Home to Target that is valid in all five
        /// areas, pays 1500 credits and 40 research, has risk 1 and needs no earlier completions.
        /// </summary>
        public CampaignMissionData FixedMission()
        {
            GameObject objects = EngineLoop.BuildPrefab("MissionObjects", root =>
            {
                List<MissionPrefab.MissionPrefabArea> areas = new[] { Home, A, B, C, Target }.Select(a =>
                    new MissionPrefab.MissionPrefabArea { m_forArea = a, m_areaToggleHierarchy = Host.Empty(a.name, root.transform) }).ToList();
                // Index 2 of the list Home, A, B, C, Target is B, so the watchers with difficulty
                // modifier 3 sit in B's toggle hierarchy.
                Child<MissionAreaDifficultyInformation>("Watchers", areas[2].m_areaToggleHierarchy.transform).Set("m_difficultyModifier", 3);
                root.AddComponent<MissionPrefab>().Set("m_allAreas", areas);
            });
            MissionData mission = Asset<MissionData>("Mission_Salvage").Set("m_startArea", Home).Set("m_targetArea", Target)
                .Set("m_validAreas", new[] { Home, A, B, C, Target }.Select(a => new MissionData.MissionArea { m_area = a }).ToList())
                .Set("m_missionObjectsPrefab", objects);
            return Asset<CampaignMissionData>("C01_M01").Set("m_uniqueReference", "C01_M01").Set("m_missionTitle", "title_salvage")
                .Set("m_missionBriefingText", "brief_salvage").Set("m_missionData", mission).Set("m_missionRewardFunds", 1500).Set("m_missionRewardResearch", 40)
                .Set("m_missionCompletionsRequired", new string[0]).Set("m_dontShowIfComplete", new string[0]).Set("m_riskValue", 1);
        }

        /// <summary>
        /// The template starts at Home and may target Target or C, using the plain prefab for both
        /// general and target areas and the patrol briefing and title keys. The mission pays 300
        /// credits and 10 research.
        /// </summary>
        public CampaignMissionData DynamicMission(string reference)
        {
            MissionDataTemplate template = Asset<MissionDataTemplate>("Template_" + reference).Set("m_startArea", Home)
                .Set("m_potentialTargetAreas", new[] { Target, C }).Set("m_generalAreaPrefabsRandom", new[] { PlainPrefab })
                .Set("m_targetAreaPrefabsRandom", new[] { PlainPrefab }).Set("m_missionBriefingNamedText", new[] { "brief_patrol" })
                .Set("m_missionBriefingTitleText", new[] { "title_patrol" }).Set("m_blockedAreas", new List<MissionDataTemplate.BlockedArea>());
            return Asset<CampaignMissionData>(reference).Set("m_uniqueReference", reference).Set("m_missionDataTemplate", template)
                .Set("m_missionRewardFunds", 300).Set("m_missionRewardResearch", 10)
                .Set("m_missionCompletionsRequired", new string[0]).Set("m_dontShowIfComplete", new string[0]);
        }

        /// <summary>
        /// Creates a ScriptableObject of the given type and names it.
        /// </summary>
        private static T Asset<T>(string name) where T : ScriptableObject
        {
            return ScriptableObject.CreateInstance<T>().Named(name);
        }

        private static AreaData Area(string name)
        {
            // The area name is the asset name in lower case: Area_Target becomes area_target, a
            // key that BriefingStrings gives text for.
            return Asset<AreaData>(name).Set("m_areaName", name.ToLower());
        }

        private static void Link(AreaData area, params AreaData[] paths)
        {
            area.Set("m_paths", paths);
        }
    }

    public static CampaignData Campaign(CampaignMissionData[] missions, params PhasmidChampionData[] champions)
    {
        // A campaign asset holding the given missions and champions.
        return ScriptableObject.CreateInstance<CampaignData>().Named("Campaign").Set("m_allMissions", missions).Set("m_allChampions", champions);
    }

    /// <summary>
    /// Text for keys the map's assets name: the mission titles and briefings, the area names of C
    /// and Target (the dynamic mission's possible targets), and the champion's name and
    /// description. The patrol title, the patrol briefing and the champion description each carry
    /// one {0} slot.
    /// </summary>
    public static readonly (string, string)[] BriefingStrings =
    {
        ("title_salvage", "Salvage Run"), ("brief_salvage", "Recover the cargo."), ("title_patrol", "Patrol to {0}"), ("brief_patrol", "Sweep {0}."),
        ("area_target", "Kepler"), ("area_c", "Vega"), ("champ_mantis", "The Mantis"), ("champ_mantis_desc", "{0} hunts alone."),
    };
}
