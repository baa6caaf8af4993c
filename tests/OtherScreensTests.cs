/*
 * Engine tests for four screens: the how-to-play guide, the demo menu with its end slate, the hub
 * TV ticker and the end-game victory show. Each test first calls LoadSystems to build the system
 * objects, then LoadCatalogues to register a small campaign and English text table, then builds
 * its screen inside EngineLoop.LoadObjects. It then drives the screen by button presses, screen
 * changes or frames. The order matters because Screen parents new screens under
 * UIScreenManager.Instance, which LoadSystems creates. Results are read back through Label, which
 * keeps the last string it was given, and through text-mesh glyph counts. Every test ends by
 * checking that the engine loop raised no exceptions.
 */
using System;
using System.IO;
using System.Linq;
using JalreFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;

/// Job 6, other screens: the how-to-play guide, the demo menu and end slate, the hub's TV news
/// ticker and the end-game victories. The systems the screens run on are created as the boot scene
/// leaves them (photo booths included); the screens as their scenes hold them.
[Collection("engine")]
public class OtherScreensTests
{
    /// <summary>
    /// The boot scene's plain livery, kept in a field so LoadCatalogues registers the same livery
    /// instance that BootScene.PlainShip is built around.
    /// </summary>
    private readonly ShipUpgradeEquippableLiveryCatalogueItem m_plainLivery;
    /// <summary>
    /// One font shared by every text mesh and by the text table; its fixed metrics make glyph
    /// counts and item heights predictable.
    /// </summary>
    private readonly tk2dFontData m_font;

    /// <summary>
    /// xUnit makes a new instance for each test, so this setup runs before every test. The host
    /// goes back to the main menu scene, and the audio event log is emptied so each test's
    /// event-name asserts see only its own events.
    /// </summary>
    public OtherScreensTests()
    {
        Host.Reset("MainMenu");
        WingroveRoot.ClearLog();
        // A folder under the temp path that is unique per instance, so saves written in one test
        // are not found by another.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "scr6b-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        m_plainLivery = BootScene.PlainLivery();
        m_font = Font();
    }

    // ---- scene helpers -------------------------------------------------------------------------

    // A font whose every character is a 10 x 10 box hanging down from its origin, 10 wide a step.
    private static tk2dFontData Font()
    {
        tk2dFontData font = EngineLoop.NewPrefab("Font").AddComponent<tk2dFontData>();
        font.lineHeight = 12f;
        // All 256 character codes, space included, get the same box from (0,0) to (10,-10). Each
        // drawn character is therefore one quad of four vertices, and every line of text is 10
        // high. Glyphs and the item-height asserts depend on this.
        font.chars = Enumerable.Range(0, 256).Select(c => new tk2dFontChar { p0 = Vector3.zero, p1 = new Vector3(10, -10, 0), advance = 10f }).ToArray();
        return font;
    }

    // The systems, as the boot scene's system prefab holds them, and the photo booths under it.
    private void LoadSystems()
    {
        // All system components go on one object, so the ones that point at each other can be
        // wired in place: the scene loader with its loading indicator, and the save access with
        // its system and campaign containers.
        EngineLoop.LoadObjects(() =>
        {
            GameObject systems = new GameObject("SystemPrefab");
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<PoolManager>();
            systems.AddComponent<TexturePool>();
            // Both release-flag lists are given empty arrays rather than left unset.
            systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systems.AddComponent<LanguageCatalogue>();
            systems.AddComponent<ShipUpgradeEquippableCatalogue>();
            systems.AddComponent<TVStudioCatalogue>();
            systems.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", systems.AddComponent<LoadingIndicator>());
            systems.AddComponent<SaveTypeAccess>()
                .Set("m_systemData", systems.AddComponent<SystemDataContainer>())
                .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            systems.AddComponent<CurrentGameState>();
            systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<UIScreenManager>();
            // The photo booths are parented under the systems object. The render textures that the
            // menu hologram and end-game photos are expected to show are produced under these
            // systems.
            Host.AddPhotoBooths(systems.transform);
        });
    }

