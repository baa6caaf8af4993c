using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Parts of jobs 23–26: a crewman ordered by a click to repair a broken
/// system or to put out a fire with an extinguisher he takes from a rack; a crewman catching fire;
/// the proximity scanner at the comms station; hazardous areas and area radiation acting on the
/// spawned crew. The crew's mission scene from CrewScene, as CrewStationsItemsTests has it (the crew
/// spawned from the save, clicks through the camera and the mouse filter), its ship also holding a
/// room, a fire grid and what each test adds.
[Collection("engine")]
public class CrewRepairScannerTests : System.IDisposable
{
    private readonly AreaData m_startArea;
    private readonly CrewRoleTypeData m_pilot, m_engineer;
    private Camera m_camera;
    private ShipSystems m_ship;
    private GameObject m_atRest;
    private OnBoardCombatShipTacticalGrid m_grid;
    private OnBoardCombatShipTacticalGrid.ShipGridSquare[] m_squares;
    private ContextControl m_context;
    private System.Action m_sceneExtras; // what the scene holds besides the crew (created last)

    public CrewRepairScannerTests()
    {
        Host.Reset("Mission");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
        m_startArea = ScriptableObject.CreateInstance<AreaData>().Named("Area_Start").Set("m_paths", new AreaData[0]);
        AreaData area = m_startArea;
        m_startArea.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_Start", go => go.AddComponent<AreaInformation>()
            .Set("m_area", area).Set("m_waypoints", new List<HyperspaceWaypoint>()).Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")))
            .Set("m_environmentalObject", Planet(go.transform))));
        m_pilot = CrewScene.Role("CrewRole_Pilot");
        m_engineer = CrewScene.Role("CrewRole_Engineer");
    }

    // The area's main environmental object, far along +x.
    private static GameObject Planet(Transform area)
    {
        GameObject planet = Host.Empty("Planet", area);
        planet.transform.localPosition = new Vector3(100, 0, 0);
        return planet;
    }

    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    // ---- The crew avatar prefab: CrewScene's, its grabbable found by the mission's object locator
    // and its own fire added. ----
    private static GameObject CrewAvatarPrefab()
    {
        GameObject prefab = CrewScene.CrewAvatarPrefab();
        Transform root = prefab.transform;
        CharacterAvatar avatar = prefab.GetComponent<CharacterAvatar>();
        TractorBeamGrabbableObject grabbable = root.Find("Grabbable").GetComponent<TractorBeamGrabbableObject>();
        grabbable.Set("m_objectLocator", grabbable.gameObject.AddComponent<MissionObjectLocator>());
        // The crew's own fire, on the trigger a fire's damage collider feels and an extinguisher's spray finds.
        CharacterTrigger trigger = Host.Add<CharacterTrigger>("Trigger", root).Set("m_characterAvatar", avatar).Set("m_movementController", prefab.GetComponent<CharacterMovementController>());
        trigger.gameObject.AddComponent<CapsuleCollider>();
        avatar.Set("m_fireController", trigger.gameObject.AddComponent<CharacterFireController>().Set("m_character", avatar).Set("m_fireFX", FireEffect(root))
            .Set("m_fireNode", Host.Empty("FireNode", root).transform).Set("m_firePositionTrack", root));
        avatar.Set("m_tractorBeamObject", grabbable);
        return prefab;
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadMission()
    {
        MissionData mission = MissionSetup.OneAreaMission(m_startArea);
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems(withSystemData: true, addSystems: systems =>
        {
            systems.AddComponent<AchievementSystem>();
            systems.AddComponent<RumbleMixer>();
            systems.AddComponent<ControllerRumble>().Set("m_rumbleMixerHit", Host.Add<Rumbler>("RumbleHit", systems.transform));
        }));
        CrewScene.RegisterCrewCatalogues(new[] { m_pilot, m_engineer });
        SaveTypeAccess.Instance.GetCampaignData().New();
        SaveTypeAccess.Instance.GetSystemData().New();
        // The briefing's crew: one of each role.
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_pilot));
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_engineer));
        EngineLoop.LoadObjects(() =>
        {
            CrewScene.MissionObjects scene = CrewScene.AddMissionObjects(mission, CrewAvatarPrefab, shipMotionController: true, uiCamera: true, fitShip: FitShip);
            m_camera = scene.Camera;
            m_ship = scene.Ship;
            m_atRest = scene.SystemsAtRest;
            m_context = Object.FindObjectOfType<ContextControl>();
            if (m_sceneExtras != null) m_sceneExtras();
        });
    }

    // The deck's squares (kept for the fires' room), each with an empty list of the damageable
    // colliders a fire on it burns; no power conduits; the gravity generator and atmosphere purge at rest.
    private void FitShip(CrewScene.MissionObjects s)
    {
        m_grid = s.Ship.GetComponentInChildren<OnBoardCombatShipTacticalGrid>();
        m_grid.Set("m_grid", m_squares = CrewScene.DeckGrid());
        foreach (OnBoardCombatShipTacticalGrid.ShipGridSquare square in m_squares)
        {
            square.m_damageableColliders = new List<DamageableCollider>();
        }
        GameObject atRest = s.SystemsAtRest;
        s.Ship.Set("m_allPowerConduits", new PowerConduitInteractive[0])
            .Set("m_gravityGenerator", atRest.AddComponent<ShipGravityGenerator>().Set("m_shipSystemHealth", atRest.AddComponent<ShipSystemHealth>()))
            .Set("m_purgeSystem", atRest.AddComponent<ShipPurgeAtmosphereSystem>());
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    private static FireEffectController FireEffect(Transform parent)
    {
        FireEffectController fx = Host.Add<FireEffectController>("FireFX", parent);
        return fx.Set("m_smoulderEffect", Host.Add<ParticleSystem>("Smoulder", fx.transform)).Set("m_bigFireEffect", Host.Add<ParticleSystem>("Big", fx.transform))
            .Set("m_putOutEffect", Host.Add<ParticleSystem>("PutOut", fx.transform)).Set("m_audioVoice", fx.gameObject.AddComponent<WingroveAudioVoice>());
    }

    // A clickable item on the deck, with the spot the crewman walks to beside it.
    private T Clickable<T>(string name, Vector3 at) where T : InteractiveItem
    {
        T item = Host.Add<T>(name, m_ship.transform);
        item.transform.localPosition = at;
        item.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.5f, 0.8f);
        InteractionPosition spot = Host.Add<InteractionPosition>("Spot", item.transform);
        spot.transform.localPosition = new Vector3(0, 0, -1);
        return item.Set("m_selectableItem", Selectable(item.gameObject)).Set("m_interactionStartPositions", new[] { spot });
    }

    private static InteractiveItemUISelectable Selectable(GameObject go)
    {
        return go.AddComponent<InteractiveItemUISelectable>().Set("m_outlineMesh", Host.Add<FlashManager>("Outline", go.transform).Set("m_renderers", new Renderer[0]))
            .Set("m_hotkeyButtons", new UIInteractionStack.PressedButton[0]);
    }

    private CharacterAvatar SpawnAndSelect(int index)
    {
        LoadMission();
        // The crew spawn in the first frame and start in the next.
        EngineLoop.Frames(2);
        ContextControl.Instance.SelectCrewCharacter(Crew[index]);
        return Crew[index];
    }

    // ---- Job 24: a broken system and its repair point. ----
    private static readonly CrewSkillAbilityFloat RepairSkill = ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Set("m_identifier", "Skill_Repair");

    private ShipSystemHealth ShipSystem(string name)
    {
        ShipSystemHealth health = Host.Add<ShipSystemHealth>(name, m_ship.transform);
        health.Set("m_maxHealth", 100f).Set("m_damageable", health.gameObject.AddComponent<DamageableStandard>())
            .Set("m_damageFlash", health.gameObject.AddComponent<DamageFlash>().Set("m_flashManager", health.gameObject.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0])))
            .Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]).Set("m_destroyAudioEvent", name.ToUpper() + "_DESTROYED")
            .Set("m_voice", health.gameObject.AddComponent<WingroveAudioVoice>()).Set("m_motionControl", m_ship.GetComponentInChildren<PlayerShipMotionControl>(true));
        return health;
    }

    private RepairableInteractiveItem RepairPoint(ShipSystemHealth system, Vector3 at)
    {
        GameObject overlay = EngineLoop.BuildPrefab("RepairOverlay", go =>
        {
            go.AddComponent<ShipSystemOverlayWithProgress>().Set("m_enabledHierarchy", Host.Add<SetActiveWrapper>("Enabled", go.transform))
                .Set("m_normalHierarchy", Host.Add<SetActiveWrapper>("Normal", go.transform)).Set("m_isBeingRepairedHierarchy", Host.Add<SetActiveWrapper>("Repairing", go.transform))
                .Set("m_progressBar", Host.Add<tk2dRadialSprite>("Progress", go.transform));
            go.AddComponent<TrackUIElementToWorldObject>();
        });
        return Clickable<RepairableInteractiveItem>(system.name + "Repair", at).Set("m_healthSystem", system).Set("m_repairTimeSecondsStandard", 2f)
            .Set("m_repairOverlayPrefab", overlay).Set("m_repairSkill", RepairSkill);
    }

    // A hit as a projectile's impact passes it on to the collider it struck.
    private static void Hit(ShipSystemHealth system, float damage)
    {
        DamageableCollider collider = system.GetComponent<DamageableStandard>();
        DamageableCollider.DamageHitInfo hit = new DamageableCollider.DamageHitInfo { m_sourcePosition = collider.transform.position, m_surfaceNormal = Vector3.up };
        collider.DoDirectDamage(ref hit, new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard, 0f, damage, damage,
            DamageInformation.DamageTeam.All, DamageInformation.EffectHintType.NoEffect));
    }

    [Fact]
    public void ACrewmanClickedOntoABrokenSystemWalksToItRepairsItAndTheRepairPointGoesQuiet()
    {
        ShipSystemHealth oxygen = null;
        RepairableInteractiveItem repair = null;
        m_sceneExtras = () => repair = RepairPoint(oxygen = ShipSystem("Oxygen"), new Vector3(3, 0, 3));
        CharacterAvatar engineer = SpawnAndSelect(1);
        Hit(oxygen, 150f);
        EngineLoop.Frame();
        Assert.True(oxygen.IsDestroyed());

        CrewScene.ClickAt(m_camera, new Vector3(3, 0.5f, 3));
        Assert.False(engineer.GetInstructionRunner().IsIdle());
        Assert.Equal(1, repair.GetNumCurrentContracts());
        // He walks to the spot and works: the panel shows the repair's progress.
        Assert.True(EngineLoop.RunUntil(() => engineer.GetInMissionController().IsActionInProgress(), 600));
        Assert.True(EngineLoop.RunUntil(() => !oxygen.IsDestroyed(), 60 * 3));
        EngineLoop.Frame();
        Assert.True(engineer.GetInstructionRunner().IsIdle());
        Assert.False(engineer.GetInMissionController().IsActionInProgress());
        Assert.Equal(0, repair.GetNumCurrentContracts());
        Assert.Null(repair.GetInteraction(engineer));
        Assert.Equal(1, AchievementSystem.Instance.GetUserStat("NumberOfRepairs").GetValue());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 25: one room over the whole deck, its fires, and an extinguisher on a rack. ----
    private OnBoardFireManager Fires()
    {
        ShipRoomArea room = Host.Add<ShipRoomArea>("Room", m_ship.transform);
        room.gameObject.AddComponent<BoxCollider>().size = new Vector3(10f, 2f, 10f);
        ShipRoomAtmosphere air = Host.Add<ShipRoomAtmosphere>("RoomAir", room.transform).Set("m_room", room);
        room.Set("m_atmosphere", air).Set("m_connections", new ShipRoomArea.ShipRoomConnection[0]).Set("m_externalDoors", new ShipExternalDoor[0])
            .Set("m_roomPosition", room.transform);
        foreach (OnBoardCombatShipTacticalGrid.ShipGridSquare square in m_squares)
        {
            square.m_relatedRoom = room;
        }
        ShipEnvironmentalControlSystem environment = Host.Add<ShipEnvironmentalControlSystem>("Environment", m_ship.transform).Set("m_shipSystems", m_ship)
            .Set("m_systemHealth", ShipSystem("Oxygen"));
        // A fire grows full in 1 s and does not spread; it can be clicked, with the spot
        // to stand at beside it.
        GameObject firePrefab = EngineLoop.BuildPrefab("FirePiece", go =>
        {
            OnBoardFirePiece piece = go.AddComponent<OnBoardFirePiece>();
            go.AddComponent<SphereCollider>();
            InteractionPosition spot = Host.Add<InteractionPosition>("Spot", go.transform);
            spot.transform.localPosition = new Vector3(0, 0, -1);
            piece.Set("m_fireIncreaseAmount", 1f).Set("m_fireDecreaseOxygenSpeed", 2f).Set("m_timeToSpawnOtherFire", 1000f)
                .Set("m_fireInteractive", go.AddComponent<FireInteractive>().Set("m_firePiece", piece).Set("m_selectableItem", Selectable(go)).Set("m_interactionStartPositions", new[] { spot }))
                .Set("m_effectController", FireEffect(go.transform));
        });
        OnBoardFireManager fires = Host.Add<OnBoardFireManager>("Fires", m_ship.transform).Set("m_onBoardGrid", m_grid).Set("m_environmentalControl", environment)
            .Set("m_fireFX", firePrefab).Set("m_audioVoice", Host.Add<WingroveAudioVoice>("FireVoice")).Set("m_balance", Host.Add<BalanceReactionInfluencer>("FireBalance"));
        // The crew's speech triggers answer "fire spotted"; their own checks of the whole ship are at rest.
        Host.Add<CrewMiscSpeechTriggers>("SpeechTriggers").enabled = false;
        m_ship.Set("m_fireManager", fires).Set("m_environmentControls", environment).Set("m_roomLookup", Host.Add<ShipRoomLookup>("Rooms", m_ship.transform).Set("m_allRooms", new[] { room }));
        return fires;
    }

    // An extinguisher as its ship upgrade slot spawns it: onto the slot's rack, in the first of its
    // two places.
    private CarryableItem ExtinguisherOnRack(Vector3 at)
    {
        ShipUpgradeSystemReference slot = Host.Add<ShipUpgradeSystemReference>("RackSlot", m_ship.transform).Set("m_slotReference", "Rack");
        slot.transform.localPosition = at;
        InteractionPosition rackSpot = Host.Add<InteractionPosition>("Spot", slot.transform);
        rackSpot.transform.localPosition = new Vector3(0, 0, -1);
        slot.gameObject.AddComponent<EquipmentRack>().Set("m_equipmentPositions", new[] { Host.Empty("Place1", slot.transform).transform, Host.Empty("Place2", slot.transform).transform })
            .Set("m_selectableTransformMove", Host.Empty("RackHighlight", slot.transform).transform).Set("m_interactionStartPositions", new[] { rackSpot });

        CarryableItem item = Host.Add<CarryableItem>("Extinguisher", m_ship.transform);
        Transform t = item.transform;
        item.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1f, 0.5f);
        Rigidbody body = item.gameObject.AddComponent<Rigidbody>();
        ShipUpgradeSpawnedBySystem spawnedBy = item.gameObject.AddComponent<ShipUpgradeSpawnedBySystem>();
        spawnedBy.SetSpawnedBy(slot); // what the slot does for what it spawns
        MeshRenderer look = Host.Add<MeshRenderer>("Look", t);
        InteractionPosition itemSpot = Host.Add<InteractionPosition>("Spot", t);
        itemSpot.transform.localPosition = new Vector3(0, 0, -1);
        item.Set("m_category", CarryableItem.CarryableItemCategory.FireExtinguisher).Set("m_selectableItem", Selectable(item.gameObject))
            .Set("m_interactionStartPositions", new[] { itemSpot }).Set("m_renderer", look).Set("m_sharedMaterial", new Material(Shader.Find("Item"))).Set("m_rigidBody", body)
            .Set("m_physicsEnabledTransform", Host.Empty("Physics", t)).Set("m_hoverWithinCylinderTransform", Host.Empty("Hover", t).transform)
            .Set("m_handOffsetTransform", Host.Empty("HandOffset", t).transform).Set("m_rackAttackTransform", Host.Empty("RackOffset", t).transform)
            .Set("m_spawnedBySystem", spawnedBy).Set("m_itemDroppedOnBoardHierarchy", Host.Empty("Dropped", t)).Set("m_softColliderHierarchy", Host.Empty("Soft", t))
            .Set("m_namedPointable", item.gameObject.AddComponent<HintArrowNamedPointable>()).Set("m_flashManager", Host.Add<FlashManager>("Flash", t).Set("m_renderers", new Renderer[0]))
            .Set("m_yDropCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("m_dropBounceTime", 0.5f).Set("m_rotationCompleteAt", 1f);
        item.gameObject.AddComponent<FireExtinguisher>().Set("m_carryable", item).Set("m_particleSystem", Host.Add<ParticleSystem>("Spray", t))
            .Set("m_nozzlePosition", Host.Empty("Nozzle", t).transform).Set("m_coneAngleDeg", 30f).Set("m_fireExtinguishTime", 0.5f).Set("m_spawnedBySystem", spawnedBy)
            .Set("m_audioVoice", item.gameObject.AddComponent<WingroveAudioVoice>()).Set("m_audioEventStart", "EXTINGUISHER_START").Set("m_audioEventStop", "EXTINGUISHER_STOP");
        return item;
    }

    [Fact]
    public void ACrewmanTakesAnExtinguisherFromTheRackAndClickedOntoAFireSpraysItOut()
    {
        OnBoardFireManager fires = null;
        CarryableItem extinguisher = null;
        m_sceneExtras = () =>
        {
            fires = Fires();
            extinguisher = ExtinguisherOnRack(new Vector3(-3, 0, 3));
        };
        CharacterAvatar engineer = SpawnAndSelect(1);
        Assert.NotNull(extinguisher.GetComponentInParent<ShipUpgradeSystemReference>());

        CrewScene.ClickAt(m_camera, new Vector3(-3, 0.5f, 3));
        Assert.True(EngineLoop.RunUntil(() => engineer.GetInstructionRunner().IsIdle(), 600));
        Assert.Same(extinguisher, engineer.GetInMissionController().GetCurrentCarriedItem());

        // A fire at (3, 0, 0); clicked, he walks beside it and sprays until it is out.
        Assert.True(fires.SpawnFire(8, 5));
        OnBoardFirePiece fire = fires.GetFireAt(8, 5);
        EngineLoop.Frame();
        CrewScene.ClickAt(m_camera, new Vector3(3, 0.2f, 0));
        Assert.False(engineer.GetInstructionRunner().IsIdle());
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("EXTINGUISHER_START"), 600));
        Assert.True(EngineLoop.RunUntil(() => !fire.IsOnFire(), 60 * 5));
        // He keeps spraying the dying fire until it is cleared (2 s), then stops.
        Assert.True(EngineLoop.RunUntil(() => engineer.GetInstructionRunner().IsIdle(), 60 * 3));
        Assert.Equal(0, fires.GetFireCount());
        Assert.Contains("EXTINGUISHER_STOP", WingroveRoot.PostedEventNames);

        // A second fire put out: each fire counts once, in his stats and in the game's.
        Assert.True(fires.SpawnFire(4, 5));
        EngineLoop.Frame();
        CrewScene.ClickAt(m_camera, new Vector3(-1, 0.2f, 0));
        Assert.True(EngineLoop.RunUntil(() => fires.GetFireCount() == 0, 60 * 8));
        Assert.Equal(2, AchievementSystem.Instance.GetUserStat("FiresExtinguished").GetValue());
        Assert.Equal(2, engineer.GetCrewMemberData().GetStats().GetFiresExtinguished().Get());

        // A fire on a square outside any room, at (3, 0, 3), is sprayed out the same way and counts.
        m_grid.GetGridSquare(8, 8).m_relatedRoom = null;
        Assert.True(fires.SpawnFire(8, 8));
        EngineLoop.Frame();
        CrewScene.ClickAt(m_camera, new Vector3(3, 0.2f, 3));
        Assert.False(engineer.GetInstructionRunner().IsIdle());
        Assert.True(EngineLoop.RunUntil(() => fires.GetFireCount() == 0, 60 * 8));
        Assert.Equal(3, AchievementSystem.Instance.GetUserStat("FiresExtinguished").GetValue());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A full fire's damage collider burning a crewman standing in it, for a number of seconds.
    private static void StandInFire(params CharacterAvatar[] crew)
    {
        foreach (CharacterAvatar crewman in crew)
        {
            crewman.GetFireController().TakeFireDamage(1f);
        }
        EngineLoop.Frame();
    }

    [Fact]
    public void ACrewmanInFlamesCatchesFireAndOneCarryingAnExtinguisherDoesNotButPutsHimOut()
    {
        CarryableItem extinguisher = null;
        m_sceneExtras = () =>
        {
            Fires();
            extinguisher = ExtinguisherOnRack(new Vector3(-3, 0, 3));
        };
        CharacterAvatar engineer = SpawnAndSelect(1), pilot = Crew[0];
        CrewScene.ClickAt(m_camera, new Vector3(-3, 0.5f, 3));
        Assert.True(EngineLoop.RunUntil(() => engineer.GetInstructionRunner().IsIdle(), 600));
        Assert.Same(extinguisher, engineer.GetInMissionController().GetCurrentCarriedItem());

        // Both stand in flames: at full intensity the pilot catches fire after 5 s and burns; the
        // engineer, holding the extinguisher, does not.
        for (int frame = 0; frame < 60 * 5 + 5; frame++)
        {
            StandInFire(pilot, engineer);
        }
        Assert.True(pilot.GetFireController().IsOnFire());
        Assert.False(engineer.GetFireController().IsOnFire());
        float burning = pilot.GetHealthState().GetCurrentHealthTotal();
        EngineLoop.Frames(60);
        Assert.True(pilot.GetHealthState().GetCurrentHealthTotal() < burning);

        // The extinguisher panel's button: the engineer goes to the nearest fire, the pilot, and
        // sprays him out.
        engineer.GetInstructionRunner().QueueAction(new CharacterInstructionExtinguishFire(engineer, false), true);
        Assert.True(EngineLoop.RunUntil(() => !pilot.GetFireController().IsOnFire(), 60 * 5));
        Assert.Equal(1, SaveTypeAccess.Instance.GetCampaignData().GetData().GetStats().GetCrewExtinguished().Get());
        Assert.True(EngineLoop.RunUntil(() => engineer.GetInstructionRunner().IsIdle(), 60));
        Assert.Contains("EXTINGUISHER_STOP", WingroveRoot.PostedEventNames);
        Assert.Equal(CharacterHealthState.CharacterState.Normal, pilot.GetHealthState().GetCurrentState());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Jobs 23 and 26: hazards of the area acting on every crewman the spawner lists. ----
    [Fact]
    public void AHazardousAreaTearsACrewmanOffTheHullAndAreaRadiationHurtsEveryCrewmanWhileEnabled()
    {
        AreaRadiationSource radiation = null;
        m_sceneExtras = () =>
        {
            Host.Add<HazardousArea>("Hazard").Set("m_detachCrewmembersFromEngines", true).Set("m_pullTowardEnvironmentObject", true).Set("m_pullAcceleration", 2f);
            radiation = Host.Add<AreaRadiationSource>("Radiation").Set("m_strength", 1f).Set("m_damageEnabled", false);
        };
        LoadMission();
        EngineLoop.Frames(2);
        CharacterAvatar pilot = Crew[0], engineer = Crew[1];

        // The engineer climbs out on the hull, as an external repair puts him: he is torn off and
        // drifts towards the planet; 3 s later he is lost, dead outright.
        engineer.GetMovementController().SetExternalLaddering();
        EngineLoop.Frame();
        Assert.Equal(CharacterMovementController.MovementMode.ExternalLoose, engineer.GetMovementController().GetCurrentMovementMode());
        Assert.True(pilot.GetMovementController().IsOnBoardShip());
        float startX = engineer.transform.position.x;
        Assert.True(EngineLoop.RunUntil(() => engineer.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead, 60 * 4));
        Assert.True(engineer.transform.position.x > startX + 5f, engineer.transform.position.ToString());
        Assert.Equal(CharacterHealthState.CharacterState.Normal, pilot.GetHealthState().GetCurrentState());
        Assert.Equal(100f, pilot.GetHealthState().GetCurrentHealthTotal());

        // Radiation switched on reaches the pilot wherever he stands: 1 a second at a rate of 2.
        radiation.SetDamageEnabled(true);
        EngineLoop.Frames(60);
        Assert.InRange(pilot.GetHealthState().GetCurrentHealthTotal(), 97.9f, 98.1f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 23: the proximity scanner over the comms station. ----
    private static object ScannerValues(float range)
    {
        object values = System.Activator.CreateInstance(typeof(ShipProximityScanner).GetNestedType("ProximityScannerValues", System.Reflection.BindingFlags.NonPublic));
        return values.Set("m_maxRadarRange", range).Set("m_detectionDistance", range).Set("m_pingDelay", 1f).Set("m_pingSpreadTime", 1f).Set("m_fadeDelay", 2f);
    }

    private static ShipProximityScannerObject Blippable(string name, Vector3 at)
    {
        ShipProximityScannerObject thing = Host.Add<ShipProximityScannerObject>(name);
        thing.transform.position = at;
        return thing.Set("m_pulseGradient", ScriptableObject.CreateInstance<ReusableGradient>().Set("m_gradient", new Gradient()));
    }

    [Fact]
    public void TheProximityScannerRunsWhileTheCommsStationIsMannedAndPingsWhatIsInRange()
    {
        CommsStation comms = null;
        ShipProximityScanner scanner = null;
        Transform blips = null;
        GameObject active = null, inactive = null;
        m_sceneExtras = () =>
        {
            comms = Host.Add<CommsStation>("Comms", m_atRest.transform).Set("m_stationType", ShipStations.StationType.Comms).Set("m_skillEffects", new SkillEffectEnabler[0]);
            m_atRest.GetComponent<ShipStations>().Set("m_commsStation", comms);
            Host.Add<TargetManager>("TargetManager");
            m_camera.gameObject.AddComponent<Cinemachine.CinemachineBrain>();
            GameObject blip = EngineLoop.BuildPrefab("Blip", go => go.AddComponent<ShipProximityScannerBlip>().Set("m_transform", go.transform)
                .Set("m_lineTransform", Host.Empty("Line", go.transform).transform).Set("m_sprite", Host.Add<tk2dSprite>("Sprite", go.transform)).Set("m_line", Host.Add<tk2dSlicedSprite>("Stalk", go.transform)));
            Mesh disc = new Mesh { vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f) } };
            disc.RecalculateBounds(); // as imported
            MeshFilter display = Host.Add<MeshFilter>("RadarDisc");
            display.sharedMesh = disc;
            scanner = Host.Add<ShipProximityScanner>("Scanner");
            Transform t = scanner.transform;
            blips = Host.Empty("Blips", t).transform;
            active = Host.Empty("Active", t);
            inactive = Host.Empty("Inactive", t);
            scanner.Set("m_activeHierarchy", active).Set("m_inactiveHierarchy", inactive).Set("m_alertBorder", Host.Empty("Alert", t)).Set("m_blipPrefab", blip)
                .Set("m_shipModelTransform", Host.Empty("ShipModel", t).transform).Set("m_blipParent", blips).Set("m_proximityMeshFilter", display)
                .Set("m_pingTransform", Host.Empty("Ping", t).transform).Set("m_enemiesIncoming", Host.Add<SetActiveWrapper>("Incoming", t))
                .Set("m_minSkillValues", ScannerValues(50f)).Set("m_maxSkillValues", ScannerValues(50f))
                .Set("m_scannerSkill", ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Set("m_identifier", "Skill_Scanner"));
            m_context.Set("m_scanner", scanner);
            Blippable("Derelict", new Vector3(0, 0, 20));
            Blippable("FarAway", new Vector3(0, 0, 80));
        };
        LoadMission();
        EngineLoop.Frames(2);
        Assert.False(active.activeSelf);
        Assert.True(inactive.activeSelf);

        // Manned: the display is on; within the first ping (1 s wait, 1 s sweep) the derelict 20
        // ahead shows, a fifth of the way out on the disc of radius 0.5; the far one is out of range.
        comms.SetImmediateInStation(Crew[0]);
        EngineLoop.Frame();
        Assert.True(active.activeSelf);
        Assert.False(inactive.activeSelf);
        Assert.Equal(1, blips.childCount);
        Transform derelictBlip = blips.GetChild(0);
        Assert.True(EngineLoop.RunUntil(() => derelictBlip.Find("Sprite").gameObject.activeSelf, 60 * 3));
        Assert.True(Vector3.Distance(new Vector3(0, 0, 0.2f), derelictBlip.localPosition) < 0.01f, derelictBlip.localPosition.ToString());

        comms.StartLeavingStation(Crew[0]);
        comms.FinishLeavingStation(Crew[0]);
        EngineLoop.Frame();
        Assert.False(active.activeSelf);
        Assert.True(inactive.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
