using System.Collections.Generic;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;

/// Shared builders for the mission scene's data: the start area and a mission of that one area.
/// (Named apart from the MissionScene classes some tests keep for what their scene holds.)
public static class MissionSetup
{
    /// The start area, with its own prefab: its information and sky, no exits.
    public static AreaData StartArea()
    {
        AreaData area = ScriptableObject.CreateInstance<AreaData>().Named("Area_Start").Set("m_paths", new AreaData[0]);
        area.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_Start", go => go.AddComponent<AreaInformation>()
            .Set("m_area", area).Set("m_waypoints", new List<HyperspaceWaypoint>()).Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")))));
        return area;
    }

    /// A mission of the one start area, its objects prefab holding the area's (inactive) hierarchy,
    /// which fillArea may fill.
    public static MissionData OneAreaMission(AreaData startArea, System.Action<Transform> fillArea = null)
    {
        GameObject prefab = EngineLoop.BuildPrefab("Mission_Test", go =>
        {
            GameObject area = new GameObject("Area_Start");
            area.transform.SetParent(go.transform, false);
            area.SetActive(false);
            fillArea?.Invoke(area.transform);
            go.AddComponent<MissionPrefab>().Set("m_allAreas", new List<MissionPrefab.MissionPrefabArea>
            {
                new MissionPrefab.MissionPrefabArea { m_areaToggleHierarchy = area, m_forArea = startArea }
            });
        });
        return ScriptableObject.CreateInstance<MissionData>().Set("m_startArea", startArea).Set("m_missionObjectsPrefab", prefab)
            .Set("m_validAreas", new List<MissionData.MissionArea> { new MissionData.MissionArea { m_area = startArea } });
    }

    // ---- the boot systems a mission scene needs ----

    /// The system prefab as the boot scene leaves it for a mission: audio, with the music mixer's
    /// soundtrack group the music rules listen to (the given object, or a new one; no mixers at all
    /// without musicMixer), pools, language, the scene loader, the save (withSystemData: its system
    /// data too), the game state and the music rules' catalogue. The caller adds what its scene
    /// needs besides, and keeps it over scene loads.
    public static GameObject MissionSystems(bool withSystemData = false, bool musicMixer = true, GameObject soundtrack = null)
    {
        GameObject systems = new GameObject("SystemPrefab");
        WingroveRoot root = systems.AddComponent<WingroveRoot>();
        if (musicMixer)
        {
            Transform mixer = new GameObject("MainMixer").transform;
            mixer.SetParent(root.transform, false);
            Transform music = new GameObject("MusicMixer").transform;
            music.SetParent(mixer, false);
            if (soundtrack == null) soundtrack = new GameObject("Soundtrack");
            soundtrack.transform.SetParent(music, false);
            soundtrack.AddComponent<WingroveGroupInformation>();
        }
        systems.AddComponent<PoolManager>();
        systems.AddComponent<TexturePool>();
        systems.AddComponent<LanguageCatalogue>();
        systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
        SaveTypeAccess save = systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
        if (withSystemData) save.Set("m_systemData", systems.AddComponent<SystemDataContainer>());
        systems.AddComponent<CurrentGameState>();
        systems.AddComponent<MusicSelectionRulesCatalogue>();
        return systems;
    }

    /// Every flash the flash catalogue holds.
    public static readonly string[] FlashSettings =
    {
        "m_damageHitFlash", "m_damageHitFlashAlreadyDestroyed", "m_lowHealthFlash", "m_lowHealthFlashSystem", "m_criticalHealthFlash",
        "m_destroyedFlash", "m_irradiatedState", "m_beingIrradiatedFlash", "m_healingFlash", "m_healCompleteFlash", "m_oxygenDamageFlash", "m_frozenDeathFlash",
    };

    /// The flash catalogue: one plain setting for every flash, or (oneEach) a plain setting of its own
    /// for each, named after it.
    public static FlashCatalogue AddFlashCatalogue(GameObject systems, bool oneEach = false)
    {
        FlashCatalogue flashes = systems.AddComponent<FlashCatalogue>();
        FlashManagerFlashSetting flash = oneEach ? null : ScriptableObject.CreateInstance<FlashManagerFlashSetting>();
        foreach (string setting in FlashSettings)
        {
            flashes.Set(setting, oneEach ? ScriptableObject.CreateInstance<FlashManagerFlashSetting>().Named(setting) : flash);
        }
        return flashes;
    }