    // What the catalogue loader and language selection leave: the campaign (no crew required, its
    // first mission fixed, one champion), the plain ship and English text.
    private MissionData LoadCatalogues(params (string key, string text)[] strings)
    {
        // The mission data is returned so the demo test can check that Play makes it the current
        // mission.
        MissionData first = ScriptableObject.CreateInstance<MissionData>();
        CampaignMissionData m = ScriptableObject.CreateInstance<CampaignMissionData>().Set("m_missionData", first);
        // This reference differs from "FinalMission", the only entry in the end-game endings list,
        // so completing this mission shows no victory there.
        m.m_uniqueReference = "C01_M01";
        m.m_missionCompletionsRequired = new string[0];
        m.m_dontShowIfComplete = new string[0];
        PhasmidChampionData champion = ScriptableObject.CreateInstance<PhasmidChampionData>()
            .Set("m_uniqueIdentifier", "Champ_Queen").Set("m_championName", "champ_queen");
        GameMode mode = ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign")
            .Set("m_roleRequirements", new CrewRoleTypeData[0]).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_campaignData", ScriptableObject.CreateInstance<CampaignData>().Set("m_allMissions", new[] { m }).Set("m_allChampions", new[] { champion }))
            .Set("m_shipUpgradeSpecification", BootScene.PlainShip(m_plainLivery).Set("m_playerShipNameFormat", "ship_name_{0}").Set("m_maxShipNames", 1));
        // Registers the game mode, the livery, a livery colour group and the English text table.
        // The caller's strings are joined with the ship_name_0 entry, so every test has the ship
        // name even when it passes no strings.
        foreach (CatalogueScriptableObject item in new CatalogueScriptableObject[] { mode, m_plainLivery, ScriptableObject.CreateInstance<ShipUpgradeLiveryBaseTextureColourGroup>().Named("LiveryColours_Plain"), BootScene.Texts("Language_Main", strings.Concat(new[] { ("ship_name_0", "Endeavour") }).ToArray(), m_font) })
        {
            item.AddToCatalogue();
        }
        // English is selected after the loop, so the text table is already in the catalogue when
        // it is picked.
        BootScene.UseEnglish();
        return first;
    }

