/*
 * Tests in-mission systems inside a hand-built mission scene. NewScene resets the engine, the
 * Rewired input and the audio log. LoadMission builds the systems prefab, the ship, the HUD speed
 * controls and the context control inside EngineLoop.LoadObjects, and each test then steps frames
 * and reads results through singletons. Input is simulated by holding a Rewired button for one
 * frame, and audio is checked by counting names in WingroveRoot.PostedEventNames. LoadMission runs
 * the optional save and scene callbacks after the saves are made new and before MissionManager is
 * added. Dispose resets the global input and time scale after every test.
 */
using System.Collections.Generic;
using System.Linq;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Jobs 36 (game speed and difficulty), 39 (achievements), 33 (tutorial), 34 (cutscenes) and
/// 40 (debug and tools). The mission scene is MissionFlowTests' (one area, no crew), with what the
/// in-mission HUD and systems add for these jobs: the interaction stack fed by Rewired, the speed
/// controls with their two buttons, the time manager, the feature blocks and the achievements.
[Collection("engine")]
public class TutorialSpeedAchievementsTests : System.IDisposable
{
    // Rewired action ids RewiredEventGenerator polls for the bumpers.
    private const int LeftBumper = 7, RightBumper = 8;

    /// <summary>
    /// The start area is remade by every NewScene, so each mission built after a reset gets its own
    /// area; the balance test builds three missions in one test this way.
    /// </summary>
    private AreaData m_startArea;

    /// <summary>
    /// xUnit creates a new instance for each test, so every test begins from a fresh reset scene.
    /// </summary>
    public TutorialSpeedAchievementsTests()
    {
        NewScene();
    }

    /// <summary>
    /// The start area is created after Host.Reset so that it belongs to the new scene; MissionAfter
    /// calls this again between missions.
    /// </summary>
    private void NewScene()
    {
        Host.Reset("Mission");
        ReInput.Reset();
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
    }

    /// <summary>
    /// xUnit calls this after each test, including one that failed partway, so a fast-forward or
    /// slowdown left active cannot carry a time scale of 3 or 0.25 into the next test in the
    /// collection.
    /// </summary>
    public void Dispose()
    {
        ReInput.Reset();
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Holds the objects the tests need to reach after LoadMission returns: the ship, to change its
    /// flight state; the speed controls; and the object the context control hides during cutscenes.
    /// </summary>
    private class MissionScene
    {
        public ShipSystems Ship;
        public GameSpeedControls Speed;
        public GameObject HiddenInCutscene;
    }

    // Difficulty: one setting from 0 research, another from 100; fighters' health is scaled by it.
    private static GameDifficultySettings Difficulty()
    {
        // Both settings share this one variable, so accuracy depends on the balance and not on
        // which setting is chosen; its range of 0.2 to 0.8 puts the middle at 0.5, which the
        // balance test compares against.
        GameDifficultySettings.DynamicDifficultyVariable accuracy = new GameDifficultySettings.DynamicDifficultyVariable()
            .Set("m_easiestValue", 0.2f).Set("m_hardestValue", 0.8f);
        return ScriptableObject.CreateInstance<GameDifficultySettings>().Set("m_difficultySettings", new[]
        {
            new GameDifficultySettings.DifficultySetting { m_minResearchPoints = 0, m_enemyHealthMultiplier = 1f, m_enemyAccuracy = accuracy },
            new GameDifficultySettings.DifficultySetting { m_minResearchPoints = 100, m_enemyHealthMultiplier = 2f, m_enemyAccuracy = accuracy },
        });
    }

    /// <summary>
    /// Builds the persistent systems prefab; the audio root gets a MainMixer with a MusicMixer
    /// beneath it, and the "Soundtrack" group sits under the music mixer.
    /// </summary>
    private static void LoadSystems()
    {
        GameObject systems = new GameObject("SystemPrefab");
        WingroveRoot root = systems.AddComponent<WingroveRoot>();
        Transform mixer = new GameObject("MainMixer").transform;
        mixer.SetParent(root.transform, false);
        Transform music = new GameObject("MusicMixer").transform;
        music.SetParent(mixer, false);
        Host.Add<WingroveGroupInformation>("Soundtrack", music);
        systems.AddComponent<UIInteractionStack>();
        systems.AddComponent<RewiredEventGenerator>();
        systems.AddComponent<PoolManager>();
        systems.AddComponent<TexturePool>();
        systems.AddComponent<LanguageCatalogue>();
        systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
        systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>())
            .Set("m_systemData", systems.AddComponent<SystemDataContainer>());
        systems.AddComponent<CurrentGameState>();
        systems.AddComponent<MusicSelectionRulesCatalogue>();
        systems.AddComponent<AchievementSystem>();
        // The prefab is kept across scene loads, so these systems outlive any scene change during
        // a test.
        Object.DontDestroyOnLoad(systems);
    }

