/*
 * Drives the main menu through starting a new campaign in an engine host, then checks the save it
 * writes to disk. The constructor resets the engine, points persistent data at a fresh temporary
 * folder and makes the catalogue assets a recruit needs. Campaign and Ship build the game mode.
 * Boot adds that mode and the menu texts to the same asset list, hands the list to a system object
 * and builds the menu with MenuScene. Each test presses buttons with Click, answers pop-ups found
 * by ShownPopup, waits for the Mission scene, and reads the slot file as JSON or through
 * SaveDataContainer.Load. Every asset must be in m_assets before Boot, because the loader gets a
 * copy of the list made there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarvoFen;
using JalreFen;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;
using GearType = CrewEquipmentCatalogueItem.CrewEquipmentType;

/// Job 2, a new campaign: started from the main menu in a slot, written through JalreFen.FileSystem
/// with its ship-and-crew photo, and read back.
[Collection("engine")]
public class NewCampaignTests
{
    /// <summary>
    /// Written as the first line of the MainBuildInfo text in the constructor; the tests expect
    /// this same number in m_versionNumberSaveGame of every save they write.
    /// </summary>
    private const int Version = 10200;
    private readonly string m_dir;
    private readonly CrewRoleTypeData m_captain, m_engineer;
    private readonly ShipUpgradeEquippableLiveryCatalogueItem m_plainLivery;
    private readonly TVStudioCatalogueItem m_launchNews;
    private readonly MissionData m_firstMission;
    /// <summary>
    /// Handed to CatalogueSystemLoader in Boot. Anything added after Boot is not in the copied
    /// array, so the third test adds its gear and livery before calling Boot.
    /// </summary>
    private readonly List<CatalogueScriptableObject> m_assets = new List<CatalogueScriptableObject>();

    // A fresh run with an empty save folder; the engine is reset before the assets are made, so it does not destroy them.
    public NewCampaignTests()
    {
        Host.Reset("MainMenu");
        // A new GUID folder per test instance means a test never sees save files or photos from
        // another, and SlotFile builds every expected path from it.
        m_dir = Path.Combine(Path.GetTempPath(), "save5b-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_dir);
        // All save and photo paths the tests check sit under this folder.
        Application.persistentDataPath = m_dir;
        Resources.Register("MainBuildInfo", new TextAsset(Version + "\nbuild\nSTEAM"));

        m_captain = Role("CrewRole_Captain");
        m_engineer = Role("CrewRole_Engineer");
        m_plainLivery = BootScene.PlainLivery();
        m_launchNews = Asset<TVStudioCatalogueItem>("News_Launch");
        m_firstMission = ScriptableObject.CreateInstance<MissionData>();
        // What a recruit is made from: one body, its looks, a name and two backstory groups.
        m_assets.AddRange(new CatalogueScriptableObject[]
        {
            m_captain, m_engineer, m_plainLivery, m_launchNews, Asset<ShipUpgradeLiveryBaseTextureColourGroup>("LiveryColours"),
            Asset<CharacterAppearanceCatalogueItemModelType>("Body_A").Set("m_modelTypeIndex", 0).Set("m_jabberVoices", new[] { "JABBER" }).Set("m_jabberYelps", new[] { "YELP" }),
            Asset<CharacterAppearanceCatalogueItemSkin>("Skin_Light").Set("m_potentialHairColours", new int[0]),
            Asset<CharacterAppearanceCatalogueItemHairMesh>("Hair_Short"),
            Asset<CharacterAppearanceCatalogueItemHairColour>("HairColour_Black"),
            Asset<CharacterAppearanceCatalogueItemEyeVariant>("Eyes_Round").Set("m_colourVariants", new[]
                { new CharacterAppearanceCatalogueItemEyeVariant.VariantColour { m_skinColourTextures = new[] { new Texture2D(1, 1) } } }),
            Asset<CharacterAppearanceCatalogueItemMouthVariant>("Mouth_Smile").Set("m_skinColourTextures", new[] { new Texture2D(1, 1) }),
            Asset<CrewNamesCatalogueItem>("Names").Set("m_surnamesText", new TextAsset("Vance"))
                .Set("m_firstNamesMaleText", new TextAsset("Ada")).Set("m_firstNamesFemaleText", new TextAsset("Ada")),
            Asset<CrewMemberBackstoryGroupType>("Upbringing").Set("m_backstoryIdentifier", "Upbringing").Set("m_allItems", new List<string> { "backstory_farm" }),
            Asset<CrewMemberBackstoryGroupType>("Hobby").Set("m_backstoryIdentifier", "Hobby").Set("m_allItems", new List<string> { "backstory_chess" }),
        });
    }

    /// <summary>
    /// Makes a fresh ScriptableObject of the given type under a catalogue name, so each test builds
    /// its own objects and none of them carries state into the next test.
    /// </summary>
    private static T Asset<T>(string name) where T : ScriptableObject
    {
        return ScriptableObject.CreateInstance<T>().Named(name);
    }

    /// <summary>
    /// Both the asset name and m_roleIdentifier are set to the same string, which is what the first
    /// test compares against GetRoleType of each saved crewman. Empty skill arrays give the role no
    /// abilities.
    /// </summary>
    private static CrewRoleTypeData Role(string name)
    {
        return Asset<CrewRoleTypeData>(name).Set("m_roleIdentifier", name)
            .Set("m_skillAbilities", new CrewSkillAbilityBool[0]).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
    }

    // The main campaign: a captain and an engineer, 500 credits, 3 research, the launch news and one first mission.
    private GameMode Campaign()
    {
        // The single campaign mission. Its empty completion and hide lists mean nothing must be
        // done first, so a new campaign can go straight to it; its m_missionData is the object the
        // first test checks with Assert.Same.
        CampaignMissionData first = ScriptableObject.CreateInstance<CampaignMissionData>().Set("m_missionData", m_firstMission);
        first.m_uniqueReference = "C01_M01";
        first.m_missionCompletionsRequired = new string[0];
        first.m_dontShowIfComplete = new string[0];
        return Asset<GameMode>("GameMode_MainCampaign")
            .Set("m_roleRequirements", new[] { m_captain, m_engineer }).Set("m_startingCredits", 500).Set("m_startingResearch", 3)
            .Set("m_startingNewsItems", new[] { m_launchNews })
            .Set("m_campaignData", ScriptableObject.CreateInstance<CampaignData>().Set("m_allMissions", new[] { first }))
            .Set("m_shipUpgradeSpecification", Ship(m_plainLivery, withLiverySets: true));
    }

    // A ship of one slot, the base texture, wearing the given livery; its livery set puts nothing on it.
    private static ShipUpgradeSpecification Ship(ShipUpgradeEquippableCatalogueItem livery, bool withLiverySets)
    {
        ShipUpgradeSpecification.ShipSlotSpecification baseTexture = new ShipUpgradeSpecification.ShipSlotSpecification
        {
            m_slotReferenceName = "BaseTexture", m_category = ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture, m_defaultAdditionalKeys = new string[0]
        }.Set("m_defaultItem", livery);
        ShipUpgradeSpecification.RandomLiverySetGroup[] nothing = { new ShipUpgradeSpecification.RandomLiverySetGroup
        {
            m_slotReferences = new string[0], m_randomItemsMustMatch = new ShipUpgradeEquippableCatalogueItem[0], m_randomItemsNonMatching = new ShipUpgradeEquippableCatalogueItem[0]
        } };
        ShipUpgradeSpecification spec = ScriptableObject.CreateInstance<ShipUpgradeSpecification>().Set("m_shipUpgradeSlots", new[] { baseTexture });
        // The extra specification in the third test passes false, so only the main campaign ship
        // has livery set groups. Each group is the empty `nothing` group, which chooses no random
        // items.
        return withLiverySets ? spec.Set("m_liverySetGroups", nothing).Set("m_liverySetGroupsText", nothing) : spec;
    }

    // ---- The boot scene's systems, then the menu scene. ----

    private class Menu
    {
        public MainMenuMainScreen Main;
        public StandardButton NewButton, LoadButton;
        public SlotSelectScreen Slots;
        public LayoutGrid SlotGrid;

        /// <summary>
        /// Indexes the SaveSlotDisplay children in grid order, so slot 0 is the first display laid
        /// out. It returns the button inside that display.
        /// </summary>
        public StandardButton SlotButton(int slot)
        {
            return SlotGrid.GetComponentsInChildren<SaveSlotDisplay>()[slot].GetComponentInChildren<StandardButton>();
        }
    }

    private Menu Boot(GameMode mode)
    {
        // The mode and the menu texts have to go into the asset list before LoadObjects below
        // copies it with ToArray.
        m_assets.Add(mode);
        m_assets.Add(BootScene.Texts("Menu", new[] { ("ui_new_game", "New game"), ("ui_overwrite", "Overwrite this save?"), ("ui_yes", "Yes"), ("ui_no", "No"),
            ("ui_system_dev_savegame", "Saved by a development build. Start again here?") }));
        LanguageSelection english = ScriptableObject.CreateInstance<LanguageSelection>().Set("m_supportedLanguages", new[]
            { new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_isDefault = true, m_forLanaguages = new SystemLanguage[0], m_cultureInfoString = "en-US" } });
        Menu menu = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject systems = new GameObject("SystemPrefab");
            systems.AddComponent<SystemLoader>();
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<PoolManager>();
            systems.AddComponent<TexturePool>();
            systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
            // Three slots are set on the main campaign container, so slots 0 to 2 exist and their
            // files are SpaceCrew_Main_0.dat to SpaceCrew_Main_2.dat.
            systems.AddComponent<SaveTypeAccess>().Set("m_systemData", systems.AddComponent<SystemDataContainer>())
                .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>().Set("m_numSlots", 3));
            systems.AddComponent<CurrentGameState>();
            systems.AddComponent<AssetBundleManager>().Set("m_platformSpecificBuiltIns", new AssetBundleManager.PlatformConfiguration[0]);
            systems.AddComponent<CatalogueSystemLoader>().Set("m_catalogueItemsToLoad", m_assets.ToArray());
            systems.AddComponent<LanguageCatalogue>();
            systems.AddComponent<LanguageAutoSelection>().Set("m_languageSelections", english).Set("m_pcLanguageSelectionFile", "language.txt");
            systems.AddComponent<ShipUpgradeEquippableCatalogue>();
            systems.AddComponent<CrewEquipmentCatalogue>();
            systems.AddComponent<CharacterAppearanceCatalogue>();
            // Two entries. In the third test a starting level of 2 adds them in turn, 100 + 200 =
            // 300, which is the XP every crewman is expected to have.
            systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
            systems.AddComponent<CrewNamesCatalogue>();
            systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
            systems.AddComponent<TVStudioCatalogue>();
            systems.AddComponent<UIPopupManager>();
            systems.AddComponent<StandardPopupHelper>().Set("m_standardPopupPrefab", PopupPrefab());
            Host.AddPhotoBooths(systems.transform);
            // The menu scene is built inside the same LoadObjects callback as the systems, so both
            // exist before the load is waited on below.
            menu = MenuScene();
        });
        // A bounded wait for the loader to finish. If it does not complete in time the assert
        // fails, and the test stops before it presses any button.
        Assert.True(EngineLoop.RunUntil(() => SystemLoader.Instance.IsLoadComplete(), 100));
        return menu;
    }

    // The standard pop-up: header and body texts, confirm and cancel buttons.
    private static GameObject PopupPrefab()
    {
        // The tests find these children by name with transform.Find, so renaming Body,
        // ConfirmButton or CancelButton breaks the pop-up assertions.
        return EngineLoop.BuildPrefab("StandardPopup", root =>
        {
            Host.Add<Label>("Header", root.transform);
            Host.Add<Label>("Body", root.transform);
            Button("ConfirmButton", root.transform);
            Button("CancelButton", root.transform);
        });
    }

    private static StandardButton Button(string name, Transform parent)
    {
        StandardButton button = Host.Add<StandardButton>(name, parent);
        // The button's own Label is its text setter. That is why the second test can read "Yes"
        // straight from the confirm button's Label.
        return button.Set("m_backgroundSprite", button.gameObject.AddComponent<tk2dBaseSprite>())
            .Set("m_textSetter", button.gameObject.AddComponent<Label>()).Set("m_textSetterBumpNode", button.transform)
            .Set("m_hoverHierarchy", new GameObject("Hover"));
    }

    // The menu scene (as in SaveLanguageSettingsTests): the main screen and the slot screen, which lays out one slot prefab per slot.
    private static Menu MenuScene()
    {
        GameObject slotPrefab = EngineLoop.BuildPrefab("SaveSlot", root =>
        {
            GameObject preview = Host.Add<Transform>("Preview", root.transform).gameObject;
            MeshRenderer photo = Host.Add<MeshRenderer>("Photo", root.transform);
            photo.sharedMaterial = new Material((Shader)null);
            // The root Label is the slot's text setter, and it is the Label the first test reads
            // to see "New game". The Occupied, Empty and Completed hierarchies are separate
            // objects for the display to switch.
            root.AddComponent<SaveSlotDisplay>().Set("m_previewContainer", preview.AddComponent<SaveDataPreviewContainer>())
                .Set("m_saveSlotNamedText", "ui_save_slot").Set("m_newGameNamedText", "ui_new_game")
                .Set("m_overwritePopupMessage", "ui_overwrite").Set("m_overwritePopupYes", "ui_yes").Set("m_overwritePopupNo", "ui_no")
                .Set("m_selectableButton", Button("Button", root.transform)).Set("m_selectableHierarchy", new GameObject("Selectable"))
                .Set("m_textSetter", root.AddComponent<Label>()).Set("m_infoText", preview.AddComponent<Label>()).Set("m_meshRenderer", photo)
                .Set("m_occupiedHierarchy", new GameObject("Occupied")).Set("m_emptyHierarchy", new GameObject("Empty"))
                .Set("m_completedHierarchy", new GameObject("Completed"));
        });

        Menu menu = new Menu();
        Transform ui = Host.Add<UIScreenManager>("UI").transform;
        UIScreen mainScreen = Host.Add<UIScreen>("MainMenuScreen", ui);
        UIScreen slotScreen = Host.Add<UIScreen>("SlotSelectScreen", ui);
        // The slot screen starts inactive. The first test expects pressing New to make it active
        // in the hierarchy.
        slotScreen.gameObject.SetActive(false);
        menu.NewButton = Button("New", mainScreen.transform);
        menu.LoadButton = Button("Load", mainScreen.transform);
        menu.Main = mainScreen.gameObject.AddComponent<MainMenuMainScreen>()
            .Set("m_newGameButton", menu.NewButton).Set("m_loadGameButton", menu.LoadButton)
            .Set("m_changeLanguageButton", Button("Language", mainScreen.transform)).Set("m_quitGameButton", Button("Quit", mainScreen.transform))
            .Set("m_changeProfile", Button("Profile", mainScreen.transform)).Set("m_xboxOnly", new GameObject[0])
            .Set("m_layout", mainScreen.gameObject.AddComponent<LayoutGrid>()).Set("m_gameSlotSelectScreen", slotScreen);
        menu.SlotGrid = Host.Add<LayoutGrid>("Grid", slotScreen.transform);
        // m_sceneToLoadStraightToMission is "Mission", the scene name every test that starts a
        // campaign waits for.
        menu.Slots = slotScreen.gameObject.AddComponent<SlotSelectScreen>()
            .Set("m_slotSelectPrefab", slotPrefab).Set("m_newGameHierarchy", new GameObject("NewTitle"))
            .Set("m_loadGameHierarchy", new GameObject("LoadTitle")).Set("m_layoutGrid", menu.SlotGrid)
            .Set("m_backButton", Button("Back", slotScreen.transform)).Set("m_mainMenu", mainScreen)
            .Set("m_sceneToLoad", "BattleStation").Set("m_sceneToLoadStraightToMission", "Mission");
        return menu;
    }

    /// <summary>
    /// A press is a down followed by an up on the same selectable. Both are sent so the button sees
    /// a completed press.
    /// </summary>
    private static void Click(UISelectable button)
    {
        button.PressDown();
        button.PressUp();
    }

    /// <summary>
    /// Returns the first UIPopUp the engine finds, or null once the pop-up has closed; the second
    /// test relies on that null.
    /// </summary>
    private static UIPopUp ShownPopup()
    {
        return Object.FindObjectOfType<UIPopUp>();
    }

    private string SlotFile(int slot)
    {
        return Path.Combine(m_dir, "SpaceCrew_Main_" + slot + ".dat");
    }

    // Job 2: a new campaign. With no saves, the main menu hides "load"; "new" lists three empty
    // slots with the first chosen. Picking it writes the campaign to SpaceCrew_Main_0.dat, goes
    // straight to the first mission, and the booth's photo of it is written as a PNG. Read back,
    // the save holds a crewman per required role, the starting credits, research and news.
    [Fact]
    public void NewCampaignInAnEmptySlotIsSavedWithItsPhotoAndGoesToTheFirstMission()
    {
        Menu menu = Boot(Campaign());
        // With an empty save folder, the Load button is expected to be hidden.
        Assert.False(menu.LoadButton.gameObject.activeSelf);

        Click(menu.NewButton);
        Assert.True(menu.Slots.gameObject.activeInHierarchy);
        // All three slots are empty here, so the first one is expected to be the default.
        Assert.True(menu.SlotButton(0).IsDefault());
        Assert.Equal("New game", menu.SlotGrid.GetComponentsInChildren<SaveSlotDisplay>()[0].GetComponent<Label>().Text);
        Click(menu.SlotButton(0));

        // The save file is read only after the Mission scene is active, so the test checks the
        // file written by the new campaign.
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Mission", 600));
        Assert.Same(m_firstMission, CurrentGameState.Instance.GetCurrentMissionData().m_missionData);
        JObject json = JObject.Parse(File.ReadAllText(SlotFile(0)));
        Assert.Equal(Version, (int)json["m_versionNumberSaveGame"]);
        Assert.Equal(500, (int)json["m_creditsCurrency"]);

        string photo = Path.Combine(m_dir, "SpaceCrew_ShipAndCrewPhoto_0.png");
        // The photo is waited for separately from the scene change, so the test does not require
        // the PNG to exist before the Mission scene loads.
        Assert.True(EngineLoop.RunUntil(() => File.Exists(photo), 100));
        Texture2D picture = new Texture2D(4, 4);
        // LoadImage replaces the 4x4 placeholder, so the width read below is the width stored in
        // the PNG.
        Assert.True(picture.LoadImage(File.ReadAllBytes(photo)));
        Assert.Equal(256, picture.width);

        SaveDataContainer campaign = SaveTypeAccess.Instance.GetCampaignData();
        // Loading again from disk means the checks below read the written save, not only what is
        // held in memory.
        Assert.Equal(GenericSaveDataContainer<SaveData>.LoadError.NoError, campaign.Load());
        SaveData save = campaign.GetData();
        Assert.Equal(new[] { "CrewRole_Captain", "CrewRole_Engineer" }, save.GetAllCrew().ConvertAll(c => c.GetRolePrimary().GetRoleType()));
        Assert.Equal("Ada Vance", save.GetAllCrew()[0].GetFullName().GetString());
        Assert.Equal(500, save.GetCredits());
        Assert.Equal(3, save.GetResearch());
        SaveData.SerialisedTVItem news = Assert.Single(save.GetTVItems());
        Assert.Equal("News_Launch", news.m_catalogueItemIdentifier);
        // Two substitutes, matching the two crewmen the mode requires.
        Assert.Equal(2, news.m_fullCrewDataSubstitute.Count);
        // The mode's ship specification puts the plain livery in the BaseTexture slot, and the
        // save is expected to keep it.
        Assert.Same(m_plainLivery, save.GetShipUpgradeData().GetUpgrade("BaseTexture"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // New-game mode over a saved slot asks first. The first empty slot is the default; picking the
    // saved one shows the overwrite pop-up and writes nothing; "no" closes it and keeps the old
    // save; "yes" replaces it with a fresh campaign and goes to the first mission.
    [Fact]
    public void NewCampaignOverASavedSlotAsksFirstAndOnlyYesReplacesIt()
    {
        // The old save has credits and a completed mission that a fresh campaign would not have.
        // The checks after "yes" use them to tell the old save from the new one.
        string oldSave = "{\"m_versionNumberSaveGame\":" + Version + ",\"m_saveTime\":\"2026-01-02T10:00:00\",\"m_creditsCurrency\":9999,\"m_completedMissions\":[\"C01_M01\"]}";
        File.WriteAllText(SlotFile(0), oldSave);
        Menu menu = Boot(Campaign());
        Click(menu.NewButton);
        // Slot 0 holds a save, so the default moves to slot 1, the first empty slot.
        Assert.True(menu.SlotButton(1).IsDefault());

        Click(menu.SlotButton(0));
        Assert.Equal("Overwrite this save?", ShownPopup().transform.Find("Body").GetComponent<Label>().Text);
        Click(ShownPopup().transform.Find("CancelButton").GetComponent<StandardButton>());
        // Two frames pass before the check, so the pop-up has time to close.
        EngineLoop.Frames(2);
        Assert.Null(ShownPopup());
        Assert.Equal(oldSave, File.ReadAllText(SlotFile(0)));
        // Cancelling asks for no scene, and the file text above is still byte for byte the old
        // save.
        Assert.Empty(SceneManager.RequestedScenes);

        Click(menu.SlotButton(0));
        Assert.Equal("Yes", ShownPopup().transform.Find("ConfirmButton").GetComponent<Label>().Text);
        Click(ShownPopup().transform.Find("ConfirmButton").GetComponent<StandardButton>());
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Mission", 600));
        JObject json = JObject.Parse(File.ReadAllText(SlotFile(0)));
        Assert.Equal(500, (int)json["m_creditsCurrency"]);
        // The completed mission from the old save is gone and the mode's two crewmen are there,
        // which shows the file was rebuilt and not merged.
        Assert.Empty(json["m_completedMissions"]);
        Assert.Equal(2, json["m_allCrewMembers"].Count());
        // Only the chosen slot is written; the default slot 1 stays empty.
        Assert.False(File.Exists(SlotFile(1)));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The mode's starting values beyond crew and credits: every crewman starts at the mode's level
    // (the XP of each level below it added in turn), presets go to the roles by position (a null
    // entry or a role past the end keeps the default gear), and the extra ship specification is
    // put over the ship.
    [Fact]
    public void StartingLevelPresetsByRolePositionAndExtraShipUpgradesApplyToTheNewCampaign()
    {
        CrewEquipmentCatalogueItem cap = Asset<CrewEquipmentCatalogueItem>("Headgear_Cap").Set("m_equipmentType", GearType.Headgear).Set("m_isDefaultItem", true);
        CrewEquipmentCatalogueItem helmet = Asset<CrewEquipmentCatalogueItem>("Headgear_Helmet").Set("m_equipmentType", GearType.Headgear);
        ShipUpgradeEquippableLiveryCatalogueItem red = Asset<ShipUpgradeEquippableLiveryCatalogueItem>("Livery_Red")
            .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture).Set("m_texture", new Texture2D(4, 4));
        m_assets.AddRange(new CatalogueScriptableObject[] { cap, helmet, red });
        CrewEquipmentCataloguePreset heavy = Asset<CrewEquipmentCataloguePreset>("Preset_Heavy")
            .Set("m_presetItems", new[] { new CrewEquipmentCataloguePreset.PresetItemVariantPair { m_item = helmet } });
        // Three roles and two presets. Index 0 is null and keeps the default cap, index 1 gets the
        // heavy preset's helmet, and index 2 has no preset and keeps the cap. That gives cap,
        // helmet, cap.
        GameMode mode = Campaign().Set("m_roleRequirements", new[] { m_captain, m_engineer, m_engineer })
            .Set("m_startingCrewLevel0Based", 2).Set("m_startingCrewPresets", new[] { null, heavy })
            .Set("m_startingShipUpgradeExtra", Ship(red, withLiverySets: false));
        Boot(mode);

        SaveDataContainer campaign = SaveTypeAccess.Instance.GetCampaignData();
        // Without the menu, the slot is chosen directly and the standard new save is made for it.
        // Slot 2 is the last of the three slots.
        campaign.SetCurrentSlot(2);
        CurrentGameState.Instance.CreateNewSaveGameStandard();
        Assert.Equal(GenericSaveDataContainer<SaveData>.LoadError.NoError, campaign.Load());

        List<CrewMemberData> crew = campaign.GetData().GetAllCrew();
        Assert.Equal(new[] { 300, 300, 300 }, crew.ConvertAll(c => c.GetRolePrimary().GetXP()));
        Assert.Equal(new[] { cap, helmet, cap }, crew.ConvertAll(c => c.GetEquipment().GetItem(GearType.Headgear)));
        // The red livery from the extra specification ends up in BaseTexture in place of the plain
        // livery.
        Assert.Same(red, campaign.GetData().GetShipUpgradeData().GetUpgrade("BaseTexture"));
        // The photo is written some frames after the save, so the test runs ten frames before
        // looking for the PNG of slot 2.
        EngineLoop.Frames(10);
        Assert.True(File.Exists(Path.Combine(m_dir, "SpaceCrew_ShipAndCrewPhoto_2.png")));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Continue on a save from an old development build: its preview is readable (the preview's
    // minimum version is lower), so the slot can be picked, but the full save is too old to load;
    // the pop-up offers a new campaign in that slot, and "yes" starts one there.
    [Fact]
    public void ContinuingAnOldDevelopmentSaveOffersANewCampaignInItsSlot()
    {
        // This save's version is lower than Version. It has no crew or mission fields, only what a
        // slot preview reads.
        File.WriteAllText(SlotFile(2), "{\"m_versionNumberSaveGame\":8000,\"m_saveTime\":\"2026-01-02T10:00:00\",\"m_creditsCurrency\":77}");
        Menu menu = Boot(Campaign());
        Click(menu.LoadButton);
        // In load mode the only saved slot is the default, and it stays selectable even though the
        // full save is too old.
        Assert.True(menu.SlotButton(2).IsDefault());
        Assert.True(menu.SlotButton(2).IsInteractionEnabled());

        Click(menu.SlotButton(2));
        Assert.Equal("Saved by a development build. Start again here?", ShownPopup().transform.Find("Body").GetComponent<Label>().Text);
        // While the pop-up is open, slot 2 still holds the old credits, so nothing has been
        // written before "yes".
        Assert.Equal(77, (int)JObject.Parse(File.ReadAllText(SlotFile(2)))["m_creditsCurrency"]);
        Click(ShownPopup().transform.Find("ConfirmButton").GetComponent<StandardButton>());

        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Mission", 600));
        // The new campaign is expected in the slot that was picked, written with the current
        // Version and the mode's 500 credits.
        Assert.Equal(2, SaveTypeAccess.Instance.GetCampaignData().GetCurrentSlot());
        JObject json = JObject.Parse(File.ReadAllText(SlotFile(2)));
        Assert.Equal(Version, (int)json["m_versionNumberSaveGame"]);
        Assert.Equal(500, (int)json["m_creditsCurrency"]);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
