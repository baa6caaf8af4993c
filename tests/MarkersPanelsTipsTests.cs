/*
 * Tests the mission HUD's tag markers, engineer station panel and top-bar fire tip against a
 * mission scene that LoadMission wires up inside EngineLoop.LoadObjects. Each test passes
 * LoadMission a callback that adds its own objects to that scene. The callback runs after the
 * ship, context control and top bar exist, but before the mission data, MissionManager and the
 * crewman are added. After loading, each test drives the engine frame by frame through EngineLoop
 * and asserts on component state, texts, posted audio events and the absence of engine exceptions.
 * xUnit's "engine" collection keeps these tests from running in parallel with others in that
 * collection.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 38 (mission HUD), the rest: tag markers over targets, the station panels, and the top
/// bar's mission tips; on the mission scene of MissionHudTests (live reactor, ship at rest) with
/// the cameras and tag manager a marker needs.
[Collection("engine")]
public class MarkersPanelsTipsTests
{
    /// <summary>
    /// The area every test's mission starts in; it is taken from MissionSetup after the host reset
    /// and handed to MissionSetup.NoAreaMission in LoadMission.
    /// </summary>
    private readonly AreaData m_startArea;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins from a reset "Mission" host
    /// and an empty audio log; the later check on PostedEventNames therefore sees only events
    /// posted during that test.
    /// </summary>
    public MarkersPanelsTipsTests()
    {
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
    }

    /// <summary>
    /// Handles that LoadMission fills in and returns. The callback gets the same object, but
    /// Crewman is assigned only after the callback runs, so it is still null inside the callback.
    /// </summary>
    private class Scene
    {
        public ShipSystems Ship;
        public GameObject AtRest;
        public EngineerStation Engineer;
        public CharacterAvatar Crewman;
        public TopBarInfoQueue TopBar;
        public Label TopBarText;
    }

    // The game's texts in English, as the language catalogue holds them once loaded.
    private static void English(params (string key, string text)[] strings)
    {
        // Registers the key–text pairs in the catalogue first, then switches to English so that
        // the lookups resolve to these texts.
        BootScene.Texts("Mission", strings).AddToCatalogue();
        BootScene.UseEnglish();
    }

    private static void LoadSystems()
    {
        // The persistent systems object carries the catalogues, interaction stack, achievements
        // and flash catalogue; DontDestroyOnLoad keeps it alive across scene loads.
        GameObject systems = MissionSetup.MissionSystems(withSystemData: true);
        systems.AddComponent<ShipUpgradeEquippableCatalogue>();
        systems.AddComponent<CrewRoleCatalogue>();
        systems.AddComponent<UIInteractionStack>();
        systems.AddComponent<AchievementSystem>();
        MissionSetup.AddFlashCatalogue(systems);
        Object.DontDestroyOnLoad(systems);
    }

    private static T Station<T>(string name, Transform parent, ShipStations.StationType type) where T : Station
    {
        // Gives each station its type and an empty skill-effects array, the two fields every
        // station here needs set.
        return Host.Add<T>(name, parent).Set("m_stationType", type).Set("m_skillEffects", new SkillEffectEnabler[0]);
    }

    // The mission scene with a live reactor of 4 units over engines, shields, hyperdrive and weapons
    // (2 each), the engineer station live with a crewman seated at it, the other stations at rest,
    // the main camera at the ship looking ahead, the 1920 x 1080 UI camera, the tag manager, and the
    // top bar with its text; and whatever the test adds.
    private Scene LoadMission(System.Action<Scene> add = null)
    {
        Scene s = new Scene();
        // Everything up to the crewman is built inside LoadObjects; the English texts are loaded
        // afterwards, outside it.
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();
            // Reactor upgrade of 4 power units and 300 health. It is registered in the catalogue
            // and then written into the campaign's "Reactor" slot, after both the campaign and
            // system data are started anew.
            ShipUpgradeEquippableCatalogueItem reactor = ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Named("Reactor_Mk1")
                .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Reactor).Set("m_reactorPowerUnits", 4).Set("m_health", 300);
            reactor.AddToCatalogue();
            SaveTypeAccess.Instance.GetCampaignData().New();
            SaveTypeAccess.Instance.GetSystemData().New();
            SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetUpgrade("Reactor", reactor);

            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            TargetManager targets = Host.Add<TargetManager>("Targets");
            // Each music trigger field on the TargetManager gets a trigger object named exactly as
            // the field.
            foreach (string trigger in new[] { "m_fightersPresentLow", "m_fightersPresentMid", "m_fightersPresentHigh", "m_fightersPresentWeird" })
            {
                targets.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }
            Host.Add<RumbleMixer>("Rumble");
            Host.Add<ControllerRumble>("ControllerRumble").Set("m_rumbleMixerHit", Host.Add<Rumbler>("Hit")).Set("m_rumbleMixerShock", Host.Add<Rumbler>("Shock"))
                .Set("m_rumbleMixerShockLong", Host.Add<Rumbler>("ShockLong")).Set("m_rumbleMixerStamp", Host.Add<Rumbler>("Stamp"));
            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            foreach (string trigger in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_onReturnJourneyGood", "m_goingBadly", "m_areaIsHuman" })
            {
                rules.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }

            // Empty arrays stand in for walk colliders, racks, engine health and conduits, so the
            // ship holds none of them.
            ShipSystems ship = s.Ship = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0])
                .Set("m_enginesHealth", new ShipSystemHealth[0]).Set("m_allPowerConduits", new PowerConduitInteractive[0]);
            Transform t = ship.transform;
            // Four systems, each taking at most 2 units, share the reactor's 4 units. Array order
            // matters: index 0 (Engines) becomes the reactor's engine power and index 2
            // (Hyperdrive) the motion control's hyperspace system.
            ReactorDrivenSystem[] powered = new[] { "Engines", "Shields", "Hyperdrive", "Weapons" }
                .Select(n => Host.Add<ReactorDrivenSystem>(n, t).Set("m_maxPowerUnits", 2).Set("m_systemNameLangKey", n)).ToArray();
            // The reactor's health component, with its damageable core, upgrade slot reference to
            // "Reactor", voice, flash, balance influence, explosion and the two music triggers for
            // subcritical and critical states.
            ShipSystemHealthReactor reactorHealth = Host.Add<ShipSystemHealthReactor>("ReactorHealth", t)
                .Set("m_damageable", Host.Add<DamageableStandard>("ReactorCore", t)).Set("m_upgradeReference", Host.Add<ShipUpgradeSystemReference>("Slot_Reactor", t).Set("m_slotReference", "Reactor"))
                .Set("m_audioVoice", Host.Add<WingroveAudioVoice>("Voice", t))
                .Set("m_damageFlash", Host.Add<DamageFlash>("ReactorFlash", t).Set("m_flashManager", Host.Add<FlashManager>("ReactorFlashes", t).Set("m_renderers", new Renderer[0])))
                .Set("m_balanceInfluencer", Host.Add<BalanceReactionInfluencer>("ReactorBalance", t)).Set("m_iconColours", new SystemHealthEmissiveIcon[0])
                .Set("m_reactorExplode", Host.Add<PlayerShipReactorExplode>("ReactorExplode", t))
                .Set("m_subcriticalTrigger", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("Reactor_Subcritical"))
                .Set("m_criticalTrigger", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("Reactor_Critical"));
            RadiationSource radiation = Host.Add<RadiationSource>("ReactorRadiation", t);
            // Radiation gets its own collider and particle system, with damage turned off.
            radiation.Set("m_sphereCollider", radiation.gameObject.AddComponent<SphereCollider>()).Set("m_particleSystem", radiation.gameObject.AddComponent<ParticleSystem>()).Set("m_damageEnabled", false);
            ShipReactor shipReactor = Host.Add<ShipReactor>("Reactor", t).Set("m_shipReactorHealth", reactorHealth).Set("m_reactorRadiationSource", radiation)
                .Set("m_systemReference", Host.Add<ShipUpgradeSystemReference>("Slot_Reactor2", t).Set("m_slotReference", "Reactor"))
                .Set("m_allSystems", powered).Set("m_enginePower", powered[0]).Set("m_systemHealthOptional", new ShipSystemHealth[0]).Set("m_emp", Host.Add<EMPController>("EMP", t));

            // Deactivated before anything is added under it, so the motion control, ShipStations
            // and the defence, pilot, comms and medical stations parented to it all start
            // inactive. Only the engineer, parented to the ship itself, is live.
            GameObject atRest = s.AtRest = Host.Empty("SystemsAtRest", t);
            atRest.SetActive(false);
            ShipNavigationSystem navigation = Host.Add<ShipNavigationSystem>("Navigation", t).Set("m_shipSystems", ship)
                .Set("m_instructionRunner", Host.Add<InstructionRunner>("NavigationInstructions", t));
            PlayerShipMotionControl motion = atRest.AddComponent<PlayerShipMotionControl>().Set("m_navigationSystem", navigation).Set("m_hyperspaceReactorSystem", powered[2]);
            // One locked skill object serves as both the second and third boost on the station.
            CrewSkillAbilityBool locked = ScriptableObject.CreateInstance<CrewSkillAbilityBool>().Named("Skill_Locked").Set("m_identifier", "Skill_Locked");
            s.Engineer = Station<EngineerStation>("Engineer", t, ShipStations.StationType.Engineering).Set("m_boost2", locked).Set("m_boost3", locked);
            ship.Set("m_shipNavigation", navigation).Set("m_playerShipMotion", motion).Set("m_reactor", shipReactor)
                .Set("m_oxygenSystem", Host.Add<ShipSystemHealth>("OxygenSystem", t).Set("m_maxHealth", 100f).Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]))
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]).Set("m_engineerStation", s.Engineer)
                    .Set("m_defenceStation", Station<DefenseStation>("Defence", atRest.transform, ShipStations.StationType.Security))
                    .Set("m_pilotStation", Station<PilotStation>("Pilot", atRest.transform, ShipStations.StationType.Captain))
                    .Set("m_commsStation", Station<CommsStation>("Comms", atRest.transform, ShipStations.StationType.Comms))
                    .Set("m_medicalStation", Station<MedicalBayStation>("MedBay", atRest.transform, ShipStations.StationType.Medical)));

            // Ship spawner and crew spawner that ContextControl is given below.
            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new UIInteractionFilterButtonPressForUISelectable[0]);
            // An orthographic size of 540 makes the UI camera 1080 units tall, so the top screen
            // edge lies at y = 540. The marker test's 530 comes from this value less the 10 inset.
            Camera uiCamera = Host.Add<Camera>("UICamera");
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = 540f;
            uiCamera.gameObject.AddComponent<tk2dCamera>();
            // ContextControl ties the scene together. It gets the tag manager (tag radius 100 in
            // UI screen units), the TagMarkers parent that instantiated markers go under, and both
            // cameras that marker placement uses.
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew)
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
                .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
                .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
                .Set("m_taggingModeEnable", new GameObject("TaggingEnable")).Set("m_tagManager", Host.Add<TagManager>("TagManager").Set("m_uiScreenSizeTagRadius", 100f))
                .Set("m_tagMarkerHierarchy", new GameObject("TagMarkers").transform).Set("m_blockGameControls", new GameObject("BlockControls"))
                .Set("m_mainCamera", Host.Add<Camera>("MainCamera")).Set("m_main2DUICamera", uiCamera)
                .Set("m_uiHideHierarchy", new GameObject("HideableUI"));

            // The top bar shows requests through its Label child; tests read that label and
            // GetCurrentlyShownRequest.
            s.TopBar = Host.Add<TopBarInfoQueue>("TopBar");
            s.TopBarText = Host.Add<Label>("TopBarText", s.TopBar.transform);
            s.TopBar.Set("m_text", s.TopBarText).Set("m_displayHierarchy", Host.Empty("TopBarShown", s.TopBar.transform));
            Host.Add<SpeechPrioritiser>("Speech");
            // Crew speech triggers stay disabled, so they don't act during these tests.
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech").enabled = false;
            // The test's additions go in here, before the mission data and MissionManager exist,
            // so they are in place when the mission starts.
            add?.Invoke(s);

            MissionData mission = MissionSetup.NoAreaMission(m_startArea);
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            Host.Add<MissionManager>("MissionManager");

            // The crewman is built last, with an animator under its CharacterAnimation, and tests
            // seat it at stations after loading.
            s.Crewman = Host.Add<CharacterAvatar>("Crewman");
            s.Crewman.Set("m_characterAnimation", s.Crewman.gameObject.AddComponent<CharacterAnimation>().Set("m_animator", s.Crewman.gameObject.AddComponent<Animator>()));
        });
        // The texts the tests compare against verbatim. With these formats, 500 m shows as "500m"
        // and about 1503 m as "1.5km".
        English(("tagmarker_distance_format_m", "{0}m"), ("tagmarker_distance_format_km", "{0}km"), ("skill_boost", "Boost"),
            ("topbarhint_fires_not_extinguished", "Put the fire out: pick up an extinguisher"));
        return s;
    }

    // A skill button as the panel prefab holds one: the recharge button with its sprites and text,
    // the unlocked and locked views.
    private static LockableSkillRechargeButton SkillButton(string name, out RechargeButton button)
    {
        // Mirrors the panel prefab's hierarchy. The child names "Unlocked", "Locked" and "Text"
        // are what the tests find by name, and the out parameter hands back the inner
        // RechargeButton so a test can press it.
        LockableSkillRechargeButton lockable = Host.Add<LockableSkillRechargeButton>(name);
        Transform t = lockable.transform;
        button = Host.Add<RechargeButton>("Button", t);
        Transform b = button.transform;
        button.Set("m_backgroundSprite", Host.Add<tk2dSprite>("Background", b)).Set("m_fillSprite", Host.Add<tk2dSlicedSprite>("Fill", b))
            .Set("m_textSetter", Host.Add<Label>("Text", b)).Set("m_textSetterBumpNode", Host.Empty("Bump", b).transform)
            .Set("m_hoverHierarchy", Host.Empty("Hover", b)).Set("m_lockedHover", Host.Empty("LockedHover", b)).Set("m_mainCollider", button.gameObject.AddComponent<BoxCollider>())
            .Set("m_additionalTintSprites", new tk2dBaseSprite[0]).Set("m_fillTintRamp", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        // The lockable wrapper switches between its Unlocked and Locked children, which the
        // overdrive assertions read.
        return lockable.Set("m_rechargeButton", button).Set("m_lockText", Host.Add<Label>("LockText", t))
            .Set("m_unlockedHierarchy", Host.Empty("Unlocked", t)).Set("m_lockedHierarchy", Host.Empty("Locked", t));
    }

    /// <summary>
    /// A boolean skill unlocked at level 3 (1-based), or for everyone when forAll is set, titled by
    /// the "skill_boost" key. It lasts 5 s and recharges in 10 s unless the caller overrides these.
    /// </summary>
    private static CrewSkillAbilityBool Skill(string id, bool forAll, float duration = 5f, float recharge = 10f)
    {
        return ScriptableObject.CreateInstance<CrewSkillAbilityBool>().Named(id).Set("m_identifier", id).Set("m_unlockForAll", forAll)
            .Set("m_unlockLevel1Based", 3).Set("m_titleNamedText", "skill_boost").Set("m_duration", duration).Set("m_rechargeTime", recharge);
    }

    /// <summary>
    /// A plain button with background, label, bump node and hover child, which StandardButton
    /// subclasses here are built on.
    /// </summary>
    private static T Button<T>(string name, Transform parent = null) where T : StandardButton
    {
        T button = Host.Add<T>(name, parent);
        Transform b = button.transform;
        return button.Set("m_backgroundSprite", Host.Add<tk2dSprite>("Background", b)).Set("m_textSetter", Host.Add<Label>("Text", b))
            .Set("m_textSetterBumpNode", Host.Empty("Bump", b).transform).Set("m_hoverHierarchy", Host.Empty("Hover", b));
    }

    // Job 38, tag markers: an enemy fighter 500 ahead gets its marker at the screen's centre with
    // its distance; behind the camera the marker goes to the screen's edge in its edge look; a
    // scanner pulse brings up its scanner sprites, and a tag empties its progress ring.
    [Fact]
    public void AnEnemysMarkerTracksItOnScreenShowsItsDistanceAndClampsToTheEdgeWhenBehind()
    {
        // The marker prefab: a UI marker that changes look at the screen edge, plus the
        // enemy-specific part with scanner sprites. Its child names (Centre, Edge, Ring, Distance,
        // ScannerOnly, ScannerSprite) are looked up in the instantiated copy.
        GameObject marker = EngineLoop.BuildPrefab("EnemyTagMarker", go =>
        {
            Transform m = go.transform;
            TaggableUIMarker ui = go.AddComponent<TaggableUIMarker>().Set("m_variesOnEdge", true)
                .Set("m_edgeMarkerHierarchy", Host.Empty("Edge", m)).Set("m_centreMarkerHierarchy", Host.Empty("Centre", m))
                .Set("m_progressSprites", new[] { Host.Add<tk2dRadialSprite>("Ring", m) }).Set("m_distanceText", Host.Add<Label>("Distance", m))
                .Set("m_toggleableHierarchies", new GameObject[0]);
            go.AddComponent<EnemyFighterTagMarker>().Set("m_uiMarker", ui).Set("m_scannerDependentSprites", new[] { Host.Add<MeshRenderer>("ScannerOnly", m) })
                .Set("m_scannerSprites", new tk2dBaseSprite[] { Host.Add<tk2dSprite>("ScannerSprite", m) }).Set("m_pulseColor", Color.red);
        });
        TargetIdentifier enemy = null;
        LoadMission(s =>
        {
            // The enemy sits 500 along z, straight ahead of the main camera at the origin; it
            // requires a tag and is taggable from the start.
            enemy = Host.Add<TargetIdentifier>("Enemy");
            enemy.transform.position = new Vector3(0f, 0f, 500f);
            enemy.Set("m_targetType", TargetManager.TargetType.EnemyTeam).Set("m_requiresTag", true)
                .Set("m_taggableItem", enemy.gameObject.AddComponent<TaggableItem>().Set("m_taggableUIItemPrefab", marker).Set("m_initiallyTaggable", true));
        });
        // One frame lets the taggable item instantiate its marker under the context's TagMarkers
        // parent.
        EngineLoop.Frame();
        GameObject shown = enemy.GetTaggableItem().GetInstantiatedUITagMarker();
        Transform m2 = shown.transform;
        Assert.True(shown.activeInHierarchy);
        Assert.Same(ContextControl.Instance.GetTagMarkerHierarchy(), m2.parent);
        // The marker lands at the origin, which is the UI camera's centre of screen.
        Assert.Equal(0f, m2.position.magnitude, 2);
        Assert.Equal("500m", m2.Find("Distance").GetComponent<Label>().Text);
        Assert.True(m2.Find("Centre").gameObject.activeSelf);
        Assert.False(m2.Find("Edge").gameObject.activeSelf);
        Assert.False(m2.Find("ScannerOnly").GetComponent<MeshRenderer>().enabled);

        // 1500 behind and a little up: 1.5 km away; the mirrored projection is turned back, so the
        // marker sits on the top edge (540 less the 10 inset) in its edge look.
        enemy.transform.position = new Vector3(0f, 100f, -1500f);
        // Distance here is √(100² + 1500²) ≈ 1503.3 m, which the km format shows as "1.5km".
        EngineLoop.Frame();
        Assert.Equal("1.5km", m2.Find("Distance").GetComponent<Label>().Text);
        // On the top edge: 540 − 10 = 530, within one decimal place.
        Assert.Equal(530f, m2.position.y, 1);
        Assert.True(m2.Find("Edge").gameObject.activeSelf);
        Assert.False(m2.Find("Centre").gameObject.activeSelf);

        // The scanner's pulse, then a tag.
        enemy.GetTaggableItem().DoScannerPulse();
        // Two frames give the pulse time to raise the scanner sprites' alpha and enable the
        // scanner-only renderer.
        EngineLoop.Frames(2);
        Assert.True(m2.Find("ScannerSprite").GetComponent<tk2dSprite>().color.a > 0f);
        Assert.True(m2.Find("ScannerOnly").GetComponent<MeshRenderer>().enabled);
        // Tagging empties the ring to 0 and posts TAGGING_COMPLETE. The constructor cleared the
        // log, so the event comes from this tag.
        enemy.SetTagged();
        EngineLoop.Frame();
        Assert.Equal(0f, m2.Find("Ring").GetComponent<tk2dRadialSprite>().GetValue());
        Assert.Contains("TAGGING_COMPLETE", WingroveRoot.PostedEventNames);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 38, station panels: the engineer's panel, set up for the seated crewman, shows the
    // reactor at 100%; its boost button starts the reactor's boost (two extra units: 150%) and
    // then shows it recharging; self-destruct can't be held while the ship is landed.
    [Fact]
    public void EngineerPanelShowsReactorEfficiencyItsBoostButtonBoostsAndSelfDestructWaitsForFlight()
    {
        // Handles filled inside the LoadMission callback for use after loading.
        EngineerStationPanel panel = null;
        RechargeButton boost = null;
        Label efficiency = null;
        HoldDownProgressButton selfDestruct = null;
        LockableSkillRechargeButton overdrive = null;
        Scene s = LoadMission(sc =>
        {
            panel = Host.Add<EngineerStationPanel>("EngineerPanel");
            efficiency = Host.Add<Label>("Efficiency", panel.transform);
            // Self-destruct takes a 2-second hold, with a radial sprite showing its progress.
            selfDestruct = Button<HoldDownProgressButton>("SelfDestruct", panel.transform)
                .Set("m_radialSpriteForButtonPress", Host.Add<tk2dRadialSprite>("Hold", panel.transform)).Set("m_holdTime", 2f).Set("m_audioVoice", Host.Add<WingroveAudioVoice>("Voice", panel.transform));
            // Skill_Boost2 is not unlocked for everyone, and the crewman has no level set here, so
            // it stays locked.
            CrewSkillAbilityBool locked = Skill("Skill_Boost2", false);
            // The first boost is unlocked for everyone and, with 1 s running and 3 s recharge, it
            // finishes quickly. Overdrive is not unlocked for everyone, which is why its button
            // shows locked.
            panel.Set("m_boostButton", SkillButton("BoostButton", out boost)).Set("m_overdriveButton", overdrive = SkillButton("OverdriveButton", out _))
                .Set("m_boost", Skill("Skill_Boost", true, 1f, 3f)).Set("m_boost2", locked).Set("m_boost3", locked).Set("m_overdrive", Skill("Skill_Overdrive", false))
                .Set("m_selfDestructButton", selfDestruct).Set("m_reactorEfficiencyText", efficiency)
                .Set("m_reactorEfficiencyColor", Host.Add<ValueToTextColour>("EfficiencyColour", panel.transform).Set("m_textSetter", efficiency)
                    .Set("m_orderedSettings", new[] { new ValueToTextColour.TextColorSetting { m_threshold = 100f, m_color = Color.white } }));
        });
        // The crewman is seated and a frame run before SetUp, so the panel is set up for a crewman
        // already at the station.
        s.Engineer.SetImmediateInStation(s.Crewman);
        EngineLoop.Frame();
        panel.SetUp(s.Crewman, s.Engineer);
        EngineLoop.Frame();
        Assert.Equal("100%", efficiency.Text);
        Assert.Equal("Boost", boost.transform.Find("Text").GetComponent<Label>().Text);
        Assert.False(selfDestruct.IsInteractionEnabled());
        // The overdrive skill is not the crewman's: its button shows locked.
        Assert.True(overdrive.transform.Find("Locked").gameObject.activeSelf);
        Assert.False(overdrive.transform.Find("Unlocked").gameObject.activeSelf);

        // Releasing the button is the press that fires the reactor's boost skill.
        boost.PressUp();
        EngineLoop.Frame();
        SystemTimedSkill reactorBoost = s.Ship.GetShipReactor().GetBoostSkill();
        Assert.Equal(SystemTimedSkill.SkillState.Running, reactorBoost.GetCurrentState());
        // Boost adds two units to the reactor's four: 6 / 4 = 150%.
        Assert.Equal("150%", efficiency.Text);
        // Frame counts in this file assume 60 frames a second (60 * 7 for seven seconds), so the
        // 120-frame limit is two seconds, enough for the one-second boost to end.
        Assert.True(EngineLoop.RunUntil(() => reactorBoost.GetCurrentState() == SystemTimedSkill.SkillState.Recharging, 120));
        EngineLoop.Frame();
        Assert.Equal("100%", efficiency.Text);
        // Right after the boost ends, the 3-second recharge keeps the button disabled.
        Assert.False(boost.IsInteractionEnabled());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The fire grid of ShipHazardsTests over one room: three squares, no system on them.
    private static OnBoardFireManager FitFires(Scene s)
    {
        // Builds one room and a three-square grid inside it. The room's 2 × 2 × 1 collider holds
        // square centres at x = 0, 0.8 and 1.6.
        Transform t = s.Ship.transform;
        ShipRoomArea room = Host.Add<ShipRoomArea>("Room", t);
        room.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
        ShipRoomAtmosphere air = Host.Add<ShipRoomAtmosphere>("RoomAir", room.transform).Set("m_room", room);
        room.Set("m_atmosphere", air).Set("m_connections", new ShipRoomArea.ShipRoomConnection[0]).Set("m_externalDoors", new ShipExternalDoor[0]).Set("m_roomPosition", room.transform);
        // Environmental control drains oxygen by way of the ship's oxygen system.
        ShipEnvironmentalControlSystem environment = Host.Add<ShipEnvironmentalControlSystem>("Environment", t)
            .Set("m_shipSystems", s.Ship).Set("m_systemHealth", s.Ship.GetOxygenSystem()).Set("m_totalShipDrainOxygenSystemDestroyedTime", 4f);
        OnBoardCombatShipTacticalGrid.ShipGridSquare[] squares = Enumerable.Range(0, 3).Select(x => new OnBoardCombatShipTacticalGrid.ShipGridSquare
        {
            m_gridX = x, m_accessible = true, m_shipLocalCentrePosition = new Vector3(x * 0.8f, 0f, 0f), m_relatedRoom = room,
            m_damageableColliders = new List<DamageableCollider>(),
        }).ToArray();
        OnBoardCombatShipTacticalGrid grid = Host.Add<OnBoardCombatShipTacticalGrid>("Grid", t).Set("m_grid", squares);
        Host.Add<OnBoardTargetManager>("OnBoardTargets");
        // A fire piece that doesn't lower oxygen and waits 1000 s before spawning another fire, so
        // over the tips test's seventy-odd seconds one fire stays one (the test asserts a count of
        // 1).
        GameObject firePrefab = EngineLoop.BuildPrefab("FirePiece", go =>
        {
            OnBoardFirePiece piece = go.AddComponent<OnBoardFirePiece>();
            go.AddComponent<SphereCollider>();
            piece.Set("m_fireIncreaseAmount", 1f).Set("m_fireDecreaseOxygenSpeed", 0f).Set("m_timeToSpawnOtherFire", 1000f)
                .Set("m_fireInteractive", go.AddComponent<FireInteractive>().Set("m_firePiece", piece))
                .Set("m_effectController", go.AddComponent<FireEffectController>().Set("m_smoulderEffect", Host.Add<ParticleSystem>("Smoulder", go.transform))
                    .Set("m_bigFireEffect", Host.Add<ParticleSystem>("Big", go.transform)).Set("m_putOutEffect", Host.Add<ParticleSystem>("PutOut", go.transform))
                    .Set("m_audioVoice", go.AddComponent<WingroveAudioVoice>()));
        });
        OnBoardFireManager fires = Host.Add<OnBoardFireManager>("Fires", t).Set("m_onBoardGrid", grid).Set("m_environmentalControl", environment).Set("m_fireFX", firePrefab)
            .Set("m_audioVoice", Host.Add<WingroveAudioVoice>("FireVoice", t)).Set("m_balance", Host.Add<BalanceReactionInfluencer>("FireBalance", t));
        // The ship is given the fire manager, environment controls and room lookup last, once all
        // three exist.
        s.Ship.Set("m_fireManager", fires).Set("m_environmentControls", environment).Set("m_roomLookup", Host.Add<ShipRoomLookup>("Rooms", t).Set("m_allRooms", new[] { room }));
        return fires;
    }

    // Job 38, mission tips: a fire with nobody carrying an extinguisher puts its hint on the top
    // bar, cycling on and off; it is given up once shown 30 seconds this mission, and the time shown is
    // added to the campaign's total when the mission's tips go.
    [Fact]
    public void AFireNobodyIsFightingBringsItsTipToTheTopBarUntilItHasBeenShownThirtySeconds()
    {
        OnBoardFireManager fires = null;
        TopBarMissionTipsConstant tips = null;
        Scene s = LoadMission(sc =>
        {
            fires = FitFires(sc);
            Transform speed = new GameObject("SpeedControls").transform;
            // The speed controls get a SetActiveWrapper for each hierarchy field they hold, so
            // those references are set.
            GameSpeedControls controls = speed.gameObject.AddComponent<GameSpeedControls>()
                .Set("m_fastForwardButton", new UIInteractionFilterButtonHoldEvent[0]).Set("m_holdSlowButton", new UIInteractionFilterButtonHoldEvent[0]);
            foreach (string field in new[] { "m_ffReadyHierarchy", "m_ffActiveHierarchy", "m_ffDisabledHierarchy", "m_sdReadyHierarchy", "m_sdActiveHierarchy",
                "m_sdRechargingHierarchy", "m_ScreenEdgeFlashFastForwardActiveHierarchy", "m_ScreenEdgeFlashSlowTimeActiveHierarchy", "m_rootHierarchy" })
            {
                controls.Set(field, Host.Add<SetActiveWrapper>(field, speed));
            }
            // The HUD's speed buttons are not under test: the controls only answer the tips.
            controls.enabled = false;
            // The tips component under test; it watches the ship and queues hints on the top bar.
            tips = Host.Add<TopBarMissionTipsConstant>("MissionTips");
        });
        // The pilot and comms officer at their posts, so their tips keep quiet.
        ShipStations stations = s.Ship.GetShipStations();
        stations.GetPilotStation().SetImmediateInStation(s.Crewman);
        stations.GetCommsStation().SetImmediateInStation(s.Crewman);
        // Seven seconds with no fire and both posts manned: no tip is queued.
        EngineLoop.Frames(60 * 7);
        Assert.Null(s.TopBar.GetCurrentlyShownRequest());

        // The hint waits its 5 seconds, shows for 10, rests 10 and comes back, until it has
        // been shown 30 seconds in all: three showings.
        Assert.True(fires.SpawnFire(1, 0));
        // The hint's 5-second wait fits inside the 7-second limit.
        Assert.True(EngineLoop.RunUntil(() => s.TopBar.GetCurrentlyShownRequest() != null, 60 * 7));
        Assert.Equal("Put the fire out: pick up an extinguisher", s.TopBarText.Text);
        int shownFrames = 0, showings = 0;
        bool wasShown = false;
        // Seventy seconds cover three 10-second showings with 10-second rests between them (50 s)
        // and the time after. Rising edges of "shown" count as showings, and shown frames over 60
        // give seconds.
        for (int frame = 0; frame < 60 * 70; frame++)
        {
            bool shown = s.TopBar.GetCurrentlyShownRequest() != null;
            shownFrames += shown ? 1 : 0;
            showings += shown && !wasShown ? 1 : 0;
            wasShown = shown;
            EngineLoop.Frame();
        }
        Assert.Equal(3, showings);
        // A one-second tolerance on each side absorbs the frames at each show and hide.
        Assert.InRange(shownFrames / 60f, 29f, 31f);
        Assert.Equal(1, fires.GetFireCount());

        // Not queued again this mission, fire or no fire.
        EngineLoop.Frames(120);
        Assert.Null(s.TopBar.GetCurrentlyShownRequest());
        // Disabling the tips component is when the shown time goes into the campaign data. The
        // 29–32 s range allows for the showing time plus frame rounding.
        tips.enabled = false;
        Assert.InRange(SaveTypeAccess.Instance.GetCampaignData().GetData().GetTimeHintShownFor("topbarhint_fires_not_extinguished"), 29f, 32f);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
