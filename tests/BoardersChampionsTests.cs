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
        m_startArea = MissionSetup.StartArea();
        m_pilot = CrewScene.Role("CrewRole_Pilot");
        m_engineer = CrewScene.Role("CrewRole_Engineer");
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

    // ---- The crew's catalogues, the campaign's difficulty bringing one boarder at a time. ----
    private void RegisterCrewCatalogueItems()
    {
        CrewScene.RegisterCrewCatalogues(new[] { m_pilot, m_engineer }, () => ScriptableObject.CreateInstance<GameDifficultySettings>().Set("m_difficultySettings", new[]
        {
            new GameDifficultySettings.DifficultySetting { m_enemyAccuracy = new GameDifficultySettings.DynamicDifficultyVariable(), m_minBoardersTotal = 1, m_maxBoardersTotal = 1 },
        }));
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadMission(System.Action fill = null, System.Action<Transform> fillArea = null)
    {
        MissionData mission = MissionSetup.OneAreaMission(m_startArea, fillArea);
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems(withSystemData: true));
        RegisterCrewCatalogueItems();
        SaveTypeAccess.Instance.GetCampaignData().New();
        SaveTypeAccess.Instance.GetSystemData().New();
        // The briefing's crew: one of each role.
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_pilot));
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_engineer));
        EngineLoop.LoadObjects(() =>
        {
            CrewScene.MissionObjects scene = CrewScene.AddMissionObjects(mission, () => CrewScene.CrewAvatarPrefab(armed: true, hitLayer: CrewHitLayer),
                lineOfSightEverywhere: true, uiCamera: true, addManagers: () =>
                {
                    Host.Add<TargetManager>("ShipTargets").Set("m_fightersPresentLow", Trigger("FightersLow")).Set("m_fightersPresentMid", Trigger("FightersMid"))
                        .Set("m_fightersPresentHigh", Trigger("FightersHigh")).Set("m_fightersPresentWeird", Trigger("FightersWeird"));
                    Host.Add<ShipMotionBatch>("ShipMotion");
                    Host.Add<AchievementSystem>("Achievements");
                    Host.Add<CrewMiscSpeechTriggers>("CrewSpeech").enabled = false;
                    ShipComputerSpeechHooks computer = Host.Add<ShipComputerSpeechHooks>("ShipComputer").Set("m_speaker", Host.Add<TopBarSpeakerStandard>("Computer").Set("m_nameText", "computer"));
                    computer.Set("m_boardersSystemSpeech", new ShipComputerSpeechHooks.ShipComputerSpeech().Set("m_namedTextStandard", "computer_boarders"));
                    computer.enabled = false; // its hyperdrive watch is another job's
                    fill?.Invoke();
                }, fitShip: FitCargoBay);
            m_camera = scene.Camera;
            m_ship = scene.Ship;
            m_deck = scene.Deck;
            m_floor = scene.Floor;
        });
    }

    // The cargo bay the boarders come in by: a room, its external door and breach point, the ship
    // marked as the player's team for targeting, and its gravity generator (a shot's recoil reads it).
    private static void FitCargoBay(CrewScene.MissionObjects s)
    {
        GameObject atRest = s.SystemsAtRest;
        Transform cargoBayCentre = Host.Empty("CargoBayCentre", s.Ship.transform).transform;
        cargoBayCentre.localPosition = new Vector3(3, 0, 3);
        ShipRoomArea cargoBay = Host.Add<ShipRoomArea>("CargoBay", s.Ship.transform).Set("m_roomPosition", cargoBayCentre);
        ShipExternalDoor door = Host.Add<ShipExternalDoor>("CargoDoor", s.Ship.transform).Set("m_room", cargoBay).Set("m_openAnimation", new AnimationClip().Named("Open"))
            .Set("m_closeAnimation", new AnimationClip().Named("Close")).Set("m_audioVoice", Host.Add<WingroveAudioVoice>("DoorVoice", s.Ship.transform))
            .Set("m_breachPoint", Host.Empty("Breach", s.Ship.transform).transform).Set("m_dragEffectEnable", Host.Empty("Drag", s.Ship.transform));
        door.Set("m_animation", door.gameObject.AddComponent<Animation>()).Set("m_physicsBlocker", door.gameObject.AddComponent<BoxCollider>());
        s.Ship.gameObject.AddComponent<PlayerShipTargetIdentifier>().Set("m_shipSystems", s.Ship).Set("m_targetType", TargetManager.TargetType.PlayerTeam);
        s.Ship.Set("m_externalDoor", door).Set("m_roomLookup", Host.Add<ShipRoomLookup>("Rooms", s.Ship.transform).Set("m_allRooms", new[] { cargoBay }).Set("m_cargoBay", cargoBay))
            .Set("m_purgeSystem", atRest.AddComponent<ShipPurgeAtmosphereSystem>()).Set("m_looseItemsTransform", Host.Empty("LooseItems", s.Ship.transform).transform)
            .Set("m_gravityGenerator", atRest.AddComponent<ShipGravityGenerator>());
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    // ---- Boarders ----

    private const int CrewHitLayer = 9;

    // A boarder as its prefab holds it: an avatar with movement, animation, health (straight to
    // dead; no room air is modelled here, so it takes no oxygen damage), instructions, a finder
    // looking for the crew, its rifle, voice, and the XP overlay and explosion it leaves. Given a
    // projectile, its rifle fires it from chest height as its animator's fire state ends.
    private static GameObject BoarderPrefab(GameObject xpOverlay, OnBoardProjectileType projectile = null)
    {
        GameObject explosion = EngineLoop.NewPrefab("BoarderExplosion");
        return EngineLoop.BuildPrefab("Boarder", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            FlashManager flashes = root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]);
            CharacterMovementController movement = root.AddComponent<CharacterMovementController>().Set("m_avatar", avatar);
            InstructionRunner runner = root.AddComponent<InstructionRunner>();
            Animator animator = root.AddComponent<Animator>();
            CharacterAnimation animation = root.AddComponent<CharacterAnimation>().Set("m_animator", animator);
            CharacterHealthState health = root.AddComponent<CharacterHealthState>();
            PositionConverter position = root.AddComponent<PositionConverter>().Set("m_transform", root.transform).Set("m_canAssumeFastLocal", true);
            DamageableStandard damage = Host.Add<DamageableStandard>("Hitbox", root.transform);
            health.Set("m_startingHealth", 50f).Set("m_damageReceiver", damage).Set("m_characterAvatar", avatar).Set("m_straightToDead", true)
                .Set("m_movementController", movement).Set("m_oxygenDamageRate", 0f).Set("m_transformToDisableWhileUndamagaeable", damage.gameObject)
                .Set("m_damageFlash", root.AddComponent<DamageFlash>().Set("m_flashManager", flashes));
            OnBoardTarget target = root.AddComponent<OnBoardTarget>().Set("m_healthState", health).Set("m_avatar", avatar).Set("m_team", OnBoardTarget.TargetTeam.EnemyTeam);
            WingroveAudioVoice voice = root.AddComponent<WingroveAudioVoice>();
            OnBoardProjectileLauncher rifle = Host.Add<OnBoardProjectileLauncher>("Rifle", root.transform).Set("m_fireOriginTransform", root.transform).Set("m_voice", voice);
            if (projectile != null)
            {
                animator.runtimeAnimatorController = BoarderController();
                Transform muzzle = Host.Empty("Muzzle", root.transform).transform;
                muzzle.localPosition = new Vector3(0, 1, 0);
                rifle.Set("m_fireOriginTransform", muzzle).Set("m_projectileType", projectile);
                root.AddComponent<CharacterRifleAttack>().Set("m_isEnemyBoarder", true).Set("m_characterAvatar", avatar);
            }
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
            .Set("m_text", Host.Add<tk2dTextMeshMulti>("Text", root.transform)).Set("m_namedText", "xp_gained").Set("m_destroyDelay", 2f)
            .Set("m_tracking", root.AddComponent<TrackUIElementToWorldPosition>()));
    }

    // The boarding craft, 60 behind the player ship, docking at 20 behind it: it lets its boarders
    // out at the cargo door on the deck's edge and they walk to (4, 0, 4).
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
            Transform doorOutside = Host.Empty("DoorOutside", m_ship.transform).transform, walkTo = Host.Empty("WalkTo", m_ship.transform).transform;
            doorOutside.localPosition = new Vector3(4, 0, 5);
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
        NonPlayerShipInstructionSpawnBoarders spawn = BoardingCraft(BoarderPrefab(XpOverlayPrefab(), RifleBolt()));
        // What the craft's docking decision does once it has docked.
        spawn.GetComponent<InstructionRunner>().QueueAction(spawn);

        // It docks and the cargo door opens (its breach blocked).
        Assert.True(EngineLoop.RunUntil(() => m_ship.GetCargoBayDoor().IsOpen(), 600));
        Assert.Same(m_ship.transform, spawn.transform.parent);
        Assert.False(m_ship.GetCargoBayDoor().IsOpenWithBreach());
        Assert.Contains("EXTERNAL_DOOR_OPEN", WingroveRoot.PostedEventNames);

        // One boarder (the difficulty's one) comes aboard at the door and walks on.
        Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<EnemyBoarderController>() != null, 300));
        CharacterAvatar boarder = Object.FindObjectOfType<EnemyBoarderController>().GetComponent<CharacterAvatar>();
        Assert.Same(m_ship.transform, boarder.transform.parent);
        EngineLoop.Frame();
        Assert.IsType<CharacterInstructioEnterFromDocked>(Current(boarder));
        Assert.True(Vector3.Distance(new Vector3(4, 0, 5), boarder.transform.localPosition) < 0.5f, boarder.transform.localPosition.ToString());
        Assert.True(EngineLoop.RunUntil(() => !(Current(boarder) is CharacterInstructioEnterFromDocked), 600));
        Assert.True(Vector3.Distance(new Vector3(4, 0, 4), boarder.transform.localPosition) < 0.5f, boarder.transform.localPosition.ToString());
        Assert.Equal(CharacterMovementController.MovementMode.Internal, boarder.GetMovementController().GetCurrentMovementMode());

        // Aboard, it searches; seeing the crew it takes a square in sight of one and raises its rifle
        // (the shot waits on the animator's fire state). The idle crew's default behaviour sends them at it.
        Assert.True(EngineLoop.RunUntil(() => Current(boarder) is CharacterInstructionDoRifleAttack, 600));
        Assert.Contains(boarder.GetTargetFinder().GetCurrentTarget().GetAvatar(), Crew);
        Assert.All(Crew, c => Assert.Same(boarder.GetSelfTarget(), c.GetTargetFinder().GetCurrentTarget()));
        Assert.All(Crew, c => Assert.IsType<CharacterInstructionAttackEnemyBoarder>(Current(c)));

        // The craft leaves when its finish delay has passed, and the door shuts.
        Assert.True(EngineLoop.RunUntil(() => spawn.HasCompleted(), 600));
        EngineLoop.Frame();
        Assert.False(m_ship.GetCargoBayDoor().IsOpen());

        // Shot down in the middle of its search or attack, the boarder dies for good: XP shown and
        // earned, the kill counted.
        Assert.IsNotType<CharacterInstructionDeadAndDestroy>(Current(boarder));
        int xpBefore = ObjectiveManager.Instance.GetCurrentXP();
        DamageInformation shot = new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard, 0f, 100f, 100f,
            DamageInformation.DamageTeam.PlayerSource, DamageInformation.EffectHintType.NoEffect);
        boarder.GetComponentInChildren<DamageableStandard>().DoPassThroughDamage(100f, shot);
        Assert.Equal(CharacterHealthState.CharacterState.Dead, boarder.GetHealthState().GetCurrentState());
        Assert.Equal(xpBefore + 20, ObjectiveManager.Instance.GetCurrentXP());
        Assert.NotNull(Object.FindObjectOfType<InMissionXPGainedOverlay>());
        Assert.Equal(1, SaveTypeAccess.Instance.GetCampaignData().GetData().GetStats().GetEnemyBoardersKilled().Get());
        // It leaves the crew's enemy list at once, stops attacking once a shot under way is done,
        // and its body goes after 5 s.
        EngineLoop.Frame();
        Assert.Empty(OnBoardTargetManager.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam));
        Assert.True(EngineLoop.RunUntil(() => Current(boarder) is CharacterInstructionDeadAndDestroy, 60));
        Assert.False(EngineLoop.RunUntil(() => boarder == null, 240));
        Assert.True(EngineLoop.RunUntil(() => boarder == null, 120));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The boarder's animator: idle, and while IsAttackingRifle the FireRifle clip, whose event at
    // its end fires the rifle. Both states relay enter/exit to CharacterAnimation.
    private static RuntimeAnimatorController BoarderController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        StateMachineBehaviour relay = ScriptableObject.CreateInstance<CharacterAnimationStateBehaviour>();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Idle", 1f, true, null, relay);
        layer.AddState("FireRifle", 0.5f, false, null, relay).AddEvent(0.9f, "DoRifleAttackFire");
        layer.AddTransition(null, "FireRifle", AnimatorCondition.If("IsAttackingRifle")).AddTransition("FireRifle", "Idle", 1f);
        return controller;
    }

    // A rifle bolt: 10 damage at 20 m/s, hitting only what is on the crew's hit layer.
    private static OnBoardProjectileType RifleBolt()
    {
        return ScriptableObject.CreateInstance<OnBoardProjectileType>().Set("m_damage", 10).Set("m_speed", 20f)
            .Set("m_prefab", EngineLoop.BuildPrefab("Bolt", go => go.AddComponent<OnBoardProjectile>().Set("m_enemySourceTeamLayerMask", (LayerMask)(1 << CrewHitLayer))))
            .Set("m_impactWallPrefab", EngineLoop.NewPrefab("BoltWall")).Set("m_impactOtherPrefab", EngineLoop.NewPrefab("BoltHit"));
    }

    [Fact]
    public void ABoarderInSightOfTheCrewFiresItsRifleAndTheBoltWoundsACrewman()
    {
        LoadMission();
        EngineLoop.Frames(2);
        NonPlayerShipInstructionSpawnBoarders spawn = BoardingCraft(BoarderPrefab(XpOverlayPrefab(), RifleBolt()));
        spawn.GetComponent<InstructionRunner>().QueueAction(spawn);
        Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<EnemyBoarderController>() != null, 900));
        CharacterAvatar boarder = Object.FindObjectOfType<EnemyBoarderController>().GetComponent<CharacterAvatar>();

        // In sight of the crew it raises its rifle; the fire state plays and its event fires a bolt.
        Assert.True(EngineLoop.RunUntil(() => Current(boarder) is CharacterInstructionDoRifleAttack, 1200));
        Animator animator = boarder.GetComponent<Animator>();
        Assert.True(EngineLoop.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("FireRifle"), 60));
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("ONBOARD_PHASERIFLE_SMALL01"), 60));

        // The bolt flies to the crewman it was aimed at and takes 10 from his health.
        CharacterAvatar target = boarder.GetTargetFinder().GetCurrentTarget().GetAvatar();
        Assert.True(EngineLoop.RunUntil(() => target.GetHealthState().GetCurrentHealthTotal() < 100f, 120));
        Assert.Equal(90f, target.GetHealthState().GetCurrentHealthTotal(), 3);
        // The fire state over, the attack is done and the boarder goes on with its search.
        Assert.True(EngineLoop.RunUntil(() => !(Current(boarder) is CharacterInstructionDoRifleAttack), 60));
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
