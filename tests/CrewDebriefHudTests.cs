using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;

/// Job 15 with crew (XP, level-ups, skill and gear unlocks), the crew parts of job 38 (crew panels,
/// tag markers, station panels, mission tips) and job 35's crew speech.
[Collection("engine")]
public class CrewDebriefHudTests : System.IDisposable
{
    // ---- the campaign's map (as BriefingDebriefingTests): Home links to A and B; A to C; B and C to Target. ----
    private readonly AreaData m_home, m_a, m_b, m_c, m_target;
    private readonly PhasmidChampionData m_champion;
    private readonly GameObject m_plainPrefab;
    private static Camera s_uiCamera;

    public CrewDebriefHudTests()
    {
        Host.Reset("BattleStation");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
        m_home = Area("Area_Home"); m_a = Area("Area_A"); m_b = Area("Area_B"); m_c = Area("Area_C"); m_target = Area("Area_Target");
        Link(m_home, m_a, m_b); Link(m_a, m_home, m_c); Link(m_b, m_home, m_target); Link(m_c, m_a, m_target); Link(m_target, m_b, m_c);
        m_plainPrefab = EngineLoop.NewPrefab("Plain");
        m_champion = Asset<PhasmidChampionData>("Champion_Mantis").Set("m_championName", "champ_mantis").Set("m_championDescription", "champ_mantis_desc")
            .Set("m_uniqueIdentifier", "mantis").Set("m_hologramPrefab", m_plainPrefab).Set("m_characterIcon", new Texture2D(1, 1))
            .Set("m_rewardCredits", 700).Set("m_rewardResearch", 70);
    }

    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    private static T Asset<T>(string name) where T : ScriptableObject
    {
        return ScriptableObject.CreateInstance<T>().Named(name);
    }

    private static AreaData Area(string name)
    {
        return Asset<AreaData>(name).Set("m_areaName", name.ToLower());
    }

    private static void Link(AreaData area, params AreaData[] paths)
    {
        area.Set("m_paths", paths);
    }

    private static SkinnedMeshRenderer Skin(string name, Transform parent)
    {
        SkinnedMeshRenderer r = Child<SkinnedMeshRenderer>(name, parent);
        r.sharedMaterial = new Material(Shader.Find("Character"));
        return r;
    }

