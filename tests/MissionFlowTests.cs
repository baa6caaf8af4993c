/*
 * Tests that drive the mission scene frame by frame and check what the game shows and plays. Each
 * test builds a mission of the one start area with MissionSetup, loads the scene through
 * LoadMission, and then steps EngineLoop. It then checks the scene's singletons (AreaManager,
 * MissionManager, ObjectiveManager, ContextControl), the audio event names WingroveRoot logs and
 * the scenes SceneManager is asked for. The constructor resets the host and the audio log, and
 * xUnit builds a new instance for every test, so no test sees another's objects or events.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;

/// <summary>
/// Every class in the "engine" collection shares static engine state: singleton Instances, the
/// audio log and the requested-scene list. xUnit never runs tests of one collection in parallel, so
/// these can't interleave.
/// </summary>
[Collection("engine")]
public class MissionFlowTests
{
    // The mission's one area: a human, standard-hazard place with no exits.
    private readonly AreaData m_startArea;
    /// <summary>
    /// The one trigger instance behind the human-area rule. LoadMission puts it in the rules'
    /// m_areaIsHuman slot, and the music test's selection responds to this same object.
    /// </summary>
    private readonly MusicSelectionRuleTriggerName m_humanArea;

    public MissionFlowTests()
    {
        // Runs before the area is built, so the start area and its prefab belong to the fresh
        // host.
        Host.Reset("Mission");
        // Cleared per test, so counts of posted events such as "exactly one MUSIC_HUMAN" cover
        // only the current test.
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
        m_humanArea = ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("Area_Human");
    }

    // What the mission scene holds once it has loaded, for the tests to look at.
    private class MissionScene
    {
        /// <summary>
        /// The music mixer's soundtrack group, which LoadSystems passes to
        /// MissionSetup.MissionSystems. That call gives it the WingroveGroupInformation the music
        /// test flips to "playing".
        /// </summary>
        public GameObject Soundtrack;
        public TopBarInfoQueue TopBar;
    }

    // The systems the boot scene left behind (audio with its music mixer, save, game state, language,
    // scene loader), the campaign save the briefing made (no crew) and the mission it chose.
    private static void LoadSystems(GameObject soundtrack)
    {
        // Passing the object in, rather than letting MissionSystems make one, is what lets the
        // test reach the group afterwards.
        GameObject systems = MissionSetup.MissionSystems(soundtrack: soundtrack);
        // Kept over scene loads, so the hub request at the end of a mission doesn't take the
        // audio, save and state systems with it.
        Object.DontDestroyOnLoad(systems);
    }

    // The mission scene: areas, objectives, the mission manager, the ship (its systems at rest: their
    // simulation is other jobs'), the crew spawner, the scene controller, the music rules, the top bar
    // and the jabberer, and, when asked, the end detection.
    private MissionScene LoadMission(MissionData mission, bool withEndDetection, params MusicSelection[] music)
    {
        // Filled inside the load callback and returned once LoadObjects has run it.
        MissionScene scene = new MissionScene();
        EngineLoop.LoadObjects(() =>
        {
            scene.Soundtrack = new GameObject("Soundtrack");
            LoadSystems(scene.Soundtrack);
            // Selections go to the catalogue before the MusicSelectionRules component exists.
            foreach (MusicSelection ms in music)
            {
                MusicSelectionRulesCatalogue.Instance.RegisterMusicSelection(ms);
            }

            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");

            // Empty arrays give the ship nothing to walk on and no racks.
            ShipSystems ship = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            GameObject atRest = new GameObject("SystemsAtRest");
            // Unity calls no Awake or Update on components under an inactive object, so the
            // motion, reactor, cameras and stations parked here stay inert while still filling the
            // ship's references.
            atRest.SetActive(false);
            atRest.transform.SetParent(ship.transform, false);
            ShipSystemHealthReactor reactorHealth = atRest.AddComponent<ShipSystemHealthReactor>();
            ship.Set("m_shipNavigation", Host.Add<ShipNavigationSystem>("Navigation", ship.transform).Set("m_shipSystems", ship))
                .Set("m_playerShipMotion", atRest.AddComponent<PlayerShipMotionControl>())
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", reactorHealth))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]));
            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new UIInteractionFilterButtonPressForUISelectable[0]);

            // Without end detection ContextControl gets null for it, so the tests that skip it
            // never reach the end-of-mission hub request.
            MissionEndDetection end = withEndDetection ? Host.Add<MissionEndDetection>("EndDetection") : null;
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew).Set("m_missionEndDetection", end)
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
                .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
                .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
                .Set("m_uiHideHierarchy", new GameObject("HideableUI"));

            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            // Each of these six triggers gets its own named instance. The human one is set after
            // the loop from the shared field.
            foreach (string trigger in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_onReturnJourneyGood", "m_goingBadly" })
            {
                rules.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }
            rules.Set("m_areaIsHuman", m_humanArea);
            scene.TopBar = Host.Add<TopBarInfoQueue>("TopBar");
            Host.Add<Jabberer>("Jabberer").Set("m_standardExternalSetting", new JabberSpeechSetting().Set("m_syllablesMin", 2).Set("m_syllablesMax", 3));

            // The mission becomes current and a new campaign save (no crew) exists before
            // MissionManager is added last in the load.
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            SaveTypeAccess.Instance.GetCampaignData().New();
            Host.Add<MissionManager>("MissionManager");
        });
        return scene;
    }

    /// <summary>
    /// Adds a T on a new child of the given name under parent; used to fill the area hierarchy of
    /// the mission prefab.
    /// </summary>
    private static T Child<T>(Transform parent, string name) where T : Component
    {
        return Host.Add<T>(name, parent);
    }

    [Fact]
    public void MissionStartsInItsAreaFiresItsEventCompletesItsObjectiveAndEndsOnce()
    {
        // Assigned only when the fillArea callback runs as the mission prefab is built.
        GameObject reinforcements = null;
        MissionData mission = MissionSetup.OneAreaMission(m_startArea, area =>
        {
            reinforcements = new GameObject("Reinforcements");
            reinforcements.transform.SetParent(area, false);
            // The enable action points at the still-inactive Reinforcements object. The visit-area
            // event fires it on arrival.
            MissionEventActionEnableHierarchy enable = Child<MissionEventActionEnableHierarchy>(area, "Enable").Set("m_hierarchyToEnable", reinforcements);
            Child<MissionEventVisitArea>(area, "OnArrive").Set("m_actionsToFire", new MissionEventAction[] { enable });
            // The objective's area is the start area itself, so it can complete as soon as the
            // mission begins there.
            Child<MissionObjectiveReachArea>(area, "ReachStart").Set("m_forArea", m_startArea);
        });
        LoadMission(mission, withEndDetection: true);

        // One frame is enough for the current area, the current mission and the spawned mission
        // objects to be in place.
        EngineLoop.Frame();
        Assert.Same(m_startArea, AreaManager.Instance.GetCurrentAreaInformation().GetAreaData());
        Assert.Same(mission, MissionManager.Instance.GetCurrentMission());
        // Single requires exactly one MissionPrefab instance in the scene: the spawned copy of the
        // mission's prefab.
        GameObject spawned = Object.FindObjectsOfType<MissionPrefab>().Single().gameObject;
        // activeInHierarchy is true only if both the area's toggle hierarchy has been switched on
        // and the event action has enabled Reinforcements.
        Assert.True(spawned.transform.Find("Area_Start/Reinforcements").gameObject.activeInHierarchy);

        // The objective completes on arrival and the return-to-base goal joins it.
        EngineLoop.Frames(60);
        List<MissionObjective> objectives = ObjectiveManager.Instance.GetAllObjectives();
        // Two objectives: ReachStart first, then the return-to-base goal added after it.
        Assert.Equal(2, objectives.Count);
        Assert.Equal(ObjectiveManager.MissionObjectiveState.Complete, objectives[0].GetCurrentObjectiveState());
        Assert.True(objectives[1].IsReturnToBaseObjective());
        Assert.True(ObjectiveManager.Instance.IsComplete());
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "UI_SMALL_OBJECTIVE_COMPLETE"));
        Assert.Contains("STING_MISSION_COMPLETE", WingroveRoot.PostedEventNames);

        // With no crew aboard the mission ends: after its 3 seconds the hub is asked for, once.
        Assert.Empty(SceneManager.RequestedScenes);
        // RunUntil gives up after 600 frames and returns false, so the assertion fails instead of
        // hanging.
        Assert.True(EngineLoop.RunUntil(() => SceneManager.RequestedScenes.Contains("InGameBase"), 600));
        // The whole request list, not a Contains check, proves the hub was asked for only once.
        Assert.Equal(new[] { "InGameBase" }, SceneManager.RequestedScenes.ToArray());
        // EngineLoop collects exceptions thrown during frames. An empty list means none of the
        // steps above failed silently.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EventSpeechIsShownOnTheTopBarAndJabberedFromStartToStop()
    {
        MissionEventActionSpeech speech = null;
        MissionData mission = MissionSetup.OneAreaMission(m_startArea, area =>
        {
            // A one-second delay before the commander's line. The speaker and jabber cue are what
            // the top bar and jabberer use when it plays.
            speech = Child<MissionEventActionSpeech>(area, "Speech").Set("m_delay", 1f).Set("m_namedTextForSpeech", new[] { "commander_line" })
                .Set("m_speaker", Child<TopBarSpeakerStandard>(area, "Commander")).Set("m_jabberMain", "JABBER_COMMANDER");
            Child<MissionEventVisitArea>(area, "OnArrive").Set("m_actionsToFire", new MissionEventAction[] { speech });
        });
        MissionScene scene = LoadMission(mission, withEndDetection: false);

        EngineLoop.Frame();
        // Still empty after the first frame because of the speech delay.
        Assert.Null(scene.TopBar.GetCurrentlyShownRequest());
        // The line appears within 120 more frames.
        Assert.True(EngineLoop.RunUntil(() => scene.TopBar.GetCurrentlyShownRequest() != null, 120));
        Assert.True(scene.TopBar.GetCurrentlyShownRequest().IsSpeech());
        // Two syllables (the setting's 2 to 3, the top excluded) between the start and the stop;
        // the line then leaves the bar after its minimum speech time.
        Assert.True(EngineLoop.RunUntil(() => scene.TopBar.GetCurrentlyShownRequest() == null, 600));
        Assert.Equal(new[] { "SPEECH_SHIP_EXTERNAL_START", "JABBER_COMMANDER", "JABBER_COMMANDER", "SPEECH_SHIP_EXTERNAL_STOP" },
            WingroveRoot.PostedEventNames.Where(e => e.StartsWith("SPEECH") || e.StartsWith("JABBER")).ToArray());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AreaMusicStartsOnceTheChoiceHasHeldForThreeSecondsAndIsNotRepostedWhilePlaying()
    {
        MusicSelection humanTheme = ScriptableObject.CreateInstance<MusicSelection>().Named("Music_Human");
        humanTheme.m_cueToFire = "MUSIC_HUMAN";
        // Both flags set: the human-area trigger must hold for the theme to start and to keep it
        // going.
        humanTheme.m_respondToTriggers = new[] { new MusicSelection.TriggerNamePair { m_triggerName = m_humanArea, m_requiredToStart = true, m_requiredToContinue = true } };
        MissionScene scene = LoadMission(MissionSetup.OneAreaMission(m_startArea, area => { }), false, humanTheme);

        // 120 frames are not yet enough for the choice to have held its three seconds, so no cue
        // is posted.
        EngineLoop.Frames(120);
        Assert.DoesNotContain("MUSIC_HUMAN", WingroveRoot.PostedEventNames);
        // The cue appears within the next 120 frames.
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("MUSIC_HUMAN"), 120));
        // The audio engine now plays the soundtrack.
        scene.Soundtrack.GetComponent<WingroveGroupInformation>().m_anyPlaying = true;
        EngineLoop.Frames(300);
        // Over 300 frames with the group playing the cue stays at one post.
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "MUSIC_HUMAN"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FailedRequiredObjectivePlaysTheFailStingUnlessTheMissionIsBeingAborted()
    {
        LoadMission(MissionSetup.OneAreaMission(m_startArea, area => { }), withEndDetection: false);
        EngineLoop.Frame();
        // A scripted objective with no text, for the start area. It counts only after
        // SetObjectiveRegistered(true).
        MissionObjectiveCustomScripted escort = new MissionObjectiveCustomScripted(null, m_startArea);
        escort.SetObjectiveRegistered(true);
        // 60 frames give ObjectiveManager time to react to the new objective.
        EngineLoop.Frames(60);
        // An outward objective in progress holds back the return-to-base goal.
        Assert.False(ObjectiveManager.Instance.HasReturnToBaseObjective());

        // An abort request makes it count as failed, yet aborting is no loss.
        ContextControl.Instance.ToggleAbortMission();
        // The abort alone changes the escort's state; nothing set it to failed.
        Assert.Equal(ObjectiveManager.MissionObjectiveState.Failed, escort.GetCurrentObjectiveState());
        // HasFailedAnyNotAborted stays false, because the failure came from the abort.
        Assert.False(ObjectiveManager.Instance.HasFailedAnyNotAborted());
        EngineLoop.Frames(60);
        Assert.DoesNotContain("STING_MISSION_FAILED", WingroveRoot.PostedEventNames);

        // A second toggle turns the abort back off. The failure set next is then a real loss.
        ContextControl.Instance.ToggleAbortMission();
        escort.SetObjectiveState(ObjectiveManager.MissionObjectiveState.Failed);
        EngineLoop.Frames(60);
        Assert.True(ObjectiveManager.Instance.ShouldShowLoseUI());
        // Exactly one fail sting, and no completion sting, once the non-aborted failure has had 60
        // frames.
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "STING_MISSION_FAILED"));
        Assert.DoesNotContain("STING_MISSION_COMPLETE", WingroveRoot.PostedEventNames);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
