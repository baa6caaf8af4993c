using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Jobs 17, 27 and 28 (issue #12's remaining parts): manning a station and launching an escape pod,
/// through the animator state machines the scene's controller assets hold. The mission scene of
/// CrewInMissionTests (copied), with the crew's animator controller filled with the states and tags
/// CharacterAnimation and the CharacterInstruction classes expect.
[Collection("engine")]
public class CrewStationsItemsTests : System.IDisposable
{
    private readonly AreaData m_startArea;
    private readonly CrewRoleTypeData m_pilot, m_engineer;
    private Camera m_camera;
    private ShipSystems m_ship;
    private NavMeshArea m_deck;
    private System.Action m_sceneExtras; // what the scene holds besides the crew (created last)
    private WalkCollider m_floor;

    public CrewStationsItemsTests()
    {
        Host.Reset("Mission");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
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
        systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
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

    private MissionData OneAreaMission()
    {
        GameObject prefab = EngineLoop.BuildPrefab("Mission_Test", go =>
        {
            GameObject area = Empty("Area_Start", go.transform);
            area.SetActive(false);
            go.AddComponent<MissionPrefab>().Set("m_allAreas", new List<MissionPrefab.MissionPrefabArea>
            {
                new MissionPrefab.MissionPrefabArea { m_areaToggleHierarchy = area, m_forArea = m_startArea }
            });
        });
        return ScriptableObject.CreateInstance<MissionData>().Set("m_startArea", m_startArea).Set("m_missionObjectsPrefab", prefab)
            .Set("m_validAreas", new List<MissionData.MissionArea> { new MissionData.MissionArea { m_area = m_startArea } });
    }

    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadMission()
    {
        MissionData mission = OneAreaMission();
        EngineLoop.LoadObjects(LoadSystems);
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
            ShipStations stations = atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]);
            m_ship.Set("m_walkColliders", new[] { m_floor }).Set("m_allRacks", new EquipmentRack[0]).Set("m_defaultNavMeshArea", m_deck)
                .Set("m_shipNavigation", Child<ShipNavigationSystem>("Navigation", m_ship.transform).Set("m_shipSystems", m_ship))
                .Set("m_playerShipMotion", atRest.AddComponent<PlayerShipMotionControl>().Set("m_controller", atRest.AddComponent<GenericShipMotionController>()))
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
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew).Set("m_mainCamera", m_camera)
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
                    m_lineOfSightToThisPositions = new Vector2Int[0], m_goodCoverFromThisPositions = new Vector2Int[0], m_supportThisPositions = new Vector2Int[0],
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

    private CharacterAvatar SpawnAndSelectPilot()
    {
        LoadMission();
        // The crew spawn in the first frame and start in the next.
        EngineLoop.Frames(2);
        CharacterAvatar pilot = Crew[0];
        ContextControl.Instance.SelectCrewCharacter(pilot);
        return pilot;
    }

    [Fact]
    public void ACrewmanClickedOntoAStationWalksThereSitsThroughTheEnterAnimationAndLeavesThroughTheExit()
    {
        Station seat = null;
        m_sceneExtras = () => seat = DeckStation<Station>("Seat", new Vector3(3, 0, 3), ShipStations.StationType.Captain);
        CharacterAvatar pilot = SpawnAndSelectPilot();
        Animator animator = pilot.GetComponent<Animator>();

        ClickAt(new Vector3(3, 0.5f, 3));
        Assert.False(pilot.GetInstructionRunner().IsIdle());
        // He walks to the spot, the enter trigger plays the enter state, and its exit seats him.
        Assert.True(EngineLoop.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName(EnterSeat), 600));
        Assert.Same(seat, pilot.GetInMissionController().GetCurrentStation());
        Assert.Null(pilot.GetInMissionController().GetCurrentStationFullySeated());
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 60));
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("AtStation"));
        Assert.Same(seat, pilot.GetInMissionController().GetCurrentStationFullySeated());
        Assert.Same(pilot, seat.GetOccupiedBy());

        // A click on the deck: he stands up through the exit state and walks off; the seat is free.
        ClickAt(new Vector3(-2, 0, -2));
        Assert.True(pilot.GetInMissionController().IsLeavingStation());
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 600));
        Assert.False(pilot.GetInMissionController().IsLeavingStation());
        Assert.Null(seat.GetOccupiedBy());
        Assert.NotNull(seat.GetInteraction(Crew[1]));
        Assert.True(Vector3.Distance(new Vector3(-2, 0, -2), pilot.transform.localPosition) <= 0.2f, pilot.transform.localPosition.ToString());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The pod's own animator: docked, then on DoEject the eject clip, whose last frame calls
    // OnEjectComplete.
    private static RuntimeAnimatorController PodController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Docked", 1f, true);
        layer.AddState("Eject", 1.5f).AddEvent(1f, "OnEjectComplete");
        layer.AddTransition(null, "Eject", AnimatorCondition.If("DoEject"));
        return controller;
    }

    // An escape pod system as its ship upgrade spawns it: the slot, its hatch, and the pod station.
    private EscapePodStation EscapePod(Vector3 at)
    {
        ShipUpgradeSystemReference slot = Child<ShipUpgradeSystemReference>("EscapePodSlot", m_ship.transform).Set("m_slotReference", "EscapePod");
        EscapePodExternalHatch outer = Child<EscapePodExternalHatch>("OuterHatch", slot.transform);
        outer.Set("m_hatchAnimator", outer.gameObject.AddComponent<Animator>());
        EscapePodHatch hatch = Child<EscapePodHatch>("Hatch", slot.transform).Set("m_externalHatch", outer);
        hatch.Set("m_hatchAnimator", hatch.gameObject.AddComponent<Animator>());
        EscapePodStation pod = DeckStation<EscapePodStation>("EscapePod", at, ShipStations.StationType.EscapePod);
        pod.transform.SetParent(slot.transform, false);
        Animator animator = pod.gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = PodController();
        Rigidbody body = Child<Rigidbody>("Pod", pod.transform);
        body.isKinematic = true;
        ShipUpgradeSpawnedBySystem spawnedBy = pod.gameObject.AddComponent<ShipUpgradeSpawnedBySystem>();
        spawnedBy.SetSpawnedBy(slot); // what the slot does for what it spawns
        return pod.Set("m_animator", animator).Set("m_countdownTime", 2f).Set("m_podRigidbody", body).Set("m_pushAwayVelocity", 3f)
            .Set("m_podTractorBeamable", Child<TractorBeamGrabbableObject>("Grabbable", body.transform).Set("m_rootTransform", body.transform)
                .Set("m_hierarchyWhenEnabled", Empty("GrabMarker", body.transform)).Set("m_objectLocator", body.gameObject.AddComponent<MissionObjectLocator>()))
            .Set("m_attachTransform", Empty("Seat", body.transform).transform).Set("m_audioVoice", pod.gameObject.AddComponent<WingroveAudioVoice>())
            .Set("m_spawnedBySystem", spawnedBy);
    }

    [Fact]
    public void ACrewmanInAnEscapePodIsLaunchedAfterTheCountdownWhenTheEjectClipEnds()
    {
        EscapePodStation pod = null;
        m_sceneExtras = () => pod = EscapePod(new Vector3(-3, 0, 3));
        CharacterAvatar pilot = SpawnAndSelectPilot();
        Assert.Contains(pod, m_ship.GetShipStations().GetEscapePodStations());

        ClickAt(new Vector3(-3, 0.5f, 3));
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 600));
        Assert.Same(pilot, pod.GetOccupiedBy());

        // The panel's launch button: a 2 s countdown, then the eject clip, then the pod is away.
        pod.EjectPod();
        Assert.Equal(EscapePodStation.State.PreppingLaunch, pod.GetState());
        Assert.Contains("ESCAPEPOD_CHARGE_START", WingroveRoot.PostedEventNames);
        Assert.True(EngineLoop.RunUntil(() => pod.GetState() == EscapePodStation.State.Launching, 150));
        Assert.Contains("ESCAPEPOD_LAUNCH", WingroveRoot.PostedEventNames);
        Assert.Equal(CharacterMovementController.MovementMode.EscapePod, pilot.GetMovementController().GetCurrentMovementMode());
        Assert.True(EngineLoop.RunUntil(() => pod.GetState() == EscapePodStation.State.Launched, 100));
        Assert.False(pod.GetEscapePodTransform().GetComponent<Rigidbody>().isKinematic);
        Assert.Null(pod.GetInteraction(Crew[1]));
        // Adrift in the area, with its crewman aboard, for a tractor beam to bring back.
        Assert.Same(m_startArea, pilot.GetInMissionController().GetCurrentArea());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
