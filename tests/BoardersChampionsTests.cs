using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Jobs 31 and 30 (champions): boarders dock, come aboard, search and attack, and the crew fight
/// back; champions announced, spawned and defeated. The crew mission scene of CrewInMissionTests,
/// with the ship's cargo door, rooms and target lists the boarders use.
[Collection("engine")]
public class BoardersChampionsTests : System.IDisposable
{
    private readonly AreaData m_startArea;
    private readonly CrewRoleTypeData m_pilot, m_engineer;
    private Camera m_camera;
    private ShipSystems m_ship;
    private NavMeshArea m_deck;
    private WalkCollider m_floor;

    public BoardersChampionsTests()
    {
        Host.Reset("Mission");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
        Random.InitState(15);
        m_startArea = ScriptableObject.CreateInstance<AreaData>().Named("Area_Start").Set("m_paths", new AreaData[0]);
        AreaData area = m_startArea;
        m_startArea.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_Start", go => go.AddComponent<AreaInformation>()
            .Set("m_area", area).Set("m_waypoints", new List<HyperspaceWaypoint>()).Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")))));
        m_pilot = Role("CrewRole_Pilot");
        m_engineer = Role("CrewRole_Engineer");
    }

    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    private static MusicSelectionRuleTriggerName Trigger(string name)
    {
        return ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(name);
    }

    private static CrewRoleTypeData Role(string id)
    {
        return ScriptableObject.CreateInstance<CrewRoleTypeData>().Named(id).Set("m_roleIdentifier", id)
            .Set("m_skillAbilities", new CrewSkillAbilityBool[0]).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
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

    private static SkinnedMeshRenderer Skin(string name, Transform parent)
    {
        SkinnedMeshRenderer r = Child<SkinnedMeshRenderer>(name, parent);
        r.sharedMaterial = new Material(Shader.Find("Character"));
        return r;
    }

    // ---- The crew's catalogues: a name, backstories, one look and no gear. ----
    private void RegisterCrewCatalogueItems()
    {
        m_pilot.AddToCatalogue();
        m_engineer.AddToCatalogue();
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign")
            .Set("m_roleRequirements", new[] { m_pilot, m_engineer }).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_difficultySettings", ScriptableObject.CreateInstance<GameDifficultySettings>().Set("m_difficultySettings", new[]
            {
                new GameDifficultySettings.DifficultySetting { m_enemyAccuracy = new GameDifficultySettings.DynamicDifficultyVariable(), m_minBoardersTotal = 1, m_maxBoardersTotal = 1 },
            }))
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
                .Set("m_isDefaultItem", true).Set("m_vacuumResistanceValue", type == CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing ? 100000 : 0).Set("m_icon", new Texture2D(1, 1)).Set("m_texture", new Texture2D(1, 1)).AddToCatalogue();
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
    private static void DressGraphics(GameObject root, CharacterAvatar avatar, bool battlestation)
    {
        CharacterGraphics graphics = root.AddComponent<CharacterGraphics>();
        SkinnedMeshRenderer male = Skin("Male", root.transform), female = Skin("Female", root.transform), suit = Skin("Suit", root.transform);
        graphics.Set("m_renderer", new[] { male, female }).Set("m_rendererSpaceSuit", new[] { suit }).Set("m_gearRenderer", new[] { Skin("Gear", root.transform) })
            .Set("m_modelMale", male.gameObject).Set("m_modelFemale", female.gameObject).Set("m_modelSpaceSuit", suit.gameObject)
            .Set("m_avatar", avatar).Set("m_hairMesh", Skin("Hair", root.transform)).Set("m_facialHairMesh", Skin("Beard", root.transform))
            .Set("m_hairEnable", Empty("HairOn", root.transform)).Set("m_facialHairEnable", Empty("BeardOn", root.transform))
            .Set("m_bootsRenderer", Skin("Boots", root.transform)).Set("m_glovesRenderer", Skin("Gloves", root.transform))
            .Set("m_headgearRenderer", Skin("Headgear", root.transform)).Set("m_holsterRenderer", Skin("Holster", root.transform))
            .Set("m_holdItemTransform", Empty("HoldRight", root.transform).transform).Set("m_holdItemTransformLeft", Empty("HoldLeft", root.transform).transform)
            .Set("m_battlestationMode", battlestation);
        avatar.Set("m_characterGraphics", graphics);
    }

