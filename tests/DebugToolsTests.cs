/*
 * Tests in the shared "engine" collection that build small scenes inside EngineLoop.LoadObjects,
 * advance them frame by frame and check the results: the debug panel's static Instance and its
 * input pass-through, the game-data export's CSV tables, a hub cutscene rig's start and finish
 * steps, and a full-weapons auto test run. Each test relies on the constructor's reset of the
 * host, Rewired and the Wingrove event log. Dispose clears Rewired again afterwards. Two helpers
 * are shared: PressAndRelease spends one frame with a button held and one with it released, and
 * LogOf captures Console.Error output while an action runs. The usual order is to build objects,
 * step at least one frame so they start, then assert.
 */
using System.IO;
using System.Linq;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 40 (debug and tools): the debug panel's interaction filter, the game-data export, and the
/// hub cutscene's first and last steps (job 34).
[Collection("engine")]
public class DebugToolsTests : System.IDisposable
{
    /// <summary>
    /// Passed to PressAndRelease in the panel test, where the skip filter is set to listen for
    /// KeyboardSpace to match.
    /// </summary>
    private const int Space = 19; // the Rewired action RewiredEventGenerator reads as KeyboardSpace

    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts from a fresh BattleStation
    /// host, cleared Rewired input and an empty Wingrove log. As a result, PostedEventNames counts
    /// only the events posted by that test.
    /// </summary>
    public DebugToolsTests()
    {
        Host.Reset("BattleStation");
        ReInput.Reset();
        WingroveRoot.ClearLog();
    }

    /// <summary>
    /// Resets Rewired after the test so a button left set on player 0 does not carry into the next
    /// test in the collection.
    /// </summary>
    public void Dispose()
    {
        ReInput.Reset();
    }

    /// <summary>
    /// Each state gets its own frame, so the reader sees the button go down in one update and come
    /// up in the next. Setting it true and false in the same frame would leave nothing to see.
    /// </summary>
    private static void PressAndRelease(int action)
    {
        ReInput.players.GetPlayer(0).SetButton(action, true);
        EngineLoop.Frame();
        ReInput.players.GetPlayer(0).SetButton(action, false);
        EngineLoop.Frame();
    }

