using System.Collections.Generic;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Parts of jobs 17, 27 and 28: carrying items, the crew's default behaviour,
/// medkits, revive, the defibrillator, the medical bay, passengers. The crew's mission scene of
/// CrewScene, the deck one room; the avatars are CrewScene's armed crew avatar (target finder and
/// fire controller) with a defibrillator pack and revive point added.
[Collection("engine")]
public class CrewItemsMedicinePassengersTests : System.IDisposable
{
    private readonly AreaData m_startArea;
    private readonly CrewRoleTypeData m_pilot, m_engineer, m_passenger;
    private Camera m_camera;
    private ShipSystems m_ship;
    private System.Action m_sceneExtras; // what the scene holds besides the crew (created last)
    private ShipStations m_stations;
    private ShipRoomArea m_room;
    private GameObject m_medkitPanel;
    private PassengerSpawner m_passengers;
    private bool m_holsterDefibrillator; // the crew's standard holster item is a defibrillator

    public CrewItemsMedicinePassengersTests()
    {
        Host.Reset("Mission");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
        m_pilot = CrewScene.Role("CrewRole_Pilot");
        m_engineer = CrewScene.Role("CrewRole_Engineer");
        m_passenger = CrewScene.Role("CrewRole_Passenger");
    }

    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    // ---- The crew avatar prefab: CrewScene's, with the parts the medicine reads. ----
    private static SetActiveWrapper Toggle(string name, Transform parent)
    {
        return Host.Add<SetActiveWrapper>(name, parent);
    }

    // The progress overlay shown over a crewman being revived.
    private static GameObject HealOverlayPrefab()
    {
        return EngineLoop.BuildPrefab("HealOverlay", root =>
        {
            root.AddComponent<TrackUIElementToWorldObject>();
            root.AddComponent<ShipSystemOverlayWithProgress>().Set("m_enabledHierarchy", Toggle("On", root.transform)).Set("m_normalHierarchy", Toggle("Normal", root.transform))
                .Set("m_isBeingRepairedHierarchy", Toggle("Progress", root.transform)).Set("m_progressBar", Host.Add<tk2dRadialSprite>("Bar", root.transform));
        });
    }

