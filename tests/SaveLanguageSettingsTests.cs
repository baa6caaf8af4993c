/*
 * Integration tests that drive the main menu, save slots, language choice and system settings
 * through a simulated engine loop. Each test calls NewRun to get a fresh save folder and writes
 * the files an earlier run would have left there. It then builds the system objects and scene
 * inside EngineLoop.LoadObjects, clicks buttons, and asserts on label text, active objects, save
 * containers and files on disk. The m_dir field is shared between NewRun and each test's file
 * reads and writes. Every test ends by checking that the engine loop recorded no exceptions.
 */
using System.IO;
using Cinemachine;
using GarvoFen;
using JalreFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;

/// A label as a scene's text mesh would be, keeping the text it was last given.
public class Label : TextSetter
{
    /// <summary>
    /// Holds the flattened result of the last SetText, so assertions can compare plain strings.
    /// </summary>
    public string Text = "";
    public override void SetText(ProcessedLanguageData.ProcessedString text) { Text = text.GetString(); }
}

/// <summary>
/// xUnit runs classes in the same collection one at a time. These tests share engine-wide state
/// such as Host, the singletons and Application.persistentDataPath, so they must not overlap.
/// </summary>
[Collection("engine")]
public class SaveLanguageSettingsTests
{
    /// <summary>
    /// Written both into the registered build info and into every save file that SlotJson produces,
    /// so those saves carry the build's own version number. The damaged-slots test writes 100
    /// instead to stand for an older build.
    /// </summary>
    private const int Version = 10200;
    /// <summary>
    /// Set by NewRun; tests combine it with save file names to write inputs and read back outputs.
    /// </summary>
    private string m_dir;

    // A fresh run: an empty save folder and a build that knows its version number.
    private void NewRun()
    {
        Host.Reset("MainMenu");
        // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder and
        // no test sees files left by another.
        m_dir = Path.Combine(Path.GetTempPath(), "save5-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_dir);
        // Pointing persistentDataPath here makes the files the tests write land where the game
        // reads them. The files the game saves, such as language.txt, also land here for the tests
        // to check.
        Application.persistentDataPath = m_dir;
        // The build info text has three newline-separated lines with the version first, so with
        // Version 10200 it reads 10200, build, STEAM.
        Resources.Register("MainBuildInfo", new TextAsset(Version + "\nbuild\nSTEAM"));
    }

    /// <summary>
    /// For example, SlotJson(50, "C04_M01") gives the version 10200, a fixed save time,
    /// m_creditsCurrency 50 and m_completedMissions ["C04_M01"]. With no completed ids, the array
    /// is written as [].
    /// </summary>
    private string SlotJson(int credits, params string[] completed)
    {
        return "{\"m_versionNumberSaveGame\":" + Version + ",\"m_saveTime\":\"2026-01-02T10:00:00\",\"m_creditsCurrency\":" + credits
            + ",\"m_completedMissions\":[" + string.Join(",", System.Array.ConvertAll(completed, c => "\"" + c + "\"")) + "]}";
    }

    /// <summary>
    /// Wires a selectable the way the menu prefabs would. A Label sits on the button's own object
    /// as its text setter, so TextOf can read it, and the object itself is the bump node. With no
    /// parent, the button stays at the scene root.
    /// </summary>
    private static T Button<T>(string name, Transform parent = null) where T : UISelectable
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        return go.AddComponent<T>().Set("m_backgroundSprite", go.AddComponent<tk2dBaseSprite>())
            .Set("m_textSetter", go.AddComponent<Label>()).Set("m_textSetterBumpNode", go.transform)
            .Set("m_hoverHierarchy", new GameObject("hover"));
    }

    /// <summary>
    /// Parenting matters because tests look up these children by name with transform.Find, for
    /// example "Completed".
    /// </summary>
    private static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// A click is a press followed by a release on the same selectable. Tests assert its effect
    /// right after, sometimes with no frame in between.
    /// </summary>
    private static void Click(UISelectable b)
    {
        b.PressDown();
        b.PressUp();
    }

    /// <summary>
    /// Reads the Label added on the selectable's own object, which both Button&lt;T&gt; and the
    /// language button prefab put there.
    /// </summary>
    private static string TextOf(UISelectable b) { return b.GetComponent<Label>().Text; }

