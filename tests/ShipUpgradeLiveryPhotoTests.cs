/*
 * Tests the hub's ship upgrade flow from a new campaign: buying and refunding parts with the hold
 * button, choosing liveries and colour groups, and painting the custom livery. It also covers the
 * booths that render ship and ship-and-crew photos, and a free-look camera driven by gamepad
 * events. The constructor resets the host, gives each test its own save folder and builds the
 * catalogue items. StartCampaign loads the boot systems with those items and makes a new save,
 * OpenShipUpgradeScreen builds and sets up the screen, and OpenPainter walks that screen to the
 * painter. Input goes straight to buttons and filters, and labels are read back through m_labels
 * by name.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;
using Category = ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType;

/// A text field that keeps what it was last given.
public class ShipLabel : TextSetter
{
    /// <summary>
    /// Starts empty, so a label nothing wrote compares as "" rather than null.
    /// </summary>
    public string Text = "";
    /// <summary>
    /// Only the last text given is kept.
    /// </summary>
    public override void SetText(ProcessedLanguageData.ProcessedString text) { Text = text.GetString(); }
}

/// Jobs 11 (ship upgrades), 12 (livery painter) and 13 (photo booth). The boot systems and a new
/// campaign whose ship has a base texture, a weapon pod, hull plating and one art slot; the hub's
/// ship upgrade screen and the livery painter popup as their scene and prefab hold them.
[Collection("engine")]
public class ShipUpgradeLiveryPhotoTests
{
    // ---- The ship's parts: defaults and what the shop sells. ----
    private readonly ShipUpgradeEquippableLiveryCatalogueItem m_plainLivery, m_noArt, m_customArt;
    /// <summary>
    /// Two marks each of weapon pod and hull plating. Mark 1 is each slot's default, and mark 2 is
    /// what the shop sells above it.
    /// </summary>
    private readonly ShipUpgradeEquippableCatalogueItem m_laser1, m_laser2, m_plating1, m_plating2;
    /// <summary>
    /// Grey and red groups, in that order among the catalogue items; the photo test reads a colour
    /// selection of 1 as red.
    /// </summary>
    private readonly ShipUpgradeLiveryBaseTextureColourGroup m_greyColours, m_redColours;

    // ---- What the tests press and read. ----
    private ShipUpgradeScreenController m_screen;
    /// <summary>
    /// Label stores each label under the name it is given, so a second label with the same name
    /// would replace the first here.
    /// </summary>
    private readonly Dictionary<string, ShipLabel> m_labels = new Dictionary<string, ShipLabel>();
    /// <summary>
    /// The grids the screen fills with category and item buttons; tests reach buttons by child
    /// index or by the item shown.
    /// </summary>
    private Transform m_categoryGrid, m_itemGrid;
    private PurchaseEquipButton m_purchaseHold;
    private UISelectable m_customiseLivery;
    private StandardButton m_nextColours;
    private GameObject m_painterPrefab;
    /// <summary>
    /// The booths whose output and material the photo tests read.
    /// </summary>
    private ShipLiveryPhotobooth m_liveryBooth;
    private ShipPhotoBooth m_shipBooth;

    public ShipUpgradeLiveryPhotoTests()
    {
        // A fresh engine first: assets made before the reset would count as destroyed.
        Host.Reset("BattleStation");
        // A save folder of its own: liveries and photos written by one test are not there for the next.
        Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ship9-" + System.Guid.NewGuid().ToString("N"));
        // Created now because the new campaign writes its saves, liveries and photos here.
        System.IO.Directory.CreateDirectory(Application.persistentDataPath);
        Input.Reset();
        // Only this test's key presses and audio events are seen.
        WingroveRoot.ClearLog();
        // The plain livery carries a 4 by 4 texture as the base texture default.
        m_plainLivery = Livery("Livery_Plain", Category.BaseTexture).Set("m_texture", new Texture2D(4, 4));
        // The empty art item is the art slot's default.
        m_noArt = Livery("Livery_NoArt", Category.Livery).Set("m_isEmptyItem", true);
        // The custom art item is the one that leads to the painter; the painter tests find its
        // texture as custom livery A, slot 0.
        m_customArt = Livery("Livery_CustomA0", Category.Livery).Set("m_textureResourcesName", "CUSTOM_A0");
        // One weapon definition: Laser 1 holds one copy of it and Laser 2 holds two.
        WeaponDefinition gun = ScriptableObject.CreateInstance<WeaponDefinition>()
            .Set("m_burstCount", 1).Set("m_fireDelay", 0.5f).Set("m_burstDelay", 0.5f).Set("m_damage", 10f);
        // Prices are 200 and 500 for the pods and 100 and 300 for plating; the trade-in sums below
        // use them.
        m_laser1 = Part("Weapon_Laser1", Category.WeaponStationPod, 200, 1).Set("m_weaponDefinitions", new[] { gun });
        m_laser2 = Part("Weapon_Laser2", Category.WeaponStationPod, 500, 2).Set("m_weaponDefinitions", new[] { gun, gun });
        m_plating1 = Part("Hull_Plating1", Category.HullPlating, 100, 1).Set("m_health", 10);
        m_plating2 = Part("Hull_Plating2", Category.HullPlating, 300, 2).Set("m_health", 25);
        // The red group's colour 1 is red, which the photo test reads from the livery booth's
        // material.
        m_greyColours = ScriptableObject.CreateInstance<ShipUpgradeLiveryBaseTextureColourGroup>().Named("Colours_Grey")
            .Set("m_color1", Color.grey).Set("m_color2", Color.grey).Set("m_color3", Color.white);
        m_redColours = ScriptableObject.CreateInstance<ShipUpgradeLiveryBaseTextureColourGroup>().Named("Colours_Red")
            .Set("m_color1", Color.red).Set("m_color2", Color.black).Set("m_color3", Color.white);
    }

    private static ShipUpgradeEquippableLiveryCatalogueItem Livery(string name, Category category)
    {
        // Unity serialises a string never set as empty.
        return ScriptableObject.CreateInstance<ShipUpgradeEquippableLiveryCatalogueItem>().Named(name)
            .Set("m_category", category).Set("m_textureResourcesName", "").Set("m_icon", new Texture2D(1, 1));
    }

    private static ShipUpgradeEquippableCatalogueItem Part(string name, Category category, int price, int mark)
    {
        // A shop part with category, price, mark number and a 1 by 1 icon.
        return ScriptableObject.CreateInstance<ShipUpgradeEquippableCatalogueItem>().Named(name)
            .Set("m_category", category).Set("m_price", price).Set("m_markNumber", mark).Set("m_icon", new Texture2D(1, 1));
    }

    private static ShipUpgradeSpecification.ShipSlotSpecification Slot(string name, Category category, ShipUpgradeEquippableCatalogueItem item)
    {
        // A slot with its reference name, category and text key "slot_" plus the name, with no
        // extra keys or substitutions and the given default item.
        return new ShipUpgradeSpecification.ShipSlotSpecification
        {
            m_slotReferenceName = name, m_category = category, m_defaultAdditionalKeys = new string[0], m_namedText = "slot_" + name, m_substitutions = new string[0]
        }.Set("m_defaultItem", item);
    }

    private ShipUpgradeSpecification Ship()
    {
        // The single empty random livery group serves both the livery and the text group fields.
        ShipUpgradeSpecification.RandomLiverySetGroup[] nothing = { new ShipUpgradeSpecification.RandomLiverySetGroup
        {
            m_slotReferences = new string[0], m_randomItemsMustMatch = new ShipUpgradeEquippableCatalogueItem[0], m_randomItemsNonMatching = new ShipUpgradeEquippableCatalogueItem[0]
        } };
        // The ship's four slots in order: base texture, weapon pod, hull, art.
        return ScriptableObject.CreateInstance<ShipUpgradeSpecification>().Set("m_shipUpgradeSlots", new[]
        {
            Slot("BaseTexture", Category.BaseTexture, m_plainLivery), Slot("Weapon01", Category.WeaponStationPod, m_laser1),
            Slot("Hull", Category.HullPlating, m_plating1), Slot("Art01", Category.Livery, m_noArt),
        }).Set("m_liverySetGroups", nothing).Set("m_liverySetGroupsText", nothing);
    }

    // ---- The boot systems, then a new campaign as the main menu starts one. ----
    private void StartCampaign(int credits)
    {
        // The main campaign mode with the given starting credits, no crew roles or news, and the
        // ship spec above.
        GameMode mode = ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign")
            .Set("m_roleRequirements", new CrewRoleTypeData[0]).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_startingCredits", credits).Set("m_shipUpgradeSpecification", Ship());
        // English alone, as the default.
        LanguageSelection languages = ScriptableObject.CreateInstance<LanguageSelection>()
            .Set("m_supportedLanguages", new[] { new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_isDefault = true, m_forLanaguages = new SystemLanguage[0] } });
        ProcessedLanguageData text = BootScene.NoTexts("Language_Main");
        // The build's version, which saves carry and loads check.
        Resources.Register("MainBuildInfo", new TextAsset("9000\nTest\nRELEASE"));
        // Every item the loader puts into its catalogues while loading.
        CatalogueScriptableObject[] items = { mode, text, m_plainLivery, m_noArt, m_customArt, m_laser1, m_laser2, m_plating1, m_plating2, m_greyColours, m_redColours };

        EngineLoop.LoadObjects(() =>
        {
            // BootScene builds the loader systems from these items and languages, and the extra
            // components follow on the same object.
            GameObject systems = BootScene.LoaderSystems(items, languages);
            systems.AddComponent<CustomLiveryTextures>();
            systems.AddComponent<ControllerRumble>().Set("m_rumbleMixerStamp", systems.AddComponent<Rumbler>());
            systems.AddComponent<UIPopupManager>();
            systems.AddComponent<UIInteractionStack>();
            AddPhotoBooths(systems.transform);
        });
        // Loading must finish within 100 frames or the test fails here.
        Assert.True(EngineLoop.RunUntil(() => SystemLoader.Instance.IsLoadComplete(), 100));
        // The new game as the main menu makes it, using the mode's starting credits and ship
        // defaults; five frames then let it settle.
        CurrentGameState.Instance.CreateNewSaveGameStandard();
        EngineLoop.Frames(5);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The photo booths under the system prefab, each with its own camera; the booth cameras clear to their own colours.
    private void AddPhotoBooths(Transform systemPrefab)
    {
        // The ship that both the ship booth and the ship-and-crew booth place, with its livery set
        // in photobooth mode.
        GameObject boothShip = EngineLoop.BuildPrefab("PhotoboothShip", ship => ship.AddComponent<ShipGraphics>()
            .Set("m_livery", ship.AddComponent<SetShipLiveryTexture>().Set("m_isPhotobooth", true).Set("m_materialsToUpdate", new Material[0])));
        PhotoBoothManager photoBooths = Host.Add<PhotoBoothManager>("PhotoBooths", systemPrefab);

        // The livery booth clears to blue.
        m_liveryBooth = Booth<ShipLiveryPhotobooth>(photoBooths.transform, Color.blue);
        MeshRenderer baseTexture = Host.Add<MeshRenderer>("BaseTexture", m_liveryBooth.transform);
        // This ShipLivery material is where the photo test reads _Color1.
        baseTexture.sharedMaterial = new Material(Shader.Find("ShipLivery"));
        // Target size 64, with the base texture as its only source and no text meshes or art
        // slots.
        m_liveryBooth.Set("m_targetSize", 64).Set("m_baseTextureRenderer", baseTexture).Set("m_baseTextureSlotName", "BaseTexture")
            .Set("m_textMeshes", new tk2dTextMesh[0]).Set("m_textMeshSlotNames", new string[0])
            .Set("m_artSlots", new Renderer[0]).Set("m_artSlotsSlotNames", new string[0]);

        // The ship-and-crew booth clears to green, the colour the ship-and-crew photo test reads
        // back at a corner pixel.
        ShipAndCrewPhotoBooth shipAndCrew = Booth<ShipAndCrewPhotoBooth>(photoBooths.transform, Color.green);
        shipAndCrew.Set("m_shipGraphicsNode", shipAndCrew.transform).Set("m_shipPrefab", boothShip)
            .Set("m_characterGraphicsNodes", new Transform[0]).Set("m_characterPrefab", EngineLoop.NewPrefab("PhotoboothCharacter"))
            .Set("m_enableWhenCapturing", Host.Add<Light>("CaptureLight", shipAndCrew.transform).gameObject);

        // The ship booth clears to red, the colour read back from the queued ship photo.
        m_shipBooth = Booth<ShipPhotoBooth>(photoBooths.transform, Color.red);
        m_shipBooth.Set("m_shipGraphicsNode", m_shipBooth.transform).Set("m_shipPrefab", boothShip)
            .Set("m_enableWhenCapturing", Host.Add<Light>("CaptureLight", m_shipBooth.transform).gameObject);

        photoBooths.Set("m_shipCrewPhotoBooth", shipAndCrew).Set("m_shipPhotoBooth", m_shipBooth);
    }

    private static T Booth<T>(Transform parent, Color background) where T : Component
    {
        // The booth object is named after its type and gets a camera of its own that clears to one
        // solid colour.
        T booth = Host.Add<T>(typeof(T).Name, parent);
        Camera camera = booth.gameObject.AddComponent<Camera>();
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = background;
        return booth.Set("m_camera", camera);
    }

    private ShipLabel Label(string name, Transform parent)
    {
        ShipLabel label = Host.Add<ShipLabel>(name, parent);
        // Records the label under its name so tests can read it back from m_labels.
        m_labels[name] = label;
        return label;
    }

    private static T Button<T>(string name, Transform parent) where T : TwoStateButton
    {
        T button = Host.Add<T>(name, parent);
        // The collider gives the button an area of 10 by 10.
        button.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
        return button.Set("m_textSetter", Host.Add<ShipLabel>("Text", button.transform)).Set("m_backgroundSprite", Host.Add<tk2dSprite>("Back", button.transform))
            .Set("m_textSetterBumpNode", button.transform).Set("m_hoverHierarchy", Host.Empty("Hover", button.transform));
    }

    private static StandardButton Standard(string name, Transform parent)
    {
        // Like Button but with no collider.
        StandardButton button = Host.Add<StandardButton>(name, parent);
        return button.Set("m_textSetter", Host.Add<ShipLabel>("Text", button.transform)).Set("m_backgroundSprite", Host.Add<tk2dSprite>("Back", button.transform))
            .Set("m_textSetterBumpNode", button.transform).Set("m_hoverHierarchy", Host.Empty("Hover", button.transform));
    }

    private static TwoStateButtonSimpleHierarchy Toggle(string name, Transform parent)
    {
        TwoStateButtonSimpleHierarchy toggle = Host.Add<TwoStateButtonSimpleHierarchy>(name, parent);
        // A toggle with hover and selected children.
        return toggle.Set("m_hoverHierarchy", Host.Empty("Hover", toggle.transform)).Set("m_selectedHierarchy", Host.Empty("Selected", toggle.transform));
    }

    private static MeshRenderer Quad(string name, Transform parent)
    {
        MeshRenderer quad = Host.Add<MeshRenderer>(name, parent);
        // A renderer with an Unlit material, used for icons, the cursor and the canvas.
        quad.sharedMaterial = new Material(Shader.Find("Unlit"));
        return quad;
    }

    private static UIInteractionFilterHookToEvent Hook(string name, Transform parent)
    {
        return Host.Add<UIInteractionFilterHookToEvent>(name, parent);
    }

    private static ScrollableArea Scroll(Transform parent, Transform contents)
    {
        // A 100 by 100 collider as the scroll area and a thumb with a maximum height of 100. The
        // contents transform is both what scrolls and what moves.
        BoxCollider area = Host.Add<BoxCollider>("ScrollArea", parent);
        area.size = new Vector3(100, 100, 1);
        ScrollableThumb thumb = Host.Add<ScrollableThumb>("ScrollThumb", parent).Set("m_thumbSprite", Host.Add<tk2dSlicedSprite>("ThumbSprite", parent))
            .Set("m_thumbCollider", Host.Add<BoxCollider>("ThumbCollider", parent)).Set("m_thumb", Host.Empty("Thumb", parent).transform).Set("m_maxHeight", 100f);
        return Host.Add<ScrollableArea>("Scroll", parent).Set("m_contentsTransform", contents).Set("m_movingNode", contents)
            .Set("m_scrollableAreaCollider", area).Set("m_thumb", thumb);
    }

    // ---- The hub's ship upgrade screen, as its scene holds it. ----
    private void OpenShipUpgradeScreen()
    {
        // One of these is placed under the category grid per category entry, and CategoryButton
        // reads each child's button by index.
        GameObject categoryButton = EngineLoop.BuildPrefab("CategoryButton", root =>
        {
            root.AddComponent<TwoStateButton>().Set("m_textSetter", Host.Add<ShipLabel>("Text", root.transform))
                .Set("m_backgroundSprite", Host.Add<tk2dSprite>("Back", root.transform)).Set("m_textSetterBumpNode", root.transform)
                .Set("m_hoverHierarchy", Host.Empty("Hover", root.transform));
            root.AddComponent<AlertNotificationDisplay>().Set("m_showHierarchy", Host.Empty("Alert", root.transform));
        });
        // Each slot button has a child named Select, which the livery tests click.
        GameObject slotButton = EngineLoop.BuildPrefab("SlotButton", root => root.AddComponent<ShipUpgradeSlotButton>()
            .Set("m_button", Button<TwoStateButton>("Select", root.transform)).Set("m_slotNameText", Host.Add<ShipLabel>("SlotName", root.transform))
            .Set("m_itemNameText", Host.Add<ShipLabel>("ItemName", root.transform)));
        // Each item button carries a ShipUpgradeItemButton, whose GetItem is what ItemButtonFor
        // matches.
        GameObject itemButton = EngineLoop.BuildPrefab("ItemButton", root =>
        {
            TwoStateButtonScrollableArea b = root.AddComponent<TwoStateButtonScrollableArea>().Set("m_textSetter", Host.Add<ShipLabel>("Text", root.transform))
                .Set("m_backgroundSprite", Host.Add<tk2dSprite>("Back", root.transform)).Set("m_textSetterBumpNode", root.transform)
                .Set("m_hoverHierarchy", Host.Empty("Hover", root.transform));
            root.AddComponent<ShipUpgradeItemButton>().Set("m_itemIcon", Quad("Icon", root.transform)).Set("m_button", b)
                .Set("m_equippedHierarchy", Host.Empty("Equipped", root.transform)).Set("m_notEquippedHierarchy", Host.Empty("NotEquipped", root.transform))
                .Set("m_highlightButton", Button<TwoStateButton>("Highlight", root.transform)).Set("m_tmpText", Host.Add<ShipLabel>("Title", root.transform));
        });
        GameObject colourPopup = EngineLoop.NewPrefab("ColourPopup");
        GameObject textPopup = EngineLoop.NewPrefab("TextPopup");
        m_painterPrefab = PainterPrefab();

        EngineLoop.LoadObjects(() =>
        {
            Transform screen = new GameObject("ShipUpgradeScreen").transform;
            // The hub's ship: a model part per slot, and a camera per slot.
            Transform ship = Host.Empty("Ship", screen).transform;
            ShipGraphics graphics = Host.Empty("ShipGraphics", ship).AddComponent<ShipGraphics>();
            graphics.Set("m_livery", graphics.gameObject.AddComponent<SetShipLiveryTexture>().Set("m_materialsToUpdate", new Material[0]));
            Transform cameras = Host.Empty("Cameras", screen).transform;
            foreach (string slot in new[] { "BaseTexture", "Weapon01", "Hull", "Art01" })
            {
                Host.Add<ShipUpgradeSystemReference>("Part" + slot, graphics.transform).Set("m_slotReference", slot);
                // One camera reference per slot, each inactive.
                Host.Add<ShipUpgradeCameraReference>("Camera" + slot, cameras).Set("m_upgradeReference", slot).gameObject.SetActive(false);
            }

            m_categoryGrid = Host.Empty("Categories", screen).transform;
            m_itemGrid = Host.Empty("Items", screen).transform;
            Transform details = Host.Empty("Details", screen).transform;
            StandardButton install = Standard("Install", details);
            // Holding Confirm for 0.5 seconds buys. The install button is its click button, and
            // its price goes to the Price label.
            m_purchaseHold = Host.Add<PurchaseEquipButton>("Hold", details).Set("m_clickButton", install).Set("m_holdButton", UIInteractionStack.PressedButton.ConfirmButton)
                .Set("m_radialSpriteForButtonPress", Host.Add<tk2dRadialSprite>("Radial", details)).Set("m_radialSpriteActive", Host.Add<SetActiveWrapper>("RadialOn", details))
                .Set("m_priceText", Label("Price", details)).Set("m_holdTime", 0.5f).Set("m_audioProgressParameter", new SerialisedParameter { m_parameterLookupName = "PURCHASE_PROGRESS" })
                .Set("m_audioVoice", Host.Add<WingroveAudioVoice>("Voice", details));
            Transform livery = Host.Empty("Livery", screen).transform;
            m_customiseLivery = Button<TwoStateButton>("CustomiseLivery", livery);
            m_nextColours = Standard("NextColours", livery);
            // The colour group selector; m_nextColours steps it to the next group.
            ShipUpgradeColourGroupTypeSelection colours = Host.Add<ShipUpgradeColourGroupTypeSelection>("Colours", livery)
                .Set("m_groupSelectionButton", Button<TwoStateButton>("Groups", livery)).Set("m_customSelectionButton", Button<TwoStateButton>("Custom", livery))
                .Set("m_nextButton", m_nextColours).Set("m_prevButton", Standard("PrevColours", livery)).Set("m_customiseButton", Standard("CustomColours", livery))
                .Set("m_groupColours", new tk2dBaseSprite[] { Host.Add<tk2dSprite>("Group1", livery), Host.Add<tk2dSprite>("Group2", livery), Host.Add<tk2dSprite>("Group3", livery) })
                .Set("m_customColours", new tk2dBaseSprite[] { Host.Add<tk2dSprite>("Custom1", livery), Host.Add<tk2dSprite>("Custom2", livery), Host.Add<tk2dSprite>("Custom3", livery) })
                .Set("m_colourSelectPopup", colourPopup);
            // Three small stat displays with labels Stat0 to Stat2.
            UpgradeableStatDisplaySmall[] stats = Enumerable.Range(0, 3).Select(i => Host.Add<UpgradeableStatDisplaySmall>("Stat" + i, details)
                .Set("m_textValueSetter", Label("Stat" + i, details)).Set("m_tintSprites", new tk2dBaseSprite[0]).Set("m_sprite", Host.Add<tk2dSprite>("StatIcon" + i, details))).ToArray();
            FlashManagerFlashSetting flash = ScriptableObject.CreateInstance<FlashManagerFlashSetting>().Set("m_duration", 1f).Set("m_maxColor", Color.white);

            m_screen = Host.Add<ShipUpgradeScreenController>("Controller", screen);
            colours.Set("m_shipUpgradeScreen", m_screen);
            // The category array order sets the button order: 0 weapons, 1 hull plating, 2 base
            // texture and livery together.
            m_screen.Set("m_categories", new[]
                {
                    new ShipUpgradeScreenController.ShipUpgradeCategoryButtonData { m_categoryFilter = new[] { Category.WeaponStationPod }, m_namedText = "category_weapons" },
                    new ShipUpgradeScreenController.ShipUpgradeCategoryButtonData { m_categoryFilter = new[] { Category.HullPlating }, m_namedText = "category_systems" },
                    new ShipUpgradeScreenController.ShipUpgradeCategoryButtonData { m_categoryFilter = new[] { Category.BaseTexture, Category.Livery }, m_namedText = "category_livery" },
                })
                .Set("m_categoryLayoutGrid", m_categoryGrid.gameObject.AddComponent<LayoutGrid>()).Set("m_categoryButtonPrefab", categoryButton)
                .Set("m_categoryIsSelectedArea", Host.Empty("CategorySelected", screen))
                .Set("m_subCategorySlotLayoutGrid", Host.Add<LayoutGrid>("Slots", screen)).Set("m_subCategorySlotPrefab", slotButton).Set("m_subCategorySlotPrefabLivery", slotButton)
                .Set("m_upgradeSelectLayoutGrid", m_itemGrid.gameObject.AddComponent<LayoutGrid>()).Set("m_upgradeSelectPrefab", itemButton).Set("m_upgradeSelectPrefabLiveryItem", itemButton)
                .Set("m_scrollActiveArea", Scroll(screen, m_itemGrid))
                .Set("m_selectedItemName", Label("ItemName", details)).Set("m_selectedItemDescription", Label("ItemDescription", details))
                .Set("m_selectedItemStats", stats).Set("m_selectedItemStatsParent", Host.Empty("StatsParent", details)).Set("m_selectedItemLayout", Host.Add<LayoutGrid>("DetailsLayout", details))
                .Set("m_purchaseButton", m_purchaseHold).Set("m_purchaseButtonSelectable", install)
                .Set("m_isEquippedHierarchy", Host.Empty("IsEquipped", details)).Set("m_isUnequippedHierarchy", Host.Empty("IsUnequipped", details))
                .Set("m_shipRoot", ship.gameObject).Set("m_cameraRoot", cameras.gameObject).Set("m_previewFlashSetting", flash).Set("m_purchaseFlashSetting", flash)
                .Set("m_standardItemHierarchy", Host.Empty("StandardItem", details)).Set("m_liveryItemHierarchy", Host.Empty("LiveryItem", livery))
                .Set("m_liveryCustomiseButtonHierarchy", Host.Empty("CustomiseAllowed", livery)).Set("m_liveryCustomiseButton", m_customiseLivery)
                .Set("m_liveryFlipButton", Button<TwoStateButton>("Flip", livery)).Set("m_liveryColourableItemHierarchy", Host.Empty("Colourable", livery))
                .Set("m_liveryTextItemHierarchy", Host.Empty("LiveryText", livery)).Set("m_shipName", Label("ShipName", screen)).Set("m_colourableConfigDisplay", colours)
                .Set("m_pixelArtEditorPopup", m_painterPrefab).Set("m_useShipNameButton", Button<TwoStateButton>("UseShipName", livery))
                .Set("m_customiseTextButton", Button<TwoStateButton>("CustomiseText", livery)).Set("m_customiseTextColourButton", Button<TwoStateButton>("CustomiseTextColour", livery))
                .Set("m_changeTextPopup", textPopup).Set("m_renameShipButton", Button<TwoStateButton>("Rename", screen)).Set("m_currentText", Label("CurrentText", livery))
                .Set("m_singleColourSelectPopup", colourPopup).Set("m_shipStatsInfo", Label("ShipStats", screen))
                .Set("m_backButtonEvent", Hook("Back", screen)).Set("m_customiseButtonEvent", Hook("Customise", screen)).Set("m_backFromCustomiseButtonEvent", Hook("BackFromCustomise", screen))
                .Set("m_customiseHierarchy", Host.Empty("Customising", screen)).Set("m_customiseIsAllowedHierarchy", Host.Empty("CustomiseIsAllowed", screen))
                .Set("m_shipGraphics", graphics).Set("m_installButtonTextStandard", "button_install").Set("m_installButtonTextRefund", "button_refund")
                .Set("m_dualFilterAutopress", Host.Add<UIInteractionFilterStandardControllerAutopressDualFilter>("Autopress", screen));
        });
        // The hub's flow sets the screen up once the hub has loaded.
        m_screen.SetUpInitial();
        EngineLoop.Frames(2);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- The livery painter popup, as its prefab holds it. ----
    private GameObject PainterPrefab()
    {
        // The state lays out one tool button per tool info entry.
        GameObject toolButton = EngineLoop.BuildPrefab("ToolButton", root => root.AddComponent<CustomLiveryTool>()
            .Set("m_activeHierarchy", Host.Empty("Active", root.transform)).Set("m_sprite", Host.Add<tk2dSprite>("Sprite", root.transform))
            .Set("m_hoverHierarchy", Host.Empty("Hover", root.transform)));
        // A single white pixel as the brush stamp; Apply commits the SetPixel.
        Texture2D dot = new Texture2D(1, 1);
        dot.SetPixel(0, 0, Color.white);
        dot.Apply();
        return EngineLoop.BuildPrefab("LiveryPainter", root =>
        {
            Transform t = root.transform;
            CustomLiveryCanvasState state = root.AddComponent<CustomLiveryCanvasState>();
            Transform cursorMove = Host.Empty("CursorMove", t).transform;
            CustomLiveryCursor cursor = Host.Add<CustomLiveryCursor>("Cursor", t).Set("m_activeHierarchy", Host.Empty("CursorOn", t)).Set("m_previewHierarchy", Host.Empty("Preview", t))
                .Set("m_moveTransform", cursorMove).Set("m_renderer", Quad("CursorQuad", t)).Set("m_toolSprite", Host.Add<tk2dSprite>("ToolSprite", t));
            SliderBar Slider(string name) => Host.Add<SliderBar>(name, t).Set("m_handle", Host.Empty(name + "Handle", t).transform);
            // The picker's GetColor is what the eyedropper test reads.
            CustomLiveryColorPicker picker = Host.Add<CustomLiveryColorPicker>("Picker", t).Set("m_hueSlider", Slider("Hue")).Set("m_satSlider", Slider("Sat"))
                .Set("m_valSlider", Slider("Val")).Set("m_tintSprite", Host.Add<tk2dSlicedSprite>("Tint", t))
                .Set("m_saturationRenderer", Quad("SatBar", t)).Set("m_valueRenderer", Quad("ValBar", t));
            // Eight recent colour swatches named Swatch0 to Swatch7; tests use Swatch1 as red and
            // Swatch2 as green.
            CustomLiveryRecentColour[] swatches = Enumerable.Range(0, 8).Select(i => Host.Add<CustomLiveryRecentColour>("Swatch" + i, t)
                .Set("m_sprite", Host.Add<tk2dSprite>("SwatchSprite" + i, t)).Set("m_activeHierarchy", Host.Empty("SwatchOn" + i, t)).Set("m_hoverHierarchy", Host.Empty("SwatchHover" + i, t))).ToArray();
            CustomLiveryColorSelect select = Host.Add<CustomLiveryColorSelect>("ColourSelect", t).Set("m_canvasState", state).Set("m_recentColours", swatches).Set("m_colorPicker", picker);

            // The canvas: 6.4 by 3.2 units for the 64 by 32 pixel livery, with the gamepad cursor's filter.
            CustomLiveryCanvas canvas = Host.Add<CustomLiveryCanvas>("Canvas", t).Set("m_canvasState", state).Set("m_colorSelect", select).Set("m_cursor", cursor);
            // 6.4 by 3.2 units over 64 by 32 pixels is 0.1 unit a pixel.
            canvas.transform.localScale = new Vector3(6.4f, 3.2f, 1);
            GameObject min = Host.Empty("Min", t), max = Host.Empty("Max", t);
            // The min and max corners sit half the canvas size either side of the origin, so the
            // canvas is centred there.
            min.transform.localPosition = new Vector3(-3.2f, -1.6f, 0);
            max.transform.localPosition = new Vector3(3.2f, 1.6f, 0);
            Host.Add<UIFilterCanvasPixelArtEditor>("GamepadCanvas", t).Set("m_centreTransform", canvas.transform).Set("m_worldMin", min.transform)
                .Set("m_worldMax", max.transform).Set("m_canvas", canvas).Set("m_movementSpeed", 5f);

            // The brush has tool size 1 and paints one pixel. The buttons named Save, Cancel,
            // Undo, Fill, Eraser and Eyedropper are what Part finds.
            state.Set("m_meshRenderers", Quad("CanvasQuad", t)).Set("m_alphaBackground", Host.Empty("Alpha", t).transform)
                .Set("m_toolInformation", new[] { new CustomLiveryCanvasState.ToolInfo { m_stamp = dot, m_spriteName = "brush_1", m_toolSize = 1 } })
                .Set("m_toolButtonPrefab", toolButton).Set("m_toolLayout", Host.Add<LayoutGrid>("Tools", t)).Set("m_cursor", cursor).Set("m_colorSelect", select)
                .Set("m_saveCloseButton", Button<TwoStateButton>("Save", t)).Set("m_cancelButton", Button<TwoStateButton>("Cancel", t))
                .Set("m_undoButton", Button<TwoStateButton>("Undo", t)).Set("m_fillButton", Toggle("Fill", t)).Set("m_eraserSelectable", Button<TwoStateButton>("Eraser", t))
                .Set("m_colourPickerSelectable", Toggle("Eyedropper", t)).Set("m_colourPickerSpriteName", "eyedropper").Set("m_fillBucketSpriteName", "bucket")
                .Set("m_toolsControlsGamepad", Host.Empty("ToolsControls", t)).Set("m_canvasControlsGamepad", Host.Empty("CanvasControls", t))
                .Set("m_switchToCanvasHook", Hook("ToCanvas", t)).Set("m_switchToToolsHook", Hook("ToTools", t)).Set("m_undoHook", Hook("UndoHook", t));
        });
    }

    // ---- Input: what the screen's buttons and filters receive from the interaction stack. ----
    private static void Click(UISelectable button)
    {
        button.PressDown();
        button.PressUp();
        EngineLoop.Frame();
    }

    private static UIInteractionStack.ButtonInputEvent Confirm(UIInteractionStack.ButtonPressType type)
    {
        return new UIInteractionStack.ButtonInputEvent { m_buttonPressed = UIInteractionStack.PressedButton.ConfirmButton, m_actionType = type };
    }

    private static void Hold(PurchaseEquipButton hold, float seconds)
    {
        // Press down, then one frame and a Held event per FrameTime step from 0 to seconds
        // inclusive, then Release and a frame. 0.6 seconds outlasts the 0.5-second hold time.
        hold.SendButtonEvent(Confirm(UIInteractionStack.ButtonPressType.PressDown));
        for (float t = 0; t <= seconds; t += EngineLoop.FrameTime)
        {
            EngineLoop.Frame();
            hold.SendButtonEvent(Confirm(UIInteractionStack.ButtonPressType.Held));
        }
        hold.SendButtonEvent(Confirm(UIInteractionStack.ButtonPressType.Release));
        EngineLoop.Frame();
    }

    private TwoStateButton CategoryButton(int index) => m_categoryGrid.GetChild(index).GetComponent<TwoStateButton>();

    private UISelectable ItemButtonFor(ShipUpgradeEquippableCatalogueItem item)
    {
        // Single throws unless exactly one item button shows the item, so the item must be listed
        // once in the open category.
        return m_itemGrid.GetComponentsInChildren<ShipUpgradeItemButton>().Single(b => b.GetItem() == item).GetComponent<UISelectable>();
    }

    /// <summary>
    /// The campaign data in memory, without loading.
    /// </summary>
    private SaveData Campaign => SaveTypeAccess.Instance.GetCampaignData().GetData();

    private ShipUpgradeData SavedShip()
    {
        // Loads the campaign from its file, asserting no error, so the ship data returned is what
        // Save wrote.
        Assert.Equal(SaveDataContainer.LoadError.NoError, SaveTypeAccess.Instance.GetCampaignData().Load());
        return Campaign.GetShipUpgradeData();
    }

    // ---- Job 11: ship upgrades. ----

    [Fact]
    public void BuyingABetterWeaponPodTradesInTheOldOneAndIsSavedIntoTheShip()
    {
        StartCampaign(1000);
        OpenShipUpgradeScreen();

        Click(CategoryButton(0));
        // Price label: 400 = 500 − 200 / 2.
        Click(ItemButtonFor(m_laser2));
        // 500 for the new pod, less half the 200 of the one fitted.
        Assert.Equal("400", m_labels["Price"].Text);
        // The unequipped marker shows before the purchase.
        Assert.True(m_screen.transform.parent.Find("Details/IsUnequipped").gameObject.activeSelf);

        Hold(m_purchaseHold, 0.6f);
        // 1000 − 400 leaves 600, and the pod is fitted both in the save data and on the hub ship.
        Assert.Equal(600, Campaign.GetCredits());
        Assert.Same(m_laser2, Campaign.GetShipUpgradeData().GetUpgrade("Weapon01"));
        Assert.Same(m_laser2, m_screen.transform.parent.Find("Ship/ShipGraphics/PartWeapon01").GetComponent<ShipUpgradeSystemReference>().GetUpgrade());
        Assert.True(m_screen.transform.parent.Find("Details/IsEquipped").gameObject.activeSelf);
        Assert.Contains("SHIP_UPGRADE_INSTALL", WingroveRoot.PostedEventNames);

        // After saving, the reloaded file names Weapon_Laser2 in slot Weapon01.
        SaveTypeAccess.Instance.GetCampaignData().Save();
        Assert.Equal("Weapon_Laser2", SavedShip().GetUpgrade("Weapon01").name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ChoosingALiveryOrAColourGroupInstallsItAtOnceAndFree()
    {
        StartCampaign(1000);
        OpenShipUpgradeScreen();

        // The livery category opens on its first slot, the base texture; its colour groups step on.
        Click(CategoryButton(2));
        // The new campaign dealt a colour selection. With two groups, next steps it on and wraps,
        // e.g. 1 becomes 0.
        int dealt = int.Parse(Campaign.GetShipUpgradeData().GetExtraInfo("BaseTexture", "ColorSelection"));
        Click(m_nextColours);
        Assert.Equal(((dealt + 1) % 2).ToString(), Campaign.GetShipUpgradeData().GetExtraInfo("BaseTexture", "ColorSelection"));

        // The art slot's buttons: picking the custom art installs it without a purchase.
        Click(m_screen.transform.parent.Find("Slots").GetChild(1).Find("Select").GetComponent<UISelectable>());
        Click(ItemButtonFor(m_customArt));
        Assert.Same(m_customArt, Campaign.GetShipUpgradeData().GetUpgrade("Art01"));
        // Credits stay at 1000, and customising is now allowed.
        Assert.Equal(1000, Campaign.GetCredits());
        Assert.True(m_customiseLivery.transform.parent.Find("CustomiseAllowed").gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnUpgradeYouCannotAffordCannotBeHeldToBuyButACheaperOneRefunds()
    {
        StartCampaign(100);
        OpenShipUpgradeScreen();

        Click(CategoryButton(0));
        // Laser 2 costs 400 net, more than the 100 held, so holding leaves Laser 1 fitted and the
        // credits unchanged.
        Click(ItemButtonFor(m_laser2));
        Hold(m_purchaseHold, 0.6f);
        Assert.Same(m_laser1, Campaign.GetShipUpgradeData().GetUpgrade("Weapon01"));
        Assert.Equal(100, Campaign.GetCredits());

        // Hull plating 2 costs 300 less 50 traded in: too dear. Selling back to plating 1 from 2 is a refund.
        Campaign.GetShipUpgradeData().SetUpgrade("Hull", m_plating2);
        Click(CategoryButton(1));
        Click(ItemButtonFor(m_plating1));
        // Plating 1 costs 100 and trading in plating 2 returns half of 300, which is 150. The
        // label shows 50, and credits go from 100 to 150.
        Assert.Equal("50", m_labels["Price"].Text);
        Hold(m_purchaseHold, 0.6f);
        Assert.Equal(150, Campaign.GetCredits());
        Assert.Same(m_plating1, Campaign.GetShipUpgradeData().GetUpgrade("Hull"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 12: livery painter. ----

    private CustomLiveryCanvasState OpenPainter()
    {
        // Livery category, art slot, custom art, then customise. The painter is made under the
        // popup manager, and null comes back if it did not open.
        Click(CategoryButton(2));
        Click(m_screen.transform.parent.Find("Slots").GetChild(1).Find("Select").GetComponent<UISelectable>());
        Click(ItemButtonFor(m_customArt));
        Click(m_customiseLivery);
        return UIPopupManager.Instance.GetComponentInChildren<CustomLiveryCanvasState>();
    }

    private static UISelectable Part(CustomLiveryCanvasState painter, string name)
    {
        // Searches inactive children too; First throws if no selectable has that name.
        return painter.GetComponentsInChildren<UISelectable>(true).First(s => s.name == name);
    }

    // The gamepad cursor starts at the canvas centre; each digital stick step moves it one pixel, then Confirm paints.
    private static void PaintAt(CustomLiveryCanvasState painter, int stepsRight, int stepsUp)
    {
        // The stick event moves the cursor, Confirm down and up paints, and the opposite stick
        // event brings the cursor back. Every call therefore starts from the centre pixel (32,
        // 16): (-32, -16) paints corner (0, 0), and (2, 0) paints (34, 16).
        UIFilterCanvasPixelArtEditor pad = painter.GetComponentInChildren<UIFilterCanvasPixelArtEditor>();
        pad.SendAxisEvent(new UIInteractionStack.AxisInputEvent { m_axis = UIInteractionStack.StandardAxis.LeftStickDigitalOnly, m_axisValue = new Vector2(stepsRight, stepsUp), m_axisValueRepeat = true });
        pad.SendButtonEvent(Confirm(UIInteractionStack.ButtonPressType.PressDown));
        pad.SendButtonEvent(Confirm(UIInteractionStack.ButtonPressType.Release));
        pad.SendAxisEvent(new UIInteractionStack.AxisInputEvent { m_axis = UIInteractionStack.StandardAxis.LeftStickDigitalOnly, m_axisValue = new Vector2(-stepsRight, -stepsUp), m_axisValueRepeat = true });
        EngineLoop.Frame();
    }

    /// <summary>
    /// The custom livery texture for A, slot 0, which the painter edits.
    /// </summary>
    private static Texture2D Livery() => CustomLiveryTextures.Instance.GetCustomLivery("A", 0);

    /// <summary>
    /// Counts pixels exactly equal to the colour.
    /// </summary>
    private static int Count(Texture2D texture, Color colour) => texture.GetPixels().Count(c => c == colour);

    [Fact]
    public void PaintingTheCustomLiveryWithTheBrushAndSavingWritesItsSlot()
    {
        StartCampaign(1000);
        OpenShipUpgradeScreen();
        CustomLiveryCanvasState painter = OpenPainter();
        Assert.NotNull(painter);

        // The recent colours start with the defaults: white, red, green...
        Click(Part(painter, "Swatch1"));
        PaintAt(painter, 0, 0);
        // The centre pixel turns red, and no other pixel does.
        Assert.Equal(Color.red, Livery().GetPixel(32, 16));
        Assert.Equal(1, Count(Livery(), Color.red));

        // Save closes the painter and writes the PNG for slot A0.
        Click(Part(painter, "Save"));
        Assert.Null(UIPopupManager.Instance.GetComponentInChildren<CustomLiveryCanvasState>());
        Texture2D saved = new Texture2D(4, 4);
        // LoadImage replaces the 4 by 4 size with the PNG's own.
        Assert.True(saved.LoadImage(FileSystem.ReadAllBytes("SpaceCrew_CustomLivery_A0.png")));
        // Pixel arrays run row by row, so row 16, column 32 of a 64-wide image is at 16 × 64 + 32
        // = 1056.
        Assert.Equal(new Color32(255, 0, 0, 255), saved.GetPixels32()[16 * 64 + 32]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FillUndoEyedropperAndEraserEachChangeOnlyWhatTheyShould()
    {
        StartCampaign(1000);
        OpenShipUpgradeScreen();
        CustomLiveryCanvasState painter = OpenPainter();
        Click(Part(painter, "Swatch1"));
        PaintAt(painter, 0, 0);

        // Fill in green from a corner: every clear pixel joined to it, not the red one.
        Click(Part(painter, "Fill"));
        Click(Part(painter, "Swatch2"));
        // From corner (0, 0), the fill turns 64 × 32 − 1 = 2047 pixels green, all but the red one.
        PaintAt(painter, -32, -16);
        Assert.Equal(64 * 32 - 1, Count(Livery(), Color.green));
        Assert.Equal(Color.red, Livery().GetPixel(32, 16));

        // Undo takes the fill back, and only the fill.
        Click(Part(painter, "Undo"));
        // After undo there is no green, and the single red pixel remains.
        Assert.Equal(0, Count(Livery(), Color.green));
        Assert.Equal(1, Count(Livery(), Color.red));

        // The eyedropper picks red up where the mouse presses, then hands back to the brush, which paints red.
        Click(Part(painter, "Fill"));
        Click(Part(painter, "Eyedropper"));
        CustomLiveryCanvas canvas = painter.GetComponentInChildren<CustomLiveryCanvas>();
        // Texture coordinates (32.5/64, 16.5/32) land in the middle of pixel (32, 16), the red
        // one.
        UISelectable.InteractionData onRedPixel = new UISelectable.InteractionData(Vector3.zero) { m_texCoord = new Vector2(32.5f / 64, 16.5f / 32) };
        canvas.PressDown(onRedPixel);
        canvas.PressUp(onRedPixel);
        Assert.Equal(Color.red, painter.GetComponentInChildren<CustomLiveryColorPicker>().GetColor());
        // The brush now paints red at (34, 16).
        PaintAt(painter, 2, 0);
        Assert.Equal(Color.red, Livery().GetPixel(34, 16));

        // The eraser clears a pixel back to transparent.
        Click(Part(painter, "Eraser"));
        // Erasing the centre leaves only the red at (34, 16) and a transparent centre.
        PaintAt(painter, 0, 0);
        Assert.Equal(1, Count(Livery(), Color.red));
        Assert.Equal(0f, Livery().GetPixel(32, 16).a);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CancellingThePainterPutsTheLiveryBackAndWritesNothing()
    {
        StartCampaign(1000);
        OpenShipUpgradeScreen();
        CustomLiveryCanvasState painter = OpenPainter();
        Click(Part(painter, "Swatch1"));
        PaintAt(painter, 0, 0);

        // Cancel closes the painter, clears the red pixel from the livery and writes no PNG.
        Click(Part(painter, "Cancel"));
        Assert.Null(UIPopupManager.Instance.GetComponentInChildren<CustomLiveryCanvasState>());
        Assert.Equal(0, Count(Livery(), Color.red));
        Assert.False(FileSystem.Exists("SpaceCrew_CustomLivery_A0.png"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 13: photo booth. ----

    [Fact]
    public void QueuedShipPhotosAreAnsweredInTurnWithRenderTexturesAfterTheirLivery()
    {
        StartCampaign(1000);
        ShipUpgradeData ours = Campaign.GetShipUpgradeData();
        // A copy of our ship data whose base texture uses colour selection 1.
        ShipUpgradeData other = new ShipUpgradeData(ours);
        other.SetExtraInfo("BaseTexture", "ColorSelection", "1");

        // Both photos are asked for at once; the first is not ready yet and the ship booth is
        // busy.
        TexturePool.ActiveTexture first = ours.GetPhoto();
        TexturePool.ActiveTexture second = other.GetPhoto();
        Assert.False(first.IsReady());
        Assert.True(m_shipBooth.IsProcessing());
        // The first becomes ready within 20 frames while the second waits, then the second
        // follows.
        Assert.True(EngineLoop.RunUntil(() => first.IsReady(), 20));
        Assert.False(second.IsReady());
        Assert.True(EngineLoop.RunUntil(() => second.IsReady(), 20));

        // Ship photos are 512 by 256.
        Assert.Equal(new Vector2(512, 256), new Vector2(first.GetRenderTexture().width, first.GetRenderTexture().height));
        // ReadPixels copies from the active render texture; the pixel read is the ship booth's red
        // clear colour.
        RenderTexture.active = second.GetRenderTexture();
        Texture2D read = new Texture2D(512, 256);
        read.ReadPixels(new Rect(0, 0, 512, 256), 0, 0);
        RenderTexture.active = null;
        Assert.Equal(Color.red, read.GetPixel(100, 100));
        // The other ship's livery was drawn with the second colour group.
        Assert.True(other.GetLiveryTexture(1f).IsReady());
        // The livery booth's material last held red as colour 1, which is the red group's, so
        // selection 1 picked the second group.
        Assert.Equal(Color.red, m_liveryBooth.GetComponentInChildren<MeshRenderer>().sharedMaterial.GetColor("_Color1"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheShipAndCrewPhotoIsWrittenForTheSlotAndReadBack()
    {
        StartCampaign(1000);
        PhotoBoothManager.Instance.UpdateShipAndCrewPhoto();
        // A second request while one is being taken is dropped.
        PhotoBoothManager.Instance.UpdateShipAndCrewPhoto();
        // Waits up to 30 frames for the manager to finish.
        Assert.True(EngineLoop.RunUntil(() => !PhotoBoothManager.Instance.IsProcessing(), 30));

        // The photo file is named by the current save slot.
        int slot = SaveTypeAccess.Instance.GetCampaignData().GetCurrentSlot();
        Assert.True(FileSystem.Exists("SpaceCrew_ShipAndCrewPhoto_" + slot + ".png"));
        Texture2D photo = PhotoBoothManager.Instance.LoadShipAndCrewPhoto(slot);
        // Width 256, and the pixel at (10, 10) is the booth's green clear colour.
        Assert.Equal(256, photo.width);
        Assert.Equal(Color.green, photo.GetPixel(10, 10));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FreeLookCameraFliesFromTheGamepadWhileEnabledAndOnlyThen()
    {
        // This test runs in a fresh Mission scene, replacing the BattleStation one the constructor
        // set up.
        Host.Reset("Mission");
        FreeLookCamera freeLook = null;
        UIInteractionFilterFreeLookCameraGamepad pad = null;
        Camera ui = null;
        Cinemachine.CinemachineVirtualCamera virtualCamera = null;
        EngineLoop.LoadObjects(() =>
        {
            ui = Host.Add<Camera>("UICamera");
            virtualCamera = Host.Add<Cinemachine.CinemachineVirtualCamera>("FreeLookVirtualCamera");
            // Top speed 1, acceleration 60 and no damping.
            freeLook = Host.Add<FreeLookCamera>("FreeLook").Set("m_enableHierarchy", new GameObject("FreeLookOn")).Set("m_controls", new GameObject("Controls"))
                .Set("m_virtualCamera", virtualCamera).Set("m_maxVelocity", 1f).Set("m_maxBoostVelocity", 2f).Set("m_slowVelocity", 0.5f)
                .Set("m_acceleration", 60f).Set("m_velocityDamping", 0f).Set("m_lookSensitivity", 1f).Set("m_fovDefault", 50f);
            pad = Host.Add<UIInteractionFilterFreeLookCameraGamepad>("FreeLookPad").Set("m_freeLook", freeLook);
        });
        // The UI camera is the one free look switches off and back on.
        freeLook.SetCameras(new[] { ui });
        UIInteractionStack.AxisInputEvent forward = new UIInteractionStack.AxisInputEvent { m_axis = UIInteractionStack.StandardAxis.LeftStick, m_axisValue = new Vector2(0, 1) };

        // While free look is off, stick input leaves the virtual camera at the origin.
        pad.SendAxisEvent(forward);
        EngineLoop.Frame();
        Assert.Equal(Vector3.zero, virtualCamera.transform.position);

        // Turning free look on shows its hierarchy and hides the cursor.
        freeLook.SetEnabled(true);
        Assert.True(GameObject.Find("FreeLookOn").activeSelf);
        Assert.False(Cursor.visible);
        pad.SendAxisEvent(forward);
        EngineLoop.Frame();
        // One frame of forward stick moves the camera beyond 0.9 along z.
        Assert.True(virtualCamera.transform.position.z > 0.9f);
        // The side action button turns the UI camera off.
        pad.SendButtonEvent(new UIInteractionStack.ButtonInputEvent { m_buttonPressed = UIInteractionStack.PressedButton.SideActionButton, m_actionType = UIInteractionStack.ButtonPressType.PressDown });
        Assert.False(ui.enabled);

        // Turning free look off brings back the UI camera and the cursor.
        freeLook.SetEnabled(false);
        Assert.True(ui.enabled);
        Assert.True(Cursor.visible);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
