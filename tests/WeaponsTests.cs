/*
 * Runs the front weapon station end to end in a mission scene built from scratch, and checks the
 * results through the audio event names that WingroveRoot logs and through TargetManager state.
 * The constructor resets the host, input, audio log and random seed before each test. LoadMission
 * then creates the systems, managers, player ship and front turret, fits the turret's pod from the
 * save's "WeaponFront" slot, and by default seats a gunner. Fighters arrive through OneWave and
 * FighterPrefab. PressSpace and LookAt play the player's part in tagging, because the turret only
 * aims at targets that are tagged or need no tag. Each test then steps frames through EngineLoop
 * and asserts on counts of events such as CANNON_FIRE, HULL_IMPACT and ARMOUR_IMPACT.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Weapons: a mission scene (as EnemiesTests builds it: ship systems at rest, the player ship a
/// target) with tagging (TagManager, cameras, tag markers, as PilotingWeaponsTests) and a front
/// weapon station whose cannon pod comes from the campaign save, firing pooled projectiles that
/// the projectile batch raycasts against enemy fighters' hulls.
[Collection("engine")]
public class WeaponsTests
{
    /// <summary>
    /// The layer given to fighters and armour plating. DamageUtils masks on the same layer as 1
    /// &lt;&lt; 9 = 512, so shells only register hits on colliders placed on it.
    /// </summary>
    private const int EnemyLayer = 9;
    private const int Space = 19; // the Rewired action RewiredEventGenerator reads as KeyboardSpace

    /// <summary>
    /// Fetched fresh for each test and handed to MissionSetup.OneAreaMission, so every mission has
    /// a single area that the test's fillArea callback populates.
    /// </summary>
    private readonly AreaData m_startArea;

    /// <summary>
    /// xUnit builds a new instance for every test, so these resets run before each one. Tests in
    /// the "engine" collection are not run in parallel, which keeps the shared engine state from
    /// overlapping between tests.
    /// </summary>
    public WeaponsTests()
    {
        Host.Reset("Mission");
        ReInput.Reset();
        // Empties the posted-event log, so counts such as Shots() and HULL_IMPACT only include
        // events from the current test.
        WingroveRoot.ClearLog();
        // A fixed seed, so any UnityEngine.Random draws repeat the same way on every run.
        Random.InitState(19);
        m_startArea = MissionSetup.StartArea();
    }

    /// <summary>
    /// The handles a test keeps after LoadMission. Turret and Finder are looked up under the
    /// station once loading is done.
    /// </summary>
    private class Ship
    {
        public ShipSystems Systems;
        public WeaponStation Station;
        public ShipTurretWeapon Turret;
        public TargetFinderPlayerTurret Finder;
        public CharacterAvatar Gunner;
    }

    /// <summary>
    /// Creates a named trigger asset. It fills TargetManager's fighter-count fields and each music
    /// rule field.
    /// </summary>
    private static MusicSelectionRuleTriggerName Trigger(string name)
    {
        return ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(name);
    }

    // The systems the boot scene left behind.
    private static void LoadSystems()
    {
        // Builds the persistent systems object. Under the WingroveRoot it nests MainMixer, then
        // MusicMixer, then Soundtrack, which carries the group information.
        GameObject systems = new GameObject("SystemPrefab");
        WingroveRoot root = systems.AddComponent<WingroveRoot>();
        Transform mixer = new GameObject("MainMixer").transform;
        mixer.SetParent(root.transform, false);
        Transform music = new GameObject("MusicMixer").transform;
        music.SetParent(mixer, false);
        GameObject soundtrack = new GameObject("Soundtrack");
        soundtrack.transform.SetParent(music, false);
        soundtrack.AddComponent<WingroveGroupInformation>();
        systems.AddComponent<PoolManager>();
        MissionSetup.AddFlashCatalogue(systems);
        MissionSetup.AddPooledEffects(systems);
        systems.AddComponent<UIInteractionStack>();
        systems.AddComponent<RewiredEventGenerator>();
        systems.AddComponent<LanguageCatalogue>();
        // Set assigns a private field by name and returns the component, so a single line can wire
        // the loader to its indicator.
        systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
        // The save access object holds the campaign container and the system container.
        // LoadMission later calls New() on both through SaveTypeAccess.Instance.
        systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>()).Set("m_systemData", systems.AddComponent<SystemDataContainer>());
        systems.AddComponent<CurrentGameState>();
        systems.AddComponent<MusicSelectionRulesCatalogue>();
        systems.AddComponent<ShipUpgradeEquippableCatalogue>();
        systems.AddComponent<CrewRoleCatalogue>();
        // Keeps the systems object alive across scene loads.
        Object.DontDestroyOnLoad(systems);
    }

    // A cannon: 8 damage a shot, 5 shots a second at 500 a second, needing no power unless said.
    private static WeaponDefinition Cannon(bool requiresPower = false)
    {
        // The shell prefab carries a ShipProjectile and an effect scaler that has one
        // Standard-shader brightness material and no renderers to update.
        GameObject projectile = EngineLoop.BuildPrefab("CannonShell", go => go.AddComponent<ShipProjectile>()
            .Set("m_effectScaler", go.AddComponent<ProjectileEffectScaler>().Set("m_brightnessMaterials", new[] { new Material(Shader.Find("Standard")) }).Set("m_materialsToUpdate", new Renderer[0])));
        // A fire delay of 0.2 s gives 5 shots a second. Each shot posts "CANNON_FIRE", which is
        // the event Shots() counts.
        return ScriptableObject.CreateInstance<WeaponDefinition>().Named("Cannon").Set("m_projectilePrefab", projectile)
            .Set("m_projectileMovementSpeed", 500f).Set("m_weaponFireMethod", WeaponDefinition.WeaponFireMethod.Projectile)
            .Set("m_fireDelay", 0.2f).Set("m_damage", 8f).Set("m_requiresPower", requiresPower).Set("m_fireAudioEvent", "CANNON_FIRE");
    }

    // A mortar: the cannon lobbing curved shells that do half their damage to armour.
    private static WeaponDefinition Mortar()
    {
        // The curved shell gets Spin and Rise child transforms for its rotate and offset fields.
        GameObject shell = EngineLoop.BuildPrefab("MortarShell", go => go.AddComponent<ShipProjectileCurved>()
            .Set("m_effectScaler", go.AddComponent<ProjectileEffectScaler>().Set("m_brightnessMaterials", new Material[0]).Set("m_materialsToUpdate", new Renderer[0]))
            .Set("m_rotateTransform", Host.Add<Transform>("Spin", go.transform)).Set("m_offsetTransform", Host.Add<Transform>("Rise", go.transform)));
        // Takes Cannon() and swaps in the mortar shell, so damage stays 8. An armour multiplier of
        // 0.5 makes each hit on plating worth 8 × 0.5 = 4.
        return Cannon().Set("m_projectilePrefab", shell).Set("m_damageMultiplierArmour", 0.5f);
    }

    // The mission scene: the player ship at the origin with its front weapon station, the
    // turret's pod fitted from the save's "WeaponFront" slot; the area holds what fillArea adds.
    private Ship LoadMission(WeaponDefinition weapon, System.Action<Transform> fillArea, bool seatGunner = true)
    {
        // The returned Ship is filled in partly inside LoadObjects and partly after it.
        Ship ship = new Ship();
        MissionData mission = MissionSetup.OneAreaMission(m_startArea, fillArea);
        // The pod prefab has one Barrel firing transform, 2 units forward along the pod's local z
        // axis.
        GameObject pod = EngineLoop.BuildPrefab("CannonPod", go =>
        {
            Transform barrel = new GameObject("Barrel").transform;
            barrel.SetParent(go.transform, false);
            barrel.localPosition = new Vector3(0f, 0f, 2f);
            go.AddComponent<WeaponPod>().Set("m_animator", go.AddComponent<Animator>()).Set("m_firingTransforms", new[] { barrel });
        });
        // Everything in the scene is created inside this EngineLoop.LoadObjects callback.
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();
            // A catalogue item of the WeaponStationPod category. It ties the pod prefab to the
            // weapon definition under test.
            ShipUpgradeEquippableCatalogueItem cannon = ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Named("Cannon_Mk1")
                .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.WeaponStationPod)
                .Set("m_prefabsToCreate", new[] { pod }).Set("m_weaponDefinitions", new[] { weapon });
            cannon.AddToCatalogue();
            // Both save containers start new before the upgrade is set. The "WeaponFront" key must
            // match the m_slotReference that FrontTurret gives its ShipUpgradeSystemReference.
            SaveTypeAccess.Instance.GetCampaignData().New();
            SaveTypeAccess.Instance.GetSystemData().New();
            SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetUpgrade("WeaponFront", cannon);

            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            Host.Add<TargetManager>("Targets").Set("m_fightersPresentLow", Trigger("FightersLow")).Set("m_fightersPresentMid", Trigger("FightersMid"))
                .Set("m_fightersPresentHigh", Trigger("FightersHigh")).Set("m_fightersPresentWeird", Trigger("FightersWeird"));
            Host.Add<OnBoardTargetManager>("OnBoardTargets");
            Host.Add<ShipMotionBatch>("ShipMotion");
            Host.Add<AchievementSystem>("Achievements");
            Host.Add<ShipProjectileBatch>("Projectiles");
            // Both damage masks cover only layer 9. The turret's PlayerSource team therefore
            // damages only colliders on EnemyLayer.
            Host.Add<DamageUtils>("Damage").Set("m_damageLayersPlayerSource", (LayerMask)(1 << EnemyLayer)).Set("m_damageLayersAll", (LayerMask)(1 << EnemyLayer));

            // The ship: systems at rest but for the cameras and the front weapon station.
            ShipSystems systems = ship.Systems = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            Transform t = systems.transform;
            // The object is made inactive before components are added. In Unity, components on an
            // inactive object do not get Awake or Update while it stays inactive, but other
            // objects can still hold references to them.
            GameObject atRest = new GameObject("SystemsAtRest");
            atRest.SetActive(false);
            atRest.transform.SetParent(t, false);
            PlayerShipMotionControl motion = atRest.AddComponent<PlayerShipMotionControl>().Set("m_controller", atRest.AddComponent<GenericShipMotionController>());
            ShipReactor reactor = atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", atRest.AddComponent<ShipSystemHealthReactor>());
            // The player ship's own target identifier, on the PlayerTeam. FrontTurret passes it to
            // the turret as m_fromTarget.
            PlayerShipTargetIdentifier self = systems.gameObject.AddComponent<PlayerShipTargetIdentifier>().Set("m_shipSystems", systems).Set("m_shipMotionController", motion)
                .Set("m_targetType", TargetManager.TargetType.PlayerTeam).Set("m_eggScale", new Vector3(10f, 5f, 10f));
            ShipCameraController cameras = Host.Add<ShipCameraController>("Cameras", t);
            // Each of these nine camera fields gets its own ShipCamera child under the controller.
            foreach (string camera in new[] { "m_interiorCameraCloseUp", "m_interiorCamera", "m_exteriorCameraLanded", "m_exteriorCameraOrbit01", "m_exteriorCameraOrbit02",
                "m_exteriorCameraOrbit03", "m_exteriorCameraOrbit04", "m_targetingModeCamera", "m_hyperJumpCamera" })
            {
                cameras.Set(camera, Host.Add<ShipCamera>(camera, cameras.transform));
            }
            // The station is built before the systems are wired, so it can be assigned as the
            // ShipStations' m_frontWeaponStation.
            ship.Station = FrontTurret(t, self, motion, reactor, ship);
            systems.Set("m_shipNavigation", Host.Add<ShipNavigationSystem>("Navigation", t).Set("m_shipSystems", systems))
                .Set("m_playerShipMotion", motion).Set("m_reactor", reactor).Set("m_cameraController", cameras)
                .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]).Set("m_frontWeaponStation", ship.Station));

            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", systems)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new UIInteractionFilterButtonPressForUISelectable[0]);
            Camera uiCamera = Host.Add<Camera>("UICamera");
            uiCamera.orthographic = true;
            uiCamera.gameObject.AddComponent<tk2dCamera>();
            // ContextControl holds the TagManager, with a tag radius of 100 in UI screen size, and
            // the main camera that LookAt turns.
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
            Host.Add<UIInteractionFilterTaggingTargetingModeSwitch>("TaggingSwitch").Set("m_autoAddRemoveMouse", true);
            // Added but switched off at once.
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech").enabled = false;
            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            foreach (string trigger in new[] { "m_areaIsHuman", "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_onReturnJourneyGood", "m_goingBadly" })
            {
                rules.Set(trigger, Trigger(trigger));
            }
            Host.Add<TopBarInfoQueue>("TopBar");
            Host.Add<SpeechPrioritiser>("Speech");

            // The mission data goes onto CurrentGameState before the MissionManager component is
            // added.
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            Host.Add<MissionManager>("MissionManager");

            ship.Gunner = Host.Add<CharacterAvatar>("Gunner");
            ship.Gunner.Set("m_characterAnimation", ship.Gunner.gameObject.AddComponent<CharacterAnimation>().Set("m_animator", ship.Gunner.gameObject.AddComponent<Animator>()));
        });
        // Runs after the loading callback has built the scene.
        MissionSetup.RegisterCampaignMode();
        // The clustering test passes false. With no gunner in the seat, the station is left empty.
        if (seatGunner)
        {
            ship.Station.SetImmediateInStation(ship.Gunner);
        }
        // The Turret and TargetFinder objects are children of the station, added in FrontTurret,
        // so these lookups find them.
        ship.Turret = ship.Station.GetComponentInChildren<ShipTurretWeapon>();
        ship.Finder = ship.Station.GetComponentInChildren<TargetFinderPlayerTurret>();
        return ship;
    }

    // The front turret on top of the ship: yaw node, pitch node under it, the aim node under that
    // with the pod's spawn node, turning through a full circle and 80 degrees up or down.
    private static WeaponStation FrontTurret(Transform ship, TargetIdentifier self, PlayerShipMotionControl motion, ShipReactor reactor, Ship into)
    {
        // The station sits 5 units above the ship's origin.
        WeaponStation station = Host.Add<WeaponStation>("WeaponFront", ship).Set("m_stationType", ShipStations.StationType.WeaponFront).Set("m_skillEffects", new SkillEffectEnabler[0]);
        station.transform.localPosition = new Vector3(0f, 5f, 0f);
        // Builds the node chain yaw → pitch → aim → podNode. Each node is parented with
        // worldPositionStays false, so it sits at its parent's origin.
        Transform yaw = new GameObject("RotateY").transform;
        yaw.SetParent(station.transform, false);
        Transform pitch = new GameObject("RotateX").transform;
        pitch.SetParent(yaw, false);
        Transform aim = new GameObject("Aim").transform;
        aim.SetParent(pitch, false);
        Transform podNode = new GameObject("PodNode").transform;
        podNode.SetParent(aim, false);
        // The slot spawns the fitted item's prefabs at podNode, so the pod and its barrel follow
        // the aim node.
        ShipUpgradeSystemReference slot = Host.Add<ShipUpgradeSystemReference>("Slot_WeaponFront", station.transform).Set("m_slotReference", "WeaponFront")
            .Set("m_prefabSpawnNodes", new[] { podNode });
        // The weapons reactor system has at most 2 power units. The energy-cannon test checks that
        // without backup power the effectiveness multiplier is 0.
        ReactorDrivenSystem power = Host.Add<ReactorDrivenSystem>("WeaponPower", station.transform).Set("m_maxPowerUnits", 2).Set("m_systemNameLangKey", "Weapons");
        ShipTurretPowerProviderReactor provider = Host.Add<ShipTurretPowerProviderReactor>("PowerProvider", station.transform).Set("m_reactorSetting", power);
        // The turret fires as PlayerSource from the player ship's identifier, and gets its power
        // through the reactor provider.
        ShipTurretWeapon turret = Host.Add<ShipTurretWeapon>("Turret", station.transform).Set("m_damageTeam", DamageInformation.DamageTeam.PlayerSource)
            .Set("m_fromTarget", self).Set("m_audioVoice", Host.Add<WingroveAudioVoice>("TurretVoice", station.transform)).Set("m_powerProvider", provider);
        // Looks for EnemyTeam targets up to 3000 away, with aim as the forward direction. Fighters
        // spawned 700 out are within this range.
        TargetFinderPlayerTurret finder = Host.Add<TargetFinderPlayerTurret>("TargetFinder", station.transform).Set("m_targetTypeToLookFor", TargetManager.TargetType.EnemyTeam)
            .Set("m_maxVisibilityRange", 3000f).Set("m_currentDirectionForward", aim).Set("m_alwaysPrioritiseDirection", station.transform).Set("m_basicAimForwardNode", aim);
        // Links the save slot to the turret that the fitted pod drives.
        WeaponPodSelection pods = Host.Add<WeaponPodSelection>("Pods", station.transform).Set("m_weaponPodSelectionAnimator", station.gameObject.AddComponent<Animator>())
            .Set("m_systemReference", slot).Set("m_weaponToControl", turret);
        RadiationSource radiation = Host.Add<RadiationSource>("OverdriveRadiation", station.transform);
        // A radiation source with damage switched off.
        radiation.Set("m_sphereCollider", radiation.gameObject.AddComponent<SphereCollider>()).Set("m_particleSystem", radiation.gameObject.AddComponent<ParticleSystem>()).Set("m_damageEnabled", false);
        // The station's X rotation limits are ±180 and its Y limits are ±80. The aiming skill
        // asset is named "Aiming". The tests give the gunner no level in it, and the damage
        // arithmetic assumes a multiplier of 1.
        return station.Set("m_shipTurret", turret).Set("m_targetFinder", finder).Set("m_rotationNodeY", yaw).Set("m_rotationNodeX", pitch)
            .Set("m_currentAimingDirectionNode", aim).Set("m_minRotationX", -180f).Set("m_maxRotationX", 180f).Set("m_minRotationY", -80f).Set("m_maxRotationY", 80f)
            .Set("m_aimingSkill", ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Named("Aiming").Set("m_identifier", "Aiming"))
            .Set("m_weaponPod", pods).Set("m_reactor", reactor).Set("m_shipMotionControl", motion).Set("m_powerProvider", provider)
            .Set("m_radiationSource", radiation).Set("m_sparksParticleSystem", station.gameObject.AddComponent<ParticleSystem>())
            .Set("m_audioVoice", Host.Add<WingroveAudioVoice>("StationVoice", station.transform)).Set("m_fireSpawnNode", station.transform)
            .Set("m_doorAnimation", station.gameObject.AddComponent<Animation>());
    }

    // The on-screen marker a taggable item instantiates.
    private static GameObject Marker()
    {
        // A marker prefab with no toggleable hierarchies and no progress sprites. TaggableItem
        // creates instances of it.
        return EngineLoop.BuildPrefab("TagMarker", go => go.AddComponent<TaggableUIMarker>()
            .Set("m_toggleableHierarchies", new GameObject[0]).Set("m_progressSprites", new tk2dRadialSprite[0]));
    }

    // An enemy fighter as its prefab holds it, with what weapons need of it: a tag it must be given
    // before turrets aim at it, and a hull collider of radius 6 on the enemy layer; extra adds more.
    private static GameObject FighterPrefab(string name, GameObject marker, float health, System.Action<GameObject, DamageableFighterShipHull> extra = null)
    {
        // The extra callback runs before the tag and collider are added. Anything it adds (the
        // armour plating) therefore goes on first.
        return MissionSetup.FighterPrefab(name, health, (go, playlist, hull) =>
        {
            extra?.Invoke(go, hull);
            TaggableItem tag = go.AddComponent<TaggableItem>().Set("m_taggableUIItemPrefab", marker).Set("m_initiallyTaggable", true);
            // With m_requiresTag set, the finder skips this fighter until it is tagged. The first
            // test checks that the best target stays null before tagging.
            go.GetComponent<TargetIdentifier>().Set("m_requiresTag", true).Set("m_taggableItem", tag);
            go.layer = EnemyLayer;
            // The hull collider has radius 6, sits on the enemy layer and is centred on the
            // fighter.
            go.AddComponent<SphereCollider>().radius = 6f;
        });
    }

    // A wave spawner in the area sending one wing of the given fighters, 700 out, half a second in.
    private static System.Action<Transform> OneWave(params GameObject[] fighters)
    {
        // The returned action is passed to LoadMission as fillArea, and runs when the area is
        // built.
        return area =>
        {
            FighterSpawnerPreset preset = ScriptableObject.CreateInstance<FighterSpawnerPreset>()
                .Set("m_waveSelections", new[] { new FighterSpawnerPreset.FighterSpawnerWave { m_fightersToSpawn = fighters } });
            // A single preset with one wave made of exactly the given fighters, spawned 700 from
            // the spawner.
            FighterSpawner spawner = Host.Add<FighterSpawner>("Spawner", area).Set("m_orderedPresets", new[] { preset }).Set("m_wavesToSpawn", new int[0]).Set("m_distance", 700f);
            // A single wave that waits only on a timer of 0.5 s and then runs the spawner.
            Host.Add<FighterWaveSpawner>("Waves", area).Set("m_wavesToSpawn", new[]
            {
                new FighterWaveSpawner.FighterWave { m_waitState = FighterWaveSpawner.WaveWaitState.TimerOnly, m_maxWaitTime = 0.5f, m_fighterSpawnActions = new[] { spawner } }
            });
        };
    }

    /// <summary>
    /// Holds the button for one frame and releases it for one frame. That gives one press and one
    /// release, so each call toggles tagging mode once.
    /// </summary>
    private static void PressSpace()
    {
        ReInput.players.GetPlayer(0).SetButton(Space, true);
        EngineLoop.Frame();
        ReInput.players.GetPlayer(0).SetButton(Space, false);
        EngineLoop.Frame();
    }

    // The player in tagging mode keeps the main camera on the target, as dragging it would.
    private static void LookAt(TargetIdentifier target)
    {
        // Points the main camera straight at the target's current position. Calling it every frame
        // keeps the target on screen while the tag fills.
        Transform camera = ContextControl.Instance.GetMainCamera().transform;
        camera.rotation = Quaternion.LookRotation(target.transform.position - camera.position);
    }

    [Fact]
    public void TaggedFighterIsAimedAtShotByTheSeatedGunnerAndDestroyed()
    {
        GameObject marker = Marker();
        Ship ship = LoadMission(Cannon(), OneWave(FighterPrefab("Fighter", marker, 40f)));
        // Allows up to 120 frames for the wave's half-second timer and the spawn.
        Assert.True(EngineLoop.RunUntil(() => TargetManager.Instance.GetNumActiveEnemies() == 1, 120));
        TargetIdentifier fighter = TargetManager.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam)[0];
        DamageableFighterShipHull hull = fighter.GetComponent<DamageableFighterShipHull>();
        Assert.Empty(EngineLoop.Exceptions);

        // Untagged, the turret picks no target and holds fire.
        EngineLoop.Frames(30);
        // After 30 frames the untagged fighter is still not a best target, and no CANNON_FIRE has
        // been logged.
        Assert.Null(ship.Finder.GetBestTarget());
        Assert.DoesNotContain("CANNON_FIRE", WingroveRoot.PostedEventNames);

        // Space: tagging mode. The camera kept on the fighter, its tag completes within a
        // second; Space again leaves tagging mode.
        PressSpace();
        Assert.True(ContextControl.Instance.GetTagManager().IsInTaggingMode());
        // The lambda re-aims the camera every frame until the tag completes, within 60 frames.
        Assert.True(EngineLoop.RunUntil(() => { LookAt(fighter); return fighter.IsTagged(); }, 60));
        PressSpace();
        Assert.False(ContextControl.Instance.GetTagManager().IsInTaggingMode());
        // The three tagging events must appear in exactly this order, with nothing else whose name
        // starts with TAGGING.
        Assert.Equal(new[] { "TAGGING_START", "TAGGING_COMPLETE", "TAGGING_STOP" }, WingroveRoot.PostedEventNames.Where(e => e.StartsWith("TAGGING")).ToArray());

        // The turret takes it as its target, turns on it and fires; shells hit its hull until it
        // is destroyed, and it destroys itself and leaves the target list.
        Assert.True(EngineLoop.RunUntil(() => ship.Finder.GetBestTarget() == fighter, 10));
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("CANNON_FIRE"), 600));
        Assert.True(EngineLoop.RunUntil(() => hull.GetHealthNormalised() < 1f, 600));
        Assert.Contains("HULL_IMPACT", WingroveRoot.PostedEventNames);
        // Allows up to 60 × 20 = 1200 frames for five hits to land.
        Assert.True(EngineLoop.RunUntil(() => hull.IsDestroyed(), 60 * 20));
        // 40 health, 8 a shell (the gunner has no aiming skill: a damage multiplier of 1): five hits.
        Assert.Equal(5, WingroveRoot.PostedEventNames.Count(e => e == "HULL_IMPACT"));
        // Unity's == returns true once the object is destroyed, so this waits for the fighter to
        // remove itself.
        Assert.True(EngineLoop.RunUntil(() => fighter == null, 120));
        Assert.Equal(0, TargetManager.Instance.GetNumActiveEnemies());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // An armoured fighter: 8 of plating, a little wider than its hull, over 40 of hull.
    [Fact]
    public void LobbedShellsDoTheWeaponsShareOfDamageToArmour()
    {
        // The plating has 8 health and is routed to the hull as its main damageable.
        GameObject fighterPrefab = FighterPrefab("Armoured", Marker(), 40f, (go, hull) =>
        {
            // The radius-7 plating sphere encloses the radius-6 hull sphere, so shells coming from
            // outside reach the plating first.
            SphereCollider plating = Host.Add<SphereCollider>("Plating", go.transform);
            plating.radius = 7f;
            plating.gameObject.layer = EnemyLayer;
            FlashManager flashes = plating.gameObject.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]);
            plating.gameObject.AddComponent<HullArmourPlatingNonPlayerShip>().Set("m_startingHealth", 8f).Set("m_destroyableParts", new GameObject[0]).Set("m_localReparentablePositions", new Vector3[0])
                .Set("m_flashManager", flashes).Set("m_damageFlash", plating.gameObject.AddComponent<DamageFlash>().Set("m_flashManager", flashes))
                .Set("m_hitAudioEvent", "ARMOUR_IMPACT").Set("m_audioVoice", plating.gameObject.AddComponent<WingroveAudioVoice>()).Set("m_mainHullDamageable", hull);
        });
        LoadMission(Mortar(), OneWave(fighterPrefab));
        Assert.True(EngineLoop.RunUntil(() => TargetManager.Instance.GetNumActiveEnemies() == 1, 120));
        TargetIdentifier fighter = TargetManager.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam)[0];
        PressSpace();
        Assert.True(EngineLoop.RunUntil(() => { LookAt(fighter); return fighter.IsTagged(); }, 60));
        PressSpace();

        // Two shells of 4 strip the plating; five of 8 then destroy the hull.
        Assert.True(EngineLoop.RunUntil(() => fighter.GetComponent<DamageableFighterShipHull>().IsDestroyed(), 60 * 30));
        // Plating of 8 at 8 × 0.5 = 4 per shell takes 2 armour hits. After that, hull health of 40
        // at 8 per shell takes 5 hull hits.
        Assert.Equal(2, WingroveRoot.PostedEventNames.Count(e => e == "ARMOUR_IMPACT"));
        Assert.Equal(5, WingroveRoot.PostedEventNames.Count(e => e == "HULL_IMPACT"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Counts every CANNON_FIRE since the constructor cleared the log.
    /// </summary>
    private static int Shots()
    {
        return WingroveRoot.PostedEventNames.Count(e => e == "CANNON_FIRE");
    }

    // An energy cannon on a turret whose reactor system has no units: the turret aims but holds
    // fire until the gunner's backup-power skill gives it a unit. It holds fire too while the ship
    // is in stealth, and when the gunner leaves the seat the running skill is cancelled.
    [Fact]
    public void EnergyCannonFiresOnlyOnBackupPowerNotInStealthAndTheSkillEndsWhenTheGunnerLeaves()
    {
        GameObject marker = Marker();
        // 1000 health keeps the fighter alive through the whole test. At 8 a shell that would take
        // 125 hits.
        Ship ship = LoadMission(Cannon(requiresPower: true), OneWave(FighterPrefab("Fighter", marker, 1000f)));
        Assert.True(EngineLoop.RunUntil(() => TargetManager.Instance.GetNumActiveEnemies() == 1, 120));
        TargetIdentifier fighter = TargetManager.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam)[0];
        fighter.SetTagged(); // as the comms officer's auto-tag does

        // SetTagged above makes the fighter selectable without going through tagging mode.
        Assert.True(EngineLoop.RunUntil(() => ship.Finder.GetBestTarget() == fighter, 10));
        // 240 frames with the target held and no shot fired. The station's effectiveness reads 0.
        EngineLoop.Frames(240);
        Assert.Equal(0, Shots());
        Assert.Equal(0f, ship.Station.GetEffectivenessMultiplier());

        // The station's backup-power timed skill. The test later reads its state back to confirm
        // it was cancelled.
        SystemTimedSkill backup = ship.Station.GetBackupPowerSkillRecharge();
        backup.StartSkill(20f, 30f, null);
        Assert.True(EngineLoop.RunUntil(() => Shots() > 0, 120));
        // While backup power runs, effectiveness reads 1 and firing resumes.
        Assert.Equal(1f, ship.Station.GetEffectivenessMultiplier());

        // Stealth: no shot while it lasts.
        PlayerShipMotionControl motion = ship.Systems.GetMotionController();
        // The ship is put into normal flight first, then stealth mode is switched on.
        motion.SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        motion.SetStealthMode(true);
        EngineLoop.Frame();
        // Takes the count one frame after stealth begins. No further shot may be logged over the
        // next 60 frames.
        int shots = Shots();
        EngineLoop.Frames(60);
        Assert.Equal(shots, Shots());
        motion.SetStealthMode(false);
        // Turning stealth off must let fire resume within 60 frames.
        Assert.True(EngineLoop.RunUntil(() => Shots() > shots, 60));

        // The gunner leaves: backup power is cancelled (recharging), the turret falls silent.
        ship.Station.StartLeavingStation(ship.Gunner);
        ship.Station.FinishLeavingStation(ship.Gunner);
        EngineLoop.Frame();
        Assert.Equal(SystemTimedSkill.SkillState.Recharging, backup.GetCurrentState());
        shots = Shots();
        // With the seat empty and backup power gone, no shot is logged over 60 frames.
        EngineLoop.Frames(60);
        Assert.Equal(shots, Shots());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A still enemy that needs no tag (so always counts as tagged), or one that needs a tag.
    private static void StillEnemy(Transform area, Vector3 at, GameObject marker = null)
    {
        // Placed at a world position inside the area. It has no collider, so shells cannot hit it.
        GameObject go = new GameObject("Enemy");
        go.transform.SetParent(area, false);
        go.transform.position = at;
        TargetIdentifier target = go.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam);
        // Only an enemy given a marker needs a tag. The others count as tagged from the start.
        if (marker != null)
        {
            target.Set("m_requiresTag", true).Set("m_taggableItem", go.AddComponent<TaggableItem>().Set("m_taggableUIItemPrefab", marker).Set("m_initiallyTaggable", true));
        }
        // The hull's 10 starting health is never touched in the clustering test.
        go.AddComponent<NonPlayerShip>().Set("m_targetIdentifier", target).Set("m_balanaceInfluencer", go.AddComponent<BalanceReactionInfluencer>())
            .Set("m_shipHull", go.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 10f));
    }

    // Tagged enemies in three groups are clustered on the ground plane by k-means about a second
    // after they appear: each centre is its group's middle, its height the members' mean. An
    // untagged enemy is left out; with no tagged enemy left, the clusters clear.
    [Fact]
    public void TargetManagerClustersTheTaggedEnemiesIntoThreeGroups()
    {
        GameObject marker = Marker();
        // Seven still enemies in three tagged groups, plus one untagged far corner. No gunner is
        // seated, so nothing fires.
        LoadMission(Cannon(), area =>
        {
            // Group of three. Their mean is (1000, 30, 0).
            StillEnemy(area, new Vector3(1000f, 10f, 0f));
            StillEnemy(area, new Vector3(1020f, 30f, 20f));
            StillEnemy(area, new Vector3(980f, 50f, -20f));
            // Group of two. Their mean is (10, -80, 1000).
            StillEnemy(area, new Vector3(0f, -100f, 1000f));
            StillEnemy(area, new Vector3(20f, -60f, 1000f));
            // A lone member, so its centre is its own position, (-800, 0, -800).
            StillEnemy(area, new Vector3(-800f, 0f, -800f));
            // This one needs a tag and is never tagged, so it counts as active but stays out of
            // the clusters.
            StillEnemy(area, new Vector3(-3000f, 0f, 3000f), marker);
        }, seatGunner: false);
        EngineLoop.Frames(30);
        // All seven count as active enemies, the untagged one included. After 30 frames no cluster
        // has been formed yet.
        Assert.Equal(7, TargetManager.Instance.GetNumActiveEnemies());
        Assert.Equal(new[] { 0, 0, 0 }, TargetManager.Instance.GetEnemyClusterCount());

        EngineLoop.Frames(60);
        int[] counts = TargetManager.Instance.GetEnemyClusterCount();
        Vector3[] centres = TargetManager.Instance.GetEnemyClustering();
        // Keys the centres by member count. ToDictionary throws if two clusters have the same
        // count, so the counts must be exactly 1, 2 and 3.
        Dictionary<int, Vector3> byCount = Enumerable.Range(0, 3).ToDictionary(i => counts[i], i => centres[i]);
        Assert.Equal(new[] { 1, 2, 3 }, byCount.Keys.OrderBy(k => k).ToArray());
        Assert.True(Vector3.Distance(new Vector3(1000f, 30f, 0f), byCount[3]) < 0.01f, byCount[3].ToString());
        Assert.True(Vector3.Distance(new Vector3(10f, -80f, 1000f), byCount[2]) < 0.01f, byCount[2].ToString());
        Assert.True(Vector3.Distance(new Vector3(-800f, 0f, -800f), byCount[1]) < 0.01f, byCount[1].ToString());

        // Every tagged enemy gone: the clusters clear at once.
        foreach (NonPlayerShip enemy in Object.FindObjectsOfType<NonPlayerShip>().Where(e => e.GetTargetIdentifier().IsTagged()))
        {
            Object.Destroy(enemy.gameObject);
        }
        // Two frames let Destroy take effect and the manager update.
        EngineLoop.Frames(2);
        // Only the untagged enemy remains active. The clusters go back to zero counts and
        // zero-vector centres.
        Assert.Equal(1, TargetManager.Instance.GetNumActiveEnemies());
        Assert.Equal(new[] { 0, 0, 0 }, TargetManager.Instance.GetEnemyClusterCount());
        Assert.All(TargetManager.Instance.GetEnemyClustering(), c => Assert.Equal(Vector3.zero, c));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
