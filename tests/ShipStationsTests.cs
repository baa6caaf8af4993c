/*
 * Tests the live ship systems in a mission scene. It covers reactor units shared among four
 * reactor-driven systems, moved by the engineer panel's buttons and lost to damage or
 * self-destruct. It also covers a shield section that absorbs hits, breaks and recharges, the
 * defence station's replenish and overdrive skills, and leaving that station. The constructor
 * resets the host and the audio log and builds the start area. LoadMission then wires the whole
 * ship inside one LoadObjects call, fits it from a new campaign save and seats the crewman through
 * each named station. Tests drive frames and presses and read posted audio event names back from
 * WingroveRoot.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Piloting, weapons, reactor and shields: a mission scene (as MissionFlowTests builds it) whose
/// ship has its systems live, fitted from the campaign save with the plainest upgrades.
[Collection("engine")]
public class ShipStationsTests
{
    /// <summary>
    /// Built once per test, since xUnit makes a new instance for each, and given to the mission
    /// data that LoadMission sets.
    /// </summary>
    private readonly AreaData m_startArea;

    public ShipStationsTests()
    {
        // The host is reset before the start area is built, so the area belongs to this test's
        // engine. Clearing the audio log leaves PostedEventNames with only this test's events.
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
    }

    // What the tests look at once the ship is built.
    private class Ship
    {
        public ShipSystems Systems;
        public ShipReactor Reactor;
        public ShipSystemHealthReactor ReactorHealth;
        /// <summary>
        /// The four reactor-driven systems, in the order the reactor's m_allSystems and Units list
        /// them. Index 1 is the shield power, which the engineer allocator's m_systemIndex of 1
        /// reaches.
        /// </summary>
        public ReactorDrivenSystem Engines, ShieldPower, Hyperdrive, Weapons;
        public ShipShieldDamageable Shield;
        public DefenseStation Defence;
        public EngineerStation Engineer;
        public PilotStation Pilot;
        public CharacterAvatar Crewman;
    }

    // The systems the boot scene left behind, as in MissionFlowTests.
    private static void LoadSystems()
    {
        // MissionSetup supplies the mission's boot systems; the upgrade catalogue, flash catalogue
        // and rumble mixers are added to the same object.
        GameObject systems = MissionSetup.MissionSystems();
        systems.AddComponent<ShipUpgradeEquippableCatalogue>();
        MissionSetup.AddFlashCatalogue(systems);
        systems.AddComponent<ControllerRumble>().Set("m_rumbleMixerHit", Host.Add<Rumbler>("RumbleHit", systems.transform))
            .Set("m_rumbleMixerShock", Host.Add<Rumbler>("RumbleShock", systems.transform)).Set("m_rumbleMixerShockLong", Host.Add<Rumbler>("RumbleShockLong", systems.transform));
        systems.AddComponent<RumbleMixer>();
        // Marked to survive scene loads, like the boot scene's objects.
        Object.DontDestroyOnLoad(systems);
    }

    // The mission scene with a live ship: a reactor of 4 units feeding engines, shields, the
    // hyperdrive and weapons (2 units each), one shield section of 100, and the pilot, engineer and defence
    // stations. A crewman is seated at the given stations through the station's own call.
    private Ship LoadMission(params string[] seatedAt)
    {
        Ship ship = new Ship();
        // Everything, the systems included, is built in one LoadObjects call, so all of it is in
        // place when the objects first start.
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();
            // Reactor Mk1 gives 4 power units and 300 health; Shield Mk1 gives 100 shield health.
            // Both are catalogued before the campaign is made.
            ShipUpgradeEquippableCatalogueItem reactor = MissionSetup.Upgrade("Reactor_Mk1", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Reactor, "m_reactorPowerUnits", 4, "m_health", 300);
            ShipUpgradeEquippableCatalogueItem shield = MissionSetup.Upgrade("Shield_Mk1", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.ShieldGenerator, "m_shieldHealth", 100);
            reactor.AddToCatalogue();
            shield.AddToCatalogue();
            // A new campaign save. Its ship then gets the two upgrades in the slots named Reactor
            // and Shield, the same names passed to MissionSetup.Slot for the reactor and shield
            // below.
            SaveTypeAccess.Instance.GetCampaignData().New();
            ShipUpgradeData upgrades = SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData();
            upgrades.SetUpgrade("Reactor", reactor);
            upgrades.SetUpgrade("Shield", shield);

            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            Host.Add<TargetManager>("Targets");

            // The ship, with no walk colliders and no equipment racks.
            ShipSystems systems = ship.Systems = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            Transform t = systems.transform;

            // Reactor and the systems it powers.
            ship.Engines = MissionSetup.PowerSystem("Engines", 2, t);
            ship.ShieldPower = MissionSetup.PowerSystem("Shields", 2, t);
            ship.Hyperdrive = MissionSetup.PowerSystem("Hyperdrive", 2, t, canSteal: true);
            ship.Weapons = MissionSetup.PowerSystem("Weapons", 2, t);
            // The reactor health reads its maximum through the Reactor slot. Its damageable core,
            // named ReactorCore, is what the damage test hits.
            ship.ReactorHealth = Host.Add<ShipSystemHealthReactor>("ReactorHealth", t)
                .Set("m_damageable", Host.Add<DamageableStandard>("ReactorCore", t)).Set("m_upgradeReference", MissionSetup.Slot("Reactor", t))
                .Set("m_audioVoice", MissionSetup.Voice(t)).Set("m_damageFlash", Host.Add<DamageFlash>("ReactorFlash", t).Set("m_flashManager", Host.Add<FlashManager>("ReactorFlashes", t).Set("m_renderers", new Renderer[0])))
                .Set("m_balanceInfluencer", Host.Add<BalanceReactionInfluencer>("ReactorBalance", t)).Set("m_iconColours", new SystemHealthEmissiveIcon[0])
                .Set("m_reactorExplode", Host.Add<PlayerShipReactorExplode>("ReactorExplode", t))
                .Set("m_subcriticalTrigger", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("ReactorSubcritical"))
                .Set("m_criticalTrigger", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("ReactorCritical"));
            // The reactor shares its units among all four systems, and the engines are also named
            // as its engine power.
            ship.Reactor = Host.Add<ShipReactor>("Reactor", t).Set("m_shipReactorHealth", ship.ReactorHealth)
                .Set("m_reactorRadiationSource", RadiationSource("ReactorRadiation", t)).Set("m_systemReference", MissionSetup.Slot("Reactor", t))
                .Set("m_allSystems", new[] { ship.Engines, ship.ShieldPower, ship.Hyperdrive, ship.Weapons }).Set("m_systemHealthOptional", new ShipSystemHealth[0])
                .Set("m_emp", Host.Add<EMPController>("EMP", t)).Set("m_enginePower", ship.Engines);

            // One shield section, recharged by reactor power.
            ShipSystemHealth generator = Host.Add<ShipSystemHealth>("ShieldGenerator", t).Set("m_maxHealth", 100f).Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]);
            // The min-power and max-power values are equal. Whatever power the shield system has,
            // it therefore waits 1 second after a hit and 5 after breaking, and refills at 0.5 a
            // second.
            ShipShieldRechargeReactorPower recharger = Host.Add<ShipShieldRechargeReactorPower>("ShieldRecharge", t)
                .Set("m_reactorSystem", ship.ShieldPower).Set("m_systemHealth", generator)
                .Set("m_noHitRechargeTimeMinPower", 1f).Set("m_noHitRechargeTimeMaxPower", 1f)
                .Set("m_zeroHealthRechargeTimeMinPower", 5f).Set("m_zeroHealthRechargeTimeMaxPower", 5f)
                .Set("m_rechargeRateMinPower", 0.5f).Set("m_rechargeRateMaxPower", 0.5f);
            // The shield test checks that this sphere collider goes off on break and comes back
            // after recharge.
            ship.Shield = Host.Add<ShipShieldDamageable>("ShieldFront", t);
            ship.Shield.gameObject.AddComponent<SphereCollider>();
            Gradient colours = new Gradient();
            // Hits are reported with the event SHIELD_HIT, which the shield test counts in the
            // audio log.
            ship.Shield.Set("m_usesSystemHealth", generator).Set("m_rechargeInfo", recharger).Set("m_upgradeSystem", MissionSetup.Slot("Shield", t))
                .Set("m_reactorSystem", ship.ShieldPower).Set("m_audioVoice", MissionSetup.Voice(t)).Set("m_hitAudioEvent", "SHIELD_HIT")
                .Set("m_hitEffect", new AnimationClip().Named("Hit")).Set("m_rechargeStartEffect", new AnimationClip().Named("RechargeStart"))
                .Set("m_rechargeFinishEffect", new AnimationClip().Named("RechargeFinish")).Set("m_destroyedEffect", new AnimationClip().Named("Destroyed"))
                .Set("m_renderer", ship.Shield.gameObject.AddComponent<MeshRenderer>())
                .Set("m_shieldColourGradient", ScriptableObject.CreateInstance<ReusableGradient>().Set("m_gradient", colours));
            ship.Shield.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));

            // Stations.
            PlayerShipMotionControl motion = Host.Add<PlayerShipMotionControl>("Motion", t);
            ShipNavigationSystem navigation = Host.Add<ShipNavigationSystem>("Navigation", t).Set("m_shipSystems", systems)
                .Set("m_instructionRunner", Host.Add<InstructionRunner>("NavigationInstructions", t));
            // Each station is registered under a StationType. The names passed to LoadMission are
            // parsed into these types, e.g. Security picks the defence station.
            ship.Pilot = Station<PilotStation>("Pilot", t, ShipStations.StationType.Captain)
                .Set("m_motionController", motion).Set("m_navigationSystem", navigation).Set("m_skillEffectsEvasive", new SkillEffectEnabler[0]);
            ship.Engineer = Station<EngineerStation>("Engineer", t, ShipStations.StationType.Engineering);
            ship.Defence = Station<DefenseStation>("Defence", t, ShipStations.StationType.Security)
                .Set("m_shipMotionControl", motion).Set("m_reactor", ship.Reactor).Set("m_shipSystems", systems)
                .Set("m_shields", new[] { ship.Shield }).Set("m_shieldGeneratorHealth", generator).Set("m_shieldRecharger", recharger)
                .Set("m_radiationSource", RadiationSource("OverdriveRadiation", t));
            CommsStation comms = Station<CommsStation>("Comms", t, ShipStations.StationType.Comms);
            // No station starts occupied; the crewman is seated after loading.
            ShipStations stations = Host.Add<ShipStations>("Stations", t).Set("m_startingStations", new Station[0])
                .Set("m_pilotStation", ship.Pilot).Set("m_engineerStation", ship.Engineer).Set("m_defenceStation", ship.Defence)
                .Set("m_commsStation", comms).Set("m_passengerSeatHierarchy", new GameObject("PassengerSeats"));

            // The ship's systems point back to navigation, motion, the reactor, the stations, the
            // shield list and the recharger.
            systems.Set("m_shipNavigation", navigation)
                .Set("m_playerShipMotion", motion).Set("m_reactor", ship.Reactor).Set("m_stations", stations)
                .Set("m_allShields", new[] { ship.Shield }).Set("m_shieldRecharger", recharger);
            // The motion object is switched off only after it has been wired into everything
            // above.
            motion.gameObject.SetActive(false);

            MissionSetup.AddContextControl(systems);
            Host.Add<TopBarInfoQueue>("TopBar");
            Host.Add<SpeechPrioritiser>("Speech");
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech");
            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            // Every trigger field the music rules read gets a trigger named after the field.
            foreach (string trigger in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_areaIsHuman", "m_onReturnJourneyGood", "m_goingBadly" })
            {
                rules.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }

            MissionData mission = MissionSetup.NoAreaMission(m_startArea);
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            Host.Add<MissionManager>("MissionManager");

            // The crewman as far as a seat needs him: his animation, told he is busy at it.
            ship.Crewman = Host.Add<CharacterAvatar>("Crewman");
            ship.Crewman.Set("m_characterAnimation", ship.Crewman.gameObject.AddComponent<CharacterAnimation>().Set("m_animator", ship.Crewman.gameObject.AddComponent<Animator>()));
        });
        // Seating runs after LoadObjects, so the stations already exist. Enum.Parse throws on a
        // name that is not a StationType.
        foreach (string station in seatedAt)
        {
            Station s = ship.Systems.GetShipStations().GetStandaloneStation((ShipStations.StationType)System.Enum.Parse(typeof(ShipStations.StationType), station));
            s.SetImmediateInStation(ship.Crewman);
        }
        return ship;
    }

    private static T Station<T>(string name, Transform parent, ShipStations.StationType type) where T : Station
    {
        // Each station gets its type and an empty list of skill effects.
        return Host.Add<T>(name, parent).Set("m_stationType", type).Set("m_skillEffects", new SkillEffectEnabler[0]);
    }

    private static RadiationSource RadiationSource(string name, Transform parent)
    {
        RadiationSource source = Host.Add<RadiationSource>(name, parent);
        // A radiation source with its collider and particle system, and damage switched off.
        return source.Set("m_sphereCollider", source.gameObject.AddComponent<SphereCollider>())
            .Set("m_particleSystem", source.gameObject.AddComponent<ParticleSystem>()).Set("m_damageEnabled", false);
    }

    private static UISelectable Button(string name)
    {
        return Host.Add<UISelectable>(name);
    }

    private static int[] Units(Ship ship)
    {
        // Current functional units for engines, shields, hyperdrive and weapons, in that order,
        // e.g. {1, 1, 1, 1} after the first deal.
        return new[] { ship.Engines, ship.ShieldPower, ship.Hyperdrive, ship.Weapons }.Select(s => s.GetCurrentFunctionalPowerUnits()).ToArray();
    }

    private static void Hit(DamageableCollider target, float damage)
    {
        // Direct damage from an enemy ship weapon with no effect, the amount given in both damage
        // positions.
        DamageableCollider.DamageHitInfo hit = new DamageableCollider.DamageHitInfo();
        target.DoDirectDamage(ref hit, new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard,
            0f, damage, damage, DamageInformation.DamageTeam.EnemySource, DamageInformation.EffectHintType.NoEffect));
    }

    [Fact]
    public void ReactorSharesItsUnitsTheEngineerMovesThemAndDamageOrSelfDestructTakesThemAway()
    {
        // A crewman sits at the engineering station.
        Ship ship = LoadMission("Engineering");
        UISelectable up = null, down = null;
        EngineLoop.LoadObjects(() =>
        {
            up = Button("ShieldsUp");
            down = Button("ShieldsDown");
            // An allocator panel for system index 1, the shield power, used through its up and
            // down buttons.
            Host.Add<EngineerStationPanelReactorDrivenSystemAllocator>("ShieldsAllocator")
                .Set("m_upButton", up).Set("m_downButton", down).Set("m_systemIndex", 1).Set("m_lockedIcon", new GameObject("Locked"));
        });
        // One frame lets the reactor deal its units.
        EngineLoop.Frame();

        // 4 units dealt round the four systems, one each.
        Assert.Equal(new[] { 1, 1, 1, 1 }, Units(ship));
        // No free unit and no system with two to spare: refused.
        up.PressUp();
        Assert.Equal(new[] { 1, 1, 1, 1 }, Units(ship));
        // Down takes the shield system's unit and leaves it free: {1, 0, 1, 1}.
        down.PressUp();
        Assert.Equal(new[] { 1, 0, 1, 1 }, Units(ship));
        // The first up gives the free unit back. The second finds no free unit and no system
        // holding two, so it is refused.
        up.PressUp();
        up.PressUp();
        Assert.Equal(new[] { 1, 1, 1, 1 }, Units(ship));
        // Only reactor system events are kept, in order: refused, remove, add, refused.
        Assert.Equal(new[] { "REACTOR_SYSTEM_UNABLE", "REACTOR_SYSTEM_REMOVE_POWER", "REACTOR_SYSTEM_ADD_POWER", "REACTOR_SYSTEM_UNABLE" },
            WingroveRoot.PostedEventNames.Where(e => e.StartsWith("REACTOR_SYSTEM")).ToArray());

        // 300 health in 3 sections: a hit of 150 costs one section, so a third of the units go
        // dark, taken from an unlocked system.
        Hit(ship.Systems.transform.Find("ReactorCore").GetComponent<DamageableStandard>(), 150f);
        EngineLoop.Frame();
        // With sections of 100, the 150 left is one full section plus half of another, and the sum
        // of units falls from 4 to 3.
        Assert.Equal(1, ship.ReactorHealth.GetFullHealthBarSections());
        Assert.Equal(3, Units(ship).Sum());

        // Self-destruct (the reactor's part of the engineer's sequence, whose speech needs a
        // crewman with crew data): critical at once, every unit dark.
        ship.ReactorHealth.ActivateSelfDestruct();
        EngineLoop.Frame();
        Assert.Equal(ShipSystemHealthReactor.CurrentState.Critical, ship.ReactorHealth.GetCurrentState());
        Assert.Equal(0, Units(ship).Sum());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ShieldAbsorbsHitsBreaksAtZeroRechargesAfterItsDelayAndTheDefenceOfficerReplenishesIt()
    {
        // A crewman sits at the defence station.
        Ship ship = LoadMission("Security");
        EngineLoop.Frame();
        Collider collider = ship.Shield.GetComponent<Collider>();

        // 100 from the upgrade; one of two power units gives the minimum rate, 0.5 a second.
        Hit(ship.Shield, 40f);
        // 40 of 100 leaves 60, which is 0.6 normalised.
        Assert.Equal(0.6f, ship.Shield.GetNormalisedHealth(), 3);
        Hit(ship.Shield, 100f);
        // 100 more against the 60 left stops at zero rather than going below it. The broken shield
        // then takes no damage and its collider is off.
        Assert.Equal(0f, ship.Shield.GetNormalisedHealth());
        Assert.False(ship.Shield.AcceptDamage());
        Assert.False(collider.enabled);
        // Two hits, then a smash for the one that broke it.
        Assert.Equal(new[] { "SHIELD_HIT", "SHIELD_HIT", "SHIELD_SMASH" }, WingroveRoot.PostedEventNames.Where(e => e.StartsWith("SHIELD")).ToArray());

        // Broken, it waits its 5 seconds before coming back up.
        EngineLoop.RunUntil(() => false, 240);
        // A condition that never holds runs all 240 frames, and the shield must still be at zero
        // afterwards.
        Assert.Equal(0f, ship.Shield.GetNormalisedHealth());
        // Within 120 more frames it starts refilling and its collider comes back, then it reaches
        // full within 240 frames at 0.5 a second.
        Assert.True(EngineLoop.RunUntil(() => ship.Shield.GetNormalisedHealth() > 0f, 120));
        Assert.True(collider.enabled);
        Assert.True(EngineLoop.RunUntil(() => ship.Shield.GetNormalisedHealth() == 1f, 240));

        // A replenish started as the panel button does fills the shield when it finishes; refused
        // while the shield is full.
        SystemTimedSkill replenish = ship.Defence.GetReplenishSkillTimer();
        // The shield is full, so the replenish cannot start.
        Assert.False(replenish.CanStart());
        // 90 damage leaves 0.1; the replenish then starts and reports Running.
        Hit(ship.Shield, 90f);
        replenish.StartSkill(0.5f, 30f, null);
        Assert.Equal(SystemTimedSkill.SkillState.Running, replenish.GetCurrentState());
        // When it turns to Recharging, the shield is back at 1.
        Assert.True(EngineLoop.RunUntil(() => replenish.GetCurrentState() == SystemTimedSkill.SkillState.Recharging, 60));
        Assert.Equal(1f, ship.Shield.GetNormalisedHealth());

        // Overdrive: hits take nothing while it runs.
        ship.Defence.GetOverdriveSkillTimer().StartSkill(5f, 30f, null);
        Hit(ship.Shield, 50f);
        Assert.Equal(1f, ship.Shield.GetNormalisedHealth());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LeavingTheDefenceStationCancelsItsRunningSkills()
    {
        Ship ship = LoadMission("Security");
        EngineLoop.Frame();
        SystemTimedSkill overdrive = ship.Defence.GetOverdriveSkillTimer();
        overdrive.StartSkill(20f, 30f, null);
        // A running overdrive makes the shield report overdrive as active.
        Assert.True(ship.Shield.IsOverdriveActive());

        // Leaving is started and then finished for the seated crewman, in that order, before one
        // frame runs.
        ship.Defence.StartLeavingStation(ship.Crewman);
        ship.Defence.FinishLeavingStation(ship.Crewman);
        EngineLoop.Frame();
        // The skill ends in Recharging, and the shield no longer reports overdrive.
        Assert.Equal(SystemTimedSkill.SkillState.Recharging, overdrive.GetCurrentState());
        Assert.False(ship.Shield.IsOverdriveActive());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
