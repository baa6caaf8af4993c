/*
 * Runs the game's boot path from start to finish. Each test resets the engine and builds one
 * system prefab inside EngineLoop.LoadObjects, holding the loaders, catalogues, save access and
 * GameStartup. It then steps frames until the active scene changes. The livery assets made in the
 * constructor go both to the catalogue loader and into the main-campaign game mode's ship
 * specification, so both refer to the same objects. One test lets startup carry on to its normal
 * post-load scene. The other calls SetSkipMission between loading and stepping, then reads back
 * the save and mission state that startup built.
 */
using GarvoFen;
using JalreFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;

/// <summary>
/// Putting the class in the xUnit "engine" collection makes these tests run one after another
/// instead of in parallel with other engine tests, because they all reset and drive the same global
/// engine and scene state.
/// </summary>
[Collection("engine")]
public class StartTests
{
    // The ship-upgrade assets of the campaign's ship: a plain base livery and one livery colour group.
    private readonly ShipUpgradeEquippableLiveryCatalogueItem m_plainLivery;
    private readonly ShipUpgradeLiveryBaseTextureColourGroup m_liveryColours;

    // Every test starts a fresh engine before it makes its assets, so the reset does not destroy them.
    public StartTests()
    {
        Host.Reset("InitialLoad");
        m_plainLivery = BootScene.PlainLivery();
        m_liveryColours = ScriptableObject.CreateInstance<ShipUpgradeLiveryBaseTextureColourGroup>().Named("LiveryColours_Plain");
    }

