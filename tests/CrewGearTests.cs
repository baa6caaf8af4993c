/*
 * Builds a small campaign in a freshly reset engine and a hand-wired crew gear screen, then drives
 * that screen through clicks, purchase holds and typed keys to check gear buying, presets, stock
 * and crew editing. The constructor creates the catalogue assets. Each test then calls
 * StartCampaign, which loads the systems with those assets and creates a new save, and after that
 * OpenCrewGearScreen, which builds the screen and records its labels and buttons in fields. The
 * tests then press controls and read back label text, save data, posted audio event names and
 * engine exceptions. The order matters because the screen reads crew and credits from a save and
 * catalogues that must already exist.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;
using GearType = CrewEquipmentCatalogueItem.CrewEquipmentType;
using Trait = CharacterAppearanceSetUp.CharacterAppearanceTrait;

/// A text field that keeps what it was last given, as a text mesh would show it.
public class GearLabel : TextSetter
{
    /// <summary>
    /// Starts empty, so a label that was never set reads as an empty string rather than null.
    /// </summary>
    public string Text = "";
    /// <summary>
    /// Keeps only the latest resolved string, so each assertion sees what the label would show at
    /// that moment.
    /// </summary>
    public override void SetText(ProcessedLanguageData.ProcessedString text) { Text = text.GetString(); }
}

/// <summary>
/// xUnit runs tests in the same collection one after another, which this class needs because
/// Host.Reset and the Instance singletons are shared engine state.
/// </summary>
[Collection("engine")]
public class CrewGearTests
{
    // ---- The campaign's assets: two roles, a helmet each way, boots, and one preset. ----
    private readonly CrewRoleTypeData m_captain, m_engineer;
    /// <summary>
    /// Kept as fields so tests can find these items' list buttons and compare equipped items by
    /// reference. The helmet costs 100 with 3 armour, the visor 60 with 1, and the mag boots 50
    /// with 2.
    /// </summary>
    private readonly CrewEquipmentCatalogueItem m_helmet, m_visor, m_magBoots;
    /// <summary>
    /// Every gear asset, added to the catalogue in StartCampaign; tests also search it by name to
    /// find the default cap.
    /// </summary>
    private readonly List<CrewEquipmentCatalogueItem> m_gear = new List<CrewEquipmentCatalogueItem>();
    /// <summary>
    /// Helmet at variant 1 plus mag boots, so buying it for one crew member costs 100 + 50 = 150
    /// credits.
    /// </summary>
    private readonly CrewEquipmentCataloguePreset m_heavyPreset;
    /// <summary>
    /// Appearance pieces, added to the catalogue alongside the gear.
    /// </summary>
    private readonly List<CharacterAppearanceCatalogueItem> m_looks = new List<CharacterAppearanceCatalogueItem>();

    // ---- What the tests press and read. ----
    private BattleStationCrewSelectList m_crewList;
    /// <summary>
    /// Built by InfoPanel inside the screen load; its edit button opens the character popup.
    /// </summary>
    private BattleStationCrewInfoPanel m_infoPanel;
    /// <summary>
    /// Filled by Label, keyed by object name, so a later label with the same name replaces the
    /// earlier entry. Stat adds both "name" and "nameChange" entries.
    /// </summary>
    private readonly Dictionary<string, GearLabel> m_labels = new Dictionary<string, GearLabel>();
    /// <summary>
    /// Only Headgear and Boots get category buttons, so only those two lists can be opened.
    /// </summary>
    private readonly Dictionary<GearType, TwoStateButton> m_categoryButtons = new Dictionary<GearType, TwoStateButton>();
    /// <summary>
    /// Parent of the spawned item buttons, which ItemButtonFor searches.
    /// </summary>
    private GameObject m_itemListGrid;
    /// <summary>
    /// Parent of the spawned preset buttons; tests click the first TwoStateButton found under it.
    /// </summary>
    private GameObject m_presetListGrid;
    /// <summary>
    /// This selectable is also the click button of m_purchaseHold, so a plain click on it and a
    /// confirm hold both reach the same purchase.
    /// </summary>
    private UISelectable m_equipButton;
    private UISelectable m_equipAllButton;
    /// <summary>
    /// The single-crew purchase hold; Hold sends confirm-button events straight to it.
    /// </summary>
    private PurchaseEquipButton m_purchaseHold;
    private UISelectable m_presetEquipButton;
    private UISelectable m_presetEquipAllButton;
    private UISelectable m_editButton;
    /// <summary>
    /// Must be built before the screen load, because InfoPanel copies it into the info panel during
    /// that load.
    /// </summary>
    private GameObject m_editPopupPrefab;

    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own reset engine and new
    /// asset objects.
    /// </summary>
    public CrewGearTests()
    {
        // A fresh engine first: assets made before the reset would count as destroyed.
        Host.Reset("BattleStation");
        // Clears earlier audio events, so PostedEventNames holds only what this test posts.
        WingroveRoot.ClearLog();
        // Two roles; the game mode requires both, and the tests treat the resulting crew as a
        // captain and an engineer.
        m_captain = Role("CrewRole_Captain");
        m_engineer = Role("CrewRole_Engineer");
        // Every slot has a default the crew start in; the shop sells two helmets and boots.
        m_gear.Add(Gear("CrewEquipment_Clothing_Suit", GearType.Clothing, 0, 0, true));
        // Each slot has a none item marking that the slot can be empty.
        m_gear.Add(Gear("CrewEquipment_Gloves_None", GearType.Gloves, 0, 0, true).Set("m_isNoneItem", true));
        m_gear.Add(Gear("CrewEquipment_Holster_None", GearType.HolsterItem, 0, 0, true).Set("m_isNoneItem", true));
        m_gear.Add(Gear("CrewEquipment_Headgear_None", GearType.Headgear, 0, 0).Set("m_isNoneItem", true));
        m_gear.Add(Gear("CrewEquipment_Boots_None", GearType.Boots, 0, 0).Set("m_isNoneItem", true));
        m_gear.Add(Gear("CrewEquipment_Headgear_Cap", GearType.Headgear, 0, 0, true));
        m_gear.Add(Gear("CrewEquipment_Boots_Plain", GearType.Boots, 0, 0, true));
        // The assignment inside Add keeps a field reference for the tests while still listing the
        // item with the rest of the gear.
        m_gear.Add(m_helmet = Gear("CrewEquipment_Headgear_Helmet", GearType.Headgear, 100, 3));
        m_gear.Add(m_visor = Gear("CrewEquipment_Headgear_Visor", GearType.Headgear, 60, 1));
        m_gear.Add(m_magBoots = Gear("CrewEquipment_Boots_Mag", GearType.Boots, 50, 2));
        // Only the helmet sets a variant index. The preset test checks that variant 1 reaches
        // every crew member's headgear.
        m_heavyPreset = Asset<CrewEquipmentCataloguePreset>("Preset_Heavy").Set("m_presetItems", new[]
        {
            new CrewEquipmentCataloguePreset.PresetItemVariantPair { m_item = m_helmet, m_variantIndex = 1 },
            new CrewEquipmentCataloguePreset.PresetItemVariantPair { m_item = m_magBoots },
        });
        // Two bodies; the second has its own hair styles, the rest is shared.
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemModelType>("Body_A").Set("m_modelTypeIndex", 0).Set("m_jabberVoices", new[] { "JABBER" }).Set("m_jabberYelps", new[] { "YELP" }));
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemModelType>("Body_B").Set("m_modelTypeIndex", 1).Set("m_jabberVoices", new[] { "JABBER" }).Set("m_jabberYelps", new[] { "YELP" }));
        // No potential hair colours for this skin.
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemSkin>("Skin_Light").Set("m_potentialHairColours", new int[0]));
        // Short and Long hair carry filter mask 1 while Bun carries 2, so the two bodies get
        // different hair choices. The edit test checks that the hair matches the new body after it
        // changes.
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemHairMesh>("Hair_Short").Set("m_filterForModelType", true).Set("m_modelTypeFilterMask", 1));
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemHairMesh>("Hair_Long").Set("m_filterForModelType", true).Set("m_modelTypeFilterMask", 1));
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemHairMesh>("Hair_Bun").Set("m_filterForModelType", true).Set("m_modelTypeFilterMask", 2));
        // A facial hair entry, so the facial hair selector has one option.
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemHairMesh>("Beard_None").Set("m_isFacialHair", true));
        // Two hair colours, at lookup indices 0 and 1.
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemHairColour>("HairColour_Black").Set("m_hairColourLookupIndex", 0));
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemHairColour>("HairColour_Red").Set("m_hairColourLookupIndex", 1));
        // Two colour variants give EyeColoursNext a second colour to move to, so the saved eye
        // colour can be compared after a change.
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemEyeVariant>("Eyes_Round").Set("m_colourVariants", new[]
        {
            new CharacterAppearanceCatalogueItemEyeVariant.VariantColour { m_skinColourTextures = new[] { new Texture2D(1, 1) } },
            new CharacterAppearanceCatalogueItemEyeVariant.VariantColour { m_skinColourTextures = new[] { new Texture2D(1, 1) } },
        }));
        // The mouth's skin-colour texture array has one entry, matching the single skin.
        m_looks.Add(Asset<CharacterAppearanceCatalogueItemMouthVariant>("Mouth_Smile").Set("m_skinColourTextures", new[] { new Texture2D(1, 1) }));
    }

    /// <summary>
    /// Names the instance because tests and saves identify assets by name, for example the cap
    /// lookup and the model names compared after a load.
    /// </summary>
    private static T Asset<T>(string name) where T : ScriptableObject
    {
        // ScriptableObjects are made through CreateInstance rather than with new.
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// The role identifier is the asset name. Empty skill arrays give the role no abilities or
    /// improvements.
    /// </summary>
    private static CrewRoleTypeData Role(string name)
    {
        // Set returns the object, so assignments chain.
        return Asset<CrewRoleTypeData>(name).Set("m_roleIdentifier", name).Set("m_skillAbilities", new CrewSkillAbilityBool[0])
            .Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
    }

    /// <summary>
    /// Builds a catalogue gear item with the given slot, price and armour. Default items are those
    /// crew start in.
    /// </summary>
    private static CrewEquipmentCatalogueItem Gear(string name, GearType type, int price, int armour, bool isDefault = false)
    {
        // 1x1 textures stand in for the icon and mesh texture that the item buttons and avatar
        // renderers read.
        return Asset<CrewEquipmentCatalogueItem>(name).Set("m_equipmentType", type).Set("m_price", price).Set("m_armorValue", armour)
            .Set("m_isDefaultItem", isDefault).Set("m_icon", new Texture2D(1, 1)).Set("m_texture", new Texture2D(1, 1));
    }

    // ---- The boot systems, then a new campaign as the main menu starts one. ----
    private void StartCampaign(int credits)
    {
        // Requiring both roles gives the new campaign two crew. The starting credits are the
        // budget each test checks purchases against.
        GameMode mode = Asset<GameMode>("GameMode_MainCampaign")
            .Set("m_roleRequirements", new[] { m_captain, m_engineer }).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_startingCredits", credits).Set("m_shipUpgradeSpecification", PlainShip(out ShipUpgradeEquippableCatalogueItem livery));
        // One backstory option per group, so every crew member gets the same background.
        CrewMemberBackstoryGroupType upbringing = Asset<CrewMemberBackstoryGroupType>("Upbringing").Set("m_backstoryIdentifier", "Upbringing").Set("m_allItems", new List<string> { "backstory_farm" });
        CrewMemberBackstoryGroupType hobby = Asset<CrewMemberBackstoryGroupType>("Hobby").Set("m_backstoryIdentifier", "Hobby").Set("m_allItems", new List<string> { "backstory_chess" });
        // A single surname and first name mean every crew member is created as "Ada Vance", which
        // the name assertions expect.
        CrewNamesCatalogueItem names = Asset<CrewNamesCatalogueItem>("Names").Set("m_surnamesText", new TextAsset("Vance"))
            .Set("m_firstNamesMaleText", new TextAsset("Ada")).Set("m_firstNamesFemaleText", new TextAsset("Ada"));
        // The game's text: English with no strings, and the font group processed strings look characters up in.
        LanguageSelection languages = ScriptableObject.CreateInstance<LanguageSelection>()
            .Set("m_supportedLanguages", new[] { new LanguageSelection.SupportedLanguage { m_languageToken = "en", m_isDefault = true, m_forLanaguages = new SystemLanguage[0] } });
        // A language with no strings, so text shown by the screen is not resolved from any string
        // table here.
        ProcessedLanguageData text = ScriptableObject.CreateInstance<ProcessedLanguageData>().Set("m_identifierName", "Language_Main")
            .Set("m_allLanguages", new[] { new ProcessedLanguageData.ProcessedLanguage("en").Set("m_allStrings", new ProcessedLanguageData.PreProcessedString[0]) })
            .Set("m_fontGroup", ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new[] { Font() }));
        // Everything the catalogues load from; each asset must be in this list to be found by the
        // systems built below.
        List<CatalogueScriptableObject> items = new List<CatalogueScriptableObject> { mode, text, livery, Asset<ShipUpgradeLiveryBaseTextureColourGroup>("LiveryColours"),
            m_captain, m_engineer, upbringing, hobby, names, m_heavyPreset };
        items.AddRange(m_gear);
        items.AddRange(m_looks);

        // The build's version, which a save is stamped with and checked against when loaded.
        Resources.Register("MainBuildInfo", new TextAsset("9000\nTest\nRELEASE"));
        // Objects created inside this callback form the loaded scene that the boot systems start
        // from.
        EngineLoop.LoadObjects(() =>
        {
            // Creates the loader systems that receive the catalogue assets and language selection.
            GameObject systems = BootScene.LoaderSystems(items.ToArray(), languages);
            systems.AddComponent<CrewEquipmentCatalogue>();
            systems.AddComponent<CharacterAppearanceCatalogue>();
            // XP thresholds for the two levels after the first.
            systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
            systems.AddComponent<CrewNamesCatalogue>();
            // Age range for generated crew.
            systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
            // The rumble component needs a mixer stamp, provided by a Rumbler on the same object.
            systems.AddComponent<ControllerRumble>().Set("m_rumbleMixerStamp", systems.AddComponent<Rumbler>());
            systems.AddComponent<UIPopupManager>();
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<MouseEventGenerator>();
            // The save process asks these booths for ship and avatar pictures, so they are created
            // with the systems.
            AddPhotoBooths(systems.transform);
        });
        // A bounded wait: the test fails instead of hanging if loading never completes.
        Assert.True(EngineLoop.RunUntil(() => SystemLoader.Instance.IsLoadComplete(), 100));
        // Starts the campaign as the main menu does, which creates the crew from the catalogues.
        CurrentGameState.Instance.CreateNewSaveGameStandard();
        // Lets components created by the new save run their first frames before the test checks
        // for exceptions.
        EngineLoop.Frames(5);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A font with glyphs for the letters, which is what typed names are checked against.
    private static tk2dFontData Font()
    {
        // A dictionary-based font: each character in charDictKeys maps to the glyph at the same
        // index in charDictValues, so the two lists must stay the same length.
        tk2dFontData font = EngineLoop.NewPrefab("Font").AddComponent<tk2dFontData>();
        font.useDictionary = true;
        foreach (char c in "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz")
        {
            font.charDictKeys.Add(c);
            font.charDictValues.Add(new tk2dFontChar { advance = 1 });
        }
        return font;
    }

    /// <summary>
    /// Wraps the boot scene helpers so the livery and the ship specification that uses it are
    /// created together.
    /// </summary>
    private static ShipUpgradeSpecification PlainShip(out ShipUpgradeEquippableCatalogueItem livery)
    {
        livery = BootScene.PlainLivery();
        return BootScene.PlainShip(livery);
    }

    // The photo booths a save asks for its picture: a bare booth ship, portraits of the avatar.
    private void AddPhotoBooths(Transform parent)
    {
        // A ship prefab whose livery component is flagged as a photobooth one and has no materials
        // to update.
        GameObject boothShip = EngineLoop.BuildPrefab("PhotoboothShip", ship => ship.AddComponent<ShipGraphics>()
            .Set("m_livery", ship.AddComponent<SetShipLiveryTexture>().Set("m_isPhotobooth", true).Set("m_materialsToUpdate", new Material[0])));
        PhotoBoothManager booths = Child<PhotoBoothManager>("PhotoBooths", parent);
        ShipLiveryPhotobooth livery = Booth<ShipLiveryPhotobooth>(booths.transform);
        MeshRenderer baseTexture = Child<MeshRenderer>("BaseTexture", livery.transform);
        // The livery booth renders its base texture through this material.
        baseTexture.sharedMaterial = new Material(Shader.Find("ShipLivery"));
        livery.Set("m_targetSize", 256).Set("m_baseTextureRenderer", baseTexture).Set("m_baseTextureSlotName", "BaseTexture")
            .Set("m_textMeshes", new tk2dTextMesh[0]).Set("m_textMeshSlotNames", new string[0]).Set("m_artSlots", new Renderer[0]).Set("m_artSlotsSlotNames", new string[0]);
        // No character nodes: the ship-and-crew picture places no crew models.
        ShipAndCrewPhotoBooth shipAndCrew = Booth<ShipAndCrewPhotoBooth>(booths.transform).Set("m_shipPrefab", boothShip)
            .Set("m_characterGraphicsNodes", new Transform[0]).Set("m_characterPrefab", EngineLoop.NewPrefab("Nobody"))
            .Set("m_enableWhenCapturing", new GameObject("CaptureLight"));
        shipAndCrew.Set("m_shipGraphicsNode", shipAndCrew.transform);
        // The avatar booth spawns the same avatar prefab the hub uses.
        CharacterAvatarPhotoBooth avatar = Booth<CharacterAvatarPhotoBooth>(booths.transform).Set("m_characterPrefab", AvatarPrefab());
        avatar.Set("m_characterGraphicsNode", avatar.transform);
        // The manager finds both booths through these two fields.
        booths.Set("m_shipCrewPhotoBooth", shipAndCrew).Set("m_avatarPhotobooth", avatar);
    }

    /// <summary>
    /// Names the booth after its type and gives it the camera each booth captures with.
    /// </summary>
    private static T Booth<T>(Transform parent) where T : Component
    {
        T booth = Child<T>(typeof(T).Name, parent);
        return booth.Set("m_camera", booth.gameObject.AddComponent<Camera>());
    }

    // ---- Scene parts. ----
    private static T Child<T>(string name, Transform parent) where T : Component
    {
        T c = new GameObject(name).AddComponent<T>();
        c.transform.SetParent(parent, false);
        return c;
    }

    /// <summary>
    /// Registers the label under its name so tests can read it through m_labels.
    /// </summary>
    private GearLabel Label(string name, Transform parent)
    {
        GearLabel label = Child<GearLabel>(name, parent);
        m_labels[name] = label;
        return label;
    }

    /// <summary>
    /// Creates a TwoStateButton subtype as a child and gives it the parts a button needs.
    /// </summary>
    private static T Button<T>(string name, Transform parent) where T : TwoStateButton
    {
        return Dress(Child<T>(name, parent));
    }

    /// <summary>
    /// The 10 x 10 collider is what mouse clicks hit. It spans five units either side of the
    /// button's centre, so the tests move buttons to y 20 and 40 to keep the colliders from
    /// overlapping.
    /// </summary>
    private static T Dress<T>(T button) where T : TwoStateButton
    {
        button.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
        // An empty hover object the button can show and hide.
        GameObject hover = new GameObject("Hover");
        hover.transform.SetParent(button.transform, false);
        GearLabel text = Child<GearLabel>("Text", button.transform);
        return button.Set("m_textSetter", text).Set("m_backgroundSprite", Child<tk2dSprite>("Back", button.transform))
            .Set("m_textSetterBumpNode", text.transform).Set("m_hoverHierarchy", hover);
    }

    /// <summary>
    /// Value and change labels are registered as name and name + "Change". For example, Armour
    /// shows "0" and ArmourChange shows "+3" while the helmet is previewed. The bars use a maximum
    /// of 20.
    /// </summary>
    private UpgradeableStatDisplay Stat(string name, Transform parent)
    {
        return Child<UpgradeableStatDisplay>(name, parent).Set("m_numericalValueText", Label(name, parent)).Set("m_numericalChangeValueText", Label(name + "Change", parent))
            .Set("m_mainProgressBar", Child<ScalingProgressBar>("Main", parent)).Set("m_betterStatProgressBar", Child<ScalingProgressBar>("Better", parent))
            .Set("m_worseStatProgressBar", Child<ScalingProgressBar>("Worse", parent)).Set("m_max", 20f);
    }

    /// <summary>
    /// A skinned renderer with a Character-shader material, used for each mesh the avatar graphics
    /// swap.
    /// </summary>
    private static SkinnedMeshRenderer Skin(string name, Transform parent)
    {
        SkinnedMeshRenderer r = Child<SkinnedMeshRenderer>(name, parent);
        r.sharedMaterial = new Material(Shader.Find("Character"));
        return r;
    }

    // A crew avatar as the hub spawns it: graphics with body, hair and gear meshes, and preview flashes.
    private static GameObject AvatarPrefab()
    {
        return EngineLoop.BuildPrefab("CrewAvatar", root => DressAvatar(root));
    }

    /// <summary>
    /// Also used on the edit popup's preview object, so the preview has the same graphics wiring as
    /// a spawned avatar.
    /// </summary>
    private static CharacterAvatar DressAvatar(GameObject root)
    {
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            CharacterGraphics graphics = root.AddComponent<CharacterGraphics>();
            CharacterPreviewFlashes flashes = root.AddComponent<CharacterPreviewFlashes>();
            // Separate male and female body renderers plus a gear renderer. The graphics object
            // switches between the two bodies by model.
            SkinnedMeshRenderer male = Skin("Male", root.transform), female = Skin("Female", root.transform), gear = Skin("Gear", root.transform);
            graphics.Set("m_renderer", new[] { male, female }).Set("m_gearRenderer", new[] { gear }).Set("m_modelMale", male.gameObject).Set("m_modelFemale", female.gameObject)
                .Set("m_avatar", avatar).Set("m_hairMesh", Skin("Hair", root.transform)).Set("m_facialHairMesh", Skin("Beard", root.transform))
                .Set("m_hairEnable", Host.Empty("HairOn", root.transform)).Set("m_facialHairEnable", Host.Empty("BeardOn", root.transform))
                .Set("m_bootsRenderer", Skin("Boots", root.transform)).Set("m_glovesRenderer", Skin("Gloves", root.transform))
                .Set("m_headgearRenderer", Skin("Headgear", root.transform)).Set("m_holsterRenderer", Skin("Holster", root.transform))
                .Set("m_previewFlashes", flashes).Set("m_battlestationMode", true);
            // One flash setting is shared by preview and purchase flashes.
            FlashManagerFlashSetting flash = ScriptableObject.CreateInstance<FlashManagerFlashSetting>().Set("m_duration", 1f).Set("m_maxColor", Color.white);
            // One flash manager for each gear slot.
            flashes.Set("m_headgear", Child<FlashManager>("HeadFlash", root.transform)).Set("m_gloves", Child<FlashManager>("GloveFlash", root.transform))
                .Set("m_body", Child<FlashManager>("BodyFlash", root.transform)).Set("m_boots", Child<FlashManager>("BootFlash", root.transform))
                .Set("m_holster", Child<FlashManager>("HolsterFlash", root.transform)).Set("m_previewFlash", flash).Set("m_purchaseFlash", flash).Set("m_avatar", avatar);
            // Links the avatar to its graphics, movement and instruction runner.
            avatar.Set("m_characterGraphics", graphics).Set("m_characterMovement", root.AddComponent<CharacterMovementController>())
                .Set("m_instructionRunner", root.AddComponent<InstructionRunner>());
            return avatar;
        }
    }

    // ---- The crew gear screen of the hub, as its scene holds it. ----
    private void OpenCrewGearScreen()
    {
        // Each item button's "Select" child is the selectable that ItemButtonFor finds and clicks.
        GameObject itemButton = EngineLoop.BuildPrefab("GearItemButton", root =>
        {
            CrewGearItemButton b = root.AddComponent<CrewGearItemButton>();
            MeshRenderer icon = Child<MeshRenderer>("Icon", root.transform);
            icon.sharedMaterial = new Material(Shader.Find("Icon"));
            b.Set("m_itemIcon", icon).Set("m_propertySprites", new tk2dBaseSprite[0]).Set("m_button", Button<TwoStateButton>("Select", root.transform))
                .Set("m_equippedHierarchy", Host.Empty("Equipped", root.transform)).Set("m_notEquippedHierarchy", Host.Empty("NotEquipped", root.transform))
                .Set("m_highlightButton", Button<TwoStateButton>("Highlight", root.transform)).Set("m_tmpText", Child<GearLabel>("Title", root.transform));
        });
        // A bare dressed button; the preset list populator spawns one per preset.
        GameObject presetButton = EngineLoop.BuildPrefab("PresetButton", root => Dress(root.AddComponent<TwoStateButton>()));
        // One panel per crew member in the select list. SelectCrew clicks its selectable and reads
        // its crew member.
        GameObject crewPanel = EngineLoop.BuildPrefab("CrewPanel", root => root.AddComponent<BattleStationCrewPanel>().Set("m_selectedHighlight", Host.Empty("Highlight", root.transform))
            .Set("m_selectButton", Button<TwoStateButton>("Select", root.transform)).Set("m_nameTextMesh", Child<GearLabel>("Name", root.transform))
            .Set("m_roleDisplay", Child<CrewMemberRoleDisplay>("Role", root.transform).Set("m_singleSkillHierarchy", Host.Empty("Single", root.transform))
                .Set("m_dualSkillHierarchy", Host.Empty("Dual", root.transform)).Set("m_primarySkillSprites", new tk2dSprite[0]).Set("m_secondarySkillSprite", new tk2dSprite[0])
                .Set("m_primarySkillLevels", new tk2dTextMeshMulti[0]).Set("m_secondarySkillLevels", new tk2dTextMeshMulti[0])));
        // Created here, before the load below, because InfoPanel copies m_editPopupPrefab into the
        // info panel.
        m_editPopupPrefab = EditCharacterPopupPrefab();
        GameObject avatar = AvatarPrefab();

        EngineLoop.LoadObjects(() =>
        {
            Transform screen = new GameObject("CrewGearScreen").transform;
            // Two starting nodes, one for each crew member's avatar.
            Child<BattleStationCrewSpawner>("CrewSpawner", screen).Set("m_prefabToSpawn", avatar)
                .Set("m_startingNodes", new[] { Host.Empty("Node0", screen).transform, Host.Empty("Node1", screen).transform })
                .Set("m_navMeshArea", Child<NavMeshArea>("NavMesh", screen)).Set("m_idleNavigation", Child<BattleStationCrewIdleNavigation>("Idle", screen)
                    .Set("m_walkNodes", new Transform[0]).Set("m_congregationAreas", new BattleStationCongregationArea[0]));

            // Assigned before InfoPanel runs, because the info panel stores m_crewList as the list
            // to refresh.
            m_crewList = Child<BattleStationCrewSelectList>("CrewList", screen).Set("m_crewPanelSelectPrefab", crewPanel)
                .Set("m_layoutGrid", Child<LayoutGrid>("CrewGrid", screen)).Set("m_backButtonHook", Child<UIInteractionFilterHookToEvent>("Back", screen))
                .Set("m_gamepadControls", Child<UIInteractionFilterSelectCrewGamepadBattlestation>("Gamepad", screen));

            m_infoPanel = InfoPanel(screen);
            // The controller links crew selection to the info panel.
            CrewGearScreenController controller = Child<CrewGearScreenController>("Controller", screen).Set("m_crewSelectList", m_crewList).Set("m_crewInfoPanel", m_infoPanel);

            Transform browser = Host.Empty("Browser", screen).transform;
            // Each category pairs a button with a slot type, a title token, an icon quad and an
            // alert object. The tests click these buttons through m_categoryButtons.
            CrewGearCategorySelectButton[] categories = new[] { GearType.Headgear, GearType.Boots }.Select(type =>
            {
                TwoStateButton b = Button<TwoStateButton>("Category" + type, browser);
                m_categoryButtons[type] = b;
                MeshRenderer quad = Child<MeshRenderer>("Quad" + type, browser);
                quad.sharedMaterial = new Material(Shader.Find("Icon"));
                return Child<CrewGearCategorySelectButton>("CategorySelect" + type, browser).Set("m_button", b).Set("m_selectionType", type)
                    .Set("m_categoryTitle", "gear_category_" + type).Set("m_imageQuad", quad).Set("m_alertDisplay", Host.Empty("Alert" + type, browser));
            }).ToArray();

            // Both grids get a LayoutGrid and a scroll area; the populators spawn buttons under
            // them.
            m_itemListGrid = Host.Empty("ItemGrid", browser);
            m_presetListGrid = Host.Empty("PresetGrid", browser);
            CrewGearListPopulator list = Child<CrewGearListPopulator>("ItemList", browser).Set("m_itemButtonPrefab", itemButton)
                .Set("m_layoutGrid", m_itemListGrid.AddComponent<LayoutGrid>()).Set("m_scrollableArea", Scroll(browser, m_itemListGrid.transform)).Set("m_titleText", Label("ListTitle", browser));
            CrewGearPresetListPopulator presets = Child<CrewGearPresetListPopulator>("PresetList", browser).Set("m_presetButtonPrefab", presetButton)
                .Set("m_layoutGrid", m_presetListGrid.AddComponent<LayoutGrid>()).Set("m_scrollableArea", Scroll(browser, m_presetListGrid.transform));

            Transform details = Host.Empty("ItemDetails", browser).transform;
            m_equipButton = Button<TwoStateButton>("Equip", details);
            m_equipAllButton = Button<TwoStateButton>("EquipAll", details);
            // The single purchase uses the Equip button and shows its cost in the "Price" label.
            // The all-crew hold below uses EquipAll and "PriceAll".
            m_purchaseHold = Purchase("Hold", details, m_equipButton, Label("Price", details));
            CrewGearItemDetailsDisplay itemDetails = details.gameObject.AddComponent<CrewGearItemDetailsDisplay>()
                .Set("m_armourStatSetter", SmallStat("ArmourSmall", details)).Set("m_speedStatSetter", SmallStat("SpeedSmall", details))
                .Set("m_radiationStatSetter", SmallStat("RadiationSmall", details)).Set("m_vacuumStatSetter", SmallStat("VacuumSmall", details))
                .Set("m_titleTextSetter", Label("ItemTitle", details)).Set("m_descriptionTextSetter", Label("ItemDescription", details))
                .Set("m_purchaseButton", m_purchaseHold).Set("m_purchaseButtonAll", Purchase("HoldAll", details, m_equipAllButton, Label("PriceAll", details)))
                .Set("m_alreadyEquippedHierarchy", Host.Empty("ItemEquipped", details)).Set("m_notAlreadyEquippedHierarchy", Host.Empty("ItemNotEquipped", details))
                .Set("m_alreadyEquippedHierarchyAll", Host.Empty("ItemEquippedAll", details)).Set("m_notAlreadyEquippedHierarchyAll", Host.Empty("ItemNotEquippedAll", details))
                .Set("m_purchaseButtonSelectable", m_equipButton).Set("m_purchaseButtonSelectableAll", m_equipAllButton)
                .Set("m_stockCounterText", Label("Stock", details)).Set("m_crewInfoPanel", m_infoPanel);

            Transform presetView = Host.Empty("PresetDetails", browser).transform;
            m_presetEquipButton = Button<TwoStateButton>("PresetEquip", presetView);
            m_presetEquipAllButton = Button<TwoStateButton>("PresetEquipAll", presetView);
            MeshRenderer presetIcon = Child<MeshRenderer>("PresetIcon", presetView);
            presetIcon.sharedMaterial = new Material(Shader.Find("Icon"));
            // The preset view has its own equip and equip-all buttons, separate from the item
            // view, and a preview test checks that only the item view is hidden when a preset is
            // chosen.
            CrewGearPresetDetailsDisplay presetDetails = presetView.gameObject.AddComponent<CrewGearPresetDetailsDisplay>()
                .Set("m_titleTextSetter", Label("PresetTitle", presetView)).Set("m_descriptionTextSetter", Label("PresetDescription", presetView))
                .Set("m_iconRenderer", presetIcon).Set("m_equipButton", m_presetEquipButton).Set("m_equipAllButton", m_presetEquipAllButton)
                .Set("m_alreadyEquippedHierarchy", Host.Empty("PresetEquipped", presetView)).Set("m_notAlreadyEquippedHierarchy", Host.Empty("PresetNotEquipped", presetView))
                .Set("m_crewInfoPanel", m_infoPanel);

            // The browser panel holds every part: categories, both lists, both detail views and
            // the controller.
            browser.gameObject.AddComponent<CrewGearBrowserPanel>().Set("m_categories", categories).Set("m_listPopulator", list)
                .Set("m_listPopulatorPresets", presets).Set("m_itemDetailsDisplay", itemDetails).Set("m_gearScreenController", controller)
                .Set("m_presetDetailsDisplay", presetDetails);
        });
        // Two frames let the spawned crew and list buttons be created before the tests search for
        // them.
        EngineLoop.Frames(2);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Builds a scroll area whose moving node is the grid itself, with a 100-unit collider and a
    /// thumb of the same maximum height.
    /// </summary>
    private ScrollableArea Scroll(Transform parent, Transform contents)
    {
        BoxCollider area = Child<BoxCollider>("ScrollArea", parent);
        area.size = new Vector3(100, 100, 1);
        Transform thumbNode = Host.Empty("Thumb", parent).transform;
        ScrollableThumb thumb = Child<ScrollableThumb>("ScrollThumb", parent).Set("m_thumbSprite", Child<tk2dSlicedSprite>("ThumbSprite", parent))
            .Set("m_thumbCollider", Child<BoxCollider>("ThumbCollider", parent)).Set("m_thumb", thumbNode).Set("m_maxHeight", 100f);
        return Child<ScrollableArea>("Scroll", parent).Set("m_contentsTransform", contents).Set("m_movingNode", contents)
            .Set("m_scrollableAreaCollider", area).Set("m_thumb", thumb);
    }

    /// <summary>
    /// A compact stat display with a value label, no tint sprites and one icon.
    /// </summary>
    private static UpgradeableStatDisplaySmall SmallStat(string name, Transform parent)
    {
        return Child<UpgradeableStatDisplaySmall>(name, parent).Set("m_textValueSetter", Child<GearLabel>("Value", parent))
            .Set("m_tintSprites", new tk2dBaseSprite[0]).Set("m_sprite", Child<tk2dSprite>("Icon", parent));
    }

    /// <summary>
    /// The purchase completes after 0.5 seconds of holding the confirm button. In the tests, a 0.6
    /// s hold buys, while a 0.2 s hold posts PURCHASE_CANCEL and buys nothing.
    /// </summary>
    private static PurchaseEquipButton Purchase(string name, Transform parent, UISelectable click, GearLabel price)
    {
        // Clicking the linked selectable also purchases, which is how several tests buy with
        // Click.
        return Child<PurchaseEquipButton>(name, parent).Set("m_clickButton", click).Set("m_holdButton", UIInteractionStack.PressedButton.ConfirmButton)
            .Set("m_radialSpriteForButtonPress", Child<tk2dRadialSprite>("Radial", parent)).Set("m_radialSpriteActive", Child<SetActiveWrapper>("RadialOn", parent))
            .Set("m_priceText", price).Set("m_holdTime", 0.5f).Set("m_audioStartEvent", "PURCHASE_START").Set("m_audioConfirmEvent", "PURCHASE_CONFIRM")
            .Set("m_audioCancelEvent", "PURCHASE_CANCEL").Set("m_audioProgressParameter", new SerialisedParameter { m_parameterLookupName = "PURCHASE_PROGRESS" })
            .Set("m_audioVoice", Child<WingroveAudioVoice>("Voice", parent));
    }

    /// <summary>
    /// Builds the crew info panel and also records its edit button in m_editButton for the edit
    /// tests.
    /// </summary>
    private BattleStationCrewInfoPanel InfoPanel(Transform parent)
    {
        Transform panel = Host.Empty("CrewInfo", parent).transform;
        m_editButton = Button<TwoStateButton>("Edit", panel);
        // The names, bio, stat, skill and unlock labels are all registered, so tests can read them
        // by name.
        return panel.gameObject.AddComponent<BattleStationCrewInfoPanel>()
            .Set("m_firstName", Label("FirstName", panel)).Set("m_secondName", Label("SecondName", panel)).Set("m_editButtons", new[] { m_editButton })
            .Set("m_editCharacterPopupPrefab", m_editPopupPrefab).Set("m_bioField", Label("Bio", panel))
            .Set("m_armourStat", Stat("Armour", panel)).Set("m_movementStat", Stat("Movement", panel))
            .Set("m_radiationStat", Stat("Radiation", panel)).Set("m_vacuumResistStat", Stat("Vacuum", panel))
            .Set("m_secondarySkillLockedHierarchy", Host.Empty("Locked", panel)).Set("m_secondarySkillActiveHierarchy", Host.Empty("Active", panel))
            .Set("m_secondarySkillUnlockedBlankHierarchy", Host.Empty("Blank", panel)).Set("m_primarySkillText", Label("Skill", panel))
            .Set("m_primarySkillLevelText", Label("SkillLevel", panel)).Set("m_primarySkillIcon", Child<tk2dSprite>("SkillIcon", panel))
            .Set("m_secondarySkillText", Label("Skill2", panel)).Set("m_secondarySkillLevelText", Label("Skill2Level", panel))
            .Set("m_secondarySkillIcon", Child<tk2dSprite>("Skill2Icon", panel)).Set("m_secondarySkillUnlocksAtText", Label("UnlocksAt", panel))
            .Set("m_selectListToRefresh", m_crewList);
    }

    private GameObject EditCharacterPopupPrefab()
    {
        return EngineLoop.BuildPrefab("EditCharacterPopup", root =>
        {
            // Names each selector's buttons name + "Prev" and name + "Next", which is how the
            // tests find "BodyNext" and "EyeColoursNext".
            PrevNextButton Arrows(string name) => Child<PrevNextButton>(name, root.transform)
                .Set("m_prevButton", Button<TwoStateButton>(name + "Prev", root.transform)).Set("m_nextButton", Button<TwoStateButton>(name + "Next", root.transform));
            // The preview is a fully dressed avatar, so appearance changes made in the popup have
            // renderers to apply to.
            root.AddComponent<EditCharacterPopup>().Set("m_characterPreview", DressAvatar(Host.Empty("Preview", root.transform)))
                .Set("m_doneButton", Button<TwoStateButton>("Done", root.transform)).Set("m_cancelButton", Button<TwoStateButton>("Cancel", root.transform))
                .Set("m_hairStyle", Arrows("HairStyle")).Set("m_hairColour", Arrows("HairColour")).Set("m_facialHair", Arrows("FacialHair"))
                .Set("m_facialHairColour", Arrows("FacialHairColour")).Set("m_eyes", Arrows("Eyes")).Set("m_eyeColours", Arrows("EyeColours"))
                .Set("m_mouth", Arrows("Mouth")).Set("m_skin", Arrows("Skin")).Set("m_body", Arrows("Body"))
                .Set("m_firstNameButton", NameField("FirstName", root.transform)).Set("m_secondNameButton", NameField("SecondName", root.transform))
                .Set("m_facialHairDownChangeSource", new UISelectable[0]).Set("m_facialHairDownChangeTarget", new UISelectable[0]);
        });
    }

    /// <summary>
    /// The field's button is named exactly as the field, so Find(popup, "FirstName") returns it.
    /// The max-length label is name + "Count".
    /// </summary>
    private static TextEditorButton NameField(string name, Transform parent)
    {
        TextEditorButton field = Button<TextEditorButton>(name, parent);
        GameObject textObject = Host.Empty(name + "Text", parent);
        textObject.AddComponent<MeshFilter>();
        textObject.AddComponent<MeshRenderer>();
        // The text mesh needs a mesh filter and renderer on the same object.
        tk2dTextMeshMulti text = textObject.AddComponent<tk2dTextMeshMulti>();
        return field.Set("m_cursorPosition", Host.Empty(name + "Cursor", parent).transform).Set("m_textField", text)
            .Set("m_keyboardInputMask", Child<TextEditKeyboardInputMask>(name + "Keys", parent)).Set("m_maxLengthText", Child<GearLabel>(name + "Count", parent));
    }

    // ---- Input: what the screen's buttons and the purchase hold receive from the interaction stack. ----
    private static void Click(UISelectable button)
    {
        button.PressDown();
        button.PressUp();
    }

    /// <summary>
    /// Sends PressDown, then one Held event after each frame while t steps from 0 by the frame
    /// time, up to and including the given seconds, then Release. The total held time therefore
    /// covers at least the requested seconds.
    /// </summary>
    private static void Hold(PurchaseEquipButton hold, float seconds)
    {
        hold.SendButtonEvent(new UIInteractionStack.ButtonInputEvent { m_buttonPressed = UIInteractionStack.PressedButton.ConfirmButton, m_actionType = UIInteractionStack.ButtonPressType.PressDown });
        for (float t = 0; t <= seconds; t += EngineLoop.FrameTime)
        {
            EngineLoop.Frame();
            hold.SendButtonEvent(new UIInteractionStack.ButtonInputEvent { m_buttonPressed = UIInteractionStack.PressedButton.ConfirmButton, m_actionType = UIInteractionStack.ButtonPressType.Held });
        }
        hold.SendButtonEvent(new UIInteractionStack.ButtonInputEvent { m_buttonPressed = UIInteractionStack.PressedButton.ConfirmButton, m_actionType = UIInteractionStack.ButtonPressType.Release });
    }

    /// <summary>
    /// Each key is down for one frame and up for the next, so the text editor sees one press per
    /// key. Letters arrive lowercase because no shift key is held, which is why typing Z, O, E
    /// gives "zoe".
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

    /// <summary>
    /// Includes inactive objects, and First throws if no selectable has the name.
    /// </summary>
    private static UISelectable Find(Transform root, string name)
    {
        return root.GetComponentsInChildren<UISelectable>(true).First(b => b.name == name);
    }

    /// <summary>
    /// Read anew on each use, so assertions see the save data at that moment.
    /// </summary>
    private SaveData Campaign => SaveTypeAccess.Instance.GetCampaignData().GetData();

    /// <summary>
    /// Clicks the panel at the given list position, then waits a frame so the info panel and gear
    /// screen refresh for that crew member. Index 0 is the captain in these tests.
    /// </summary>
    private CrewMemberData SelectCrew(int index)
    {
        BattleStationCrewPanel panel = m_crewList.GetAllPanels()[index];
        Click(panel.GetSelectable());
        EngineLoop.Frame();
        return panel.GetCrewMember();
    }

    /// <summary>
    /// Single throws if the item is not listed or is listed twice, so the item's category must be
    /// open first.
    /// </summary>
    private UISelectable ItemButtonFor(CrewEquipmentCatalogueItem item)
    {
        CrewGearItemButton button = m_itemListGrid.GetComponentsInChildren<CrewGearItemButton>().Single(b => b.GetItem() == item);
        return button.transform.Find("Select").GetComponent<UISelectable>();
    }

    // ---- Job 9: crew gear. ----

    [Fact]
    public void BrowsingTheHelmetsPreviewsTheStatsThenHoldingToBuyEquipsAndPays()
    {
        // 500 credits are enough for the 100-credit helmet.
        StartCampaign(500);
        OpenCrewGearScreen();
        CrewMemberData captain = SelectCrew(0);
        Assert.Equal("Vance", m_labels["SecondName"].Text);
        // The starting defaults all have 0 armour.
        Assert.Equal("0", m_labels["Armour"].Text);

        // Opens the headgear list; the next frame lets its buttons spawn before ItemButtonFor
        // searches.
        Click(m_categoryButtons[GearType.Headgear]);
        EngineLoop.Frame();
        Click(ItemButtonFor(m_helmet));
        EngineLoop.Frame();
        // Previewing the helmet shows its price and the armour change 3 - 0 = +3.
        Assert.Equal("100", m_labels["Price"].Text);
        Assert.Equal("+3", m_labels["ArmourChange"].Text);

        // 0.6 seconds is past the 0.5-second hold time, so the purchase completes.
        Hold(m_purchaseHold, 0.6f);
        EngineLoop.Frame();
        Assert.Same(m_helmet, captain.GetEquipment().GetItem(GearType.Headgear));
        // 500 - 100 = 400.
        Assert.Equal(400, Campaign.GetCredits());
        Assert.Contains("EQUIP_CREW_GEAR", WingroveRoot.PostedEventNames);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void APresetIsPreviewedThenBoughtForOneThenForEveryoneElse()
    {
        StartCampaign(500);
        OpenCrewGearScreen();
        CrewMemberData captain = SelectCrew(0);
        Click(m_presetListGrid.GetComponentInChildren<TwoStateButton>());
        // The preset's armour change is 3 from the helmet plus 2 from the mag boots, over defaults
        // of 0.
        Assert.Equal("+5", m_labels["ArmourChange"].Text);

        // Helmet 100 and boots 50 are paid; the cap taken off goes to stock.
        Click(m_presetEquipButton);
        Assert.Same(m_magBoots, captain.GetEquipment().GetItem(GearType.Boots));
        Assert.Equal(1, captain.GetEquipment().GetVariantIndex(GearType.Headgear));
        Assert.Equal(350, Campaign.GetCredits());
        Assert.Equal(1, Campaign.GetNumberInStock(m_gear.Single(g => g.name == "CrewEquipment_Headgear_Cap")));
        // The captain already wears it, so for everyone only the engineer pays.
        Assert.False(m_presetEquipButton.IsInteractionEnabled());
        Click(m_presetEquipAllButton);
        // The engineer pays the same 150: 350 - 150 = 200.
        Assert.Equal(200, Campaign.GetCredits());
        Assert.All(Campaign.GetAllCrew(), c => Assert.Same(m_helmet, c.GetEquipment().GetItem(GearType.Headgear)));
        Assert.All(Campaign.GetAllCrew(), c => Assert.Equal(1, c.GetEquipment().GetVariantIndex(GearType.Headgear)));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void APresetsEquipButtonsTakeAMouseClickOnlyWhenItsPriceCanBePaid()
    {
        // 200 credits cover the 150 preset for one crew member but not 300 for both.
        StartCampaign(200);
        OpenCrewGearScreen();
        // The mouse over the screen, the preset's two buttons laid out apart from the rest.
        EngineLoop.LoadObjects(HubScene.AddUICameraAndMouseFilter);
        // Moves the two preset buttons apart, so each 10-unit collider can be hit alone.
        m_presetEquipButton.transform.localPosition = new Vector3(0, 20, 0);
        m_presetEquipAllButton.transform.localPosition = new Vector3(0, 40, 0);
        CrewMemberData captain = SelectCrew(0);
        Click(m_presetListGrid.GetComponentInChildren<TwoStateButton>());

        // Helmet 100 and boots 50: 150 for the captain can be paid, 300 for both can't.
        Assert.False(m_presetEquipAllButton.IsInteractionEnabled());
        HubScene.Click(m_presetEquipAllButton);
        // The disabled equip-all button took the click without charging.
        Assert.Equal(200, Campaign.GetCredits());
        HubScene.Click(m_presetEquipButton);
        Assert.Same(m_helmet, captain.GetEquipment().GetItem(GearType.Headgear));
        // 200 - 150 = 50.
        Assert.Equal(50, Campaign.GetCredits());
        // The engineer's 150 is more than is left.
        HubScene.Click(m_presetEquipAllButton);
        Assert.Equal(50, Campaign.GetCredits());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A preset chosen after an item puts the item's equip view away, so a click where its button was buys nothing.
    [Fact]
    public void ChoosingAPresetAfterAnItemPutsTheItemsEquipButtonAway()
    {
        StartCampaign(500);
        OpenCrewGearScreen();
        // Mouse input is set up so the click below goes through the hit test rather than straight
        // to the button.
        EngineLoop.LoadObjects(HubScene.AddUICameraAndMouseFilter);
        // The equip button is moved to its own spot, so a mouse click there can only reach it.
        m_equipButton.transform.localPosition = new Vector3(0, 20, 0);
        CrewMemberData captain = SelectCrew(0);
        Click(m_categoryButtons[GearType.Headgear]);
        EngineLoop.Frame();
        Click(ItemButtonFor(m_helmet));
        Assert.True(m_equipButton.gameObject.activeInHierarchy);

        Click(m_presetListGrid.GetComponentInChildren<TwoStateButton>());
        EngineLoop.Frame();
        // Choosing the preset hides the item's equip view.
        Assert.False(m_equipButton.gameObject.activeInHierarchy);
        HubScene.Click(m_equipButton);
        // The captain still wears the starting cap and no credits are spent, so the click at the
        // hidden button's position bought nothing.
        Assert.Equal("CrewEquipment_Headgear_Cap", captain.GetEquipment().GetItem(GearType.Headgear).name);
        Assert.Equal(500, Campaign.GetCredits());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AHoldOnlyBuysWhenAffordableAndHeldLongEnough()
    {
        // 80 credits: the 100-credit helmet cannot be paid, while the 60-credit visor can.
        StartCampaign(80);
        OpenCrewGearScreen();
        CrewMemberData captain = SelectCrew(0);
        Click(m_categoryButtons[GearType.Headgear]);
        EngineLoop.Frame();

        Click(ItemButtonFor(m_helmet));
        Hold(m_purchaseHold, 1f);
        // For the unaffordable helmet, even a one-second hold does not start the purchase sound.
        Assert.DoesNotContain("PURCHASE_START", WingroveRoot.PostedEventNames);

        Click(ItemButtonFor(m_visor));
        // 0.2 seconds is short of the 0.5-second hold time, so the hold cancels and nothing is
        // bought.
        Hold(m_purchaseHold, 0.2f);
        Assert.Contains("PURCHASE_CANCEL", WingroveRoot.PostedEventNames);
        Assert.Equal("CrewEquipment_Headgear_Cap", captain.GetEquipment().GetItem(GearType.Headgear).name);
        Assert.Equal(80, Campaign.GetCredits());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EquipAllTakesFromStockOnceThenPaysForTheRest()
    {
        StartCampaign(500);
        OpenCrewGearScreen();
        SelectCrew(0);
        Click(m_categoryButtons[GearType.Headgear]);
        EngineLoop.Frame();
        // Buying the helmet costs 100 (500 to 400), then swapping to the visor costs 60 (400 to
        // 340). The removed helmet goes to stock.
        Click(ItemButtonFor(m_helmet));
        Click(m_equipButton);
        Click(ItemButtonFor(m_visor));
        Click(m_equipButton);
        Assert.Equal(340, Campaign.GetCredits());
        Assert.Equal(1, Campaign.GetNumberInStock(m_helmet));

        // The captain takes the stocked helmet back; the engineer pays for a new one.
        Click(ItemButtonFor(m_helmet));
        // Only the engineer pays: the captain takes the stocked helmet, so the all-crew price is
        // 100 rather than 200.
        Assert.Equal("100", m_labels["PriceAll"].Text);
        Click(m_equipAllButton);
        // 340 - 100 = 240. The helmet stock drops to 0 and the captain's removed visor goes to
        // stock.
        Assert.Equal(240, Campaign.GetCredits());
        Assert.Equal(0, Campaign.GetNumberInStock(m_helmet));
        Assert.Equal(1, Campaign.GetNumberInStock(m_visor));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 10: crew customisation. ----

    [Fact]
    public void EditingLooksAndNameThroughTheCrewInfoPanelIsSavedToTheCampaign()
    {
        StartCampaign(500);
        OpenCrewGearScreen();
        CrewMemberData crew = SelectCrew(0);
        // The body starts as model 0 or 1; one step of BodyNext should give the other, 1 - body.
        int body = crew.GetAppearance().GetModelType().GetModelIndex();

        Click(m_editButton);
        EngineLoop.Frame();
        // The popup is spawned under the popup manager, which is where Find looks for its buttons.
        Transform popup = UIPopupManager.Instance.GetComponentInChildren<EditCharacterPopup>().transform;
        Click(Find(popup, "BodyNext"));
        Click(Find(popup, "EyeColoursNext"));
        Click(Find(popup, "FirstName"));
        // Three backspaces clear "Ada" before "zoe" is typed and confirmed with Return.
        Type(KeyCode.Backspace, KeyCode.Backspace, KeyCode.Backspace, KeyCode.Z, KeyCode.O, KeyCode.E, KeyCode.Return);
        // A surname typed blank is refused and the old one kept.
        Click(Find(popup, "SecondName"));
        // Five backspaces clear "Vance" before a space, which has no glyph in the font, is typed.
        // The result is blank, so it is refused and "Vance" is kept.
        Type(Enumerable.Repeat(KeyCode.Backspace, 5).Concat(new[] { KeyCode.Space, KeyCode.Return }).ToArray());
        Click(Find(popup, "Done"));
        // Frames let Done apply the edits, refresh the info panel and save.
        EngineLoop.Frames(3);

        Assert.Equal("zoe", m_labels["FirstName"].Text);
        Assert.Equal(1 - body, crew.GetAppearance().GetModelType().GetModelIndex());
        Assert.True(crew.GetAppearance().GetHairMesh().MatchesModel(1 - body));
        // Reloads the campaign from its save, so the checks below read what was saved rather than
        // the live objects.
        Assert.Equal(SaveDataContainer.LoadError.NoError, SaveTypeAccess.Instance.GetCampaignData().Load());
        CrewMemberData saved = Campaign.GetAllCrew()[0];
        // The new first name and the kept surname both survive the reload.
        Assert.Equal("zoe Vance", saved.GetFullName().GetString());
        Assert.Equal(crew.GetAppearance().GetModelType().name, saved.GetAppearance().GetModelType().name);
        Assert.Equal(crew.GetAppearance().GetHairMesh().name, saved.GetAppearance().GetHairMesh().name);
        Assert.Equal(crew.GetAppearance().GetEyeColour(), saved.GetAppearance().GetEyeColour());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CancellingTheEditPutsTheLooksBackAndKeepsTheName()
    {
        StartCampaign(500);
        OpenCrewGearScreen();
        CrewMemberData crew = SelectCrew(0);
        // Compares by asset name, because cancelling restores the earlier model type.
        string body = crew.GetAppearance().GetModelType().name;

        Click(m_editButton);
        EngineLoop.Frame();
        Transform popup = UIPopupManager.Instance.GetComponentInChildren<EditCharacterPopup>().transform;
        Click(Find(popup, "BodyNext"));
        Click(Find(popup, "FirstName"));
        // Types a letter into the first name before cancelling, so the test can check that the
        // typed change is discarded.
        Type(KeyCode.Z, KeyCode.Return);
        Click(Find(popup, "Cancel"));
        EngineLoop.Frames(3);

        // Cancel closes the popup.
        Assert.Null(UIPopupManager.Instance.GetComponentInChildren<EditCharacterPopup>());
        Assert.Equal(body, crew.GetAppearance().GetModelType().name);
        // The name is still the generated "Ada Vance", not the edited one.
        Assert.Equal("Ada Vance", crew.GetFullName().GetString());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
