/*
 * Builds a mission scene around a live ship wired by hand and drives it through engine frames. The
 * ship has stations, a tractor beam, a gravity generator fed by a reactor, and a single room with
 * an airlock. The tests cover scanning, call-in skills, ejecting and depositing cargo, the beam
 * station's panel, atmosphere purges, gravity loss, radiation and a black hole's pull. The
 * constructor resets the host to the mission scene, clears the audio log and makes the start area.
 * LoadMission then builds the systems, the managers, the ship and a crewman inside one LoadObjects
 * call. The tests check results through component state and the audio event names that were
 * posted.
 */
using System.Collections.Generic;
using System.Linq;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Jobs 22 (eject, deposit, station panel), 23 (comms and scanning) and 26 (purge, gravity,
/// radiation, black hole): the mission scene of ShipHazardsTests, its ship also carrying the comms,
/// pilot and tractor beam stations, a crewman seated at them through the station's own call.
[Collection("engine")]
public class CommsHazardsTests
{
    /// <summary>
    /// A fresh start area for each test. A test may set flags on it before LoadMission, because the
    /// mission data is built from this area inside LoadMission.
    /// </summary>
    private readonly AreaData m_startArea;

    public CommsHazardsTests()
    {
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
    }

    /// <summary>
    /// Handles on the built ship that the tests and fitting helpers need. LoadMission fills every
    /// field. Its fillShip callback runs once the stations are registered on the ship, but before
    /// the context control, the mission data and the crewman are added.
    /// </summary>
    private class Ship
    {
        public ShipSystems Systems;
        public GameObject Live;
        public PlayerShipMotionControl Motion;
        public ShipRoomArea Room;
        public ShipExternalDoor Airlock;
        public ShipOpenableDoor InnerDoor;
        public ShipAlignmentSlotBooking Booking;
        public TractorBeam Beam;
        public TractorBeamStation BeamStation;
        public CommsStation Comms;
        public PilotStation Pilot;
        public ShipGravityGenerator Gravity;
        public ShipSystemHealth GravityHealth;
        public ReactorDrivenSystem GravityPower, EnginePower;
        public CharacterAvatar Crewman;
    }

    /// <summary>
    /// Adds achievements, rumble and the flash catalogue to the shared mission systems. The black
    /// hole test reads the achievement system's singleton. DontDestroyOnLoad keeps the object
    /// through later scene loads.
    /// </summary>
    private static void LoadSystems()
    {
        GameObject systems = MissionSetup.MissionSystems(withSystemData: true);
        systems.AddComponent<AchievementSystem>();
        systems.AddComponent<RumbleMixer>();
        systems.AddComponent<ControllerRumble>().Set("m_rumbleMixerHit", Host.Add<Rumbler>("RumbleHit", systems.transform));
        MissionSetup.AddFlashCatalogue(systems, oneEach: true);
        Object.DontDestroyOnLoad(systems);
    }

    /// <summary>
    /// Each station gets its type and an empty list of skill effects, so none of them has a skill
    /// effect to enable.
    /// </summary>
    private static T Station<T>(string name, Transform parent, ShipStations.StationType type) where T : Station
    {
        return Host.Add<T>(name, parent).Set("m_stationType", type).Set("m_skillEffects", new SkillEffectEnabler[0]);
    }

    // One room of 2 x 2 x 1 with an airlock to space (the cargo bay's outer door), and the tractor
    // beam over it, as ShipHazardsTests fits them.
    private static void FitRoomAndBeam(Ship s)
    {
        Transform live = s.Live.transform;
        s.Room = Host.Add<ShipRoomArea>("Room", live);
        // This box collider is what gives the room its 2 x 2 x 1 size.
        s.Room.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
        ShipRoomAtmosphere air = Host.Add<ShipRoomAtmosphere>("RoomAir", s.Room.transform).Set("m_room", s.Room);
        s.Airlock = Host.Add<ShipExternalDoor>("Airlock", s.Room.transform).Set("m_room", s.Room)
            .Set("m_openAnimation", new AnimationClip().Named("Open")).Set("m_closeAnimation", new AnimationClip().Named("Close"))
            .Set("m_dragEffectEnable", new GameObject("Drag")).Set("m_breachPoint", new GameObject("BreachPoint").transform);
        // The airlock's 3 s total drain time is what the purge test checks against its 4 s purge
        // drain time.
        s.Airlock.Set("m_animation", s.Airlock.gameObject.AddComponent<Animation>()).Set("m_audioVoice", s.Airlock.gameObject.AddComponent<WingroveAudioVoice>())
            .Set("m_physicsBlocker", s.Airlock.gameObject.AddComponent<BoxCollider>()).Set("m_totalShipDrainTime", 3f);
        // The room's lighting rig is at rest: only its current configuration is read.
        GameObject lightingAtRest = new GameObject("LightingAtRest");
        lightingAtRest.SetActive(false);
        s.Room.Set("m_atmosphere", air).Set("m_connections", new ShipRoomArea.ShipRoomConnection[0]).Set("m_externalDoors", new[] { s.Airlock })
            .Set("m_roomPosition", s.Room.transform).Set("m_lighting", lightingAtRest.AddComponent<ShipRoomLighting>());
        // The environment system gets an oxygen health of 100 and a drain time of its own. The
        // room lookup's list holds only this room.
        s.Systems.Set("m_environmentControls", Host.Add<ShipEnvironmentalControlSystem>("Environment", live).Set("m_shipSystems", s.Systems)
                .Set("m_systemHealth", Host.Add<ShipSystemHealth>("Oxygen", live).Set("m_maxHealth", 100f).Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]))
                .Set("m_totalShipDrainOxygenSystemDestroyedTime", 4f))
            .Set("m_roomLookup", Host.Add<ShipRoomLookup>("Rooms", live).Set("m_allRooms", new[] { s.Room }));

        SimpleBeamDisplay beamDisplay = Host.Add<SimpleBeamDisplay>("BeamDisplay", live);
        // Each of the beam display's four transform slots gets its own empty object.
        foreach (string part in new[] { "m_beamLengthTransform", "m_endTransform", "m_startTransform", "m_thicknessScale" })
        {
            beamDisplay.Set(part, new GameObject(part).transform);
        }
        beamDisplay.Set("m_showHieararchy", new GameObject("BeamShown"));
        // The inner door's obstacle prefab carries a NavMeshObstacle. Both the inner door and the
        // airlock are handed to the beam.
        s.InnerDoor = Host.Add<ShipOpenableDoor>("CargoInnerDoor", live).Set("m_obstaclePrefab", EngineLoop.BuildPrefab("DoorObstacle", go => go.AddComponent<UnityEngine.AI.NavMeshObstacle>()))
            .Set("m_doorBreachEffect", new GameObject("DoorBreach"));
        s.InnerDoor.Set("m_doorAnimator", s.InnerDoor.gameObject.AddComponent<Animator>()).Set("m_voiceTarget", s.InnerDoor.gameObject.AddComponent<WingroveAudioVoice>());
        // The only default alignment is the cargo bay dock. The beam and the purge systems are
        // given this same booking object.
        s.Booking = Host.Add<ShipAlignmentSlotBooking>("Alignments", live).Set("m_defaultAlignments", new[]
        {
            new ShipAlignmentSlotBooking.ShipAlignment { m_alignmentType = ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock },
        });
        // The point 4 units behind the ship serves as both the beam's main pull target and its
        // eject position, so ejected cargo leaves from here. The bay spot stays at the ship's
        // local origin.
        Transform outside = new GameObject("PullTowards").transform;
        outside.SetParent(live, false);
        outside.localPosition = new Vector3(0f, 0f, -4f);
        Transform bay = new GameObject("CargoBaySpot").transform;
        bay.SetParent(live, false);
        s.Beam = Host.Add<TractorBeam>("TractorBeam", live).Set("m_pullTowardsMainTransform", outside).Set("m_pullTowardsFinalTransform", bay)
            .Set("m_pullTowardsSmallTransforms", new[] { bay }).Set("m_internalDoor", s.InnerDoor).Set("m_cargoBayDoor", s.Airlock)
            .Set("m_shipHierarchyTransform", live).Set("m_ejectPos", outside).Set("m_slotBooking", s.Booking).Set("m_tractorBeamDisplay", beamDisplay)
            .Set("m_cargoBayRoom", s.Room);
        s.Beam.Set("m_audioVoice", s.Beam.gameObject.AddComponent<WingroveAudioVoice>()).Set("m_instructionRunner", s.Beam.gameObject.AddComponent<InstructionRunner>());
        // The ship systems get the same beam and booking that the station and the purge use, so
        // they all act on one shared bay.
        s.Systems.Set("m_tractorBeam", s.Beam).Set("m_alignmentBooking", s.Booking);
    }

    // The mission scene with a live ship: room, airlock and tractor beam; the comms, pilot and
    // tractor beam stations; a gravity generator fed by the reactor; navigation whose instructions
    // steer through a ship motion controller. A bare crewman waits to be seated.
    private Ship LoadMission(System.Action<Ship> fillShip = null)
    {
        Ship s = new Ship();
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();
            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            Host.Add<CrewMiscSpeechTriggers>("SpeechTriggers").enabled = false;
            Host.Add<GameFeatureBlockSettings>("FeatureBlocks");
            Host.Add<TopBarInfoQueue>("TopBar");
            Host.Add<SpeechPrioritiser>("Speech");
            Host.Add<TargetManager>("Targets");
            Host.Add<OnBoardTargetManager>("OnBoardTargets");
            // The alert bar keeps the alerts registered with it; its own per-frame checks of the ship are at rest.
            Host.Add<EventAlertController>("Alerts").enabled = false;
            Host.Add<ShipMotionBatch>("ShipMotion");
            Host.Add<MissionEndDetection>("MissionEnd").enabled = false;
            Host.Add<Jabberer>("Jabberer").Set("m_standardExternalSetting", new JabberSpeechSetting().Set("m_syllablesMin", 2).Set("m_syllablesMax", 3));
            Host.Add<ShipComputerSpeechHooks>("ShipComputer").Set("m_speaker", Host.Add<TopBarSpeakerStandard>("ShipComputerSpeaker"));

            ShipSystems ship = s.Systems = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0])
                .Set("m_audioVoice", Host.Add<WingroveAudioVoice>("ShipVoice"));
            // Components on an inactive object get no Awake or Update. Anything placed here only
            // exists so other components can reference it.
            GameObject atRest = new GameObject("SystemsAtRest");
            atRest.SetActive(false);
            atRest.transform.SetParent(ship.transform, false);
            s.Live = new GameObject("SystemsLive");
            s.Live.transform.SetParent(ship.transform, false);
            Transform live = s.Live.transform;

            // The motion control is at rest; its controller turns the ship for navigation's steps.
            s.Motion = atRest.AddComponent<PlayerShipMotionControl>().Set("m_controller", Host.Add<GenericShipMotionController>("ShipController", live)
                .Set("m_maxSpeed", 10f).Set("m_acceleration", 5f).Set("m_rotateAcceleration", 5f).Set("m_maxRotateVel", 2f).Set("m_slowdown", 1f)
                .Set("m_rotateSlowdown", 1f).Set("m_returnToUpSpeed", 1f));
            s.EnginePower = atRest.AddComponent<ReactorDrivenSystem>();
            // The gravity power can draw at most one power unit. The gravity test finds that it
            // has none.
            s.GravityPower = Host.Add<ReactorDrivenSystem>("GravityPower", live).Set("m_maxPowerUnits", 1).Set("m_systemNameLangKey", "Gravity");
            ShipSystemHealthReactor reactorHealth = atRest.AddComponent<ShipSystemHealthReactor>();
            s.GravityHealth = Host.Add<ShipSystemHealth>("GravityHealth", live).Set("m_maxHealth", 100f).Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]);
            // The gravity generator reads its health and its power from the two components created
            // just above.
            s.Gravity = Host.Add<ShipGravityGenerator>("Gravity", live).Set("m_shipSystemHealth", s.GravityHealth).Set("m_reactorPowerRouting", s.GravityPower);

            s.Comms = Station<CommsStation>("Comms", live, ShipStations.StationType.Comms).Set("m_scannerHierarchy", new GameObject("Scanner"));
            s.Comms.Set("m_audioVoice", s.Comms.gameObject.AddComponent<WingroveAudioVoice>());
            // The pilot seat uses the Captain station type and steers through the motion control
            // that sits at rest.
            s.Pilot = Station<PilotStation>("Pilot", live, ShipStations.StationType.Captain).Set("m_motionController", s.Motion).Set("m_skillEffectsEvasive", new SkillEffectEnabler[0]);
            // The room and beam must be fitted before the beam station is created, because the
            // beam station takes s.Beam.
            FitRoomAndBeam(s);
            s.BeamStation = Station<TractorBeamStation>("TractorBeamStation", live, ShipStations.StationType.CargoBay).Set("m_tractorBeam", s.Beam);
            ShipNavigationSystem navigation = Host.Add<ShipNavigationSystem>("Navigation", ship.transform).Set("m_shipSystems", ship)
                .Set("m_instructionRunner", Host.Add<InstructionRunner>("NavigationInstructions", ship.transform));
            // The pilot, the motion control and the ship all reference each other, so these
            // references are set only after all three exist.
            s.Pilot.Set("m_navigationSystem", navigation);
            s.Motion.Set("m_pilotStation", s.Pilot);
            // The reactor sits on the inactive object and lists the gravity power as its only
            // system. The gravity test finds that system at zero functional units.
            ship.Set("m_shipNavigation", navigation).Set("m_playerShipMotion", s.Motion)
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", reactorHealth).Set("m_enginePower", s.EnginePower)
                    .Set("m_allSystems", new[] { s.GravityPower }).Set("m_systemHealthOptional", new ShipSystemHealth[0]))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_gravityGenerator", s.Gravity)
                .Set("m_stations", Host.Add<ShipStations>("Stations", live).Set("m_startingStations", new Station[0]).Set("m_commsStation", s.Comms)
                    .Set("m_pilotStation", s.Pilot).Set("m_tractorBeamStation", s.BeamStation).Set("m_passengerSeatHierarchy", new GameObject("PassengerSeats")));
            // The callback runs here so that systems a test adds to the ship, such as a purge, are
            // in place before the context control and the mission are set up.
            fillShip?.Invoke(s);

            MissionSetup.AddContextControl(ship, withCameras: true);

            MissionData mission = MissionSetup.NoAreaMission(m_startArea);
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            // The campaign data and the system data both start from new, empty saves.
            SaveTypeAccess.Instance.GetCampaignData().New();
            SaveTypeAccess.Instance.GetSystemData().New();
            Host.Add<MissionManager>("MissionManager");

            // The crewman as far as a seat needs him: his animation, told he is busy at it.
            s.Crewman = Host.Add<CharacterAvatar>("Crewman");
            // The crewman has only empty member data and an animation, which is enough for the
            // stations to seat him.
            s.Crewman.Set("m_memberData", new CrewMemberData()).Set("m_characterAnimation", s.Crewman.gameObject.AddComponent<CharacterAnimation>().Set("m_animator", s.Crewman.gameObject.AddComponent<Animator>()));
        });
        return s;
    }

    // A scannable object 30 ahead of the ship, scanned from 50; its tag marker is at rest.
    private static ScannableObject Scannable(Vector3 position)
    {
        GameObject tagAtRest = new GameObject("TagAtRest");
        tagAtRest.SetActive(false);
        // The scan distance is 50, so the derelict that the tests place 30 ahead is within range.
        ScannableObject scannable = Host.Add<ScannableObject>("Derelict").Set("m_scanDistance", 50f).Set("m_itemName", "derelict")
            .Set("m_taggableItem", tagAtRest.AddComponent<TaggableItem>());
        scannable.transform.position = position;
        return scannable;
    }

    /// <summary>
    /// With inTheBay set, the crate is placed on the ship at start. As a blocking item it is what
    /// the beam reports as blocking the bay.
    /// </summary>
    private static TractorBeamGrabbableObject Crate(string name, bool inTheBay)
    {
        TractorBeamGrabbableObject crate = Host.Add<TractorBeamGrabbableObject>(name);
        GameObject grabbable = new GameObject("Grabbable");
        grabbable.transform.SetParent(crate.transform, false);
        // The crate's grabbable hierarchy is a child of the crate, so tests can find it by name
        // and check whether it is active.
        crate.Set("m_hierarchyWhenEnabled", grabbable).Set("m_hierarchyToDisableWhenGrabbed", new GameObject("Loose")).Set("m_startGrabbable", true).Set("m_isBlockingItem", true)
            .Set("m_placeOnShipAtStart", inTheBay);
        return crate.Set("m_rootTransform", crate.transform).Set("m_objectLocator", crate.gameObject.AddComponent<MissionObjectLocator>());
    }

    [Fact]
    public void TheCommsOfficerScansAnObjectTheShipHasLinedUpOnOnceAndNavigationDropsIt()
    {
        Ship ship = LoadMission();
        ScannableObject derelict = null;
        EngineLoop.LoadObjects(() => derelict = Scannable(new Vector3(0f, 0f, 30f)));
        int scanned = 0;
        derelict.OnObjectScanned += () => scanned++;
        ship.Comms.SetImmediateInStation(ship.Crewman);
        EngineLoop.Frame();
        SystemTimedSkill scan = ship.Comms.GetScanTimer();
        // Before any navigation target exists, the scan cannot start.
        Assert.False(scan.CanStart());

        // Tagged for navigation: the ship lines up on it and the comms station may scan.
        ship.Systems.GetNavigationSystem().SetNavigationObject(derelict);
        // Two frames are allowed so navigation can line the ship up on its new target.
        EngineLoop.Frames(2);
        Assert.True(ship.Comms.CanScan());
        scan.StartSkill(3f, 10f, null);
        Assert.Equal(SystemTimedSkill.SkillState.Running, scan.GetCurrentState());
        Assert.Contains("SCANNER_START", WingroveRoot.PostedEventNames);
        // The wait ends when the skill moves from running to recharging, which is when the scan
        // has finished.
        Assert.True(EngineLoop.RunUntil(() => scan.GetCurrentState() == SystemTimedSkill.SkillState.Recharging, 60 * 4));

        Assert.True(derelict.IsScanned());
        // The scanned event fires exactly once, even though the test keeps stepping frames
        // afterwards.
        Assert.Equal(1, scanned);
        Assert.Contains("SCANNER_STOP", WingroveRoot.PostedEventNames);
        // Navigation now flies the ship away from it (the alignment step is cancelled): the comms
        // station has no target left.
        EngineLoop.Frame();
        Assert.False(ship.Comms.CanScan());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LeavingTheCommsStationStopsAScanAndLeavesItReady()
    {
        Ship ship = LoadMission();
        ScannableObject derelict = null;
        EngineLoop.LoadObjects(() => derelict = Scannable(new Vector3(0f, 0f, 30f)));
        ship.Comms.SetImmediateInStation(ship.Crewman);
        ship.Systems.GetNavigationSystem().SetNavigationObject(derelict);
        EngineLoop.Frames(2);
        SystemTimedSkill scan = ship.Comms.GetScanTimer();
        scan.StartSkill(3f, 10f, null);

        // Leaving a station takes two calls, start and finish. Only after both does the station
        // stop the scan.
        ship.Comms.StartLeavingStation(ship.Crewman);
        ship.Comms.FinishLeavingStation(ship.Crewman);
        EngineLoop.Frame();
        // The skill goes back to Idle, not Recharging, and the derelict is not marked as scanned.
        Assert.Equal(SystemTimedSkill.SkillState.Idle, scan.GetCurrentState());
        Assert.False(derelict.IsScanned());
        Assert.Contains("SCANNER_STOP", WingroveRoot.PostedEventNames);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PerformanceAnalysisDoublesXpWhileItRunsAndCallInsAreBlockedWhereTheAreaSaysSo()
    {
        // This flag is set before LoadMission so that the mission built from the area carries it.
        m_startArea.Set("m_areaBlocksCallInSkills", true);
        Ship ship = LoadMission();
        ship.Comms.SetImmediateInStation(ship.Crewman);
        EngineLoop.Frame();

        SystemTimedSkill analyse = ship.Comms.GetPerformanceAnalyseRecharge();
        analyse.StartSkill(1f, 5f, null);
        // The XP multiplier is doubled as soon as the skill starts, and it drops back to 1 once
        // the skill reaches recharging.
        Assert.Equal(2f, ObjectiveManager.Instance.GetXPMultiplier());
        Assert.True(EngineLoop.RunUntil(() => analyse.GetCurrentState() == SystemTimedSkill.SkillState.Recharging, 90));
        Assert.Equal(1f, ObjectiveManager.Instance.GetXPMultiplier());

        // The fighter and cruiser call-ins cannot start here because the area flag blocks them,
        // even with an operator seated.
        Assert.False(ship.Comms.GetCallFightersRecharge().CanStart());
        Assert.False(ship.Comms.GetCallCruiserRecharge().CanStart());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnEjectedProbeLeavesTheBayThroughTheAirlockAndScansInItsTargetArea()
    {
        Ship ship = LoadMission();
        TractorBeamGrabbableObject probeCrate = null;
        QuadrantMappingProbe probe = null;
        GameObject scanning = null, ejected = null;
        EngineLoop.LoadObjects(() =>
        {
            probeCrate = Crate("Probe", inTheBay: true);
            scanning = new GameObject("ProbeScanning");
            ejected = new GameObject("ProbeEjected");
            scanning.SetActive(false);
            ejected.SetActive(false);
            // The probe's destination is 20 behind the ship. It waits 0.5 s before launching, then
            // travels for 1 s along a linear curve.
            probe = probeCrate.gameObject.AddComponent<QuadrantMappingProbe>().Set("m_grabbable", probeCrate).Set("m_targetArea", m_startArea)
                .Set("m_scanInitiateHierarchy", scanning).Set("m_ejectedHierarchy", ejected).Set("m_positionToTravelRelativeToShip", new Vector3(0f, 0f, -20f))
                .Set("m_launchDelay", 0.5f).Set("m_travelTime", 1f).Set("m_accelerationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        });
        int complete = 0;
        probe.OnScanComplete += () => complete++;
        ship.BeamStation.SetImmediateInStation(ship.Crewman);
        EngineLoop.Frame();
        // The crate placed in the bay at start is the beam's blocking item, and that is what makes
        // ejecting possible.
        Assert.Same(probeCrate, ship.Beam.GetBlockingItem());
        Assert.True(ship.Beam.CanEject());

        // The eject button: four seconds of warning in the bay, then out through the airlock.
        ship.Beam.EjectObject();
        EngineLoop.Frame();
        Assert.True(ship.Room.IsShowingAlert());
        // The airlock has six seconds' worth of frames to open, which covers the four-second
        // warning.
        Assert.True(EngineLoop.RunUntil(() => ship.Airlock.IsOpen(), 60 * 6));
        Assert.True(EngineLoop.RunUntil(() => !ship.Beam.IsTractorBeamActive(), 60 * 10));
        Assert.False(ship.Room.IsShowingAlert());
        Assert.Null(ship.Beam.GetBlockingItem());
        // Once the beam goes idle, the bay is clear and the crate is no longer counted as on
        // board.
        Assert.False(probeCrate.IsOnBoardShip());

        // Released outside in its target area, it flies out and starts its scan once.
        Assert.True(EngineLoop.RunUntil(() => complete == 1, 60 * 3));
        Assert.True(ejected.activeSelf);
        Assert.True(scanning.activeSelf);
        // Deployed, it no longer shows itself as grabbable.
        Assert.False(probeCrate.transform.Find("Grabbable").gameObject.activeSelf);
        // It flew out to 20 behind the ship; the last step of its curve falls just short.
        Assert.InRange(probeCrate.transform.position.z, -20f, -19.5f);
        EngineLoop.Frames(60);
        // Sixty more frames pass without a second scan completing. By this point the airlock has
        // closed again.
        Assert.Equal(1, complete);
        Assert.False(ship.Airlock.IsOpen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnAlignedDepositSlotTakesTheEjectedCargoAndOffersItBackToTheBeam()
    {
        Ship ship = LoadMission();
        TractorBeamGrabbableObject crate = null;
        TractorBeamDeposit slot = null;
        EngineLoop.LoadObjects(() =>
        {
            crate = Crate("Crate", inTheBay: true);
            slot = Host.Add<TractorBeamDeposit>("DepositSlot");
            // The slot stands 6 behind the ship, 2 beyond the beam's eject point at 4 behind.
            slot.transform.position = new Vector3(0f, 0f, -6f);
        });
        ship.BeamStation.SetImmediateInStation(ship.Crewman);
        EngineLoop.Frame();
        slot.SetTargetGrabbable(crate);
        Assert.True(slot.IsAvailableForDeposit(crate));

        // Because the slot is aligned and is waiting for this crate, the beam deposits the crate
        // into it instead of simply ejecting it.
        slot.SetAligned(true, ship.Beam);
        Assert.True(ship.Beam.WillDeposit());
        ship.Beam.EjectObject();
        Assert.True(EngineLoop.RunUntil(() => !ship.Beam.IsTractorBeamActive(), 60 * 12));
        Assert.Same(crate, slot.GetOccupiedBy());
        Assert.True(slot.IsOccupiedByTargetGrabbable());
        Assert.False(slot.IsEngaged());
        // The crate must end within 0.6 of the slot's position, and the slot is no longer engaged.
        Assert.True((crate.transform.position - slot.transform.position).magnitude < 0.6f);

        // Aligned again, the occupied slot offers its cargo to the beam rather than taking more.
        slot.SetAligned(true, ship.Beam);
        Assert.Same(crate, ship.Beam.GetTarget());
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Builds a beam station panel. Its two buttons, four text meshes and five wrappers are all
    /// children of the panel. The buttons are passed back to the caller so a test can read and
    /// press them.
    /// </summary>
    private static TractorBeamStationPanel BeamPanel(out UISelectable grab, out UISelectable eject)
    {
        TractorBeamStationPanel panel = Host.Add<TractorBeamStationPanel>("TractorBeamPanel");
        Transform t = panel.transform;
        grab = Host.Add<UISelectable>("GrabButton", t);
        eject = Host.Add<UISelectable>("EjectButton", t);
        panel.Set("m_activateButton", grab).Set("m_ejectButton", eject);
        foreach (string text in new[] { "m_ejectOrDepositText", "m_disabledTextSet", "m_disabledDepositTextSet", "m_targetNameText" })
        {
            panel.Set(text, Host.Add<tk2dTextMesh>(text, t));
        }
        foreach (string toggle in new[] { "m_disabledTextActiveWrapper", "m_disabledTextDepositActiveWrapper", "m_aligningText", "m_noTargetText", "m_targetName" })
        {
            panel.Set(toggle, Host.Add<SetActiveWrapper>(toggle, t));
        }
        return panel;
    }

    [Fact]
    public void TheStationPanelsGrabButtonWorksOnlyForASeatedOperatorAndLeavingCancelsTheBeam()
    {
        Ship ship = LoadMission();
        TractorBeamGrabbableObject crate = null;
        TractorBeamStationPanel panel = null;
        UISelectable grab = null, eject = null;
        EngineLoop.LoadObjects(() =>
        {
            // The crate starts outside the ship, 20 behind it, and is not on board.
            crate = Crate("Crate", inTheBay: false);
            crate.transform.position = new Vector3(0f, 0f, -20f);
            panel = BeamPanel(out grab, out eject);
        });
        // The panel is set up and the crate aligned before anyone is seated, so both buttons start
        // disabled.
        panel.SetUp(ship.Crewman, ship.BeamStation);
        crate.SetAligned(true, ship.Beam);
        EngineLoop.Frame();
        Assert.False(grab.IsInteractionEnabled());
        Assert.False(eject.IsInteractionEnabled());

        ship.BeamStation.SetImmediateInStation(ship.Crewman);
        EngineLoop.Frame();
        Assert.True(grab.IsInteractionEnabled());
        // Releasing the grab button starts the beam on the aligned crate. After that, the button
        // stays disabled while the pull goes on.
        grab.PressUp();
        EngineLoop.Frame();
        Assert.True(ship.Beam.IsTractorBeamActive());
        Assert.True(crate.IsGrabbed());
        Assert.False(grab.IsInteractionEnabled());

        // The operator walks off mid-pull: the station cancels the beam.
        ship.BeamStation.StartLeavingStation(ship.Crewman);
        ship.BeamStation.FinishLeavingStation(ship.Crewman);
        EngineLoop.Frames(2);
        Assert.False(ship.Beam.IsTractorBeamActive());
        // Cancelling the beam mid-pull leaves nothing in the bay as a blocking item.
        Assert.Null(ship.Beam.GetBlockingItem());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void APurgeCountsDownThenVentsTheRoomThroughItsAirlockAndClosesItAgain()
    {
        ShipPurgeAtmosphereSystem purge = null;
        ShipPurgeAtmosphereSystem.PurgeAtmosphereConfig config = new ShipPurgeAtmosphereSystem.PurgeAtmosphereConfig();
        Ship ship = LoadMission(s =>
        {
            config.Set("m_rooms", new List<ShipRoomArea> { s.Room });
            // The purge counts down for 1 s and then holds the room open for 4 s. It shares the
            // ship's booking and is registered on the ship systems.
            purge = Host.Add<ShipPurgeAtmosphereSystem>("Purge", s.Live.transform).Set("m_purgeCountdown", 1f).Set("m_purgeDrainTime", 4f)
                .Set("m_purgeConfigs", new List<ShipPurgeAtmosphereSystem.PurgeAtmosphereConfig> { config }).Set("m_slotBooking", s.Booking);
            s.Systems.Set("m_purgeSystem", purge);
        });
        EngineLoop.Frame();
        ShipRoomAtmosphere air = ship.Room.GetAtmosphere();
        // Docked, the ship cannot purge; in flight it can.
        Assert.False(purge.CanPurge());
        ship.Motion.SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        Assert.True(purge.CanPurge());

        purge.PurgeRooms(config);
        EngineLoop.Frame();
        Assert.Equal(ShipPurgeAtmosphereSystem.PurgeState.CountingDown, purge.GetState());
        Assert.True(purge.IsPurgingRoom(ship.Room, orCountingDown: true));
        Assert.True(ship.Room.IsShowingAlert());
        // While the countdown runs, the purge cannot start again and the beam cannot eject,
        // because both use the same bay.
        Assert.False(purge.CanPurge());
        Assert.False(ship.Beam.CanEject());

        // Ninety frames is more than the one-second countdown needs.
        Assert.True(EngineLoop.RunUntil(() => purge.GetState() == ShipPurgeAtmosphereSystem.PurgeState.Purging, 90));
        EngineLoop.Frames(2);
        Assert.True(air.IsBreached());
        // Once the room is breached, it no longer shows the countdown alert.
        Assert.False(ship.Room.IsShowingAlert());
        // The airlock empties the room in 3 s, within the 4 s the purge holds it open.
        Assert.True(EngineLoop.RunUntil(() => air.GetCurrentRoomVolume() == 0f, 60 * 4));
        Assert.Equal(ShipPurgeAtmosphereSystem.PurgeState.Purging, purge.GetState());

        // The purge returns to Ready once its 4 s drain time is over. After that the room closes
        // and is no longer breached.
        Assert.True(EngineLoop.RunUntil(() => purge.GetState() == ShipPurgeAtmosphereSystem.PurgeState.Ready, 60 * 2));
        EngineLoop.Frames(2);
        Assert.False(air.IsBreached());
        Assert.True(purge.CanPurge());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void APurgeCancelledDuringItsCountdownVentsNothingAndFreesTheCargoBay()
    {
        ShipPurgeAtmosphereSystem purge = null;
        ShipPurgeAtmosphereSystem.PurgeAtmosphereConfig config = new ShipPurgeAtmosphereSystem.PurgeAtmosphereConfig();
        Ship ship = LoadMission(s =>
        {
            config.Set("m_rooms", new List<ShipRoomArea> { s.Room });
            // This purge is never registered on the ship systems. The test calls it directly.
            purge = Host.Add<ShipPurgeAtmosphereSystem>("Purge", s.Live.transform).Set("m_purgeCountdown", 2f).Set("m_purgeDrainTime", 2f)
                .Set("m_purgeConfigs", new List<ShipPurgeAtmosphereSystem.PurgeAtmosphereConfig> { config }).Set("m_slotBooking", s.Booking);
        });
        ship.Motion.SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        EngineLoop.Frame();
        purge.PurgeRooms(config);
        // Ten frames fall well inside the two-second countdown, so the cancel comes before any
        // venting.
        EngineLoop.Frames(10);

        purge.CancelPurge();
        EngineLoop.Frames(2);
        Assert.Equal(ShipPurgeAtmosphereSystem.PurgeState.Ready, purge.GetState());
        Assert.False(ship.Room.IsShowingAlert());
        Assert.True(purge.CanPurge());
        // Even 180 frames, well past the point where the countdown would have ended, do not breach
        // the room.
        EngineLoop.Frames(180);
        Assert.False(ship.Room.GetAtmosphere().IsBreached());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void WithoutReactorPowerGravityIsLostOnceAndLooseThingsDrift()
    {
        Ship ship = LoadMission();
        int lost = 0, restored = 0;
        ship.Gravity.OnGravityLost += () => lost++;
        ship.Gravity.OnGravityRestored += () => restored++;
        // Thirty frames are enough for the generator to notice that it has no power.
        EngineLoop.Frames(30);

        Assert.Equal(0, ship.GravityPower.GetCurrentFunctionalPowerUnits());
        Assert.False(ship.Gravity.WasGravityOnLastFrame());
        // The lost event fires once over thirty frames, not once per frame. The restored event
        // never fires.
        Assert.Equal(1, lost);
        Assert.Equal(0, restored);
        Assert.NotEqual(Vector3.zero, ship.Gravity.GetGravityDriftForce());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ARadiationSourceHurtsACrewmanInsideItMoreNearItsCentreAndStopsWhenHeLeaves()
    {
        Ship ship = LoadMission();
        RadiationSource source = null;
        CharacterHealthState health = null;
        Collider crewTrigger = null;
        EngineLoop.LoadObjects(() =>
        {
            // The leak has a radius of 4 and a strength of 1. The crewman stands 2 from it,
            // halfway out.
            source = Host.Add<RadiationSource>("Leak").Set("m_radius", 4f).Set("m_strength", 1f);
            source.Set("m_sphereCollider", source.gameObject.AddComponent<SphereCollider>()).Set("m_particleSystem", source.gameObject.AddComponent<ParticleSystem>());
            // The crewman's health starts at 100, with a maximum radiation damage rate of 2 per
            // second.
            health = ship.Crewman.gameObject.AddComponent<CharacterHealthState>().Set("m_startingHealth", 100f).Set("m_characterAvatar", ship.Crewman)
                .Set("m_radiationDamageRateMax", 2f).Set("m_damageReceiver", Host.Add<DamageableStandard>("Hitbox", ship.Crewman.transform))
                .Set("m_damageFlash", ship.Crewman.gameObject.AddComponent<DamageFlash>().Set("m_flashManager", ship.Crewman.gameObject.AddComponent<FlashManager>()));
            ship.Crewman.Set("m_healthState", health);
            CharacterTrigger trigger = Host.Add<CharacterTrigger>("CrewTrigger", ship.Crewman.transform).Set("m_characterAvatar", ship.Crewman);
            crewTrigger = trigger.gameObject.AddComponent<CapsuleCollider>();
        });
        ship.Crewman.transform.position = new Vector3(2f, 0f, 0f);
        EngineLoop.Frame();
        Assert.Equal(4f, source.GetComponent<SphereCollider>().radius);

        // The physics engine reports the crewman's trigger entering the sphere, halfway out.
        source.OnTriggerEnter(crewTrigger);
        EngineLoop.Frames(60);
        float halfwayLoss = 100f - health.GetCurrentHealthTotal();
        // The loss is about 1 after 60 frames. That fits a maximum rate of 2 per second halved at
        // half the radius: 2 x 0.5 x 1 s = 1.
        Assert.InRange(halfwayLoss, 0.9f, 1.1f);

        source.OnTriggerExit(crewTrigger);
        float afterLeaving = health.GetCurrentHealthTotal();
        EngineLoop.Frames(2);
        // After the exit, health does not drop any further.
        Assert.True(health.GetCurrentHealthTotal() >= afterLeaving);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void WithNoPilotTheBlackHolePullsTheShipInAndPastItsLimitTheShipIsLost()
    {
        Transform rig = null;
        BlackHoleGravitation blackHole = null;
        // The black hole's music trigger is its own named asset, kept apart from the seven
        // triggers set on the music rules.
        MusicSelectionRuleTriggerName trigger = ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("BlackHole");
        Ship ship = LoadMission();
        EngineLoop.LoadObjects(() =>
        {
            // Every area and mood trigger on the music rules is set, each to its own named asset.
            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            foreach (string t in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_areaIsHuman", "m_onReturnJourneyGood", "m_goingBadly" })
            {
                rules.Set(t, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(t));
            }
            rig = new GameObject("BlackHoleCameraRig").transform;
            // The black hole's camera rig starts inactive. When it becomes active, that marks the
            // moment the ship is lost.
            rig.gameObject.SetActive(false);
            blackHole = Host.Add<BlackHoleGravitation>("BlackHole").Set("m_rumbler", Host.Add<Rumbler>("BlackHoleRumble")).Set("m_initialNormalCountdown", 1f)
                .Set("m_maxSpeedIncreaseEnginePower", 2f).Set("m_shipAccelerationRate", 2f).Set("m_blackHoleCameraRig", rig)
                .Set("m_blackHoleCamera", Host.Add<Cinemachine.CinemachineVirtualCamera>("BlackHoleCamera")).Set("m_musicTrigger", trigger);
            // The black hole sits 100 along x from the ship, which starts at the origin.
            blackHole.transform.position = new Vector3(100f, 0f, 0f);
        });

        // The countdown: a second of grace in which the ship does not move.
        EngineLoop.Frames(30);
        Assert.Equal(Vector3.zero, ship.Systems.transform.position);
        Assert.Contains("SHIP_STRAIN", WingroveRoot.PostedEventNames);

        // Then the pull grows at 2 a second until it passes 2: the ship is lost to the black hole.
        Assert.True(EngineLoop.RunUntil(() => rig.gameObject.activeSelf, 60 * 3));
        // The pull has moved the ship toward the black hole along x, with no drift in z.
        Assert.True(ship.Systems.transform.position.x > 0f);
        Assert.Equal(0f, ship.Systems.transform.position.z, 3);
        // Losing the ship this way unlocks the achievement, which is why LoadSystems adds the
        // achievement system.
        Assert.True(AchievementSystem.Instance.GetAchievement("Spaghettification").IsUnlocked());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