    private static GameObject CrewAvatarPrefab()
    {
        return EngineLoop.BuildPrefab("Crewman", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            DressGraphics(root, avatar, false);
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

    // ---- The crew panel prefab: a card with its bars, texts, portrait and state displays. ----
    private static SetActiveWrapper Toggle(string name, Transform parent)
    {
        return Child<SetActiveWrapper>(name, parent);
    }

    private static GameObject CrewPanelPrefab()
    {
        return EngineLoop.BuildPrefab("CrewPanel", root =>
        {
            Transform t = root.transform;
            root.AddComponent<BoxCollider>().size = new Vector3(2, 1, 0.1f);
            CrewMemberUISelectable select = root.AddComponent<CrewMemberUISelectable>().Set("m_hoverHierarchy", Empty("Hover", t));
            MeshRenderer portrait = Child<MeshRenderer>("Portrait", t), portraitDead = Child<MeshRenderer>("PortraitDead", t);
            portrait.sharedMaterial = new Material(Shader.Find("Portrait"));
            portraitDead.sharedMaterial = new Material(Shader.Find("Portrait"));
            root.AddComponent<CrewMemberDisplayUIPanel>()
                .Set("m_healthBar", Child<ScalingProgressBar>("Health", t)).Set("m_oxygenBar", Child<ScalingProgressBar>("Oxygen", t))
                .Set("m_radiationBar", Child<ScalingProgressBar>("Radiation", t)).Set("m_selectedHighlight", Empty("Selected", t))
                .Set("m_selectButton", select).Set("m_currentStationIcons", new tk2dBaseSprite[] { Child<tk2dSprite>("StationIcon", t) })
                .Set("m_speechHierarchy", Empty("Speech", t)).Set("m_speechTextMesh", Child<tk2dTextMeshMulti>("SpeechText", t))
                .Set("m_numberTextMesh", Child<tk2dTextMeshMulti>("Number", t)).Set("m_nameTextMesh", Child<tk2dTextMeshMulti>("Name", t))
                .Set("m_portraitRenderer", portrait).Set("m_portraitRendererDead", portraitDead)
                .Set("m_roleDisplay", Child<CrewMemberRoleDisplay>("Role", t).Set("m_singleSkillHierarchy", Empty("Single", t)).Set("m_dualSkillHierarchy", Empty("Dual", t))
                    .Set("m_primarySkillSprites", new tk2dSprite[0]).Set("m_secondarySkillSprite", new tk2dSprite[0])
                    .Set("m_primarySkillLevels", new tk2dTextMeshMulti[0]).Set("m_secondarySkillLevels", new tk2dTextMeshMulti[0]))
                .Set("m_progressSprite", Child<tk2dRadialSprite>("Progress", t)).Set("m_flashManager", Child<FlashManager>("Flash", t).Set("m_renderers", new Renderer[0]))
                .Set("m_incapacitatedCountdown", Empty("Countdown", t)).Set("m_incapacitatedCountdownNumberText", Child<tk2dTextMeshMulti>("CountdownText", t))
                .Set("m_deadDisplay", Empty("Dead", t)).Set("m_radiationDamageActive", Toggle("Radiation", t)).Set("m_oxygenDamageActive", Toggle("NoOxygen", t))
                .Set("m_looseInSpaceActive", Toggle("Loose", t)).Set("m_oxygenDamageTimerActive", Toggle("OxygenTimer", t))
                .Set("m_oxygenTimer", Child<tk2dTextMeshMulti>("OxygenTimerText", t)).Set("m_actionProgress", Toggle("Action", t))
                .Set("m_actionProgressIcons", new tk2dBaseSprite[0]).Set("m_selectedSetActive", Toggle("SelectedOn", t))
                .Set("m_stationIconSetActive", Toggle("StationOn", t)).Set("m_deadDisplaySetActive", Toggle("DeadOn", t))
                .Set("m_incapacitatedSetActive", Toggle("IncapacitatedOn", t)).Set("m_backgroundDefault", Toggle("Back", t))
                .Set("m_backgroundInDanger", Toggle("BackDanger", t))
                .Set("m_skillIconsSelectable", new SetActiveWrapper[0]).Set("m_skillIconsNotSelectable", new SetActiveWrapper[0]);
            root.AddComponent<HintArrowNamedPointable>();
        });
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    private void LoadSystems()
    {
        GameObject systems = new GameObject("SystemPrefab");
        WingroveRoot root = systems.AddComponent<WingroveRoot>();
        Empty("Soundtrack", Empty("MusicMixer", Empty("MainMixer", root.transform).transform).transform).AddComponent<WingroveGroupInformation>();
        systems.AddComponent<PoolManager>();
        systems.AddComponent<TexturePool>();
        systems.AddComponent<LanguageCatalogue>();
        systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
        systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>()).Set("m_systemData", systems.AddComponent<SystemDataContainer>());
        systems.AddComponent<CurrentGameState>();
        systems.AddComponent<MusicSelectionRulesCatalogue>();
        systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
        systems.AddComponent<CrewNamesCatalogue>();
        systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
        systems.AddComponent<CharacterAppearanceCatalogue>();
        systems.AddComponent<CrewEquipmentCatalogue>();
        FlashCatalogue flashes = systems.AddComponent<FlashCatalogue>();
        foreach (string flash in new[] { "m_damageHitFlash", "m_damageHitFlashAlreadyDestroyed", "m_lowHealthFlash", "m_lowHealthFlashSystem", "m_criticalHealthFlash",
            "m_destroyedFlash", "m_irradiatedState", "m_beingIrradiatedFlash", "m_healingFlash", "m_healCompleteFlash", "m_oxygenDamageFlash", "m_frozenDeathFlash" })
        {
            flashes.Set(flash, ScriptableObject.CreateInstance<FlashManagerFlashSetting>().Named(flash).Set("m_duration", 0.5f).Set("m_maxColor", Color.white));
        }
        systems.AddComponent<UIInteractionStack>();
        systems.AddComponent<MouseEventGenerator>();
        systems.AddComponent<RewiredEventGenerator>();
        // The portrait booth the crew panels take their pictures from.
        CharacterAvatarPhotoBooth booth = Child<CharacterAvatarPhotoBooth>("AvatarBooth", systems.transform);
        booth.Set("m_camera", booth.gameObject.AddComponent<Camera>()).Set("m_characterGraphicsNode", booth.transform)
            .Set("m_characterPrefab", EngineLoop.BuildPrefab("BoothCharacter", root => DressGraphics(root, root.AddComponent<CharacterAvatar>(), true)));
        Object.DontDestroyOnLoad(systems);
    }

    private MissionData OneAreaMission(System.Action<Transform> fillArea)
    {
        GameObject prefab = EngineLoop.BuildPrefab("Mission_Test", go =>
        {
            GameObject area = Empty("Area_Start", go.transform);
            area.SetActive(false);
            fillArea?.Invoke(area.transform);
            go.AddComponent<MissionPrefab>().Set("m_allAreas", new List<MissionPrefab.MissionPrefabArea>
            {
                new MissionPrefab.MissionPrefabArea { m_areaToggleHierarchy = area, m_forArea = m_startArea }
            });
        });
        return ScriptableObject.CreateInstance<MissionData>().Set("m_startArea", m_startArea).Set("m_missionObjectsPrefab", prefab)
            .Set("m_validAreas", new List<MissionData.MissionArea> { new MissionData.MissionArea { m_area = m_startArea } });
    }

    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadMission(System.Action fill = null, System.Action<Transform> fillArea = null)
    {
        MissionData mission = OneAreaMission(fillArea);
        EngineLoop.LoadObjects(LoadSystems);
        RegisterCrewCatalogueItems();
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
            Child<OnBoardCombatShipTacticalGrid>("TacticalGrid", m_ship.transform).Set("m_grid", Grid()).Set("m_gridSpaceSize", 1f)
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
                .Set("m_stations", stations);

            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", m_ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            GameObject ui = new GameObject("CrewUI");
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_crewmanPrefab", CrewAvatarPrefab()).Set("m_crewUIPanelPrefab", CrewPanelPrefab())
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
                .Set("m_pathPreview", PathPreview("PathPreview")).Set("m_pathPreviewOther", PathPreview("PathPreviewOther"))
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

    // An 11 x 11 grid of 1 m squares over the deck, from (-5, 0, -5).
    private static OnBoardCombatShipTacticalGrid.ShipGridSquare[] Grid()
    {
        List<OnBoardCombatShipTacticalGrid.ShipGridSquare> squares = new List<OnBoardCombatShipTacticalGrid.ShipGridSquare>();
        Vector2Int[] all = Enumerable.Range(0, 121).Select(i => new Vector2Int(i / 11, i % 11)).ToArray();
        for (int x = 0; x <= 10; x++)
        {
            for (int z = 0; z <= 10; z++)
            {
                squares.Add(new OnBoardCombatShipTacticalGrid.ShipGridSquare
                {
                    m_gridX = x, m_gridZ = z, m_accessible = true, m_shipLocalCentrePosition = new Vector3(x - 5, 0, z - 5),
                    m_lineOfSightToThisPositions = all, m_goodCoverFromThisPositions = new Vector2Int[0], m_supportThisPositions = new Vector2Int[0],
                });
            }
        }
        return squares.ToArray();
    }

    private static PathPreview PathPreview(string name)
    {
        PathPreview preview = Host.Add<PathPreview>(name);
        LineRenderer line = preview.gameObject.AddComponent<LineRenderer>();
        line.sharedMaterial = new Material(Shader.Find("Path"));
        return preview.Set("m_lineRenderer", line).Set("m_tileTime", 1f).Set("m_animator", preview.gameObject.AddComponent<Animator>())
            .Set("m_endCursorRenderer", Cursor(preview.transform)).Set("m_endCursorDangerIcon", Empty("Danger", preview.transform));
    }

    private static MeshRenderer Cursor(Transform parent)
    {
        MeshRenderer cursor = Child<MeshRenderer>("Cursor", parent);
        cursor.sharedMaterial = new Material(Shader.Find("Cursor"));
        return cursor;
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    // ---- Boarders ----

    // A boarder as its prefab holds it: an avatar with movement, animation, health (straight to
    // dead; no room air is modelled here, so it takes no oxygen damage), instructions, a finder
    // looking for the crew, its rifle, voice, and the XP overlay and explosion it leaves.
    private static GameObject BoarderPrefab(GameObject xpOverlay)
    {
        GameObject explosion = EngineLoop.NewPrefab("BoarderExplosion");
        return EngineLoop.BuildPrefab("Boarder", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            FlashManager flashes = root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]);
            CharacterMovementController movement = root.AddComponent<CharacterMovementController>().Set("m_avatar", avatar);
            InstructionRunner runner = root.AddComponent<InstructionRunner>();
            CharacterAnimation animation = root.AddComponent<CharacterAnimation>().Set("m_animator", root.AddComponent<Animator>());
            CharacterHealthState health = root.AddComponent<CharacterHealthState>();
            PositionConverter position = root.AddComponent<PositionConverter>().Set("m_transform", root.transform).Set("m_canAssumeFastLocal", true);
            DamageableStandard damage = Child<DamageableStandard>("Hitbox", root.transform);
            health.Set("m_startingHealth", 50f).Set("m_damageReceiver", damage).Set("m_characterAvatar", avatar).Set("m_straightToDead", true)
                .Set("m_movementController", movement).Set("m_oxygenDamageRate", 0f).Set("m_transformToDisableWhileUndamagaeable", damage.gameObject)
                .Set("m_damageFlash", root.AddComponent<DamageFlash>().Set("m_flashManager", flashes));
            OnBoardTarget target = root.AddComponent<OnBoardTarget>().Set("m_healthState", health).Set("m_avatar", avatar).Set("m_team", OnBoardTarget.TargetTeam.EnemyTeam);
            WingroveAudioVoice voice = root.AddComponent<WingroveAudioVoice>();
            OnBoardProjectileLauncher rifle = Child<OnBoardProjectileLauncher>("Rifle", root.transform).Set("m_fireOriginTransform", root.transform).Set("m_voice", voice);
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
    // out at the cargo door (outside the deck's edge) and they walk to (4, 0, 4) on the deck.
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
            doorOutside.localPosition = new Vector3(4, 0, 7);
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

    [Fact]
    public void BoardersDockComeAboardThroughTheCargoDoorSearchForTheCrewAndDieForXP()
    {
        LoadMission();
        EngineLoop.Frames(2);
        NonPlayerShipInstructionSpawnBoarders spawn = BoardingCraft(BoarderPrefab(XpOverlayPrefab()));
        // What the craft's docking decision does once it has docked.
        spawn.GetComponent<InstructionRunner>().QueueAction(spawn);

        // It docks and the cargo door opens (its breach blocked).
        Assert.True(EngineLoop.RunUntil(() => m_ship.GetCargoBayDoor().IsOpen(), 600));
        Assert.Same(m_ship.transform, spawn.transform.parent);
        Assert.False(m_ship.GetCargoBayDoor().IsOpenWithBreach());
        Assert.Contains("EXTERNAL_DOOR_OPEN", WingroveRoot.PostedEventNames);

        // One boarder (the difficulty's one) comes aboard outside the deck and walks on at the door.
        Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<EnemyBoarderController>() != null, 300));
        CharacterAvatar boarder = Object.FindObjectOfType<EnemyBoarderController>().GetComponent<CharacterAvatar>();
        Assert.Same(m_ship.transform, boarder.transform.parent);
        EngineLoop.Frame();
        Assert.IsType<CharacterInstructioEnterFromDocked>(Current(boarder));
        Assert.True(Vector3.Distance(new Vector3(4, 0, 7), boarder.transform.localPosition) < 0.5f, boarder.transform.localPosition.ToString());
        Assert.True(EngineLoop.RunUntil(() => !(Current(boarder) is CharacterInstructioEnterFromDocked), 600));
        Assert.True(Vector3.Distance(new Vector3(4, 0, 4), boarder.transform.localPosition) < 0.5f, boarder.transform.localPosition.ToString());
        Assert.Equal(CharacterMovementController.MovementMode.Internal, boarder.GetMovementController().GetCurrentMovementMode());

        // Aboard, it searches; seeing the crew it takes a square in sight of one and raises its rifle
        // (the shot waits on the animator's fire state). The crew's default behaviour only looks for
        // boarders in the CircuitSpace or Locked movement modes, which walking crew are never in.
        Assert.True(EngineLoop.RunUntil(() => Current(boarder) is CharacterInstructionDoRifleAttack, 600));
        Assert.Contains(boarder.GetTargetFinder().GetCurrentTarget().GetAvatar(), Crew);

        // The craft leaves when its finish delay has passed, and the door shuts.
        Assert.True(EngineLoop.RunUntil(() => spawn.HasCompleted(), 600));
        EngineLoop.Frame();
        Assert.False(m_ship.GetCargoBayDoor().IsOpen());

        // Shot down, the boarder dies for good: XP shown and earned, the kill counted.
        int xpBefore = ObjectiveManager.Instance.GetCurrentXP();
        DamageInformation shot = new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard, 0f, 100f, 100f,
            DamageInformation.DamageTeam.PlayerSource, DamageInformation.EffectHintType.NoEffect);
        boarder.GetComponentInChildren<DamageableStandard>().DoPassThroughDamage(100f, shot);
        Assert.Equal(CharacterHealthState.CharacterState.Dead, boarder.GetHealthState().GetCurrentState());
        Assert.Equal(xpBefore + 20, ObjectiveManager.Instance.GetCurrentXP());
        Assert.NotNull(Object.FindObjectOfType<InMissionXPGainedOverlay>());
        Assert.Equal(1, SaveTypeAccess.Instance.GetCampaignData().GetData().GetStats().GetEnemyBoardersKilled().Get());
        // It leaves the crew's enemy list at once.
        EngineLoop.Frame();
        Assert.Empty(OnBoardTargetManager.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Champions ----

    // A champion as its prefab holds it: its data, a hull, the speaker its lines come from.
    private static PhasmidChampionData Champion()
    {
        PhasmidChampionData data = ScriptableObject.CreateInstance<PhasmidChampionData>().Named("Champion_Grub").Set("m_championName", "champion_grub")
            .Set("m_uniqueIdentifier", "Grub").Set("m_appearSpeechInitial", "grub_appears").Set("m_deathSpeech", "grub_dies")
            .Set("m_tauntSpeech", new[] { "grub_taunts" }).Set("m_jabberEvent", "GRUB_JABBER");
        return data.Set("m_inGamePrefab", EngineLoop.BuildPrefab("ChampionShip", go =>
        {
            EnemyChampionInMission champion = go.AddComponent<EnemyChampionInMission>();
            champion.Set("m_championData", data).Set("m_mainHull", go.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 500f))
                .Set("m_speaker", go.AddComponent<TopBarSpeakerChampion>().Set("m_champion", champion)).Set("m_musicRuleName", Trigger("Champion"));
        }));
    }

    [Fact]
    public void AChampionIsAnnouncedSpawnsNearTheShipIntroducesItselfAndIsDefeated()
    {
        PhasmidChampionData grub = Champion();
        LoadMission(fillArea: area =>
        {
            MissionObjectLocator locator = Host.Add<MissionObjectLocator>("ChampionLocator", area);
            Host.Add<PhasmidChampionSpawner>("ChampionSpawner", area).Set("m_autoStart", true).Set("m_chanceOfSpawn", 1f).Set("m_locator", locator);
        });
        CurrentGameState.Instance.GetCurrentGameMode().Set("m_campaignData", ScriptableObject.CreateInstance<CampaignData>()
            .Set("m_allMissions", new CampaignMissionData[0]).Set("m_allChampions", new[] { grub }));
        Assert.True(EngineLoop.RunUntil(() => MissionManager.Instance.HasChampionSpawned(), 60));
        Assert.True(MissionManager.Instance.HasChampionBeenAnnounced());
        Assert.Same(grub, MissionManager.Instance.GetSelectedChampionForMission());

        EnemyChampionInMission champion = Object.FindObjectOfType<EnemyChampionInMission>();
        Vector3 offset = champion.transform.position - m_ship.transform.position;
        Assert.InRange(new Vector2(offset.x, offset.z).magnitude, 1200f, 1800f);
        EngineLoop.Frame();
        Assert.Equal(1, SaveTypeAccess.Instance.GetCampaignData().GetData().GetTimesChampionEncountered(grub));

        champion.GetHullHealth().ForceDestroy();
        Assert.Contains("STING_CHAMPION_DEFEAT", WingroveRoot.PostedEventNames);
        Assert.True(AchievementSystem.Instance.GetAchievement("Champions1").IsUnlocked());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
