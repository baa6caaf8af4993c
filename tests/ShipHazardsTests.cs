/*
 * Drives live ship systems through the engine's frame loop: hits and repair of a ship system,
 * systems forced unreliable, fire spreading and starving, airlock decompression, and the tractor
 * beam pulling a crate into the cargo bay. LoadMission builds the whole mission scene inside
 * EngineLoop.LoadObjects. Components that must only exist go under an inactive SystemsAtRest
 * child, and the oxygen system, its room, fire grid and tractor beam go under an active
 * SystemsLive child. FitRoomAndFires always runs, and an optional callback then adds or adjusts
 * parts such as the tractor beam. Tests then hit colliders, trigger events and step frames,
 * reading results from components, saved stats, achievement stats and posted audio event names.
 */
using System.Collections.Generic;
using System.Linq;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Jobs 22–26: damage and repair, fire, atmosphere and hazards, tractor beam, comms and scanning,
/// on a ship whose systems are live (unlike MissionFlowTests, whose ship systems sit at rest).
[Collection("engine")]
public class ShipHazardsTests
{
    private readonly AreaData m_startArea;

    /// <summary>
    /// xUnit builds a new instance per test, so the host scene and the audio log start fresh each
    /// time; unlike the enemy tests, Random is not seeded here.
    /// </summary>
    public ShipHazardsTests()
    {
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
    }

    // What the tests look at once the mission scene has loaded.
    private class Ship
    {
        /// <summary>
        /// Systems is the ShipSystems root; Live is its active child holding every component under
        /// test.
        /// </summary>
        public ShipSystems Systems;
        public GameObject Live;
        /// <summary>
        /// The oxygen system's health, the collider hits are passed to, and the repair point that
        /// offers repair once it breaks or turns unreliable.
        /// </summary>
        public ShipSystemHealth System;
        public DamageableStandard SystemCollider;
        public RepairableInteractiveItem SystemRepair;
        /// <summary>
        /// Fires, Room, Airlock and Beam are filled by FitRoomAndFires and FitTractorBeam; Beam
        /// stays null unless FitTractorBeam is passed to LoadMission.
        /// </summary>
        public OnBoardFireManager Fires;
        public ShipRoomArea Room;
        public ShipExternalDoor Airlock;
        public TractorBeam Beam;
    }

    // The systems the boot scene left behind, and the singletons ship systems report to (flashes,
    // rumble, achievements, speech triggers, feature blocks).
    private static void LoadSystems()
    {
        // The systems object gets system data but no music mixer.
        GameObject systems = MissionSetup.MissionSystems(withSystemData: true, musicMixer: false);
        systems.AddComponent<AchievementSystem>();
        systems.AddComponent<RumbleMixer>();
        systems.AddComponent<ControllerRumble>().Set("m_rumbleMixerHit", Host.Add<Rumbler>("RumbleHit", systems.transform));
        MissionSetup.AddFlashCatalogue(systems, oneEach: true);
        // DontDestroyOnLoad keeps these systems alive across scene loads, like the boot scene's.
        Object.DontDestroyOnLoad(systems);
    }