    /// <summary>
    /// The false argument parents the object without keeping its world position, so it sits at its
    /// parent's origin. The active flag lets prefabs start with hidden children such as hover
    /// highlights or win cameras.
    /// </summary>
    private static GameObject Child(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    private tk2dTextMesh TextMesh(string name, Transform parent)
    {
        return Child(name, parent).AddComponent<tk2dTextMesh>().Set("m_font", m_font);
    }

    /// <summary>
    /// Screens are parented to the UIScreenManager singleton, so LoadSystems must have run first.
    /// The active flag sets whether the screen starts shown.
    /// </summary>
    private static UIScreen Screen(string name, bool active)
    {
        UIScreen screen = Host.Add<UIScreen>(name, UIScreenManager.Instance.transform);
        screen.gameObject.SetActive(active);
        return screen;
    }

    /// A text setter that keeps what it was given, standing where a scene's text mesh would.
    public class Label : TextSetter
    {
        /// <summary>
        /// The last string passed to SetText; it stays null until SetText is called.
        /// </summary>
        public string Text;

        public override void SetText(ProcessedLanguageData.ProcessedString text)
        {
            Text = text.GetString();
        }
    }

    /// <summary>
    /// The true argument also finds a Label on an inactive child. GetComponentInChildren checks the
    /// component's own object first, so a row whose root holds a Label reports that Label.
    /// </summary>
    private static string TextOf(Component c)
    {
        return c.GetComponentInChildren<Label>(true).Text;
    }

    // ---- How to play ---------------------------------------------------------------------------

    private static HowToPlayInfoSection Page(string reference, string title, params HowToPlayInfoSection.InfoItem[] items)
    {
        HowToPlayInfoSection page = ScriptableObject.CreateInstance<HowToPlayInfoSection>();
        page.m_jumpToReference = reference;
        page.m_titleText = title;
        page.m_allItems = items;
        return page;
    }

    /// <summary>
    /// Text and link default to null for items, such as images, that have neither.
    /// </summary>
    private static HowToPlayInfoSection.InfoItem Item(HowToPlayInfoSection.ItemType type, string text = null, string link = null)
    {
        return new HowToPlayInfoSection.InfoItem { m_itemType = type, m_text = text, m_linkReference = link };
    }

    // A scrolling list: the area's window collider, the node it moves, and the layout grid inside.
    private static ScrollableArea ScrollList(string name, Transform parent, float windowHeight, out LayoutGrid grid)
    {
        ScrollableArea area = Child(name, parent).AddComponent<ScrollableArea>();
        BoxCollider window = area.gameObject.AddComponent<BoxCollider>();
        window.size = new Vector3(400, windowHeight, 1);
        // The window is 400 wide and windowHeight tall, centred at (200, -h/2), so it covers x
        // from 0 to 400 and y from 0 down to -h below the area's origin. A release point inside
        // this box counts as a click, as the guide test checks.
        window.center = new Vector3(200, -windowHeight / 2, 0);
        // Only the moving node scrolls; the grid sits under it so the laid-out rows move with it.
        Transform moving = Child("Moving", area.transform).transform;
        // Row spacing is variable by default, so each row is placed by its own measured height.
        // The category list switches to fixed spacing after this call.
        grid = Child("Grid", moving).AddComponent<LayoutGrid>().Set("m_useFixedSpacingY", false);
        ScrollableThumb thumb = Child("Thumb", area.transform).AddComponent<ScrollableThumb>();
        thumb.Set("m_thumbSprite", thumb.gameObject.AddComponent<tk2dSlicedSprite>()).Set("m_thumbCollider", thumb.gameObject.AddComponent<BoxCollider>())
            .Set("m_thumb", thumb.transform).Set("m_scrollableArea", area).Set("m_maxHeight", windowHeight);
        return area.Set("m_contentsTransform", grid.transform).Set("m_movingNode", moving).Set("m_scrollableAreaCollider", window).Set("m_thumb", thumb);
    }

    // The guide's prefabs: a section button for the category list, a group title, and one item
    // prefab per item type, each sized by its collider.
    private HowToPlayPage HowToPlayScene(HowToPlayAllPages allPages)
    {
        // Each section button is 20 high, which matches the category grid's fixed spacing of 20.
        // The sprite names "tab" and "tab_on" are the two states the test reads to see which page
        // is picked.
        GameObject sectionButton = EngineLoop.BuildPrefab("SectionButton", root =>
        {
            root.AddComponent<BoxCollider>().size = new Vector3(400, 20, 1);
            GameObject text = Child("Text", root.transform);
            TwoStateButtonScrollableArea button = root.AddComponent<TwoStateButtonScrollableArea>()
                .Set("m_backgroundSprite", root.AddComponent<tk2dSprite>()).Set("m_textSetter", text.AddComponent<Label>())
                .Set("m_textSetterBumpNode", text.transform).Set("m_hoverHierarchy", Child("Hover", root.transform, false))
                .Set("m_spriteStandard", "tab").Set("m_spriteHighlight", "tab_on");
            root.AddComponent<HowToPlaySectionButton>().Set("m_button", button);
        });
        // The row shown above a headed category's pages: a 20-high collider with a Label for the
        // category name, and no button, so it cannot be picked.
        GameObject groupTitle = EngineLoop.BuildPrefab("GroupTitle", root =>
        {
            root.AddComponent<BoxCollider>().size = new Vector3(400, 20, 1);
            root.AddComponent<Label>();
        });
        // Builds one item prefab, with flags for a text mesh, a picture quad and a link button.
        // Every item also gets a size collider, vertical padding of 5, a width of 400 and an icon
        // sprite.
        Func<string, bool, bool, bool, GameObject> itemPrefab = (name, text, image, link) => EngineLoop.BuildPrefab(name, root =>
        {
            HowToPlayItemDisplay display = root.AddComponent<HowToPlayItemDisplay>()
                .Set("m_sizeCollider", root.AddComponent<BoxCollider>()).Set("m_padding", new Vector2(0, 5)).Set("m_width", 400f);
            if (text) display.Set("m_text", TextMesh("Text", root.transform));
            if (image)
            {
                // A unit quad hanging down from its origin, scaled to the picture.
                GameObject quad = Child("Image", root.transform);
                // The vertices (0,0), (1,0), (0,-1) and (1,-1) form two triangles. Scaling the
                // quad by (w,h) therefore gives a w by h picture hanging below its origin.
                Mesh mesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, -1, 0), new Vector3(1, -1, 0) }, triangles = new[] { 0, 1, 2, 2, 1, 3 } };
                // Recalculates the bounds so they match the vertices just set.
                mesh.RecalculateBounds();
                quad.AddComponent<MeshFilter>().sharedMesh = mesh;
                quad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
                display.Set("m_imageRenderer", quad.GetComponent<MeshRenderer>());
            }
            display.Set("m_iconSprite", root.AddComponent<tk2dSprite>());
            if (link) display.Set("m_linkButton", Child("Link", root.transform).AddComponent<UISelectable>());
        });

        HowToPlayPage page = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject screen = new GameObject("HowToPlay");
            // The category window is 100 high. With the fixed spacing of 20 set below, the rows
            // sit at y 0, -20, -40 and so on.
            ScrollableArea categories = ScrollList("Categories", screen.transform, 100, out LayoutGrid categoryGrid);
            categoryGrid.Set("m_useFixedSpacingY", true).Set("m_fixedSpacingY", 20f);
            // Moved 500 to the left, so the category window covers x from -500 to -100 and does
            // not overlap the item window's 0 to 400.
            categories.transform.localPosition = new Vector3(-500, 0, 0);
            ScrollableArea items = ScrollList("Items", screen.transform, 200, out LayoutGrid itemGrid);
            // Each mask covers one list's hierarchy, categories as A and items as B, and both are
            // given to the dual filter.
            UIInteractionFilterStandardControllerDualFilter dualFilter = screen.AddComponent<UIInteractionFilterStandardControllerDualFilter>()
                .Set("m_filterMaskA", screen.AddComponent<UIInteractionFilterMaskUnderHierarchy>().Set("m_hierarchy", categories.gameObject))
                .Set("m_filterMaskB", screen.AddComponent<UIInteractionFilterMaskUnderHierarchy>().Set("m_hierarchy", items.gameObject));
            // Wires the guide with one prefab per item type. Only the image prefab has no text,
            // and only the link prefab has a link button.
            page = screen.AddComponent<HowToPlayPage>()
                .Set("m_categoryGroupTitlePrefab", groupTitle).Set("m_categoryTitlePrefab", sectionButton)
                .Set("m_categoryScrollArea", categoryGrid).Set("m_scrollableAreaCategory", categories)
                .Set("m_sectionItemTitle", itemPrefab("TitleItem", true, false, false)).Set("m_sectionItemParagraph", itemPrefab("ParagraphItem", true, false, false))
                .Set("m_sectionItemBulletPoint", itemPrefab("BulletItem", true, false, false)).Set("m_sectionItemIconPoint", itemPrefab("IconItem", true, false, false))
                .Set("m_sectionItemImage", itemPrefab("ImageItem", false, true, false)).Set("m_sectionItemLink", itemPrefab("LinkItem", true, false, true))
                .Set("m_sectionItemLayoutGrid", itemGrid).Set("m_scrollableAreaSectionItems", items)
                .Set("m_allPages", allPages).Set("m_titleText", Child("Title", screen.transform).AddComponent<Label>()).Set("m_dualFilter", dualFilter);
        });
        // The page is assigned inside the LoadObjects callback, so this return relies on the
        // callback having run before LoadObjects returns.
        return page;
    }

    // How many characters an item's text mesh draws (four corners each).
    private static int Glyphs(Transform item)
    {
        // Each drawn character adds four vertices to the first mesh filter under the item, so 24
        // vertices count as 6 characters.
        return item.GetComponentInChildren<MeshFilter>().sharedMesh.vertices.Length / 4;
    }

    private static string[] Shown(Transform grid)
    {
        // Rows with a Label report its text, and other rows report their object name. Both row
        // prefabs used here carry a Label, so the category list reads back as texts.
        return grid.Cast<Transform>().Select(t => t.GetComponentInChildren<Label>() != null ? TextOf(t) : t.name).ToArray();
    }

    [Fact]
    public void HowToPlayListsItsSectionsShowsThePickedPageLaidOutAndFollowsALinkToAnotherCategory()
    {
        LoadSystems();
        // The keys cover the category names, page titles, item texts and the "{0}: {1}" pattern
        // used to join a headed category's name with its page title.
        LoadCatalogues(("htp_basics", "Basics"), ("htp_advanced", "Advanced"), ("htp_crew", "Crew"), ("htp_ship", "Ship"), ("htp_fire", "Fire"),
            ("htp_crew_text", "Click a crewman"), ("htp_see_fire", "See fire"), ("htp_ship_text", "Fly it"), ("util_formatting_x:_y", "{0}: {1}"));
        // A 200 by 100 texture; at the 400 item width it is expected to scale to 400 by 200.
        HowToPlayImageRefSet picture = ScriptableObject.CreateInstance<HowToPlayImageRefSet>().Set("m_defaultOrMouseKeyboardTexture", new Texture2D(200, 100));
        HowToPlayInfoSection.InfoItem image = Item(HowToPlayInfoSection.ItemType.Image);
        image.m_image = picture;
        HowToPlayInfoSection.InfoItem icon = Item(HowToPlayInfoSection.ItemType.IconPoint, "htp_crew_text");
        icon.m_iconSpriteName = "icon_crew";
        HowToPlayAllPages allPages = ScriptableObject.CreateInstance<HowToPlayAllPages>();
        // There are two categories: basics has no header and holds crew and ship, and advanced has
        // a header and holds fire. The crew page uses every item type, and its link points at the
        // reference "fire".
        allPages.m_allCategories = new[]
        {
            new HowToPlayAllPages.CategoryHeading { m_categoryName = "htp_basics", m_allPages = new[]
            {
                Page("crew", "htp_crew", Item(HowToPlayInfoSection.ItemType.Title, "htp_crew"), Item(HowToPlayInfoSection.ItemType.Paragraph, "htp_crew_text"),
                    image, icon, Item(HowToPlayInfoSection.ItemType.LinkButton, "htp_see_fire", "fire")),
                Page("ship", "htp_ship", Item(HowToPlayInfoSection.ItemType.Paragraph, "htp_ship_text")),
            } },
            new HowToPlayAllPages.CategoryHeading { m_categoryName = "htp_advanced", m_hasHeader = true, m_allPages = new[]
            {
                Page("fire", "htp_fire", Item(HowToPlayInfoSection.ItemType.BulletPoint, "htp_fire")),
            } },
        };
        HowToPlayPage page = HowToPlayScene(allPages);
        EngineLoop.Frame();

        // The category list: a button per page, the headed category's title row before its pages;
        // the first page is shown, its items laid out down the page by their measured heights.
        Transform categoryGrid = page.transform.Find("Categories/Moving/Grid");
        Transform itemGrid = page.transform.Find("Items/Moving/Grid");
        Label title = page.transform.Find("Title").GetComponent<Label>();
        // There is no "Basics" row because that category has no header. "Advanced" is a title row,
        // not a button, so the buttons are Crew, Ship and Fire at indices 0, 1 and 2.
        Assert.Equal(new[] { "Crew", "Ship", "Advanced", "Fire" }, Shown(categoryGrid));
        Assert.Equal("Crew", title.Text);
        // Rows with text are 10 high plus 5 padding, a step of 15. The image row is 200 plus 5, a
        // step of 205. So the offsets are 0, -15, -30, then -30 - 205 = -235, then -250.
        Assert.Equal(new[] { 0f, -15f, -30f, -235f, -250f }, itemGrid.Cast<Transform>().Select(t => t.localPosition.y).ToArray());
        Assert.Equal("icon_crew", itemGrid.GetChild(3).GetComponent<tk2dSprite>().CurrentSpriteName);
        Assert.Equal(new Vector3(400, 200, 1), itemGrid.GetChild(2).Find("Image").localScale);
        // The group title row has no button, so this array holds only the three page buttons.
        TwoStateButtonScrollableArea[] buttons = categoryGrid.GetComponentsInChildren<TwoStateButtonScrollableArea>();
        Assert.Equal("tab_on", buttons[0].GetComponent<tk2dSprite>().CurrentSpriteName);

        // The mouse lets go of "Ship" inside the list's window: its page is shown. A press let go
        // outside the window is no click.
        buttons[1].PressUp(new UISelectable.InteractionData(buttons[1].transform.position + new Vector3(10, -10, 0)));
        Assert.Equal("Ship", title.Text);
        // "Fly it" counts 6 because the space also gets a box in the test font.
        Assert.Equal(new[] { 6 }, itemGrid.Cast<Transform>().Select(Glyphs).ToArray());
        // A point 300 above the Crew button is above the window's top edge at y 0, so the release
        // is ignored and Ship stays shown.
        buttons[0].PressUp(new UISelectable.InteractionData(buttons[0].transform.position + new Vector3(10, 300, 0)));
        Assert.Equal("Ship", title.Text);

        // Back on the crew page, its link button goes to the fire page: the headed category's
        // title is joined to the page's, and the gamepad's hover moves to that page's button.
        buttons[0].PressUp(new UISelectable.InteractionData(buttons[0].transform.position + new Vector3(10, -10, 0)));
        // Child 4 is the link row, and pressing its button follows the reference "fire".
        itemGrid.GetChild(4).GetComponentInChildren<UISelectable>().PressUp();
        Assert.Equal("Advanced: Fire", title.Text);
        // The hover and the "tab_on" sprite move to button index 2, Fire, in the other category,
        // while Crew drops back to "tab".
        Assert.True(buttons[2].transform.Find("Hover").gameObject.activeSelf);
        Assert.Equal("tab_on", buttons[2].GetComponent<tk2dSprite>().CurrentSpriteName);
        Assert.Equal("tab", buttons[0].GetComponent<tk2dSprite>().CurrentSpriteName);

        // Opened at a named page, the guide rebuilds its list once and starts there.
        page.SetStartPage("ship");
        page.Refresh();
        Assert.Equal(new[] { "Crew", "Ship", "Advanced", "Fire" }, Shown(categoryGrid));
        Assert.Equal("Ship", title.Text);
        // Category 0, page 1: ship is the second page of basics.
        Assert.Equal(new[] { 0, 1 }, new[] { page.GetCurrentCategory(), page.GetCurrentPage() });
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Demo menu and end slate ---------------------------------------------------------------

    [Fact]
    public void DemoMenuSetsUpTheMenuOncePlayStartsSlot0AtTheFirstMissionAndTheEndSlateReturnsToIt()
    {
        LoadSystems();
        MissionData first = LoadCatalogues();
        // The menu reads this fresh system save to choose between the game-complete and
        // not-complete environment objects.
        SaveTypeAccess.Instance.GetSystemData().New();

        UISelectable play = null, quit = null, language = null, carryOn = null;
        UIScreen demoMenu = null, endSlate = null, languageScreen = null;
        // All three environment objects start inactive, so the set-up's switching them on can be
        // seen.
        GameObject ready = null, complete = null, notComplete = null;
        MeshRenderer hologram = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject environment = new GameObject("Environment");
            ready = Child("Ready", environment.transform, false);
            complete = Child("Statue", environment.transform, false);
            notComplete = Child("Ruins", environment.transform, false);
            hologram = Child("ShipHologram", environment.transform).AddComponent<MeshRenderer>();
            hologram.sharedMaterial = new Material(Shader.Find("Unlit"));
            // The menu and the end slate are both given this same set-up, which lets the slate's
            // continue run it again.
            MainMenuSetUpEnvironment setUp = environment.AddComponent<MainMenuSetUpEnvironment>()
                .Set("m_objectsToEnableOnReady", new[] { ready }).Set("m_objectsToEnableGameComplete", new[] { complete })
                .Set("m_objectsToEnableGameNotComplete", new[] { notComplete }).Set("m_objectsToEnableDemo", new GameObject[0])
                .Set("m_hologramRenderers", new Renderer[] { hologram }).Set("m_crewHolograms", new MainMenuCrewHolograms[0]);

            languageScreen = Screen("ChangeLanguage", false);
            demoMenu = Screen("DemoMenu", true);
            play = Host.Add<UISelectable>("Play", demoMenu.transform);
            quit = Host.Add<UISelectable>("Quit", demoMenu.transform);
            language = Host.Add<UISelectable>("Language", demoMenu.transform);
            // "Mission" is the scene that Play is expected to load and the only one requested.
            demoMenu.gameObject.AddComponent<DemoMainMenuScreen>().Set("m_playDemoButton", play).Set("m_quitButton", quit)
                .Set("m_changeLanguageButton", language).Set("m_changeLanguageScreen", languageScreen)
                .Set("m_sceneToLoad", "Mission").Set("m_mainMenuSetUp", setUp);
            endSlate = Screen("DemoEndSlate", false);
            carryOn = Host.Add<UISelectable>("Continue", endSlate.transform);
            endSlate.gameObject.AddComponent<DemoEndSlateScreen>().Set("m_continueButton", carryOn)
                .Set("m_demoMenu", demoMenu).Set("m_environmentSetUp", setUp);
        });

        // The menu opens on the system save: the game not yet completed, its music, the statue ship's photo on the hologram.
        Assert.True(ready.activeSelf);
        Assert.True(notComplete.activeSelf);
        Assert.False(complete.activeSelf);
        // The first set-up posts two events, and each later set-up is expected to add two more.
        Assert.Equal(new[] { "MAINMENU_MUSIC_BAD", "LOADING_DRONE_STOP" }, WingroveRoot.PostedEventNames.ToArray());
        Assert.IsType<RenderTexture>(hologram.sharedMaterial.mainTexture);

        // The language button opens the language screen; shown again, the menu does not set up again.
        language.PressUp();
        Assert.True(languageScreen.gameObject.activeSelf);
        Assert.False(demoMenu.gameObject.activeSelf);
        UIScreenManager.Instance.ShowScreen(demoMenu);
        // The count stays at two, so showing the menu again does not run the set-up.
        Assert.Equal(2, WingroveRoot.PostedEventNames.Count);

        // The end slate's continue sets the menu up again from the save and shows the demo menu.
        UIScreenManager.Instance.ShowScreen(endSlate);
        carryOn.PressUp();
        Assert.True(demoMenu.gameObject.activeSelf);
        Assert.False(endSlate.gameObject.activeSelf);
        // The count is four, so the continue ran the set-up once more and it added two events.
        Assert.Equal(4, WingroveRoot.PostedEventNames.Count);

        // Play: a fresh campaign in slot 0, straight to the first mission.
        SaveDataContainer campaign = SaveTypeAccess.Instance.GetCampaignData();
        play.PressUp();
        Assert.Equal(0, campaign.GetCurrentSlot());
        Assert.NotNull(campaign.GetData());
        Assert.Same(first, CurrentGameState.Instance.GetCurrentMissionData().m_missionData);
        // The scene load can take up to 600 frames.
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Mission", 600));
        Assert.Equal(new[] { "Mission" }, SceneManager.RequestedScenes.ToArray());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- TV studio -----------------------------------------------------------------------------

    private static TVStudioCatalogueItem News(string name, string text, TVStudioCatalogueItem.Formatting formatting, Texture front, TVStudioCatalogueItem.MiddleTextureFormat middle)
    {
        TVStudioCatalogueItem item = ScriptableObject.CreateInstance<TVStudioCatalogueItem>().Named(name)
            .Set("m_namedText", text).Set("m_formatting", formatting).Set("m_imageTexture", front).Set("m_textureFormat", middle);
        item.AddToCatalogue();
        return item;
    }

    private static MeshRenderer ScreenLayer(string name, Transform parent)
    {
        MeshRenderer layer = Child(name, parent).AddComponent<MeshRenderer>();
        layer.sharedMaterial = new Material(Shader.Find("Unlit"));
        return layer;
    }

    [Fact]
    public void TVTickerScrollsTheSavedHeadlinesAndShowsEachOnesPictureAsItComesToTheFront()
    {
        LoadSystems();
        // news_launch holds {0}, which the ShipName formatting fills with "Endeavour".
        LoadCatalogues(("news_launch", "{0} launched"), ("news_quiet", "All quiet"));
        Texture2D launchPicture = new Texture2D(8, 8);
        TVStudioCatalogueItem launch = News("News_Launch", "news_launch", TVStudioCatalogueItem.Formatting.ShipName, launchPicture, TVStudioCatalogueItem.MiddleTextureFormat.ShipPortrait);
        // launch has a front picture and a ship-portrait middle layer. quiet has neither, so the
        // front and middle layers turn off when quiet reaches the front.
        TVStudioCatalogueItem quiet = News("News_Quiet", "news_quiet", TVStudioCatalogueItem.Formatting.None, null, TVStudioCatalogueItem.MiddleTextureFormat.None);
        // The new campaign save holds the headlines in the order they are added, launch first.
        SaveTypeAccess.Instance.GetCampaignData().New();
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddTVItem(launch);
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddTVItem(quiet);

        // The TV in the hub: two headline meshes in the news font, and the picture's three layers.
        tk2dTextMeshMulti a = null, b = null;
        MeshRenderer back = null, mid = null, front = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject tv = new GameObject("TV");
            FontGroup fonts = ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new[] { m_font });
            a = TextMesh("HeadlineA", tv.transform).gameObject.AddComponent<tk2dTextMeshMulti>();
            b = TextMesh("HeadlineB", tv.transform).gameObject.AddComponent<tk2dTextMeshMulti>();
            back = ScreenLayer("Back", tv.transform);
            mid = ScreenLayer("Mid", tv.transform);
            front = ScreenLayer("Front", tv.transform);
            // Both headline meshes get the test font and a font group whose default is that font.
            // The movement speed is 600.
            tv.AddComponent<TVStudioDisplayController>().Set("m_textSetterA", a.Set("m_font", m_font).Set("m_fontGroup", fonts))
                .Set("m_textSetterB", b.Set("m_font", m_font).Set("m_fontGroup", fonts))
                .Set("m_screenRendererBack", back).Set("m_screenRendererMid", mid).Set("m_screenRendererFront", front)
                .Set("m_movementSpeed", 600f);
        });
        EngineLoop.Frame();

        // The first headline is on screen with its picture and the ship's photo; the second waits
        // at the right edge. Both have moved 10 this frame.
        Assert.Equal("Endeavour launched".Length, Glyphs(a.transform));
        Assert.Equal("All quiet".Length, Glyphs(b.transform));
        // Positions are compared to 3 decimal places so float drift from per-frame movement does
        // not fail the check.
        Assert.Equal(-200f, a.transform.localPosition.x, 3);
        Assert.Equal(180f, b.transform.localPosition.x, 3);
        Assert.True(front.enabled);
        Assert.Same(launchPicture, front.sharedMaterial.mainTexture);
        Assert.False(back.enabled);
        Assert.True(mid.enabled);
        // The middle layer shows the ship portrait as a render texture.
        Assert.IsType<RenderTexture>(mid.sharedMaterial.mainTexture);

        // Once the first has scrolled off the left, the second's picture shows and the first comes round again behind it.
        Assert.True(EngineLoop.RunUntil(() => !front.enabled, 60));
        Assert.False(mid.enabled);
        // a has wrapped round to 190, behind b at 0.
        Assert.Equal(190f, a.transform.localPosition.x, 3);
        Assert.Equal(0f, b.transform.localPosition.x, 3);
        // Within 120 frames launch comes round to the front again and brings its picture back.
        Assert.True(EngineLoop.RunUntil(() => front.enabled, 120));
        Assert.Same(launchPicture, front.sharedMaterial.mainTexture);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- End-game victories --------------------------------------------------------------------

    [Fact]
    public void EndGameShowsEachKeptVictoryWithItsTitleShipAndPhotoOnTheNextCameraThenTheCredits()
    {
        LoadSystems();
        LoadCatalogues(("ending_final", "The war is won"), ("ending_champion", "{0} defeated"), ("champ_queen", "The Queen"));
        SaveTypeAccess.Instance.GetCampaignData().New();
        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        // This is the campaign registered by LoadCatalogues, taken from the current game mode.
        CampaignData campaign = CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData();
        // A mission with no ending of its own, the final mission, then the champion.
        save.AddMissionCompleted(campaign.GetAllMissionData()[0]);
        // This mission is not in the campaign; only its reference needs to match the endings list.
        CampaignMissionData final = ScriptableObject.CreateInstance<CampaignMissionData>();
        final.m_uniqueReference = "FinalMission";
        save.AddMissionCompleted(final);
        save.AddChampionDefeated(campaign.GetChampion("Champ_Queen"));

        UIScreen credits = null;
        Label title = null, shipName = null;
        MeshRenderer photo = null;
        GameObject show = null;
        GameObject[] cameras = null;
        EngineLoop.LoadObjects(() =>
        {
            credits = Screen("Credits", false);
            UIScreen endScreen = Screen("EndGame", false);
            photo = endScreen.gameObject.AddComponent<MeshRenderer>();
            photo.sharedMaterial = new Material(Shader.Find("Unlit"));
            show = Child("Show", endScreen.transform, false);
            // Two win cameras, both starting inactive; the show moves between them.
            cameras = new[] { Child("WinCameraA", endScreen.transform, false), Child("WinCameraB", endScreen.transform, false) };
            title = Child("Title", show.transform).AddComponent<Label>();
            shipName = Child("ShipName", show.transform).AddComponent<Label>();
            // The endings list and the titles array line up by index, so "FinalMission" at index 0
            // takes ending_final. The champion title key takes the champion's translated name as
            // {0}.
            endScreen.gameObject.AddComponent<EndGameSequenceShowVictories>().Set("m_missionEndingsToShow", new System.Collections.Generic.List<string> { "FinalMission" })
                .Set("m_missionEndingTitles", new[] { "ending_final" }).Set("m_championEndTitle", "ending_champion")
                .Set("m_titleTextSetter", title).Set("m_shipNameTextSetter", shipName).Set("m_renderer", photo).Set("m_showHierarchy", show)
                .Set("m_crewDetails", new BattleStationCrewPanel[0]).Set("m_creditsScreen", credits)
                .Set("m_WinSequenceCameras", cameras).Set("m_letterbox", Child("Letterbox", endScreen.transform, false));
        });
        // The end of the campaign shows the end-game screen.
        UIScreenManager.Instance.ShowScreen("EndGame");

        // Camera A turns on as soon as the screen is shown, before the first victory appears.
        Assert.True(cameras[0].activeSelf);
        Assert.True(EngineLoop.RunUntil(() => show.activeSelf, 60));
        Assert.Equal("The war is won", title.Text);
        Assert.Equal("Endeavour", shipName.Text);
        RenderTexture firstPhoto = Assert.IsType<RenderTexture>(photo.sharedMaterial.mainTexture);
        // The first victory photo is a 512-wide render texture.
        Assert.Equal(512, firstPhoto.width);

        // The champion victory comes next, on camera B, within 600 frames, titled "The Queen
        // defeated" with a new photo.
        Assert.True(EngineLoop.RunUntil(() => cameras[1].activeSelf && show.activeSelf, 600));
        Assert.False(cameras[0].activeSelf);
        Assert.Equal("The Queen defeated", title.Text);
        Assert.NotSame(firstPhoto, photo.sharedMaterial.mainTexture);

        // After the last victory the credits screen opens; camera A is back on and camera B is
        // off.
        Assert.True(EngineLoop.RunUntil(() => credits.gameObject.activeSelf, 600));
        Assert.True(cameras[0].activeSelf);
        Assert.False(cameras[1].activeSelf);
        // Posted in this order: the battle-station music stops, then the credits music starts.
        Assert.Equal(new[] { "BATTLESTATION_MUSIC_STOP", "MUSIC_CREDITS_01" }, WingroveRoot.PostedEventNames.ToArray());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
