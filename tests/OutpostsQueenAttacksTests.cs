using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 30 (the rest): a Phasmid outpost's shields and reactor with their objectives, the queen woken
/// by its fall, and a champion's taunts, tricks, fighter calls and retreat. The lean mission scene
/// of EnemiesTests (ship systems at rest, no crew).
[Collection("engine")]
public class OutpostsQueenAttacksTests
{
    private readonly AreaData m_startArea;

    public OutpostsQueenAttacksTests()
    {
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        Random.InitState(15);
        m_startArea = ScriptableObject.CreateInstance<AreaData>().Named("Area_Start").Set("m_paths", new AreaData[0]);
        StartAreaPrefab(go => { });
    }

    private static MusicSelectionRuleTriggerName Trigger(string name)
    {
        return ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(name);
    }

    private static GameObject Empty(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    // The start area's own prefab (skybox and waypoints), with what the test adds to it.
    private void StartAreaPrefab(System.Action<GameObject> fill)
    {
        AreaData area = m_startArea;
        m_startArea.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_Start", go =>
        {
            go.AddComponent<AreaInformation>().Set("m_area", area).Set("m_waypoints", new List<HyperspaceWaypoint>())
                .Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")));
            fill(go);
        }));
    }

    // The systems the boot scene left behind, with the pooled huge explosion.
    private static void LoadSystems()
    {
        GameObject systems = MissionSetup.MissionSystems();
        CommonObjectPoolReferences effects = systems.AddComponent<CommonObjectPoolReferences>();
        foreach (string fx in new[] { "m_fxEnergyVsHull", "m_fxProjectileVsHull", "m_fxEnergyVsShield", "m_fxProjectileVsShield", "m_fxExplosionExtraHuge",
            "m_fxExplosionHuge", "m_fxExplosionLarge", "m_fxExplosionMed", "m_fxExplosionMegaWeapon", "m_fxExplosionPlasmaLance", "m_fxExplosionMissileImpact" })
        {
            effects.Set(fx, EngineLoop.NewPrefab(fx));
        }
        Object.DontDestroyOnLoad(systems);
    }

    // The mission scene of EnemiesTests: ship systems at rest, the ship and on-board target lists,
    // the ship motion batch, and a game mode with one difficulty.
    private ShipSystems LoadMission(MissionData mission)
    {
        ShipSystems ship = null;
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();
            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            Host.Add<TargetManager>("Targets").Set("m_fightersPresentLow", Trigger("FightersLow")).Set("m_fightersPresentMid", Trigger("FightersMid"))
                .Set("m_fightersPresentHigh", Trigger("FightersHigh")).Set("m_fightersPresentWeird", Trigger("FightersWeird"));
            Host.Add<OnBoardTargetManager>("OnBoardTargets");
            Host.Add<ShipMotionBatch>("ShipMotion");
            Host.Add<AchievementSystem>("Achievements");

            ship = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            GameObject atRest = Empty("SystemsAtRest", ship.transform);
            atRest.SetActive(false);
            PlayerShipMotionControl motion = atRest.AddComponent<PlayerShipMotionControl>().Set("m_controller", atRest.AddComponent<GenericShipMotionController>());
            ship.Set("m_shipNavigation", Host.Add<ShipNavigationSystem>("Navigation", ship.transform).Set("m_shipSystems", ship))
                .Set("m_playerShipMotion", motion)
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", atRest.AddComponent<ShipSystemHealthReactor>()))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]));
            ship.gameObject.AddComponent<PlayerShipTargetIdentifier>().Set("m_shipSystems", ship).Set("m_shipMotionController", motion)
                .Set("m_targetType", TargetManager.TargetType.PlayerTeam).Set("m_eggScale", new Vector3(10f, 5f, 10f));
            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", Host.Add<CrewSpawner>("Crew").Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                    .Set("m_shortcutButtons", new UIInteractionFilterButtonPressForUISelectable[0]))
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
                .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
                .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
                .Set("m_uiHideHierarchy", new GameObject("HideableUI")).Set("m_mainCamera", Host.Add<Camera>("MainCamera"));
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech").enabled = false;

            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            foreach (string trigger in new[] { "m_areaIsHuman", "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_onReturnJourneyGood", "m_goingBadly" })
            {
                rules.Set(trigger, Trigger(trigger));
            }
            Host.Add<TopBarInfoQueue>("TopBar");
            Host.Add<Jabberer>("Jabberer").Set("m_standardExternalSetting", new JabberSpeechSetting().Set("m_syllablesMin", 2).Set("m_syllablesMax", 3));

            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            SaveTypeAccess.Instance.GetCampaignData().New();
            Host.Add<MissionManager>("MissionManager");
        });
        GameDifficultySettings difficulty = ScriptableObject.CreateInstance<GameDifficultySettings>()
            .Set("m_difficultySettings", new[] { new GameDifficultySettings.DifficultySetting { m_enemyAccuracy = new GameDifficultySettings.DynamicDifficultyVariable() } });
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign").Set("m_difficultySettings", difficulty).AddToCatalogue();
        return ship;
    }

    // ---- The outpost and the queen ----

    // A shield generator: its own hull, shown intact or destroyed, and a target of its own.
    private static DamageableHierarchy Generator(string name, Transform parent)
    {
        DamageableHierarchy module = Host.Add<DamageableHierarchy>(name, parent);
        return module.Set("m_damageable", module.gameObject.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 50f))
            .Set("m_activeHierarchy", Empty(name + "Intact", module.transform)).Set("m_destroyedHierarchy", Empty(name + "Destroyed", module.transform))
            .Set("m_targetIdentifier", module.gameObject.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam));
    }

    // An outpost as its prefab holds it: two shield generators, a reactor core, the shield bubble
    // they power, the explosions, flash and sound of its end, and the wreck that replaces it (one
    // piece); the objectives it shows once the area is reached.
    private static PhasmidOutpost Outpost(Transform area)
    {
        PhasmidOutpost outpost = Host.Add<PhasmidOutpost>("Outpost", area);
        ShipShieldRechargeManualSet recharge = outpost.gameObject.AddComponent<ShipShieldRechargeManualSet>();
        ShipShieldDamageable shields = Host.Add<ShipShieldDamageable>("Shields", outpost.transform);
        MeshRenderer bubble = shields.gameObject.AddComponent<MeshRenderer>();
        bubble.sharedMaterial = new Material(Shader.Find("Shield"));
        shields.Set("m_rechargeInfo", recharge).Set("m_renderer", bubble).Set("m_audioVoice", shields.gameObject.AddComponent<WingroveAudioVoice>())
            .Set("m_hitEffect", new AnimationClip().Named("Hit")).Set("m_rechargeStartEffect", new AnimationClip().Named("RechargeStart"))
            .Set("m_rechargeFinishEffect", new AnimationClip().Named("RechargeFinish")).Set("m_destroyedEffect", new AnimationClip().Named("Destroyed"))
            .Set("m_useDifficultyScaling", false).Set("m_shieldColourGradient", ScriptableObject.CreateInstance<ReusableGradient>().Set("m_gradient", new Gradient()));
        GameObject wreck = Empty("Wreck", outpost.transform);
        wreck.SetActive(false);
        Host.Add<Rigidbody>("WreckPiece", wreck.transform).transform.localPosition = new Vector3(10, 0, 0);
        outpost.Set("m_locator", Host.Add<MissionObjectLocator>("Locator", outpost.transform))
            .Set("m_shieldGenerators", new[] { Generator("GeneratorA", outpost.transform), Generator("GeneratorB", outpost.transform) })
            .Set("m_engineCore", Host.Add<DamageableFighterShipHull>("ReactorCore", outpost.transform).Set("m_startingHealth", 200f))
            .Set("m_shieldRecharge", recharge).Set("m_shields", shields)
            .Set("m_explosionSpawnerHierarchies", new[] { Inactive("Explosions", outpost.transform) })
            .Set("m_destroyedHierarchy", wreck).Set("m_notDestroyedHierarchy", Empty("Intact", outpost.transform))
            .Set("m_largeExplosionDelay", 1f).Set("m_gibbingDelay", 0.5f).Set("m_minVelocity", 5f).Set("m_maxVelocity", 5f)
            .Set("m_flashManager", outpost.gameObject.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]))
            .Set("m_hugeExplosionLocation", outpost.transform).Set("m_audioVoice", outpost.gameObject.AddComponent<WingroveAudioVoice>());
        return outpost;
    }

    private static GameObject Inactive(string name, Transform parent)
    {
        GameObject go = Empty(name, parent);
        go.SetActive(false);
        return go;
    }

    // The queen's animator: closed, opened by IsOpen, and on ReleaseSpores a clip whose event at
    // half way calls EmitSpores.
    private static RuntimeAnimatorController QueenController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Closed", 1f, true);
        layer.AddState("Open", 1f, true);
        layer.AddState("ReleaseSpores", 2f).AddEvent(0.5f, "EmitSpores");
        layer.AddTransition("Closed", "Open", null, AnimatorCondition.If("IsOpen"))
            .AddTransition(null, "ReleaseSpores", null, AnimatorCondition.If("ReleaseSpores"))
            .AddTransition("ReleaseSpores", "Open", 1f);
        return controller;
    }

    [Fact]
    public void OutpostShieldsFallWithTheirGeneratorsThenTheReactorAndItsFallWakesTheQueen()
    {
        StartAreaPrefab(go =>
        {
            PhasmidQueenController queen = Host.Add<PhasmidQueenController>("Queen", go.transform);
            Animator animator = queen.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = QueenController();
            ParticleSystem spores = Host.Add<ParticleSystem>("Spores", queen.transform);
            queen.gameObject.AddComponent<PhasmidQueenEmitSporesTrigger>().Set("m_particleSystem", spores);
            queen.Set("m_animator", animator).Set("m_activeNode", Host.Add<SetActiveWrapper>("QueenBody", queen.transform));
        });
        PhasmidOutpost outpost = null;
        MissionObjectiveReachArea reach = null;
        ShipSystems ship = LoadMission(MissionSetup.OneAreaMission(m_startArea, area =>
        {
            reach = Host.Add<MissionObjectiveReachArea>("ReachArea", area).Set("m_forArea", m_startArea);
            outpost = Outpost(area);
            Host.Add<PhasmidOutpostObjectives>("OutpostObjectives", area).Set("m_objectiveToMonitor", reach).Set("m_outpost", outpost);
            MissionEventSetPhasmidQueenParams wake = Host.Add<MissionEventSetPhasmidQueenParams>("WakeQueen", area)
                .Set("m_area", m_startArea).Set("m_setActive", true).Set("m_setOpen", true).Set("m_doReleaseSpores", true);
            Host.Add<MissionEventOnPhasmidOutpostDestroyed>("OnOutpostDestroyed", area).Set("m_outpost", outpost).Set("m_actionsToFire", new MissionEventAction[] { wake });
        }));
        EngineLoop.Frames(2);
        outpost = Object.FindObjectOfType<PhasmidOutpost>();
        PhasmidQueenController queen = Object.FindObjectOfType<PhasmidQueenController>();
        ParticleSystem spores = queen.GetComponentInChildren<ParticleSystem>();
        Assert.False(queen.transform.Find("QueenBody").gameObject.activeSelf);
        Assert.False(spores.isPlaying);

        // The area reached, the shields objective shows 0 of 2 generators; the reactor's is hidden.
        List<MissionObjectiveCustomScripted> scripted = ObjectiveManager.Instance.GetAllObjectives().OfType<MissionObjectiveCustomScripted>().ToList();
        Assert.Single(scripted);
        Assert.Equal(ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount, scripted[0].GetDisplayType());
        Assert.Equal((0, 2), (scripted[0].GetProgressValue(), scripted[0].GetProgressMaxValue()));

        // One generator down: 1 of 2, the shields still up.
        DamageableHierarchy[] generators = outpost.GetComponentsInChildren<DamageableHierarchy>();
        ShipShieldDamageable shields = outpost.GetComponentInChildren<ShipShieldDamageable>();
        generators[0].GetComponent<DamageableFighterShipHull>().ForceDestroy();
        EngineLoop.Frame();
        Assert.Equal(1, scripted[0].GetProgressValue());
        Assert.Equal(1f, shields.GetNormalisedHealth());
        Assert.Equal(ObjectiveManager.MissionObjectiveState.InProgress, scripted[0].GetCurrentObjectiveState());

        // The second down: the shields break for good, their objective completes and the reactor's shows.
        generators[1].GetComponent<DamageableFighterShipHull>().ForceDestroy();
        EngineLoop.Frames(300);
        Assert.Equal(0f, shields.GetNormalisedHealth());
        Assert.Contains("SHIELD_SMASH", WingroveRoot.PostedEventNames);
        Assert.Equal(ObjectiveManager.MissionObjectiveState.Complete, scripted[0].GetCurrentObjectiveState());
        MissionObjectiveCustomScripted reactor = ObjectiveManager.Instance.GetAllObjectives().OfType<MissionObjectiveCustomScripted>().Single(o => o != scripted[0]);
        Assert.Equal(ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar, reactor.GetDisplayType());

        // The reactor falls: the sting, its objective done, and the queen wakes, opens and spores.
        outpost.GetComponentsInChildren<DamageableFighterShipHull>().Single(h => h.name == "ReactorCore").ForceDestroy();
        Assert.Contains("STING_MOTHERSHIP_DEFEAT", WingroveRoot.PostedEventNames);
        Assert.Equal(ObjectiveManager.MissionObjectiveState.Complete, reactor.GetCurrentObjectiveState());
        Assert.True(outpost.transform.Find("Explosions").gameObject.activeSelf);
        EngineLoop.Frame();
        Assert.True(queen.transform.Find("QueenBody").gameObject.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => spores.isPlaying, 120));
        Assert.True(EngineLoop.RunUntil(() => queen.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"), 180));

        // After its delays it blows up and the wreck replaces it, flying apart.
        Assert.True(EngineLoop.RunUntil(() => outpost.transform.Find("Wreck").gameObject.activeSelf, 240));
        Assert.Contains("RESEARCH_STATION_EXPLODE", WingroveRoot.PostedEventNames);
        Assert.False(outpost.transform.Find("Intact").gameObject.activeSelf);
        Assert.Equal(5f, outpost.GetComponentInChildren<Rigidbody>().velocity.x, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Champions ----

    // A fighter as its prefab holds it (EnemiesTests): ship, motion, hull, wing, a finder looking
    // for the player, and the standard AI playlist (idle, wing attack, destroy self, flee).
    private static GameObject ShipPrefab(string name, System.Action<GameObject, NonPlayerShipStandardAIPlaylist, DamageableFighterShipHull> extra = null)
    {
        return EngineLoop.BuildPrefab(name, go =>
        {
            NonPlayerShip ship = go.AddComponent<NonPlayerShip>();
            TargetIdentifier target = go.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam);
            GenericShipMotionController motion = go.AddComponent<GenericShipMotionController>().Set("m_maxSpeed", 100f).Set("m_acceleration", 50f)
                .Set("m_rotateAcceleration", 5f).Set("m_maxRotateVel", 2f).Set("m_slowdown", 1f).Set("m_rotateSlowdown", 1f).Set("m_returnToUpSpeed", 1f);
            target.Set("m_movementController", motion);
            DamageableFighterShipHull hull = go.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 100f)
                .Set("m_audioVoice", go.AddComponent<WingroveAudioVoice>());
            FighterWingMember wing = go.AddComponent<FighterWingMember>().Set("m_ship", ship);
            TargetFinderFighter finder = go.AddComponent<TargetFinderFighter>().Set("m_targetTypeToLookFor", TargetManager.TargetType.PlayerTeam).Set("m_wingOptional", wing);
            ship.Set("m_movement", go.AddComponent<NonPlayerShipMovementBehaviour>().Set("m_controller", motion).Set("m_selfTarget", target).Set("m_skipSoftColliderChecks", true))
                .Set("m_targetFinder", finder).Set("m_targetIdentifier", target).Set("m_shipHull", hull).Set("m_balanaceInfluencer", go.AddComponent<BalanceReactionInfluencer>());
            InstructionRunner runner = go.AddComponent<InstructionRunner>();
            NonPlayerShipStandardAIPlaylist playlist = go.AddComponent<NonPlayerShipStandardAIPlaylist>();
            playlist.Set("m_idleInstruction", go.AddComponent<NonPlayerShipInstructionIdle>().Set("m_ship", ship).Set("m_targetFinder", finder)
                    .Set("m_playlist", playlist).Set("m_fighterWing", wing).Set("m_useWingFormation", true))
                .Set("m_destroyInstruction", go.AddComponent<NonPlayerShipInstructionDestroySelf>().Set("m_ship", ship).Set("m_delayMin", 0.5f).Set("m_delayMax", 0.5f))
                .Set("m_playlist", new NonPlayerShipInstructionBase[]
                {
                    go.AddComponent<NonPlayerShipInstructionWingFormationAttack>().Set("m_ship", ship).Set("m_forwardWeaponsToFire", new ShipTurretWeapon[0])
                        .Set("m_turretsToToggle", new ShipStandaloneTurret[0]).Set("m_targetIdentifier", finder)
                        .Set("m_evasivenessHelpers", go.AddComponent<EvasivenessHelpers>()).Set("m_wingDetails", wing),
                })
                .Set("m_ship", ship).Set("m_targetFinder", finder).Set("m_instructionRunner", runner).Set("m_damageableHull", hull)
                .Set("m_fleeInstruction", go.AddComponent<NonPlayerShipInstructionFleeAndDisappear>().Set("m_ship", ship).Set("m_fighterWingDetails", wing))
                .Set("m_canReturnToIdle", true);
            extra?.Invoke(go, playlist, hull);
        });
    }

    // A champion as its prefab holds it: a fighter-like ship in a wing of its own that speaks, does a barrel roll (a
    // 2-second clip) as its trick, and calls in a wing of two whenever fewer than two of its
    // fighters are left, checking every 20 seconds.
    private static PhasmidChampionData Champion(GameObject fighter)
    {
        PhasmidChampionData data = ScriptableObject.CreateInstance<PhasmidChampionData>().Named("Champion_Grub").Set("m_championName", "champion_grub")
            .Set("m_uniqueIdentifier", "Grub").Set("m_appearSpeechInitial", "grub_appears").Set("m_deathSpeech", "grub_dies").Set("m_retreatSpeech", "grub_retreats")
            .Set("m_tauntSpeech", new[] { "grub_taunts" }).Set("m_jabberEvent", "GRUB_JABBER");
        AnimationClip roll = new AnimationClip().Named("BarrelRoll");
        roll.SetCurve("", typeof(Transform), "localEulerAngles.z", AnimationCurve.Linear(0f, 0f, 2f, 360f));
        return data.Set("m_inGamePrefab", ShipPrefab("ChampionShip", (go, playlist, hull) =>
        {
            go.AddComponent<AddChildrenToWing>();
            Animation animation = go.AddComponent<Animation>();
            animation.AddClip(roll, roll.name);
            FighterSpawner spawner = Host.Add<FighterSpawner>("CallFighters", go.transform).Set("m_orderedPresets", new[] { Preset(fighter, fighter) })
                .Set("m_wavesToSpawn", new int[0]).Set("m_repeat", true);
            EnemyChampionInMission champion = go.AddComponent<EnemyChampionInMission>();
            champion.Set("m_championData", data).Set("m_mainHull", hull).Set("m_instructionRunner", go.GetComponent<InstructionRunner>())
                .Set("m_trickAnimInstruction", go.AddComponent<ChampionPlayTrickAnimation>().Set("m_animation", animation).Set("m_trickAnimations", new[] { roll }))
                .Set("m_playlist", playlist).Set("m_callInFighters", true).Set("m_spawnIfFewerThanXFighters", 2).Set("m_fighterSpawner", spawner)
                .Set("m_fighterSpawnerTime", 20f).Set("m_speaker", go.AddComponent<TopBarSpeakerChampion>().Set("m_champion", champion))
                .Set("m_musicRuleName", Trigger("Champion"));
        }));
    }

    private static FighterSpawnerPreset Preset(params GameObject[] fighters)
    {
        return ScriptableObject.CreateInstance<FighterSpawnerPreset>().Set("m_waveSelections", new[] { new FighterSpawnerPreset.FighterSpawnerWave { m_fightersToSpawn = fighters } });
    }

    private static void Hit(DamageableFighterShipHull hull, float damage)
    {
        DamageableCollider.DamageHitInfo hit = new DamageableCollider.DamageHitInfo();
        hull.DoDirectDamage(ref hit, new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard,
            0f, damage, damage, DamageInformation.DamageTeam.PlayerSource, DamageInformation.EffectHintType.NoEffect));
    }

    private static int Speeches => WingroveRoot.PostedEventNames.Count(e => e == "SPEECH_SHIP_EXTERNAL_START");

    [Fact]
    public void AChampionCallsFightersDoesItsTrickTauntsAndBadlyHurtRetreatsInvincibleWithThem()
    {
        PhasmidChampionData grub = Champion(ShipPrefab("Fighter"));
        // A seed whose roll lets the champion show up in this area (an even chance at neutral balance).
        Random.InitState(1);
        LoadMission(MissionSetup.OneAreaMission(m_startArea, area =>
        {
            MissionObjectLocator locator = Host.Add<MissionObjectLocator>("ChampionLocator", area);
            Host.Add<PhasmidChampionSpawner>("ChampionSpawner", area).Set("m_autoStart", true).Set("m_chanceOfSpawn", 1f).Set("m_locator", locator)
                .Set("m_minTimeBeforeSpawn", 1f);
        }));
        CurrentGameState.Instance.GetCurrentGameMode().Set("m_campaignData", ScriptableObject.CreateInstance<CampaignData>()
            .Set("m_allMissions", new CampaignMissionData[0]).Set("m_allChampions", new[] { grub }));
        Assert.True(EngineLoop.RunUntil(() => MissionManager.Instance.HasChampionSpawned(), 120));
        EnemyChampionInMission champion = Object.FindObjectOfType<EnemyChampionInMission>();

        // At once it calls in a wing of two.
        EngineLoop.Frames(2);
        Assert.Equal(2, Object.FindObjectsOfType<FighterWingMember>().Count(w => w.GetComponent<EnemyChampionInMission>() == null));

        // Within its first 10 seconds and a bit it does its trick; by 15 it has taunted.
        Animation animation = champion.GetComponent<Animation>();
        Assert.False(animation.isPlaying);
        Assert.True(EngineLoop.RunUntil(() => animation.IsPlaying("BarrelRoll"), 11 * 60));
        int speechesBefore = Speeches;
        Assert.True(EngineLoop.RunUntil(() => Speeches > speechesBefore, 6 * 60));

        // Badly hurt, it turns invincible and flees, its fighters with it, and says so.
        int speeches = Speeches;
        Hit(champion.GetHullHealth(), 80f);
        EngineLoop.Frame();
        Assert.True(champion.IsRunningAway());
        Assert.All(Object.FindObjectsOfType<NonPlayerShipStandardAIPlaylist>(), p => Assert.True(p.IsFleeing()));
        Hit(champion.GetHullHealth(), 80f);
        Assert.False(champion.GetHullHealth().IsDestroyed());
        Assert.True(EngineLoop.RunUntil(() => Speeches > speeches, 30 * 60));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Boarders' attacks: the crew mission scene of BoardersChampionsTests ----
    private CrewRoleTypeData m_pilot, m_engineer;
    private Camera m_camera;
    private ShipSystems m_ship;
    private NavMeshArea m_deck;
    private WalkCollider m_floor;

    private static T Child<T>(string name, Transform parent) where T : Component
    {
        return Host.Add<T>(name, parent);
    }

    // ---- The crew avatar prefab: every character part the mission's crew code reads. ----
    private static GameObject CrewAvatarPrefab()
    {
        return EngineLoop.BuildPrefab("Crewman", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            CrewScene.DressGraphics(root, avatar, false);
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
            damage.gameObject.layer = CrewHitLayer;
            BoxCollider hitbox = damage.gameObject.AddComponent<BoxCollider>();
            hitbox.center = new Vector3(0, 1, 0);
            hitbox.size = new Vector3(0.6f, 2f, 0.6f);
            health.Set("m_startingHealth", 100f).Set("m_damageReceiver", damage).Set("m_characterAvatar", avatar).Set("m_incapacitatedTimerLength", 30f)
                .Set("m_reviveHealthFactor", 0.25f).Set("m_movementController", movement).Set("m_radiationDamageRateMax", 2f)
                .Set("m_damageFlash", root.AddComponent<DamageFlash>().Set("m_flashManager", flashes)).Set("m_inMissionController", inMission)
                .Set("m_transformToDisableWhileUndamagaeable", damage.gameObject);
            inMission.Set("m_avatar", avatar).Set("m_instructions", runner).Set("m_healthState", health).Set("m_tractorBeamGrabbable", grabbable)
                .Set("m_characterShadow", Empty("Shadow", root.transform));
            root.AddComponent<HintArrowNamedPointable>();
            root.AddComponent<CrewmemberDefaultBehaviour>().Set("m_avatar", avatar);
            avatar.Set("m_targetFinder", root.AddComponent<OnBoardTargetFinder>().Set("m_searchForTeam", OnBoardTarget.TargetTeam.EnemyTeam))
                .Set("m_fireController", root.AddComponent<CharacterFireController>().Set("m_character", avatar).Set("m_fireNode", Empty("FireNode", root.transform).transform)
                    .Set("m_firePositionTrack", root.transform).Set("m_fireFX", Child<FireEffectController>("Fire", root.transform)));
            avatar.Set("m_instructionRunner", runner).Set("m_characterMovement", movement).Set("m_characterAnimation", animation)
                .Set("m_selectableItem", selectable).Set("m_inMissionController", inMission).Set("m_characterOutlines", outlines)
                .Set("m_healthState", health).Set("m_positionConverter", position).Set("m_thisOnBoardTarget", target)
                .Set("m_flashManagerMain", flashes)
                .Set("m_onboardDefenseSkill", ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Set("m_identifier", "Skill_OnBoardDefense")).Set("m_softAvoider", root.AddComponent<SoftAvoider>().Set("m_positionConverter", position));
        });
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadCrewMission(System.Action fill = null, System.Action<Transform> fillArea = null)
    {
        MissionData mission = MissionSetup.OneAreaMission(m_startArea, fillArea ?? (area => { }));
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems(withSystemData: true));
        CrewScene.RegisterCrewCatalogues(new[] { m_pilot, m_engineer }, () => ScriptableObject.CreateInstance<GameDifficultySettings>().Set("m_difficultySettings", new[]
        {
            new GameDifficultySettings.DifficultySetting { m_enemyAccuracy = new GameDifficultySettings.DynamicDifficultyVariable(), m_minBoardersTotal = 1, m_maxBoardersTotal = 1 },
        }));
        SaveTypeAccess.Instance.GetCampaignData().New();
        SaveTypeAccess.Instance.GetSystemData().New();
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
            Host.Add<GameFeatureBlockSettings>("FeatureBlocks");
            Host.Add<GameSpeedTimeManager>("GameSpeed");
            Host.Add<TargetManager>("ShipTargets").Set("m_fightersPresentLow", Trigger("FightersLow")).Set("m_fightersPresentMid", Trigger("FightersMid"))
                .Set("m_fightersPresentHigh", Trigger("FightersHigh")).Set("m_fightersPresentWeird", Trigger("FightersWeird"));
            Host.Add<ShipMotionBatch>("ShipMotion");
            Host.Add<AchievementSystem>("Achievements");
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech").enabled = false;
            ShipComputerSpeechHooks computer = Host.Add<ShipComputerSpeechHooks>("ShipComputer").Set("m_speaker", Host.Add<TopBarSpeakerStandard>("Computer").Set("m_nameText", "computer"));
            computer.Set("m_boardersSystemSpeech", new ShipComputerSpeechHooks.ShipComputerSpeech().Set("m_namedTextStandard", "computer_boarders"));
            computer.enabled = false; // its hyperdrive watch is another job's
            fill?.Invoke();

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
            Child<OnBoardCombatShipTacticalGrid>("TacticalGrid", m_ship.transform).Set("m_grid", CrewScene.DeckGrid(lineOfSightEverywhere: true)).Set("m_gridSpaceSize", 1f)
                .Set("m_gridStartPositionShipLocal", new Vector3(-5, 0, -5)).Set("m_gridEndPositionShipLocal", new Vector3(6, 0, 6));
            GameObject atRest = Empty("SystemsAtRest", m_ship.transform);
            atRest.SetActive(false);
            ShipSystemHealthReactor reactorHealth = atRest.AddComponent<ShipSystemHealthReactor>();
            ShipStations stations = atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]);
            Transform cargoBayCentre = Empty("CargoBayCentre", m_ship.transform).transform;
            cargoBayCentre.localPosition = new Vector3(3, 0, 3);
            ShipRoomArea cargoBay = Child<ShipRoomArea>("CargoBay", m_ship.transform).Set("m_roomPosition", cargoBayCentre);
            ShipExternalDoor door = Child<ShipExternalDoor>("CargoDoor", m_ship.transform).Set("m_room", cargoBay).Set("m_openAnimation", new AnimationClip().Named("Open"))
                .Set("m_closeAnimation", new AnimationClip().Named("Close")).Set("m_audioVoice", Child<WingroveAudioVoice>("DoorVoice", m_ship.transform))
                .Set("m_breachPoint", Empty("Breach", m_ship.transform).transform).Set("m_dragEffectEnable", Empty("Drag", m_ship.transform));
            door.Set("m_animation", door.gameObject.AddComponent<Animation>()).Set("m_physicsBlocker", door.gameObject.AddComponent<BoxCollider>());
            m_ship.gameObject.AddComponent<PlayerShipTargetIdentifier>().Set("m_shipSystems", m_ship).Set("m_targetType", TargetManager.TargetType.PlayerTeam);
            m_ship.Set("m_externalDoor", door).Set("m_roomLookup", Child<ShipRoomLookup>("Rooms", m_ship.transform).Set("m_allRooms", new[] { cargoBay }).Set("m_cargoBay", cargoBay))
                .Set("m_purgeSystem", atRest.AddComponent<ShipPurgeAtmosphereSystem>()).Set("m_looseItemsTransform", Empty("LooseItems", m_ship.transform).transform);
            m_ship.Set("m_walkColliders", new[] { m_floor }).Set("m_allRacks", new EquipmentRack[0]).Set("m_defaultNavMeshArea", m_deck)
                .Set("m_shipNavigation", Child<ShipNavigationSystem>("Navigation", m_ship.transform).Set("m_shipSystems", m_ship))
                .Set("m_playerShipMotion", atRest.AddComponent<PlayerShipMotionControl>())
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", reactorHealth))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", stations).Set("m_gravityGenerator", atRest.AddComponent<ShipGravityGenerator>());

            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", m_ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            GameObject ui = new GameObject("CrewUI");
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_crewmanPrefab", CrewAvatarPrefab()).Set("m_crewUIPanelPrefab", CrewScene.CrewPanelPrefab())
                .Set("m_uiHierarchy", ui.transform)
                .Set("m_crewLost", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("CrewLost"))
                .Set("m_crewLostMultiple", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("CrewLostMultiple")).Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new[] { Host.Add<UIInteractionFilterButtonPressForUISelectable>("Crew1"), Host.Add<UIInteractionFilterButtonPressForUISelectable>("Crew2") });

            // Holding Back on the pad lets the stick pick a crewman.
            GameObject pad = new GameObject("GamepadSelect");
            pad.AddComponent<UIInteractionFilterSelectCrewGamepad>().Set("m_autoAddRemoveController", true)
                .Set("m_timeModifierWhileSelecting", new GameSpeedTimeManager.TimeModifier(0.25f, false)).Set("m_showBumpAnimator", pad.AddComponent<Animator>());
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew).Set("m_mainCamera", m_camera).Set("m_main2DUICamera", Host.Add<Camera>("UICamera"))
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
                .Set("m_pathPreview", CrewScene.PathPreview("PathPreview")).Set("m_pathPreviewOther", CrewScene.PathPreview("PathPreviewOther"))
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

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();


    private const int CrewHitLayer = 9;

    // A boarder as its prefab holds it (BoardersChampionsTests, its rifle firing from chest height): an avatar with movement, animation, health (straight to
    // dead; no room air is modelled here, so it takes no oxygen damage), instructions, a finder
    // looking for the crew, its rifle, voice, and the XP overlay and explosion it leaves.
    private static GameObject BoarderPrefab(GameObject xpOverlay, OnBoardProjectileType projectile)
    {
        GameObject explosion = EngineLoop.NewPrefab("BoarderExplosion");
        return EngineLoop.BuildPrefab("Boarder", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            FlashManager flashes = root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]);
            CharacterMovementController movement = root.AddComponent<CharacterMovementController>().Set("m_avatar", avatar);
            InstructionRunner runner = root.AddComponent<InstructionRunner>();
            Animator animator = root.AddComponent<Animator>();
            animator.runtimeAnimatorController = BoarderController();
            CharacterAnimation animation = root.AddComponent<CharacterAnimation>().Set("m_animator", animator);
            CharacterHealthState health = root.AddComponent<CharacterHealthState>();
            PositionConverter position = root.AddComponent<PositionConverter>().Set("m_transform", root.transform).Set("m_canAssumeFastLocal", true);
            DamageableStandard damage = Child<DamageableStandard>("Hitbox", root.transform);
            health.Set("m_startingHealth", 50f).Set("m_damageReceiver", damage).Set("m_characterAvatar", avatar).Set("m_straightToDead", true)
                .Set("m_movementController", movement).Set("m_oxygenDamageRate", 0f).Set("m_transformToDisableWhileUndamagaeable", damage.gameObject)
                .Set("m_damageFlash", root.AddComponent<DamageFlash>().Set("m_flashManager", flashes));
            OnBoardTarget target = root.AddComponent<OnBoardTarget>().Set("m_healthState", health).Set("m_avatar", avatar).Set("m_team", OnBoardTarget.TargetTeam.EnemyTeam);
            WingroveAudioVoice voice = root.AddComponent<WingroveAudioVoice>();
            Transform muzzle = Empty("Muzzle", root.transform).transform;
            muzzle.localPosition = new Vector3(0, 1, 0);
            OnBoardProjectileLauncher rifle = Child<OnBoardProjectileLauncher>("Rifle", root.transform).Set("m_fireOriginTransform", muzzle).Set("m_voice", voice)
                .Set("m_projectileType", projectile);
            root.AddComponent<CharacterRifleAttack>().Set("m_isEnemyBoarder", true).Set("m_characterAvatar", avatar);
            EnemyBoarderController controller = root.AddComponent<EnemyBoarderController>().Set("m_instructionRunner", runner).Set("m_avatar", avatar)
                .Set("m_weapon", rifle).Set("m_healthState", health).Set("m_balanceInfluencer", root.AddComponent<BalanceReactionInfluencer>())
                .Set("m_voiceAudio", root.AddComponent<EnemyBoarderVoiceAudio>().Set("m_audioVoice", voice)).Set("m_xpGainedOnDeath", 20)
                .Set("m_xpGainOverlay", xpOverlay).Set("m_explodeEffectObject", explosion).Set("m_musicTrigger", Trigger("Boarders"));
            avatar.Set("m_instructionRunner", runner).Set("m_characterMovement", movement).Set("m_characterAnimation", animation)
                .Set("m_healthState", health).Set("m_positionConverter", position).Set("m_thisOnBoardTarget", target).Set("m_flashManagerMain", flashes)
                .Set("m_targetFinder", root.AddComponent<OnBoardTargetFinder>().Set("m_searchForTeam", OnBoardTarget.TargetTeam.PlayerTeam))
                .Set("m_enemyBoarderController", controller).Set("m_softAvoider", root.AddComponent<SoftAvoider>().Set("m_positionConverter", position));
        });
    }

    private static GameObject XpOverlayPrefab()
    {
        return EngineLoop.BuildPrefab("XpGained", root => root.AddComponent<InMissionXPGainedOverlay>().Set("m_renderers", new Renderer[0])
            .Set("m_text", Child<tk2dTextMeshMulti>("Text", root.transform)).Set("m_namedText", "xp_gained").Set("m_destroyDelay", 2f)
            .Set("m_tracking", root.AddComponent<TrackUIElementToWorldPosition>()));
    }

    // The boarding craft, 60 behind the player ship, docking at 20 behind it: it lets its boarders
    // out at the cargo door on the deck's edge and they walk to (4, 0, 4).
    private NonPlayerShipInstructionSpawnBoarders BoardingCraft(GameObject boarder)
    {
        NonPlayerShipInstructionSpawnBoarders spawn = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject go = new GameObject("BoardingCraft");
            go.transform.position = new Vector3(0, 0, -60);
            NonPlayerShip ship = go.AddComponent<NonPlayerShip>();
            GenericShipMotionController motion = go.AddComponent<GenericShipMotionController>();
            TargetIdentifier target = go.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam).Set("m_movementController", motion);
            ship.Set("m_movement", go.AddComponent<NonPlayerShipMovementBehaviour>().Set("m_controller", motion).Set("m_selfTarget", target).Set("m_skipSoftColliderChecks", true))
                .Set("m_targetIdentifier", target).Set("m_shipHull", go.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 100f))
                .Set("m_balanaceInfluencer", go.AddComponent<BalanceReactionInfluencer>());
            go.AddComponent<InstructionRunner>();
            Transform doorOutside = Empty("DoorOutside", m_ship.transform).transform, walkTo = Empty("WalkTo", m_ship.transform).transform;
            doorOutside.localPosition = new Vector3(4, 0, 5);
            walkTo.localPosition = new Vector3(4, 0, 4);
            spawn = go.AddComponent<NonPlayerShipInstructionSpawnBoarders>().Set("m_ship", ship).Set("m_dockVector", new Vector3(0, 0, -20))
                .Set("m_detachFromOffset", new Vector3(0, 0, -80)).Set("m_dockingAnimator", go.AddComponent<Animator>())
                .Set("m_alignmentBookingShare", go.AddComponent<NonPlayerShipAlignmentBookingShare>())
                .Set("m_startingPosition", new[] { doorOutside }).Set("m_walkToPositions", new[] { walkTo })
                .Set("m_normalPhasmidPrefab", boarder).Set("m_tougherPhasmidPrefab", new GameObject[0]);
        });
        return spawn;
    }

    private static InstructionBase Current(CharacterAvatar avatar)
    {
        return avatar.GetInstructionRunner().GetCurrentInstruction();
    }

    // The boarder's animator: idle, and while IsAttackingRifle the FireRifle clip, whose event at
    // its end fires the rifle. Both states relay enter/exit to CharacterAnimation.
    private static RuntimeAnimatorController BoarderController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        StateMachineBehaviour relay = ScriptableObject.CreateInstance<CharacterAnimationStateBehaviour>();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Idle", 1f, true, null, relay);
        layer.AddState("FireRifle", 0.5f, false, null, relay).AddEvent(0.9f, "DoRifleAttackFire");
        layer.AddTransition(null, "FireRifle", AnimatorCondition.If("IsAttackingRifle")).AddTransition("FireRifle", "Idle", 1f);
        return controller;
    }

    // A rifle bolt: 10 damage at 20 m/s, hitting only what is on the crew's hit layer.
    private static OnBoardProjectileType RifleBolt()
    {
        return ScriptableObject.CreateInstance<OnBoardProjectileType>().Set("m_damage", 10).Set("m_speed", 20f)
            .Set("m_prefab", EngineLoop.BuildPrefab("Bolt", go => go.AddComponent<OnBoardProjectile>().Set("m_enemySourceTeamLayerMask", (LayerMask)(1 << CrewHitLayer))))
            .Set("m_impactWallPrefab", EngineLoop.NewPrefab("BoltWall")).Set("m_impactOtherPrefab", EngineLoop.NewPrefab("BoltHit"));
    }

    [Fact]
    public void ABoarderInSightOfTheCrewFiresItsRifleAndTheBoltWoundsACrewman()
    {
        m_pilot = CrewScene.Role("CrewRole_Pilot");
        m_engineer = CrewScene.Role("CrewRole_Engineer");
        LoadCrewMission();
        EngineLoop.Frames(2);
        NonPlayerShipInstructionSpawnBoarders spawn = BoardingCraft(BoarderPrefab(XpOverlayPrefab(), RifleBolt()));
        spawn.GetComponent<InstructionRunner>().QueueAction(spawn);
        Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<EnemyBoarderController>() != null, 900));
        CharacterAvatar boarder = Object.FindObjectOfType<EnemyBoarderController>().GetComponent<CharacterAvatar>();

        // In sight of the crew it raises its rifle; the fire state plays and its event fires a bolt.
        Assert.True(EngineLoop.RunUntil(() => Current(boarder) is CharacterInstructionDoRifleAttack, 1200));
        Animator animator = boarder.GetComponent<Animator>();
        Assert.True(EngineLoop.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("FireRifle"), 60));
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("ONBOARD_PHASERIFLE_SMALL01"), 60));

        // The bolt flies to the crewman it was aimed at and takes 10 from his health.
        CharacterAvatar target = boarder.GetTargetFinder().GetCurrentTarget().GetAvatar();
        Assert.True(EngineLoop.RunUntil(() => target.GetHealthState().GetCurrentHealthTotal() < 100f, 120));
        Assert.Equal(90f, target.GetHealthState().GetCurrentHealthTotal(), 3);
        // The fire state over, the attack is done and the boarder goes on with its search.
        Assert.True(EngineLoop.RunUntil(() => !(Current(boarder) is CharacterInstructionDoRifleAttack), 60));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