    // CrewScene's crew avatar, fighting boarders, with the crew's animator controller, a defibrillator
    // pack and the revive point; a passenger's default behaviour is the passenger's own instead of
    // the crewman's.
    private static GameObject CharacterPrefab(string name, bool passenger)
    {
        GameObject overlay = HealOverlayPrefab();
        GameObject prefab = CrewScene.CrewAvatarPrefab(armed: true, animatorController: CrewScene.CharacterController());
        prefab.name = name;
        CharacterAvatar avatar = prefab.GetComponent<CharacterAvatar>();
        if (passenger)
        {
            Object.DestroyImmediate(prefab.GetComponent<CrewmemberDefaultBehaviour>());
            prefab.AddComponent<PassengerDefaultBehaviour>().Set("m_avatar", avatar).Set("m_animator", prefab.GetComponent<Animator>());
        }
        CharacterInteractiveRevive revive = Host.Add<CharacterInteractiveRevive>("Revive", prefab.transform).Set("m_characterSelf", avatar)
            .Set("m_healOverlayPrefab", overlay).Set("m_interactionStartPositions", new[] { Host.Add<InteractionPosition>("ReviveSpot", prefab.transform) });
        avatar.Set("m_defibrillator", prefab.AddComponent<CharacterDefibrillatorPack>().Set("m_avatar", avatar)).Set("m_healInteractive", revive);
        return prefab;
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    /// The mission scene (CrewScene's), the ship's deck a 10 x 10 floor at the origin seen from a
    /// camera above; the main camera is the UI camera too, the station panels hold the medkit's, and
    /// the passenger spawner comes after the mission manager.
    private void LoadMission()
    {
        MissionData mission = MissionSetup.OneAreaMission(m_startArea);
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems());
        // Passengers get half again the starting health at this difficulty.
        CrewScene.RegisterCrewCatalogues(new[] { m_pilot, m_engineer }, () => ScriptableObject.CreateInstance<GameDifficultySettings>()
            .Set("m_difficultySettings", new[] { new GameDifficultySettings.DifficultySetting { m_passengerHealthMultiplier = 1.5f } }));
        m_passenger.AddToCatalogue();
        if (m_holsterDefibrillator)
        {
            CrewEquipmentCatalogue.Instance.GetByNameAndType(CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem, "CrewEquipment_HolsterItem_Standard")
                .Set("m_holsterItemDetails", ScriptableObject.CreateInstance<CrewEquipmentHolsterItemDefibrillator>());
        }
        SaveTypeAccess.Instance.GetCampaignData().New();
        // The briefing's crew: one of each role.
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_pilot));
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_engineer));
        EngineLoop.LoadObjects(() =>
        {
            CrewScene.MissionObjects scene = CrewScene.AddMissionObjects(mission, () => CharacterPrefab("Crewman", false), shipMotionController: true, fitShip: FitShip);
            m_camera = scene.Camera;
            m_ship = scene.Ship;
            GameObject.Find("ContextControl").GetComponent<ContextControl>().Set("m_main2DUICamera", m_camera);
            GameObject.Find("StationPanels").GetComponent<StationPanelSwitcher>().Set("m_allStationPanels", new[] { m_medkitPanel = MedkitPanel() });
            m_passengers = Host.Add<PassengerSpawner>("Passengers").Set("m_passengerPrefab", CharacterPrefab("Passenger", true))
                .Set("m_passengerRoleType", m_passenger).Set("m_passengerAppearences", new CrewMemberDataScriptableObject[0]);
            if (m_sceneExtras != null) m_sceneExtras();
        });
    }

    // What the ship holds besides CrewScene's deck: grid squares that each see themselves (where a
    // dropped item lands), no passenger seats until a test adds them, the deck one room, the loose
    // items' parent, gravity and the purge system.
    private void FitShip(CrewScene.MissionObjects s)
    {
        OnBoardCombatShipTacticalGrid.ShipGridSquare[] squares = CrewScene.DeckGrid();
        foreach (OnBoardCombatShipTacticalGrid.ShipGridSquare square in squares) square.m_lineOfSightToThisPositions = new[] { new Vector2Int(square.m_gridX, square.m_gridZ) };
        s.Ship.GetComponentInChildren<OnBoardCombatShipTacticalGrid>().Set("m_grid", squares);
        GameObject atRest = s.SystemsAtRest;
        m_stations = atRest.GetComponent<ShipStations>()
            .Set("m_passengerStations", new PassengerSeatStation[0]).Set("m_passengerSeatHierarchy", Host.Empty("PassengerSeats", s.Ship.transform));
        // The deck is one room, a corridor (no fire manager watches it). Its box, which sizes its
        // air, lies under the deck out of the clicks' way.
        m_room = Host.Add<ShipRoomArea>("Room", s.Ship.transform);
        m_room.transform.localPosition = new Vector3(0, -10, 0);
        m_room.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 3, 10);
        m_room.Set("m_roomPosition", s.Ship.transform).Set("m_isCorridor", true).Set("m_connections", new ShipRoomArea.ShipRoomConnection[0])
            .Set("m_externalDoors", new ShipExternalDoor[0]).Set("m_atmosphere", Host.Add<ShipRoomAtmosphere>("Air", m_room.transform).Set("m_room", m_room))
            .Set("m_lighting", atRest.AddComponent<ShipRoomLighting>());
        s.Ship.Set("m_looseItemsTransform", Host.Empty("LooseItems", s.Ship.transform).transform)
            .Set("m_gravityGenerator", atRest.AddComponent<ShipGravityGenerator>()).Set("m_purgeSystem", atRest.AddComponent<ShipPurgeAtmosphereSystem>());
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    // ---- Items: a medkit, the rack it hangs on, and the panel shown while one is carried. ----
    private class Label : TextSetter
    {
        public override void SetText(ProcessedLanguageData.ProcessedString text) { }
    }

    private static StandardButton Button(string name, Transform parent)
    {
        StandardButton button = Host.Add<StandardButton>(name, parent);
        GameObject text = Host.Empty("Text", button.transform);
        return button.Set("m_textSetter", text.AddComponent<Label>()).Set("m_textSetterBumpNode", text.transform)
            .Set("m_backgroundSprite", button.gameObject.AddComponent<tk2dSprite>()).Set("m_hoverHierarchy", Host.Empty("Hover", button.transform));
    }

    // The panel a carried medkit names: heal yourself, or go and revive the nearest downed crewman.
    private static GameObject MedkitPanel()
    {
        CarryableItemPanel panel = Host.Add<CarryableItemPanel>("CarryableItemPanelMedkit");
        panel.gameObject.AddComponent<HealSelfButton>().Set("m_panel", panel).Set("m_button", Button("HealSelf", panel.transform));
        panel.gameObject.AddComponent<HealCrewmemberButton>().Set("m_panel", panel).Set("m_button", Button("HealOther", panel.transform));
        return panel.gameObject;
    }

    // What a button's click is: pressed down and up again, through the interaction stack.
    private static void Click(string button)
    {
        StandardButton b = GameObject.Find(button).GetComponent<StandardButton>();
        Assert.True(b.IsInteractionEnabled(), button + " is disabled");
        b.PressDown();
        b.PressUp();
    }

    private static GameObject MedkitPrefab(int charges)
    {
        return EngineLoop.BuildPrefab("Medkit", root =>
        {
            CarryableItem item = root.AddComponent<CarryableItem>();
            GameObject hover = Host.Empty("Hover", root.transform);
            MeshRenderer mesh = Host.Add<MeshRenderer>("Mesh", hover.transform);
            root.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            InteractiveItemUISelectable selectable = root.AddComponent<InteractiveItemUISelectable>()
                .Set("m_outlineMesh", Host.Add<FlashManager>("Outline", root.transform).Set("m_renderers", new Renderer[0])).Set("m_hotkeyButtons", new UIInteractionStack.PressedButton[0]);
            root.AddComponent<MedicalKit>().Set("m_item", item).Set("m_charges", charges);
            item.Set("m_selectableItem", selectable).Set("m_interactionStartPositions", new[] { Host.Add<InteractionPosition>("Spot", root.transform) })
                .Set("m_category", CarryableItem.CarryableItemCategory.MedicalKit).Set("m_carryableItemPanel", "CarryableItemPanelMedkit")
                .Set("m_renderer", mesh).Set("m_sharedMaterial", new Material(Shader.Find("Item"))).Set("m_rigidBody", Host.Add<Rigidbody>("Body", root.transform))
                .Set("m_physicsEnabledTransform", Host.Empty("Physics", root.transform)).Set("m_hoverWithinCylinderTransform", hover.transform)
                .Set("m_handOffsetTransform", Host.Empty("Grip", root.transform).transform).Set("m_rackAttackTransform", Host.Empty("RackGrip", root.transform).transform)
                .Set("m_itemDroppedOnBoardHierarchy", Host.Empty("Dropped", root.transform)).Set("m_softColliderHierarchy", Host.Empty("Soft", root.transform))
                .Set("m_namedPointable", root.AddComponent<HintArrowNamedPointable>()).Set("m_flashManager", root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]))
                .Set("m_spawnedBySystem", root.AddComponent<ShipUpgradeSpawnedBySystem>()).Set("m_yDropCurve", AnimationCurve.Linear(0, 0, 1, 1))
                .Set("m_dropBounceTime", 0.5f).Set("m_rotationCompleteAt", 1f)
                .Set("m_tractorBeamObject", Host.Add<TractorBeamGrabbableObject>("Grabbable", root.transform).Set("m_rootTransform", root.transform)
                    .Set("m_hierarchyWhenEnabled", Host.Empty("GrabMarker", root.transform)).Set("m_objectLocator", root.AddComponent<MissionObjectLocator>()));
        });
    }

    // A two-slot rack as its ship upgrade spawns it: the upgrade's medkit is hung in the first slot.
    private EquipmentRack Rack(Vector3 at, int charges)
    {
        ShipUpgradeSystemReference slot = Host.Add<ShipUpgradeSystemReference>("Rack", m_ship.transform).Set("m_slotReference", "Rack");
        slot.transform.localPosition = at;
        slot.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1.5f, 0.4f);
        InteractionPosition spot = Host.Add<InteractionPosition>("Spot", slot.transform);
        spot.transform.localPosition = new Vector3(0, 0, -1);
        EquipmentRack rack = slot.gameObject.AddComponent<EquipmentRack>().Set("m_interactionStartPositions", new[] { spot })
            .Set("m_selectableItem", slot.gameObject.AddComponent<InteractiveItemUISelectable>().Set("m_outlineMesh", Host.Add<FlashManager>("Outline", slot.transform).Set("m_renderers", new Renderer[0]))
                .Set("m_hotkeyButtons", new UIInteractionStack.PressedButton[0]))
            .Set("m_equipmentPositions", new[] { Host.Empty("Slot0", slot.transform).transform, Host.Empty("Slot1", slot.transform).transform })
            .Set("m_namedPointable", slot.gameObject.AddComponent<HintArrowNamedPointable>()).Set("m_selectableTransformMove", Host.Empty("Highlight", slot.transform).transform);
        Transform node = Host.Empty("SpawnNode", slot.transform).transform;
        slot.Set("m_prefabSpawnNodes", new[] { node });
        slot.SetUp(ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Set("m_prefabsToCreate", new[] { MedkitPrefab(charges) }));
        m_ship.Set("m_allRacks", new[] { rack });
        return rack;
    }

    private void HurtBy(CharacterAvatar crewman, float damage, DamageInformation.DamageSource source)
    {
        DamageInformation hit = new DamageInformation(DamageInformation.DamageType.DirectOnly, source, 0f, damage, damage,
            DamageInformation.DamageTeam.EnemySource, DamageInformation.EffectHintType.NoEffect);
        crewman.GetComponentInChildren<DamageableStandard>().DoPassThroughDamage(damage, hit);
    }

    private CharacterAvatar Spawn()
    {
        LoadMission();
        // The crew spawn in the first frame and start in the next.
        EngineLoop.Frames(2);
        // What the room's trigger reports as they stand in it (no trigger physics here).
        foreach (CharacterAvatar crewman in Crew) crewman.GetMovementController().EnterArea(m_room);
        foreach (CarryableItem item in m_ship.GetComponentsInChildren<CarryableItem>()) item.EnterArea(m_room);
        return Crew[0];
    }

    // Orders the selected crewman onto what lies at a deck point, and waits until he is done.
    private void ClickAndWait(CharacterAvatar crewman, Vector3 at)
    {
        ContextControl.Instance.SelectCrewCharacter(crewman);
        CrewScene.ClickAt(m_camera, at);
        Assert.False(crewman.GetInstructionRunner().IsIdle());
        Assert.True(EngineLoop.RunUntil(() => crewman.GetInstructionRunner().IsIdle(), 600));
    }

    // Job 17: a medkit taken from the rack is carried in the hand, shows its panel, and is hung back.
    [Fact]
    public void ACrewmanTakesAMedkitFromTheRackCarriesItAndHangsItBack()
    {
        EquipmentRack rack = null;
        m_sceneExtras = () => rack = Rack(new Vector3(3, 0, 3), 1);
        CharacterAvatar pilot = Spawn();
        CarryableItem medkit = rack.GetComponentInChildren<CarryableItem>();
        Assert.Equal(1, rack.GetFreeSlots());
        // Empty-handed, the rack offers nothing; the medkit on it offers to be taken.
        Assert.Null(rack.GetInteraction(pilot));

        ClickAndWait(pilot, new Vector3(3, 0.5f, 3));
        Assert.Same(medkit, pilot.GetInMissionController().GetCurrentCarriedItem());
        Assert.Same(pilot.GetCharacterGraphics().GetHoldItemTransform(CarryableItem.CarryingHand.Right), medkit.transform.parent);
        Assert.Equal(2, rack.GetFreeSlots());
        EngineLoop.Frame();
        Assert.True(m_medkitPanel.activeSelf);
        Assert.Same(pilot, m_medkitPanel.GetComponent<CarryableItemPanel>().GetCharacter());

        // The rack, clicked again, takes it back into its first free slot.
        ClickAndWait(pilot, new Vector3(3, 0.5f, 3));
        Assert.Null(pilot.GetInMissionController().GetCurrentCarriedItem());
        Assert.Equal(1, rack.GetFreeSlots());
        Assert.Same(rack.transform, medkit.transform.parent.parent);
        Assert.NotNull(medkit.GetInteraction(pilot));
        EngineLoop.Frame();
        Assert.False(m_medkitPanel.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    private static CarryableItem MedkitOnTheFloor(Transform looseItems, Vector3 at, int charges)
    {
        CarryableItem medkit = Object.Instantiate(MedkitPrefab(charges), looseItems).GetComponent<CarryableItem>();
        medkit.transform.localPosition = at;
        return medkit;
    }

    // Job 27: a medkit picked up off the floor; the panel's heal-self button spends its one charge.
    [Fact]
    public void ACrewmanPicksAMedkitOffTheFloorAndHealsHimselfWithItsLastCharge()
    {
        CarryableItem medkit = null;
        m_sceneExtras = () => medkit = MedkitOnTheFloor(m_ship.GetLooseItemsTransform(), new Vector3(-3, 0, 3), 1);
        CharacterAvatar pilot = Spawn();
        HurtBy(pilot, 60f, DamageInformation.DamageSource.ShipWeaponStandard);

        ClickAndWait(pilot, new Vector3(-3, 0.3f, 3));
        Assert.Same(medkit, pilot.GetInMissionController().GetCurrentCarriedItem());
        EngineLoop.Frames(2);
        Click("HealSelf");
        Assert.False(pilot.GetInstructionRunner().IsIdle());
        // Three seconds of healing give back 40% of his starting health; the empty kit is gone.
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 4 * 60));
        Assert.Equal(80f, pilot.GetHealthState().GetCurrentHealthTotal(), 3);
        EngineLoop.Frame();
        Assert.True(medkit == null);
        Assert.True(pilot.GetInMissionController().GetCurrentCarriedItem() == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 27: the panel's heal-other button sends the medkit carrier to the downed crewman; with a
    // defibrillator in his holster the revive takes half the time and leaves 75% health.
    [Fact]
    public void ACrewmanWithAMedkitAndADefibrillatorRevivesADownedCrewmateFromThePanel()
    {
        m_holsterDefibrillator = true;
        CarryableItem medkit = null;
        m_sceneExtras = () => medkit = MedkitOnTheFloor(m_ship.GetLooseItemsTransform(), new Vector3(-3, 0, 3), 2);
        CharacterAvatar pilot = Spawn(), engineer = Crew[1];
        Assert.True(engineer.GetDefibrillator().HasDefibrilator());
        ClickAndWait(engineer, new Vector3(-3, 0.3f, 3));
        EngineLoop.Frames(2);
        // Nobody is down: the button is disabled.
        Assert.False(GameObject.Find("HealOther").GetComponent<StandardButton>().IsInteractionEnabled());

        HurtBy(pilot, 200f, DamageInformation.DamageSource.ShipWeaponStandard);
        EngineLoop.Frame();
        Click("HealOther");
        Assert.Equal(1, pilot.GetHealInteraction().GetNumCurrentContracts());
        int frames = 0;
        Assert.True(EngineLoop.RunUntil(() => { frames++; return pilot.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Normal; }, 20 * 60));
        Assert.Equal(75f, pilot.GetHealthState().GetCurrentHealthTotal(), 3);
        Assert.InRange(frames, 150, 5 * 60);
        // One of the kit's two charges used: he still carries it.
        Assert.Same(medkit, engineer.GetInMissionController().GetCurrentCarriedItem());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A medical bay whose upgrade holds 100 health at 20 a second.
    private MedicalBayStation MedBay(Vector3 at)
    {
        MedicalBayStation bay = CrewScene.DeckStation<MedicalBayStation>(m_ship.transform, "MedBay", at, ShipStations.StationType.Medical);
        ShipUpgradeSystemReference slot = Host.Add<ShipUpgradeSystemReference>("MedBaySlot", m_ship.transform).Set("m_slotReference", "MedBay");
        slot.SetUp(ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Set("m_medBayCapacity", 100f).Set("m_medBaySpeed", 20f));
        MeshRenderer icon = Host.Add<MeshRenderer>("Icon", bay.transform);
        icon.sharedMaterial = new Material(Shader.Find("Icon"));
        m_stations.Set("m_medicalStation", bay);
        return bay.Set("m_systemReference", slot).Set("m_balance", bay.gameObject.AddComponent<BalanceReactionInfluencer>())
            .Set("m_capacitySprite", Host.Add<tk2dRadialSprite>("Capacity", bay.transform)).Set("m_colourIcon", icon)
            .Set("m_doorAnimator", Host.Add<Animator>("Door", bay.transform)).Set("m_voice", bay.gameObject.AddComponent<WingroveAudioVoice>());
    }

    // Job 27: a hurt crewman ordered into the medical bay is healed from its supply until full, then
    // stands up and the door opens again.
    [Fact]
    public void AHurtCrewmanInTheMedicalBayIsHealedFromItsSupplyUntilFullThenLeaves()
    {
        MedicalBayStation bay = null;
        m_sceneExtras = () => bay = MedBay(new Vector3(-3, 0, -3));
        CharacterAvatar pilot = Spawn();
        HurtBy(pilot, 60f, DamageInformation.DamageSource.ShipWeaponStandard);

        ContextControl.Instance.SelectCrewCharacter(pilot);
        CrewScene.ClickAt(m_camera, new Vector3(-3, 0.5f, -3));
        Assert.True(EngineLoop.RunUntil(() => bay.GetOccupiedBy() == pilot, 600));
        Assert.Contains("MEDBAY_START", WingroveRoot.PostedEventNames);
        Assert.False(bay.GetComponentInChildren<Animator>().GetBool("IsOpen"));
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInMissionController().GetCurrentStation() == null, 5 * 60));
        Assert.Equal(100f, pilot.GetHealthState().GetCurrentHealthTotal(), 3);
        Assert.Equal(0.4f, bay.GetCapacityNormalised(), 2);
        Assert.Contains("MEDBAY_STOP", WingroveRoot.PostedEventNames);
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 120));
        Assert.True(bay.GetComponentInChildren<Animator>().GetBool("IsOpen"));
        Assert.NotNull(bay.GetInteraction(pilot));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 17: the default behaviour of a crewman at a station: seated he keeps his seat; hit by a
    // boarder's weapon he gets up, then returns to it.
    [Fact]
    public void ASeatedCrewmanHitByABoarderWeaponLeavesHisStation()
    {
        Station seat = null;
        m_sceneExtras = () => seat = CrewScene.DeckStation<Station>(m_ship.transform, "Seat", new Vector3(3, 0, 3), ShipStations.StationType.Security);
        CharacterAvatar pilot = Spawn();
        ClickAndWait(pilot, new Vector3(3, 0.5f, 3));
        Assert.Same(pilot, seat.GetOccupiedBy());
        Assert.Equal(CharacterMovementController.MovementMode.Locked, pilot.GetMovementController().GetCurrentMovementMode());
        EngineLoop.Frames(30);
        Assert.Same(pilot, seat.GetOccupiedBy());

        HurtBy(pilot, 10f, DamageInformation.DamageSource.InternalWeapon);
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInMissionController().GetCurrentStation() == null, 120));
        // He stands up through the exit state, and the seat is free; with no boarder in sight he
        // goes back to the station he left.
        Assert.True(EngineLoop.RunUntil(() => seat.GetOccupiedBy() == null, 120));
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInMissionController().GetCurrentStation() == seat, 600));
        Assert.True(EngineLoop.RunUntil(() => seat.GetOccupiedBy() == pilot, 300));
        Assert.Equal(CharacterMovementController.MovementMode.Locked, pilot.GetMovementController().GetCurrentMovementMode());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 17: idle crew tidy themselves on the deck's grid: of the two that appear on one square
    // one steps to a free neighbour, and one left off his square's centre walks back to it.
    [Fact]
    public void IdleCrewOnOneSquareSplitUpAndOneOffCentreWalksBackToIt()
    {
        CharacterAvatar pilot = Spawn(), engineer = Crew[1];
        Assert.True(EngineLoop.RunUntil(() => Crew.Exists(c => c.GetInstructionRunner().GetCurrentInstruction() is CharacterInstructionDoIdleAvoid), 10));
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle() && engineer.GetInstructionRunner().IsIdle(), 300));
        EngineLoop.Frame();
        Assert.NotSame(pilot.GetSelfTarget().GetCurrentGridSquare(), engineer.GetSelfTarget().GetCurrentGridSquare());

        pilot.GetMovementController().WarpToPosition(new Vector3(2.3f, 0, 2.3f), Quaternion.identity);
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().GetCurrentInstruction() is CharacterInstructionDoIdleCentre, 10));
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 300));
        Assert.True(Vector3.Distance(new Vector3(2, 0, 2), pilot.GetPositionConverter().GetShipLocalPosition()) < 0.25f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 28: passengers spawned into the free passenger seats sit there; one hurt below 80 leaves
    // the seat for the medical bay.
    [Fact]
    public void APassengerSpawnedIntoASeatStaysThereUntilHurtThenGoesToTheMedicalBay()
    {
        PassengerSeatStation seat = null;
        MedicalBayStation bay = null;
        m_sceneExtras = () =>
        {
            seat = CrewScene.DeckStation<PassengerSeatStation>(m_ship.transform, "PassengerSeat", new Vector3(3, 0, -3), ShipStations.StationType.PassengerSeat);
            m_stations.Set("m_passengerStations", new[] { seat });
            bay = MedBay(new Vector3(-3, 0, -3));
        };
        Spawn();
        CharacterAvatar passenger = m_passengers.SpawnPassengers(m_passengers.GetRandomPassengerData(1), true)[0];
        passenger.GetMovementController().EnterArea(m_room);
        Assert.Equal("CrewRole_Passenger", passenger.GetCrewMemberData().GetRolePrimary().GetRoleType());
        Assert.Equal(150f, passenger.GetHealthState().GetCurrentHealthTotal());
        Assert.Same(seat, passenger.GetInMissionController().GetCurrentStation());
        Assert.Equal(CharacterMovementController.MovementMode.Locked, passenger.GetMovementController().GetCurrentMovementMode());
        EngineLoop.Frames(30);
        Assert.Same(seat, passenger.GetInMissionController().GetCurrentStation());
        Assert.True(passenger.GetComponent<Animator>().GetBool("IsPassenger"));

        HurtBy(passenger, 100f, DamageInformation.DamageSource.ShipWeaponStandard);
        Assert.True(EngineLoop.RunUntil(() => bay.GetOccupiedBy() == passenger, 10 * 60));
        Assert.Null(seat.GetOccupiedBy());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