    /// <summary>
    /// Makes a hold-event filter bound to one gamepad button and set to add and remove its
    /// controller automatically; the tests reach it by pressing the Rewired actions LeftBumper and
    /// RightBumper.
    /// </summary>
    private static UIInteractionFilterButtonHoldEvent Bumper(string name, Transform parent, UIInteractionStack.PressedButton button)
    {
        return Host.Add<UIInteractionFilterButtonHoldEvent>(name, parent).Set("m_useGamepadButton", true).Set("m_gamepadButton", button)
            .Set("m_autoAddRemoveController", true);
    }

    private static SetActiveWrapper Wrapper(string name, Transform parent)
    {
        return Host.Add<SetActiveWrapper>(name, parent);
    }

    // The mission scene; `campaign` fills the new campaign save before anything wakes; `extra`
    // adds objects the test needs.
    private MissionScene LoadMission(MissionData mission, System.Action<SaveData> campaign = null, System.Action<MissionScene> extra = null)
    {
        MissionScene scene = new MissionScene();
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();

            // The scene-level managers each get their own object; the ship, HUD and context
            // control below reference some of them.
            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            Host.Add<GameSpeedTimeManager>("GameSpeed");
            Host.Add<GameFeatureBlockSettings>("FeatureBlocks");
            Host.Add<OnBoardTargetManager>("OnBoardTargets");
            Host.Add<TargetManager>("Targets");

            ShipSystems ship = scene.Ship = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            // The holder is deactivated before any component is added, so Unity does not wake the
            // reactor, motion control, cameras, stations or fire manager; they are attached and
            // referenced by ShipSystems but stay asleep.
            GameObject atRest = new GameObject("SystemsAtRest");
            atRest.SetActive(false);
            atRest.transform.SetParent(ship.transform, false);
            ShipSystemHealthReactor reactorHealth = atRest.AddComponent<ShipSystemHealthReactor>();
            // The navigation system and the oxygen health sit on the active ship object, unlike
            // the components on the sleeping holder; oxygen has a maximum health of 1 and no
            // emissive icons.
            ship.Set("m_shipNavigation", Host.Add<ShipNavigationSystem>("Navigation", ship.transform).Set("m_shipSystems", ship))
                .Set("m_playerShipMotion", atRest.AddComponent<PlayerShipMotionControl>())
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", reactorHealth))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]))
                .Set("m_fireManager", atRest.AddComponent<OnBoardFireManager>())
                .Set("m_oxygenSystem", Host.Add<ShipSystemHealth>("Oxygen", ship.transform).Set("m_maxHealth", 1f).Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]));
            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new UIInteractionFilterButtonPressForUISelectable[0]);

            scene.HiddenInCutscene = new GameObject("HiddenInCutscene");
            // The context control gets the spawners and placeholder objects for its selection,
            // tagging and hideable UI states; scene.HiddenInCutscene is its only cutscene-hidden
            // element, and the cutscene test watches it.
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew)
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
                .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
                .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
                .Set("m_uiHideHierarchy", new GameObject("HideableUI"))
                .Set("m_hideElementsWhileInCutscene", new[] { scene.HiddenInCutscene });

            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            // Every music trigger field gets its own named asset.
            foreach (string trigger in new[] { "m_areaIsHuman", "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_onReturnJourneyGood", "m_goingBadly" })
            {
                rules.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }
            Host.Add<TopBarInfoQueue>("TopBar");

            // The speed controls of the HUD: fast-forward on the right bumper, slowdown on the left.
            Transform hud = new GameObject("SpeedControls").transform;
            // With 0.5 used and 0.25 recharged per second, a bar of 1 empties in 1 / 0.5 = 2
            // seconds and needs 4 seconds to refill from empty, which is the timing the speed test
            // depends on.
            scene.Speed = hud.gameObject.AddComponent<GameSpeedControls>()
                .Set("m_progressSprites", new tk2dSlicedSprite[0]).Set("m_slowUseRate", 0.5f).Set("m_slowRechargeRate", 0.25f)
                .Set("m_fastForwardButton", new[] { Bumper("FastForward", hud, UIInteractionStack.PressedButton.RightBumper) })
                .Set("m_holdSlowButton", new[] { Bumper("Slowdown", hud, UIInteractionStack.PressedButton.LeftBumper) });
            // All nine state hierarchies get their own wrapper under the HUD object, so the
            // controls have something to switch on and off for every state.
            foreach (string field in new[] { "m_ffReadyHierarchy", "m_ffActiveHierarchy", "m_ffDisabledHierarchy", "m_sdReadyHierarchy", "m_sdActiveHierarchy",
                "m_sdRechargingHierarchy", "m_ScreenEdgeFlashFastForwardActiveHierarchy", "m_ScreenEdgeFlashSlowTimeActiveHierarchy", "m_rootHierarchy" })
            {
                scene.Speed.Set(field, Wrapper(field, hud));
            }

            // The mission is made current, and both saves are started fresh, before the caller's
            // callbacks run.
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            SaveTypeAccess.Instance.GetCampaignData().New();
            SaveTypeAccess.Instance.GetSystemData().New();
            // The campaign callback gets the new save's data, so history and research can be
            // seeded before MissionManager is added.
            campaign?.Invoke(SaveTypeAccess.Instance.GetCampaignData().GetData());
            extra?.Invoke(scene);
            // MissionManager is added last, after the seeded save and any extra objects, so
            // everything it finds on startup is already in place.
            Host.Add<MissionManager>("MissionManager");
        });
        // The game mode is registered after LoadObjects returns and carries the only two
        // difficulty settings, so a health multiplier of 2 can come only from the second of them.
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign").Set("m_difficultySettings", Difficulty()).AddToCatalogue();
        return scene;
    }

    /// <summary>
    /// Holds the button for one frame and releases it on the next, so each call makes one full
    /// press and advances two frames.
    /// </summary>
    private static void Press(int action)
    {
        ReInput.players.GetPlayer(0).SetButton(action, true);
        EngineLoop.Frame();
        ReInput.players.GetPlayer(0).SetButton(action, false);
        EngineLoop.Frame();
    }

    /// <summary>
    /// NewScene clears the audio log, so these counts cover only the current scene.
    /// </summary>
    private static int Posted(string e)
    {
        return WingroveRoot.PostedEventNames.Count(n => n == e);
    }

    // Job 36: the bumpers reach the speed controls through the interaction stack; fast-forward
    // triples time, a slowdown press cancels it and quarters time until its bar runs dry.
    [Fact]
    public void BumpersFastForwardThenSlowTimeUntilTheSlowdownBarRunsDry()
    {
        MissionScene scene = LoadMission(MissionSetup.OneAreaMission(m_startArea, area => { }));
        UIInteractionStack.Instance.ChangeStack(false); // what SwitchControlMethod's gamepad button does
        EngineLoop.Frame();
        // Landed: no fast-forward yet.
        Press(RightBumper);
        Assert.Equal(1f, Time.timeScale);

        // Once the ship is in normal flight, the same press starts fast-forward, and the time
        // scale and the single GAME_SPEEDUP post are checked right after the press's two frames.
        scene.Ship.GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        Press(RightBumper);
        Assert.Equal(3f, Time.timeScale);
        Assert.True(scene.Speed.IsFastForwarding());
        Assert.Equal(1, Posted("GAME_SPEEDUP"));

        // The bar has filled for a while (0.25 a second): slowdown takes over from fast-forward.
        EngineLoop.Frames(300);
        // One left-bumper press ends fast-forward and starts slowdown in the same step, so both
        // GAME_SLOWDOWN and GAME_SPEEDUP_END are posted once.
        Press(LeftBumper);
        Assert.Equal(0.25f, Time.timeScale);
        Assert.False(scene.Speed.IsFastForwarding());
        Assert.Equal(1, Posted("GAME_SLOWDOWN"));
        Assert.Equal(1, Posted("GAME_SPEEDUP_END"));

        // A full bar drains in two real seconds; then time runs at 1 again.
        Assert.True(EngineLoop.RunUntil(() => Posted("GAME_SLOWDOWN_END") == 1, 200));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 36: the campaign record sets the mission's starting balance; the balance follows it
    // slowly and moves the enemies' accuracy; research and the history choose the setting.
    [Fact]
    public void RecentLossesEaseTheMissionAndACleanRecordHardensIt()
    {
        // Each call starts a new scene, whose area gets a recent-deaths modifier driving a balance
        // influencer with influence 1, and seeds the campaign history through the record callback.
        void MissionAfter(System.Action<SaveData> record)
        {
            NewScene();
            LoadMission(MissionSetup.OneAreaMission(m_startArea, area => Host.Add<RecentDeathsDifficultyModifier>("RecentDeaths", area)
                .Set("m_influencer", Host.Add<BalanceReactionInfluencer>("Influence", area).Set("m_influence", 1f))), record);
        }
        float AccuracyAfter(System.Action<SaveData> record)
        {
            MissionAfter(record);
            // Six hundred frames give the slowly moving balance time to shift the accuracy before
            // it is read.
            EngineLoop.Frames(600);
            return MissionManager.Instance.GetCurrentDifficultySetting().m_enemyAccuracy.GetKickResult();
        }

        // No losses in the last five missions: harder than the middle (0.5).
        float clean = AccuracyAfter(save => { });
        Assert.True(clean > 0.55f, "clean record: " + clean);

        // Three crew and a ship lost in the last two: easier.
        float losses = AccuracyAfter(save =>
        {
            // This single entry records both a destroyed ship and three dead crew, with the
            // mission still marked complete.
            var lost = new DebriefingScreenController.DebriefingState { m_shipDestroyed = true, m_missionComplete = true };
            lost.m_deadCrew.AddRange(new[] { new CrewMemberData(), new CrewMemberData(), new CrewMemberData() });
            save.AddDebriefingHistory(lost);
        });
        Assert.True(losses < 0.45f, "losses: " + losses);

        // A ship lost three missions ago and none in the last two: no recent ship loss eases it by
        // 0.125, on top of the 0.5 for no crew lost.
        MissionAfter(save =>
        {
            // Entries are added oldest first, so the ship loss is followed by two clean missions.
            save.AddDebriefingHistory(new DebriefingScreenController.DebriefingState { m_shipDestroyed = true, m_missionComplete = true });
            save.AddDebriefingHistory(new DebriefingScreenController.DebriefingState { m_missionComplete = true });
            save.AddDebriefingHistory(new DebriefingScreenController.DebriefingState { m_missionComplete = true });
        });
        // After only one frame the balance still holds its starting value: -(0.5 + 0.125) =
        // -0.625. Contains is used because GetAll may return more than one balance.
        EngineLoop.Frame();
        Assert.Contains(-0.625f, BalanceReactionState.Instance.GetAll().Select(b => b.GetDifficulty()));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 36: research picks the setting and the history offset moves it one step.
    [Fact]
    public void ResearchChoosesTheDifficultySettingAndAGoodHistoryMovesItUp()
    {
        // Research of 50 reaches only the first setting (0 ≤ 50 < 100). Five completed missions
        // with no losses move the choice up one step, so the expected multiplier of 2 belongs to
        // the second setting.
        LoadMission(MissionSetup.OneAreaMission(m_startArea, area => { }), save =>
        {
            save.ModifyResearch(50);
            for (int i = 0; i < 5; i++)
            {
                save.AddDebriefingHistory(new DebriefingScreenController.DebriefingState { m_missionComplete = true });
            }
        });
        EngineLoop.Frame();
        Assert.Equal(2f, MissionManager.Instance.GetCurrentDifficultySetting().m_enemyHealthMultiplier);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 39: fighters destroyed in the mission feed the stat in the system save; the monitor
    // awards its achievement on the debrief check it is set for, once the target is reached.
    [Fact]
    public void FightersDestroyedReachTheTargetAndTheDebriefStartAwardsTheAchievement()
    {
        List<DamageableFighterShipHull> fighters = new List<DamageableFighterShipHull>();
        LoadMission(MissionSetup.OneAreaMission(m_startArea, area => { }), extra: scene =>
        {
            Host.Add<AchievementMonitor>("Achievements").Set("m_statAchievements", new[]
            {
                new AchievementMonitor.StatAchievement { m_checkType = AchievementMonitor.CheckType.OnDebriefStart, m_achievementIdentifier = "Ace", m_userStatIdentifier = "FightersDestroyed", m_targetValue = 2 },
            });
            for (int i = 0; i < 2; i++)
            {
                // Each fighter starts with 10 health and has its own audio voice;
                // HandleFighterDeath on the same object is what reports the kill.
                DamageableFighterShipHull hull = Host.Add<DamageableFighterShipHull>("Fighter" + i).Set("m_startingHealth", 10f)
                    .Set("m_audioVoice", Host.Add<WingroveAudioVoice>("Voice" + i));
                hull.gameObject.AddComponent<HandleFighterDeath>().Set("m_fighterHull", hull);
                fighters.Add(hull);
            }
        });
        EngineLoop.Frame();

        DamageInformation shot = new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard,
            0, 25, 25, DamageInformation.DamageTeam.PlayerSource, DamageInformation.EffectHintType.NoEffect);
        DamageableCollider.DamageHitInfo hit = new DamageableCollider.DamageHitInfo();
        fighters[0].DoDirectDamage(ref hit, shot);
        // The second shot at the same fighter still leaves the stat at 1, which the next assert
        // checks, so a fighter already destroyed is counted once.
        fighters[0].DoDirectDamage(ref hit, shot);
        AchievementSystem.Achievement ace = AchievementSystem.Instance.GetAchievement("Ace");
        // The stat is 1 against a target of 2, so this check must not unlock anything.
        AchievementMonitor.Instance.CheckAchievementsOnEvent(AchievementMonitor.CheckType.OnDebriefStart);
        Assert.Equal(1, SaveTypeAccess.Instance.GetSystemData().GetData().GetStatFor("FightersDestroyed"));
        Assert.False(ace.IsUnlocked());

        fighters[1].DoDirectDamage(ref hit, shot);
        // The stat has reached 2, but this check type is not the one the monitor is set for, so
        // the achievement stays locked.
        AchievementMonitor.Instance.CheckAchievementsOnEvent(AchievementMonitor.CheckType.OnDebriefEnd);
        Assert.False(ace.IsUnlocked());
        AchievementMonitor.Instance.CheckAchievementsOnEvent(AchievementMonitor.CheckType.OnDebriefStart);
        Assert.True(ace.IsUnlocked());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 33: the tutorial's steps run in order through its runner: an objective appears, the
    // speed controls are blocked, a wait, a timed select-a-crew-member info step, then the
    // objective is ticked off and the tutorial is recorded as done.
    [Fact]
    public void TutorialCreatesItsObjectiveBlocksSpeedWaitsAndCompletesIt()
    {
        TutorialPlaylist tutorial = null;
        MissionScene scene = LoadMission(MissionSetup.OneAreaMission(m_startArea, area => { }), extra: s =>
        {
            Transform root = new GameObject("Tutorial").transform;
            // The root starts inactive so the playlist does not start while the scene is loading;
            // the test switches it on once the scene has run a frame.
            root.gameObject.SetActive(false);
            TutorialInstructionCreateObjective create = Host.Add<TutorialInstructionCreateObjective>("Create", root)
                .Set("m_objectiveText", "tut_objective").Set("m_blockFeatures", new GameFeatureBlockSettings.GameFeatureBlockSettingsMask { m_blockTagging = true });
            TutorialInstructionBase[] steps =
            {
                create,
                Host.Add<TutorialInstructionBlockSpeedControls>("Block", root).Set("m_setBlocked", true),
                Host.Add<TutorialInstructionWaitDuration>("Wait", root).Set("m_minTime", 2f)
                    .Set("m_blockFeatures", new GameFeatureBlockSettings.GameFeatureBlockSettingsMask { m_blockCCTV = true }).Set("m_removeObjectives", new TutorialInstructionBase[0]),
                Host.Add<TutorialInstructionSelectCharacterForInfo>("CrewInfo", root).Set("m_maxTime", 0.5f)
                    .Set("m_crewPairings", new TutorialInstructionSelectCharacterForInfo.CrewMemberInfo[0]).Set("m_promptNamedTextsMouse", new string[0])
                    .Set("m_promptNamedTextsController", new string[0]).Set("m_blockFeatures", new GameFeatureBlockSettings.GameFeatureBlockSettingsMask()),
                Host.Add<TutorialInstructionCompleteObjective>("Complete", root).Set("m_forInstruction", create)
                    .Set("m_blockFeatures", new GameFeatureBlockSettings.GameFeatureBlockSettingsMask()),
            };
            // The tutorial name "Basics" is the name the final assertion looks up in the campaign
            // save as a completed extra tutorial.
            tutorial = root.gameObject.AddComponent<TutorialPlaylist>().Set("m_allInstructions", steps)
                .Set("m_instructionRunner", root.gameObject.AddComponent<InstructionRunner>().Set("m_runStyle", InstructionRunner.RunStyle.Manual))
                .Set("m_tutorialName", "Basics").Set("m_useRunFilter", true);
        });
        EngineLoop.Frame();
        tutorial.gameObject.SetActive(true);
        EngineLoop.Frame();

        MissionObjective objective = ObjectiveManager.Instance.GetAllObjectives().OfType<MissionObjectiveTutorial>().Single();
        Assert.Equal(ObjectiveManager.MissionObjectiveState.InProgress, objective.GetCurrentObjectiveState());
        // Two frames after activation the wait step's mask is in force: CCTV is blocked, and
        // tagging, which the create step blocked, is not, so each step's mask replaces the one
        // before it.
        Assert.True(GameFeatureBlockSettings.Instance.GetTutorialBlockSettingDetails().m_blockCCTV);
        Assert.False(GameFeatureBlockSettings.Instance.GetTutorialBlockSettingDetails().m_blockTagging);
        scene.Ship.GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        // Normal flight alone allows fast-forward in the speed test, so this false comes from the
        // block step.
        Assert.False(scene.Speed.CanFastForward());

        Assert.True(EngineLoop.RunUntil(() => objective.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete, 200));
        EngineLoop.Frame();
        // The completion step's empty mask clears the CCTV block one frame after the objective
        // completes.
        Assert.False(GameFeatureBlockSettings.Instance.GetTutorialBlockSettingDetails().m_blockCCTV);
        Assert.True(SaveTypeAccess.Instance.GetCampaignData().GetData().HasCompletedExtraTutorial("Basics"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 34: a cutscene playlist posts its audio, holds for its wait, then goes on; an in-mission
    // cutscene fired on arrival hides the UI while its animation plays.
    [Fact]
    public void CutscenePlaysItsStepsInOrderAndTheInMissionCutsceneHidesTheUIWhileItPlays()
    {
        CutscenePlaylist playlist = null;
        MissionScene scene = LoadMission(MissionSetup.OneAreaMission(m_startArea, area =>
        {
            // The clip moves local x linearly from 0 to 1 over two seconds, which sets how long
            // the UI stays hidden.
            AnimationClip clip = new AnimationClip().Named("Flyby");
            clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, 2, 1));
            Animation animation = Host.Add<Animation>("Flyby", area);
            animation.clip = clip;
            // The animation does not start on its own, so it plays only when the cutscene is
            // fired.
            animation.playAutomatically = false;
            InMissionCutscene cutscene = Host.Add<InMissionCutscene>("Cutscene", area).Set("m_animation", animation).Set("m_delaySeconds", 1f);
            // The visit-area event fires the cutscene when the area is visited; the test only
            // loads the mission and steps frames.
            Host.Add<MissionEventVisitArea>("OnArrive", area).Set("m_actionsToFire", new MissionEventAction[] { cutscene });
        }), extra: s =>
        {
            Transform root = new GameObject("Cutscene").transform;
            // The playlist root starts inactive, so none of its steps runs until the test switches
            // it on.
            root.gameObject.SetActive(false);
            CutsceneInstructionBase[] steps =
            {
                Host.Add<CutsceneInstructionSendAudioEvent>("Boom", root).Set("m_audioEventName", "CUTSCENE_BOOM"),
                Host.Add<CutsceneInstructionWait>("Wait", root).Set("m_time", 1f),
                Host.Add<CutsceneInstructionSendAudioEvent>("Sting", root).Set("m_audioEventName", "CUTSCENE_STING"),
            };
            playlist = root.gameObject.AddComponent<CutscenePlaylist>().Set("m_allInstructions", steps)
                .Set("m_instructionRunner", root.gameObject.AddComponent<InstructionRunner>().Set("m_runStyle", InstructionRunner.RunStyle.Manual));
        });

        EngineLoop.Frame();
        Assert.True(scene.HiddenInCutscene.activeSelf);
        playlist.gameObject.SetActive(true);
        EngineLoop.Frame();
        // After one frame the first step has posted its event, while the one-second wait still
        // holds back the sting.
        Assert.Equal(1, Posted("CUTSCENE_BOOM"));
        Assert.Equal(0, Posted("CUTSCENE_STING"));
        Assert.True(EngineLoop.RunUntil(() => Posted("CUTSCENE_STING") == 1, 120));

        // The flyby: after its second of delay the UI hides for the two seconds of the animation.
        Assert.True(EngineLoop.RunUntil(() => !scene.HiddenInCutscene.activeSelf, 120));
        Assert.True(EngineLoop.RunUntil(() => scene.HiddenInCutscene.activeSelf, 200));
        // Sixty more frames leave the sting count at 1, so the playlist does not start over after
        // its last step.
        EngineLoop.Frames(60);
        Assert.Equal(1, Posted("CUTSCENE_STING"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