    // The systems the menu scene relies on, as the boot scene leaves them.
    private static SaveTypeAccess Systems()
    {
        // All system components sit on one object, as the boot scene leaves them. The returned
        // SaveTypeAccess is linked to the system data container and to a campaign container with
        // three slots, which is why the slot screen lists three slots.
        GameObject systems = new GameObject("SystemPrefab");
        systems.AddComponent<SystemLoader>();
        systems.AddComponent<WingroveRoot>();
        systems.AddComponent<TexturePool>();
        systems.AddComponent<PoolManager>();
        systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
        systems.AddComponent<LanguageCatalogue>();
        systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
        systems.AddComponent<PhotoBoothManager>();
        systems.AddComponent<CurrentGameState>();
        return systems.AddComponent<SaveTypeAccess>()
            .Set("m_systemData", systems.AddComponent<SystemDataContainer>())
            .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>().Set("m_numSlots", 3));
    }

    private static void English()
    {
        // English-only texts: the slot label fills {0}, and the save info fills {1} with the
        // credits. The first test expects slot index 1 to read "Slot 2" and 1234 credits to read
        // "1,234 credits".
        BootScene.Texts("Menu", null, ("en", new[] { ("ui_save_slot", "Slot {0}"), ("system_save_data_info", "{1} credits"), ("system_load_error", "Cannot load") })).AddToCatalogue();
        BootScene.UseEnglish();
    }

    private static GameMode CampaignWithFirstMission(MissionData first)
    {
        // The single mission C01_M01 has no required completions and nothing that hides it. A save
        // with no completed missions can therefore go straight to it.
        CampaignMissionData m = ScriptableObject.CreateInstance<CampaignMissionData>().Set("m_missionData", first);
        m.m_uniqueReference = "C01_M01";
        m.m_missionCompletionsRequired = new string[0];
        m.m_dontShowIfComplete = new string[0];
        // The upgrade specification is given an empty slot array rather than left unset.
        GameMode mode = ScriptableObject.CreateInstance<GameMode>()
            .Set("m_campaignData", ScriptableObject.CreateInstance<CampaignData>().Set("m_allMissions", new[] { m }))
            .Set("m_shipUpgradeSpecification", ScriptableObject.CreateInstance<ShipUpgradeSpecification>().Set("m_shipUpgradeSlots", new ShipUpgradeSpecification.ShipSlotSpecification[0]));
        // The mode is identified by this name.
        mode.name = "GameMode_MainCampaign";
        return mode;
    }

    /// <summary>
    /// Holds the references that tests need after LoadObjects has built the scene.
    /// </summary>
    private class Menu
    {
        public MainMenuMainScreen Main;
        public StandardButton LoadButton, NewButton;
        public SlotSelectScreen Slots;
        public LayoutGrid SlotGrid;
    }

    // The menu scene: the screen manager with the main screen and the slot screen, and the slot prefab.
    private static Menu MenuScene()
    {
        // Preview is a plain child holding both the preview container and the info Label, which
        // tests reach with Find("Preview"). Occupied, Empty and Completed are separate children
        // whose active state shows the slot's condition.
        GameObject slotPrefab = EngineLoop.BuildPrefab("SaveSlot", root =>
        {
            SaveSlotDisplay slot = root.AddComponent<SaveSlotDisplay>();
            GameObject preview = new GameObject("Preview");
            preview.transform.parent = root.transform;
            GameObject photo = Child("Photo", root);
            photo.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            slot.Set("m_previewContainer", preview.AddComponent<SaveDataPreviewContainer>())
                .Set("m_saveSlotNamedText", "ui_save_slot").Set("m_newGameNamedText", "ui_new_game")
                .Set("m_selectableButton", Button<StandardButton>("Button", root.transform))
                .Set("m_selectableHierarchy", Child("Selectable", root))
                .Set("m_textSetter", root.AddComponent<Label>())
                .Set("m_infoText", preview.AddComponent<Label>())
                .Set("m_meshRenderer", photo.GetComponent<MeshRenderer>())
                .Set("m_occupiedHierarchy", Child("Occupied", root)).Set("m_emptyHierarchy", Child("Empty", root))
                .Set("m_completedHierarchy", Child("Completed", root));
        });

        Menu menu = new Menu();
        GameObject manager = new GameObject("UI");
        manager.AddComponent<UIScreenManager>();
        GameObject mainGo = new GameObject("MainMenuScreen");
        mainGo.transform.parent = manager.transform;
        GameObject slotsGo = new GameObject("SlotSelectScreen");
        slotsGo.transform.parent = manager.transform;
        // Only the main screen starts active; the Load or New button is what switches to the slot
        // screen.
        slotsGo.SetActive(false);
        UIScreen mainScreen = mainGo.AddComponent<UIScreen>();
        UIScreen slotScreen = slotsGo.AddComponent<UIScreen>();

        menu.NewButton = Button<StandardButton>("New", mainGo.transform);
        menu.LoadButton = Button<StandardButton>("Load", mainGo.transform);
        // m_gameSlotSelectScreen is what the main screen opens from its load and new buttons. The
        // slot screen's m_mainMenu points back to the main screen.
        menu.Main = mainGo.AddComponent<MainMenuMainScreen>()
            .Set("m_newGameButton", menu.NewButton).Set("m_loadGameButton", menu.LoadButton)
            .Set("m_changeLanguageButton", Button<StandardButton>("Language", mainGo.transform))
            .Set("m_quitGameButton", Button<StandardButton>("Quit", mainGo.transform))
            .Set("m_changeProfile", Button<StandardButton>("Profile", mainGo.transform))
            .Set("m_xboxOnly", new GameObject[0]).Set("m_layout", mainGo.AddComponent<LayoutGrid>())
            .Set("m_gameSlotSelectScreen", slotScreen);

        menu.SlotGrid = new GameObject("Grid").AddComponent<LayoutGrid>();
        menu.SlotGrid.transform.parent = slotsGo.transform;
        // Picking a save leads to one of two scenes. The first test ends in "Mission" because its
        // save has no completed missions.
        menu.Slots = slotsGo.AddComponent<SlotSelectScreen>()
            .Set("m_slotSelectPrefab", slotPrefab).Set("m_newGameHierarchy", new GameObject("NewTitle"))
            .Set("m_loadGameHierarchy", new GameObject("LoadTitle")).Set("m_layoutGrid", menu.SlotGrid)
            .Set("m_backButton", Button<StandardButton>("Back", slotsGo.transform)).Set("m_mainMenu", mainScreen)
            .Set("m_sceneToLoad", "BattleStation").Set("m_sceneToLoadStraightToMission", "Mission");
        return menu;
    }

    private static SaveSlotDisplay[] ShownSlots(Menu menu)
    {
        // Tests treat the array index as the slot number, so slots[1] is the save written as
        // SpaceCrew_Main_1.dat.
        return menu.SlotGrid.GetComponentsInChildren<SaveSlotDisplay>();
    }

    // Job 2: continue a campaign. Slot 1 holds a save written by an earlier run; the menu offers
    // "load", the slot screen lists three slots with slot 1 chosen, and picking it loads the save
    // and, with no mission completed yet, goes straight to the first mission.
    [Fact]
    public void ContinueLoadsTheSavedSlotAndGoesToItsFirstMission()
    {
        NewRun();
        // Only slot index 1 has a file, so slots 0 and 2 are expected to be empty.
        File.WriteAllText(Path.Combine(m_dir, "SpaceCrew_Main_1.dat"), SlotJson(1234));
        MissionData first = ScriptableObject.CreateInstance<MissionData>();
        Menu menu = null;
        EngineLoop.LoadObjects(() =>
        {
            Systems();
            menu = MenuScene();
        });
        // Loaded by the boot scene's catalogue loader and language selection.
        CurrentGameState.Instance.AddGameMode(CampaignWithFirstMission(first));
        English();
        // One frame lets the loaded components update before any click.
        EngineLoop.Frame();

        Assert.True(menu.LoadButton.gameObject.activeSelf);
        Click(menu.LoadButton);
        Assert.True(menu.Slots.gameObject.activeInHierarchy);
        Assert.False(menu.Main.gameObject.activeSelf);
        SaveSlotDisplay[] slots = ShownSlots(menu);
        Assert.Equal(3, slots.Length);
        Assert.Equal(new[] { true, false, true }, System.Array.ConvertAll(slots, s => s.IsEmpty()));
        StandardButton slot1 = slots[1].GetComponentInChildren<StandardButton>();
        // The occupied slot is the default selection when loading, and its index 1 is labelled
        // "Slot 2".
        Assert.True(slot1.IsDefault());
        Assert.Equal("Slot 2", TextOf(slot1));
        Assert.Equal("1,234 credits", slots[1].transform.Find("Preview").GetComponent<Label>().Text);
        // When loading, an empty slot's button is not interactive.
        Assert.False(slots[0].GetComponentInChildren<StandardButton>().IsInteractionEnabled());

        Click(slot1);
        // The scene change takes several frames, so the loop runs until the active scene is
        // "Mission", with 600 as the limit.
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Mission", 600));
        SaveDataContainer campaign = SaveTypeAccess.Instance.GetCampaignData();
        // The campaign container now holds slot 1 with the 1234 credits read from the file.
        Assert.Equal(1, campaign.GetCurrentSlot());
        Assert.Equal(1234, campaign.GetData().GetCredits());
        Assert.Same(first, CurrentGameState.Instance.GetCurrentMissionData().m_missionData);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Damaged and old slots, as the slot screen shows them for a new game: a damaged file whose
    // backup is good reads from the backup; a damaged file with no backup counts as empty and is
    // the default for a new game; a file from an old development build is shown as occupied.
    [Fact]
    public void DamagedSlotsFallBackToTheBackupOrCountAsEmpty()
    {
        NewRun();
        // Slot 0's main file is broken JSON, but its backup holds 50 credits and one completed
        // mission. Slot 0 is therefore expected to be occupied with its Completed child active.
        File.WriteAllText(Path.Combine(m_dir, "SpaceCrew_Main_0.dat"), "{not json");
        File.WriteAllText(Path.Combine(m_dir, "SpaceCrew_Main_0.dat.backup"), SlotJson(50, "C04_M01"));
        // The text "null" parses to no data, so slot 1 counts as empty and becomes the default for
        // a new game.
        File.WriteAllText(Path.Combine(m_dir, "SpaceCrew_Main_1.dat"), "null");
        // A file with only an old version number is shown as occupied, while its preview shows the
        // "Cannot load" text.
        File.WriteAllText(Path.Combine(m_dir, "SpaceCrew_Main_2.dat"), "{\"m_versionNumberSaveGame\":100}");
        Menu menu = null;
        EngineLoop.LoadObjects(() =>
        {
            Systems();
            menu = MenuScene();
        });
        English();
        EngineLoop.Frame();

        // The New button opens the same slot screen in new-game mode. No game mode is added in
        // this test because no slot is picked.
        Click(menu.NewButton);
        SaveSlotDisplay[] slots = ShownSlots(menu);
        Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(slots, s => s.IsEmpty()));
        Assert.True(slots[0].transform.Find("Completed").gameObject.activeSelf);
        Assert.True(slots[1].GetComponentInChildren<StandardButton>().IsDefault());
        Assert.Equal("Cannot load", slots[2].transform.Find("Preview").GetComponent<Label>().Text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 3: the language saved by an earlier run is chosen at load, labels show its text and
    // numbers are grouped its way; on the language screen, picking English and confirming changes
    // every label, saves the choice and returns to the main menu.
    [Fact]
    public void SavedLanguageIsLoadedAndTheLanguageScreenChangesIt()
    {
        NewRun();
        // The language saved by an earlier run, which LanguageAutoSelection reads at load instead
        // of the default.
        File.WriteAllText(Path.Combine(m_dir, "language.txt"), "de");
        // Both languages share every key. The button labels use lang_ plus a token, and the
        // confirm labels use confirm_ plus a token.
        ProcessedLanguageData texts = BootScene.Texts("Menu", null,
            ("en", new[] { ("menu_title", "Main Menu"), ("credits", "{0} credits"), ("lang_en", "English"), ("lang_de", "German"), ("confirm_en", "OK"), ("confirm_de", "Ja") }),
            ("de", new[] { ("menu_title", "Hauptmenü"), ("credits", "{0} Credits"), ("lang_en", "Englisch"), ("lang_de", "Deutsch"), ("confirm_en", "OK"), ("confirm_de", "Ja") }));
        // English is the default. The culture strings decide digit grouping, with de-DE grouping
        // by "." and en-US by ",".
        LanguageSelection languages = ScriptableObject.CreateInstance<LanguageSelection>().Set("m_supportedLanguages", new[]
        {
            new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_isDefault = true, m_forLanaguages = new SystemLanguage[0], m_cultureInfoString = "en-US" },
            new LanguageSelection.SupportedLanguage { m_languageToken = "de", m_forLanaguages = new SystemLanguage[0], m_cultureInfoString = "de-DE" },
        });
        Label title = null;
        ChangeLanguageScreen screen = null;
        UIScreen mainScreen = null;
        StandardButton confirm = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject systems = new GameObject("SystemPrefab");
            systems.AddComponent<SystemLoader>();
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systems.AddComponent<LanguageCatalogue>();
            systems.AddComponent<CatalogueSystemLoader>().Set("m_catalogueItemsToLoad", new CatalogueScriptableObject[] { texts });
            systems.AddComponent<LanguageAutoSelection>().Set("m_languageSelections", languages).Set("m_pcLanguageSelectionFile", "language.txt");
        });
        // The catalogue load and the language selection finish over several frames, limited to 20.
        Assert.True(EngineLoop.RunUntil(() => SystemLoader.Instance.IsLoadComplete(), 20));

        GameObject buttonPrefab = EngineLoop.BuildPrefab("LanguageButton", root =>
        {
            root.AddComponent<TwoStateButton>().Set("m_backgroundSprite", root.AddComponent<tk2dBaseSprite>())
                .Set("m_textSetter", root.AddComponent<Label>()).Set("m_textSetterBumpNode", root.transform)
                .Set("m_hoverHierarchy", new GameObject("hover"));
        });
        EngineLoop.LoadObjects(() =>
        {
            GameObject ui = new GameObject("UI");
            ui.AddComponent<UIScreenManager>();
            GameObject titleGo = new GameObject("Title");
            titleGo.transform.parent = ui.transform;
            mainScreen = titleGo.AddComponent<UIScreen>();
            title = titleGo.AddComponent<Label>();
            // Keeps the title text tied to the menu_title key, so it changes when the loaded
            // language changes.
            titleGo.AddComponent<TextSetterLanguageText>().Set("m_key", "menu_title").Set("m_textMesh", title);
            GameObject langGo = new GameObject("ChangeLanguageScreen");
            langGo.transform.parent = ui.transform;
            langGo.SetActive(false);
            langGo.AddComponent<UIScreen>();
            confirm = Button<StandardButton>("Confirm", langGo.transform);
            // One button is built per option, labelled from the lang_ keys in the current
            // language. The confirm button shows the confirm_ text for the option currently
            // picked.
            screen = langGo.AddComponent<ChangeLanguageScreen>()
                .Set("m_changeLanguageButtonPrefab", buttonPrefab).Set("m_languageLayout", langGo.AddComponent<LayoutGrid>())
                .Set("m_languageSelections", new[] { new ChangeLanguageScreen.LanguageSelectionOption { m_token = "en" }, new ChangeLanguageScreen.LanguageSelectionOption { m_token = "de" } })
                .Set("m_confirmButton", confirm).Set("m_namedTextPrefix", "lang_").Set("m_confirmPrefix", "confirm_")
                .Set("m_mainMenuScreen", mainScreen).Set("m_languageSelection", languages);
        });

        Assert.Equal("de", LanguageCatalogue.Instance.GetCurrentlyLoadedLanguageToken());
        Assert.Equal("Hauptmenü", title.Text);
        ProcessedLanguageDataHelpers.ProcessedLanguageInt credits = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0:N0}", true);
        credits.SetValue(12345);
        // "{0:N0}" formats an integer with group separators and no decimals, so 12345 under de-DE
        // reads "12.345".
        Assert.Equal("12.345 Credits", LanguageCatalogue.Instance.GetNamedText("credits").GetProcessed(credits.GetProcessed()).GetString());

        UIScreenManager.Instance.ShowScreen(screen.GetComponent<UIScreen>());
        TwoStateButton[] choices = screen.GetComponentsInChildren<TwoStateButton>();
        // While German is loaded, even the English option is labelled in German.
        Assert.Equal(new[] { "Englisch", "Deutsch" }, System.Array.ConvertAll(choices, c => TextOf(c)));
        // German is the picked option on entry, so confirm shows confirm_de.
        Assert.Equal("Ja", TextOf(confirm));
        Click(choices[0]);
        Assert.Equal("OK", TextOf(confirm));
        // Picking an option changes only the confirm label; the loaded language and the title stay
        // German until confirm is clicked.
        Assert.Equal("Hauptmenü", title.Text);
        Click(confirm);

        Assert.Equal("en", LanguageCatalogue.Instance.GetCurrentlyLoadedLanguageToken());
        Assert.Equal("Main Menu", title.Text);
        // Confirming writes the new token back to language.txt in the save folder.
        Assert.Equal("en", File.ReadAllText(Path.Combine(m_dir, "language.txt")));
        Assert.True(mainScreen.gameObject.activeSelf);
        Assert.False(screen.gameObject.activeSelf);
        credits.SetValue(1234567);
        // Under en-US, 1234567 reads "1,234,567".
        Assert.Equal("1,234,567 credits", LanguageCatalogue.Instance.GetNamedText("credits").GetProcessed(credits.GetProcessed()).GetString());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 4: settings from the system save. The saved file is loaded; the mixers follow the music
    // and effects volumes, camera shake follows its setting, and the control-method buttons switch
    // which prompts are shown.
    [Fact]
    public void SystemSaveSettingsDriveVolumeCameraShakeAndControlPrompts()
    {
        NewRun();
        // The saved settings are music 0.25, effects 1.0 and camera shake off.
        File.WriteAllText(Path.Combine(m_dir, "SpaceCrew_System.dat"),
            "{\"m_versionNumberSaveGame\":" + Version + ",\"m_musicVolume\":0.25,\"m_sfxVolume\":1.0,\"m_cameraShake\":false,\"m_muteMusic\":false}");
        WingroveMixBus music = null, sfx = null;
        CinemachineBasicMultiChannelPerlin noise = null;
        StandardButton toGamepad = null, toMouse = null;
        GameObject padPrompts = null, mousePrompts = null;
        SaveTypeAccess access = null;
        EngineLoop.LoadObjects(() =>
        {
            access = Systems();
            access.gameObject.AddComponent<UIInteractionStack>();
            music = new GameObject("Music").AddComponent<WingroveMixBus>();
            sfx = new GameObject("Sfx").AddComponent<WingroveMixBus>();
            Host.Add<SetVolumeFromSaveData>("Volume").Set("m_musicMixer", music).Set("m_sfxMixer", sfx);
            CinemachineVirtualCamera cam = Host.Add<CinemachineVirtualCamera>("Cam");
            noise = cam.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();
            cam.gameObject.AddComponent<CinemachineToggleNoiseEnabled>().Set("m_camera", cam);
            toGamepad = Button<StandardButton>("Gamepad");
            toMouse = Button<StandardButton>("Mouse");
            Host.Add<SwitchControlMethod>("Switch").Set("m_switchToGamepadButton", toGamepad).Set("m_switchToMouseButton", toMouse);
            padPrompts = new GameObject("PadPrompts");
            mousePrompts = new GameObject("MousePrompts");
            Host.Add<ShowBasedOnControlMethod>("Prompts").Set("m_controllerHierarchy", padPrompts).Set("m_mouseKeyboardHierarchy", mousePrompts);
        });
        // Load is called explicitly, after the objects exist, and must report no error.
        Assert.Equal(GenericSaveDataContainer<SystemData>.LoadError.NoError, access.GetSystemData().Load());
        EngineLoop.Frame();

        // A saved music volume of 0.25 appears as 0.125 on the mixer, while 1.0 stays 1.0.
        Assert.Equal(0.125f, music.Volume, 4);
        Assert.Equal(1f, sfx.Volume, 4);
        // With camera shake off, the noise amplitude is zero.
        Assert.Equal(0f, noise.m_AmplitudeGain);
        // Mouse and keyboard prompts are shown before any switch.
        Assert.True(mousePrompts.activeSelf);
        Assert.False(padPrompts.activeSelf);

        Click(toGamepad);
        EngineLoop.Frame();
        // The gamepad button puts the interaction stack into controller mode, which swaps which
        // prompt object is active.
        Assert.True(UIInteractionStack.Instance.IsControllerStack());
        Assert.True(padPrompts.activeSelf);
        Assert.False(mousePrompts.activeSelf);

        // A changed volume is written and read back by the next run.
        access.GetSystemData().GetData().SetMusicVolume(1f);
        Assert.Equal(GenericSaveDataContainer<SystemData>.SaveError.NoError, access.GetSystemData().Save());
        // A second save with nothing changed reports NothingToSave rather than writing again.
        Assert.Equal(GenericSaveDataContainer<SystemData>.SaveError.NothingToSave, access.GetSystemData().Save());
        Assert.Equal(GenericSaveDataContainer<SystemData>.LoadError.NoError, access.GetSystemData().Load());
        EngineLoop.Frame();
        // Reloading the written file brings the music mixer to 1.
        Assert.Equal(1f, music.Volume, 4);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
