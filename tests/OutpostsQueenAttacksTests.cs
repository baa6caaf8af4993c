using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 30 (the rest): a Phasmid outpost's shields and reactor with their objectives, the queen woken
/// by its fall, and a champion's taunts, tricks, fighter calls and retreat. The lean mission scene
/// of MissionSetup (ship systems at rest, no crew).
[Collection("engine")]
public class OutpostsQueenAttacksTests
{
    private readonly AreaData m_startArea;

    public OutpostsQueenAttacksTests()
    {
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        Random.InitState(15);
        m_startArea = ScriptableObject.CreateInstance<AreaData>().Named("Area_Start").Set("m_paths", new AreaData[0]);
        StartAreaPrefab(go => { });
    }

    private static MusicSelectionRuleTriggerName Trigger(string name)
    {
        return ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(name);
    }

    // The start area's own prefab (skybox and waypoints), with what the test adds to it.
    private void StartAreaPrefab(System.Action<GameObject> fill)
    {
        AreaData area = m_startArea;
        m_startArea.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_Start", go =>
        {
            go.AddComponent<AreaInformation>().Set("m_area", area).Set("m_waypoints", new List<HyperspaceWaypoint>())
                .Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")));
            fill(go);
        }));
    }

    // The lean mission scene, its boot systems with the pooled explosions and hit effects.
    private static ShipSystems LoadMission(MissionData mission)
    {
        return MissionSetup.LeanMission(mission, MissionSetup.AddPooledEffects);
    }

    // ---- The outpost and the queen ----

    // A shield generator: its own hull, shown intact or destroyed, and a target of its own.
    private static DamageableHierarchy Generator(string name, Transform parent)
    {
        DamageableHierarchy module = Host.Add<DamageableHierarchy>(name, parent);
        return module.Set("m_damageable", module.gameObject.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 50f))
            .Set("m_activeHierarchy", Host.Empty(name + "Intact", module.transform)).Set("m_destroyedHierarchy", Host.Empty(name + "Destroyed", module.transform))
            .Set("m_targetIdentifier", module.gameObject.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam));
    }

    // An outpost as its prefab holds it: two shield generators, a reactor core, the shield bubble
    // they power, the explosions, flash and sound of its end, and the wreck that replaces it (one
    // piece); the objectives it shows once the area is reached.
    private static PhasmidOutpost Outpost(Transform area)
    {
        PhasmidOutpost outpost = Host.Add<PhasmidOutpost>("Outpost", area);
        ShipShieldRechargeManualSet recharge = outpost.gameObject.AddComponent<ShipShieldRechargeManualSet>();
        ShipShieldDamageable shields = Host.Add<ShipShieldDamageable>("Shields", outpost.transform);
        MeshRenderer bubble = shields.gameObject.AddComponent<MeshRenderer>();
        bubble.sharedMaterial = new Material(Shader.Find("Shield"));
        shields.Set("m_rechargeInfo", recharge).Set("m_renderer", bubble).Set("m_audioVoice", shields.gameObject.AddComponent<WingroveAudioVoice>())
            .Set("m_hitEffect", new AnimationClip().Named("Hit")).Set("m_rechargeStartEffect", new AnimationClip().Named("RechargeStart"))
            .Set("m_rechargeFinishEffect", new AnimationClip().Named("RechargeFinish")).Set("m_destroyedEffect", new AnimationClip().Named("Destroyed"))
            .Set("m_useDifficultyScaling", false).Set("m_shieldColourGradient", ScriptableObject.CreateInstance<ReusableGradient>().Set("m_gradient", new Gradient()));
        GameObject wreck = Host.Empty("Wreck", outpost.transform);
        wreck.SetActive(false);
        Host.Add<Rigidbody>("WreckPiece", wreck.transform).transform.localPosition = new Vector3(10, 0, 0);
        outpost.Set("m_locator", Host.Add<MissionObjectLocator>("Locator", outpost.transform))
            .Set("m_shieldGenerators", new[] { Generator("GeneratorA", outpost.transform), Generator("GeneratorB", outpost.transform) })
            .Set("m_engineCore", Host.Add<DamageableFighterShipHull>("ReactorCore", outpost.transform).Set("m_startingHealth", 200f))
            .Set("m_shieldRecharge", recharge).Set("m_shields", shields)
            .Set("m_explosionSpawnerHierarchies", new[] { Inactive("Explosions", outpost.transform) })
            .Set("m_destroyedHierarchy", wreck).Set("m_notDestroyedHierarchy", Host.Empty("Intact", outpost.transform))
            .Set("m_largeExplosionDelay", 1f).Set("m_gibbingDelay", 0.5f).Set("m_minVelocity", 5f).Set("m_maxVelocity", 5f)
            .Set("m_flashManager", outpost.gameObject.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]))
            .Set("m_hugeExplosionLocation", outpost.transform).Set("m_audioVoice", outpost.gameObject.AddComponent<WingroveAudioVoice>());
        return outpost;
    }

    private static GameObject Inactive(string name, Transform parent)
    {
        GameObject go = Host.Empty(name, parent);
        go.SetActive(false);
        return go;
    }

    // The queen's animator: closed, opened by IsOpen, and on ReleaseSpores a clip whose event at
    // half way calls EmitSpores.
    private static RuntimeAnimatorController QueenController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Closed", 1f, true);
        layer.AddState("Open", 1f, true);
        layer.AddState("ReleaseSpores", 2f).AddEvent(0.5f, "EmitSpores");
        layer.AddTransition("Closed", "Open", null, AnimatorCondition.If("IsOpen"))
            .AddTransition(null, "ReleaseSpores", null, AnimatorCondition.If("ReleaseSpores"))
            .AddTransition("ReleaseSpores", "Open", 1f);
        return controller;
    }

    [Fact]
    public void OutpostShieldsFallWithTheirGeneratorsThenTheReactorAndItsFallWakesTheQueen()
    {
        StartAreaPrefab(go =>
        {
            PhasmidQueenController queen = Host.Add<PhasmidQueenController>("Queen", go.transform);
            Animator animator = queen.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = QueenController();
            ParticleSystem spores = Host.Add<ParticleSystem>("Spores", queen.transform);
            queen.gameObject.AddComponent<PhasmidQueenEmitSporesTrigger>().Set("m_particleSystem", spores);
            queen.Set("m_animator", animator).Set("m_activeNode", Host.Add<SetActiveWrapper>("QueenBody", queen.transform));
        });
        PhasmidOutpost outpost = null;
        MissionObjectiveReachArea reach = null;
        ShipSystems ship = LoadMission(MissionSetup.OneAreaMission(m_startArea, area =>
        {
            reach = Host.Add<MissionObjectiveReachArea>("ReachArea", area).Set("m_forArea", m_startArea);
            outpost = Outpost(area);
            Host.Add<PhasmidOutpostObjectives>("OutpostObjectives", area).Set("m_objectiveToMonitor", reach).Set("m_outpost", outpost);
            MissionEventSetPhasmidQueenParams wake = Host.Add<MissionEventSetPhasmidQueenParams>("WakeQueen", area)
                .Set("m_area", m_startArea).Set("m_setActive", true).Set("m_setOpen", true).Set("m_doReleaseSpores", true);
            Host.Add<MissionEventOnPhasmidOutpostDestroyed>("OnOutpostDestroyed", area).Set("m_outpost", outpost).Set("m_actionsToFire", new MissionEventAction[] { wake });
        }));
        EngineLoop.Frames(2);
        outpost = Object.FindObjectOfType<PhasmidOutpost>();
        PhasmidQueenController queen = Object.FindObjectOfType<PhasmidQueenController>();
        ParticleSystem spores = queen.GetComponentInChildren<ParticleSystem>();
        Assert.False(queen.transform.Find("QueenBody").gameObject.activeSelf);
        Assert.False(spores.isPlaying);

        // The area reached, the shields objective shows 0 of 2 generators; the reactor's is hidden.
        List<MissionObjectiveCustomScripted> scripted = ObjectiveManager.Instance.GetAllObjectives().OfType<MissionObjectiveCustomScripted>().ToList();
        Assert.Single(scripted);
        Assert.Equal(ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount, scripted[0].GetDisplayType());
        Assert.Equal((0, 2), (scripted[0].GetProgressValue(), scripted[0].GetProgressMaxValue()));

        // One generator down: 1 of 2, the shields still up.
        DamageableHierarchy[] generators = outpost.GetComponentsInChildren<DamageableHierarchy>();
        ShipShieldDamageable shields = outpost.GetComponentInChildren<ShipShieldDamageable>();
        generators[0].GetComponent<DamageableFighterShipHull>().ForceDestroy();
        EngineLoop.Frame();
        Assert.Equal(1, scripted[0].GetProgressValue());
        Assert.Equal(1f, shields.GetNormalisedHealth());
        Assert.Equal(ObjectiveManager.MissionObjectiveState.InProgress, scripted[0].GetCurrentObjectiveState());

        // The second down: the shields break for good, their objective completes and the reactor's shows.
        generators[1].GetComponent<DamageableFighterShipHull>().ForceDestroy();
        EngineLoop.Frames(300);
        Assert.Equal(0f, shields.GetNormalisedHealth());
        Assert.Contains("SHIELD_SMASH", WingroveRoot.PostedEventNames);
        Assert.Equal(ObjectiveManager.MissionObjectiveState.Complete, scripted[0].GetCurrentObjectiveState());
        MissionObjectiveCustomScripted reactor = ObjectiveManager.Instance.GetAllObjectives().OfType<MissionObjectiveCustomScripted>().Single(o => o != scripted[0]);
        Assert.Equal(ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar, reactor.GetDisplayType());

        // The reactor falls: the sting, its objective done, and the queen wakes, opens and spores.
        outpost.GetComponentsInChildren<DamageableFighterShipHull>().Single(h => h.name == "ReactorCore").ForceDestroy();
        Assert.Contains("STING_MOTHERSHIP_DEFEAT", WingroveRoot.PostedEventNames);
        Assert.Equal(ObjectiveManager.MissionObjectiveState.Complete, reactor.GetCurrentObjectiveState());
        Assert.True(outpost.transform.Find("Explosions").gameObject.activeSelf);
        EngineLoop.Frame();
        Assert.True(queen.transform.Find("QueenBody").gameObject.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => spores.isPlaying, 120));
        Assert.True(EngineLoop.RunUntil(() => queen.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"), 180));

        // After its delays it blows up and the wreck replaces it, flying apart.
        Assert.True(EngineLoop.RunUntil(() => outpost.transform.Find("Wreck").gameObject.activeSelf, 240));
        Assert.Contains("RESEARCH_STATION_EXPLODE", WingroveRoot.PostedEventNames);
        Assert.False(outpost.transform.Find("Intact").gameObject.activeSelf);
        Assert.Equal(5f, outpost.GetComponentInChildren<Rigidbody>().velocity.x, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Champions ----

    // A champion as its prefab holds it: a fighter-like ship in a wing of its own that speaks, does a barrel roll (a
    // 2-second clip) as its trick, and calls in a wing of two whenever fewer than two of its
    // fighters are left, checking every 20 seconds.
    private static PhasmidChampionData Champion(GameObject fighter)
    {
        PhasmidChampionData data = ScriptableObject.CreateInstance<PhasmidChampionData>().Named("Champion_Grub").Set("m_championName", "champion_grub")
            .Set("m_uniqueIdentifier", "Grub").Set("m_appearSpeechInitial", "grub_appears").Set("m_deathSpeech", "grub_dies").Set("m_retreatSpeech", "grub_retreats")
            .Set("m_tauntSpeech", new[] { "grub_taunts" }).Set("m_jabberEvent", "GRUB_JABBER");
        AnimationClip roll = new AnimationClip().Named("BarrelRoll");
        roll.SetCurve("", typeof(Transform), "localEulerAngles.z", AnimationCurve.Linear(0f, 0f, 2f, 360f));
        return data.Set("m_inGamePrefab", MissionSetup.FighterPrefab("ChampionShip", 100f, (go, playlist, hull) =>
        {
            go.AddComponent<AddChildrenToWing>();
            Animation animation = go.AddComponent<Animation>();
            animation.AddClip(roll, roll.name);
            FighterSpawner spawner = Host.Add<FighterSpawner>("CallFighters", go.transform).Set("m_orderedPresets", new[] { Preset(fighter, fighter) })
                .Set("m_wavesToSpawn", new int[0]).Set("m_repeat", true);
            EnemyChampionInMission champion = go.AddComponent<EnemyChampionInMission>();
            champion.Set("m_championData", data).Set("m_mainHull", hull).Set("m_instructionRunner", go.GetComponent<InstructionRunner>())
                .Set("m_trickAnimInstruction", go.AddComponent<ChampionPlayTrickAnimation>().Set("m_animation", animation).Set("m_trickAnimations", new[] { roll }))
                .Set("m_playlist", playlist).Set("m_callInFighters", true).Set("m_spawnIfFewerThanXFighters", 2).Set("m_fighterSpawner", spawner)
                .Set("m_fighterSpawnerTime", 20f).Set("m_speaker", go.AddComponent<TopBarSpeakerChampion>().Set("m_champion", champion))
                .Set("m_musicRuleName", Trigger("Champion"));
        }));
    }

    private static FighterSpawnerPreset Preset(params GameObject[] fighters)
    {
        return ScriptableObject.CreateInstance<FighterSpawnerPreset>().Set("m_waveSelections", new[] { new FighterSpawnerPreset.FighterSpawnerWave { m_fightersToSpawn = fighters } });
    }

    private static void Hit(DamageableFighterShipHull hull, float damage)
    {
        DamageableCollider.DamageHitInfo hit = new DamageableCollider.DamageHitInfo();
        hull.DoDirectDamage(ref hit, new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard,
            0f, damage, damage, DamageInformation.DamageTeam.PlayerSource, DamageInformation.EffectHintType.NoEffect));
    }

    private static int Speeches => WingroveRoot.PostedEventNames.Count(e => e == "SPEECH_SHIP_EXTERNAL_START");

    [Fact]
    public void AChampionCallsFightersDoesItsTrickTauntsAndBadlyHurtRetreatsInvincibleWithThem()
    {
        PhasmidChampionData grub = Champion(MissionSetup.FighterPrefab("Fighter", 100f));
        // A seed whose roll lets the champion show up in this area (an even chance at neutral balance).
        Random.InitState(1);
        LoadMission(MissionSetup.OneAreaMission(m_startArea, area =>
        {
            MissionObjectLocator locator = Host.Add<MissionObjectLocator>("ChampionLocator", area);
            Host.Add<PhasmidChampionSpawner>("ChampionSpawner", area).Set("m_autoStart", true).Set("m_chanceOfSpawn", 1f).Set("m_locator", locator)
                .Set("m_minTimeBeforeSpawn", 1f);
        }));
        CurrentGameState.Instance.GetCurrentGameMode().Set("m_campaignData", ScriptableObject.CreateInstance<CampaignData>()
            .Set("m_allMissions", new CampaignMissionData[0]).Set("m_allChampions", new[] { grub }));
        Assert.True(EngineLoop.RunUntil(() => MissionManager.Instance.HasChampionSpawned(), 120));
        EnemyChampionInMission champion = Object.FindObjectOfType<EnemyChampionInMission>();

        // At once it calls in a wing of two.
        EngineLoop.Frames(2);
        Assert.Equal(2, Object.FindObjectsOfType<FighterWingMember>().Count(w => w.GetComponent<EnemyChampionInMission>() == null));

        // Within its first 10 seconds and a bit it does its trick; by 15 it has taunted.
        Animation animation = champion.GetComponent<Animation>();
        Assert.False(animation.isPlaying);
        Assert.True(EngineLoop.RunUntil(() => animation.IsPlaying("BarrelRoll"), 11 * 60));
        int speechesBefore = Speeches;
        Assert.True(EngineLoop.RunUntil(() => Speeches > speechesBefore, 6 * 60));

        // Badly hurt, it turns invincible and flees, its fighters with it, and says so.
        int speeches = Speeches;
        Hit(champion.GetHullHealth(), 80f);
        EngineLoop.Frame();
        Assert.True(champion.IsRunningAway());
        Assert.All(Object.FindObjectsOfType<NonPlayerShipStandardAIPlaylist>(), p => Assert.True(p.IsFleeing()));
        Hit(champion.GetHullHealth(), 80f);
        Assert.False(champion.GetHullHealth().IsDestroyed());
        Assert.True(EngineLoop.RunUntil(() => Speeches > speeches, 30 * 60));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
