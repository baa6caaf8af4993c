using System.Collections.Generic;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Jobs 17, 27 and 28 (issue #12's remaining parts): carrying items, the crew's default behaviour,
/// medkits, revive, the defibrillator, the medical bay, passengers. The mission scene of
/// CrewStationsItemsTests (copied), the avatars with the target finder, fire controller,
/// defibrillator pack and revive point their prefab holds, the deck one room.
[Collection("engine")]
public class CrewItemsMedicinePassengersTests : System.IDisposable
{
    private readonly AreaData m_startArea;
    private readonly CrewRoleTypeData m_pilot, m_engineer, m_passenger;
    private Camera m_camera;
    private ShipSystems m_ship;
    private NavMeshArea m_deck;
    private System.Action m_sceneExtras; // what the scene holds besides the crew (created last)
    private WalkCollider m_floor;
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

    private static T Child<T>(string name, Transform parent) where T : Component
    {
        return Host.Add<T>(name, parent);
    }

    private static GameObject Empty(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    // ---- The crew's catalogues: a name, backstories, one look and no gear. ----
    private void RegisterCrewCatalogueItems()
    {
        m_pilot.AddToCatalogue();
        m_engineer.AddToCatalogue();
        m_passenger.AddToCatalogue();
        // Passengers get half again the starting health at this difficulty.
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign").Set("m_difficultySettings", ScriptableObject.CreateInstance<GameDifficultySettings>()
                .Set("m_difficultySettings", new[] { new GameDifficultySettings.DifficultySetting { m_passengerHealthMultiplier = 1.5f } }))
            .Set("m_roleRequirements", new[] { m_pilot, m_engineer }).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_shipUpgradeSpecification", ScriptableObject.CreateInstance<ShipUpgradeSpecification>().Set("m_shipUpgradeSlots", new ShipUpgradeSpecification.ShipSlotSpecification[0])
                .Set("m_liverySetGroups", new ShipUpgradeSpecification.RandomLiverySetGroup[0]).Set("m_liverySetGroupsText", new ShipUpgradeSpecification.RandomLiverySetGroup[0]))
            .AddToCatalogue();
        ScriptableObject.CreateInstance<ProcessedLanguageData>().Set("m_identifierName", "Text_Crew")
            .Set("m_allLanguages", new[] { new ProcessedLanguageData.ProcessedLanguage("en").Set("m_allStrings", new ProcessedLanguageData.PreProcessedString[0]) })
            .Set("m_fontGroup", ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new tk2dFontData[0])).AddToCatalogue();
        ScriptableObject.CreateInstance<CrewNamesCatalogueItem>().Set("m_surnamesText", new TextAsset("Okafor"))
            .Set("m_firstNamesMaleText", new TextAsset("Tomas")).Set("m_firstNamesFemaleText", new TextAsset("Ada")).AddToCatalogue();
        foreach (string group in new[] { "upbringing", "hobby" })
        {
            ScriptableObject.CreateInstance<CrewMemberBackstoryGroupType>().Set("m_backstoryIdentifier", group).Set("m_namedText", group)
                .Set("m_allItems", new List<string> { group + "_a" }).AddToCatalogue();
        }
        // Standard gear for every slot. No trigger physics puts the crew in a room's air here, so the
        // suit's vacuum resistance keeps them breathing.
        foreach (CrewEquipmentCatalogueItem.CrewEquipmentType type in System.Enum.GetValues(typeof(CrewEquipmentCatalogueItem.CrewEquipmentType)))
        {
            ScriptableObject.CreateInstance<CrewEquipmentCatalogueItem>().Named("CrewEquipment_" + type + "_Standard").Set("m_equipmentType", type)
                .Set("m_isDefaultItem", true).Set("m_vacuumResistanceValue", type == CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing ? 100000 : 0)
                .Set("m_holsterItemDetails", type == CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem && m_holsterDefibrillator ? ScriptableObject.CreateInstance<CrewEquipmentHolsterItemDefibrillator>() : null).Set("m_icon", new Texture2D(1, 1)).Set("m_texture", new Texture2D(1, 1)).AddToCatalogue();
        }
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemModelType>().Named("Model_A").Set("m_modelTypeIndex", 0)
            .Set("m_jabberVoices", new[] { "JABBER" }).Set("m_jabberYelps", new[] { "YELP" }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemSkin>().Named("Skin_A").Set("m_potentialHairColours", new int[0]).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairMesh>().Named("Hair_A").AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairMesh>().Named("Beard_None").Set("m_isFacialHair", true).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemEyeVariant>().Named("Eyes_A").Set("m_colourVariants", new[]
        {
            new CharacterAppearanceCatalogueItemEyeVariant.VariantColour { m_skinColourTextures = new[] { new Texture2D(1, 1) } },
        }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemMouthVariant>().Named("Mouth_A").Set("m_skinColourTextures", new[] { new Texture2D(1, 1) }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairColour>().Named("HairColour_A").Set("m_possibleOtherFacialHairColours", new int[0]).AddToCatalogue();
    }

    // ---- The crew avatar prefab: every character part the mission's crew code reads. ----
    private static SetActiveWrapper Toggle(string name, Transform parent)
    {
        return Child<SetActiveWrapper>(name, parent);
    }

    // The progress overlay shown over a crewman being revived.
    private static GameObject HealOverlayPrefab()
    {
        return EngineLoop.BuildPrefab("HealOverlay", root =>
        {
            root.AddComponent<TrackUIElementToWorldObject>();
            root.AddComponent<ShipSystemOverlayWithProgress>().Set("m_enabledHierarchy", Toggle("On", root.transform)).Set("m_normalHierarchy", Toggle("Normal", root.transform))
                .Set("m_isBeingRepairedHierarchy", Toggle("Progress", root.transform)).Set("m_progressBar", Child<tk2dRadialSprite>("Bar", root.transform));
        });
    }

    private static GameObject CharacterPrefab(string name, bool passenger)
    {
        GameObject overlay = HealOverlayPrefab();
        return EngineLoop.BuildPrefab(name, root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            CrewScene.DressGraphics(root, avatar, false);
            FlashManager flashes = root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]);
            CharacterMovementController movement = root.AddComponent<CharacterMovementController>().Set("m_avatar", avatar);
            InstructionRunner runner = root.AddComponent<InstructionRunner>();
            Animator animator = root.AddComponent<Animator>();
            animator.runtimeAnimatorController = CharacterController();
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
            health.Set("m_startingHealth", 100f).Set("m_damageReceiver", damage).Set("m_characterAvatar", avatar).Set("m_incapacitatedTimerLength", 30f)
                .Set("m_reviveHealthFactor", 0.25f).Set("m_movementController", movement).Set("m_radiationDamageRateMax", 2f)
                .Set("m_damageFlash", root.AddComponent<DamageFlash>().Set("m_flashManager", flashes)).Set("m_inMissionController", inMission)
                .Set("m_transformToDisableWhileUndamagaeable", damage.gameObject);
            inMission.Set("m_avatar", avatar).Set("m_instructions", runner).Set("m_healthState", health).Set("m_tractorBeamGrabbable", grabbable)
                .Set("m_characterShadow", Empty("Shadow", root.transform));
            root.AddComponent<HintArrowNamedPointable>();
            if (passenger) root.AddComponent<PassengerDefaultBehaviour>().Set("m_avatar", avatar).Set("m_animator", animator);
            else root.AddComponent<CrewmemberDefaultBehaviour>().Set("m_avatar", avatar);
            CharacterInteractiveRevive revive = Child<CharacterInteractiveRevive>("Revive", root.transform).Set("m_characterSelf", avatar)
                .Set("m_healOverlayPrefab", overlay).Set("m_interactionStartPositions", new[] { Child<InteractionPosition>("ReviveSpot", root.transform) });
            avatar.Set("m_targetFinder", root.AddComponent<OnBoardTargetFinder>().Set("m_searchForTeam", OnBoardTarget.TargetTeam.EnemyTeam))
                .Set("m_fireController", root.AddComponent<CharacterFireController>().Set("m_character", avatar).Set("m_fireNode", Empty("FireNode", root.transform).transform)
                    .Set("m_firePositionTrack", root.transform).Set("m_fireFX", Child<FireEffectController>("Fire", root.transform)))
                .Set("m_defibrillator", root.AddComponent<CharacterDefibrillatorPack>().Set("m_avatar", avatar)).Set("m_healInteractive", revive);
            avatar.Set("m_instructionRunner", runner).Set("m_characterMovement", movement).Set("m_characterAnimation", animation)
                .Set("m_selectableItem", selectable).Set("m_inMissionController", inMission).Set("m_characterOutlines", outlines)
                .Set("m_healthState", health).Set("m_positionConverter", position).Set("m_thisOnBoardTarget", target)
                .Set("m_flashManagerMain", flashes)
                .Set("m_onboardDefenseSkill", ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Set("m_identifier", "Skill_OnBoardDefense")).Set("m_softAvoider", root.AddComponent<SoftAvoider>().Set("m_positionConverter", position));
        });
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadMission()
    {
        MissionData mission = MissionSetup.OneAreaMission(m_startArea);
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems());
        RegisterCrewCatalogueItems();
        SaveTypeAccess.Instance.GetCampaignData().New();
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
            Child<OnBoardCombatShipTacticalGrid>("TacticalGrid", m_ship.transform).Set("m_grid", Grid()).Set("m_gridSpaceSize", 1f)
                .Set("m_gridStartPositionShipLocal", new Vector3(-5, 0, -5)).Set("m_gridEndPositionShipLocal", new Vector3(6, 0, 6));
            GameObject atRest = Empty("SystemsAtRest", m_ship.transform);
            atRest.SetActive(false);
            ShipSystemHealthReactor reactorHealth = atRest.AddComponent<ShipSystemHealthReactor>();
            ShipStations stations = m_stations = atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0])
                .Set("m_passengerStations", new PassengerSeatStation[0]).Set("m_passengerSeatHierarchy", Empty("PassengerSeats", m_ship.transform));
            // The deck is one room, a corridor (no fire manager watches it). Its box, which sizes its
            // air, lies under the deck out of the clicks' way.
            m_room = Child<ShipRoomArea>("Room", m_ship.transform);
            m_room.transform.localPosition = new Vector3(0, -10, 0);
            m_room.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 3, 10);
            m_room.Set("m_roomPosition", m_ship.transform).Set("m_isCorridor", true).Set("m_connections", new ShipRoomArea.ShipRoomConnection[0])
                .Set("m_externalDoors", new ShipExternalDoor[0]).Set("m_atmosphere", Child<ShipRoomAtmosphere>("Air", m_room.transform).Set("m_room", m_room))
                .Set("m_lighting", atRest.AddComponent<ShipRoomLighting>());
            m_ship.Set("m_looseItemsTransform", Empty("LooseItems", m_ship.transform).transform)
                .Set("m_gravityGenerator", atRest.AddComponent<ShipGravityGenerator>()).Set("m_purgeSystem", atRest.AddComponent<ShipPurgeAtmosphereSystem>());
            m_ship.Set("m_walkColliders", new[] { m_floor }).Set("m_allRacks", new EquipmentRack[0]).Set("m_defaultNavMeshArea", m_deck)
                .Set("m_shipNavigation", Child<ShipNavigationSystem>("Navigation", m_ship.transform).Set("m_shipSystems", m_ship))
                .Set("m_playerShipMotion", atRest.AddComponent<PlayerShipMotionControl>().Set("m_controller", atRest.AddComponent<GenericShipMotionController>()))
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", reactorHealth))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", stations);

            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", m_ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            GameObject ui = new GameObject("CrewUI");
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_crewmanPrefab", CharacterPrefab("Crewman", false)).Set("m_crewUIPanelPrefab", CrewScene.CrewPanelPrefab())
                .Set("m_uiHierarchy", ui.transform)
                .Set("m_crewLost", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("CrewLost"))
                .Set("m_crewLostMultiple", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("CrewLostMultiple")).Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new[] { Host.Add<UIInteractionFilterButtonPressForUISelectable>("Crew1"), Host.Add<UIInteractionFilterButtonPressForUISelectable>("Crew2") });

            // Holding Back on the pad lets the stick pick a crewman.
            GameObject pad = new GameObject("GamepadSelect");
            pad.AddComponent<UIInteractionFilterSelectCrewGamepad>().Set("m_autoAddRemoveController", true)
                .Set("m_timeModifierWhileSelecting", new GameSpeedTimeManager.TimeModifier(0.25f, false)).Set("m_showBumpAnimator", pad.AddComponent<Animator>());
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew).Set("m_mainCamera", m_camera)
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new[] { m_medkitPanel = MedkitPanel() }))
                .Set("m_main2DUICamera", m_camera)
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
            m_passengers = Host.Add<PassengerSpawner>("Passengers").Set("m_passengerPrefab", CharacterPrefab("Passenger", true))
                .Set("m_passengerRoleType", m_passenger).Set("m_passengerAppearences", new CrewMemberDataScriptableObject[0]);
            if (m_sceneExtras != null) m_sceneExtras();
        });
    }

    // An 11 x 11 grid of 1 m squares over the deck, from (-5, 0, -5).
    private static OnBoardCombatShipTacticalGrid.ShipGridSquare[] Grid()
    {
        List<OnBoardCombatShipTacticalGrid.ShipGridSquare> squares = new List<OnBoardCombatShipTacticalGrid.ShipGridSquare>();
        for (int x = 0; x <= 10; x++)
        {
            for (int z = 0; z <= 10; z++)
            {
                squares.Add(new OnBoardCombatShipTacticalGrid.ShipGridSquare
                {
                    m_gridX = x, m_gridZ = z, m_accessible = true, m_shipLocalCentrePosition = new Vector3(x - 5, 0, z - 5),
                    m_lineOfSightToThisPositions = new[] { new Vector2Int(x, z) }, m_goodCoverFromThisPositions = new Vector2Int[0], m_supportThisPositions = new Vector2Int[0],
                });
            }
        }
        return squares.ToArray();
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    // A click on the deck at a world point, through the main camera and the mouse filter.
    private void ClickAt(Vector3 world)
    {
        Input.SetMousePosition(m_camera.WorldToScreenPoint(world));
        EngineLoop.Frame();
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
    }

    // ---- The crew's animator controller: idle, and per station an enter state named by its
    // enter trigger (which the enter order waits to see exit), a seated loop and an exit state
    // named by its exit trigger. Every state relays enter/exit to CharacterAnimation. ----
    private const string EnterSeat = "EnterSeat", ExitSeat = "ExitSeat";

    private static RuntimeAnimatorController CharacterController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        StateMachineBehaviour relay = ScriptableObject.CreateInstance<CharacterAnimationStateBehaviour>();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Idle", 1f, true, null, relay);
        layer.AddState(EnterSeat, 0.5f, false, "Station", relay);
        layer.AddState("AtStation", 1f, true, "Station", relay);
        layer.AddState(ExitSeat, 0.5f, false, "Station", relay);
        layer.AddTransition(null, EnterSeat, AnimatorCondition.If(EnterSeat))
            .AddTransition(EnterSeat, "AtStation", 1f)
            .AddTransition(null, ExitSeat, AnimatorCondition.If(ExitSeat))
            .AddTransition(ExitSeat, "Idle", 1f);
        return controller;
    }

    // A station on the deck at a point: clickable, with the spot the crewman walks to beside it.
    private T DeckStation<T>(string name, Vector3 at, ShipStations.StationType type) where T : Station
    {
        T station = Child<T>(name, m_ship.transform);
        station.transform.localPosition = at;
        station.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.5f, 0.8f);
        InteractionPosition spot = Child<InteractionPosition>("Spot", station.transform);
        spot.transform.localPosition = new Vector3(0, 0, -1);
        InteractiveItemUISelectable selectable = station.gameObject.AddComponent<InteractiveItemUISelectable>()
            .Set("m_outlineMesh", Child<FlashManager>("Outline", station.transform).Set("m_renderers", new Renderer[0]))
            .Set("m_hotkeyButtons", new UIInteractionStack.PressedButton[0]);
        return station.Set("m_selectableItem", selectable).Set("m_interactionStartPositions", new[] { spot })
            .Set("m_skillEffects", new SkillEffectEnabler[0]).Set("m_stationType", type)
            .Set("m_enterStationTrigger", EnterSeat).Set("m_exitStationTrigger", ExitSeat);
    }

    // ---- Items: a medkit, the rack it hangs on, and the panel shown while one is carried. ----
    private class Label : TextSetter
    {
        public override void SetText(ProcessedLanguageData.ProcessedString text) { }
    }

    private static StandardButton Button(string name, Transform parent)
    {
        StandardButton button = Child<StandardButton>(name, parent);
        GameObject text = Empty("Text", button.transform);
        return button.Set("m_textSetter", text.AddComponent<Label>()).Set("m_textSetterBumpNode", text.transform)
            .Set("m_backgroundSprite", button.gameObject.AddComponent<tk2dSprite>()).Set("m_hoverHierarchy", Empty("Hover", button.transform));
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
            GameObject hover = Empty("Hover", root.transform);
            MeshRenderer mesh = Child<MeshRenderer>("Mesh", hover.transform);
            root.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            InteractiveItemUISelectable selectable = root.AddComponent<InteractiveItemUISelectable>()
                .Set("m_outlineMesh", Child<FlashManager>("Outline", root.transform).Set("m_renderers", new Renderer[0])).Set("m_hotkeyButtons", new UIInteractionStack.PressedButton[0]);
            root.AddComponent<MedicalKit>().Set("m_item", item).Set("m_charges", charges);
            item.Set("m_selectableItem", selectable).Set("m_interactionStartPositions", new[] { Child<InteractionPosition>("Spot", root.transform) })
                .Set("m_category", CarryableItem.CarryableItemCategory.MedicalKit).Set("m_carryableItemPanel", "CarryableItemPanelMedkit")
                .Set("m_renderer", mesh).Set("m_sharedMaterial", new Material(Shader.Find("Item"))).Set("m_rigidBody", Child<Rigidbody>("Body", root.transform))
                .Set("m_physicsEnabledTransform", Empty("Physics", root.transform)).Set("m_hoverWithinCylinderTransform", hover.transform)
                .Set("m_handOffsetTransform", Empty("Grip", root.transform).transform).Set("m_rackAttackTransform", Empty("RackGrip", root.transform).transform)
                .Set("m_itemDroppedOnBoardHierarchy", Empty("Dropped", root.transform)).Set("m_softColliderHierarchy", Empty("Soft", root.transform))
                .Set("m_namedPointable", root.AddComponent<HintArrowNamedPointable>()).Set("m_flashManager", root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]))
                .Set("m_spawnedBySystem", root.AddComponent<ShipUpgradeSpawnedBySystem>()).Set("m_yDropCurve", AnimationCurve.Linear(0, 0, 1, 1))
                .Set("m_dropBounceTime", 0.5f).Set("m_rotationCompleteAt", 1f)
                .Set("m_tractorBeamObject", Child<TractorBeamGrabbableObject>("Grabbable", root.transform).Set("m_rootTransform", root.transform)
                    .Set("m_hierarchyWhenEnabled", Empty("GrabMarker", root.transform)).Set("m_objectLocator", root.AddComponent<MissionObjectLocator>()));
        });
    }

    // A two-slot rack as its ship upgrade spawns it: the upgrade's medkit is hung in the first slot.
    private EquipmentRack Rack(Vector3 at, int charges)
    {
        ShipUpgradeSystemReference slot = Child<ShipUpgradeSystemReference>("Rack", m_ship.transform).Set("m_slotReference", "Rack");
        slot.transform.localPosition = at;
        slot.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1.5f, 0.4f);
        InteractionPosition spot = Child<InteractionPosition>("Spot", slot.transform);
        spot.transform.localPosition = new Vector3(0, 0, -1);
        EquipmentRack rack = slot.gameObject.AddComponent<EquipmentRack>().Set("m_interactionStartPositions", new[] { spot })
            .Set("m_selectableItem", slot.gameObject.AddComponent<InteractiveItemUISelectable>().Set("m_outlineMesh", Child<FlashManager>("Outline", slot.transform).Set("m_renderers", new Renderer[0]))
                .Set("m_hotkeyButtons", new UIInteractionStack.PressedButton[0]))
            .Set("m_equipmentPositions", new[] { Empty("Slot0", slot.transform).transform, Empty("Slot1", slot.transform).transform })
            .Set("m_namedPointable", slot.gameObject.AddComponent<HintArrowNamedPointable>()).Set("m_selectableTransformMove", Empty("Highlight", slot.transform).transform);
        Transform node = Empty("SpawnNode", slot.transform).transform;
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
        ClickAt(at);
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
        MedicalBayStation bay = DeckStation<MedicalBayStation>("MedBay", at, ShipStations.StationType.Medical);
        ShipUpgradeSystemReference slot = Child<ShipUpgradeSystemReference>("MedBaySlot", m_ship.transform).Set("m_slotReference", "MedBay");
        slot.SetUp(ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Set("m_medBayCapacity", 100f).Set("m_medBaySpeed", 20f));
        MeshRenderer icon = Child<MeshRenderer>("Icon", bay.transform);
        icon.sharedMaterial = new Material(Shader.Find("Icon"));
        m_stations.Set("m_medicalStation", bay);
        return bay.Set("m_systemReference", slot).Set("m_balance", bay.gameObject.AddComponent<BalanceReactionInfluencer>())
            .Set("m_capacitySprite", Child<tk2dRadialSprite>("Capacity", bay.transform)).Set("m_colourIcon", icon)
            .Set("m_doorAnimator", Child<Animator>("Door", bay.transform)).Set("m_voice", bay.gameObject.AddComponent<WingroveAudioVoice>());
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
        ClickAt(new Vector3(-3, 0.5f, -3));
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
        m_sceneExtras = () => seat = DeckStation<Station>("Seat", new Vector3(3, 0, 3), ShipStations.StationType.Security);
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
            seat = DeckStation<PassengerSeatStation>("PassengerSeat", new Vector3(3, 0, -3), ShipStations.StationType.PassengerSeat);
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