    // What the engine's log receives while the action runs.
    private static string LogOf(System.Action action)
    {
        // Swaps Console.Error for a StringWriter. The finally block restores the old writer even
        // if the action throws, so later output is not captured into this log.
        TextWriter error = System.Console.Error;
        StringWriter log = new StringWriter();
        System.Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetError(error);
        }
        // Returns only what was written while the action ran, or an empty string if nothing was
        // written.
        return log.ToString();
    }

    // A debug panel over a scene: the panel is found through its filter's Instance once open, and
    // the scene's own button below it still gets Space, as the panel passes every event through.
    // In the next scene the destroyed panel is not handed out: the new one is found.
    [Fact]
    public void OpenDebugPanelIsFoundAndPassesInputToTheSceneBelow()
    {
        // Both are assigned inside the LoadObjects callback, so they are declared here as null for
        // the asserts that follow.
        UIInteractionFilterHookToEvent skip = null;
        DebugPanel panel = null;
        EngineLoop.LoadObjects(() =>
        {
            // The stack and event generator are marked DontDestroyOnLoad so a scene load does not
            // remove them.
            GameObject systems = new GameObject("SystemPrefab");
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<RewiredEventGenerator>();
            Object.DontDestroyOnLoad(systems);
            // The skip filter listens for KeyboardSpace through its gamepad-button path. Every
            // OnAction it raises increments skips, which lets the test see whether Space reached
            // the scene below the panel.
            skip = Host.Add<UIInteractionFilterHookToEvent>("Skip").Set("m_autoAddRemoveMouse", true)
                .Set("m_useGamepadButton", true).Set("m_gamepadButton", UIInteractionStack.PressedButton.KeyboardSpace);
            panel = Host.Add<DebugPanel>("DebugPanel").Set("m_autoAddRemoveMouse", true)
                .Set("m_stackEntryType", UIInteractionStack.StackEntryType.CrossSceneLevel);
            // The panel starts inactive, so the Instance check after the first frame expects null
            // until the panel is switched on.
            panel.gameObject.SetActive(false);
        });
        int skips = 0;
        skip.OnAction += () => skips++;
        // One frame lets the loaded objects start before the first check.
        EngineLoop.Frame();
        Assert.Null(DebugPanel.Instance);

        panel.gameObject.SetActive(true);
        EngineLoop.Frame();
        Assert.Same(panel, DebugPanel.Instance);
        // Space is pressed with the panel open. A count of exactly 1 shows the event went through
        // the panel to the skip filter once, and the visible mouse follows from
        // m_autoAddRemoveMouse.
        PressAndRelease(Space);
        Assert.Equal(1, skips);
        Assert.True(UIInteractionStack.Instance.IsMouseVisible());

        // A second reset and load: Instance must now return the newly added panel, not the one
        // from the previous scene.
        Host.Reset("BattleStation");
        DebugPanel next = null;
        EngineLoop.LoadObjects(() => next = Host.Add<DebugPanel>("DebugPanel"));
        EngineLoop.Frame();
        Assert.Same(next, DebugPanel.Instance);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- the game-data export ----

    private static ProcessedLanguageData.PreProcessedString Text(string key, string text, FontGroup fonts)
    {
        // Each string gets a new empty glyph table and the shared font group. Only the key and the
        // text matter to the export's output.
        return new ProcessedLanguageData.PreProcessedString(key, text, ScriptableObject.CreateInstance<FontGlyphSubstitutionTable>(), 1, 0, fonts, 0);
    }

    /// <summary>
    /// Fills the four fields the export reads from a gear item: the title key, the mark that fills
    /// a {0} in the title, the credit price and the research requirement.
    /// </summary>
    private static CrewEquipmentCatalogueItem Gear(string title, int mark, int price, int research)
    {
        return ScriptableObject.CreateInstance<CrewEquipmentCatalogueItem>().Set("m_namedTextTitle", title).Set("m_markIndex", mark)
            .Set("m_price", price).Set("m_researchUnlockRequirement", research);
    }

    // Its Start loads English into the scene's catalogue and writes, to the log only, one table
    // each of the campaign's fixed missions (dynamic ones left out), champions, gear, presets (the
    // sum of their items' prices, the highest research) and ship upgrades, titles with their mark.
    [Fact]
    public void ExportWritesTheCampaignRewardsAndCostsAsCsvToTheLog()
    {
        // One font group with a single default font is shared by the language data and every
        // string.
        FontGroup fonts = ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new[] { new tk2dFontData() });
        // Two titles hold a {0} for the mark. The rifle's mark 2 gives "Pulse Rifle Mk 2" and the
        // shield's mark 3 gives "Shield Mk 3", while "Helmet" has no placeholder, so its mark 0
        // never shows.
        ProcessedLanguageData english = ScriptableObject.CreateInstance<ProcessedLanguageData>().Set("m_identifierName", "Language_Main")
            .Set("m_allLanguages", new[] { new ProcessedLanguageData.ProcessedLanguage("en").Set("m_allStrings", new[]
            {
                Text("m_first", "First Contact", fonts), Text("m_dynamic", "Patrol", fonts), Text("champ_queen", "Queen Mantis", fonts),
                Text("gear_rifle", "Pulse Rifle Mk {0}", fonts), Text("gear_helmet", "Helmet", fonts), Text("preset_marine", "Marine", fonts),
                Text("ship_shield", "Shield Mk {0}", fonts),
            }) })
            .Set("m_fontGroup", fonts);
        LanguageSelection languages = ScriptableObject.CreateInstance<LanguageSelection>()
            .Set("m_supportedLanguages", new[] { new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_forLanaguages = new SystemLanguage[0] } });
        // The first mission has no template. The second has an m_missionDataTemplate, and the
        // expected output lists only "First Contact,300,40", so the templated mission is left out
        // of the table.
        CampaignMissionData fixedMission = ScriptableObject.CreateInstance<CampaignMissionData>().Set("m_missionTitle", "m_first")
            .Set("m_missionRewardFunds", 300).Set("m_missionRewardResearch", 40);
        CampaignMissionData dynamicMission = ScriptableObject.CreateInstance<CampaignMissionData>().Set("m_missionTitle", "m_dynamic")
            .Set("m_missionDataTemplate", ScriptableObject.CreateInstance<MissionDataTemplate>());
        PhasmidChampionData champion = ScriptableObject.CreateInstance<PhasmidChampionData>().Set("m_championName", "champ_queen")
            .Set("m_rewardCredits", 500).Set("m_rewardResearch", 60);
        CrewEquipmentCatalogueItem rifle = Gear("gear_rifle", 2, 100, 10), helmet = Gear("gear_helmet", 0, 250, 30);
        // The Marine preset's row is derived from its items: credits 100 + 250 = 350 and research
        // max(10, 30) = 30, giving "Marine,350,30".
        CrewEquipmentCataloguePreset marine = ScriptableObject.CreateInstance<CrewEquipmentCataloguePreset>().Set("m_namedTextTitle", "preset_marine")
            .Set("m_presetItems", new[] { new CrewEquipmentCataloguePreset.PresetItemVariantPair { m_item = rifle }, new CrewEquipmentCataloguePreset.PresetItemVariantPair { m_item = helmet } });
        ShipUpgradeEquippableCatalogueItem shield = ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Set("m_namedTextTitle", "ship_shield")
            .Set("m_markNumber", 3).Set("m_price", 900).Set("m_researchUnlockThreshold", 50);
        // Everything the export reads comes through this one details object: the campaign's
        // missions and champions, the gear items, the presets and the ship upgrades.
        CampaignUnlockVisualizerDetails details = ScriptableObject.CreateInstance<CampaignUnlockVisualizerDetails>();
        details.m_campaignData = ScriptableObject.CreateInstance<CampaignData>().Set("m_allMissions", new[] { fixedMission, dynamicMission })
            .Set("m_allChampions", new[] { champion });
        details.m_crewGearUpgradeItems = new[] { rifle, helmet };
        details.m_crewGearPresets = new[] { marine };
        details.m_shipUpgradeItems = new[] { shield };

        // The export is only added here. Its Start runs on the next frame, which is the frame
        // LogOf captures.
        EngineLoop.LoadObjects(() =>
        {
            LanguageCatalogue catalogue = Host.Add<LanguageCatalogue>("Language");
            Host.Add<GameDataExport>("Export").Set("m_catalogue", catalogue).Set("m_processedLangData", english)
                .Set("m_languageSelections", languages).Set("m_campaignUnlockDetails", details);
        });
        // Carriage returns are stripped so the "\n"-joined expected block matches whatever line
        // endings the log used.
        string log = LogOf(() => EngineLoop.Frame()).Replace("\r", "");

        // Contains is used rather than Equal because the captured log may hold other output. The
        // "[Unity Log]" prefix appears only before the first heading, so the tables are checked as
        // one log message with a blank line after each table.
        Assert.Contains(string.Join("\n",
            "[Unity Log] Campaign Missions (Excluding Dynamic Missions)",
            "Mission Name,Reward Credits,Reward Research",
            "First Contact,300,40",
            "",
            "Champions",
            "Name,Reward Credits,Reward Research",
            "Queen Mantis,500,60",
            "",
            "Crew Gear",
            "Name,Credits Cost,Research Required",
            "Pulse Rifle Mk 2,100,10",
            "Helmet,250,30",
            "",
            "Crew Gear Presets",
            "Name,Credits Cost,Research Required",
            "Marine,350,30",
            "",
            "Ship Upgrades",
            "Name,Credits Cost,Research Required",
            "Shield Mk 3,900,50",
            ""), log);
        // Start also loads the "en" language, which is the only token in the supported list.
        Assert.Equal("en", LanguageCatalogue.Instance.GetCurrentlyLoadedLanguageToken());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- the hub cutscene (job 34) ----

    private class Hub
    {
        /// <summary>
        /// Handles kept from the hub's setup, so the cutscene test can check what the rig switched
        /// on and off.
        /// </summary>
        public UIScreen AreaScreen, CutsceneScreen, CreditsScreen;
        public GameObject AmbientFighters, Letterbox;
    }

    // The hub as far as a cutscene reaches it: its screens, the navigation (no areas unlocked) and
    // the game flow with the ambient fighters, the letterbox and the credits screen.
    private static Hub LoadHub()
    {
        Hub hub = new Hub();
        EngineLoop.LoadObjects(() =>
        {
            // WingroveRoot records the posted event names the music asserts count, and
            // UIInteractionStack is kept across loads by DontDestroyOnLoad.
            GameObject systems = new GameObject("SystemPrefab");
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<UIInteractionStack>();
            Object.DontDestroyOnLoad(systems);

            GameObject screens = new GameObject("Screens");
            screens.AddComponent<UIScreenManager>();
            hub.AreaScreen = Host.Add<UIScreen>("RecruitmentScreen", screens.transform);
            // The cutscene and credits screens start inactive. The test expects the credits screen
            // to become active only through the finish step.
            hub.CutsceneScreen = Host.Add<UIScreen>("CutsceneScreen (Disable)", screens.transform);
            hub.CreditsScreen = Host.Add<UIScreen>("CreditsScreen", screens.transform);
            hub.CutsceneScreen.gameObject.SetActive(false);
            hub.CreditsScreen.gameObject.SetActive(false);

            GameObject nav = new GameObject("Navigation");
            // Navigation is built with no selectable areas and an empty layout grid, so no area
            // can be chosen while the cutscene runs.
            BattleStationNavigation navigation = nav.AddComponent<BattleStationNavigation>()
                .Set("m_selectableAreas", new BattleStationArea[0]).Set("m_layoutGrid", Host.Add<LayoutGrid>("NavBar"))
                .Set("m_hookToEvent", nav.AddComponent<UIInteractionFilterHookToEvent>());
            hub.AmbientFighters = new GameObject("AmbientFighters");
            hub.Letterbox = new GameObject("Letterbox");
            // The letterbox starts hidden, so seeing it active after the rig spawns shows the
            // start step ran.
            hub.Letterbox.SetActive(false);
            // The game flow receives the navigation, fighters, letterbox and credits screen that
            // the cutscene steps act on through it.
            Host.Add<BattleStationGameFlow>("GameFlow").Set("m_navigation", navigation).Set("m_ambientFighters", hub.AmbientFighters)
                .Set("m_letterbox", hub.Letterbox).Set("m_creditsScreen", hub.CreditsScreen);
        });
        return hub;
    }

    // The final mission's cutscene rig, as the debrief spawns it: the start step clears the screens,
    // hides the ambient fighters, shows the letterbox and stops the hub music; after a wait the
    // finish step brings the fighters back, shows the credits and removes the rig.
    [Fact]
    public void CutsceneRigClearsTheHubForItsStepsThenRollsTheCreditsAndRemovesItself()
    {
        Hub hub = LoadHub();
        // The rig runs three steps in order: start, a 1 s wait, then finish with credits. The
        // finish step's root is set to the rig itself, so finishing removes the spawned instance,
        // and the runner's style is Manual.
        GameObject rigPrefab = EngineLoop.BuildPrefab("CutsceneRig", rig =>
        {
            CutsceneInstructionBase[] steps =
            {
                rig.AddComponent<CutsceneInstructionStart>(),
                rig.AddComponent<CutsceneInstructionWait>().Set("m_time", 1f),
                rig.AddComponent<CutsceneInstructionFinish>().Set("m_goToCredits", true).Set("m_cutsceneRoot", rig),
            };
            rig.AddComponent<CutscenePlaylist>().Set("m_allInstructions", steps)
                .Set("m_instructionRunner", rig.AddComponent<InstructionRunner>().Set("m_runStyle", InstructionRunner.RunStyle.Manual));
        });
        // The first frame starts the hub and its music. The count of 1 here is the baseline
        // compared again at the end.
        EngineLoop.Frame();
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "BATTLESTATION_MUSIC_START"));

        // Instantiating the prefab begins the playlist. After one frame the start step has cleared
        // both screens, hidden the fighters, shown the letterbox and posted the music stop.
        GameObject cutscene = Object.Instantiate(rigPrefab);
        EngineLoop.Frame();
        Assert.False(hub.AreaScreen.gameObject.activeSelf);
        Assert.False(hub.CutsceneScreen.gameObject.activeSelf);
        Assert.False(hub.AmbientFighters.activeSelf);
        Assert.True(hub.Letterbox.activeSelf);
        Assert.Contains("BATTLESTATION_MUSIC_STOP", WingroveRoot.PostedEventNames);

        // RunUntil gives up and returns false if the credits screen has not appeared within 120
        // frames of the 1 s wait.
        Assert.True(EngineLoop.RunUntil(() => hub.CreditsScreen.gameObject.activeSelf, 120));
        Assert.True(hub.AmbientFighters.activeSelf);
        Assert.False(hub.AreaScreen.gameObject.activeSelf);
        // An extra frame lets the removal take effect. Unity's overloaded == reports a destroyed
        // object as null, which is why the check compares with == instead of using Assert.Null.
        EngineLoop.Frame();
        Assert.True(cutscene == null);
        // Going to the credits does not restart the hub music.
        Assert.Equal(1, WingroveRoot.PostedEventNames.Count(e => e == "BATTLESTATION_MUSIC_START"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- the full-weapons test run ----

    private static RadiationSource Radiation(string name, Transform parent)
    {
        // A radiation source with its collider and particle system attached, and damage switched
        // off.
        RadiationSource source = Host.Add<RadiationSource>(name, parent);
        return source.Set("m_sphereCollider", source.gameObject.AddComponent<SphereCollider>())
            .Set("m_particleSystem", source.gameObject.AddComponent<ParticleSystem>()).Set("m_damageEnabled", false);
    }

    private static AreaData Area(string name)
    {
        // Builds an area with no paths and a prefab whose AreaInformation points back at the same
        // AreaData. The prefab has an empty waypoint list and a cubemap skybox material.
        AreaData area = ScriptableObject.CreateInstance<AreaData>().Named(name).Set("m_paths", new AreaData[0]);
        return area.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_" + name, go => go.AddComponent<AreaInformation>()
            .Set("m_area", area).Set("m_waypoints", new System.Collections.Generic.List<HyperspaceWaypoint>()).Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap")))));
    }

    // An enemy as far as targeting needs it: it registers as an enemy target while enabled and can be tagged.
    private static void Enemy(Transform area, GameObject markerPrefab)
    {
        // Parented under the area's toggle hierarchy, so the enemy is switched on and off with its
        // area. It needs a tag before targeting treats it as tagged, and its hull starts at 10
        // health.
        GameObject go = new GameObject("Enemy");
        go.transform.SetParent(area, false);
        TaggableItem taggable = go.AddComponent<TaggableItem>().Set("m_taggableUIItemPrefab", markerPrefab);
        TargetIdentifier target = go.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam).Set("m_requiresTag", true).Set("m_taggableItem", taggable);
        go.AddComponent<NonPlayerShip>().Set("m_targetIdentifier", target).Set("m_balanaceInfluencer", go.AddComponent<BalanceReactionInfluencer>())
            .Set("m_shipHull", go.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 10f).Set("m_audioVoice", go.AddComponent<WingroveAudioVoice>()));
    }

    // A mission scene with a live reactor of 4 units over the four shield sections (front, rear,
    // side, umbrella: one unit each to start), one shield, an enemy in the one area, and the ship
    // already flying (the take-off needs a landing site and a seated pilot). The run jumps to the
    // area it is in, overdrives the shield, moves power, tags the enemy and logs once none remain.
    [Fact]
    public void FullWeaponsRunOverdrivesMovesPowerToTheRearTagsTheEnemyAndLogsWhenNoneRemain()
    {
        // This test needs the mission host, not the BattleStation host the constructor set up.
        Host.Reset("Mission");
        AreaData start = Area("Area_Start");
        // The marker prefab has no toggleable hierarchies. Each TaggableItem uses it for its tag
        // marker.
        GameObject marker = EngineLoop.BuildPrefab("TagMarker", go => go.AddComponent<TaggableUIMarker>().Set("m_toggleableHierarchies", new GameObject[0]));
        GameObject missionPrefab = EngineLoop.BuildPrefab("Mission_Test", go =>
        {
            // The area hierarchy starts inactive inside the mission prefab. The MissionPrefabArea
            // entry ties it to the start AreaData, so it can be shown for that area.
            GameObject startArea = new GameObject("Area_Start");
            startArea.transform.SetParent(go.transform, false);
            startArea.SetActive(false);
            Enemy(startArea.transform, marker);
            go.AddComponent<MissionPrefab>().Set("m_allAreas", new System.Collections.Generic.List<MissionPrefab.MissionPrefabArea>
            {
                new MissionPrefab.MissionPrefabArea { m_areaToggleHierarchy = startArea, m_forArea = start },
            });
        });
        // A one-area mission: the start area is also the only valid area, and the run later jumps
        // to that same area.
        MissionData mission = ScriptableObject.CreateInstance<MissionData>().Set("m_startArea", start).Set("m_missionObjectsPrefab", missionPrefab)
            .Set("m_validAreas", new System.Collections.Generic.List<MissionData.MissionArea> { new MissionData.MissionArea { m_area = start } });

        // Assigned inside the LoadObjects callback and read by the asserts afterwards.
        ShipSystems ship = null;
        ReactorDrivenSystem[] sections = null;
        ShipShieldDamageable shield = null;
        AutoTestFullWeapons run = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject systems = new GameObject("SystemPrefab");
            WingroveRoot root = systems.AddComponent<WingroveRoot>();
            // Builds a MainMixer / MusicMixer / Soundtrack chain under WingroveRoot, giving the
            // music system a group to find.
            Transform mixer = new GameObject("MainMixer").transform;
            mixer.SetParent(root.transform, false);
            Transform music = new GameObject("MusicMixer").transform;
            music.SetParent(mixer, false);
            Host.Add<WingroveGroupInformation>("Soundtrack", music);
            systems.AddComponent<PoolManager>();
            systems.AddComponent<LanguageCatalogue>();
            systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
            systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            systems.AddComponent<CurrentGameState>();
            systems.AddComponent<MusicSelectionRulesCatalogue>();
            systems.AddComponent<ShipUpgradeEquippableCatalogue>();
            Object.DontDestroyOnLoad(systems);
            // The reactor upgrade provides 4 power units. It is saved into the campaign's
            // "Reactor" slot, which both slot references on the ship point to.
            ShipUpgradeEquippableCatalogueItem reactorUpgrade = ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Named("Reactor_Mk1")
                .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Reactor).Set("m_reactorPowerUnits", 4).Set("m_health", 300);
            reactorUpgrade.AddToCatalogue();
            SaveTypeAccess.Instance.GetCampaignData().New();
            SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetUpgrade("Reactor", reactorUpgrade);

            Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
            Host.Add<ObjectiveManager>("Objectives");
            Host.Add<BalanceReactionState>("Balance");
            TargetManager targets = Host.Add<TargetManager>("Targets");
            // Each named trigger field on TargetManager gets its own trigger asset, named after
            // the field.
            foreach (string trigger in new[] { "m_fightersPresentLow", "m_fightersPresentMid", "m_fightersPresentHigh", "m_fightersPresentWeird" })
            {
                targets.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }

            ship = Host.Add<ShipSystems>("Ship").Set("m_walkColliders", new WalkCollider[0]).Set("m_allRacks", new EquipmentRack[0]);
            Transform t = ship.transform;
            // Four sections, each taking up to 4 units, share the reactor's 4 units. The front
            // section also serves as engine power.
            sections = new[] { "ShieldFront", "ShieldRear", "ShieldSide", "ShieldUmbrella" }
                .Select(n => Host.Add<ReactorDrivenSystem>(n, t).Set("m_maxPowerUnits", 4).Set("m_systemNameLangKey", n)).ToArray();
            ShipSystemHealthReactor reactorHealth = Host.Add<ShipSystemHealthReactor>("ReactorHealth", t)
                .Set("m_damageable", Host.Add<DamageableStandard>("ReactorCore", t)).Set("m_upgradeReference", Host.Add<ShipUpgradeSystemReference>("Slot_Reactor", t).Set("m_slotReference", "Reactor"))
                .Set("m_audioVoice", Host.Add<WingroveAudioVoice>("Voice", t)).Set("m_damageFlash", Host.Add<DamageFlash>("ReactorFlash", t).Set("m_flashManager", Host.Add<FlashManager>("ReactorFlashes", t).Set("m_renderers", new Renderer[0])))
                .Set("m_balanceInfluencer", Host.Add<BalanceReactionInfluencer>("ReactorBalance", t)).Set("m_iconColours", new SystemHealthEmissiveIcon[0])
                .Set("m_reactorExplode", Host.Add<PlayerShipReactorExplode>("ReactorExplode", t))
                .Set("m_subcriticalTrigger", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("ReactorSubcritical"))
                .Set("m_criticalTrigger", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("ReactorCritical"));
            ShipReactor reactor = Host.Add<ShipReactor>("Reactor", t).Set("m_shipReactorHealth", reactorHealth)
                .Set("m_reactorRadiationSource", Radiation("ReactorRadiation", t)).Set("m_systemReference", Host.Add<ShipUpgradeSystemReference>("Slot_Reactor2", t).Set("m_slotReference", "Reactor"))
                .Set("m_allSystems", sections).Set("m_systemHealthOptional", new ShipSystemHealth[0])
                .Set("m_emp", Host.Add<EMPController>("EMP", t)).Set("m_enginePower", sections[0]);

            // Systems the run only reads or flags, left at rest.
            GameObject atRest = new GameObject("SystemsAtRest");
            atRest.SetActive(false);
            atRest.transform.SetParent(t, false);
            shield = atRest.AddComponent<ShipShieldDamageable>();
            ship.Set("m_shipNavigation", Host.Add<ShipNavigationSystem>("Navigation", t).Set("m_shipSystems", ship))
                .Set("m_playerShipMotion", atRest.AddComponent<PlayerShipMotionControl>()).Set("m_reactor", reactor)
                .Set("m_stations", atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0])
                    .Set("m_engineerStation", Host.Add<EngineerStation>("Engineer", atRest.transform).Set("m_stationType", ShipStations.StationType.Engineering).Set("m_skillEffects", new SkillEffectEnabler[0]))
                    .Set("m_defenceStation", Host.Add<DefenseStation>("Defence", atRest.transform).Set("m_stationType", ShipStations.StationType.Security).Set("m_skillEffects", new SkillEffectEnabler[0])))
                .Set("m_allShields", new[] { shield });

            PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", ship)
                .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
            CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
                .Set("m_shortcutButtons", new UIInteractionFilterButtonPressForUISelectable[0]);
            Host.Add<ContextControl>("ContextControl")
                .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew)
                .Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
                .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
                .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
                .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
                .Set("m_uiHideHierarchy", new GameObject("HideableUI")).Set("m_tagMarkerHierarchy", new GameObject("TagMarkers").transform);
            Host.Add<TopBarInfoQueue>("TopBar");
            MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
            foreach (string trigger in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_areaIsHuman", "m_onReturnJourneyGood", "m_goingBadly" })
            {
                rules.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
            }
            // Makes this mission the current one before MissionManager is added, so the manager
            // can start from it.
            CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
            Host.Add<MissionManager>("MissionManager");
            // The run stays inactive until the ship has been put into normal flight.
            run = Host.Add<AutoTestFullWeapons>("AutoTest").Set("m_jumpTo", start);
            run.gameObject.SetActive(false);
        });
        // Registers the main-campaign game mode with a single difficulty setting whose enemy
        // health multiplier is 1.
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign").Set("m_difficultySettings", ScriptableObject.CreateInstance<GameDifficultySettings>()
            .Set("m_difficultySettings", new[] { new GameDifficultySettings.DifficultySetting { m_enemyHealthMultiplier = 1f } })).AddToCatalogue();
        EngineLoop.Frame();
        // After the first frame the reactor's 4 units are split one to each section.
        Assert.Equal(new[] { 1, 1, 1, 1 }, sections.Select(s => s.GetCurrentAllocatedUnits()).ToArray());

        // Sets normal flight directly instead of taking off, which would need a landing site and a
        // seated pilot.
        ship.GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        run.gameObject.SetActive(true);
        EngineLoop.Frame();
        // The overdrive is already on after the run's first active frame, while there is exactly
        // one enemy target registered.
        Assert.True(shield.IsOverdriveActive());
        TargetIdentifier enemy = TargetManager.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Single();

        // Five seconds after the jump: one unit each from front, side and umbrella to the rear, and the enemy tagged.
        EngineLoop.Frames(200);
        // After 200 frames nothing has changed yet: the enemy is untagged and the split is still
        // 1/1/1/1.
        Assert.False(enemy.IsTagged());
        Assert.Equal(new[] { 1, 1, 1, 1 }, sections.Select(s => s.GetCurrentAllocatedUnits()).ToArray());
        // Within 400 more frames the enemy is tagged and all units sit in the rear: 1 + 3 moved =
        // 4, leaving 0/4/0/0.
        Assert.True(EngineLoop.RunUntil(() => enemy.IsTagged(), 400));
        Assert.Equal(new[] { 0, 4, 0, 0 }, sections.Select(s => s.GetCurrentAllocatedUnits()).ToArray());

        // It logs its time once no enemy remains, not before.
        Assert.DoesNotContain("COMPLETED", LogOf(() => EngineLoop.Frames(10)));
        // The enemy leaves (a pooled fighter is put away inactive).
        enemy.gameObject.SetActive(false);
        // Two frames after the enemy is switched off, the enemy list is empty and the run's
        // COMPLETED line appears. Ten frames with the enemy still present showed none.
        string log = LogOf(() => EngineLoop.Frames(2));
        Assert.Empty(TargetManager.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam));
        Assert.Contains("[Unity Log] COMPLETED: ", log);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
