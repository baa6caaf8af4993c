/*
 * Tests of the mission HUD over a mission scene with a live ship. LoadMission builds the boot
 * systems, then a reactor upgrade that is catalogued and fitted in the save's Reactor slot. It
 * adds a ship whose reactor health, navigation and oxygen are live while motion and stations sit
 * under an inactive object, and the top bar, jabberer and ship-computer speech. It runs the test's
 * addHud callback before the mission becomes current and MissionManager is added, so the HUD
 * exists from the mission's first frame. The tests damage the reactor or change an objective, step
 * EngineLoop, and read the alert slots, top-bar text, objective list and banners.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 38 (mission HUD) and the rest of job 35 (ship computer speech): the mission scene of
/// MissionFlowTests with the live ship of ShipStationsTests, and the HUD pieces over it.
[Collection("engine")]
public class MissionHudTests
{
    /// <summary>
    /// Built fresh per test by the constructor; LoadMission makes it the mission's start area.
    /// </summary>
    private readonly AreaData m_startArea;

    public MissionHudTests()
    {
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
    }

    /// <summary>
    /// References the tests read back after loading: the ship, the reactor's damageable core, the
    /// top bar with its text, and any alert slots addHud created.
    /// </summary>
    private class Hud
    {
        public ShipSystems Ship;
        public DamageableStandard ReactorCore;
        public TopBarInfoQueue TopBar;
        public Label TopBarText;
        public EventAlertDisplay[] Alerts;
        public Label[] AlertTexts;
    }

    // The game's texts in English, as the language catalogue holds them once loaded.
    private static void English(params (string key, string text)[] strings)
    {
        BootScene.Texts("Mission", strings).AddToCatalogue();
        BootScene.UseEnglish();
    }

    private static void LoadSystems()
    {
        // With the music mixer's soundtrack group, which the music rules listen to.
        GameObject systems = MissionSetup.MissionSystems(withSystemData: true);
        // The upgrade catalogue the reactor item is added to in LoadMission.
        systems.AddComponent<ShipUpgradeEquippableCatalogue>();
        systems.AddComponent<UIInteractionStack>();
        // Every flash setting shares one plain FlashManagerFlashSetting, which covers the
        // reactor's DamageFlash.
        MissionSetup.AddFlashCatalogue(systems);
        Object.DontDestroyOnLoad(systems);
    }

    /// <summary>
    /// Builds one alert slot with every child its display references: main text, progress bar, time
    /// text, timer and no-timer nodes, and the four colour bars. It returns the main text label
    /// through text, so tests can read what an alert wrote.
    /// </summary>
    private static EventAlertDisplay AlertSlot(string name, out Label text)
    {
        EventAlertDisplay slot = Host.Add<EventAlertDisplay>(name);
        Transform t = slot.transform;
        text = Host.Add<Label>("Text", t);
        // The colour bars are named children ("Red" and so on), so a test can find them with
        // transform.Find.
        slot.Set("m_mainText", text).Set("m_progressBar", Host.Add<ScalingProgressBar>("Progress", t)).Set("m_timeText", Host.Add<Label>("Time", t))
            .Set("m_withTimer", Host.Empty("WithTimer", t)).Set("m_withoutTimer", Host.Empty("WithoutTimer", t))
            .Set("m_blueBar", Host.Empty("Blue", t)).Set("m_greenBar", Host.Empty("Green", t)).Set("m_redBar", Host.Empty("Red", t)).Set("m_purpleBar", Host.Empty("Purple", t));
        // The scene holds the slots hidden until an alert fills them.
        slot.gameObject.SetActive(false);
        return slot;
    }

    // The mission scene with a live reactor (300 health, 4 units) and the ship's motion, oxygen and
    // stations at rest; the top bar with its text, the ship computer, the jabberer and rumble; and
    // whatever HUD the test adds.
    private Hud LoadMission(System.Action<Hud> addHud = null)
    {
        Hud hud = new Hud();
        EngineLoop.LoadObjects(() =>
        {
            LoadSystems();
            // 4 power units against four systems of at most 2 each, so at most half the total
            // demand of 8 can be powered at once. Its 300 health is the reactor's.
            ShipUpgradeEquippableCatalogueItem reactor = ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Named("Reactor_Mk1")
                .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Reactor).Set("m_reactorPowerUnits", 4).Set("m_health", 300);
            reactor.AddToCatalogue();
            // New comes first: the upgrade is set on the campaign data New has just made.
            SaveTypeAccess.Instance.GetCampaignData().New();
            SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetUpgrade("Reactor", reactor);

            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            Host.Add<TargetManager>("Targets");
            Host.Add<RumbleMixer>("Rumble");
            // Each of the four rumblers is a separate component the controller rumble mixes.
            Host.Add<ControllerRumble>("ControllerRumble").Set("m_rumbleMixerHit", Host.Add<Rumbler>("Hit")).Set("m_rumbleMixerShock", Host.Add<Rumbler>("Shock"))
                .Set("m_rumbleMixerShockLong", Host.Add<Rumbler>("ShockLong")).Set("m_rumbleMixerStamp", Host.Add<Rumbler>("Stamp"));
            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            // Unlike MissionFlowTests, the human trigger here is just another named instance made
            // in the loop.
            foreach (string trigger in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_onReturnJourneyGood", "m_goingBadly", "m_areaIsHuman" })
            {
                rules.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }

            ShipSystems ship = hud.Ship = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            Transform t = ship.transform;
            // Order matters: powered[0] becomes the engine power and powered[2] the hyperdrive the
            // ship motion uses.
            ReactorDrivenSystem[] powered = new[] { "Engines", "Shields", "Hyperdrive", "Weapons" }
                .Select(n => Host.Add<ReactorDrivenSystem>(n, t).Set("m_maxPowerUnits", 2).Set("m_systemNameLangKey", n)).ToArray();
            ReactorDrivenSystem hyperdrive = powered[2];
            // The damageable that Hit targets. ShipSystemHealthReactor reads its state from it.
            hud.ReactorCore = Host.Add<DamageableStandard>("ReactorCore", t);
            // Its slot reference "Reactor" matches the save slot the reactor item was fitted into.
            // The subcritical and critical triggers are its own instances, apart from the rules'.
            ShipSystemHealthReactor reactorHealth = Host.Add<ShipSystemHealthReactor>("ReactorHealth", t)
                .Set("m_damageable", hud.ReactorCore).Set("m_upgradeReference", Host.Add<ShipUpgradeSystemReference>("Slot_Reactor", t).Set("m_slotReference", "Reactor"))
                .Set("m_audioVoice", Host.Add<WingroveAudioVoice>("Voice", t))
                .Set("m_damageFlash", Host.Add<DamageFlash>("ReactorFlash", t).Set("m_flashManager", Host.Add<FlashManager>("ReactorFlashes", t).Set("m_renderers", new Renderer[0])))
                .Set("m_balanceInfluencer", Host.Add<BalanceReactionInfluencer>("ReactorBalance", t)).Set("m_iconColours", new SystemHealthEmissiveIcon[0])
                .Set("m_reactorExplode", Host.Add<PlayerShipReactorExplode>("ReactorExplode", t))
                .Set("m_subcriticalTrigger", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("Reactor_Subcritical"))
                .Set("m_criticalTrigger", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("Reactor_Critical"));
            RadiationSource radiation = Host.Add<RadiationSource>("ReactorRadiation", t);
            // The collider and particle system sit on the radiation object itself. Radiation
            // damage is switched off.
            radiation.Set("m_sphereCollider", radiation.gameObject.AddComponent<SphereCollider>()).Set("m_particleSystem", radiation.gameObject.AddComponent<ParticleSystem>()).Set("m_damageEnabled", false);
            ShipReactor shipReactor = Host.Add<ShipReactor>("Reactor", t).Set("m_shipReactorHealth", reactorHealth).Set("m_reactorRadiationSource", radiation)
                .Set("m_systemReference", Host.Add<ShipUpgradeSystemReference>("Slot_Reactor2", t).Set("m_slotReference", "Reactor"))
                .Set("m_allSystems", powered).Set("m_enginePower", powered[0]).Set("m_systemHealthOptional", new ShipSystemHealth[0]).Set("m_emp", Host.Add<EMPController>("EMP", t));

            // Motion and stations sit under this inactive object. Navigation, the reactor and
            // oxygen stay on live objects.
            GameObject atRest = Host.Empty("SystemsAtRest", t);
            atRest.SetActive(false);
            ShipNavigationSystem navigation = Host.Add<ShipNavigationSystem>("Navigation", t).Set("m_shipSystems", ship)
                .Set("m_instructionRunner", Host.Add<InstructionRunner>("NavigationInstructions", t));
            // The motion control's hyperspace system is the Hyperdrive from powered.
            PlayerShipMotionControl motion = atRest.AddComponent<PlayerShipMotionControl>().Set("m_navigationSystem", navigation).Set("m_hyperspaceReactorSystem", hyperdrive);
            ship.Set("m_shipNavigation", navigation).Set("m_playerShipMotion", motion).Set("m_reactor", shipReactor)
                .Set("m_oxygenSystem", Host.Add<ShipSystemHealth>("OxygenSystem", t).Set("m_maxHealth", 100f).Set("m_emissiveIcon", new SystemHealthEmissiveIcon[0]))
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0])
                    .Set("m_engineerStation", atRest.AddComponent<EngineerStation>()).Set("m_defenceStation", atRest.AddComponent<DefenseStation>()));

            // Adds the ship spawner, crew spawner and ContextControl with its hooks and UI nodes,
            // without cameras.
            MissionSetup.AddContextControl(ship);

            hud.TopBar = Host.Add<TopBarInfoQueue>("TopBar");
            hud.TopBarText = Host.Add<Label>("TopBarText", hud.TopBar.transform);
            // The label that receives the shown request's text, and the node shown while a request
            // is up.
            hud.TopBar.Set("m_text", hud.TopBarText).Set("m_displayHierarchy", Host.Empty("TopBarShown", hud.TopBar.transform));
            // The ship-computer jabber setting the warning's jabber uses.
            Host.Add<Jabberer>("Jabberer").Set("m_shipComputerSetting", new JabberSpeechSetting().Set("m_syllablesMin", 1).Set("m_syllablesMax", 2));
            Host.Add<SpeechPrioritiser>("Speech");
            Host.Add<CrewMiscSpeechTriggers>("CrewSpeech");
            // Only the subcritical speech has a named text. The seven speeches set in the loop
            // below are empty.
            Host.Add<ShipComputerSpeechHooks>("ShipComputer")
                .Set("m_subCriticalSpeech", new ShipComputerSpeechHooks.ShipComputerSpeech().Set("m_namedTextStandard", "computer_reactor_subcritical"))
                .Set("m_speaker", Host.Add<TopBarSpeakerStandard>("Computer"));
            foreach (string speech in new[] { "m_criticalSpeech", "m_oxygenSystemSpeech", "m_gravitySystemSpeech", "m_shieldsSystemSpeech",
                "m_hyperdriveChargeStartSpeech", "m_hyperdriveChargeCompleteSpeech", "m_boardersSystemSpeech" })
            {
                ShipComputerSpeechHooks.Instance.Set(speech, new ShipComputerSpeechHooks.ShipComputerSpeech());
            }
            // The test's HUD joins the scene here, inside the load and before the mission is set.
            addHud?.Invoke(hud);

            // A mission whose objects prefab holds no areas, so nothing is spawned for the start
            // area.
            MissionData mission = MissionSetup.NoAreaMission(m_startArea);
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            Host.Add<MissionManager>("MissionManager");
        });
        // The texts go in after the load has run, once LanguageCatalogue exists in the boot
        // systems.
        English(("reactor_status_subcritical", "Reactor subcritical"), ("reactor_status_critical", "Reactor critical"),
            ("computer_reactor_subcritical", "Warning: reactor subcritical"), ("objective_escort", "Escort the freighter"));
        return hud;
    }

    /// <summary>
    /// Deals a direct-only hit of the given damage from the enemy team, with no effect, through a
    /// fresh hit info passed by reference.
    /// </summary>
    private static void Hit(DamageableCollider target, float damage)
    {
        DamageableCollider.DamageHitInfo hit = new DamageableCollider.DamageHitInfo();
        target.DoDirectDamage(ref hit, new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard,
            0f, damage, damage, DamageInformation.DamageTeam.EnemySource, DamageInformation.EffectHintType.NoEffect));
    }

    // Job 38, alerts; job 35, ship computer: the reactor knocked out goes subcritical, its red
    // countdown alert fills the first alert slot (the second stays hidden) and the ship computer's
    // warning is spoken on the top bar after its 3 seconds.
    [Fact]
    public void ReactorKnockedOutShowsTheSubcriticalAlertAndTheShipComputerWarning()
    {
        Hud hud = LoadMission(h =>
        {
            // The out labels let each slot's main text be checked later.
            h.Alerts = new[] { AlertSlot("Alert0", out Label a0), AlertSlot("Alert1", out Label a1) };
            h.AlertTexts = new[] { a0, a1 };
            // The controller fills the slots in array order, which is why the second must stay
            // hidden with one alert.
            Host.Add<EventAlertController>("Alerts").Set("m_display", h.Alerts).Set("m_stationBarAnimator", Host.Add<Animator>("StationBar"));
        });
        EngineLoop.Frame();
        // The slot AlertSlot left inactive is still hidden after a frame with no alert.
        Assert.False(hud.Alerts[0].gameObject.activeSelf);

        // 300 health in three sections of 100: the third hit past a section's end goes subcritical.
        for (int i = 0; i < 3; i++)
        {
            // 101 per hit adds up to 303 after three hits, more than the 300 health.
            Hit(hud.ReactorCore, 101f);
            // A frame after each hit lets the reactor health pick up the new damage before the
            // next one.
            EngineLoop.Frame();
        }
        Assert.Equal(ShipSystemHealthReactor.CurrentState.SubCritical, hud.Ship.GetShipReactor().GetHealthStatus().GetCurrentState());
        Assert.True(hud.Alerts[0].gameObject.activeSelf);
        Assert.Equal("Reactor subcritical", hud.AlertTexts[0].Text);
        // The "Red" colour bar marks this alert.
        Assert.True(hud.Alerts[0].transform.Find("Red").gameObject.activeSelf);
        Assert.False(hud.Alerts[1].gameObject.activeSelf);

        // The warning isn't on the bar as soon as the state changes.
        Assert.Null(hud.TopBar.GetCurrentlyShownRequest());
        // Up to 240 frames for the ship computer's delay before the bar shows the line.
        Assert.True(EngineLoop.RunUntil(() => hud.TopBar.GetCurrentlyShownRequest() != null, 240));
        Assert.Equal("Warning: reactor subcritical", hud.TopBarText.Text);
        // The ship-computer jabber cue is posted along with the spoken warning.
        Assert.Contains("SHIPCOMPUTER_JABBER", WingroveRoot.PostedEventNames);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 38, objective list: a registered objective gets its item in the main list; once it has
    // failed the fail banner shows and the win banner stays off.
    [Fact]
    public void ObjectiveListShowsEachObjectiveAndTheFailBanner()
    {
        // Assigned inside addHud while the scene loads, then read by the assertions.
        LayoutGrid main = null;
        SetActiveWrapper fail = null, win = null;
        // The item prefab with the children MissionObjectiveDisplay fills: description, fail and
        // done nodes, health bar and count text.
        GameObject item = EngineLoop.BuildPrefab("ObjectiveItem", root => root.AddComponent<MissionObjectiveDisplay>()
            .Set("m_objectiveDescription", Host.Add<Label>("Description", root.transform)).Set("m_failHierarchy", Host.Empty("Failed", root.transform))
            .Set("m_successHierarchy", Host.Empty("Done", root.transform)).Set("m_healthBar", Host.Add<ScalingProgressBar>("Health", root.transform))
            .Set("m_objectCountText", Host.Add<Label>("Count", root.transform)));
        LoadMission(h =>
        {
            main = Host.Add<LayoutGrid>("Objectives");
            fail = Host.Add<SetActiveWrapper>("FailBanner");
            win = Host.Add<SetActiveWrapper>("WinBanner");
            // The same prefab serves ordinary and champion objectives. Main objectives go to
            // m_layoutGridOverall, which the test reads.
            Host.Add<MissionObjectiveListDisplay>("ObjectiveList").Set("m_missionObjectivePrefab", item).Set("m_missionObjectivePrefabChampion", item)
                .Set("m_layoutGridOverall", main).Set("m_layoutGridOptional", Host.Add<LayoutGrid>("Optional"))
                .Set("m_optionalObjectiveDisplay", new GameObject("OptionalSection")).Set("m_mainObjectiveText", Host.Add<Label>("Title"))
                .Set("m_failHierarchy", fail).Set("m_winHierarchy", win);
        });
        EngineLoop.Frame();
        // The description comes from the catalogue's "objective_escort" text, which English
        // registered as "Escort the freighter".
        MissionObjectiveCustomScripted escort = new MissionObjectiveCustomScripted(LanguageCatalogue.Instance.GetNamedText("objective_escort").GetProcessed(), m_startArea);
        escort.SetObjectiveRegistered(true);
        // Two frames are enough for the list to create the escort's item.
        EngineLoop.Frames(2);
        // Single requires exactly one item in the main grid for the one registered objective.
        Assert.Equal("Escort the freighter", main.GetComponentsInChildren<MissionObjectiveDisplay>().Single().transform.Find("Description").GetComponent<Label>().Text);

        // The lose state follows the failure after the objective manager's delay.
        escort.SetObjectiveState(ObjectiveManager.MissionObjectiveState.Failed);
        // Up to 300 frames for ObjectiveManager to turn the failure into the lose state and for
        // the list to show the fail banner.
        Assert.True(EngineLoop.RunUntil(() => fail.gameObject.activeSelf, 300));
        Assert.True(ObjectiveManager.Instance.ShouldShowLoseUI());
        Assert.False(win.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