    // A ship system as the ship prefab holds one: its health, the collider that takes hits for it,
    // its flash and audio voice, and the repair point whose overlay shows on the UI.
    private static ShipSystemHealth ShipSystem(string name, Transform parent, PlayerShipMotionControl motion, out DamageableStandard collider, out RepairableInteractiveItem repair)
    {
        // Health and its DamageableStandard share one GameObject; the repair point is a sibling
        // under the same parent.
        ShipSystemHealth health = Host.Add<ShipSystemHealth>(name, parent);
        collider = health.gameObject.AddComponent<DamageableStandard>();
        // The overlay prefab carries the enabled, normal and repairing hierarchies and a radial
        // progress bar, which the repair point is given to show.
        GameObject overlay = EngineLoop.BuildPrefab("RepairOverlay", go =>
        {
            go.AddComponent<ShipSystemOverlayWithProgress>().Set("m_enabledHierarchy", Host.Add<SetActiveWrapper>("Enabled", go.transform))
                .Set("m_normalHierarchy", Host.Add<SetActiveWrapper>("Normal", go.transform)).Set("m_isBeingRepairedHierarchy", Host.Add<SetActiveWrapper>("Repairing", go.transform))
                .Set("m_progressBar", Host.Add<tk2dRadialSprite>("Progress", go.transform));
            go.AddComponent<TrackUIElementToWorldObject>();
        });
        // A repair takes 5 s at the standard rate.
        repair = Host.Add<RepairableInteractiveItem>(name + "Repair", parent).Set("m_healthSystem", health).Set("m_repairTimeSecondsStandard", 5f)
            .Set("m_repairOverlayPrefab", overlay);
        // The destroy event name is built from the system name, so "Oxygen" posts
        // OXYGEN_DESTROYED, the name the tests count; max health is 100.
        health.Set("m_maxHealth", 100f).Set("m_damageable", collider)
            .Set("m_damageFlash", health.gameObject.AddComponent<DamageFlash>().Set("m_flashManager", health.gameObject.AddComponent<FlashManager>()))
            .Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]).Set("m_destroyAudioEvent", name.ToUpper() + "_DESTROYED")
            .Set("m_voice", health.gameObject.AddComponent<WingroveAudioVoice>()).Set("m_motionControl", motion)
            .Set("m_unreliableAnimation", health.gameObject.AddComponent<Animation>()).Set("m_unreliableAnimationClips", new[] { new AnimationClip().Named("Unreliable") });
        return health;
    }

    // One room of 2 x 2 x 1 with an airlock to space, the oxygen system keeping its air, and a
    // 3 x 1 fire grid over it whose middle square holds the oxygen system's collider.
    private static void FitRoomAndFires(Ship s)
    {
        Transform live = s.Live.transform;
        s.Room = Host.Add<ShipRoomArea>("Room", live);
        // The room's extent comes from a 2 x 2 x 1 box collider on the room object.
        s.Room.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
        ShipRoomAtmosphere air = Host.Add<ShipRoomAtmosphere>("RoomAir", s.Room.transform).Set("m_room", s.Room);
        s.Airlock = Host.Add<ShipExternalDoor>("Airlock", s.Room.transform).Set("m_room", s.Room)
            .Set("m_openAnimation", new AnimationClip().Named("Open")).Set("m_closeAnimation", new AnimationClip().Named("Close"))
            .Set("m_dragEffectEnable", new GameObject("Drag")).Set("m_breachPoint", new GameObject("BreachPoint").transform);
        // A total drain time of 3 s for the airlock; the decompression test allows 5 s for the
        // room's volume to reach zero.
        s.Airlock.Set("m_animation", s.Airlock.gameObject.AddComponent<Animation>()).Set("m_audioVoice", s.Airlock.gameObject.AddComponent<WingroveAudioVoice>())
            .Set("m_physicsBlocker", s.Airlock.gameObject.AddComponent<BoxCollider>()).Set("m_totalShipDrainTime", 3f);
        // The room has no connections to other rooms, so the airlock is its only way to lose air.
        s.Room.Set("m_atmosphere", air).Set("m_connections", new ShipRoomArea.ShipRoomConnection[0]).Set("m_externalDoors", new[] { s.Airlock })
            .Set("m_roomPosition", s.Room.transform);
        // The environmental control watches the oxygen system's health; 4 s is how long the ship
        // takes to drain once that system is destroyed.
        ShipEnvironmentalControlSystem environment = Host.Add<ShipEnvironmentalControlSystem>("Environment", live)
            .Set("m_shipSystems", s.Systems).Set("m_systemHealth", s.System).Set("m_totalShipDrainOxygenSystemDestroyedTime", 4f);

        // Three accessible squares along x at local 0, 0.8 and 1.6, all belonging to the one room.
        OnBoardCombatShipTacticalGrid.ShipGridSquare[] squares = Enumerable.Range(0, 3).Select(x => new OnBoardCombatShipTacticalGrid.ShipGridSquare
        {
            m_gridX = x, m_accessible = true, m_shipLocalCentrePosition = new Vector3(x * 0.8f, 0f, 0f), m_relatedRoom = s.Room,
            m_damageableColliders = new List<DamageableCollider>(),
        }).ToArray();
        // Only the middle square holds the oxygen collider, so a fire on square (1, 0) damages the
        // system and a fire on (0, 0) does not.
        squares[1].m_damageableColliders.Add(s.SystemCollider);
        OnBoardCombatShipTacticalGrid grid = Host.Add<OnBoardCombatShipTacticalGrid>("Grid", live).Set("m_grid", squares);
        // The on-board target manager is added at the scene root, not under Live.
        Host.Add<OnBoardTargetManager>("Targets");
        GameObject firePrefab = MissionSetup.FirePiecePrefab();
        s.Fires = Host.Add<OnBoardFireManager>("Fires", live).Set("m_onBoardGrid", grid).Set("m_environmentalControl", environment).Set("m_fireFX", firePrefab)
            .Set("m_audioVoice", s.Live.AddComponent<WingroveAudioVoice>()).Set("m_balance", s.Live.AddComponent<BalanceReactionInfluencer>());
        // The ship systems are pointed at the fire manager, the environment control and a lookup
        // of the single room.
        s.Systems.Set("m_fireManager", s.Fires).Set("m_environmentControls", environment)
            .Set("m_roomLookup", Host.Add<ShipRoomLookup>("Rooms", live).Set("m_allRooms", new[] { s.Room }));
    }

    // The tractor beam over the room, which is its cargo bay: the airlock is the bay's outer door,
    // an inner door shuts it off, and the booking offers the cargo-bay dock alignment.
    private static void FitTractorBeam(Ship s)
    {
        Transform live = s.Live.transform;
        Transform display = new GameObject("BeamDisplay").transform;
        display.SetParent(live, false);
        SimpleBeamDisplay beamDisplay = display.gameObject.AddComponent<SimpleBeamDisplay>();
        // SimpleBeamDisplay needs these four transforms; each is a bare new GameObject.
        foreach (string part in new[] { "m_beamLengthTransform", "m_endTransform", "m_startTransform", "m_thicknessScale" })
        {
            beamDisplay.Set(part, new GameObject(part).transform);
        }
        beamDisplay.Set("m_showHieararchy", new GameObject("BeamShown"));
        // The inner door's obstacle prefab is just a NavMeshObstacle.
        ShipOpenableDoor inner = Host.Add<ShipOpenableDoor>("CargoInnerDoor", live).Set("m_obstaclePrefab", EngineLoop.BuildPrefab("DoorObstacle", go => go.AddComponent<UnityEngine.AI.NavMeshObstacle>()))
            .Set("m_doorBreachEffect", new GameObject("DoorBreach"));
        inner.Set("m_doorAnimator", inner.gameObject.AddComponent<Animator>()).Set("m_voiceTarget", inner.gameObject.AddComponent<WingroveAudioVoice>());
        // The booking offers only the CargoBayDock alignment.
        ShipAlignmentSlotBooking booking = Host.Add<ShipAlignmentSlotBooking>("Alignments", live).Set("m_defaultAlignments", new[]
        {
            new ShipAlignmentSlotBooking.ShipAlignment { m_alignmentType = ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock },
        });
        // PullTowards sits 4 units behind the ship's origin on z and serves as both the main pull
        // point and the eject position.
        Transform outside = new GameObject("PullTowards").transform;
        outside.SetParent(live, false);
        outside.localPosition = new Vector3(0f, 0f, -4f);
        // The cargo bay spot sits at the ship's local origin and is both the final and the only
        // small pull target.
        Transform bay = new GameObject("CargoBaySpot").transform;
        bay.SetParent(live, false);
        // The beam uses the room as its cargo bay and the room's airlock as the bay door, which is
        // why pulling a crate opens and closes the airlock.
        s.Beam = Host.Add<TractorBeam>("TractorBeam", live).Set("m_pullTowardsMainTransform", outside).Set("m_pullTowardsFinalTransform", bay)
            .Set("m_pullTowardsSmallTransforms", new[] { bay }).Set("m_internalDoor", inner).Set("m_cargoBayDoor", s.Airlock)
            .Set("m_shipHierarchyTransform", live).Set("m_ejectPos", outside).Set("m_slotBooking", booking).Set("m_tractorBeamDisplay", beamDisplay)
            .Set("m_cargoBayRoom", s.Room);
        s.Beam.Set("m_audioVoice", s.Beam.gameObject.AddComponent<WingroveAudioVoice>()).Set("m_instructionRunner", s.Beam.gameObject.AddComponent<InstructionRunner>());
        s.Systems.Set("m_tractorBeam", s.Beam);
    }

    // The mission scene as MissionFlowTests builds it, with the ship's systems under test live.
    private Ship LoadMission(System.Action<Ship> fillShip = null)
    {
        Ship s = new Ship();
        // Everything is built inside LoadObjects, and the filled Ship is handed back once it
        // returns.
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();
            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            // The crew's speech triggers answer events; their own checks of the whole ship are at rest.
            Host.Add<CrewMiscSpeechTriggers>("SpeechTriggers").enabled = false;
            Host.Add<GameFeatureBlockSettings>("FeatureBlocks");
            Host.Add<TopBarInfoQueue>("TopBar");
            // The jabberer speaks 2 to 3 syllables per line.
            Host.Add<Jabberer>("Jabberer").Set("m_standardExternalSetting", new JabberSpeechSetting().Set("m_syllablesMin", 2).Set("m_syllablesMax", 3));
            // The ship computer's oxygen speech uses the text name oxygen_down.
            Host.Add<ShipComputerSpeechHooks>("ShipComputer").Set("m_speaker", Host.Add<TopBarSpeakerStandard>("ShipComputerSpeaker"))
                .Set("m_oxygenSystemSpeech", new ShipComputerSpeechHooks.ShipComputerSpeech().Set("m_namedTextStandard", "oxygen_down"));

            ShipSystems ship = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            s.Systems = ship;
            // The at-rest object is deactivated before any component is added, so Unity never runs
            // Awake, OnEnable or Update on the components placed on it.
            GameObject atRest = new GameObject("SystemsAtRest");
            atRest.SetActive(false);
            atRest.transform.SetParent(ship.transform, false);
            s.Live = new GameObject("SystemsLive");
            s.Live.transform.SetParent(ship.transform, false);
            ShipSystemHealthReactor reactorHealth = atRest.AddComponent<ShipSystemHealthReactor>();
            // The motion control lives at rest, yet the tests still call SetState on it through
            // GetMotionController to switch between landed and flying.
            PlayerShipMotionControl motion = atRest.AddComponent<PlayerShipMotionControl>();
            ship.Set("m_shipNavigation", Host.Add<ShipNavigationSystem>("Navigation", ship.transform).Set("m_shipSystems", ship))
                .Set("m_playerShipMotion", motion)
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", reactorHealth))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]));
            // The oxygen system is the one live ship system; it shares the at-rest motion control
            // so it can see the flight state.
            s.System = ShipSystem("Oxygen", s.Live.transform, motion, out s.SystemCollider, out s.SystemRepair);
            // The gravity generator and shield recharger are at rest; their health keeps no reliability.
            ship.Set("m_oxygenSystem", s.System)
                .Set("m_gravityGenerator", atRest.AddComponent<ShipGravityGenerator>().Set("m_shipSystemHealth", atRest.AddComponent<ShipSystemHealth>()))
                .Set("m_shieldRecharger", atRest.AddComponent<ShipShieldRechargeReactorPower>().Set("m_systemHealth", atRest.AddComponent<ShipSystemHealth>()));
            // FitRoomAndFires needs s.System and s.SystemCollider already set, since the fire grid
            // takes the collider and the environment control takes the health.
            FitRoomAndFires(s);
            // The callback runs after the room exists, so FitTractorBeam can use s.Room and
            // s.Airlock, and a test can change s.System before the scene starts.
            fillShip?.Invoke(s);

            MissionSetup.AddContextControl(ship, withCameras: true);

            MissionData mission = MissionSetup.NoAreaMission(m_startArea);
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            // Fresh campaign and system save data, from which the fires-started stat is read.
            SaveTypeAccess.Instance.GetCampaignData().New();
            SaveTypeAccess.Instance.GetSystemData().New();
            // MissionManager is added last, after the mission data and save data are in place.
            Host.Add<MissionManager>("MissionManager");
        });
        return s;
    }

    // A hit as a projectile's impact passes it on to the collider it struck.
    private static void Hit(DamageableCollider collider, float damage)
    {
        // The hit is placed at the collider's own position with an upward surface normal.
        DamageableCollider.DamageHitInfo hit = new DamageableCollider.DamageHitInfo { m_sourcePosition = collider.transform.position, m_surfaceNormal = Vector3.up };
        // The same damage value goes into both of the last two amounts; the damage type is
        // DirectOnly, from Fire, against every team, with no effect.
        collider.DoDirectDamage(ref hit, new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.Fire, 0f, damage, damage,
            DamageInformation.DamageTeam.All, DamageInformation.EffectHintType.NoEffect));
    }

    [Fact]
    public void HitsBreakASystemOnceAndItsRepairPointThenOffersRepair()
    {
        Ship ship = LoadMission();
        // Counts OnDestroy calls to prove the system breaks only once.
        int destroyed = 0;
        ship.System.OnDestroy += () => destroyed++;
        EngineLoop.Frame();
        // At full health the repair point offers no interaction.
        Assert.Null(ship.SystemRepair.GetInteraction(null));

        // 60 of 100 health leaves the system standing.
        Hit(ship.SystemCollider, 60f);
        Assert.False(ship.System.IsDestroyed());
        Hit(ship.SystemCollider, 60f);
        // The third hit lands on a system already past 100 damage; the single OnDestroy call and
        // the single OXYGEN_DESTROYED event show that breaking happens once.
        Hit(ship.SystemCollider, 60f);
        EngineLoop.Frame();
        Assert.True(ship.System.IsDestroyed());
        Assert.Equal(1, destroyed);
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "OXYGEN_DESTROYED"));
        // Once broken, the repair point offers an interaction.
        Assert.NotNull(ship.SystemRepair.GetInteraction(null));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A mission whose oxygen system can turn unreliable and breaks 2 s later, and the event that
    // forces it, after one frame.
    private MissionEventActionForceSystemUnreliable ForceUnreliableEvent(out Ship ship)
    {
        // Reliability is switched on with a 2 s gap from unreliable to broken.
        ship = LoadMission(s => s.System.Set("m_doReliability", true).Set("m_timeFromUnreliableToBreak", 2f));
        MissionEventActionForceSystemUnreliable unreliable = null;
        // A chance of 1 makes the event fire every time; it is added in a second LoadObjects,
        // after the mission scene exists.
        EngineLoop.LoadObjects(() => unreliable = Host.Add<MissionEventActionForceSystemUnreliable>("ForceUnreliable").Set("m_chance", 1f));
        EngineLoop.Frame();
        return unreliable;
    }

    [Fact]
    public void AForcedUnreliableSystemOffersRepairAndBreaksWhenItsTimeRunsOut()
    {
        MissionEventActionForceSystemUnreliable unreliable = ForceUnreliableEvent(out Ship ship);

        // Landed at its station, no system can turn unreliable; in flight it can.
        unreliable.PerformAction();
        // Still landed, performing the event leaves the system reliable.
        Assert.False(ship.System.IsUnreliable());
        ship.Systems.GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        unreliable.PerformAction();
        Assert.True(ship.System.IsUnreliable());
        // An unreliable system already offers repair, before it breaks.
        Assert.NotNull(ship.SystemRepair.GetInteraction(null));
        // One second in, the 2 s timer has not yet broken it.
        EngineLoop.Frames(60);
        Assert.False(ship.System.IsDestroyed());
        // The remaining second of the timer falls well within the 120 frames allowed.
        Assert.True(EngineLoop.RunUntil(() => ship.System.IsDestroyed(), 120));
        // Breaking clears the unreliable state, and the destroyed event is posted once.
        Assert.False(ship.System.IsUnreliable());
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "OXYGEN_DESTROYED"));
        // A broken system is no candidate: the event then does nothing.
        unreliable.PerformAction();
        Assert.False(ship.System.IsUnreliable());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Damage and repair: an unreliable system broken by hits leaves the unreliable state.
    [Fact]
    public void AForcedUnreliableSystemBrokenByHitsIsNoLongerUnreliable()
    {
        MissionEventActionForceSystemUnreliable unreliable = ForceUnreliableEvent(out Ship ship);
        ship.Systems.GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        unreliable.PerformAction();
        Assert.True(ship.System.IsUnreliable());

        // Two 60-point hits exceed the 100 health, so the system breaks before its 2 s timer
        // would.
        Hit(ship.SystemCollider, 60f);
        Hit(ship.SystemCollider, 60f);
        EngineLoop.Frame();
        Assert.True(ship.System.IsDestroyed());
        Assert.False(ship.System.IsUnreliable());
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "OXYGEN_DESTROYED"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AFireGrowsDamagesTheSystemOnItsSquareAndDiesOnceTheBrokenOxygenSystemLetsTheAirGo()
    {
        Ship ship = LoadMission();
        EngineLoop.Frame();
        ShipRoomAtmosphere air = ship.Room.GetAtmosphere();
        // The room starts with full oxygen.
        Assert.Equal(1f, air.GetRoomOxygenNormalised());

        // A weapon's hit sets the middle square alight; the same square cannot catch twice.
        Assert.True(ship.Fires.SpawnFire(1, 0));
        Assert.False(ship.Fires.SpawnFire(1, 0));
        // The refused second spawn does not count: only one fire started.
        Assert.Equal(1, SaveTypeAccess.Instance.GetCampaignData().GetData().GetStats().GetFiresStarted().Get());
        // The fire loop sound starts within 2 s of the fire appearing.
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("FIRELOOP_START"), 120));
        Assert.Equal(1, ship.Fires.GetFireCount());
        Assert.True(ship.Fires.IsRoomOnFire(ship.Room));

        // At 8 a second the fire breaks the 100-health oxygen system; the room then loses its air
        // (4 s) and the fire, starved, goes out and is cleared 2 s later.
        Assert.True(EngineLoop.RunUntil(() => ship.System.IsDestroyed(), 60 * 14));
        // The 10 s allowed covers the 4 s drain plus the 2 s clear; the earlier 14 s allows 12.5 s
        // to burn through 100 health at 8 a second.
        Assert.True(EngineLoop.RunUntil(() => ship.Fires.GetFireCount() == 0, 60 * 10));
        Assert.True(air.GetRoomOxygenNormalised() < 1f);
        Assert.False(ship.Fires.IsSquareOnFire(1, 0));
        // A fire that starves counts as one extinguished, and its loop sound stops once.
        Assert.Equal(1, AchievementSystem.Instance.GetUserStat("FiresExtinguished").GetValue());
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "FIRELOOP_STOP"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnOpenAirlockBreachesTheRoomPuttingItsFireOutAndTheAirReturnsOnceItCloses()
    {
        Ship ship = LoadMission();
        EngineLoop.Frame();
        ShipRoomAtmosphere air = ship.Room.GetAtmosphere();
        // This fire is on square 0, away from the oxygen collider, so the system is not harmed.
        ship.Fires.SpawnFire(0, 0);
        // Half a second lets the fire take hold before the airlock opens.
        EngineLoop.Frames(30);

        ship.Airlock.RequestOpen();
        EngineLoop.Frames(2);
        Assert.True(air.IsBreached());
        Assert.Contains("EXTERNAL_DOOR_OPEN", WingroveRoot.PostedEventNames);
        // A fire put out by decompression counts toward its own stat and not toward the plain
        // extinguished one.
        Assert.Equal(1, AchievementSystem.Instance.GetUserStat("FiresExtinguishedViaDecompression").GetValue());
        Assert.Equal(0, AchievementSystem.Instance.GetUserStat("FiresExtinguished").GetValue());
        // The room must empty fully within 5 s of opening.
        Assert.True(EngineLoop.RunUntil(() => air.GetCurrentRoomVolume() == 0f, 60 * 5));
        Assert.Equal(0, ship.Fires.GetFireCount());

        // Ending the open request closes the airlock; within 6 s the room's oxygen must be back to
        // full.
        ship.Airlock.EndOpenRequest();
        EngineLoop.Frames(2);
        Assert.False(air.IsBreached());
        Assert.True(EngineLoop.RunUntil(() => air.GetRoomOxygenNormalised() == 1f, 60 * 6));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheTractorBeamPullsAnAlignedCrateThroughTheAirlockIntoTheCargoBay()
    {
        // FitTractorBeam is passed as the callback, so the beam exists only in this test.
        Ship ship = LoadMission(FitTractorBeam);
        TractorBeamGrabbableObject crate = null;
        EngineLoop.LoadObjects(() =>
        {
            // The crate starts grabbable and is a blocking item, which is why it later occupies
            // the bay.
            crate = Host.Add<TractorBeamGrabbableObject>("Crate").Set("m_hierarchyWhenEnabled", new GameObject("Grabbable"))
                .Set("m_hierarchyToDisableWhenGrabbed", new GameObject("Loose")).Set("m_startGrabbable", true).Set("m_isBlockingItem", true);
            crate.Set("m_rootTransform", crate.transform).Set("m_objectLocator", crate.gameObject.AddComponent<MissionObjectLocator>());
            // The crate sits 20 units down the world z axis, behind the ship.
            crate.transform.position = new Vector3(0f, 0f, -20f);
        });
        int finished = 0;
        // Counts finish events to prove the pull completes once.
        ship.Beam.OnTractorBeamFinish += () => finished++;
        EngineLoop.Frame();
        // Without alignment the beam has nothing it may grab.
        Assert.False(ship.Beam.CanGrab());

        // The ship has come alongside: the crate is the beam's target, and the station's button grabs it.
        crate.SetAligned(true, ship.Beam);
        Assert.True(ship.Beam.CanGrab());
        // GrabObject starts the pull; one frame later the beam is active and the crate grabbed.
        ship.Beam.GrabObject();
        EngineLoop.Frame();
        Assert.True(ship.Beam.IsTractorBeamActive());
        Assert.True(crate.IsGrabbed());
        Assert.Contains("TRACTORBEAM_START", WingroveRoot.PostedEventNames);
        // Within 5 s the pull opens the cargo bay's outer door, the airlock.
        Assert.True(EngineLoop.RunUntil(() => ship.Airlock.IsOpen(), 60 * 5));
        // The pull must end within 10 s; the extra frame lets the beam settle.
        Assert.True(EngineLoop.RunUntil(() => !ship.Beam.IsTractorBeamActive(), 60 * 10));
        EngineLoop.Frame();

        // The crate now blocks the bay as the beam's blocking item.
        Assert.Same(crate, ship.Beam.GetBlockingItem());
        Assert.True(crate.IsOnBoardShip());
        Assert.False(crate.IsGrabbed());
        // On board, the crate rests exactly at its parent's origin.
        Assert.Equal(Vector3.zero, crate.transform.localPosition);
        Assert.Equal(1, finished);
        // The airlock shuts again once the crate is in, and the room is not left breached.
        Assert.False(ship.Airlock.IsOpen());
        Assert.False(ship.Room.GetAtmosphere().IsBreached());
        Assert.Contains("TRACTORBEAM_END", WingroveRoot.PostedEventNames);
        // The bay is full: nothing more is grabbed until the crate is ejected.
        Assert.False(ship.Beam.CanGrab());
        // The run must finish without any exception raised during the frames.
        Assert.Empty(EngineLoop.Exceptions);
    }
}
