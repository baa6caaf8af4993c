using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 29's swarms (a carrier holding drones it releases at the player and recalls) and job 31's
/// crew fighting a boarder back (a punch, a phase pistol).
[Collection("engine")]
public class SwarmsMeleeTests
{
    private readonly AreaData m_startArea;

    public SwarmsMeleeTests()
    {
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        Random.InitState(15);
        m_startArea = MissionSetup.StartArea();
    }

    private static MusicSelectionRuleTriggerName Trigger(string name)
    {
        return ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(name);
    }

    // The lean mission scene. Released drones become taggable: the tag manager and the UI camera
    // their markers use.
    private static ShipSystems LoadMission(MissionData mission)
    {
        return MissionSetup.LeanMission(mission, addContext: ship =>
        {
            ContextControl context = MissionSetup.AddContextControl(ship, true).Set("m_tagManager", Host.Add<TagManager>("TagManager"))
                .Set("m_tagMarkerHierarchy", new GameObject("TagMarkers").transform);
            context.GetMainUICamera().gameObject.AddComponent<tk2dCamera>();
            return context;
        });
    }

    // ---- Job 29: swarms ----

    // What an enemy ship's prefab holds in common: core, target, movement on the given controller,
    // hull, a finder looking for the player team, instructions and the standard AI playlist.
    private static NonPlayerShipStandardAIPlaylist Ship(GameObject go, ShipMotionControllerBase motion, FighterWingMember wing, SoftCollider soft)
    {
        NonPlayerShip ship = go.AddComponent<NonPlayerShip>();
        TargetIdentifier target = go.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam).Set("m_movementController", motion);
        DamageableFighterShipHull hull = go.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 10f);
        TargetFinderFighter finder = go.AddComponent<TargetFinderFighter>().Set("m_targetTypeToLookFor", TargetManager.TargetType.PlayerTeam).Set("m_wingOptional", wing);
        ship.Set("m_movement", go.AddComponent<NonPlayerShipMovementBehaviour>().Set("m_controller", motion).Set("m_selfTarget", target).Set("m_skipSoftColliderChecks", true))
            .Set("m_targetFinder", finder).Set("m_targetIdentifier", target).Set("m_shipHull", hull).Set("m_softCollider", soft)
            .Set("m_balanaceInfluencer", go.AddComponent<BalanceReactionInfluencer>());
        return go.AddComponent<NonPlayerShipStandardAIPlaylist>().Set("m_ship", ship).Set("m_targetFinder", finder).Set("m_instructionRunner", go.AddComponent<InstructionRunner>())
            .Set("m_damageableHull", hull).Set("m_destroyInstruction", go.AddComponent<NonPlayerShipInstructionDestroySelf>().Set("m_ship", ship).Set("m_delayMin", 0.5f).Set("m_delayMax", 0.5f));
    }

    // The soft collider sits on its own child, which it switches off to disable itself.
    private static SoftCollider Soft(GameObject ship)
    {
        SoftCollider soft = Host.Add<SoftCollider>("SoftCollider", ship.transform);
        return soft.Set("m_sphereCollider", soft.gameObject.AddComponent<SphereCollider>()).Set("m_transformToMove", ship.transform);
    }

    // A drone: parented to its carrier until released, untaggable and without soft collider
    // there; its playlist waits for release, flies in the swarm formation round the player until
    // the carrier recalls, then returns to its locator.
    private static GameObject DronePrefab()
    {
        GameObject marker = EngineLoop.BuildPrefab("TagMarker", go => go.AddComponent<TaggableUIMarker>().Set("m_toggleableHierarchies", new GameObject[0])
            .Set("m_progressSprites", new tk2dRadialSprite[0]));
        return EngineLoop.BuildPrefab("Drone", go =>
        {
            NonDirectionalShipMotionController motion = go.AddComponent<NonDirectionalShipMotionController>().Set("m_maxSpeed", 120f).Set("m_accelerationRate", 60f);
            FighterWingMember wing = go.AddComponent<FighterWingMember>();
            SoftCollider soft = Soft(go);
            NonPlayerShipStandardAIPlaylist playlist = Ship(go, motion, wing, soft);
            NonPlayerShip ship = go.GetComponent<NonPlayerShip>();
            wing.Set("m_ship", ship);
            SwarmMember member = go.AddComponent<SwarmMember>().Set("m_wingMember", wing).Set("m_shipMotionController", motion).Set("m_softCollider", soft)
                .Set("m_taggable", go.AddComponent<TaggableItem>().Set("m_taggableUIItemPrefab", marker));
            ShipTurretWeapon weapon = go.AddComponent<ShipTurretWeapon>().Set("m_audioVoice", go.AddComponent<WingroveAudioVoice>())
                .Set("m_powerProvider", go.AddComponent<ShipTurretPowerProviderAlwaysPowered>().Set("m_selfTarget", go.GetComponent<TargetIdentifier>())).Set("m_firingTransforms", new Transform[0]);
            NonPlayerShipInstructionSwarmWaitForRelease wait = go.AddComponent<NonPlayerShipInstructionSwarmWaitForRelease>().Set("m_ship", ship).Set("m_swarmMember", member)
                .Set("m_wingMember", wing).Set("m_playlist", playlist);
            playlist.Set("m_idleInstruction", wait)
                .Set("m_playlist", new NonPlayerShipInstructionBase[]
                {
                    wait,
                    go.AddComponent<NonPlayerShipInstructionSwarmFormation>().Set("m_ship", ship).Set("m_swarmMember", member).Set("m_wingMember", wing)
                        .Set("m_shipMotionController", motion).Set("m_weapon", weapon).Set("m_playlist", playlist),
                    go.AddComponent<NonPlayerShipInstructionSwarmReturnToCarrier>().Set("m_ship", ship).Set("m_swarmMember", member).Set("m_wingMember", wing)
                        .Set("m_movementController", motion).Set("m_playlist", playlist),
                });
        });
    }

    // The carrier, 800 ahead of the player: two drone locators; idle until it sees the player,
    // then it releases the swarm over 2 seconds, circles the player for 3 and recalls.
    private static SwarmHostController Carrier(Transform area, GameObject drone)
    {
        GameObject go = new GameObject("Carrier");
        go.transform.SetParent(area, false);
        go.transform.position = new Vector3(0, 0, 800);
        GenericShipMotionController motion = go.AddComponent<GenericShipMotionController>().Set("m_maxSpeed", 40f).Set("m_acceleration", 20f)
            .Set("m_rotateAcceleration", 5f).Set("m_maxRotateVel", 2f).Set("m_slowdown", 1f).Set("m_rotateSlowdown", 1f).Set("m_returnToUpSpeed", 1f);
        SoftCollider soft = Soft(go);
        NonPlayerShipStandardAIPlaylist playlist = Ship(go, motion, null, soft);
        NonPlayerShip ship = go.GetComponent<NonPlayerShip>();
        TargetFinderBase finder = go.GetComponent<TargetFinderFighter>();
        Transform[] locators = Enumerable.Range(0, 2).Select(i => new GameObject("Locator" + i).transform).ToArray();
        foreach (Transform locator in locators)
        {
            locator.SetParent(go.transform, false);
        }
        SwarmHostController host = go.AddComponent<SwarmHostController>().Set("m_swarmLocators", locators).Set("m_targetIdentifier", go.GetComponent<TargetIdentifier>())
            .Set("m_softCollider", soft).Set("m_dronePrefab", drone);
        playlist.Set("m_idleInstruction", go.AddComponent<NonPlayerShipInstructionIdle>().Set("m_ship", ship).Set("m_targetFinder", finder).Set("m_playlist", playlist))
            .Set("m_playlist", new NonPlayerShipInstructionBase[]
            {
                go.AddComponent<NonPlayerShipInstructionReleaseSwarm>().Set("m_swarmHost", host).Set("m_ship", ship).Set("m_targetIdentifier", finder)
                    .Set("m_alignDistance", 300f).Set("m_time", 2f).Set("m_timeOscillateMax", 1f),
                go.AddComponent<NonPlayerShipInstructionControlSwarm>().Set("m_ship", ship).Set("m_targetIdentifier", finder).Set("m_swarmDuration", 3f),
                go.AddComponent<NonPlayerShipInstructionRecallSwarm>().Set("m_swarmHost", host).Set("m_ship", ship).Set("m_targetIdentifier", finder).Set("m_alignDistance", 300f),
            });
        return host;
    }

    private static InstructionBase Current(Component ship)
    {
        return Current(ship.gameObject);
    }

    private static InstructionBase Current(GameObject ship)
    {
        return ship.GetComponent<InstructionRunner>().GetCurrentInstruction();
    }

    [Fact]
    public void ACarrierReleasesItsDronesAtThePlayerTheyFlyInFormationAndReturnToTheirLocatorsWhenRecalled()
    {
        GameObject drone = DronePrefab();
        LoadMission(MissionSetup.OneAreaMission(m_startArea, area => Carrier(area, drone)));
        EngineLoop.Frame();
        SwarmHostController host = Object.FindObjectOfType<SwarmHostController>();
        List<GameObject> drones = host.GetAllSwarmMembers().ToList();

        // Two drones, one at each locator, waiting to be released.
        Assert.Equal(2, drones.Count);
        Assert.Same(host.transform.Find("Locator0"), drones[0].transform.parent);
        Assert.Same(host.transform.Find("Locator1"), drones[1].transform.parent);
        Assert.All(drones, d => Assert.False(d.GetComponent<SwarmMember>().IsReleased()));

        // The carrier sees the player and releases its swarm: the drones leave it for the area.
        Assert.True(EngineLoop.RunUntil(() => Current(host) is NonPlayerShipInstructionReleaseSwarm, 600));
        Assert.True(EngineLoop.RunUntil(() => drones.All(d => d.GetComponent<SwarmMember>().IsReleased()), 300));
        Transform areaHierarchy = AreaManager.Instance.GetCurrentSpawningHierarchy(true);
        Assert.All(drones, d => Assert.Same(areaHierarchy, d.transform.parent));

        // They make for their slots in the formation round the player.
        Assert.True(EngineLoop.RunUntil(() => drones.All(d => Current(d) is NonPlayerShipInstructionSwarmFormation), 300));
        float far = drones[0].transform.position.magnitude;
        EngineLoop.Frames(120);
        Assert.True(drones[0].transform.position.magnitude < far - 50f);

        // Recalled, they fly back and rejoin the carrier at their locators.
        Assert.True(EngineLoop.RunUntil(() => Current(host) is NonPlayerShipInstructionRecallSwarm, 600));
        Assert.True(EngineLoop.RunUntil(() => drones.All(d => Current(d) is NonPlayerShipInstructionSwarmReturnToCarrier), 300));
        Assert.True(EngineLoop.RunUntil(() => drones.All(d => !d.GetComponent<SwarmMember>().IsReleased()), 1800));
        Assert.Same(host.transform.Find("Locator0"), drones[0].transform.parent);
        Assert.Same(host.transform.Find("Locator1"), drones[1].transform.parent);
        Assert.True(EngineLoop.RunUntil(() => drones.All(d => Current(d) is NonPlayerShipInstructionSwarmWaitForRelease), 10));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 31: a crewman's punch and pistol bolt landing on a boarder ----

    private const int BoarderHitLayer = 10;

    // The crewman's animator: idle, and while IsAttackingMelee the Melee01 clip, whose events
    // swing (a third in) and land (half way) the punch. Both states relay to CharacterAnimation.
    private static RuntimeAnimatorController MeleeController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        StateMachineBehaviour relay = ScriptableObject.CreateInstance<CharacterAnimationStateBehaviour>();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Idle", 1f, true, null, relay);
        layer.AddState("Melee01", 0.6f, false, null, relay).AddEvent(0.3f, "MeleeAttackStart").AddEvent(0.5f, "MeleeAttackHit");
        layer.AddTransition(null, "Melee01", AnimatorCondition.If("IsAttackingMelee")).AddTransition("Melee01", "Idle", 1f);
        return controller;
    }

    // The crew's avatar (fighting boarders, no weapon carried) with the punch's damage: 10 from
    // half a unit in front at chest height to what is on the boarders' hit layer.
    private static GameObject PunchingCrewmanPrefab()
    {
        GameObject prefab = CrewScene.CrewAvatarPrefab(armed: true, animatorController: MeleeController());
        Transform fist = new GameObject("Fist").transform;
        fist.SetParent(prefab.transform, false);
        fist.localPosition = new Vector3(0, 1, 0.5f);
        prefab.AddComponent<CharacterMeleeAttack>().Set("m_meleeAttackPosition", fist).Set("m_damageToLayers", (LayerMask)(1 << BoarderHitLayer))
            .Set("m_damageTeamSource", DamageInformation.DamageTeam.PlayerSource).Set("m_punchDamageBase", 10f)
            .Set("m_audioVoice", prefab.AddComponent<WingroveAudioVoice>()).Set("m_owner", prefab.GetComponent<CharacterAvatar>());
        return prefab;
    }

    // A boarder standing on the deck: an enemy-team avatar with 50 health and its hitbox on the
    // boarders' hit layer (its own weapons and search are job 31's other test's).
    private static CharacterAvatar Boarder(Vector3 at)
    {
        GameObject root = new GameObject("Boarder");
        root.transform.position = at;
        CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
        CharacterMovementController movement = root.AddComponent<CharacterMovementController>().Set("m_avatar", avatar);
        InstructionRunner runner = root.AddComponent<InstructionRunner>();
        CharacterHealthState health = root.AddComponent<CharacterHealthState>();
        PositionConverter position = root.AddComponent<PositionConverter>().Set("m_transform", root.transform).Set("m_canAssumeFastLocal", true);
        DamageableStandard hitbox = Host.Add<DamageableStandard>("Hitbox", root.transform);
        hitbox.gameObject.layer = BoarderHitLayer;
        hitbox.transform.localPosition = new Vector3(0, 1, 0);
        hitbox.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 2f, 0.6f);
        health.Set("m_startingHealth", 50f).Set("m_damageReceiver", hitbox).Set("m_characterAvatar", avatar).Set("m_straightToDead", true)
            .Set("m_audioVoice", root.AddComponent<WingroveAudioVoice>()).Set("m_movementController", movement).Set("m_oxygenDamageRate", 0f).Set("m_transformToDisableWhileUndamagaeable", hitbox.gameObject)
            .Set("m_damageFlash", root.AddComponent<DamageFlash>().Set("m_flashManager", root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0])));
        OnBoardTarget target = root.AddComponent<OnBoardTarget>().Set("m_healthState", health).Set("m_avatar", avatar).Set("m_team", OnBoardTarget.TargetTeam.EnemyTeam);
        Animator animator = root.AddComponent<Animator>();
        avatar.Set("m_instructionRunner", runner).Set("m_characterMovement", movement).Set("m_characterAnimation", root.AddComponent<CharacterAnimation>().Set("m_animator", animator))
            .Set("m_healthState", health).Set("m_positionConverter", position).Set("m_thisOnBoardTarget", target)
            .Set("m_softAvoider", root.AddComponent<SoftAvoider>().Set("m_positionConverter", position));
        return avatar;
    }

    // The mission with one crewman (a pilot, his holster item given the details) from the prefab.
    private CharacterAvatar LoadCrewman(System.Func<GameObject> crewmanPrefab, CrewEquipmentHolsterItemDetails holsterItem = null)
    {
        CrewRoleTypeData pilot = CrewScene.Role("CrewRole_Pilot");
        MissionData mission = MissionSetup.OneAreaMission(m_startArea);
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems(withSystemData: true));
        CrewScene.RegisterCrewCatalogues(new[] { pilot });
        SaveTypeAccess.Instance.GetCampaignData().New();
        SaveTypeAccess.Instance.GetSystemData().New();
        CrewMemberData data = new CrewMemberData(pilot);
        data.GetEquipment().GetItem(CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem).Set("m_holsterItemDetails", holsterItem);
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(data);
        EngineLoop.LoadObjects(() => CrewScene.AddMissionObjects(mission, crewmanPrefab, lineOfSightEverywhere: true, uiCamera: true, addManagers: () =>
        {
            Host.Add<TargetManager>("ShipTargets").Set("m_fightersPresentLow", Trigger("FightersLow")).Set("m_fightersPresentMid", Trigger("FightersMid"))
                .Set("m_fightersPresentHigh", Trigger("FightersHigh")).Set("m_fightersPresentWeird", Trigger("FightersWeird"));
            Host.Add<ShipMotionBatch>("ShipMotion");
            Host.Add<AchievementSystem>("Achievements");
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech").enabled = false;
            Host.Add<DamageUtils>("Damage");
        }));
        EngineLoop.Frames(2);
        return ContextControl.Instance.GetCrewSpawner().GetAllCrew().Single();
    }

    [Fact]
    public void ACrewmanWithoutAWeaponPunchesABoarderBesideHimAndThePunchTakesTenFromItsHealth()
    {
        CharacterAvatar crewman = LoadCrewman(PunchingCrewmanPrefab);
        CharacterAvatar boarder = null;
        // The boarder stands off its square's centre: a punch reaches under 1, and the deck's squares
        // are 1 apart, so from the next square's centre only an off-centre boarder is in reach.
        EngineLoop.LoadObjects(() => boarder = Boarder(crewman.transform.position + new Vector3(1.6f, 0, 0)));

        // Idle, his default behaviour sends him at the boarder; he steps up to it and punches: the
        // Melee01 clip plays and lands.
        Assert.True(EngineLoop.RunUntil(() => Current(crewman) is CharacterInstructionAttackEnemyBoarder, 300));
        Assert.True(EngineLoop.RunUntil(() => Current(crewman) is CharacterInstructionDoMeleeAttack, 600));
        Animator animator = crewman.GetComponent<Animator>();
        Assert.True(EngineLoop.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Melee01"), 60));
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("PUNCH_ATTEMPT"), 60));
        Assert.True(EngineLoop.RunUntil(() => boarder.GetHealthState().GetCurrentHealthTotal() < 50f, 60));
        Assert.Equal(40f, boarder.GetHealthState().GetCurrentHealthTotal(), 3);
        Assert.Contains("PUNCH_IMPACT", WingroveRoot.PostedEventNames);

        // The clip over, the punch is done and he goes on with the fight.
        Assert.True(EngineLoop.RunUntil(() => !(Current(crewman) is CharacterInstructionDoMeleeAttack), 60));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The crewman's animator for his phase pistol: idle, and while IsAttackingPistol the
    // HolsterItemFire clip, whose event half way fires the pistol.
    private static RuntimeAnimatorController PistolController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        StateMachineBehaviour relay = ScriptableObject.CreateInstance<CharacterAnimationStateBehaviour>();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Idle", 1f, true, null, relay);
        layer.AddState("HolsterItemFire", 0.5f, false, null, relay).AddEvent(0.5f, "DoPhasePistolAttackFire");
        layer.AddTransition(null, "HolsterItemFire", AnimatorCondition.If("IsAttackingPistol")).AddTransition("HolsterItemFire", "Idle", 1f);
        return controller;
    }

    // The crew's avatar with the pistol's muzzle half a unit in front at chest height.
    private static GameObject PistolCrewmanPrefab()
    {
        GameObject prefab = CrewScene.CrewAvatarPrefab(armed: true, animatorController: PistolController());
        Transform muzzle = new GameObject("Muzzle").transform;
        muzzle.SetParent(prefab.transform, false);
        muzzle.localPosition = new Vector3(0, 1, 0.5f);
        prefab.AddComponent<CharacterPhasePistolAttack>().Set("m_characterAvatar", prefab.GetComponent<CharacterAvatar>()).Set("m_fireOriginTransform", muzzle)
            .Set("m_voice", prefab.AddComponent<WingroveAudioVoice>());
        return prefab;
    }

    [Fact]
    public void ACrewmanWithAPhasePistolShootsABoarderInSightAndTheBoltTakesFifteenFromItsHealth()
    {
        // The pistol's bolt: 15 damage at 20 m/s, hitting only what is on the boarders' hit layer.
        OnBoardProjectileType bolt = ScriptableObject.CreateInstance<OnBoardProjectileType>().Set("m_damage", 15).Set("m_speed", 20f)
            .Set("m_prefab", EngineLoop.BuildPrefab("Bolt", go => go.AddComponent<OnBoardProjectile>().Set("m_playerSourceTeamLayerMask", (LayerMask)(1 << BoarderHitLayer))))
            .Set("m_impactWallPrefab", EngineLoop.NewPrefab("BoltWall")).Set("m_impactOtherPrefab", EngineLoop.NewPrefab("BoltHit"));
        CharacterAvatar crewman = LoadCrewman(PistolCrewmanPrefab, ScriptableObject.CreateInstance<CrewEquipmentHolsterItemPhasePistol>().Set("m_projectileType", bolt));
        CharacterAvatar boarder = null;
        EngineLoop.LoadObjects(() => boarder = Boarder(crewman.transform.position + new Vector3(3f, 0, 0)));

        // Idle, he turns on the boarder in sight and fires from where he stands: the fire clip's
        // event sends a bolt, which takes 15 from the boarder.
        Assert.True(EngineLoop.RunUntil(() => Current(crewman) is CharacterInstructionDoPhasePistolAttack, 600));
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("ONBOARD_PHASEPISTOL_SMALL01"), 60));
        Assert.True(EngineLoop.RunUntil(() => boarder.GetHealthState().GetCurrentHealthTotal() < 50f, 120));
        Assert.Equal(35f, boarder.GetHealthState().GetCurrentHealthTotal(), 3);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
