/*
 * Tests three behaviours in the engine test host. The first is a component that copies the live
 * Cinemachine camera's layer mask and shadow settings onto the main camera and the quality
 * settings. The second is renaming the ship through the edit-text popup with typed keys, then
 * keeping or dropping the result. The third is a screenshot key that makes a Screenshots folder.
 * Each test resets the host scene, builds its objects inside EngineLoop.LoadObjects, steps frames
 * and asserts. Input, quality levels and the data path are global, so Dispose puts them back after
 * every test, and the engine collection keeps these tests from running in parallel with others in
 * it.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;
using Shadow = CameraLayerSettingsHolder.ShadowSettings;

/// Job 4 (shadows from the camera's layer settings), job 10 (renaming the ship in a text popup)
/// and job 13 (the screenshot key).
[Collection("engine")]
public class ShadowsRenameScreenshotTests : System.IDisposable
{
    /// A text field that keeps what it was last given.
    public class ShownText : TextSetter
    {
        /// <summary>
        /// Starts as an empty string, so a label that the code under test never writes reads "" in
        /// an assertion instead of null.
        /// </summary>
        public string Text = "";
        /// <summary>
        /// Keeps the resolved string of each SetText call; only the last one survives, and that is
        /// what the assertions compare.
        /// </summary>
        public override void SetText(ProcessedLanguageData.ProcessedString text) { Text = text.GetString(); }
    }

    /// <summary>
    /// Read when xUnit builds the instance, which it does afresh for each test. It therefore holds
    /// the data path as it was before this test's body ran; the screenshot test repoints it and
    /// Dispose writes it back.
    /// </summary>
    private readonly string m_dataPath = Application.dataPath;

    // Input, the quality levels and the data folder outlive a scene: put them back for the next test.
    public void Dispose()
    {
        Input.Reset();
        // A single level named Default at index 0 undoes the Low/High pair that the shadow test
        // installs, so later tests see one level again.
        QualitySettings.SetQualityLevelNames("Default");
        QualitySettings.SetQualityLevel(0);
        Application.dataPath = m_dataPath;
    }

    // ---- Job 4: shadows. ----

    private static CinemachineVirtualCamera VirtualCamera(string name, int priority, Shadow shadows, int layers)
    {
        // Virtual cameras compete on Priority and the brain makes the highest one live, which is
        // how the test chooses whose holder settings apply.
        CinemachineVirtualCamera cam = Host.Add<CinemachineVirtualCamera>(name);
        cam.Priority = priority;
        // The int is cast to a LayerMask and stored in a fresh LayerSettings asset. The main
        // camera's cullingMask is later asserted to equal this value, e.g. 0b011 for layers 0 and
        // 1.
        LayerSettings mask = ScriptableObject.CreateInstance<LayerSettings>().Set("m_layerMask", (LayerMask)layers);
        // The holder on the virtual camera carries both the layer settings and the ShadowSettings
        // value that the list entries are matched against.
        cam.gameObject.AddComponent<CameraLayerSettingsHolder>().Set("m_layerSettings", mask).Set("m_getShadowSettings", shadows);
        return cam;
    }

    /// <summary>
    /// Builds one list entry. forSetting is the holder value it answers, wildCard lets it answer
    /// any holder, and a new ShadowSettings asset supplies the cascades, distance and on/off
    /// switch. Resolution is always High, so the test can see it copied through.
    /// </summary>
    private static CopyCameraLayerSettingsFromCurrentTarget.ShadowSetting Entry(Shadow forSetting, bool wildCard, int cascades, float distance, bool enabled = true)
    {
        ShadowSettings asset = ScriptableObject.CreateInstance<ShadowSettings>();
        asset.m_numCascades = cascades;
        asset.m_distances = distance;
        asset.m_enableShadows = enabled;
        asset.m_shadowResolution = ShadowResolution.High;
        return new CopyCameraLayerSettingsFromCurrentTarget.ShadowSetting { m_forShadowSetting = forSetting, m_wildCard = wildCard, m_shadowSettings = asset };
    }

    // The shadow asset is picked from the PC list at quality levels above 0 and from the low list at
    // level 0, by the live camera's holder setting (a wildcard matches any); the system save holds no
    // graphics setting and the console lists are never read. Each Cinemachine switch applies it.
    [Fact]
    public void CameraSwitchAppliesTheShadowSettingsForItsHolderAndQualityLevel()
    {
        // A fresh Mission scene, so no camera or brain from an earlier test takes part.
        Host.Reset("Mission");
        // Two levels, Low at 0 and High at 1; starting at 1 puts the PC list in use.
        QualitySettings.SetQualityLevelNames("Low", "High");
        QualitySettings.SetQualityLevel(1);
        Camera main = null;
        CinemachineVirtualCamera overhead = null, external = null;
        EngineLoop.LoadObjects(() =>
        {
            main = Host.Add<Camera>("MainCamera");
            CinemachineBrain brain = main.gameObject.AddComponent<CinemachineBrain>();
            // The copier is told which camera to write and which brain to follow. The PC list has
            // two exact entries: OverheadInternal (2 cascades, 40) and ExternalFar (4, 300,
            // shadows off). The low list has one wildcard Default entry (1, 15).
            main.gameObject.AddComponent<CopyCameraLayerSettingsFromCurrentTarget>().Set("m_targetCamera", main).Set("m_cinemachineBrain", brain)
                .Set("m_pcShadowSettings", new[] { Entry(Shadow.OverheadInternal, false, 2, 40f), Entry(Shadow.ExternalFar, false, 4, 300f, enabled: false) })
                .Set("m_pcLowShadowSettings", new[] { Entry(Shadow.Default, true, 1, 15f) });
            // Overhead at priority 10 outranks External at 5, so Overhead is live on the first
            // frame.
            overhead = VirtualCamera("Overhead", 10, Shadow.OverheadInternal, 0b011);
            external = VirtualCamera("External", 5, Shadow.ExternalFar, 0b101);
        });

        // One frame lets the brain choose its live camera and the copier apply that camera's
        // settings.
        EngineLoop.Frame();
        Assert.Equal(0b011, main.cullingMask);
        Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
        // Cascades 2 and distance 40 come from the OverheadInternal entry, and resolution High
        // from its asset.
        Assert.Equal((2, 40f, ShadowResolution.High), (QualitySettings.shadowCascades, QualitySettings.shadowDistance, QualitySettings.shadowResolution));

        // Raising External to 20 makes it live. Its ExternalFar entry has shadows switched off, so
        // the quality setting becomes Disable and the mask becomes 0b101.
        external.Priority = 20;
        EngineLoop.Frame();
        Assert.Equal(0b101, main.cullingMask);
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);

        // At level 0 the low list is read, and Overhead is pushed to 30 to cause a fresh switch.
        // The low list has no exact entry for OverheadInternal, so the wildcard Default entry
        // answers with 1 cascade and distance 15.
        QualitySettings.SetQualityLevel(0);
        overhead.Priority = 30;
        EngineLoop.Frame();
        Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
        Assert.Equal((1, 15f), (QualitySettings.shadowCascades, QualitySettings.shadowDistance));
        // No exception was recorded by the engine loop in any of the frames above.
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 10: renaming the ship. ----

    private static T Button<T>(string name, Transform parent) where T : UISelectable
    {
        // The selectable gets the fields its base class reads: a ShownText as label so its text
        // can be asserted, a background sprite, the node that bumps the label, and a hover child.
        T button = Host.Add<T>(name, parent);
        // SetParent with false keeps the child's local transform, so the hover node sits at the
        // button's origin.
        GameObject hover = new GameObject("Hover");
        hover.transform.SetParent(button.transform, false);
        return button.Set("m_textSetter", button.gameObject.AddComponent<ShownText>()).Set("m_backgroundSprite", button.gameObject.AddComponent<tk2dSprite>())
            .Set("m_textSetterBumpNode", button.transform).Set("m_hoverHierarchy", hover);
    }

    /// <summary>
    /// Press down then up on the same button makes one full click. The frame after it lets whatever
    /// the click started run before the caller asserts.
    /// </summary>
    private static void Click(UISelectable button)
    {
        button.PressDown();
        button.PressUp();
        EngineLoop.Frame();
    }

    /// <summary>
    /// Each key is held for exactly one frame and released for one, so n keys take 2n frames and
    /// repeated keys go out as separate down and up pairs.
    /// </summary>
    private static void Type(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            Input.SetKey(key, true);
            EngineLoop.Frame();
            Input.SetKey(key, false);
            EngineLoop.Frame();
        }
    }

    // The edit-text popup prefab: a header, the text field with its keyboard filter, OK and cancel.
    private static GameObject TextPopupPrefab()
    {
        // The popup is built as a prefab. The screen controller gets it through m_changeTextPopup
        // and makes its own instance when rename is pressed.
        return EngineLoop.BuildPrefab("TextPopup", root =>
        {
            TextEditorButton field = Button<TextEditorButton>("Field", root.transform);
            // The field gets a cursor transform, its text mesh, the keyboard filter that turns key
            // presses into text, and a label for the length limit.
            field.Set("m_cursorPosition", Host.Add<Transform>("Cursor", field.transform)).Set("m_textField", Host.Add<tk2dTextMeshMulti>("FieldText", field.transform))
                .Set("m_keyboardInputMask", field.gameObject.AddComponent<TextEditKeyboardInputMask>()).Set("m_maxLengthText", Host.Add<ShownText>("Length", field.transform));
            // The root's children are named Field, OK and Cancel, which are the names InPopup
            // looks up.
            root.AddComponent<EditSingleStringPopup>().Set("m_textEditor", field).Set("m_headerText", Host.Add<ShownText>("Header", root.transform))
                .Set("m_okButton", Button<StandardButton>("OK", root.transform)).Set("m_cancelButton", Button<StandardButton>("Cancel", root.transform));
        });
    }

    private static T InPopup<T>(string name) where T : Component
    {
        // Finds the popup instance in the scene, then a direct child by name. This throws if no
        // popup is open or the child is missing, which shows up as a failing test.
        return Object.FindObjectOfType<EditSingleStringPopup>().transform.Find(name).GetComponent<T>();
    }

    // A ship named Kestrel in the campaign save; on the ship upgrade screen, rename opens the popup,
    // the text field is clicked and "Nova" typed (the field was emptied with backspace first), Return
    // ends typing and OK keeps it: the screen shows it and the save holds it. Typing "x" then
    // cancelling the popup puts the old name back.
    [Fact]
    public void RenamingTheShipKeepsTypedTextOnOkAndTheOldNameOnCancel()
    {
        // A fresh BattleStation scene and cleared key state, so no key held by an earlier test is
        // typed into the field.
        Host.Reset("BattleStation");
        Input.Reset();
        // A new folder under the temp path, unique through its GUID, becomes the save location, so
        // the seeded file is the only campaign save there.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "rename10-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        // The registered build info's first line and the seeded save's m_versionNumberSaveGame are
        // both 9000, so the save carries the build's version number.
        Resources.Register("MainBuildInfo", new TextAsset("9000\nTest\nRELEASE"));
        // The seeded campaign file holds only a version and the ship name Kestrel.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "SpaceCrew_Main_0.dat"),
            "{\"m_versionNumberSaveGame\":9000,\"m_shipUpgradeData\":{\"m_shipName\":\"Kestrel\"}}");

        // A dictionary font holding only the 52 letters, each one unit wide; every character the
        // test types is among them.
        tk2dFontData font = EngineLoop.NewPrefab("Font").AddComponent<tk2dFontData>();
        font.useDictionary = true;
        foreach (char c in "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ")
        {
            font.charDictKeys.Add(c);
            font.charDictValues.Add(new tk2dFontChar { advance = 1 });
        }
        // Built before LoadObjects so the screen can be handed the finished prefab.
        GameObject popupPrefab = TextPopupPrefab();
        // The ship's one slot: its base texture, which the livery photo booth paints from.
        ShipUpgradeEquippableLiveryCatalogueItem plain = ScriptableObject.CreateInstance<ShipUpgradeEquippableLiveryCatalogueItem>().Named("Livery_Plain")
            .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture).Set("m_textureResourcesName", "").Set("m_texture", new Texture2D(4, 4));
        // The campaign's ship spec has this single BaseTexture slot, with no extra keys or
        // substitutions and the plain livery as its default item.
        ShipUpgradeSpecification.ShipSlotSpecification slot = new ShipUpgradeSpecification.ShipSlotSpecification
        {
            m_slotReferenceName = "BaseTexture", m_category = ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture,
            m_defaultAdditionalKeys = new string[0], m_substitutions = new string[0],
        }.Set("m_defaultItem", plain);
        GameMode mode = ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign")
            .Set("m_shipUpgradeSpecification", ScriptableObject.CreateInstance<ShipUpgradeSpecification>().Set("m_shipUpgradeSlots", new[] { slot }));
        ShipUpgradeScreenController screen = null;
        ShownText shipName = null;
        StandardButton rename = null;
        EngineLoop.LoadObjects(() =>
        {
            // One object holds what the screen, popup and save code reach: audio root, pools,
            // version info, languages, save access with its two containers, game state, upgrade
            // catalogue, popups, the interaction stack and the photo booths.
            GameObject systems = new GameObject("SystemPrefab");
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<PoolManager>();
            systems.AddComponent<TexturePool>();
            systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systems.AddComponent<LanguageCatalogue>();
            // Both save containers are components on the same object. They are handed to
            // SaveTypeAccess, whose GetCampaignData later returns the campaign one.
            systems.AddComponent<SaveTypeAccess>().Set("m_systemData", systems.AddComponent<SystemDataContainer>())
                .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            systems.AddComponent<CurrentGameState>();
            systems.AddComponent<ShipUpgradeEquippableCatalogue>();
            systems.AddComponent<UIPopupManager>();
            systems.AddComponent<UIInteractionStack>();
            Host.AddPhotoBooths(systems.transform);

            Transform ui = new GameObject("ShipUpgradeScreen").transform;
            shipName = Host.Add<ShownText>("ShipName", ui);
            rename = Button<StandardButton>("Rename", ui);
            // The controller gets no categories, so only rename and the name label matter here;
            // the text popup prefab is what rename opens.
            screen = Host.Add<ShipUpgradeScreenController>("Controller", ui)
                .Set("m_categories", new ShipUpgradeScreenController.ShipUpgradeCategoryButtonData[0]).Set("m_categoryLayoutGrid", Host.Add<LayoutGrid>("Categories", ui))
                .Set("m_purchaseButtonSelectable", Button<StandardButton>("Install", ui)).Set("m_shipName", shipName).Set("m_shipStatsInfo", Host.Add<ShownText>("Stats", ui))
                .Set("m_changeTextPopup", popupPrefab).Set("m_renameShipButton", rename).Set("m_useShipNameButton", Button<TwoStateButton>("UseShipName", ui));
            // Every other button field the controller reads gets its own StandardButton named
            // after the field.
            foreach (string b in new[] { "m_liveryCustomiseButton", "m_liveryFlipButton", "m_customiseTextButton", "m_customiseTextColourButton" })
                screen.Set(b, Button<StandardButton>(b, ui));
            // The three back and customise event fields each get an interaction hook.
            foreach (string h in new[] { "m_backButtonEvent", "m_customiseButtonEvent", "m_backFromCustomiseButtonEvent" })
                screen.Set(h, Host.Add<UIInteractionFilterHookToEvent>(h, ui));
            foreach (string g in new[] { "m_categoryIsSelectedArea", "m_customiseHierarchy", "m_customiseIsAllowedHierarchy" })
                screen.Set(g, new GameObject(g));
            // The root stays inactive while the game mode, catalogue and save are put in place,
            // and is switched on only after the save has loaded.
            ui.gameObject.SetActive(false);
        });
        // Loaded by the boot scene's catalogue loader, then the slot chosen on the main menu.
        CurrentGameState.Instance.AddGameMode(mode);
        // Language data named Language_Main with no languages, whose font group defaults to the
        // letter font above.
        ProcessedLanguageData texts = ScriptableObject.CreateInstance<ProcessedLanguageData>().Set("m_identifierName", "Language_Main")
            .Set("m_allLanguages", new ProcessedLanguageData.ProcessedLanguage[0])
            .Set("m_fontGroup", ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new[] { font }));
        foreach (CatalogueScriptableObject item in new CatalogueScriptableObject[] { texts, plain, ScriptableObject.CreateInstance<ShipUpgradeLiveryBaseTextureColourGroup>() })
            item.AddToCatalogue();
        // Load reads the seeded file and must report no error.
        SaveDataContainer campaign = SaveTypeAccess.Instance.GetCampaignData();
        Assert.Equal(SaveDataContainer.LoadError.NoError, campaign.Load());
        // Activating the root lets the screen start with the loaded save; one frame later it shows
        // Kestrel.
        screen.transform.parent.gameObject.SetActive(true);
        EngineLoop.Frame();
        Assert.Equal("Kestrel", shipName.Text);

        // Rename opens an instance of the popup prefab, and the field is then clicked to start
        // typing.
        Click(rename);
        TextEditorButton field = InPopup<TextEditorButton>("Field");
        Click(field);
        // Seven backspaces, one for each letter of Kestrel, empty the field.
        Type(Enumerable.Repeat(KeyCode.Backspace, 7).ToArray());
        // Shift is held across both frames of the N press, so it comes out as a capital N.
        Input.SetKey(KeyCode.LeftShift, true);
        Type(KeyCode.N);
        Input.SetKey(KeyCode.LeftShift, false);
        // Return ends typing; the name label already reads Nova before OK is pressed.
        Type(KeyCode.O, KeyCode.V, KeyCode.A, KeyCode.Return);
        Assert.Equal("Nova", shipName.Text);
        // OK closes the popup, so no instance is left in the scene.
        Click(InPopup<StandardButton>("OK"));
        Assert.Null(Object.FindObjectOfType<EditSingleStringPopup>());
        // Saving and loading again shows the name reached the file, not only memory.
        Assert.Equal(SaveDataContainer.SaveError.NoError, campaign.Save());
        Assert.Equal(SaveDataContainer.LoadError.NoError, campaign.Load());
        Assert.Equal("Nova", campaign.GetData().GetShipUpgradeData().GetShipName().GetString());

        // A second rename keeps the current text and types at its end, so x is appended to give
        // Novax.
        Click(rename);
        Click(InPopup<TextEditorButton>("Field"));
        Type(KeyCode.X, KeyCode.Return);
        Assert.Equal("Novax", shipName.Text);
        // Cancel puts the label back to Nova, and the save data still holds Nova.
        Click(InPopup<StandardButton>("Cancel"));
        Assert.Equal("Nova", shipName.Text);
        Assert.Equal("Nova", campaign.GetData().GetShipUpgradeData().GetShipName().GetString());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 13: the screenshot key. ----

    // K starts a grab: the Screenshots folder beside the data folder is made; the engine stand-in
    // renders nothing, so no image is written into it. Without K nothing happens.
    [Fact]
    public void ScreenshotKeyMakesTheScreenshotsFolder()
    {
        // A fresh Mission scene with cleared key state, so K is not already held.
        Host.Reset("Mission");
        Input.Reset();
        // A temporary game folder with Game_Data inside it; Screenshots is expected beside
        // Game_Data, not inside it.
        string game = Path.Combine(Path.GetTempPath(), "shot13-" + System.Guid.NewGuid().ToString("N"));
        Application.dataPath = Path.Combine(game, "Game_Data");
        string shots = Path.Combine(game, "Screenshots");
        EngineLoop.LoadObjects(() => Host.Add<ScreenshotNoStrings>("Screenshot"));
        // Two frames without K must leave no Screenshots folder.
        EngineLoop.Frames(2);
        Assert.False(Directory.Exists(shots));

        // K stays held for both frames and is never released here.
        Input.SetKey(KeyCode.K, true);
        EngineLoop.Frames(2);
        Assert.True(Directory.Exists(shots));
        // The folder exists but holds no file.
        Assert.Empty(Directory.GetFiles(shots));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
