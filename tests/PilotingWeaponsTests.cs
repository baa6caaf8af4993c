/*
 * Builds a mission scene in which the player ship can fly, then runs two tests: one takes off,
 * tags a jump gate, charges the hyperdrive and jumps, and the other checks what a landed or
 * unmanned ship refuses to do. The constructor first builds two areas linked to each other, each
 * with one gate pointing at the other. LoadMission then builds the ship and the scene objects
 * inside EngineLoop.LoadObjects, registers the campaign mode and, unless told not to, seats the
 * crewman. The Ship holder keeps the components the tests read back, so they need not search the
 * scene for them. Both tests end by asserting that the engine loop logged no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Piloting and jumps, and weapons: a mission scene (as ShipStationsTests builds it) whose ship
/// flies — motion controller, engines from the campaign save, soft collider, cameras — starting
/// landed at the mission's station, with a jump gate to a second area.
[Collection("engine")]
public class PilotingWeaponsTests
{
    /// <summary>
    /// The start area is where the mission's landable station lives and where the ship begins,
    /// landed.
    /// </summary>
    private readonly AreaData m_startArea;
    /// <summary>
    /// The jump target; the first test waits until the current area's data is this asset.
    /// </summary>
    private readonly AreaData m_nextArea;

    public PilotingWeaponsTests()
    {
        Host.Reset("Mission");
        // Emptying the audio log here means that later checks on posted event names, such as the
        // exact two HYPERSPACE events, see only what this test caused.
        WingroveRoot.ClearLog();
        // A fixed seed gives any random rolls during the mission the same results on every run.
        Random.InitState(13);
        m_startArea = ScriptableObject.CreateInstance<AreaData>().Named("Area_Start").Set("m_uiMapPosition", new Vector2(0f, 0f));
        m_nextArea = ScriptableObject.CreateInstance<AreaData>().Named("Area_Next").Set("m_uiMapPosition", new Vector2(0f, 1f));
        // Each area lists the other as its only path, so the link runs both ways.
        m_startArea.Set("m_paths", new[] { m_nextArea });
        m_nextArea.Set("m_paths", new[] { m_startArea });
        // The start area's gate sits 1000 units ahead on z and the next area's gate 1000 units
        // behind, each leading to the other area.
        AreaPrefab(m_startArea, m_nextArea, new Vector3(0f, 0f, 1000f));
        AreaPrefab(m_nextArea, m_startArea, new Vector3(0f, 0f, -1000f));
    }

    // An area with one jump gate 1000 out, leading to the other area.
    private static void AreaPrefab(AreaData area, AreaData to, Vector3 gateAt)
    {
        // Each call builds its own marker prefab for the gate's TaggableItem, with no toggleable
        // hierarchies and no progress sprites.
        GameObject marker = EngineLoop.BuildPrefab("TagMarker", go => go.AddComponent<TaggableUIMarker>()
            .Set("m_toggleableHierarchies", new GameObject[0]).Set("m_progressSprites", new tk2dRadialSprite[0]));
        area.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_" + area.name, go =>
        {
            // The gate's world position is the one the first test aims the main camera at and
            // measures the ship's distance from.
            HyperspaceWaypoint gate = Host.Add<HyperspaceWaypoint>("Gate", go.transform);
            gate.transform.position = gateAt;
            // Align is the parent of both ship locators: Enter sits at Align's origin and Exit 300
            // units along its local z, so turning Align turns both.
            Transform align = new GameObject("Align").transform;
            align.SetParent(gate.transform, false);
            Transform enter = new GameObject("Enter").transform;
            enter.SetParent(align, false);
            Transform exit = new GameObject("Exit").transform;
            exit.SetParent(align, false);
            exit.localPosition = new Vector3(0f, 0f, 300f);
            // The gate's enabled hierarchy is an empty child object.
            GameObject enabled = new GameObject("Enabled");
            enabled.transform.SetParent(gate.transform, false);
            // One locator is shared by the waypoint and its repairable object, so both report the
            // same object.
            MissionObjectLocator locator = gate.gameObject.AddComponent<MissionObjectLocator>();
            // The gate has no animators and no repair module slots, and its taggable item is
            // taggable from the start and counts for navigation; the first test relies on that
            // when it tags the gate and then reads it back as the navigation's tagged option.
            gate.Set("m_targetArea", to).Set("m_enabledHierarchy", enabled).Set("m_directionAlignment", align)
                .Set("m_shipLocatorEnterHyperspace", enter).Set("m_shipLocatorExitHyperspace", exit).Set("m_objectLocator", locator)
                .Set("m_animators", new Animator[0])
                .Set("m_repairable", gate.gameObject.AddComponent<ExternalRepairableObject>().Set("m_moduleSlots", new List<ExternalRepairableObjectModuleSlot>()).Set("m_objectLocator", locator))
                .Set("m_taggableItem", gate.gameObject.AddComponent<TaggableItem>().Set("m_taggableUIItemPrefab", marker).Set("m_initiallyTaggable", true).Set("m_isNavigationTaggable", true));
            // This gate is the area's only waypoint, which the first test finds again with
            // FindWaypoint for the other area.
            go.AddComponent<AreaInformation>().Set("m_area", area).Set("m_waypoints", new List<HyperspaceWaypoint> { gate })
                .Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")));
        }));
    }

    /// <summary>
    /// Holds the components the tests act on. Every field is filled inside LoadMission's load
    /// callback, so none is set until LoadMission returns.
    /// </summary>
    private class Ship
    {
        /// <summary>
        /// The ship's root object; the tests read its position and find the motion instruction
        /// runner under it by name.
        /// </summary>
        public ShipSystems Systems;
        public PlayerShipMotionControl Motion;
        public ShipNavigationSystem Navigation;
        public PilotStation Pilot;
        public ReactorDrivenSystem Hyperdrive;
        /// <summary>
        /// The one crewman, seated at the pilot station by LoadMission or, in the second test, by
        /// the test itself.
        /// </summary>
        public CharacterAvatar Crewman;
    }

    /// <summary>
    /// Each radiation source is built with its damage flag off and with its own sphere collider and
    /// particle system.
    /// </summary>
    private static RadiationSource RadiationSource(string name, Transform parent)
    {
        RadiationSource source = Host.Add<RadiationSource>(name, parent);
        return source.Set("m_sphereCollider", source.gameObject.AddComponent<SphereCollider>())
            .Set("m_particleSystem", source.gameObject.AddComponent<ParticleSystem>()).Set("m_damageEnabled", false);
    }

    /// <summary>
    /// Every station gets its type and an empty set of skill effects; callers chain any further
    /// fields onto the returned component.
    /// </summary>
    private static T Station<T>(string name, Transform parent, ShipStations.StationType type) where T : Station
    {
        return Host.Add<T>(name, parent).Set("m_stationType", type).Set("m_skillEffects", new SkillEffectEnabler[0]);
    }

    // A tracking rig playing one clip of the given length.
    private static PlayerShipTrackingAnimation TrackingRig(string name, Transform parent, float seconds)
    {
        // The rig gets a child tracking node; the clip moves the rig's own transform on local z
        // from 0 to 1 over the given seconds.
        PlayerShipTrackingAnimation rig = Host.Add<PlayerShipTrackingAnimation>(name, parent);
        Transform node = new GameObject(name + "Node").transform;
        node.SetParent(rig.transform, false);
        AnimationClip clip = new AnimationClip().Named(name + "Clip");
        clip.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 0f, seconds, 1f));
        // The same clip fills both slots, so whichever one the rig plays lasts the given time. For
        // the take-off rig that is 3 seconds, which is why the first test still finds no take-off
        // 30 frames after starting it.
        return rig.Set("m_animationClips", new[] { clip, clip }).Set("m_animation", rig.gameObject.AddComponent<Animation>())
            .Set("m_shipTrackingNode", node).Set("m_nodeToMoveToShipPosition", rig.transform).Set("m_landingCamera", new GameObject(name + "Camera"));
    }

    /// <summary>
    /// Each call makes a new trigger asset carrying only a name, so two calls with the same name
    /// give two separate objects.
    /// </summary>
    private static MusicSelectionRuleTriggerName Trigger(string name)
    {
        return ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(name);
    }

    // The systems the boot scene left behind, as in ShipStationsTests.
    private static void LoadSystems()
    {
        // The shared system objects get the catalogues, the flash catalogue and rumble added to
        // the same root.
        GameObject systems = MissionSetup.MissionSystems(withSystemData: true);
        systems.AddComponent<ShipUpgradeEquippableCatalogue>();
        systems.AddComponent<CrewRoleCatalogue>();
        MissionSetup.AddFlashCatalogue(systems);
        // Each of the three rumble mixers is its own child of the systems root.
        systems.AddComponent<ControllerRumble>().Set("m_rumbleMixerHit", Host.Add<Rumbler>("RumbleHit", systems.transform))
            .Set("m_rumbleMixerShock", Host.Add<Rumbler>("RumbleShock", systems.transform)).Set("m_rumbleMixerShockLong", Host.Add<Rumbler>("RumbleShockLong", systems.transform));
        systems.AddComponent<RumbleMixer>();
        // Marked to survive scene loads, so the systems stay in place when the mission objects are
        // loaded after them.
        Object.DontDestroyOnLoad(systems);
    }

    // The mission scene with a flying ship: reactor of 4 units feeding engines, shields, hyperdrive
    // and weapons (2 each), two engines of speed 30 from the save, the pilot station, and the
    // mission's start station in the first area. The crewman is seated at the pilot station.
    private Ship LoadMission(bool seatPilot = true)
    {
        Ship ship = new Ship();
        // Everything below is built as part of one load; the crewman can only be seated once this
        // callback has run.
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();
            // The reactor upgrade has 4 power units and 300 health. The four systems below are
            // each sized 2, so they ask for 8 units in all, and only the hyperdrive is built with
            // canSteal; the first test expects it to hold 2 functional units once it has charged.
            ShipUpgradeEquippableCatalogueItem reactor = MissionSetup.Upgrade("Reactor_Mk1", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Reactor, "m_reactorPowerUnits", 4, "m_health", 300);
            ShipUpgradeEquippableCatalogueItem engine = MissionSetup.Upgrade("Engine_Mk1", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Engine);
            reactor.AddToCatalogue();
            engine.AddToCatalogue();
            // The campaign save is created new before the upgrades are set on its data, and the
            // first test later reads the jump count from this same save.
            SaveTypeAccess.Instance.GetCampaignData().New();
            SaveTypeAccess.Instance.GetSystemData().New();
            ShipUpgradeData upgrades = SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData();
            // These slot names match the ones passed to MissionSetup.Slot further down for the
            // reactor and both engine nacelles.
            upgrades.SetUpgrade("Reactor", reactor);
            upgrades.SetUpgrade("EngineLeft", engine);
            upgrades.SetUpgrade("EngineRight", engine);

            // The area manager gets a parent for spawned areas and an arrival display with its
            // text and its main and warning hierarchies.
            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform)
                .Set("m_areaArriveInfoDisplay", Host.Add<AreaArriveInfoDisplay>("ArriveInfo").Set("m_mainText", Host.Add<tk2dTextMesh>("ArriveText"))
                    .Set("m_mainHierarchy", new GameObject("ArriveMain")).Set("m_warningHierarchy", new GameObject("ArriveWarning")));
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            // The target manager's four fighter-count music triggers are built as separate named
            // assets.
            Host.Add<TargetManager>("Targets").Set("m_fightersPresentLow", Trigger("FightersLow")).Set("m_fightersPresentMid", Trigger("FightersMid"))
                .Set("m_fightersPresentHigh", Trigger("FightersHigh")).Set("m_fightersPresentWeird", Trigger("FightersWeird"));
            Host.Add<ShipMotionBatch>("ShipMotion");
            Host.Add<AchievementSystem>("Achievements");
            // The hyperjump rig plays a 2 second clip and has no parent.
            Host.Add<PlayerShipAnims>("PlayerShipAnims").Set("m_hyperjumpAnimRig", TrackingRig("HyperjumpRig", null, 2f));
            // The clip names given to SkyboxAnims below are the names added here, Enter and Exit.
            Animation skybox = Host.Add<Animation>("Skybox");
            skybox.AddClip(new AnimationClip().Named("Enter"), "Enter");
            skybox.AddClip(new AnimationClip().Named("Exit"), "Exit");
            Host.Add<SkyboxAnims>("SkyboxAnims").Set("m_animation", skybox).Set("m_enterHyperspaceClipName", "Enter").Set("m_exitHyperspaceClipName", "Exit");
            // The hyperspace effect's object and renderer are the same object, and it uses a
            // Standard material.
            MeshRenderer fx = Host.Add<MeshRenderer>("HyperspaceFXObject");
            fx.sharedMaterial = new Material(Shader.Find("Standard"));
            Host.Add<TMPHyperSpaceFX>("HyperspaceFX").Set("m_gameObject", fx.gameObject).Set("m_renderer", fx);

            // The ship has no walk colliders and no equipment racks. It is stored on the Ship
            // holder at the moment it is created, so that field is set even if a later step fails.
            ShipSystems systems = ship.Systems = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            Transform t = systems.transform;

            ReactorDrivenSystem engines = MissionSetup.PowerSystem("Engines", 2, t);
            ReactorDrivenSystem shields = MissionSetup.PowerSystem("Shields", 2, t);
            ship.Hyperdrive = MissionSetup.PowerSystem("Hyperdrive", 2, t, canSteal: true);
            ReactorDrivenSystem weapons = MissionSetup.PowerSystem("Weapons", 2, t);
            // The reactor's health uses a standard damageable core, the Reactor slot, flash and
            // balance parts, an explode component and two music triggers.
            ShipSystemHealthReactor reactorHealth = Host.Add<ShipSystemHealthReactor>("ReactorHealth", t)
                .Set("m_damageable", Host.Add<DamageableStandard>("ReactorCore", t)).Set("m_upgradeReference", MissionSetup.Slot("Reactor", t))
                .Set("m_audioVoice", MissionSetup.Voice(t)).Set("m_damageFlash", Host.Add<DamageFlash>("ReactorFlash", t).Set("m_flashManager", Host.Add<FlashManager>("ReactorFlashes", t).Set("m_renderers", new Renderer[0])))
                .Set("m_balanceInfluencer", Host.Add<BalanceReactionInfluencer>("ReactorBalance", t)).Set("m_iconColours", new SystemHealthEmissiveIcon[0])
                .Set("m_reactorExplode", Host.Add<PlayerShipReactorExplode>("ReactorExplode", t))
                .Set("m_subcriticalTrigger", Trigger("ReactorSubcritical")).Set("m_criticalTrigger", Trigger("ReactorCritical"));
            // The reactor's list of systems holds all four, and its engine power is the same
            // Engines system that the motion control uses below as its movement setting.
            ShipReactor shipReactor = Host.Add<ShipReactor>("Reactor", t).Set("m_shipReactorHealth", reactorHealth)
                .Set("m_reactorRadiationSource", RadiationSource("ReactorRadiation", t)).Set("m_systemReference", MissionSetup.Slot("Reactor", t))
                .Set("m_allSystems", new[] { engines, shields, ship.Hyperdrive, weapons }).Set("m_systemHealthOptional", new ShipSystemHealth[0])
                .Set("m_emp", Host.Add<EMPController>("EMP", t)).Set("m_enginePower", engines);

            // Flight: the motion controller on the ship itself, two engines, a soft collider, cameras.
            GenericShipMotionController controller = systems.gameObject.AddComponent<GenericShipMotionController>().Set("m_maxSpeed", 30f).Set("m_acceleration", 20f)
                .Set("m_rotateAcceleration", 5f).Set("m_maxRotateVel", 2f).Set("m_slowdown", 1f).Set("m_rotateSlowdown", 1f).Set("m_returnToUpSpeed", 1f);
            // Motion control sits on the ship's own object next to the motion controller, and it
            // is wired up further down once the pilot, navigation and engines exist.
            PlayerShipMotionControl motion = ship.Motion = systems.gameObject.AddComponent<PlayerShipMotionControl>();
            // Navigation and motion each get their own instruction runner set to manual.
            ShipNavigationSystem navigation = ship.Navigation = Host.Add<ShipNavigationSystem>("Navigation", t).Set("m_shipSystems", systems)
                .Set("m_instructionRunner", Host.Add<InstructionRunner>("NavigationInstructions", t).Set("m_runStyle", InstructionRunner.RunStyle.Manual));
            // The pilot seat is the Captain station type, with no evasive skill effects.
            ship.Pilot = Station<PilotStation>("Pilot", t, ShipStations.StationType.Captain)
                .Set("m_motionController", motion).Set("m_navigationSystem", navigation).Set("m_skillEffectsEvasive", new SkillEffectEnabler[0]);
            // The soft collider moves the ship's root transform.
            SoftCollider soft = Host.Add<SoftCollider>("SoftCollider", t);
            soft.Set("m_sphereCollider", soft.gameObject.AddComponent<SphereCollider>()).Set("m_transformToMove", t);
            // The same two slot references serve both as the motion's engine upgrades and as the
            // nacelles' system references.
            ShipUpgradeSystemReference left = MissionSetup.Slot("EngineLeft", t), right = MissionSetup.Slot("EngineRight", t);
            // Both the orbit satisfaction curve and the hyperjump rumble ramp are linear from 0 to
            // 1. Movement draws on the Engines system, and the hyperspace system is the hyperdrive
            // whose power units the first test checks.
            motion.Set("m_pilotStation", ship.Pilot).Set("m_navigationSystem", navigation).Set("m_controller", controller)
                .Set("m_orbitSatisfactionCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("m_softCollider", soft).Set("m_shipSystems", systems)
                .Set("m_shipMotionInstructionRunner", Host.Add<InstructionRunner>("MotionInstructions", t).Set("m_runStyle", InstructionRunner.RunStyle.Manual)).Set("m_shipMovementReactorSetting", engines)
                .Set("m_hyperspaceReactorSystem", ship.Hyperdrive).Set("m_engineUpgrades", new[] { left, right })
                .Set("m_engines", new[] { Nacelle("NacelleLeft", t, left, controller), Nacelle("NacelleRight", t, right, controller) })
                .Set("m_hyperjumpRumbleRamp", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("m_evasionSkill", ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Named("Evasion").Set("m_identifier", "Evasion"));
            // Each camera field name below also names its own ShipCamera child, created under the
            // camera controller.
            ShipCameraController cameras = Host.Add<ShipCameraController>("Cameras", t);
            foreach (string camera in new[] { "m_interiorCameraCloseUp", "m_interiorCamera", "m_exteriorCameraLanded", "m_exteriorCameraOrbit01", "m_exteriorCameraOrbit02",
                "m_exteriorCameraOrbit03", "m_exteriorCameraOrbit04", "m_targetingModeCamera", "m_hyperJumpCamera" })
            {
                cameras.Set(camera, Host.Add<ShipCamera>(camera, cameras.transform));
            }
            // The landing gear controller drives an Animator through a setter and switches between
            // real and fake leg objects.
            LandingGearAnimationController gear = Host.Add<LandingGearAnimationController>("LandingGear", t)
                .Set("m_landingGearAnimation", Host.Add<LandingGearAnimationSetter>("LandingGearSetter", t).Set("m_landingGearAnimation", Host.Add<Animator>("LandingGearAnimator", t)))
                .Set("m_realLandingLegs", new GameObject("RealLegs")).Set("m_fakeLandingLegs", new GameObject("FakeLegs"));

            // The comms and engineer stations need nothing past their type; the defence station is
            // tied to the motion, the reactor and the ship, and has no shields.
            CommsStation comms = Station<CommsStation>("Comms", t, ShipStations.StationType.Comms);
            EngineerStation engineer = Station<EngineerStation>("Engineer", t, ShipStations.StationType.Engineering);
            DefenseStation defence = Station<DefenseStation>("Defence", t, ShipStations.StationType.Security).Set("m_shipMotionControl", motion)
                .Set("m_reactor", shipReactor).Set("m_shipSystems", systems).Set("m_shields", new ShipShieldDamageable[0]);
            // No station is filled at the start; the crewman is placed later through the pilot
            // station.
            ShipStations stations = Host.Add<ShipStations>("Stations", t).Set("m_startingStations", new Station[0])
                .Set("m_pilotStation", ship.Pilot).Set("m_commsStation", comms).Set("m_engineerStation", engineer).Set("m_defenceStation", defence).Set("m_passengerSeatHierarchy", new GameObject("PassengerSeats"));
            // The last wiring on the ship itself, tying the navigation, motion, reactor, stations,
            // cameras and gear objects built above to it.
            systems.Set("m_shipNavigation", navigation).Set("m_playerShipMotion", motion).Set("m_reactor", shipReactor).Set("m_stations", stations)
                .Set("m_cameraController", cameras).Set("m_landingGearAnimationController", gear).Set("m_audioVoice", MissionSetup.Voice(t))
                .Set("m_audioRefresh", Host.Add<SetParameterDegradeOverTime>("AudioRefresh", t).Set("m_parameterName", "ENGINE_REFRESH")).Set("m_softCollider", soft)
                .Set("m_allShields", new ShipShieldDamageable[0]);

            // The ship spawner points at the ship built above rather than at a prefab.
            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", systems)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new UIInteractionFilterButtonPressForUISelectable[0]);
            // The first test places this main camera itself before it enters tagging mode; the UI
            // camera is orthographic and carries a tk2dCamera.
            Camera mainCamera = Host.Add<Camera>("MainCamera");
            Camera uiCamera = Host.Add<Camera>("UICamera");
            uiCamera.orthographic = true;
            uiCamera.gameObject.AddComponent<tk2dCamera>();
            // The context control owns tagging mode, and the tag manager's screen tag radius is
            // 100. The first test toggles tagging through it and reaches the main camera through
            // it.
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew)
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
                .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
                .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
                .Set("m_taggingModeEnable", new GameObject("TaggingEnable")).Set("m_tagManager", Host.Add<TagManager>("TagManager").Set("m_uiScreenSizeTagRadius", 100f))
                .Set("m_tagMarkerHierarchy", new GameObject("TagMarkers").transform).Set("m_blockGameControls", new GameObject("BlockControls"))
                .Set("m_mainCamera", mainCamera).Set("m_main2DUICamera", uiCamera)
                .Set("m_uiHideHierarchy", new GameObject("HideableUI"));
            Host.Add<TopBarInfoQueue>("TopBar");
            Host.Add<SpeechPrioritiser>("Speech");
            // Crew chatter is added but switched off.
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech").enabled = false;
            // Each area-mood and journey music rule gets a trigger named after its field.
            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            foreach (string trigger in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_areaIsHuman", "m_onReturnJourneyGood", "m_goingBadly" })
            {
                rules.Set(trigger, Trigger(trigger));
            }

            // The mission: its start station (landing pad with take-off rig and standard orbit) in the first area.
            GameObject missionPrefab = EngineLoop.BuildPrefab("Mission_Test", go =>
            {
                // Both area hierarchies start inactive; the MissionPrefab below says which one
                // belongs to which area.
                GameObject area = new GameObject("Area_Start");
                area.transform.SetParent(go.transform, false);
                area.SetActive(false);
                GameObject next = new GameObject("Area_Next");
                next.transform.SetParent(go.transform, false);
                next.SetActive(false);
                // The mission-start station, with a standard orbit and a take-off object whose rig
                // plays for 3 seconds; the first test asserts that the ship begins landed here.
                LandableStation athena = Host.Add<LandableStation>("Athena", area.transform);
                athena.Set("m_isMissionStart", true)
                    .Set("m_getStandardOrbitNavigation", Host.Add<NonTaggableOrbitNavigation>("AthenaOrbit", athena.transform))
                    .Set("m_takeOffNavigation", Host.Add<TakeoffNavigationObject>("AthenaTakeOff", athena.transform).Set("m_takeOffAnimRig", TrackingRig("TakeOffRig", athena.transform, 3f)));
                go.AddComponent<MissionPrefab>().Set("m_allAreas", new List<MissionPrefab.MissionPrefabArea>
                {
                    new MissionPrefab.MissionPrefabArea { m_areaToggleHierarchy = area, m_forArea = m_startArea },
                    new MissionPrefab.MissionPrefabArea { m_areaToggleHierarchy = next, m_forArea = m_nextArea }
                });
            });
            // Both areas are valid for the mission, and the start area matches the one the station
            // lives in.
            MissionData mission = ScriptableObject.CreateInstance<MissionData>().Set("m_startArea", m_startArea).Set("m_missionObjectsPrefab", missionPrefab)
                .Set("m_validAreas", new List<MissionData.MissionArea> { new MissionData.MissionArea { m_area = m_startArea }, new MissionData.MissionArea { m_area = m_nextArea } });
            // The mission data is set as the current mission.
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            Host.Add<MissionManager>("MissionManager");

            // The crewman's animation drives an Animator on the crewman's own object.
            ship.Crewman = Host.Add<CharacterAvatar>("Crewman");
            ship.Crewman.Set("m_characterAnimation", ship.Crewman.gameObject.AddComponent<CharacterAnimation>().Set("m_animator", ship.Crewman.gameObject.AddComponent<Animator>()));
        });
        // The campaign mode is registered only after the load has finished.
        MissionSetup.RegisterCampaignMode();
        // The second test passes false so that it can watch the empty seat first.
        if (seatPilot)
        {
            ship.Pilot.SetImmediateInStation(ship.Crewman);
        }
        return ship;
    }

    /// <summary>
    /// Each nacelle has 100 maximum health, its own radiation source, and repaired and damaged
    /// objects, and both share the one motion controller.
    /// </summary>
    private static ShipEngineNacelle Nacelle(string name, Transform parent, ShipUpgradeSystemReference slot, GenericShipMotionController controller)
    {
        return Host.Add<ShipEngineNacelle>(name, parent).Set("m_repairedHierarchy", new GameObject(name + "Repaired")).Set("m_damagedHierarchy", new GameObject(name + "Damaged"))
            .Set("m_systemHealth", Host.Add<ShipSystemHealth>(name + "Health", parent).Set("m_maxHealth", 100f).Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]))
            .Set("m_systemReference", slot).Set("m_motionController", controller).Set("m_radiationSource", RadiationSource(name + "Radiation", parent));
    }

    [Fact]
    public void PilotTakesOffTagsTheGateChargesTheHyperdriveAndJumpsToTheNextArea()
    {
        // The pilot is seated, so flight commands can be given from the first frame.
        Ship ship = LoadMission();
        EngineLoop.Frame();
        Assert.Empty(EngineLoop.Exceptions);
        // After one frame the ship is still landed, and navigation reports the station it is
        // landed at.
        Assert.Equal(PlayerShipMotionControl.CurrentShipState.Landed, ship.Motion.GetCurrentState());
        Assert.NotNull(ship.Navigation.GetLandedAt());

        // Take-off, as the panel's button calls it: the rig plays its 3 seconds, then normal flight.
        ship.Motion.StartTakeOff();
        // 30 frames into the 3 second take-off clip, the ship has not yet taken off.
        EngineLoop.Frames(30);
        Assert.False(ship.Navigation.HasEverTakenOff());
        // The test allows up to 400 frames for normal flight to begin; after that, navigation no
        // longer reports a landing station.
        Assert.True(EngineLoop.RunUntil(() => ship.Motion.GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight, 400));
        Assert.True(ship.Navigation.HasEverTakenOff());
        Assert.Null(ship.Navigation.GetLandedAt());
        Assert.Contains("PLAYERSHIP_ENGINE_START", WingroveRoot.PostedEventNames);
        Assert.Empty(EngineLoop.Exceptions);

        // Tagging mode (what Space toggles), the gate straight ahead of the camera: its marker sits
        // at the screen's centre and fills in 0.4 seconds; the pilot then orbits it.
        HyperspaceWaypoint gate = AreaManager.Instance.GetCurrentAreaInformation().FindWaypoint(m_nextArea);
        // Putting the main camera at the ship's position and facing the gate places the gate's
        // marker at the centre of the screen, where tagging picks it up.
        ContextControl.Instance.GetMainCamera().transform.SetPositionAndRotation(ship.Systems.transform.position, Quaternion.LookRotation(gate.transform.position - ship.Systems.transform.position));
        // The first toggle turns tagging on; the second, once the tag has filled, turns it off
        // again.
        ContextControl.Instance.ToggleTaggingMode();
        Assert.True(EngineLoop.RunUntil(() => gate.GetTaggableItem().IsTagComplete(), 60));
        ContextControl.Instance.ToggleTaggingMode();
        Assert.Same(gate, ship.Navigation.GetCurrentlyTaggedNavigationOption());
        Assert.Equal(PilotStation.PilotingMode.Waypoint, ship.Pilot.GetPilotingMode());
        // The pilot flies to orbit the gate until a charge may start, within 120 seconds' worth of
        // frames, and the test then expects the ship to be between 150 and 350 units from the
        // gate.
        Assert.True(EngineLoop.RunUntil(() => ship.Motion.CanStartHyperspaceCharge(), 60 * 120));
        Assert.InRange(Vector3.Distance(ship.Systems.transform.position, gate.transform.position), 150f, 350f);

        // The panel's charge button: the hyperdrive takes its full power and charges in about 3
        // seconds with no enemy about.
        ship.Motion.AddInstruction(new PlayerShipMotionInstructionChargeHyperSpace(ship.Systems, gate), true);
        // The charge instruction was added with its second argument true; the charged state must
        // arrive within 3600 frames.
        Assert.True(EngineLoop.RunUntil(() => ship.Motion.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged, 60 * 60));
        // 2 units is the full size the hyperdrive was built with.
        Assert.Equal(2, ship.Hyperdrive.GetCurrentFunctionalPowerUnits());
        Assert.Contains("HYPERJUMP_CHARGE_COMPLETE", WingroveRoot.PostedEventNames);

        // Engage: the ship jumps, arrives at the next area's gate back, and the count of jumps rises.
        ship.Motion.InitiateHyperSpace();
        // The jump first changes the current area to the next one and then, separately, returns
        // the hyperspace state to Off.
        Assert.True(EngineLoop.RunUntil(() => AreaManager.Instance.GetCurrentAreaInformation().GetAreaData() == m_nextArea, 60 * 10));
        Assert.True(EngineLoop.RunUntil(() => ship.Motion.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Off, 60 * 10));
        // Because the log was cleared in the constructor, exactly these two hyperspace events in
        // this order are the whole set.
        Assert.Equal(new[] { "HYPERSPACE_START", "HYPERSPACE_ARRIVE" }, WingroveRoot.PostedEventNames.Where(e => e.StartsWith("HYPERSPACE")).ToArray());
        // The stats are read from the campaign save created in LoadMission, where one finished
        // jump makes the count 1.
        Assert.Equal(1, SaveTypeAccess.Instance.GetCampaignData().GetData().GetStats().GetJumpsCompleted().Get());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LandedTheShipWillNotChargeOrEvadeAndAnEmptySeatLeavesItIdle()
    {
        // With no seated crewman, the pilot station has no one to report a mode for.
        Ship ship = LoadMission(seatPilot: false);
        EngineLoop.Frames(5);

        // No pilot: the motion runner holds the ship with its idle instruction and the seat reports no mode.
        Assert.Equal(PilotStation.PilotingMode.None, ship.Pilot.GetPilotingMode());
        // The motion runner is found by the child name MotionInstructions given to it in
        // LoadMission.
        Assert.IsType<PlayerShipMotionInstructionDoIdle>(ship.Systems.transform.Find("MotionInstructions").GetComponent<InstructionRunner>().GetCurrentInstruction());

        // Seated but landed: evasive manoeuvres are refused, and with no gate tagged no charge can start.
        ship.Pilot.SetImmediateInStation(ship.Crewman);
        // Five frames after seating, the pilot reports standard mode while still landed.
        EngineLoop.Frames(5);
        Assert.Equal(PilotStation.PilotingMode.Standard, ship.Pilot.GetPilotingMode());
        // The evasive skill is asked to start, with arguments 10, 30 and null, while the ship is
        // landed; it stays Idle and the ship stays landed.
        ship.Pilot.GetEvasiveRecharge().StartSkill(10f, 30f, null);
        Assert.Equal(SystemTimedSkill.SkillState.Idle, ship.Pilot.GetEvasiveRecharge().GetCurrentState());
        Assert.Equal(PlayerShipMotionControl.CurrentShipState.Landed, ship.Motion.GetCurrentState());
        // Both out values are false: the ship is not orbiting any gate, since none is tagged, and
        // the power condition is not met either.
        Assert.False(ship.Motion.CanStartHyperspaceCharge(out bool orbiting, out bool power));
        Assert.False(orbiting);
        Assert.False(power);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
