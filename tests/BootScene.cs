using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;

/// Shared builders for what the boot scene leaves loaded: the game's text (language data as the
/// editor's import builds it) and the plain ship specification a game mode names.
public static class BootScene
{
    // ---- the game's text ----

    /// The game's text in English, as the editor's import builds it: one font (a new one unless given).
    public static ProcessedLanguageData Texts(string identifier, (string key, string text)[] strings, tk2dFontData font = null)
    {
        return Texts(identifier, font, ("en", strings));
    }

    /// The game's text in each given language, sharing one font (a new one unless given).
    public static ProcessedLanguageData Texts(string identifier, tk2dFontData font, params (string token, (string key, string text)[] strings)[] languages)
    {
        FontGlyphSubstitutionTable table = ScriptableObject.CreateInstance<FontGlyphSubstitutionTable>()
            .Set("m_substitutions", new FontGlyphSubstitutionTable.FontGlyphSubstitution[0])
            .Set("m_colorSubstitutions", new FontGlyphSubstitutionTable.FontColorSubstitution[0]);
        FontGroup fonts = ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new[] { font ?? EngineLoop.NewPrefab("Font").AddComponent<tk2dFontData>() });
        ProcessedLanguageData data = ScriptableObject.CreateInstance<ProcessedLanguageData>()
            .Set("m_identifierName", identifier).Set("m_allLanguages", new ProcessedLanguageData.ProcessedLanguage[0]).Set("m_fontGroup", fonts);
        foreach (var language in languages)
        {
            RawLanguageData raw = ScriptableObject.CreateInstance<RawLanguageData>().Set("m_allLanguageStrings",
                language.strings.Select(s => new RawLanguageData.RawLanguageString { m_languageKey = s.key, m_containedText = s.text }).ToArray());
            data.GetLanguageCreate(language.token).SetFromRaw(raw, table, fonts);
        }
        return data;
    }

    /// The language catalogue set to English, as the player's choice leaves it.
    public static void UseEnglish()
    {
        LanguageCatalogue.Instance.SetLanguage("en", new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_cultureInfoString = "en-US" });
    }

    // ---- the player's ship ----

    /// The plain livery: a base texture.
    public static ShipUpgradeEquippableLiveryCatalogueItem PlainLivery()
    {
        return ScriptableObject.CreateInstance<ShipUpgradeEquippableLiveryCatalogueItem>().Named("Livery_Plain")
            .Set("m_category", ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture).Set("m_texture", new Texture2D(4, 4));
    }

    /// The campaign's ship: one slot, the base texture, wearing the given livery; its livery sets put nothing on it.
    public static ShipUpgradeSpecification PlainShip(ShipUpgradeEquippableCatalogueItem livery)
    {
        ShipUpgradeSpecification.ShipSlotSpecification baseTexture = new ShipUpgradeSpecification.ShipSlotSpecification
        {
            m_slotReferenceName = "BaseTexture", m_category = ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture, m_defaultAdditionalKeys = new string[0]
        }.Set("m_defaultItem", livery);
        ShipUpgradeSpecification.RandomLiverySetGroup[] nothing = { new ShipUpgradeSpecification.RandomLiverySetGroup
        {
            m_slotReferences = new string[0], m_randomItemsMustMatch = new ShipUpgradeEquippableCatalogueItem[0], m_randomItemsNonMatching = new ShipUpgradeEquippableCatalogueItem[0]
        } };
        return ScriptableObject.CreateInstance<ShipUpgradeSpecification>()
            .Set("m_shipUpgradeSlots", new[] { baseTexture }).Set("m_liverySetGroups", nothing).Set("m_liverySetGroupsText", nothing);
    }

    /// The campaign's plain ship with its livery and the livery's colours in the catalogue.
    public static ShipUpgradeSpecification CataloguedPlainShip()
    {
        ShipUpgradeEquippableLiveryCatalogueItem livery = PlainLivery();
        livery.AddToCatalogue();
        ScriptableObject.CreateInstance<ShipUpgradeLiveryBaseTextureColourGroup>().Named("LiveryColours_Plain").AddToCatalogue();
        return PlainShip(livery).Named("Ship");
    }

    /// A ship with no upgrade slots and no livery sets.
    public static ShipUpgradeSpecification BareShip()
    {
        return ScriptableObject.CreateInstance<ShipUpgradeSpecification>().Set("m_shipUpgradeSlots", new ShipUpgradeSpecification.ShipSlotSpecification[0])
            .Set("m_liverySetGroups", new ShipUpgradeSpecification.RandomLiverySetGroup[0]).Set("m_liverySetGroupsText", new ShipUpgradeSpecification.RandomLiverySetGroup[0]);
    }

    // ---- the game's text, when nothing reads it ----

    /// Language data under the given name with an English of no strings and no fonts.
    public static ProcessedLanguageData NoTexts(string identifier)
    {
        return ScriptableObject.CreateInstance<ProcessedLanguageData>().Set("m_identifierName", identifier)
            .Set("m_allLanguages", new[] { new ProcessedLanguageData.ProcessedLanguage("en").Set("m_allStrings", new ProcessedLanguageData.PreProcessedString[0]) })
            .Set("m_fontGroup", ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new tk2dFontData[0]));
    }

    // ---- the boot scene's system prefab, loading the catalogues ----

    /// The system prefab with its loader: audio, pools, the build's version, language, a loading
    /// indicator, the save (system data and a campaign), the game state, the asset bundles, the
    /// catalogue loader with the given items, the language chosen from the given selections, and the
    /// ship upgrades' catalogue. The caller adds what its scene needs besides.
    public static GameObject LoaderSystems(CatalogueScriptableObject[] items, LanguageSelection languages)
    {
        GameObject systems = new GameObject("SystemPrefab");
        systems.AddComponent<SystemLoader>();
        systems.AddComponent<WingroveRoot>();
        systems.AddComponent<PoolManager>();
        systems.AddComponent<TexturePool>();
        systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
        systems.AddComponent<LanguageCatalogue>();
        systems.AddComponent<LoadingIndicator>();
        systems.AddComponent<SaveTypeAccess>().Set("m_systemData", systems.AddComponent<SystemDataContainer>())
            .Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
        systems.AddComponent<CurrentGameState>();
        systems.AddComponent<AssetBundleManager>().Set("m_platformSpecificBuiltIns", new AssetBundleManager.PlatformConfiguration[0]);
        systems.AddComponent<CatalogueSystemLoader>().Set("m_catalogueItemsToLoad", items);
        systems.AddComponent<LanguageAutoSelection>().Set("m_languageSelections", languages).Set("m_pcLanguageSelectionFile", "language.txt");
        systems.AddComponent<ShipUpgradeEquippableCatalogue>();
        return systems;
    }
}