    /// The pooled explosions and hit effects, each a plain prefab.
    public static void AddPooledEffects(GameObject systems)
    {
        CommonObjectPoolReferences effects = systems.AddComponent<CommonObjectPoolReferences>();
        foreach (string fx in new[] { "m_fxEnergyVsHull", "m_fxProjectileVsHull", "m_fxEnergyVsShield", "m_fxProjectileVsShield", "m_fxExplosionExtraHuge",
            "m_fxExplosionHuge", "m_fxExplosionLarge", "m_fxExplosionMed", "m_fxExplosionMegaWeapon", "m_fxExplosionPlasmaLance", "m_fxExplosionMissileImpact" })
        {
            effects.Set(fx, EngineLoop.NewPrefab(fx));
        }
    }

    // ---- what the mission scene holds around the player's ship ----

    /// The ship spawner (of the given ship, with its cargo bay blocker), a crew spawner with no crew
    /// shortcuts, and the ContextControl over them with its hooks and UI nodes; withCameras gives it
    /// a main and a 2D UI camera.
    public static ContextControl AddContextControl(ShipSystems ship, bool withCameras = false)
    {
        PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", ship)
            .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
        CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
            .Set("m_shortcutButtons", new UIInteractionFilterButtonPressForUISelectable[0]);
        ContextControl context = Host.Add<ContextControl>("ContextControl")
            .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew);
        if (withCameras)
        {
            context.Set("m_mainCamera", Host.Add<Camera>("MainCamera")).Set("m_main2DUICamera", Host.Add<Camera>("UICamera"));
        }
        return context.Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
            .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
            .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
            .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
            .Set("m_uiHideHierarchy", new GameObject("HideableUI"));
    }

    /// A plain fire piece, as the fire manager lights it: slow to spread, put out through its
    /// interactive, its effects bare particle systems.
    public static GameObject FirePiecePrefab()
    {
        return EngineLoop.BuildPrefab("FirePiece", go =>
        {
            OnBoardFirePiece piece = go.AddComponent<OnBoardFirePiece>();
            go.AddComponent<SphereCollider>();
            piece.Set("m_fireIncreaseAmount", 1f).Set("m_fireDecreaseOxygenSpeed", 2f).Set("m_timeToSpawnOtherFire", 1000f)
                .Set("m_fireInteractive", go.AddComponent<FireInteractive>().Set("m_firePiece", piece))
                .Set("m_effectController", go.AddComponent<FireEffectController>().Set("m_smoulderEffect", Host.Add<ParticleSystem>("Smoulder", go.transform))
                    .Set("m_bigFireEffect", Host.Add<ParticleSystem>("Big", go.transform)).Set("m_putOutEffect", Host.Add<ParticleSystem>("PutOut", go.transform))
                    .Set("m_audioVoice", go.AddComponent<WingroveAudioVoice>()));
        });
    }

    /// A mission of the start area alone whose objects prefab holds no areas.
    public static MissionData NoAreaMission(AreaData startArea)
    {
        return ScriptableObject.CreateInstance<MissionData>().Set("m_startArea", startArea)
            .Set("m_missionObjectsPrefab", EngineLoop.BuildPrefab("Mission_Test", go => go.AddComponent<MissionPrefab>().Set("m_allAreas", new List<MissionPrefab.MissionPrefabArea>())))
            .Set("m_validAreas", new List<MissionData.MissionArea> { new MissionData.MissionArea { m_area = startArea } });
    }

    private static MusicSelectionRuleTriggerName Trigger(string name)
    {
        return ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(name);
    }

    /// The lean mission scene (ship systems at rest, no crew) with what enemies use: the target
    /// manager (the player ship registers with it through its target identifier), the on-board
    /// target list, the batch that moves generic ships, and a game mode with one difficulty.
    /// fillSystems adds to the boot systems; addContext makes the context control (by default one
    /// with a main camera).
    public static ShipSystems LeanMission(MissionData mission, System.Action<GameObject> fillSystems = null, System.Func<ShipSystems, ContextControl> addContext = null)
    {
        ShipSystems ship = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject systems = MissionSystems();
            fillSystems?.Invoke(systems);
            Object.DontDestroyOnLoad(systems);
            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            Host.Add<TargetManager>("Targets").Set("m_fightersPresentLow", Trigger("FightersLow")).Set("m_fightersPresentMid", Trigger("FightersMid"))
                .Set("m_fightersPresentHigh", Trigger("FightersHigh")).Set("m_fightersPresentWeird", Trigger("FightersWeird"));
            Host.Add<OnBoardTargetManager>("OnBoardTargets");
            Host.Add<ShipMotionBatch>("ShipMotion");
            Host.Add<AchievementSystem>("Achievements");

            ship = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            GameObject atRest = new GameObject("SystemsAtRest");
            atRest.SetActive(false);
            atRest.transform.SetParent(ship.transform, false);
            PlayerShipMotionControl motion = atRest.AddComponent<PlayerShipMotionControl>().Set("m_controller", atRest.AddComponent<GenericShipMotionController>());
            ship.Set("m_shipNavigation", Host.Add<ShipNavigationSystem>("Navigation", ship.transform).Set("m_shipSystems", ship))
                .Set("m_playerShipMotion", motion)
                .Set("m_reactor", atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", atRest.AddComponent<ShipSystemHealthReactor>()))
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]));
            ship.gameObject.AddComponent<PlayerShipTargetIdentifier>().Set("m_shipSystems", ship).Set("m_shipMotionController", motion)
                .Set("m_targetType", TargetManager.TargetType.PlayerTeam).Set("m_eggScale", new Vector3(10f, 5f, 10f));
            if (addContext != null) addContext(ship);
            else AddContextControl(ship).Set("m_mainCamera", Host.Add<Camera>("MainCamera"));
            // Crew speech (other jobs') takes the asteroid warning; its checks of ship systems stay off.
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
        RegisterCampaignMode();
        return ship;
    }

    /// An enemy fighter as its prefab holds it: ship core, target identifier, motion, hull (5 XP when
    /// destroyed), wing membership, a target finder looking for the player team, and the standard
    /// AI playlist (idle until a target is found, then wing attack runs; destroyed: destroy self;
    /// fleeing: leave). extra adds to it.
    public static GameObject FighterPrefab(string name, float health, System.Action<GameObject, NonPlayerShipStandardAIPlaylist, DamageableFighterShipHull> extra = null)
    {
        return EngineLoop.BuildPrefab(name, go =>
        {
            NonPlayerShip ship = go.AddComponent<NonPlayerShip>();
            TargetIdentifier target = go.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam);
            GenericShipMotionController motion = go.AddComponent<GenericShipMotionController>().Set("m_maxSpeed", 100f).Set("m_acceleration", 50f)
                .Set("m_rotateAcceleration", 5f).Set("m_maxRotateVel", 2f).Set("m_slowdown", 1f).Set("m_rotateSlowdown", 1f).Set("m_returnToUpSpeed", 1f);
            target.Set("m_movementController", motion);
            DamageableFighterShipHull hull = go.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", health).Set("m_xpToGiveOnDestroy", 5)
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

    /// The main campaign's game mode, with one difficulty setting.
    public static void RegisterCampaignMode()
    {
        GameDifficultySettings difficulty = ScriptableObject.CreateInstance<GameDifficultySettings>()
            .Set("m_difficultySettings", new[] { new GameDifficultySettings.DifficultySetting { m_enemyAccuracy = new GameDifficultySettings.DynamicDifficultyVariable() } });
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign").Set("m_difficultySettings", difficulty).AddToCatalogue();
    }

    // ---- Ship parts: an upgrade (its fields given as name, value pairs), an upgrade slot, a
    // reactor-powered system and an audio voice. ----
    public static ShipUpgradeEquippableCatalogueItem Upgrade(string name, ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType type, params object[] fields)
    {
        ShipUpgradeEquippableCatalogueItem item = ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Named(name).Set("m_category", type);
        for (int i = 0; i < fields.Length; i += 2)
        {
            item.Set((string)fields[i], fields[i + 1]);
        }
        return item;
    }

    public static ShipUpgradeSystemReference Slot(string slot, Transform parent)
    {
        return Host.Add<ShipUpgradeSystemReference>("Slot_" + slot, parent).Set("m_slotReference", slot);
    }

    public static ReactorDrivenSystem PowerSystem(string name, int max, Transform parent, bool canSteal = false)
    {
        return Host.Add<ReactorDrivenSystem>(name, parent).Set("m_maxPowerUnits", max).Set("m_systemNameLangKey", name).Set("m_allocateCanSteal", canSteal);
    }

    public static WingroveAudioVoice Voice(Transform parent)
    {
        return Host.Add<WingroveAudioVoice>("Voice", parent);
    }
}