    // ---- the systems the boot scene leaves, the game's text, and a new campaign save in slot 1 ----
    private static void LoadSystemsAndCampaign(CampaignData campaign, CrewRoleTypeData[] roles, params (string key, string text)[] strings)
    {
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
            systems.AddComponent<SaveTypeAccess>().Set("m_systemData", systems.AddComponent<SystemDataContainer>())
                .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<MouseEventGenerator>();
            systems.AddComponent<RewiredEventGenerator>();
            systems.AddComponent<CrewNamesCatalogue>();
            systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
            systems.AddComponent<CharacterAppearanceCatalogue>();
            systems.AddComponent<CrewEquipmentCatalogue>();
            Host.AddPhotoBooths(systems.transform);
            // Crew portraits are taken of a crew avatar.
            systems.GetComponentInChildren<CharacterAvatarPhotoBooth>().Set("m_characterPrefab", HubAvatarPrefab());
        });
        RegisterCrewCatalogueItems();
        Texts(strings).AddToCatalogue();
        LanguageCatalogue.Instance.SetLanguage("en", new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_cultureInfoString = "en-US" });
        foreach (CrewRoleTypeData role in roles)
        {
            role.AddToCatalogue();
        }
        Asset<GameMode>("GameMode_MainCampaign").Set("m_roleRequirements", roles).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_campaignData", campaign).Set("m_startingCredits", 100)
            .Set("m_shipUpgradeSpecification", PlainShip()).AddToCatalogue();
        SaveTypeAccess.Instance.GetSystemData().New();
        ((SaveDataContainer)SaveTypeAccess.Instance.GetCampaignData()).SetCurrentSlot(1);
        CurrentGameState.Instance.CreateNewSaveGameStandard();
    }

    // The campaign's ship: one slot, the base texture, wearing a plain livery; its livery sets put nothing on it.
    private static ShipUpgradeSpecification PlainShip()
    {
        ShipUpgradeEquippableLiveryCatalogueItem livery = Asset<ShipUpgradeEquippableLiveryCatalogueItem>("Livery_Plain")
            .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture).Set("m_texture", new Texture2D(4, 4));
        livery.AddToCatalogue();
        Asset<ShipUpgradeLiveryBaseTextureColourGroup>("LiveryColours_Plain").AddToCatalogue();
        ShipUpgradeSpecification.ShipSlotSpecification baseTexture = new ShipUpgradeSpecification.ShipSlotSpecification
        {
            m_slotReferenceName = "BaseTexture", m_category = ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture, m_defaultAdditionalKeys = new string[0]
        }.Set("m_defaultItem", livery);
        ShipUpgradeSpecification.RandomLiverySetGroup[] nothing = { new ShipUpgradeSpecification.RandomLiverySetGroup
        {
            m_slotReferences = new string[0], m_randomItemsMustMatch = new ShipUpgradeEquippableCatalogueItem[0], m_randomItemsNonMatching = new ShipUpgradeEquippableCatalogueItem[0]
        } };
        return Asset<ShipUpgradeSpecification>("Ship").Set("m_shipUpgradeSlots", new[] { baseTexture }).Set("m_liverySetGroups", nothing).Set("m_liverySetGroupsText", nothing);
    }

    // The game's text in English, as the editor's import builds it.
    private static ProcessedLanguageData Texts((string key, string text)[] strings)
    {
        FontGlyphSubstitutionTable table = ScriptableObject.CreateInstance<FontGlyphSubstitutionTable>()
            .Set("m_substitutions", new FontGlyphSubstitutionTable.FontGlyphSubstitution[0])
            .Set("m_colorSubstitutions", new FontGlyphSubstitutionTable.FontColorSubstitution[0]);
        FontGroup fonts = ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new[] { EngineLoop.NewPrefab("Font").AddComponent<tk2dFontData>() });
        ProcessedLanguageData data = ScriptableObject.CreateInstance<ProcessedLanguageData>()
            .Set("m_identifierName", "Language_Main").Set("m_allLanguages", new ProcessedLanguageData.ProcessedLanguage[0]).Set("m_fontGroup", fonts);
        RawLanguageData raw = ScriptableObject.CreateInstance<RawLanguageData>().Set("m_allLanguageStrings",
            strings.Select(s => new RawLanguageData.RawLanguageString { m_languageKey = s.key, m_containedText = s.text }).ToArray());
        data.GetLanguageCreate("en").SetFromRaw(raw, table, fonts);
        return data;
    }

    // ---- input, as the player gives it: the mouse over a UI camera looking down +z ----
    private static void AddUICameraAndMouseFilter()
    {
        GameObject cam = new GameObject("UICamera");
        cam.transform.position = new Vector3(0, 0, -10);
        s_uiCamera = cam.AddComponent<Camera>();
        s_uiCamera.orthographic = true;
        cam.AddComponent<UIInteractionCamera>().Set("m_camera", s_uiCamera).Set("m_raycastLayers", (LayerMask)~0);
        cam.AddComponent<UIInteractionFilterStandardMouse>().Set("m_autoAddRemoveMouse", true)
            .Set("m_filterMask", cam.AddComponent<UIInteractionFilterMaskAll>());
    }

    private static void Click(Component button)
    {
        // The pointer comes from elsewhere, so a button clicked before is entered afresh.
        Input.SetMousePosition(new Vector3(-1000, -1000, 0));
        EngineLoop.Frame();
        Input.SetMousePosition(s_uiCamera.WorldToScreenPoint(button.transform.position));
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        // The click lands in the late update; what waits on it carries on the next frame.
        EngineLoop.Frame();
    }

    // ---- small scene parts ----
    private static GameObject Empty(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    private static T Child<T>(string name, Transform parent) where T : Component
    {
        return Empty(name, parent).AddComponent<T>();
    }

    private static BriefLabel Label(string name, Transform parent)
    {
        return Child<BriefLabel>(name, parent);
    }

    private static MeshRenderer Quad(string name, Transform parent)
    {
        MeshRenderer r = Child<MeshRenderer>(name, parent);
        r.sharedMaterial = new Material(Shader.Find("Unlit"));
        return r;
    }

    private static TwoStateButton Button(GameObject on)
    {
        on.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 0.1f);
        return on.AddComponent<TwoStateButton>().Set("m_textSetter", Label("Text", on.transform))
            .Set("m_backgroundSprite", on.AddComponent<tk2dSprite>()).Set("m_textSetterBumpNode", Empty("Bump", on.transform).transform)
            .Set("m_hoverHierarchy", Empty("Hover", on.transform));
    }

    private static TwoStateButton Button(string name, Transform parent, Vector3 position)
    {
        GameObject go = Empty(name, parent);
        go.transform.localPosition = position;
        return Button(go);
    }

    // ---- the briefing room of the hub ----
    private class Briefing
    {
        public BriefingScreenController Screen;
        public LayoutGrid Missions, Champions;
        public TwoStateButton Play;
        public BriefLabel Title, Text, Credits, Research, ChampionName;
        public CampaignMapRoutePreviewDisplay Map;
        public GameObject Selected, ChampionSelected;

        public TwoStateButton MissionButton(int i) { return Missions.transform.GetChild(i).GetComponent<TwoStateButton>(); }
        public string MissionTitle(int i) { return Missions.transform.GetChild(i).Find("Title").GetComponent<BriefLabel>().Text; }
        // What the map drew, by the prefab each copy came from.
        public string[] Drawn() { return Map.transform.Cast<Transform>().Select(t => t.name).Where(n => n.EndsWith("(Clone)")).OrderBy(n => n).ToArray(); }
    }

    private Briefing LoadBriefingRoom()
    {
        Briefing b = new Briefing();
        GameObject missionButton = EngineLoop.BuildPrefab("MissionButton", root =>
        {
            Button(root);
            Transform icons = Empty("Icons", root.transform).transform;
            root.AddComponent<MissionSelectionButton>().Set("m_titleText", Label("Title", root.transform))
                .Set("m_riskHierarchies", new[] { Child<SetActiveWrapper>("Risk0", icons), Child<SetActiveWrapper>("Risk1", icons) })
                .Set("m_rescue", Child<SetActiveWrapper>("Rescue", icons)).Set("m_champion", Child<SetActiveWrapper>("Champion", icons))
                .Set("m_replay", Child<SetActiveWrapper>("Replay", icons)).Set("m_critical", Child<SetActiveWrapper>("Critical", icons))
                .Set("m_iconLayoutGrid", icons.gameObject.AddComponent<LayoutGrid>());
        });
        GameObject championButton = EngineLoop.BuildPrefab("ChampionButton", root =>
        {
            Button(root);
            root.AddComponent<BriefingChampionInfo>().Set("m_championName", Label("Name", root.transform))
                .Set("m_defeatedHierarchy", Empty("Defeated", root.transform)).Set("m_portraitRenderer", Quad("Portrait", root.transform));
        });
        GameObject lane = EngineLoop.BuildPrefab("SafeLane", root => root.AddComponent<CampaignMapJumpLaneDisplay>().Set("m_lineRenderer", root.AddComponent<LineRenderer>()));
        GameObject fastLane = EngineLoop.BuildPrefab("FastLane", root => root.AddComponent<CampaignMapJumpLaneDisplay>().Set("m_lineRenderer", root.AddComponent<LineRenderer>()));

        EngineLoop.LoadObjects(() =>
        {
            AddUICameraAndMouseFilter();
            Transform hub = new GameObject("Hub").transform;

            Transform room = Empty("BriefingScreen", hub).transform;
            b.Missions = Child<LayoutGrid>("MissionList", room).Set("m_maxColumns", 1).Set("m_fixedSpacingY", 2f);
            b.Missions.transform.localPosition = new Vector3(-5, 3, 0);
            b.Champions = Child<LayoutGrid>("ChampionList", room).Set("m_maxColumns", 1).Set("m_fixedSpacingY", 2f);
            b.Champions.transform.localPosition = new Vector3(5, 3, 0);
            b.Play = Button("Play", room, new Vector3(0, -4, 0));
            b.Selected = Empty("MissionSelected", room);
            b.ChampionSelected = Empty("ChampionSelected", room);

            // The map: one node per area, two route cameras each with a target group.
            Transform mapRoot = Empty("Map", room).transform;
            AreaData[] areas = { m_home, m_a, m_b, m_c, m_target };
            CampaignMapRoutePreviewDisplay.AreaConfig[] configs = areas.Select((a, i) => new CampaignMapRoutePreviewDisplay.AreaConfig
            {
                m_area = a, m_node = Empty("Node_" + a.name, mapRoot).transform
            }).ToArray();
            for (int i = 0; i < configs.Length; i++) configs[i].m_node.localPosition = new Vector3(i * 10, 20, 0);
            b.Map = mapRoot.gameObject.AddComponent<CampaignMapRoutePreviewDisplay>().Set("m_areas", configs)
                .Set("m_overviewCamera", Empty("Overview", mapRoot)).Set("m_routeCameras", new[] { Empty("Route0", mapRoot), Empty("Route1", mapRoot) })
                .Set("m_targetGroups", new[] { Child<CinemachineTargetGroup>("Group0", mapRoot), Child<CinemachineTargetGroup>("Group1", mapRoot) })
                .Set("m_lineDisplayPrefab", lane).Set("m_lineDisplayPrefabFastestRoute", fastLane)
                .Set("m_nodeDisplayPrefab", EngineLoop.NewPrefab("Node")).Set("m_dangerousNodeDisplayPrefab", EngineLoop.NewPrefab("Danger"))
                .Set("m_homeBaseDisplayNodePrefab", EngineLoop.NewPrefab("Home")).Set("m_targetDisplayNodePrefab", EngineLoop.NewPrefab("Target"))
                .Set("m_routeMaterialsToScroll", new Material[0]);

            b.Screen = room.gameObject.AddComponent<BriefingScreenController>()
                .Set("m_buttonLayoutControl", b.Missions).Set("m_missionButtonPrefab", missionButton).Set("m_missionSelectedHierarchy", b.Selected)
                .Set("m_briefingText", b.Text = Label("Briefing", room)).Set("m_missionTitleText", b.Title = Label("MissionTitle", room))
                .Set("m_missionAdditionalText", Label("Additional", room)).Set("m_playMissionButton", b.Play)
                .Set("m_missionRewardCreditsText", b.Credits = Label("Credits", room)).Set("m_missionRewardResearchText", b.Research = Label("Research", room))
                .Set("m_riskObjects", new[] { Empty("RiskLow", room), Empty("RiskHigh", room) })
                .Set("m_movementArea", Child<BattleStationCrewMovementArea>("Walk", room).Set("m_startingPositions", new Transform[0]).Set("m_walkPositions", new Transform[0]))
                .Set("m_championIsSelectedHierarchy", b.ChampionSelected).Set("m_championThreatLevels", new GameObject[0])
                .Set("m_championName", b.ChampionName = Label("ChampionName", room)).Set("m_championDescription", Label("ChampionDescription", room))
                .Set("m_championRewardResearch", Label("ChampionResearch", room)).Set("m_championRewardFunds", Label("ChampionFunds", room))
                .Set("m_championButtonPrefab", championButton).Set("m_championButtonLayout", b.Champions).Set("m_mapRouteDisplay", new[] { b.Map })
                .Set("m_backButtonHook", Child<UIInteractionFilterHookToEvent>("Back", room)).Set("m_hologramObjectTransform", Empty("Hologram", room).transform)
                .Set("m_hologramObjectText", Label("HologramText", room)).Set("m_hologramPortrait", Quad("HologramPortrait", room))
                .Set("m_hologramMainMesh", Quad("HologramMesh", room)).Set("m_crewNotFullMessage", Empty("CrewNotFull", room));
            Child<BattleStationCrewSpawner>("CrewSpawner", hub).Set("m_prefabToSpawn", HubAvatarPrefab())
                .Set("m_startingNodes", new[] { Empty("Start0", hub).transform, Empty("Start1", hub).transform }).Set("m_navMeshArea", Child<NavMeshArea>("NavMesh", hub).Set("m_isBattlestation", true))
                .Set("m_idleNavigation", Child<BattleStationCrewIdleNavigation>("Idle", hub).Set("m_walkNodes", new Transform[0]).Set("m_congregationAreas", new BattleStationCongregationArea[0]));
        });
        return b;
    }

    // A fixed mission over the whole map, whose objects prefab marks B as dangerous.
    private CampaignMissionData FixedMission()
    {
        GameObject objects = EngineLoop.BuildPrefab("MissionObjects", root =>
        {
            List<MissionPrefab.MissionPrefabArea> areas = new[] { m_home, m_a, m_b, m_c, m_target }.Select(a =>
                new MissionPrefab.MissionPrefabArea { m_forArea = a, m_areaToggleHierarchy = Empty(a.name, root.transform) }).ToList();
            Child<MissionAreaDifficultyInformation>("Watchers", areas[2].m_areaToggleHierarchy.transform).Set("m_difficultyModifier", 3);
            root.AddComponent<MissionPrefab>().Set("m_allAreas", areas);
        });
        MissionData mission = Asset<MissionData>("Mission_Salvage").Set("m_startArea", m_home).Set("m_targetArea", m_target)
            .Set("m_validAreas", new[] { m_home, m_a, m_b, m_c, m_target }.Select(a => new MissionData.MissionArea { m_area = a }).ToList())
            .Set("m_missionObjectsPrefab", objects);
        return Asset<CampaignMissionData>("C01_M01").Set("m_uniqueReference", "C01_M01").Set("m_missionTitle", "title_salvage")
            .Set("m_missionBriefingText", "brief_salvage").Set("m_missionData", mission).Set("m_missionRewardFunds", 1500).Set("m_missionRewardResearch", 40)
            .Set("m_missionCompletionsRequired", new string[0]).Set("m_dontShowIfComplete", new string[0]).Set("m_riskValue", 1);
    }

    // A dynamic mission: from Home to a target drawn by seed, titled with the target's name.
    private CampaignMissionData DynamicMission(string reference)
    {
        MissionDataTemplate template = Asset<MissionDataTemplate>("Template_" + reference).Set("m_startArea", m_home)
            .Set("m_potentialTargetAreas", new[] { m_target, m_c }).Set("m_generalAreaPrefabsRandom", new[] { m_plainPrefab })
            .Set("m_targetAreaPrefabsRandom", new[] { m_plainPrefab }).Set("m_missionBriefingNamedText", new[] { "brief_patrol" })
            .Set("m_missionBriefingTitleText", new[] { "title_patrol" }).Set("m_blockedAreas", new List<MissionDataTemplate.BlockedArea>());
        return Asset<CampaignMissionData>(reference).Set("m_uniqueReference", reference).Set("m_missionDataTemplate", template)
            .Set("m_missionRewardFunds", 300).Set("m_missionRewardResearch", 10)
            .Set("m_missionCompletionsRequired", new string[0]).Set("m_dontShowIfComplete", new string[0]);
    }

    private static CampaignData Campaign(CampaignMissionData[] missions, params PhasmidChampionData[] champions)
    {
        return Asset<CampaignData>("Campaign").Set("m_allMissions", missions).Set("m_allChampions", champions);
    }

    private static readonly (string, string)[] BriefingStrings =
    {
        ("title_salvage", "Salvage Run"), ("brief_salvage", "Recover the cargo."), ("title_patrol", "Patrol to {0}"), ("brief_patrol", "Sweep {0}."),
        ("area_target", "Kepler"), ("area_c", "Vega"), ("champ_mantis", "The Mantis"), ("champ_mantis_desc", "{0} hunts alone."),
    };

    // ---- the debriefing room of the hub, with the rest of the hub its end hands back to ----
    private class Debriefing
    {
        public BattleStationGameFlow Flow;
        public DebriefingScreenController Screen;
        public TwoStateButton Continue;
        public LayoutGrid Objectives, OptionalObjectives, Unlocks, Crew, Skills;
        public GameObject ContinueShown, ShipReturned, ShipDestroyed;
        public int Count(LayoutGrid grid) { return grid.transform.childCount; }
    }

    private static Debriefing LoadDebriefingRoom(Briefing briefing)
    {
        Debriefing d = new Debriefing();
        GameObject objective = EngineLoop.BuildPrefab("ObjectiveResult", root => root.AddComponent<DebriefingObjectiveDisplay>()
            .Set("m_descriptionText", Label("Description", root.transform)).Set("m_successHierarchy", Empty("Success", root.transform))
            .Set("m_failureHierarchy", Empty("Failure", root.transform)).Set("m_backgroundToHide", Empty("Background", root.transform))
            .Set("m_rewardsResearchHierarchy", Empty("ResearchShown", root.transform)).Set("m_rewardsCreditsHierarchy", Empty("CreditsShown", root.transform))
            .Set("m_researchValue", Label("Research", root.transform)).Set("m_creditsValue", Label("Credits", root.transform)));
        GameObject unlock = EngineLoop.BuildPrefab("UnlockResult", root => root.AddComponent<DebriefingUnlockGearDisplay>()
            .Set("m_descriptionText", Label("Description", root.transform)).Set("m_titleText", Label("Title", root.transform))
            .Set("m_previewDisplay", Quad("Preview", root.transform)));
        GameObject navButton = EngineLoop.BuildPrefab("NavButton", root =>
        {
            Button(root);
            GameObject alert = Empty("Alert", root.transform);
            root.AddComponent<AlertNotificationDisplay>().Set("m_showHierarchy", alert).Set("m_sprite", alert.AddComponent<tk2dSprite>())
                .Set("m_spriteNames", new[] { "alert_minor", "alert_major" }).Set("m_changeSpriteByIndex", true);
        });
        EngineLoop.LoadObjects(() =>
        {
            Transform hub = new GameObject("DebriefHub").transform;
            Transform room = Empty("DebriefingScreen", hub).transform;
            room.gameObject.SetActive(false);
            d.Continue = Button("Continue", room, new Vector3(3, -2, 0));
            d.ContinueShown = d.Continue.gameObject;
            d.ContinueShown.SetActive(false);
            d.Objectives = Child<LayoutGrid>("Objectives", room);
            d.OptionalObjectives = Child<LayoutGrid>("OptionalObjectives", room);
            d.Unlocks = Child<LayoutGrid>("Unlocks", room);
            Transform scroll = Empty("UnlockScroll", room).transform;
            ScrollableArea scrollArea = scroll.gameObject.AddComponent<ScrollableArea>();
            scrollArea.Set("m_contentsTransform", d.Unlocks.transform).Set("m_movingNode", d.Unlocks.transform)
                .Set("m_scrollableAreaCollider", scroll.gameObject.AddComponent<BoxCollider>())
                .Set("m_thumb", Child<ScrollableThumb>("Thumb", scroll).Set("m_thumbSprite", Child<tk2dSlicedSprite>("ThumbSprite", scroll))
                    .Set("m_thumbCollider", Child<BoxCollider>("ThumbCollider", scroll)).Set("m_thumb", Empty("ThumbNode", scroll).transform).Set("m_scrollableArea", scrollArea));
            d.ShipReturned = Empty("ShipReturned", room);
            d.ShipDestroyed = Empty("ShipDestroyed", room);
            // The mess hall music listens for the outcome; its mixer lives in the audio scene, not here.
            GameObject music = Empty("MessHallMusic", hub);
            music.SetActive(false);
            Transform shipRoom = Empty("ShipUpgradeScreen", hub).transform;
            shipRoom.gameObject.SetActive(false);
            // The ship stands in the hangar whether or not its upgrade screen is open.
            ShipGraphics ship = Child<ShipGraphics>("Ship", hub);
            ship.Set("m_livery", ship.gameObject.AddComponent<SetShipLiveryTexture>().Set("m_materialsToUpdate", new Material[0]));
            ShipUpgradeScreenController shipScreen = shipRoom.gameObject.AddComponent<ShipUpgradeScreenController>().Set("m_shipGraphics", ship)
                .Set("m_subCategorySlotPrefab", EngineLoop.NewPrefab("Slot")).Set("m_subCategorySlotPrefabLivery", EngineLoop.NewPrefab("SlotLivery"))
                .Set("m_upgradeSelectPrefab", EngineLoop.NewPrefab("Upgrade")).Set("m_upgradeSelectPrefabLiveryItem", EngineLoop.NewPrefab("UpgradeLivery"))
                .Set("m_shipRoot", ship.gameObject).Set("m_cameraRoot", Empty("ShipCameras", shipRoom));

            d.Screen = room.gameObject.AddComponent<DebriefingScreenController>().Set("m_continueButton", d.Continue)
                .Set("m_fastForwardButton", Button("FastForward", room, new Vector3(3, 0, 0))).Set("m_continueButtonEnable", d.ContinueShown)
                .Set("m_fastForwardButtonEnable", Empty("FastForwardShown", room)).Set("m_missionResultHierarchy", Empty("MissionResult", room))
                .Set("m_missionObjectiveResultPrefab", objective).Set("m_missionOptionalObjectiveResultPrefab", objective)
                .Set("m_championObjectiveResultPrefab", EngineLoop.NewPrefab("ChampionResult")).Set("m_shipStatusEnable", Empty("ShipStatus", room))
                .Set("m_shipStatusBackgroundHide", Empty("ShipStatusBackground", room)).Set("m_shipStatusBackgroundReturned", d.ShipReturned)
                .Set("m_shipStatusBackgroundDestroyed", d.ShipDestroyed).Set("m_shipStatusDelay", 0.5f).Set("m_preObjectiveAppear", 0.5f)
                .Set("m_messHallAmbientMusic", music.AddComponent<MessHallAmbientMusic>()).Set("m_newSkillsHierarchy", Empty("NewSkills", room))
                .Set("m_newSkillsObjectPrefab", SkillResultPrefab()).Set("m_crewResultHierarchy", Empty("CrewResult", room))
                .Set("m_crewResultPrefab", CrewResultPrefab()).Set("m_newUnlocksHierarchy", Empty("NewUnlocks", room))
                .Set("m_newUnlockPrefab", unlock).Set("m_missionResultLayoutGrid", d.Objectives).Set("m_missionResultOptionalLayoutGrid", d.OptionalObjectives)
                .Set("m_crewResultLayoutGrid", d.Crew = Child<LayoutGrid>("CrewGrid", room)).Set("m_skillLayoutGrid", d.Skills = Child<LayoutGrid>("SkillGrid", room))
                .Set("m_newUpgradesLayoutGrid", d.Unlocks).Set("m_upgradesScrollableArea", scrollArea)
                .Set("m_returningCrewPositionsStart", new[] { Empty("Door", hub).transform }).Set("m_returningCrewPositionsEnd", new[] { Empty("Table", hub).transform })
                .Set("m_rescuedCrewHierarchy", Empty("Rescued", room)).Set("m_rescuedCrewLayoutHierarchy", Child<LayoutGrid>("RescuedGrid", room))
                .Set("m_shipPortraitRenderer", Quad("ShipPortrait", room)).Set("m_shipNameText", Label("ShipName", room))
                .Set("m_shipUpgradeScreen", shipScreen).Set("m_briefingScreen", briefing.Screen)
                .Set("m_missionResultCamera", Empty("MissionResultCamera", room)).Set("m_shipStatusCamera", Empty("ShipStatusCamera", room))
                .Set("m_crewStatusCamera", Empty("CrewStatusCamera", room)).Set("m_crewUnlockedCamera", Empty("CrewUnlockedCamera", room))
                .Set("m_rescuedCrewCamera", Empty("RescuedCrewCamera", room)).Set("m_fader", Empty("Fader", room));

            // The hub the end of the debrief hands back to: its one area is the briefing room.
            hub.gameObject.AddComponent<UIScreenManager>();
            BattleStationArea briefingArea = Child<BattleStationArea>("BriefingArea", hub).Set("m_associatedScreen", briefing.Screen.gameObject.AddComponent<UIScreen>())
                .Set("m_screenTitle", "area_briefing").Set("m_alertInformation", Child<BattlestationAlertNone>("NoAlert", hub)).Set("m_howToPlayRef", "briefing");
            GameObject bar = Empty("NavigationBar", hub);
            BattleStationNavigation navigation = Child<BattleStationNavigation>("Navigation", hub);
            navigation.Set("m_selectableAreas", new[] { briefingArea }).Set("m_navBarButtonPrefabs", new[] { navButton, navButton, navButton }).Set("m_layoutGrid", Child<LayoutGrid>("NavBar", hub))
                .Set("m_battleStationCameraAnimator", Child<Animator>("BattleStationCamera", hub)).Set("m_enableWhileTransitioning", Empty("Transitioning", hub))
                .Set("m_hookToEvent", navigation.gameObject.AddComponent<UIInteractionFilterHookToEvent>())
                .Set("m_ambientAudioRefresh", navigation.gameObject.AddComponent<SetParameterDegradeOverTime>().Set("m_parameterName", "BATTLESTATION_MOVE"))
                .Set("m_navigationBar", bar.AddComponent<NavigationBar>().Set("m_howToPlaySetter", Label("HowToPlay", bar.transform))
                    .Set("m_optionsButton", Child<UISelectable>("Options", bar.transform)).Set("m_howToPlayButton", Child<UISelectable>("HowToPlayButton", bar.transform)))
                .Set("m_uiCamera", s_uiCamera);
            GameObject tv = Empty("TV", hub);
            tv.AddComponent<TVStudioDisplayController>().Set("m_textSetterA", Child<tk2dTextMeshMulti>("HeadlineA", tv.transform))
                .Set("m_textSetterB", Child<tk2dTextMeshMulti>("HeadlineB", tv.transform)).Set("m_screenRendererBack", Quad("Back", tv.transform))
                .Set("m_screenRendererMid", Quad("Mid", tv.transform)).Set("m_screenRendererFront", Quad("Front", tv.transform));
            hub.gameObject.AddComponent<AchievementSystem>();
            hub.gameObject.AddComponent<AchievementMonitor>();
            d.Flow = Child<BattleStationGameFlow>("GameFlow", hub).Set("m_battleStation", Empty("Station", hub)).Set("m_npcs", Empty("Npcs", hub))
                .Set("m_debriefScreen", room.gameObject.AddComponent<UIScreen>()).Set("m_navigation", navigation).Set("m_startArea", briefingArea)
                .Set("m_startAreaNotFullCrew", briefingArea).Set("m_debriefingScreen", d.Screen)
                .Set("m_solarSystemEnvironment", Environment("SolarSystem", hub)).Set("m_deepSpaceEnvironment", Environment("DeepSpace", hub))
                .Set("m_phasmidNebulaEnvironment", Environment("Nebula", hub)).Set("m_briefingScreen", briefing.Screen)
                .Set("m_shipUpgradeScreen", shipScreen);
        });
        return d;
    }

    private static BattlestationEnvironment Environment(string name, Transform parent)
    {
        return Child<BattlestationEnvironment>(name, parent).Set("m_skyboxMaterial", new Material(Shader.Find("Skybox")));
    }

    // ---- The crew's catalogues: a name, backstories, one look and no gear. ----
    private static void RegisterCrewCatalogueItems()
    {
        ScriptableObject.CreateInstance<CrewNamesCatalogueItem>().Set("m_surnamesText", new TextAsset("Okafor"))
            .Set("m_firstNamesMaleText", new TextAsset("Tomas")).Set("m_firstNamesFemaleText", new TextAsset("Ada")).AddToCatalogue();
        foreach (string group in new[] { "upbringing", "hobby" })
        {
            ScriptableObject.CreateInstance<CrewMemberBackstoryGroupType>().Set("m_backstoryIdentifier", group).Set("m_namedText", group)
                .Set("m_allItems", new List<string> { group + "_a" }).AddToCatalogue();
        }
        // Standard gear for every slot. No trigger physics puts the crew in a room's air here, so the
        // suit's vacuum resistance keeps them breathing.
        foreach (CrewEquipmentCatalogueItem.CrewEquipmentType type in System.Enum.GetValues(typeof(CrewEquipmentCatalogueItem.CrewEquipmentType)))
        {
            ScriptableObject.CreateInstance<CrewEquipmentCatalogueItem>().Named("CrewEquipment_" + type + "_Standard").Set("m_equipmentType", type)
                .Set("m_isDefaultItem", true).Set("m_vacuumResistanceValue", type == CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing ? 100000 : 0).Set("m_icon", new Texture2D(1, 1)).Set("m_texture", new Texture2D(1, 1)).AddToCatalogue();
        }
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemModelType>().Named("Model_A").Set("m_modelTypeIndex", 0)
            .Set("m_jabberVoices", new[] { "JABBER" }).Set("m_jabberYelps", new[] { "YELP" }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemSkin>().Named("Skin_A").Set("m_potentialHairColours", new int[0]).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairMesh>().Named("Hair_A").AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairMesh>().Named("Beard_None").Set("m_isFacialHair", true).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemEyeVariant>().Named("Eyes_A").Set("m_colourVariants", new[]
        {
            new CharacterAppearanceCatalogueItemEyeVariant.VariantColour { m_skinColourTextures = new[] { new Texture2D(1, 1) } },
        }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemMouthVariant>().Named("Mouth_A").Set("m_skinColourTextures", new[] { new Texture2D(1, 1) }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairColour>().Named("HairColour_A").Set("m_possibleOtherFacialHairColours", new int[0]).AddToCatalogue();
    }


    // ---- The crew avatar prefab: every character part the mission's crew code reads. ----
    private static void DressGraphics(GameObject root, CharacterAvatar avatar, bool battlestation)
    {
        CharacterGraphics graphics = root.AddComponent<CharacterGraphics>();
        SkinnedMeshRenderer male = Skin("Male", root.transform), female = Skin("Female", root.transform), suit = Skin("Suit", root.transform);
        graphics.Set("m_renderer", new[] { male, female }).Set("m_rendererSpaceSuit", new[] { suit }).Set("m_gearRenderer", new[] { Skin("Gear", root.transform) })
            .Set("m_modelMale", male.gameObject).Set("m_modelFemale", female.gameObject).Set("m_modelSpaceSuit", suit.gameObject)
            .Set("m_avatar", avatar).Set("m_hairMesh", Skin("Hair", root.transform)).Set("m_facialHairMesh", Skin("Beard", root.transform))
            .Set("m_hairEnable", Empty("HairOn", root.transform)).Set("m_facialHairEnable", Empty("BeardOn", root.transform))
            .Set("m_bootsRenderer", Skin("Boots", root.transform)).Set("m_glovesRenderer", Skin("Gloves", root.transform))
            .Set("m_headgearRenderer", Skin("Headgear", root.transform)).Set("m_holsterRenderer", Skin("Holster", root.transform))
            .Set("m_holdItemTransform", Empty("HoldRight", root.transform).transform).Set("m_holdItemTransformLeft", Empty("HoldLeft", root.transform).transform)
            .Set("m_battlestationMode", battlestation);
        avatar.Set("m_characterGraphics", graphics);
    }

    private static CrewRoleTypeData Role(string id)
    {
        return ScriptableObject.CreateInstance<CrewRoleTypeData>().Named(id).Set("m_roleIdentifier", id)
            .Set("m_skillAbilities", new CrewSkillAbilityBool[0]).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
    }


    // ---- crew in the hub: the avatar the hub spawns and the booth photographs ----
    private static GameObject HubAvatarPrefab()
    {
        return EngineLoop.BuildPrefab("HubCrewman", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            DressGraphics(root, avatar, true);
            avatar.Set("m_characterMovement", root.AddComponent<CharacterMovementController>()).Set("m_instructionRunner", root.AddComponent<InstructionRunner>());
        });
    }

    // ---- the debrief's crew card: name, role and level, XP bar, outcome and new abilities ----
    private static GameObject CrewResultPrefab()
    {
        GameObject ability = EngineLoop.BuildPrefab("NewAbility", root => Label("Title", root.transform));
        return EngineLoop.BuildPrefab("CrewResult", root =>
        {
            Transform t = root.transform;
            root.AddComponent<DebriefingCharacterLevelUpDisplay>().Set("m_fullName", Label("Name", t))
                .Set("m_roleDisplay", Child<CrewMemberDebriefRoleDisplay>("Role", t).Set("m_primarySkillSprites", new tk2dSprite[0]).Set("m_secondarySkillSprite", new tk2dSprite[0])
                    .Set("m_primarySkillLevels", new[] { Child<tk2dTextMeshMulti>("Level", t) }).Set("m_secondarySkillLevels", new tk2dTextMeshMulti[0])
                    .Set("m_secondarySkillHierarchy", Empty("Secondary", t)).Set("m_lockedSecondarySkillHierarchy", Empty("SecondaryLocked", t))
                    .Set("m_unlockedSecondarySkillHierarchy", Empty("SecondaryUnlocked", t)).Set("m_secondarySkillLockedTextSetter", Label("SecondaryLockedText", t))
                    .Set("m_secondarySkillLockedNamedText", "secondary_locked"))
                .Set("m_primarySkillProgress", Child<ScalingProgressBar>("PrimaryXP", t)).Set("m_secondarySkillProgress", Child<ScalingProgressBar>("SecondaryXP", t))
                .Set("m_primarySkilllevelUpEffectEnable", Empty("PrimaryLevelUp", t)).Set("m_secondarySkilllevelUpEffectEnable", Empty("SecondaryLevelUp", t))
                .Set("m_defaultHierarchy", Empty("Default", t)).Set("m_killedHierarchy", Empty("Killed", t)).Set("m_missingHierarchy", Empty("Missing", t))
                .Set("m_survivedHierarchy", Empty("Survived", t)).Set("m_rescueWheelHierarchy", Empty("Wheel", t)).Set("m_manuallyRescuedHierarchy", Empty("Rescued", t))
                .Set("m_skillsHierarchy", Empty("Skills", t)).Set("m_rescueWheelRotation", Empty("WheelRotation", t).transform)
                .Set("m_rescueValueText", Label("RescueValue", t)).Set("m_deathValueText", Label("DeathValue", t)).Set("m_rescueValue", Child<tk2dRadialSprite>("RescueSlice", t))
                .Set("m_audioVoice", Child<WingroveAudioVoice>("Voice", t)).Set("m_portraitRenderer", Quad("Portrait", t))
                .Set("m_newAbilityItem", ability).Set("m_newAbilityLayoutGridPrimary", Child<LayoutGrid>("NewAbilitiesPrimary", t))
                .Set("m_newAbilityLayoutGridSecondary", Child<LayoutGrid>("NewAbilitiesSecondary", t));
            foreach (string off in new[] { "Killed", "Missing", "Survived", "Wheel", "Rescued" }) t.Find(off).gameObject.SetActive(false);
        });
    }

    private static GameObject SkillResultPrefab()
    {
        return EngineLoop.BuildPrefab("SkillResult", root => root.AddComponent<DebriefingSkillUnlockDisplay>()
            .Set("m_skillIcon", Child<tk2dSprite>("Icon", root.transform)).Set("m_descriptionText", Label("Description", root.transform))
            .Set("m_abilityName", Label("Ability", root.transform)).Set("m_roleName", Label("Role", root.transform)));
    }

    private static string Text(Transform t, string path) { return t.Find(path).GetComponent<BriefLabel>().Text; }

    // Job 15 with crew: the pilot (90 XP of the 100 for level 2) comes home from a won mission worth
    // 50 XP. His card shows he survived, counts the XP up and lists the evasive manoeuvre unlocked
    // at level 2; the skill page shows it, the gear page the visor the research reached, and after
    // the last continue the save holds his XP, the skill and the unlocked gear.
    [Fact]
    public void DebriefGivesTheCrewXPLevelsThemUpAndSavesTheirNewSkillAndGear()
    {
        CrewSkillAbilityBool evade = Asset<CrewSkillAbilityBool>("Skill_Evade").Set("m_identifier", "Skill_Evade").Set("m_unlockLevel1Based", 2)
            .Set("m_titleNamedText", "skill_evade").Set("m_descriptionNamedText", "skill_evade_desc");
        CrewRoleTypeData pilot = Asset<CrewRoleTypeData>("CrewRole_Pilot").Set("m_roleIdentifier", "CrewRole_Pilot").Set("m_namedTextTitle", "role_pilot")
            .Set("m_skillAbilities", new[] { evade }).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
        CampaignMissionData salvage = FixedMission();
        LoadSystemsAndCampaign(Campaign(new[] { salvage, DynamicMission("D_Patrol") }), new[] { pilot }, BriefingStrings.Concat(new[] { ("debrief_salvage", "Cargo recovered"),
            ("gear_visor", "Visor Mk {0}"), ("gear_visor_desc", "Sees in the dark"), ("skill_evade", "Evasive Manoeuvre"), ("skill_evade_desc", "Dodge"),
            ("role_pilot", "Pilot"), ("secondary_locked", "Level {0}") }).ToArray());
        salvage.Set("m_missionDebriefObjectiveText", "debrief_salvage");
        CrewMemberData crewman = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew().Single();
        crewman.GetRolePrimary().ModifyXP(90);
        Asset<CrewEquipmentCatalogueItem>("CrewEquipment_Headgear_Visor").Set("m_equipmentType", CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear)
            .Set("m_researchUnlockRequirement", 30).Set("m_icon", new Texture2D(1, 1)).Set("m_namedTextTitle", "gear_visor").Set("m_namedTextDescription", "gear_visor_desc").AddToCatalogue();
        Debriefing d = LoadDebriefingRoom(LoadBriefingRoom());
        EngineLoop.Frame();

        d.Flow.GoToDebrief(new DebriefingScreenController.DebriefingState
        {
            m_missionComplete = true, m_campaignData = salvage, m_missionData = salvage.GetMissionData(0), m_xpGained = 50,
        });
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Click(d.Continue);
        // The crew page: the card, the XP counted up, the level-up.
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Transform card = d.Crew.transform.GetChild(0);
        Assert.Equal(crewman.GetFullName().GetString(), Text(card, "Name"));
        Assert.True(card.Find("Survived").gameObject.activeSelf);
        Assert.Equal(140, crewman.GetRolePrimary().GetXP());
        Assert.Equal("Evasive Manoeuvre", Text(card, "NewAbilitiesPrimary/NewAbility(Clone)/Title"));
        Assert.Contains("DEBRIEF_CREW_LEVELUP", WingroveRoot.PostedEventNames);
        Click(d.Continue);
        // The skill page.
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Transform skill = d.Skills.transform.GetChild(0);
        Assert.Equal("Evasive Manoeuvre", Text(skill, "Ability"));
        Assert.Equal("Pilot", Text(skill, "Role"));
        Click(d.Continue);
        // The gear page.
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Assert.Equal("Visor Mk 0", Text(d.Unlocks.transform.GetChild(0), "Title"));
        Click(d.Continue);
        EngineLoop.Frames(3);

        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        Assert.True(CrewRoleCatalogue.Instance.DoesCharacterHaveSkill(evade, save.GetAllCrew().Single()));
        Assert.True(save.IsCrewGearCategoryUnlocked((int)CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear));
        Assert.Equal(1, save.GetAllCrew().Single().GetStats().GetMissionsSuccessful().Get());
        Assert.Contains("C01_M01", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "SpaceCrew_Main_1.dat")));
        Assert.Empty(EngineLoop.Exceptions);
    }

    private static GameObject CrewAvatarPrefab()
    {
        return EngineLoop.BuildPrefab("Crewman", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            DressGraphics(root, avatar, false);
            FlashManager flashes = root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]);
            CharacterMovementController movement = root.AddComponent<CharacterMovementController>().Set("m_avatar", avatar);
            InstructionRunner runner = root.AddComponent<InstructionRunner>();
            Animator animator = root.AddComponent<Animator>();
            CharacterAnimation animation = root.AddComponent<CharacterAnimation>().Set("m_animator", animator);
            CharacterOutlines outlines = root.AddComponent<CharacterOutlines>().Set("m_outlineFlashManager", Child<FlashManager>("Outline", root.transform).Set("m_renderers", new Renderer[0]));
            CharacterHealthState health = root.AddComponent<CharacterHealthState>();
            CharacterInMissionController inMission = root.AddComponent<CharacterInMissionController>();
            GameObject clickable = Empty("Selectable", root.transform);
            clickable.transform.localPosition = new Vector3(0, 1, 0);
            clickable.AddComponent<BoxCollider>().size = new Vector3(0.6f, 2f, 0.6f);
            CharacterSelectable selectable = clickable.AddComponent<CharacterSelectable>().Set("m_characterSelf", avatar).Set("m_outlines", outlines);
            PositionConverter position = root.AddComponent<PositionConverter>().Set("m_transform", root.transform).Set("m_canAssumeFastLocal", true);
            OnBoardTarget target = root.AddComponent<OnBoardTarget>().Set("m_healthState", health).Set("m_avatar", avatar);
            TractorBeamGrabbableObject grabbable = Child<TractorBeamGrabbableObject>("Grabbable", root.transform).Set("m_rootTransform", root.transform);
            DamageableStandard damage = Child<DamageableStandard>("Hitbox", root.transform);
            health.Set("m_startingHealth", 100f).Set("m_damageReceiver", damage).Set("m_characterAvatar", avatar).Set("m_incapacitatedTimerLength", 30f)
                .Set("m_reviveHealthFactor", 0.25f).Set("m_movementController", movement).Set("m_radiationDamageRateMax", 2f)
                .Set("m_damageFlash", root.AddComponent<DamageFlash>().Set("m_flashManager", flashes)).Set("m_inMissionController", inMission)
                .Set("m_transformToDisableWhileUndamagaeable", damage.gameObject);
            inMission.Set("m_avatar", avatar).Set("m_instructions", runner).Set("m_healthState", health).Set("m_tractorBeamGrabbable", grabbable)
                .Set("m_characterShadow", Empty("Shadow", root.transform));
            root.AddComponent<HintArrowNamedPointable>();
            avatar.Set("m_instructionRunner", runner).Set("m_characterMovement", movement).Set("m_characterAnimation", animation)
                .Set("m_selectableItem", selectable).Set("m_inMissionController", inMission).Set("m_characterOutlines", outlines)
                .Set("m_healthState", health).Set("m_positionConverter", position).Set("m_thisOnBoardTarget", target)
                .Set("m_flashManagerMain", flashes)
                .Set("m_onboardDefenseSkill", ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Set("m_identifier", "Skill_OnBoardDefense")).Set("m_softAvoider", root.AddComponent<SoftAvoider>().Set("m_positionConverter", position));
        });
    }

    // ---- The crew panel prefab: a card with its bars, texts, portrait and state displays. ----
    private static SetActiveWrapper Toggle(string name, Transform parent)
    {
        return Child<SetActiveWrapper>(name, parent);
    }

    private static GameObject CrewPanelPrefab()
    {
        return EngineLoop.BuildPrefab("CrewPanel", root =>
        {
            Transform t = root.transform;
            root.AddComponent<BoxCollider>().size = new Vector3(2, 1, 0.1f);
            CrewMemberUISelectable select = root.AddComponent<CrewMemberUISelectable>().Set("m_hoverHierarchy", Empty("Hover", t));
            MeshRenderer portrait = Child<MeshRenderer>("Portrait", t), portraitDead = Child<MeshRenderer>("PortraitDead", t);
            portrait.sharedMaterial = new Material(Shader.Find("Portrait"));
            portraitDead.sharedMaterial = new Material(Shader.Find("Portrait"));
            root.AddComponent<CrewMemberDisplayUIPanel>()
                .Set("m_healthBar", Child<ScalingProgressBar>("Health", t)).Set("m_oxygenBar", Child<ScalingProgressBar>("Oxygen", t))
                .Set("m_radiationBar", Child<ScalingProgressBar>("Radiation", t)).Set("m_selectedHighlight", Empty("Selected", t))
                .Set("m_selectButton", select).Set("m_currentStationIcons", new tk2dBaseSprite[] { Child<tk2dSprite>("StationIcon", t) })
                .Set("m_speechHierarchy", Empty("Speech", t)).Set("m_speechTextMesh", Child<tk2dTextMeshMulti>("SpeechText", t))
                .Set("m_numberTextMesh", Child<tk2dTextMeshMulti>("Number", t)).Set("m_nameTextMesh", Child<tk2dTextMeshMulti>("Name", t))
                .Set("m_portraitRenderer", portrait).Set("m_portraitRendererDead", portraitDead)
                .Set("m_roleDisplay", Child<CrewMemberRoleDisplay>("Role", t).Set("m_singleSkillHierarchy", Empty("Single", t)).Set("m_dualSkillHierarchy", Empty("Dual", t))
                    .Set("m_primarySkillSprites", new tk2dSprite[0]).Set("m_secondarySkillSprite", new tk2dSprite[0])
                    .Set("m_primarySkillLevels", new tk2dTextMeshMulti[0]).Set("m_secondarySkillLevels", new tk2dTextMeshMulti[0]))
                .Set("m_progressSprite", Child<tk2dRadialSprite>("Progress", t)).Set("m_flashManager", Child<FlashManager>("Flash", t).Set("m_renderers", new Renderer[0]))
                .Set("m_incapacitatedCountdown", Empty("Countdown", t)).Set("m_incapacitatedCountdownNumberText", Child<tk2dTextMeshMulti>("CountdownText", t))
                .Set("m_deadDisplay", Empty("Dead", t)).Set("m_radiationDamageActive", Toggle("Radiation", t)).Set("m_oxygenDamageActive", Toggle("NoOxygen", t))
                .Set("m_looseInSpaceActive", Toggle("Loose", t)).Set("m_oxygenDamageTimerActive", Toggle("OxygenTimer", t))
                .Set("m_oxygenTimer", Child<tk2dTextMeshMulti>("OxygenTimerText", t)).Set("m_actionProgress", Toggle("Action", t))
                .Set("m_actionProgressIcons", new tk2dBaseSprite[0]).Set("m_selectedSetActive", Toggle("SelectedOn", t))
                .Set("m_stationIconSetActive", Toggle("StationOn", t)).Set("m_deadDisplaySetActive", Toggle("DeadOn", t))
                .Set("m_incapacitatedSetActive", Toggle("IncapacitatedOn", t)).Set("m_backgroundDefault", Toggle("Back", t))
                .Set("m_backgroundInDanger", Toggle("BackDanger", t))
                .Set("m_skillIconsSelectable", new SetActiveWrapper[0]).Set("m_skillIconsNotSelectable", new SetActiveWrapper[0]);
            root.AddComponent<HintArrowNamedPointable>();
        });
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    private void LoadMissionSystems()
    {
        GameObject systems = new GameObject("SystemPrefab");
        WingroveRoot root = systems.AddComponent<WingroveRoot>();
        Empty("Soundtrack", Empty("MusicMixer", Empty("MainMixer", root.transform).transform).transform).AddComponent<WingroveGroupInformation>();
        systems.AddComponent<PoolManager>();
        systems.AddComponent<TexturePool>();
        systems.AddComponent<LanguageCatalogue>();
        systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
        systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
        systems.AddComponent<CurrentGameState>();
        systems.AddComponent<MusicSelectionRulesCatalogue>();
        systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
        systems.AddComponent<CrewNamesCatalogue>();
        systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
        systems.AddComponent<CharacterAppearanceCatalogue>();
        systems.AddComponent<CrewEquipmentCatalogue>();
        FlashCatalogue flashes = systems.AddComponent<FlashCatalogue>();
        foreach (string flash in new[] { "m_damageHitFlash", "m_damageHitFlashAlreadyDestroyed", "m_lowHealthFlash", "m_lowHealthFlashSystem", "m_criticalHealthFlash",
            "m_destroyedFlash", "m_irradiatedState", "m_beingIrradiatedFlash", "m_healingFlash", "m_healCompleteFlash", "m_oxygenDamageFlash", "m_frozenDeathFlash" })
        {
            flashes.Set(flash, ScriptableObject.CreateInstance<FlashManagerFlashSetting>().Named(flash).Set("m_duration", 0.5f).Set("m_maxColor", Color.white));
        }
        systems.AddComponent<UIInteractionStack>();
        systems.AddComponent<MouseEventGenerator>();
        systems.AddComponent<RewiredEventGenerator>();
        // The portrait booth the crew panels take their pictures from.
        CharacterAvatarPhotoBooth booth = Child<CharacterAvatarPhotoBooth>("AvatarBooth", systems.transform);
        booth.Set("m_camera", booth.gameObject.AddComponent<Camera>()).Set("m_characterGraphicsNode", booth.transform)
            .Set("m_characterPrefab", EngineLoop.BuildPrefab("BoothCharacter", root => DressGraphics(root, root.AddComponent<CharacterAvatar>(), true)));
        Object.DontDestroyOnLoad(systems);
    }

    private AreaData m_startArea;
    private CrewRoleTypeData m_pilot, m_engineer;
    private Camera m_camera;
    private ShipSystems m_ship;
    private NavMeshArea m_deck;
    private WalkCollider m_floor;

    private MissionData OneAreaMission()
    {
        GameObject prefab = EngineLoop.BuildPrefab("Mission_Test", go =>
        {
            GameObject area = Empty("Area_Start", go.transform);
            area.SetActive(false);
            go.AddComponent<MissionPrefab>().Set("m_allAreas", new List<MissionPrefab.MissionPrefabArea>
            {
                new MissionPrefab.MissionPrefabArea { m_areaToggleHierarchy = area, m_forArea = m_startArea }
            });
        });
        return ScriptableObject.CreateInstance<MissionData>().Set("m_startArea", m_startArea).Set("m_missionObjectsPrefab", prefab)
            .Set("m_validAreas", new List<MissionData.MissionArea> { new MissionData.MissionArea { m_area = m_startArea } });
    }

    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadMission(params (string key, string text)[] strings)
    {
        Host.Reset("Mission");
        m_startArea = ScriptableObject.CreateInstance<AreaData>().Named("Area_Start").Set("m_paths", new AreaData[0]);
        AreaData area = m_startArea;
        m_startArea.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_Start", go => go.AddComponent<AreaInformation>()
            .Set("m_area", area).Set("m_waypoints", new List<HyperspaceWaypoint>()).Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")))));
        m_pilot = Role("CrewRole_Pilot");
        m_engineer = Role("CrewRole_Engineer");
        MissionData mission = OneAreaMission();
        EngineLoop.LoadObjects(LoadMissionSystems);
        m_pilot.AddToCatalogue();
        m_engineer.AddToCatalogue();
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign")
            .Set("m_roleRequirements", new[] { m_pilot, m_engineer }).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_shipUpgradeSpecification", ScriptableObject.CreateInstance<ShipUpgradeSpecification>().Set("m_shipUpgradeSlots", new ShipUpgradeSpecification.ShipSlotSpecification[0])
                .Set("m_liverySetGroups", new ShipUpgradeSpecification.RandomLiverySetGroup[0]).Set("m_liverySetGroupsText", new ShipUpgradeSpecification.RandomLiverySetGroup[0]))
            .AddToCatalogue();
        Texts(strings).AddToCatalogue();
        LanguageCatalogue.Instance.SetLanguage("en", new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_cultureInfoString = "en-US" });
        RegisterCrewCatalogueItems();
        SaveTypeAccess.Instance.GetCampaignData().New();
        // The briefing's crew: one of each role.
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_pilot));
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_engineer));
        EngineLoop.LoadObjects(() =>
        {
            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            Host.Add<OnBoardTargetManager>("Targets");
            Host.Add<SpeechPrioritiser>("Speech");
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech");
            Host.Add<GameFeatureBlockSettings>("FeatureBlocks");
            Host.Add<GameSpeedTimeManager>("GameSpeed");

            GameObject cameraObject = new GameObject("MainCamera");
            cameraObject.transform.position = new Vector3(0, 20, 0);
            cameraObject.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            m_camera = cameraObject.AddComponent<Camera>();
            m_camera.orthographic = true;
            m_camera.orthographicSize = 5;
            cameraObject.AddComponent<UIInteractionCamera>().Set("m_camera", m_camera).Set("m_raycastLayers", (LayerMask)~0);
            cameraObject.AddComponent<UIInteractionFilterStandardMouse>().Set("m_autoAddRemoveMouse", true)
                .Set("m_filterMask", cameraObject.AddComponent<UIInteractionFilterMaskAll>());

            m_ship = Host.Add<ShipSystems>("Ship");
            m_deck = Child<NavMeshArea>("Deck", m_ship.transform);
            m_floor = Child<WalkCollider>("Floor", m_ship.transform).Set("m_navMeshArea", m_deck);
            m_floor.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 0.1f, 10);
            Child<OnBoardCombatShipTacticalGrid>("TacticalGrid", m_ship.transform).Set("m_grid", Grid()).Set("m_gridSpaceSize", 1f)
                .Set("m_gridStartPositionShipLocal", new Vector3(-5, 0, -5)).Set("m_gridEndPositionShipLocal", new Vector3(6, 0, 6));
            GameObject atRest = Empty("SystemsAtRest", m_ship.transform);
            atRest.SetActive(false);
            ShipSystemHealthReactor reactorHealth = atRest.AddComponent<ShipSystemHealthReactor>();
            ShipStations stations = atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]);
            m_ship.Set("m_walkColliders", new[] { m_floor }).Set("m_allRacks", new EquipmentRack[0]).Set("m_defaultNavMeshArea", m_deck)
                .Set("m_shipNavigation", Child<ShipNavigationSystem>("Navigation", m_ship.transform).Set("m_shipSystems", m_ship))
                .Set("m_playerShipMotion", atRest.AddComponent<PlayerShipMotionControl>())
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", reactorHealth)
                    // Engines, shields and a hyperdrive still locked: the crew's shield-power remark stays quiet.
                    .Set("m_allSystems", new[] { "Engines", "Shields", "Hyperdrive" }.Select(n => Locked(Child<ReactorDrivenSystem>(n, atRest.transform), n == "Hyperdrive")).ToArray()))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", stations);

            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", m_ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            GameObject ui = new GameObject("CrewUI");
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_crewmanPrefab", CrewAvatarPrefab()).Set("m_crewUIPanelPrefab", CrewPanelPrefab())
                .Set("m_uiHierarchy", ui.transform)
                .Set("m_crewLost", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("CrewLost"))
                .Set("m_crewLostMultiple", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("CrewLostMultiple")).Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new[] { Host.Add<UIInteractionFilterButtonPressForUISelectable>("Crew1"), Host.Add<UIInteractionFilterButtonPressForUISelectable>("Crew2") });

            // Holding Back on the pad lets the stick pick a crewman.
            GameObject pad = new GameObject("GamepadSelect");
            pad.AddComponent<UIInteractionFilterSelectCrewGamepad>().Set("m_autoAddRemoveController", true)
                .Set("m_timeModifierWhileSelecting", new GameSpeedTimeManager.TimeModifier(0.25f, false)).Set("m_showBumpAnimator", pad.AddComponent<Animator>());
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew).Set("m_mainCamera", m_camera)
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
                .Set("m_pathPreview", PathPreview("PathPreview")).Set("m_pathPreviewOther", PathPreview("PathPreviewOther"))
                .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
                .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
                .Set("m_uiHideHierarchy", new GameObject("HideableUI"));

            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            foreach (string trigger in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_onReturnJourneyGood", "m_goingBadly", "m_areaIsHuman" })
            {
                rules.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }
            Host.Add<TopBarInfoQueue>("TopBar");
            Host.Add<Jabberer>("Jabberer").Set("m_standardSetting", new JabberSpeechSetting().Set("m_syllablesMin", 2).Set("m_syllablesMax", 3))
                .Set("m_yelpSetting", new JabberSpeechSetting().Set("m_syllablesMin", 1).Set("m_syllablesMax", 2));

            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            Host.Add<MissionManager>("MissionManager");
        });
    }

    // An 11 x 11 grid of 1 m squares over the deck, from (-5, 0, -5).
    private static OnBoardCombatShipTacticalGrid.ShipGridSquare[] Grid()
    {
        List<OnBoardCombatShipTacticalGrid.ShipGridSquare> squares = new List<OnBoardCombatShipTacticalGrid.ShipGridSquare>();
        for (int x = 0; x <= 10; x++)
        {
            for (int z = 0; z <= 10; z++)
            {
                squares.Add(new OnBoardCombatShipTacticalGrid.ShipGridSquare
                {
                    m_gridX = x, m_gridZ = z, m_accessible = true, m_shipLocalCentrePosition = new Vector3(x - 5, 0, z - 5),
                    m_lineOfSightToThisPositions = new Vector2Int[0], m_goodCoverFromThisPositions = new Vector2Int[0], m_supportThisPositions = new Vector2Int[0],
                });
            }
        }
        return squares.ToArray();
    }

    private static PathPreview PathPreview(string name)
    {
        PathPreview preview = Host.Add<PathPreview>(name);
        LineRenderer line = preview.gameObject.AddComponent<LineRenderer>();
        line.sharedMaterial = new Material(Shader.Find("Path"));
        return preview.Set("m_lineRenderer", line).Set("m_tileTime", 1f).Set("m_animator", preview.gameObject.AddComponent<Animator>())
            .Set("m_endCursorRenderer", Cursor(preview.transform)).Set("m_endCursorDangerIcon", Empty("Danger", preview.transform));
    }

    private static MeshRenderer Cursor(Transform parent)
    {
        MeshRenderer cursor = Child<MeshRenderer>("Cursor", parent);
        cursor.sharedMaterial = new Material(Shader.Find("Cursor"));
        return cursor;
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    // A click on the deck at a world point, through the main camera and the mouse filter.
    private void ClickAt(Vector3 world)
    {
        Input.SetMousePosition(m_camera.WorldToScreenPoint(world));
        EngineLoop.Frame();
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
    }

    private static ReactorDrivenSystem Locked(ReactorDrivenSystem system, bool locked)
    {
        system.SetLocked(locked);
        return system;
    }

    private static void Hurt(CharacterAvatar crewman, float damage)
    {
        DamageInformation hit = new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard, 0f, damage, damage,
            DamageInformation.DamageTeam.EnemySource, DamageInformation.EffectHintType.NoEffect);
        crewman.GetComponentInChildren<DamageableStandard>().DoPassThroughDamage(damage, hit);
    }


    // ---- Job 38 and job 35 in the mission: the crew panels, and what the crew say ----
    // The crew panels sit under the UI hierarchy in spawn order.
    private GameObject Panel(CharacterAvatar crewman)
    {
        return GameObject.Find("CrewUI").transform.GetChild(Crew.IndexOf(crewman)).gameObject;
    }

    private static bool On(GameObject panel, string part) { return panel.transform.Find(part).gameObject.activeSelf; }

    // Job 38, crew panel: the pilot's card shows his health bar full, then at 40% after a 60-point
    // hit, then, knocked down, empty bars, the incapacitated display and the danger background.
    [Fact]
    public void CrewPanelShowsHealthAndTheKnockedDownState()
    {
        LoadMission();
        EngineLoop.Frames(2);
        CharacterAvatar pilot = Crew[0];
        GameObject panel = Panel(pilot);
        Assert.Equal(1f, panel.transform.Find("Health").localScale.x);

        Hurt(pilot, 60f);
        EngineLoop.Frame();
        Assert.Equal(0.4f, panel.transform.Find("Health").localScale.x, 3);
        Assert.False(On(panel, "IncapacitatedOn"));

        Hurt(pilot, 60f);
        EngineLoop.Frames(2);
        Assert.Equal(0f, panel.transform.Find("Health").localScale.x);
        Assert.True(On(panel, "IncapacitatedOn"));
        Assert.True(On(panel, "BackDanger"));
        Assert.False(On(panel, "Back"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 35, crew speech: a fire spotted by the pilot is said by him (the triggerer speaks) once the
    // 15 s opening quiet has passed; his card shows the line and he jabbers. A second sighting
    // within the trigger's 15 s repeat limit is not said again, and the line ends after 3 s.
    [Fact]
    public void FireSpottedIsSaidOnTheSpottersCardOnceUntilItsCooldownHasPassed()
    {
        LoadMission(("speech_crewman_fire_spotted", "Fire on deck!"));
        EngineLoop.Frames(2);
        CharacterAvatar pilot = Crew[0];
        GameObject panel = Panel(pilot);

        // Nothing is said in the first 15 s of the mission.
        CrewMiscSpeechTriggers.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.FireSpotted, pilot);
        Assert.Null(SpeechPrioritiser.Instance.GetCurrentSpeechFor(pilot.GetCrewMemberData()));
        EngineLoop.Frames(16 * 60);

        CrewMiscSpeechTriggers.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.FireSpotted, pilot);
        Assert.Equal("Fire on deck!", SpeechPrioritiser.Instance.GetCurrentSpeechFor(pilot.GetCrewMemberData()).GetText().GetString());
        Assert.Null(SpeechPrioritiser.Instance.GetCurrentSpeechFor(Crew[1].GetCrewMemberData()));
        EngineLoop.Frame();
        Assert.True(On(panel, "Speech"));
        Assert.Contains("SPEECH_SHIP_INTERNAL_START", WingroveRoot.PostedEventNames);

        // Over after 3 s; a fresh sighting 4 s after the first is still inside the 15 s limit.
        EngineLoop.Frames(4 * 60);
        Assert.Null(SpeechPrioritiser.Instance.GetCurrentSpeechFor(pilot.GetCrewMemberData()));
        CrewMiscSpeechTriggers.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.FireSpotted, pilot);
        Assert.Null(SpeechPrioritiser.Instance.GetCurrentSpeechFor(pilot.GetCrewMemberData()));
        EngineLoop.Frame();
        Assert.False(On(panel, "Speech"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
