/*
 * Tests that run the game's menu systems on a headless engine host. They check two flows: crew
 * imported from an earlier game's save files reaching recruitment and the campaign save, and the
 * end-game screen handing over to the credits and then to the main menu. The constructor gives
 * each test a fresh engine and a temporary save root. LoadSystems then adds the components and
 * catalogue entries that the menus reach through their Instance properties, so it runs before
 * anything calls SaveTypeAccess.Instance or the importer. Scene objects are built inside
 * EngineLoop.LoadObjects callbacks, and every test ends by asserting that EngineLoop.Exceptions is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalreFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;

/// <summary>
/// xUnit runs tests that share a collection one at a time, so these tests never overlap on the
/// static engine state, scene or persistentDataPath that they reset.
/// </summary>
[Collection("engine")]
public class ImportAndScreensTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own role assets; their
    /// identifiers end each crewman's hash name, as in "AdaHartCrewRole_Captain".
    /// </summary>
    private readonly CrewRoleTypeData m_captain = Role("CrewRole_Captain");
    private readonly CrewRoleTypeData m_combat = Role("CrewRole_Combat");

    // Every test starts a fresh engine and a fresh save folder; the earlier game's saves sit beside it.
    public ImportAndScreensTests()
    {
        // The host starts in the scene named MainMenu, the name that the credits test later waits
        // to see active.
        Host.Reset("MainMenu");
        // Clearing the audio log leaves PostedEventNames holding only this test's events, which
        // the credits test compares in exact order.
        WingroveRoot.ClearLog();
        // A GUID in "N" format (32 hex digits, no dashes) makes the root unique per test, so no
        // test sees another's save files.
        string root = Path.Combine(Path.GetTempPath(), "scr6-" + Guid.NewGuid().ToString("N"));
        // The save folder is a child of that root, so Path.GetDirectoryName(persistentDataPath)
        // gives back the root that the earlier game's folder is written into.
        Application.persistentDataPath = Path.Combine(root, "Space Crew");
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    // ---- scene helpers -------------------------------------------------------------------------

    private static CrewRoleTypeData Role(string name)
    {
        // Each Set call writes a serialized field by name and returns the object so the calls
        // chain; the skill lists are empty arrays, giving the role no skill entries.
        CrewRoleTypeData role = ScriptableObject.CreateInstance<CrewRoleTypeData>()
            .Set("m_roleIdentifier", name).Set("m_skillAbilities", new CrewSkillAbilityBool[0]).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
        role.name = name;
        return role;
    }

    /// <summary>
    /// The default weighting of 1 puts an item in the random pick; the import flag and index mark
    /// the items that an imported crewman's saved index maps onto.
    /// </summary>
    private static T Appearance<T>(string name, float weighting = 1f, bool import = false, int importIndex = 0) where T : CharacterAppearanceCatalogueItem
    {
        T item = ScriptableObject.CreateInstance<T>().Set("m_randomWeighting", weighting)
            .Set("m_isBomberCrewImport", import).Set("m_bomberCrewImportIndex", importIndex).Set("m_bomberCrewImportArray", new List<int>());
        item.name = name;
        return item;
    }

    // The systems the menus run on, as the system prefab holds them, and the campaign's game mode.
    private GameObject LoadSystems(params CrewRoleTypeData[] requiredRoles)
    {
        GameObject systems = null;
        // Everything the menus look up as a single instance is added to one object, as the system
        // prefab holds them.
        EngineLoop.LoadObjects(() =>
        {
            systems = new GameObject("SystemPrefab");
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<PoolManager>();
            systems.AddComponent<TexturePool>();
            systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systems.AddComponent<LanguageCatalogue>();
            LoadingIndicator indicator = systems.AddComponent<LoadingIndicator>();
            // The scene loader is handed the indicator on the same object.
            systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", indicator);
            // The save access wraps two containers on the same object, one for system data and one
            // for the main campaign that the tests create with New().
            systems.AddComponent<SaveTypeAccess>()
                .Set("m_systemData", systems.AddComponent<SystemDataContainer>())
                .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            systems.AddComponent<CurrentGameState>();
            // Two experience thresholds, 100 and 200, are the only level steps the catalogue
            // knows.
            systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
            systems.AddComponent<CharacterAppearanceCatalogue>();
            systems.AddComponent<CrewEquipmentCatalogue>();
            systems.AddComponent<ShipUpgradeEquippableCatalogue>();
            systems.AddComponent<BomberCrewSaveImporterCrewSelect>();
            systems.AddComponent<UIScreenManager>();
        });
        // The roles passed in become the campaign's required roles: the import tests pass captain
        // and combat, and the credits test passes none.
        GameMode mode = ScriptableObject.CreateInstance<GameMode>()
            .Set("m_roleRequirements", requiredRoles).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_campaignData", ScriptableObject.CreateInstance<CampaignData>().Set("m_allMissions", new CampaignMissionData[0]))
            .Set("m_shipUpgradeSpecification", BootScene.CataloguedPlainShip());
        mode.name = "GameMode_MainCampaign";
        // What the catalogue loader does with each asset.
        foreach (CatalogueScriptableObject item in new CatalogueScriptableObject[] { mode, m_captain, m_combat })
        {
            // Registering each asset by hand makes it findable by the code under test.
            item.AddToCatalogue();
        }
        return systems;
    }

    // ---- 5. Crew import ------------------------------------------------------------------------

    // Appearance items: one model, ordinary looks the random pick uses, and looks flagged for the
    // import (weighting 0, so only an imported crewman can get them).
    private static void AddAppearanceItems()
    {
        // In the import test Ada's skin tone 2 and hair style 1 match the import indexes of
        // Skin_BomberCrew2 and Hair_BomberCrew1, and both items have weighting 0, so only the
        // import can hand them out.
        CharacterAppearanceCatalogueItem[] items =
        {
            Appearance<CharacterAppearanceCatalogueItemModelType>("Model_A").Set("m_jabberVoices", new[] { "voice" }),
            Appearance<CharacterAppearanceCatalogueItemSkin>("Skin_Plain").Set("m_potentialHairColours", new int[0]),
            Appearance<CharacterAppearanceCatalogueItemSkin>("Skin_BomberCrew2", 0f, true, 2).Set("m_potentialHairColours", new int[0]),
            Appearance<CharacterAppearanceCatalogueItemHairMesh>("Hair_Plain"),
            Appearance<CharacterAppearanceCatalogueItemHairMesh>("Hair_BomberCrew1", 0f, true, 1),
            Appearance<CharacterAppearanceCatalogueItemHairMesh>("Beard_None").Set("m_isFacialHair", true),
            Appearance<CharacterAppearanceCatalogueItemEyeVariant>("Eyes").Set("m_colourVariants", new CharacterAppearanceCatalogueItemEyeVariant.VariantColour[0]),
            Appearance<CharacterAppearanceCatalogueItemMouthVariant>("Mouth"),
            Appearance<CharacterAppearanceCatalogueItemHairColour>("HairColour_Plain").Set("m_possibleOtherFacialHairColours", new int[0]),
        };
        foreach (CharacterAppearanceCatalogueItem item in items)
        {
            item.AddToCatalogue();
        }
    }

    // A crewman as the importer reads him: BomberCrewCrewmemberData's JSON names.
    private static string Crewman(string first, string surname, int skill, int skinTone = 0, int hairStyle = 0)
    {
        // Names go into the JSON unescaped, so callers pass plain names with no quotes or
        // backslashes; every crewman carries 900 xp in his primary skill.
        return "{\"m_firstName\":\"" + first + "\",\"m_surname\":\"" + surname + "\",\"m_primarySkill\":{\"m_skillType\":" + skill + ",\"m_xp\":900},"
            + "\"m_skinToneIndex\":" + skinTone + ",\"m_hairStyleIndex\":" + hairStyle + ",\"m_hairColourIndex\":0,\"m_facialHairIndex\":0}";
    }

    // The earlier game's save file, in its own folder beside this game's (BomberCrewSaveData's JSON names).
    private static void WriteBomberCrewSave(string file, string timePlayed, string[] active, string[] past)
    {
        // The folder goes beside "Space Crew" under the per-test root, which is where the importer
        // looks for the earlier game's saves.
        string folder = Path.Combine(Path.GetDirectoryName(Application.persistentDataPath), "Bomber Crew");
        Directory.CreateDirectory(folder);
        // The time played is a TimeSpan string: "05:00:00" is five hours, and "1.02:00:00" is one
        // day and two hours, that is 26 hours.
        File.WriteAllText(Path.Combine(folder, file), "{\"m_versionNumberSaveGame\":0,\"m_saveTimeSpan\":\"" + timePlayed + "\",\"m_crewCompletedMissions\":[],"
            + "\"m_activeCrewmen\":[" + string.Join(",", active) + "],\"m_pastCrewmen\":[" + string.Join(",", past) + "]}");
    }

    // Who the crew are: the campaign's key for a crewman, names then role.
    private static string[] Names(IEnumerable<CrewMemberData> crew)
    {
        // The assertions show the hash name as first name, surname and role identifier run
        // together.
        return crew.Select(c => c.GetHashName()).ToArray();
    }

    [Fact]
    public void ActiveCrewFromTheEarlierGamesSaveAreOfferedAndRecruitedOnce()
    {
        // Two active crewmen and one past crewman go into slot 0; only the active ones are
        // expected to be offered.
        WriteBomberCrewSave("BC_SaveSlotV2_0.dat", "05:00:00",
            new[] { Crewman("Ada", "Hart", (int)BomberCrewCrewmemberData.SpecialisationSkill.Piloting, skinTone: 2, hairStyle: 1),
                    Crewman("Bob", "Reed", (int)BomberCrewCrewmemberData.SpecialisationSkill.Gunning) },
            new[] { Crewman("Cy", "Lost", (int)BomberCrewCrewmemberData.SpecialisationSkill.Engineer) });
        GameObject systems = LoadSystems(m_captain, m_combat);
        AddAppearanceItems();
        // The language catalogue holds no entries; it only needs to exist for English to be
        // selected.
        BootScene.Texts("Language_Main", new (string, string)[0]).AddToCatalogue();
        BootScene.UseEnglish();
        // A new campaign save gives recruits somewhere to go and starts with no crew, so the later
        // crew check sees only what was recruited.
        SaveTypeAccess.Instance.GetCampaignData().New();

        // A first launch, with no system save: the menu scene's holding screen, which hands over to
        // the main menu screen, and the recruitment panel, as the recruiting room holds it.
        UIScreen holding = null, menu = null;
        UISelectable recruitButton = null;
        RecruitmentCrewInfoPanel panel = null;
        EngineLoop.LoadObjects(() =>
        {
            Host.AddPhotoBooths(systems.transform);
            systems.AddComponent<CrewNamesCatalogue>();
            systems.AddComponent<CrewMemberBackstoryCatalogue>();
            holding = Host.Add<UIScreen>("HoldingScreen", systems.transform);
            menu = Host.Add<UIScreen>("MainMenuScreen", systems.transform);
            // The menu screen starts hidden, so its becoming active shows that the holding screen
            // handed over.
            menu.gameObject.SetActive(false);
            MainMenuSetUpEnvironment setUp = Host.Add<MainMenuSetUpEnvironment>("MenuSetUp").Set("m_objectsToEnableOnReady", new GameObject[0])
                .Set("m_objectsToEnableGameComplete", new GameObject[0]).Set("m_objectsToEnableGameNotComplete", new GameObject[0])
                .Set("m_objectsToEnableDemo", new GameObject[0]).Set("m_hologramRenderers", new Renderer[0]).Set("m_crewHolograms", new MainMenuCrewHolograms[0]);
            // The holding screen's behaviour is told which screen to hand over to and which menu
            // set-up to use.
            holding.gameObject.AddComponent<NoUserHoldingScreen>().Set("m_screenToTransferTo", menu).Set("m_mainMenuSetUp", setUp);
            recruitButton = Host.Add<UISelectable>("RecruitButton");
            panel = Host.Add<RecruitmentCrewInfoPanel>("RecruitPanel").Set("m_recruitButton", recruitButton)
                .Set("m_roleSlots", new RecruitmentCrewRoleSlotInfo[0]).Set("m_crewCompleteStatus", new GameObject("Complete"))
                .Set("m_crewIncompleteStatus", new GameObject("Incomplete")).Set("m_recruitSelected", new GameObject("Selected"))
                .Set("m_roleDescriptionArea", Host.Add<TestText>("RoleDescription"));
        });

        // The names and backstories the menu's statue crew are made with.
        CrewScene.RegisterCrewNames();

        // Once the file system is ready, the holding screen starts a new system save, reads the
        // import files and goes on to the menu.
        Assert.True(EngineLoop.RunUntil(() => menu.gameObject.activeSelf, 10));
        Assert.False(holding.gameObject.activeSelf);
        // Cy, a past crewman, is absent: only active crewmen are offered, and the piloting and
        // gunning skills come out as the captain and combat roles.
        List<CrewMemberData> offered = BomberCrewSaveImporterCrewSelect.Instance.GetImportCrew();
        Assert.Equal(new[] { "AdaHartCrewRole_Captain", "BobReedCrewRole_Combat" }, Names(offered));
        // Ada's saved indexes resolve to the zero-weighted import looks rather than a random pick.
        CharacterAppearanceSetUp ada = offered[0].GetAppearance();
        Assert.Equal("Skin_BomberCrew2", ada.GetSkinColour().name);
        Assert.Equal("Hair_BomberCrew1", ada.GetHairMesh().name);

        // The recruiting room selects Ada on the import tab; the recruit button is pressed twice.
        panel.SetSelected(offered[0], RecruitmentCrewInfoPanel.Mode.Import);
        recruitButton.PressUp();
        // The second press must not recruit her again; the assertions below expect one Ada in the
        // save and Bob still on offer.
        recruitButton.PressUp();

        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        Assert.Equal(new[] { "AdaHartCrewRole_Captain" }, Names(save.GetAllCrew()));
        Assert.Equal(new[] { "BobReedCrewRole_Combat" }, Names(BomberCrewSaveImporterCrewSelect.Instance.GetImportCrew()));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ImportSkipsDamagedAndAbsentFilesPutsTheLongestPlayedFirstAndReadsAgainWithoutRepeats()
    {
        // Slot 1 plays one hour, slot 2 holds cut-off JSON, slot 3 has no file and slot 4 plays 26
        // hours.
        WriteBomberCrewSave("BC_SaveSlotV2_1.dat", "01:00:00", new[] { Crewman("Short", "Game", 4) }, new string[0]);
        string folder = Path.Combine(Path.GetDirectoryName(Application.persistentDataPath), "Bomber Crew");
        // A file that stops partway through must be skipped without adding an exception to the
        // engine's list.
        File.WriteAllText(Path.Combine(folder, "BC_SaveSlotV2_2.dat"), "{\"m_activeCrewmen\":[{\"m_firstName\":");
        WriteBomberCrewSave("BC_SaveSlotV2_4.dat", "1.02:00:00", new[] { Crewman("Long", "Game", 0) }, new string[0]);
        LoadSystems(m_captain, m_combat);
        AddAppearanceItems();
        // No menu scene is built here; the importer is driven directly through Load.
        SaveTypeAccess.Instance.GetCampaignData().New();

        BomberCrewSaveImporterCrewSelect select = BomberCrewSaveImporterCrewSelect.Instance;
        select.Load();
        // Slot 4's crewman comes first although his slot number is higher, because 26 hours beats
        // one hour; skill 0 becomes captain and skill 4 becomes combat.
        Assert.Equal(new[] { "LongGameCrewRole_Captain", "ShortGameCrewRole_Combat" }, Names(select.GetImportCrew()));

        // The holding screen loads again whenever it is enabled again.
        select.Load();
        Assert.Equal(new[] { "LongGameCrewRole_Captain", "ShortGameCrewRole_Combat" }, Names(select.GetImportCrew()));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- 6. Other screens ----------------------------------------------------------------------

    private static CreditsPopulator.CreditsItem Line(CreditsPopulator.CreditsItemType type, string text, params string[] onlyWithFlags)
    {
        // A line with no flags appears in any build; a flagged line appears only when the build's
        // flags include one of its own.
        return new CreditsPopulator.CreditsItem { m_type = type, m_text = text, m_onlyWithBuildFlags = onlyWithFlags };
    }

    private static CreditsChunk Chunk(string[] onlyWithFlags, params CreditsPopulator.CreditsItem[] lines)
    {
        // A chunk's flags filter the whole chunk the same way, so the DEMO chunk stays out of a
        // STEAM build.
        return ScriptableObject.CreateInstance<CreditsChunk>().Set("m_onlyWithBuildFlags", onlyWithFlags).Set("m_allCredits", lines);
    }

    [Fact]
    public void EndGameWithNoVictoriesToShowRollsTheCreditsOfThisBuildThenAsksForTheMainMenuOnce()
    {
        // A Steam build: its build info's third line holds its flags.
        Resources.Clear();
        // Resources is cleared in the finally block as well, so this registered build info cannot
        // reach later tests.
        Resources.Register("MainBuildInfo", new TextAsset("0\nbuild\nSTEAM"));
        try
        {
            // No roles are required, and only the systems and the main campaign game mode are
            // needed.
            LoadSystems();
            SaveTypeAccess.Instance.GetCampaignData().New();
            // Both prefabs carry a TestText, so the scroll's children report the text they were
            // given.
            GameObject headingPrefab = EngineLoop.BuildPrefab("Heading", p => p.AddComponent<TestText>());
            GameObject namePrefab = EngineLoop.BuildPrefab("Name", p => p.AddComponent<TestText>());
            CreditsChunk[] chunks =
            {
                Chunk(new string[0], Line(CreditsPopulator.CreditsItemType.Heading, "Made by"), Line(CreditsPopulator.CreditsItemType.Space, ""),
                    Line(CreditsPopulator.CreditsItemType.Name, "Steam porter", "STEAM"), Line(CreditsPopulator.CreditsItemType.Name, "Xbox porter", "XBOX")),
                Chunk(new[] { "DEMO" }, Line(CreditsPopulator.CreditsItemType.Name, "Demo team")),
            };

            // The end-game screen and the credits screen under the screen manager; the credits start hidden.
            Transform scroll = null;
            GameObject camera = null;
            EndGameSequenceShowVictories victories = null;
            EngineLoop.LoadObjects(() =>
            {
                Transform screens = UIScreenManager.Instance.transform;
                UIScreen creditsScreen = Host.Add<UIScreen>("CreditsScreen", screens);
                scroll = new GameObject("Scroll").transform;
                scroll.SetParent(creditsScreen.transform, false);
                // A scroll speed of 6000 against an end height of 100 keeps the roll short enough
                // for the 600-frame wait below.
                CreditsPopulator populator = creditsScreen.gameObject.AddComponent<CreditsPopulator>().Set("m_chunks", chunks).Set("m_scrollNode", scroll)
                    .Set("m_headingPrefab", headingPrefab).Set("m_namePrefab", namePrefab).Set("m_scrollSpeed", 6000f).Set("m_endHeight", 100f);
                creditsScreen.gameObject.AddComponent<CreditsScreen>().Set("m_credits", populator);
                // The credits screen starts hidden, so it only shows once the end-game screen
                // hands over.
                creditsScreen.gameObject.SetActive(false);

                UIScreen endScreen = Host.Add<UIScreen>("EndGame", screens);
                MeshRenderer photo = endScreen.gameObject.AddComponent<MeshRenderer>();
                photo.sharedMaterial = new Material(Shader.Find("Unlit"));
                camera = new GameObject("WinCamera");
                // The win camera starts inactive; the assertion after loading expects the end-game
                // screen to have switched it on.
                camera.SetActive(false);
                // Only "FinalMission" endings are shown, and the new campaign has none, so the
                // screen hides itself and goes straight to the credits.
                victories = endScreen.gameObject.AddComponent<EndGameSequenceShowVictories>().Set("m_missionEndingsToShow", new List<string> { "FinalMission" })
                    .Set("m_missionEndingTitles", new[] { "ending_final" }).Set("m_renderer", photo).Set("m_showHierarchy", new GameObject("Show"))
                    .Set("m_crewDetails", new BattleStationCrewPanel[0]).Set("m_creditsScreen", creditsScreen)
                    .Set("m_WinSequenceCameras", new[] { camera }).Set("m_letterbox", new GameObject("Letterbox"));
            });

            Assert.True(camera.activeSelf);
            Assert.False(victories.gameObject.activeSelf);
            // Music stops, the credits track starts and ducking begins, in that order and with
            // nothing else posted.
            Assert.Equal(new[] { "BATTLESTATION_MUSIC_STOP", "MUSIC_CREDITS_01", "CREDITS_DUCK_START" }, WingroveRoot.PostedEventNames.ToArray());
            EngineLoop.Frame();
            // The space line adds no text and the XBOX line and DEMO chunk are filtered out,
            // leaving two names; the second child's height of -140 is the expected layout.
            Assert.Equal(new[] { "Made by", "Steam porter" }, scroll.GetComponentsInChildren<TestText>().Select(t => t.m_text).ToArray());
            Assert.Equal(-140f, scroll.GetChild(1).localPosition.y);

            // The roll must finish and ask to load the main menu within 600 frames.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && SceneManager.RequestedScenes.Count > 0, 600));
            EngineLoop.Frames(30);
            // Thirty more frames still show one request, so the main menu is asked for only once.
            Assert.Equal(new[] { "MainMenu" }, SceneManager.RequestedScenes.ToArray());
            Assert.Empty(EngineLoop.Exceptions);
        }
        finally
        {
            Resources.Clear();
        }
    }

    /// A text setter that keeps what it was given, standing where a scene's text mesh would.
    public class TestText : TextSetter
    {
        /// <summary>
        /// The last text handed over, read back by the credits assertions.
        /// </summary>
        public string m_text;

        public override void SetText(ProcessedLanguageData.ProcessedString text)
        {
            // The processed string is flattened to plain text so it can be compared with the
            // credit lines.
            m_text = text.GetString();
        }
    }
}
