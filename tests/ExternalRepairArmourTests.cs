using System.Linq;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 24 (rest): an external module needing repair, the hull section and its armour plating, and
/// power conduits, on the crew's mission scene (CrewScene) with one engineer in the save.
[Collection("engine")]
public class ExternalRepairArmourTests : System.IDisposable
{
    private readonly AreaData m_startArea;
    private readonly CrewRoleTypeData m_engineer;
    private CrewScene.MissionObjects m_scene;
    private static readonly CrewSkillAbilityFloat RepairSkill = ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Set("m_identifier", "Skill_Repair");

    public ExternalRepairArmourTests()
    {
        Host.Reset("Mission");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
        m_engineer = CrewScene.Role("CrewRole_Engineer");
    }

    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    // The boot systems (with the upgrade catalogue, rumble and the hull-hit effects), one engineer
    // and the given hull upgrade in the save, then the mission scene; fit adds to the live ship.
    private void LoadMission(System.Action<CrewScene.MissionObjects> fit, ShipUpgradeEquippableCatalogueItem hull = null, System.Action addManagers = null)
    {
        EngineLoop.LoadObjects(() =>
        {
            CrewScene.LoadMissionSystems(withSystemData: true);
            GameObject more = new GameObject("MoreSystems");
            more.AddComponent<ShipUpgradeEquippableCatalogue>();
            more.AddComponent<RumbleMixer>();
            more.AddComponent<AchievementSystem>();
            more.AddComponent<ControllerRumble>().Set("m_rumbleMixerHit", Host.Add<Rumbler>("RumbleHit", more.transform))
                .Set("m_rumbleMixerShock", Host.Add<Rumbler>("RumbleShock", more.transform));
            Object.DontDestroyOnLoad(more);
        });
        CrewScene.RegisterCrewCatalogues(new[] { m_engineer });
        SaveTypeAccess.Instance.GetSystemData().New();
        SaveTypeAccess.Instance.GetCampaignData().New();
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_engineer));
        if (hull != null)
        {
            hull.AddToCatalogue();
            SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetUpgrade("Hull", hull);
        }
        MissionData mission = MissionSetup.OneAreaMission(m_startArea);
        EngineLoop.LoadObjects(() => m_scene = CrewScene.AddMissionObjects(mission, shipMotionController: true, uiCamera: true, addManagers: addManagers, fitShip: fit));
        // The crew spawn in the first frame and start in the next.
        EngineLoop.Frames(2);
    }

    private CharacterAvatar Engineer => ContextControl.Instance.GetCrewSpawner().GetAllCrew()[0];

    private static GameObject Overlay()
    {
        return EngineLoop.BuildPrefab("RepairOverlay", go =>
        {
            go.AddComponent<ShipSystemOverlayWithProgress>().Set("m_enabledHierarchy", Host.Add<SetActiveWrapper>("Enabled", go.transform))
                .Set("m_normalHierarchy", Host.Add<SetActiveWrapper>("Normal", go.transform)).Set("m_isBeingRepairedHierarchy", Host.Add<SetActiveWrapper>("Repairing", go.transform))
                .Set("m_progressBar", Host.Add<tk2dRadialSprite>("Progress", go.transform));
            go.AddComponent<TrackUIElementToWorldObject>();
        });
    }

    // A clickable item on the deck, with the spot the crewman walks to beside it.
    private static T Clickable<T>(string name, Transform ship, Vector3 at) where T : InteractiveItem
    {
        T item = Host.Add<T>(name, ship);
        item.transform.localPosition = at;
        item.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.5f, 0.8f);
        InteractionPosition spot = Host.Add<InteractionPosition>("Spot", item.transform);
        spot.transform.localPosition = new Vector3(0, 0, -1);
        InteractiveItemUISelectable selectable = item.gameObject.AddComponent<InteractiveItemUISelectable>()
            .Set("m_outlineMesh", Host.Add<FlashManager>("Outline", item.transform).Set("m_renderers", new Renderer[0]))
            .Set("m_hotkeyButtons", new UIInteractionStack.PressedButton[0]);
        return item.Set("m_selectableItem", selectable).Set("m_interactionStartPositions", new[] { spot });
    }

    private static DamageInformation Shot(float damage, DamageInformation.DamageType type = DamageInformation.DamageType.DirectOnly)
    {
        return new DamageInformation(type, DamageInformation.DamageSource.ShipWeaponStandard, 0f, damage, damage,
            DamageInformation.DamageTeam.All, DamageInformation.EffectHintType.NoEffect);
    }

    // A hit as a projectile's impact passes it on to the collider it struck.
    private static void Hit(DamageableCollider collider, float damage, DamageInformation.DamageType type = DamageInformation.DamageType.DirectOnly)
    {
        DamageableCollider.DamageHitInfo hit = new DamageableCollider.DamageHitInfo { m_sourcePosition = collider.transform.position, m_surfaceNormal = Vector3.up };
        collider.DoDirectDamage(ref hit, Shot(damage, type));
    }

    // ---- ExternalRepairableObjectModuleInteractive: a module brought aboard to be repaired. ----

    [Fact]
    public void AModuleBroughtAboardIsRepairedByACrewmanAndThenIgnoresDamage()
    {
        ExternalRepairableObjectModuleInteractive module = null;
        DamageableStandard moduleHitbox = null;
        LoadMission(s =>
        {
            module = Clickable<ExternalRepairableObjectModuleInteractive>("Module", s.Ship.transform, new Vector3(3, 0, 3));
            moduleHitbox = Host.Add<DamageableStandard>("Hitbox", module.transform);
            TractorBeamGrabbableObject grabbable = Host.Add<TractorBeamGrabbableObject>("Grabbable", module.transform).Set("m_rootTransform", module.transform)
                .Set("m_hierarchyWhenEnabled", new GameObject("GrabOn")).Set("m_hierarchyToDisableWhenGrabbed", new GameObject("GrabOff"));
            module.Set("m_tractorBeamGrabbable", grabbable).Set("m_requiresRepair", true).Set("m_initialHealth", 60f).Set("m_maxHealth", 100f)
                .Set("m_maxRepairTime", 2f).Set("m_damageableOptional", moduleHitbox).Set("m_repairOverlayPrefabOptional", Overlay())
                .Set("m_repairSkill", RepairSkill).Set("m_repairedAnimator", module.gameObject.AddComponent<Animator>());
        });
        CharacterAvatar engineer = Engineer;
        // Still outside the ship: nothing to do with it.
        Assert.Null(module.GetInteraction(engineer));
        // The tractor beam lets it go inside the ship.
        module.GetTractorGrabbable().SetReleased(m_scene.Ship.transform, true);
        Hit(moduleHitbox, 30f);
        Assert.Equal(0.3f, module.GetContractProgress(), 3);
        Assert.False(module.IsRepaired());
        Assert.NotNull(module.GetInteraction(engineer));

        ContextControl.Instance.SelectCrewCharacter(engineer);
        CrewScene.ClickAt(m_scene.Camera, new Vector3(3, 0.5f, 3));
        Assert.Equal(1, module.GetNumCurrentContracts());
        // 70 points at 50 a second: under two seconds once he is there.
        Assert.True(EngineLoop.RunUntil(() => engineer.GetInMissionController().IsActionInProgress(), 600));
        Assert.True(EngineLoop.RunUntil(() => module.IsRepaired(), 60 * 3));
        Assert.True(EngineLoop.RunUntil(() => engineer.GetInstructionRunner().IsIdle(), 60));
        Assert.Equal(0, module.GetNumCurrentContracts());
        Assert.Equal(1f, module.GetContractProgress());
        Assert.Null(module.GetInteraction(engineer));
        // Repaired for good: later hits leave it whole.
        Hit(moduleHitbox, 50f);
        Assert.True(module.IsRepaired());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- DamageableShipHullSection and the HullArmourPlatingDestroyable its upgrade spawns. ----

    [Fact]
    public void HullHitsWearTheSectionDownShowTheDamageMeshOnceAndBreakOffArmourPlates()
    {
        GameObject plating = EngineLoop.BuildPrefab("Plating_Mk1", go =>
        {
            ShipUpgradeSpawnedBySystem marker = go.AddComponent<ShipUpgradeSpawnedBySystem>();
            GameObject[] parts = Enumerable.Range(0, 4).Select(i =>
            {
                MeshRenderer part = Host.Add<MeshRenderer>("Plate" + i, go.transform);
                part.transform.localPosition = new Vector3(i - 1.5f, 0, 1);
                part.sharedMaterial = new Material(Shader.Find("Standard"));
                return part.gameObject;
            }).ToArray();
            GameObject detach = EngineLoop.BuildPrefab("DetachedPlate", d => d.AddComponent<DetachableDestroyableObject>()
                .Set("m_rigidBody", d.AddComponent<Rigidbody>()).Set("m_softCollider", d.AddComponent<SoftCollider>().Set("m_transformToMove", d.transform).Set("m_sphereCollider", d.AddComponent<SphereCollider>()))
                .Set("m_audioVoice", d.AddComponent<WingroveAudioVoice>()).Set("m_lifetimeMin", 5f).Set("m_lifetimeMax", 6f));
            FlashManager flashes = go.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]);
            go.AddComponent<HullArmourPlatingDestroyable>().Set("m_destroyableParts", parts).Set("m_detachFromPoint", new GameObject("Centre").Also(c => c.transform.SetParent(go.transform, false)))
                .Set("m_systemSpawnedFrom", marker).Set("m_reparentDetachPrefab", detach).Set("m_flashManager", flashes)
                .Set("m_damageFlash", go.AddComponent<DamageFlash>().Set("m_flashManager", flashes));
        });
        ShipUpgradeEquippableCatalogueItem hullUpgrade = ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Named("Hull_Mk1")
            .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.HullPlating).Set("m_health", 300).Set("m_prefabsToCreate", new[] { plating });
        DamageableShipHullSection hull = null;
        GameObject damageMesh = null;
        LoadMission(s =>
        {
            ShipUpgradeSystemReference slot = Host.Add<ShipUpgradeSystemReference>("Hull", s.Ship.transform);
            slot.Set("m_slotReference", "Hull").Set("m_prefabSpawnNodes", new[] { slot.transform });
            damageMesh = new GameObject("HullDamage");
            damageMesh.SetActive(false);
            // Absorbing all it takes, so nothing passes through to the deck.
            hull = slot.gameObject.AddComponent<DamageableShipHullSection>().Set("m_systemUpgrade", slot).Set("m_damageAbsorbFactorMinHealth", 1f)
                .Set("m_damageAbsorbFactorMaxHealth", 1f).Set("m_hitAudioEvent", "HULL_HIT").Set("m_audioVoice", slot.gameObject.AddComponent<WingroveAudioVoice>())
                .Set("m_shipMotion", s.SystemsAtRest.GetComponent<GenericShipMotionController>()).Set("m_hullDamageMesh", damageMesh);
        }, hullUpgrade);
        HullArmourPlatingDestroyable armour = hull.GetComponentInChildren<HullArmourPlatingDestroyable>();
        Assert.NotNull(armour);
        Assert.Equal(1f, hull.GetHealthNormalised());

        // 150 of 300 lost: the buffer above the 99 threshold is a quarter full, so three of the four
        // plates break off.
        Hit(hull, 150f, DamageInformation.DamageType.InitialDoSplash);
        EngineLoop.Frame();
        Assert.Equal(0.5f, hull.GetHealthNormalised(), 3);
        Assert.Contains("HULL_HIT", WingroveRoot.PostedEventNames);
        Assert.False(damageMesh.activeSelf);
        Assert.Single(armour.GetComponentsInChildren<MeshRenderer>());
        Assert.Equal(3, WingroveRoot.PostedEventNames.Count(e => e == "HULL_SECTION_DESTROY"));

        // Below the threshold: the damage mesh shows, with its sound, and the last plate goes.
        Hit(hull, 60f, DamageInformation.DamageType.InitialDoSplash);
        EngineLoop.Frame();
        Assert.True(damageMesh.activeSelf);
        Assert.Empty(armour.GetComponentsInChildren<MeshRenderer>());
        Assert.Equal(5, WingroveRoot.PostedEventNames.Count(e => e == "HULL_SECTION_DESTROY"));
        // Direct-only hits are heard but leave health alone; health never goes below zero.
        Hit(hull, 60f);
        Assert.Equal(0.3f, hull.GetHealthNormalised(), 3);
        Hit(hull, 1000f, DamageInformation.DamageType.InitialDoSplash);
        Assert.Equal(0f, hull.GetHealthNormalised());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- PowerConduitInteractive: a conduit that may catch fire when destroyed. ----

    // A conduit at a deck point: its system health (hit through a hitbox child), whole and broken
    // models, sparks, the fire square under it, and the repair point a crewman is sent to.
    private static PowerConduitInteractive Conduit(string name, CrewScene.MissionObjects s, Vector3 at)
    {
        PowerConduitInteractive conduit = Host.Add<PowerConduitInteractive>(name, s.Ship.transform);
        conduit.transform.localPosition = at;
        ShipSystemHealth health = conduit.gameObject.AddComponent<ShipSystemHealth>();
        DamageableStandard hitbox = Host.Add<DamageableStandard>("Hitbox", conduit.transform);
        health.Set("m_maxHealth", 100f).Set("m_damageable", hitbox)
            .Set("m_damageFlash", conduit.gameObject.AddComponent<DamageFlash>().Set("m_flashManager", conduit.gameObject.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0])))
            .Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]).Set("m_destroyAudioEvent", "CONDUIT_DESTROYED")
            .Set("m_voice", conduit.gameObject.AddComponent<WingroveAudioVoice>()).Set("m_motionControl", s.SystemsAtRest.GetComponent<PlayerShipMotionControl>());
        RepairableInteractiveItem repair = Clickable<RepairableInteractiveItem>(name + "Repair", s.Ship.transform, at + new Vector3(0, 0, 1))
            .Set("m_healthSystem", health).Set("m_repairTimeSecondsStandard", 2f).Set("m_repairOverlayPrefab", Overlay()).Set("m_repairSkill", RepairSkill);
        return conduit.Set("m_repairedHierarchy", Host.Add<Transform>("Whole", conduit.transform).gameObject).Set("m_damagedHierarchy", Host.Add<Transform>("Broken", conduit.transform).gameObject)
            .Set("m_systemHealth", health).Set("m_damageableObject", hitbox.gameObject).Set("m_fireTime", 1f).Set("m_invulnerableTime", 2f)
            .Set("m_particleSystem", Host.Add<ParticleSystem>("Sparks", conduit.transform)).Set("m_audioVoice", conduit.gameObject.GetComponent<WingroveAudioVoice>())
            .Set("m_shipSystems", s.Ship).Set("m_repairableInteractive", repair).Set("m_fireX", (int)at.x + 5).Set("m_fireZ", (int)at.z + 5);
    }

    // The fire manager over the deck's grid, lighting plain fire pieces.
    private static void Fires(CrewScene.MissionObjects s)
    {
        GameObject firePrefab = MissionSetup.FirePiecePrefab();
        OnBoardFireManager fires = Host.Add<OnBoardFireManager>("Fires", s.Ship.transform).Set("m_onBoardGrid", s.Ship.GetComponentInChildren<OnBoardCombatShipTacticalGrid>())
            .Set("m_fireFX", firePrefab).Set("m_audioVoice", s.Ship.gameObject.AddComponent<WingroveAudioVoice>()).Set("m_balance", s.Ship.gameObject.AddComponent<BalanceReactionInfluencer>());
        s.Ship.Set("m_fireManager", fires);
    }

    [Fact]
    public void ADestroyedConduitThatIgnitesGuardsTheOthersKeepsLightingFireAndACrewmanRepairsIt()
    {
        PowerConduitInteractive burning = null, other = null;
        LoadMission(s =>
        {
            Fires(s);
            burning = Conduit("ConduitA", s, new Vector3(3, 0, 3));
            other = Conduit("ConduitB", s, new Vector3(-3, 0, -3));
            s.Ship.Set("m_allPowerConduits", new[] { burning, other });
        }, addManagers: () => Host.Add<CrewMiscSpeechTriggers>("CrewSpeech").enabled = false);
        // Nothing on the burning conduit's square for the fire to hurt.
        OnBoardCombatShipTacticalGrid.Instance.GetGridSquare(8, 8).m_damageableColliders = new System.Collections.Generic.List<DamageableCollider>();
        Hit(other.GetComponentInChildren<DamageableStandard>(), 40f);
        // A lone destroyed conduit ignites with chance 0.8 x (0.25 to 0.95 by difficulty), so at least 0.2; this
        // seed's first draw, 0.048, is under it at any difficulty.
        Random.InitState(Seed);
        Hit(burning.GetComponentInChildren<DamageableStandard>(), 150f);
        Assert.True(burning.IsDestroyed());
        Assert.False(burning.transform.Find("Whole").gameObject.activeSelf);
        Assert.True(burning.transform.Find("Broken").gameObject.activeSelf);
        // The other conduit is made whole and unhittable for a while.
        Assert.False(other.GetComponentInChildren<DamageableStandard>(true).gameObject.activeSelf);
        Assert.Null(other.GetRepairable().GetInteraction(Engineer));

        // A second later a fire starts on its square.
        OnBoardFireManager fires = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetFireManager();
        Assert.True(EngineLoop.RunUntil(() => fires.IsSquareOnFire(8, 8), 90));
        Assert.Contains("ELECTRICAL_SPARK", WingroveRoot.PostedEventNames);

        CharacterAvatar engineer = Engineer;
        ContextControl.Instance.SelectCrewCharacter(engineer);
        CrewScene.ClickAt(m_scene.Camera, new Vector3(3, 0.5f, 4));
        Assert.Equal(1, burning.GetRepairable().GetNumCurrentContracts());
        Assert.True(EngineLoop.RunUntil(() => !burning.IsDestroyed(), 60 * 15));
        Assert.True(burning.transform.Find("Whole").gameObject.activeSelf);
        Assert.False(burning.transform.Find("Broken").gameObject.activeSelf);
        // The other's guard ends after its 15 s.
        Assert.True(EngineLoop.RunUntil(() => other.GetComponentInChildren<DamageableStandard>(true).gameObject.activeSelf, 60 * 16));
        Assert.Empty(EngineLoop.Exceptions);
    }

    private const int Seed = 18;
}

internal static class AlsoExtension
{
    public static T Also<T>(this T value, System.Action<T> action)
    {
        action(value);
        return value;
    }
}
