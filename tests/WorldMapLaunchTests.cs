/*
 * Tests run against the engine host in the "engine" xUnit collection, so they do not run in
 * parallel with other tests in that collection. They cover four areas: the map builder's nodes and
 * jump distances, seeded dynamic missions drawn from a template, a debug launch that goes through
 * the boot scene into the mission scene, and champion selection on the briefing screen. xUnit
 * builds a new instance for each test, so the constructor resets the host and rebuilds the shared
 * five-area graph and the champion every time. Each test then builds its own scenes from the
 * private helpers. Some calls must come in order: paths before GiveAreaPrefab, and LoadLanguage
 * before any text is read.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;

/// Job 14 (loose parts): the world map builder, dynamic missions from a template and seed, a
/// dynamic mission launched through the boot scene into the mission scene, and choosing a champion
/// on the briefing screen.
[Collection("engine")]
public class WorldMapLaunchTests
{
    // The campaign's map (as in BriefingDebriefingTests): Home links to A and B; A to C; B and C to
    // Target. Each area has its prefab, as the mission scene loads it.
    private readonly AreaData m_home, m_a, m_b, m_c, m_target;
    /// <summary>
    /// Shared prefab used as the template's only general-area prefab, so every non-target area of a
    /// patrol draws this one.
    /// </summary>
    private readonly GameObject m_plainPrefab;
    /// <summary>
    /// Rewards 700 and 70 and identifier "mantis" are read back by the briefing and launch tests;
    /// its name and description keys resolve through PatrolStrings.
    /// </summary>
    private readonly PhasmidChampionData m_champion;

    public WorldMapLaunchTests()
    {
        // Resetting the host first clears engine state left by an earlier test in the collection
        // before any asset is made.
        Host.Reset("Editor");
        // The map positions become node positions in the builder test; for example, Target at (30,
        // 0) is expected at local (30, 0, 0).
        m_home = Area("Area_Home", 0, 0); m_a = Area("Area_A", 10, 5); m_b = Area("Area_B", 10, -5); m_c = Area("Area_C", 20, 5); m_target = Area("Area_Target", 30, 0);
        // Paths are listed from both ends, so every link can be walked either way. From Home,
        // Target is two jumps through B and C is two jumps through A; no area is one jump from
        // both.
        m_home.Set("m_paths", new[] { m_a, m_b }); m_a.Set("m_paths", new[] { m_home, m_c }); m_b.Set("m_paths", new[] { m_home, m_target });
        m_c.Set("m_paths", new[] { m_a, m_target }); m_target.Set("m_paths", new[] { m_b, m_c });
        m_plainPrefab = EngineLoop.NewPrefab("Plain");
        // The description text "{0} hunts alone." is formatted with the champion's name, which is
        // how the briefing shows "The Mantis hunts alone."
        m_champion = Asset<PhasmidChampionData>("Champion_Mantis").Set("m_championName", "champ_mantis").Set("m_championDescription", "champ_mantis_desc")
            .Set("m_uniqueIdentifier", "mantis").Set("m_hologramPrefab", EngineLoop.NewPrefab("MantisHologram")).Set("m_characterIcon", new Texture2D(1, 1))
            .Set("m_rewardCredits", 700).Set("m_rewardResearch", 70);
    }

    /// <summary>
    /// Gives each asset a name; the builder test expects its node names to match the area asset
    /// names.
    /// </summary>
    private static T Asset<T>(string name) where T : ScriptableObject
    {
        return ScriptableObject.CreateInstance<T>().Named(name);
    }

    private static AreaData Area(string name, float x, float y)
    {
        // The area name is the lower-cased asset name, so "Area_Target" becomes the text key
        // "area_target", which PatrolStrings maps to "Kepler".
        return Asset<AreaData>(name).Set("m_areaName", name.ToLower()).Set("m_uiMapPosition", new Vector2(x, y));
    }

    // An area's prefab, as the mission scene loads it: its information, sky and one gate per path.
    private static void GiveAreaPrefab(AreaData area)
    {
        // One tag-marker prefab is built per area and shared by all of that area's gates.
        GameObject marker = EngineLoop.BuildPrefab("TagMarker", go => go.AddComponent<TaggableUIMarker>()
            .Set("m_toggleableHierarchies", new GameObject[0]).Set("m_progressSprites", new tk2dRadialSprite[0]));
        // Reads the area's paths, so it must run after the constructor has set them; Home, for
        // example, gets two gates.
        area.Set("m_areaPrefab", EngineLoop.BuildPrefab(area.name + "_Prefab", go =>
        {
            List<HyperspaceWaypoint> gates = area.GetPaths().Select(to =>
            {
                // Each gate is a child of the prefab root, named after the area it leads to, e.g.
                // "Gate_Area_A".
                HyperspaceWaypoint gate = Host.Add<HyperspaceWaypoint>("Gate_" + to.name, go.transform);
                // The gate and its repairable object are given this same locator component.
                MissionObjectLocator locator = gate.gameObject.AddComponent<MissionObjectLocator>();
                return gate.Set("m_targetArea", to).Set("m_enabledHierarchy", new GameObject("Enabled")).Set("m_objectLocator", locator).Set("m_animators", new Animator[0])
                    .Set("m_repairable", gate.gameObject.AddComponent<ExternalRepairableObject>().Set("m_moduleSlots", new List<ExternalRepairableObjectModuleSlot>()).Set("m_objectLocator", locator))
                    .Set("m_taggableItem", gate.gameObject.AddComponent<TaggableItem>().Set("m_taggableUIItemPrefab", marker).Set("m_isNavigationTaggable", true));
            }).ToList();
            // The area information lists the gates built above, in path order, and gets a cubemap
            // skybox material.
            go.AddComponent<AreaInformation>().Set("m_area", area).Set("m_waypoints", gates).Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")));
        }));
    }

    // A patrol from Home to Target or C, drawn by seed; the target's spawn is its own prefab.
    private CampaignMissionData Patrol(params MissionDataTemplate.BlockedArea[] blocked)
    {
        // Takes Target and C as the possible targets and Home as the start; the blocked-area rules
        // passed in go in unchanged as a list, and an empty call gives an empty list.
        MissionDataTemplate template = Asset<MissionDataTemplate>("Template_Patrol").Set("m_startArea", m_home)
            .Set("m_potentialTargetAreas", new[] { m_target, m_c }).Set("m_generalAreaPrefabsRandom", new[] { m_plainPrefab })
            .Set("m_targetAreaPrefabsRandom", new[] { EngineLoop.NewPrefab("TargetEncounter") }).Set("m_objectivePrefab", EngineLoop.NewPrefab("PatrolObjective"))
            .Set("m_missionBriefingNamedText", new[] { "brief_patrol" }).Set("m_missionBriefingTitleText", new[] { "title_patrol" })
            .Set("m_blockedAreas", blocked.ToList());
        // Wraps the template in a campaign mission with rewards of 300 and 10, and empty
        // completion and hide-if-complete lists, so nothing hides or gates it.
        return Asset<CampaignMissionData>("D_Patrol").Set("m_uniqueReference", "D_Patrol").Set("m_missionDataTemplate", template)
            .Set("m_missionRewardFunds", 300).Set("m_missionRewardResearch", 10)
            .Set("m_missionCompletionsRequired", new string[0]).Set("m_dontShowIfComplete", new string[0]);
    }

    /// <summary>
    /// Lists the mission's areas in mission order. For a patrol to Target that is Home, Target, B:
    /// start, target, then the area between them.
    /// </summary>
    private static AreaData[] Route(MissionData mission)
    {
        return mission.GetMissionAreas().Select(a => a.m_area).ToArray();
    }

    // The game's text in English, as the editor's import builds it (as in BriefingDebriefingTests).
    private static void LoadLanguage(params (string key, string text)[] strings)
    {
        // The language catalogue is created inside a loaded scene; the texts are then added to the
        // catalogue and English is selected.
        EngineLoop.LoadObjects(() => Host.Add<LanguageCatalogue>("Language"));
        BootScene.Texts("Language_Main", strings).AddToCatalogue();
        BootScene.UseEnglish();
    }

    /// <summary>
    /// Title and briefing keys take the target's area name. Seed-drawn Target gives "Patrol to
    /// Kepler", and C gives "Patrol to Vega".
    /// </summary>
    private static readonly (string, string)[] PatrolStrings =
    {
        ("title_patrol", "Patrol to {0}"), ("brief_patrol", "Sweep {0}."), ("area_target", "Kepler"), ("area_c", "Vega"),
        ("champ_mantis", "The Mantis"), ("champ_mantis_desc", "{0} hunts alone."),
    };

    // ---- WorldMapBuilder ----

    // The editor's rebuild: one node per area reachable from the map's start, at its map position,
    // plus one per environmental body; what was under the builder before is gone; the jump table
    // holds the fewest jumps between areas, -1 for an area off the map.
    [Fact]
    public void WorldMapBuilderMakesANodePerReachableAreaAndCountsJumps()
    {
        // The island has no paths and no area links to it, so it cannot be reached from Home.
        AreaData island = Area("Area_Island", 50, 50).Set("m_paths", new AreaData[0]);
        AreaEnvironmentalBody moon = Asset<AreaEnvironmentalBody>("Moon");
        // The moon's map position (3, 4) is given through its setter, unlike the areas, which are
        // set by field.
        moon.SetMapPosition(new Vector2(3, 4));
        WorldMapBuilder builder = null;
        // The builder and a leftover child are created in a loaded scene before the rebuild, so
        // the test can see that Reload removes what was already there.
        EngineLoop.LoadObjects(() =>
        {
            builder = Host.Add<WorldMapBuilder>("WorldMap").Set("m_mapData", Asset<AreaMapData>("Map")
                .Set("m_startingArea", m_home).Set("m_environmentalBodies", new[] { moon }));
            Host.Add<Transform>("StaleNode", builder.transform);
        });

        // The expected result is five area nodes plus one body node. The island is absent and the
        // stale child is gone.
        builder.Reload();

        // Areas come in the order Home, then A and B at one jump, then C and Target at two. The
        // body's node comes last, named with a leading underscore.
        Assert.Equal(new[] { "Area_Home", "Area_A", "Area_B", "Area_C", "Area_Target", "_Moon" },
            builder.transform.Cast<Transform>().Select(t => t.name).ToArray());
        Assert.Equal(new Vector3(30, 0, 0), builder.GetNodeFor(m_target).transform.localPosition);
        Assert.Same(moon, builder.GetAllNodes().Last().GetEnvironmentalBody());
        // An area that cannot be reached gets no node, so the lookup returns null rather than
        // throwing.
        Assert.Null(builder.GetNodeFor(island));
        // Home to Target: Home–B–Target is 2. A to Target: A–C–Target is 2, shorter than
        // A–Home–B–Target at 3.
        Assert.Equal(2, builder.GetJumpDistance(m_home, m_target));
        Assert.Equal(2, builder.GetJumpDistance(m_a, m_target));
        Assert.Equal(0, builder.GetJumpDistance(m_c, m_c));
        // Reaching the island is impossible, so the distance is the -1 marker rather than a count.
        Assert.Equal(-1, builder.GetJumpDistance(m_home, island));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- CampaignMissionData: dynamic missions from a template and a seed ----

    // The same seed gives the same mission; seeds between them draw every target the template
    // offers and no other, each flown over the areas of its shortest routes.
    [Fact]
    public void DynamicMissionIsFixedBySeedAndDrawsTheTemplatesTargets()
    {
        // Language is loaded first because the title check at the end reads translated text.
        LoadLanguage(PatrolStrings);
        CampaignMissionData patrol = Patrol();

        MissionData first = patrol.GetMissionData(1234), again = patrol.GetMissionData(1234);
        // Each call builds a new MissionData, so "same mission" here means the same target and
        // route, not the same object.
        Assert.NotSame(first, again);
        Assert.Same(first.GetTargetArea(), again.GetTargetArea());
        Assert.Equal(Route(first), Route(again));

        // Seeds 0 to 19 are grouped by target. This relies on both targets turning up within those
        // twenty seeds; the count check of 2 guards against a third target.
        Dictionary<AreaData, AreaData[]> routes = Enumerable.Range(0, 20).Select(patrol.GetMissionData)
            .GroupBy(m => m.GetTargetArea()).ToDictionary(g => g.Key, g => Route(g.First()));
        // Each target has one shortest route, so the route is fixed: Target goes through B, and C
        // goes through A.
        Assert.Equal(new[] { m_home, m_target, m_b }, routes[m_target]);
        Assert.Equal(new[] { m_home, m_c, m_a }, routes[m_c]);
        Assert.Equal(2, routes.Count);
        // Its title names the target the seed drew.
        Assert.Equal("Patrol to " + (first.GetTargetArea() == m_target ? "Kepler" : "Vega"), patrol.GetMissionTitle(1234).GetString());
    }

    // A blocked neighbour of the target keeps the route out of it, even when it is the only
    // shortest way: the mission is then the start and the target alone.
    [Fact]
    public void BlockedAreasAreLeftOffTheirTargetsRoute()
    {
        LoadLanguage(PatrolStrings);
        // The rule blocks B only for missions whose target is Target, so missions to C are not
        // affected.
        CampaignMissionData patrol = Patrol(new MissionDataTemplate.BlockedArea { m_target = m_target, m_blockedAreas = new List<AreaData> { m_b } });

        // First throws if no seed from 0 to 19 draws that target, so the test fails loudly rather
        // than passing empty.
        MissionData toTarget = Enumerable.Range(0, 20).Select(patrol.GetMissionData).First(m => m.GetTargetArea() == m_target);
        MissionData toC = Enumerable.Range(0, 20).Select(patrol.GetMissionData).First(m => m.GetTargetArea() == m_c);
        // With B blocked, no other two-jump way to Target exists, so the route drops to start and
        // target.
        Assert.Equal(new[] { m_home, m_target }, Route(toTarget));
        Assert.Equal(new[] { m_home, m_c, m_a }, Route(toC));
    }

    // ---- LaunchDynamicMission ----

    // The debug launcher in a scene of its own loads the boot scene, hands the boot's GameStartup
    // the mission, champion index and seed; the boot builds the skip save in slot 999 and asks for
    // the mission scene, whose mission manager flies the seed's mission from Home.
    [Fact]
    public void LaunchDynamicMissionBootsTheGameAndFliesTheSeedsMission()
    {
        // The mission scene loads each area's prefab, so all five get one, with gates built from
        // their paths.
        foreach (AreaData area in new[] { m_home, m_a, m_b, m_c, m_target }) GiveAreaPrefab(area);
        CampaignMissionData patrol = Patrol();
        // A seed whose target is not seed 0's (the launcher's scene has the language to name it).
        LoadLanguage(PatrolStrings);
        // Searches seeds 1 to 50 for the first whose target differs from seed 0's. The later
        // target check can then tell the given seed apart from a launch that flew seed 0.
        int seed = Enumerable.Range(1, 50).First(s => patrol.GetMissionData(s).GetTargetArea() != patrol.GetMissionData(0).GetTargetArea());
        AreaData target = patrol.GetMissionData(seed).GetTargetArea();
        ShipUpgradeSpecification ship = BootScene.PlainShip(BootScene.PlainLivery()).Named("Ship");
        // The difficulty's default ship is the same specification as the mode's ship, and the
        // campaign lists the patrol and the champion.
        GameMode mode = Asset<GameMode>("GameMode_MainCampaign").Set("m_roleRequirements", new CrewRoleTypeData[0])
            .Set("m_startingNewsItems", new TVStudioCatalogueItem[0]).Set("m_startingCredits", 100)
            .Set("m_campaignData", Asset<CampaignData>("Campaign").Set("m_allMissions", new[] { patrol }).Set("m_allChampions", new[] { m_champion }))
            .Set("m_shipUpgradeSpecification", ship).Set("m_difficultySettings", Asset<GameDifficultySettings>("Difficulty")
                .Set("m_difficultySettings", new[] { new GameDifficultySettings.DifficultySetting { m_defaultShip = ship } }));
        // Requesting "InitialLoad" builds the boot scene around this game mode.
        SceneManager.RegisterScene("InitialLoad", () => LoadBootScene(mode));
        SceneManager.RegisterScene("Mission", () =>
        {
            // The context control holds the gates' tag markers; it is kept from starting, as spawning
            // the ship and crew is other jobs'.
            Host.Add<ContextControl>("ContextControl").Set("m_tagMarkerHierarchy", new GameObject("TagMarkers").transform).enabled = false;
            // The area manager gets a parent object for the areas it loads.
            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<MissionManager>("MissionManager");
        });
        // The scene registrations are set back to null in finally, so later tests in the
        // collection do not load these scenes even if an assertion fails.
        try
        {
            // The launcher is the only object in its starting scene. Everything after this comes
            // through the requested scenes.
            EngineLoop.LoadObjects(() => Host.Add<LaunchDynamicMission>("Launcher").Set("m_missionData", patrol).Set("m_seed", seed));

            // Runs up to 600 frames, waiting for the mission scene to create its mission manager;
            // false here means the boot never reached the mission.
            Assert.True(EngineLoop.RunUntil(() => MissionManager.Instance != null, 600));
            // Exactly two scene requests are expected, in order: the boot scene, then the skip
            // target named in GameStartup.
            Assert.Equal(new[] { "InitialLoad", "Mission" }, SceneManager.RequestedScenes.ToArray());
            Assert.Equal(999, SaveTypeAccess.Instance.GetCampaignData().GetCurrentSlot());
            // The skip save marks the campaign's champion as encountered, by its identifier
            // "mantis".
            Assert.True(SaveTypeAccess.Instance.GetCampaignData().GetData().HasChampionBeenEncountered("mantis"));
            Assert.Same(patrol, MissionManager.Instance.GetCampaignData());
            Assert.Same(target, MissionManager.Instance.GetCurrentMission().GetTargetArea());
            // The mission starts in the template's start area, so the first area loaded is Home,
            // not the target.
            Assert.Same(m_home, AreaManager.Instance.GetCurrentAreaInformation().GetAreaData());
            // The spawned target encounter and objective are searched for under this object,
            // inactive children included; each must appear exactly once.
            GameObject missionObjects = GameObject.Find("DynamicMissionObject");
            Assert.Single(missionObjects.GetComponentsInChildren<Transform>(true), t => t.name == "TargetEncounter(Clone)");
            Assert.Single(missionObjects.GetComponentsInChildren<Transform>(true), t => t.name == "PatrolObjective(Clone)");
            Assert.Empty(EngineLoop.Exceptions);
        }
        finally
        {
            SceneManager.RegisterScene("InitialLoad", null);
            SceneManager.RegisterScene("Mission", null);
        }
    }

    // ---- the briefing screen: choosing a champion ----

    // The briefing lists the patrol and the known champion; clicking the champion drops the mission
    // choice and shows the champion's name, description, rewards and hologram; clicking the patrol
    // again puts the champion panel away.
    [Fact]
    public void ClickingAChampionShowsItsDetailsInPlaceOfTheMission()
    {
        // Builds the systems, language and a new slot-1 save around a campaign with one patrol and
        // the Mantis.
        LoadSystemsAndCampaign(Asset<CampaignData>("Campaign").Set("m_allMissions", new[] { Patrol() }).Set("m_allChampions", new[] { m_champion }));
        Briefing b = LoadBriefingScreen();
        // One frame lets the briefing controller fill its mission and champion lists before they
        // are read.
        EngineLoop.Frame();
        Assert.Equal(1, b.Champions.transform.childCount);
        Assert.Equal("The Mantis", b.Champions.transform.GetChild(0).Find("Name").GetComponent<BriefLabel>().Text);

        // Selecting the mission first shows that the later champion click switches away from a
        // selected mission.
        HubScene.Click(b.Missions.transform.GetChild(0));
        Assert.True(b.MissionSelected.activeSelf);
        HubScene.Click(b.Champions.transform.GetChild(0));
        Assert.False(b.MissionSelected.activeSelf);
        // While a champion is shown, the play button is disabled.
        Assert.False(b.Play.IsInteractionEnabled());
        Assert.True(b.ChampionSelected.activeSelf);
        Assert.Equal("The Mantis", b.ChampionName.Text);
        Assert.Equal("The Mantis hunts alone.", b.ChampionDescription.Text);
        // Rewards show as plain numbers from the champion's 700 credits and 70 research.
        Assert.Equal("700", b.ChampionFunds.Text);
        Assert.Equal("70", b.ChampionResearch.Text);
        // The champion's hologram prefab is instantiated as the first child of the hologram
        // transform.
        Assert.Equal("MantisHologram(Clone)", b.Hologram.GetChild(0).name);

        HubScene.Click(b.Missions.transform.GetChild(0));
        Assert.False(b.ChampionSelected.activeSelf);
        Assert.True(b.MissionSelected.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The systems the boot scene leaves (as in BriefingDebriefingTests), the text, and a new campaign save in slot 1.
    private static void LoadSystemsAndCampaign(CampaignData campaign)
    {
        // The systems object is created inside a loaded scene, with the save access wired to its
        // system and campaign containers on the same object.
        EngineLoop.LoadObjects(() =>
        {
            GameObject systems = new GameObject("SystemPrefab");
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<PoolManager>();
            systems.AddComponent<TexturePool>();
            systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systems.AddComponent<ShipUpgradeEquippableCatalogue>();
            systems.AddComponent<CurrentGameState>();
            systems.AddComponent<SaveTypeAccess>().Set("m_systemData", systems.AddComponent<SystemDataContainer>())
                .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<MouseEventGenerator>();
            systems.AddComponent<RewiredEventGenerator>();
            Host.AddPhotoBooths(systems.transform);
        });
        LoadLanguage(PatrolStrings);
        // The ship is the catalogued plain ship, which the game mode added to the catalogue below
        // refers to.
        ShipUpgradeSpecification ship = BootScene.CataloguedPlainShip();
        Asset<GameMode>("GameMode_MainCampaign").Set("m_roleRequirements", new CrewRoleTypeData[0]).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_campaignData", campaign).Set("m_shipUpgradeSpecification", ship).AddToCatalogue();
        // New system data is created and slot 1 is chosen before the new save is made, so the
        // standard new save goes into slot 1.
        SaveTypeAccess.Instance.GetSystemData().New();
        ((SaveDataContainer)SaveTypeAccess.Instance.GetCampaignData()).SetCurrentSlot(1);
        CurrentGameState.Instance.CreateNewSaveGameStandard();
    }

    /// <summary>
    /// Holds the briefing screen's parts that the champion test clicks and reads back.
    /// </summary>
    private class Briefing
    {
        public LayoutGrid Missions, Champions;
        public TwoStateButton Play;
        public GameObject MissionSelected, ChampionSelected;
        public BriefLabel ChampionName, ChampionDescription, ChampionFunds, ChampionResearch;
        public Transform Hologram;
    }

    // The briefing screen (as in BriefingDebriefingTests, without the route map): the mission and
    // champion lists, the play button and the mission and champion panels.
    private static Briefing LoadBriefingScreen()
    {
        Briefing b = new Briefing();
        // Mission button prefab: the controller instantiates this for each listed mission, with a
        // title label and a layout grid of status icons.
        GameObject missionButton = EngineLoop.BuildPrefab("MissionButton", root =>
        {
            Button(root);
            Transform icons = Node("Icons", root.transform);
            root.AddComponent<MissionSelectionButton>().Set("m_titleText", Child<BriefLabel>("Title", root.transform))
                .Set("m_riskHierarchies", new[] { Child<SetActiveWrapper>("Risk0", icons) }).Set("m_rescue", Child<SetActiveWrapper>("Rescue", icons))
                .Set("m_champion", Child<SetActiveWrapper>("Champion", icons)).Set("m_replay", Child<SetActiveWrapper>("Replay", icons))
                .Set("m_critical", Child<SetActiveWrapper>("Critical", icons)).Set("m_iconLayoutGrid", icons.gameObject.AddComponent<LayoutGrid>());
        });
        // Champion button prefab: a name label, a defeated marker and a portrait quad; the test
        // finds its "Name" child by that name.
        GameObject championButton = EngineLoop.BuildPrefab("ChampionButton", root =>
        {
            Button(root);
            root.AddComponent<BriefingChampionInfo>().Set("m_championName", Child<BriefLabel>("Name", root.transform))
                .Set("m_defeatedHierarchy", new GameObject("Defeated")).Set("m_portraitRenderer", Quad("Portrait", root.transform));
        });
        EngineLoop.LoadObjects(() =>
        {
            // The UI camera and mouse filter are added first.
            HubScene.AddUICameraAndMouseFilter();

            Transform hub = new GameObject("Hub").transform;
            Transform room = Node("BriefingScreen", hub);
            // Both lists use one column with 2-unit vertical spacing, so each list's buttons form
            // a single column.
            b.Missions = Child<LayoutGrid>("MissionList", room).Set("m_maxColumns", 1).Set("m_fixedSpacingY", 2f);
            // The lists sit on opposite sides of the room, at x = -5 and x = 5, and the play
            // button sits below at y = -4.
            b.Missions.transform.localPosition = new Vector3(-5, 3, 0);
            b.Champions = Child<LayoutGrid>("ChampionList", room).Set("m_maxColumns", 1).Set("m_fixedSpacingY", 2f);
            b.Champions.transform.localPosition = new Vector3(5, 3, 0);
            b.Play = Button(Node("Play", room).gameObject);
            b.Play.transform.localPosition = new Vector3(0, -4, 0);
            b.MissionSelected = new GameObject("MissionSelected");
            b.ChampionSelected = new GameObject("ChampionSelected");
            b.Hologram = Node("Hologram", room);
            // The assignments inside the chain store the champion labels into the Briefing at the
            // same time as they are wired to the controller, so the test reads the same labels the
            // controller writes.
            room.gameObject.AddComponent<BriefingScreenController>()
                .Set("m_buttonLayoutControl", b.Missions).Set("m_missionButtonPrefab", missionButton).Set("m_missionSelectedHierarchy", b.MissionSelected)
                .Set("m_briefingText", Child<BriefLabel>("Briefing", room)).Set("m_missionTitleText", Child<BriefLabel>("MissionTitle", room))
                .Set("m_missionAdditionalText", Child<BriefLabel>("Additional", room)).Set("m_playMissionButton", b.Play)
                .Set("m_missionRewardCreditsText", Child<BriefLabel>("Credits", room)).Set("m_missionRewardResearchText", Child<BriefLabel>("Research", room))
                .Set("m_riskObjects", new GameObject[0]).Set("m_mapRouteDisplay", new CampaignMapRoutePreviewDisplay[0])
                .Set("m_movementArea", Child<BattleStationCrewMovementArea>("Walk", room).Set("m_startingPositions", new Transform[0]).Set("m_walkPositions", new Transform[0]))
                .Set("m_championIsSelectedHierarchy", b.ChampionSelected).Set("m_championThreatLevels", new GameObject[0])
                .Set("m_championName", b.ChampionName = Child<BriefLabel>("ChampionName", room))
                .Set("m_championDescription", b.ChampionDescription = Child<BriefLabel>("ChampionDescription", room))
                .Set("m_championRewardResearch", b.ChampionResearch = Child<BriefLabel>("ChampionResearch", room))
                .Set("m_championRewardFunds", b.ChampionFunds = Child<BriefLabel>("ChampionFunds", room))
                .Set("m_championButtonPrefab", championButton).Set("m_championButtonLayout", b.Champions)
                .Set("m_backButtonHook", Child<UIInteractionFilterHookToEvent>("Back", room)).Set("m_hologramObjectTransform", b.Hologram)
                .Set("m_hologramObjectText", Child<BriefLabel>("HologramText", room)).Set("m_hologramPortrait", Quad("HologramPortrait", room))
                .Set("m_hologramMainMesh", Quad("HologramMesh", room)).Set("m_crewNotFullMessage", new GameObject("CrewNotFull"));
            // The crew spawner hangs under the hub, not the room, with no starting nodes and its
            // own nav-mesh area.
            Child<BattleStationCrewSpawner>("CrewSpawner", hub).Set("m_startingNodes", new Transform[0]).Set("m_navMeshArea", Child<NavMeshArea>("NavMesh", hub));
        });
        return b;
    }

    /// <summary>
    /// Makes a child node with the given name and adds the component to it, so each component has
    /// its own object.
    /// </summary>
    private static T Child<T>(string name, Transform parent) where T : Component
    {
        return Node(name, parent).gameObject.AddComponent<T>();
    }

    private static Transform Node(string name, Transform parent)
    {
        Transform t = new GameObject(name).transform;
        // Passing false keeps the new node's local position, rotation and scale at their defaults
        // under the parent, rather than preserving its world transform.
        t.SetParent(parent, false);
        return t;
    }

    /// <summary>
    /// The mesh renderer gets a new unlit material.
    /// </summary>
    private static MeshRenderer Quad(string name, Transform parent)
    {
        MeshRenderer r = Child<MeshRenderer>(name, parent);
        r.sharedMaterial = new Material(Shader.Find("Unlit"));
        return r;
    }

    private static TwoStateButton Button(GameObject on)
    {
        // Each button gets a 1.5 by 1 by 0.1 box collider, plus a text label child, a sprite, a
        // bump node and a hover object.
        on.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 0.1f);
        return on.AddComponent<TwoStateButton>().Set("m_textSetter", Child<BriefLabel>("Text", on.transform))
            .Set("m_backgroundSprite", on.AddComponent<tk2dSprite>()).Set("m_textSetterBumpNode", Node("Bump", on.transform))
            .Set("m_hoverHierarchy", new GameObject("Hover"));
    }

    // The boot scene (as in StartTests), with what a skipped-to campaign mission needs besides:
    // the crew roles and what a crew member is made from, for the captain put up for rescue.
    private static void LoadBootScene(GameMode mode)
    {
        // The captain role has no skill abilities or improvements.
        CrewRoleTypeData captain = Asset<CrewRoleTypeData>("CrewRole_Captain").Set("m_roleIdentifier", "CrewRole_Captain")
            .Set("m_skillAbilities", new CrewSkillAbilityBool[0]).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
        // These catalogue assets are handed to the boot's catalogue loader. The ship entry is the
        // default item of the specification's first slot, so the specification needs at least one
        // slot.
        CatalogueScriptableObject[] assets =
        {
            mode, captain, mode.GetUpgradeSpecification().GetAllSlots()[0].GetDefaultItem(), Asset<ShipUpgradeLiveryBaseTextureColourGroup>("LiveryColours_Plain"),
            Asset<ProcessedLanguageData>("Texts").Set("m_identifierName", "Language_Main").Set("m_allLanguages", new[] { new ProcessedLanguageData.ProcessedLanguage("en")
                .Set("m_allStrings", new ProcessedLanguageData.PreProcessedString[0]) }).Set("m_fontGroup", Asset<FontGroup>("Fonts").Set("m_defaultFonts", new tk2dFontData[0])),
            Asset<CharacterAppearanceCatalogueItemModelType>("Body_A").Set("m_modelTypeIndex", 0).Set("m_jabberVoices", new[] { "JABBER" }).Set("m_jabberYelps", new[] { "YELP" }),
            Asset<CharacterAppearanceCatalogueItemSkin>("Skin_Light").Set("m_potentialHairColours", new int[0]),
            Asset<CharacterAppearanceCatalogueItemHairMesh>("Hair_Short"), Asset<CharacterAppearanceCatalogueItemHairColour>("HairColour_Black"),
            Asset<CharacterAppearanceCatalogueItemEyeVariant>("Eyes_Round").Set("m_colourVariants", new[]
                { new CharacterAppearanceCatalogueItemEyeVariant.VariantColour { m_skinColourTextures = new[] { new Texture2D(1, 1) } } }),
            Asset<CharacterAppearanceCatalogueItemMouthVariant>("Mouth_Smile").Set("m_skinColourTextures", new[] { new Texture2D(1, 1) }),
            Asset<CrewNamesCatalogueItem>("Names").Set("m_surnamesText", new TextAsset("Vance"))
                .Set("m_firstNamesMaleText", new TextAsset("Ada")).Set("m_firstNamesFemaleText", new TextAsset("Ada")),
            Asset<CrewMemberBackstoryGroupType>("Upbringing").Set("m_backstoryIdentifier", "Upbringing").Set("m_allItems", new List<string> { "backstory_farm" }),
            Asset<CrewMemberBackstoryGroupType>("Hobby").Set("m_backstoryIdentifier", "Hobby").Set("m_allItems", new List<string> { "backstory_chess" }),
        };
        // English is the only supported language and is marked as default, with no system
        // languages mapped to it.
        LanguageSelection languages = Asset<LanguageSelection>("Languages")
            .Set("m_supportedLanguages", new[] { new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_isDefault = true, m_forLanaguages = new SystemLanguage[0] } });
        GameObject systems = new GameObject("SystemPrefab");
        // Systems loader, shared services and catalogues all sit on one object, as in the slot-1
        // setup, plus the boot-only loaders.
        systems.AddComponent<SystemLoader>();
        systems.AddComponent<WingroveRoot>();
        systems.AddComponent<PoolManager>();
        systems.AddComponent<TexturePool>();
        systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
        systems.AddComponent<LanguageCatalogue>();
        systems.AddComponent<ShipUpgradeEquippableCatalogue>();
        systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
        systems.AddComponent<SaveTypeAccess>().Set("m_systemData", systems.AddComponent<SystemDataContainer>())
            .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
        systems.AddComponent<CurrentGameState>();
        systems.AddComponent<AssetBundleManager>().Set("m_platformSpecificBuiltIns", new AssetBundleManager.PlatformConfiguration[0]);
        systems.AddComponent<CatalogueSystemLoader>().Set("m_catalogueItemsToLoad", assets);
        systems.AddComponent<LanguageAutoSelection>().Set("m_languageSelections", languages).Set("m_pcLanguageSelectionFile", "language.txt");
        // Experience needed per crew level is 100 and then 200.
        systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
        systems.AddComponent<CrewEquipmentCatalogue>();
        systems.AddComponent<CharacterAppearanceCatalogue>();
        systems.AddComponent<CrewNamesCatalogue>();
        // Generated crew ages range from 21 to 50.
        systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
        systems.AddComponent<SystemLoadableLoadSceneAdditive>().Set("m_sceneListToLoad", new string[0]);
        Host.AddPhotoBooths(systems.transform);
        // A normal boot leads to "MainMenu" and a skipped boot to "Mission"; the launch test
        // expects "Mission", so the launcher's path is the skip.
        systems.AddComponent<GameStartup>().Set("m_postLoadSceneToLoad", "MainMenu").Set("m_postLoadSceneToLoadSkip", "Mission");
    }
}