    // The boot scene: the system prefab with the loader, its systems, the save access, the photo booths and GameStartup.
    private GameStartup LoadBootScene(GameMode gameMode)
    {
        // Only "en" is supported, it is flagged as the default, and no SystemLanguage maps to it,
        // so auto-selection can only end on "en", which the main-menu test asserts.
        LanguageSelection languages = ScriptableObject.CreateInstance<LanguageSelection>()
            .Set("m_supportedLanguages", new[] { new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_isDefault = true, m_forLanaguages = new SystemLanguage[0] } });
        // The game's text: English with no strings, and the font group processed strings look characters up in.
        ProcessedLanguageData text = BootScene.NoTexts("Language_Main");
        // This variable is assigned inside the LoadObjects callback and returned after
        // LoadObjects, so the callback must have run by the time the method returns.
        GameStartup startup = null;
        // An effect the system prefab's pool makes all its copies of at once.
        GameObject effect = EngineLoop.NewPrefab("Effect");
        EngineLoop.LoadObjects(() =>
        {
            GameObject systemPrefab = new GameObject("SystemPrefab");
            systemPrefab.AddComponent<SystemLoader>();
            systemPrefab.AddComponent<WingroveRoot>();
            systemPrefab.AddComponent<PoolManager>();
            systemPrefab.AddComponent<TexturePool>();
            systemPrefab.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systemPrefab.AddComponent<LanguageCatalogue>();
            systemPrefab.AddComponent<ShipUpgradeEquippableCatalogue>();
            LoadingIndicator indicator = systemPrefab.AddComponent<LoadingIndicator>();
            // The scene loader gets the loading indicator that sits on the same prefab.
            systemPrefab.AddComponent<GameSceneLoader>().Set("m_loadingIndicator", indicator);
            // Both save containers sit on the prefab itself; the skip test reads the campaign
            // container back through SaveTypeAccess.Instance.
            systemPrefab.AddComponent<SaveTypeAccess>()
                .Set("m_systemData", systemPrefab.AddComponent<SystemDataContainer>())
                .Set("m_mainCampaign", systemPrefab.AddComponent<SaveDataContainer>());
            systemPrefab.AddComponent<CurrentGameState>();
            systemPrefab.AddComponent<AssetBundleManager>()
                .Set("m_platformSpecificBuiltIns", new AssetBundleManager.PlatformConfiguration[0]);
            // This loader registers the game mode passed in, the text and both livery assets; the
            // main-menu test expects CurrentGameState to report a game mode after boot.
            systemPrefab.AddComponent<CatalogueSystemLoader>()
                .Set("m_catalogueItemsToLoad", new CatalogueScriptableObject[] { gameMode, text, m_plainLivery, m_liveryColours });
            // A second catalogue loader with nothing to load.
            systemPrefab.AddComponent<CatalogueSystemLoader>().Set("m_catalogueItemsToLoad", new CatalogueScriptableObject[0]);
            systemPrefab.AddComponent<LanguageAutoSelection>().Set("m_languageSelections", languages).Set("m_pcLanguageSelectionFile", "language.txt");
            // The additive scene list is empty, so loading requests no scene here; the main-menu
            // test checks that MainMenu is the only scene ever requested.
            systemPrefab.AddComponent<SystemLoadableLoadSceneAdditive>().Set("m_sceneListToLoad", new string[0]);
            systemPrefab.AddComponent<AutoPoolMulti>().Set("m_prefabToPool", new[] { effect }).Set("m_numberToPool", 5)
                .Set("m_instant", true).Set("m_asLoadableSystem", true);
            Host.AddPhotoBooths(systemPrefab.transform);
            // These are the two scene names the tests wait for: "MainMenu" after a plain boot, and
            // "Mission" once SetSkipMission has been called.
            startup = systemPrefab.AddComponent<GameStartup>().Set("m_postLoadSceneToLoad", "MainMenu").Set("m_postLoadSceneToLoadSkip", "Mission");
        });
        return startup;
    }

    /// <summary>
    /// Builds a campaign game mode with no roles, news items or missions, 500 starting credits, and
    /// a ship specification made from the shared plain livery.
    /// </summary>
    private GameMode MainCampaign()
    {
        return ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign")
            .Set("m_roleRequirements", new CrewRoleTypeData[0]).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_startingCredits", 500).Set("m_campaignData", ScriptableObject.CreateInstance<CampaignData>().Set("m_allMissions", new CampaignMissionData[0]))
            .Set("m_shipUpgradeSpecification", BootScene.PlainShip(m_plainLivery));
    }

    [Fact]
    public void BootLoadsEverySystemThenAsksForTheMainMenu()
    {
        LoadBootScene(MainCampaign());
        // RunUntil returns false if the scene has not become MainMenu within its limit of 600, so
        // a stalled boot fails the test instead of hanging.
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600));
        Assert.True(SystemLoader.Instance.IsLoadComplete());
        Assert.Equal(new[] { "MainMenu" }, SceneManager.RequestedScenes.ToArray());
        Assert.NotNull(CurrentGameState.Instance.GetCurrentGameMode());
        Assert.Equal("en", LanguageCatalogue.Instance.GetCurrentlyLoadedLanguageToken());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SkipToMissionBuildsASaveInSlot999ThenAsksForTheMissionScene()
    {
        GameStartup startup = LoadBootScene(MainCampaign());
        MissionData mission = ScriptableObject.CreateInstance<MissionData>();
        // The skip is set after the boot scene exists but before any frame is stepped, so startup
        // sees it before it picks its post-load scene.
        startup.SetSkipMission(mission, null, false, null);

        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Mission", 600));
        // Startup writes the skip save to slot 999 and keeps that slot current.
        Assert.Equal(999, SaveTypeAccess.Instance.GetCampaignData().GetCurrentSlot());
        Assert.True(SaveTypeAccess.Instance.GetCampaignData().IsSlotOccupied(999));
        // The 500 credits are the game mode's m_startingCredits, so the new save was built from
        // MainCampaign().
        Assert.Equal(500, SaveTypeAccess.Instance.GetCampaignData().GetData().GetCredits());
        // Assert.Same requires the exact MissionData instance passed to SetSkipMission, not a
        // copy.
        Assert.Same(mission, CurrentGameState.Instance.GetCurrentMissionData().m_missionData);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
