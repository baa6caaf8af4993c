/*
 * Builds the catalogue items, prefabs and scene objects that a mission with crew needs, entirely
 * in code. The catalogue helpers create ScriptableObject items and add them to catalogues.
 * LoadMissionSystems adds the matching catalogue components and the input systems to one boot
 * object that is kept across scene loads. AddMissionObjects then builds the ship, the camera and
 * the UI objects, and hands the crewman and panel prefabs from this class to a CrewSpawner. Each
 * builder wires its parts to one another through chained Set calls on the object just made.
 * DeckStation and CharacterController share the EnterSeat and ExitSeat names, so a station's
 * triggers match the animator's states.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;

/// Shared scene builders for the crew: roles, the crew's catalogues, the crew avatar prefab (every
/// character part the mission's crew code reads), the crew panel prefab, the deck's tactical grid
/// and path previews, the boot systems a mission with crew needs, and the mission scene's objects
/// around a crew of the save (CrewInMissionTests and the files that copied its scene).
public static class CrewScene
{

    /// <summary>
    /// The identifier doubles as the asset name, and both skill arrays are empty, so the role adds
    /// no ability or improvement of its own.
    /// </summary>
    public static CrewRoleTypeData Role(string id)
    {
        return ScriptableObject.CreateInstance<CrewRoleTypeData>().Named(id).Set("m_roleIdentifier", id)
            .Set("m_skillAbilities", new CrewSkillAbilityBool[0]).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
    }

    /// <summary>
    /// Each call makes a new Material from the "Character" shader, so no two renderers built here
    /// share one material instance.
    /// </summary>
    public static SkinnedMeshRenderer Skin(string name, Transform parent)
    {
        SkinnedMeshRenderer r = Host.Add<SkinnedMeshRenderer>(name, parent);
        r.sharedMaterial = new Material(Shader.Find("Character"));
        return r;
    }

    // ---- The crew's catalogues: the roles and a main campaign needing them (a bare ship, and the
    // difficulty settings if given), language data with no strings, and the crew's looks. ----
    public static void RegisterCrewCatalogues(CrewRoleTypeData[] roles, System.Func<GameDifficultySettings> difficulty = null)
    {
        // The roles go into the catalogue before the game mode that lists the same array as its
        // role requirements.
        foreach (CrewRoleTypeData role in roles)
        {
            role.AddToCatalogue();
        }
        GameMode mode = ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign")
            .Set("m_roleRequirements", roles).Set("m_startingNewsItems", new TVStudioCatalogueItem[0]);
        // The difficulty factory is called only when given, and then just once; otherwise
        // m_difficultySettings keeps whatever the new GameMode holds.
        if (difficulty != null) mode.Set("m_difficultySettings", difficulty());
        mode.Set("m_shipUpgradeSpecification", BootScene.BareShip()).AddToCatalogue();
        BootScene.NoTexts("Text_Crew").AddToCatalogue();
        // RegisterCrewLooks calls RegisterCrewNames itself, so a caller that also calls
        // RegisterCrewNames adds a second names item and a second pair of backstory groups.
        RegisterCrewLooks();
    }

    // ---- The crew's catalogues: a name, backstories, one look and standard gear. ----
    public static void RegisterCrewNames()
    {
        // Each list is a TextAsset holding a single name, so there is one surname, one male first
        // name and one female first name to choose from.
        ScriptableObject.CreateInstance<CrewNamesCatalogueItem>().Set("m_surnamesText", new TextAsset("Okafor"))
            .Set("m_firstNamesMaleText", new TextAsset("Tomas")).Set("m_firstNamesFemaleText", new TextAsset("Ada")).AddToCatalogue();
        // There are two groups, each holding one item built from its identifier: "upbringing"
        // gives "upbringing_a" and "hobby" gives "hobby_a". The identifier is also used as the
        // named text.
        foreach (string group in new[] { "upbringing", "hobby" })
        {
            ScriptableObject.CreateInstance<CrewMemberBackstoryGroupType>().Set("m_backstoryIdentifier", group).Set("m_namedText", group)
                .Set("m_allItems", new List<string> { group + "_a" }).AddToCatalogue();
        }
    }

    public static void RegisterCrewLooks()
    {
        // Names and backstories are registered first, then one item for each look category below.
        RegisterCrewNames();
        // Standard gear for every slot. No trigger physics puts the crew in a room's air here, so the
        // suit's vacuum resistance keeps them breathing.
        foreach (CrewEquipmentCatalogueItem.CrewEquipmentType type in System.Enum.GetValues(typeof(CrewEquipmentCatalogueItem.CrewEquipmentType)))
        {
            // This adds one default item per enum value, named for example
            // CrewEquipment_Clothing_Standard. Only Clothing gets a vacuum resistance of 100000;
            // every other slot gets 0.
            ScriptableObject.CreateInstance<CrewEquipmentCatalogueItem>().Named("CrewEquipment_" + type + "_Standard").Set("m_equipmentType", type)
                .Set("m_isDefaultItem", true).Set("m_vacuumResistanceValue", type == CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing ? 100000 : 0).Set("m_icon", new Texture2D(1, 1)).Set("m_texture", new Texture2D(1, 1)).AddToCatalogue();
        }
        // Model index 0, with exactly one jabber voice and one yelp for the Jabberer to pick from.
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemModelType>().Named("Model_A").Set("m_modelTypeIndex", 0)
            .Set("m_jabberVoices", new[] { "JABBER" }).Set("m_jabberYelps", new[] { "YELP" }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemSkin>().Named("Skin_A").Set("m_potentialHairColours", new int[0]).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairMesh>().Named("Hair_A").AddToCatalogue();
        // Beard_None is the only item flagged as facial hair, so it is the one facial-hair choice
        // beside Hair_A.
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairMesh>().Named("Beard_None").Set("m_isFacialHair", true).AddToCatalogue();
        // One eye variant with one colour, and that colour has one 1 x 1 skin-colour texture.
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemEyeVariant>().Named("Eyes_A").Set("m_colourVariants", new[]
        {
            new CharacterAppearanceCatalogueItemEyeVariant.VariantColour { m_skinColourTextures = new[] { new Texture2D(1, 1) } },
        }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemMouthVariant>().Named("Mouth_A").Set("m_skinColourTextures", new[] { new Texture2D(1, 1) }).AddToCatalogue();
        ScriptableObject.CreateInstance<CharacterAppearanceCatalogueItemHairColour>().Named("HairColour_A").Set("m_possibleOtherFacialHairColours", new int[0]).AddToCatalogue();
    }

    // ---- The crew avatar prefab: every character part the mission's crew code reads. ----
    public static void DressGraphics(GameObject root, CharacterAvatar avatar, bool battlestation)
    {
        CharacterGraphics graphics = root.AddComponent<CharacterGraphics>();
        // The three body renderers are each used twice: in the renderer arrays, and through their
        // GameObjects as the male, female and space-suit models.
        SkinnedMeshRenderer male = Skin("Male", root.transform), female = Skin("Female", root.transform), suit = Skin("Suit", root.transform);
        // Male and female share m_renderer, while the suit has its own array. Every other part
        // gets its own new renderer or empty child under root.
        graphics.Set("m_renderer", new[] { male, female }).Set("m_rendererSpaceSuit", new[] { suit }).Set("m_gearRenderer", new[] { Skin("Gear", root.transform) })
            .Set("m_modelMale", male.gameObject).Set("m_modelFemale", female.gameObject).Set("m_modelSpaceSuit", suit.gameObject)
            .Set("m_avatar", avatar).Set("m_hairMesh", Skin("Hair", root.transform)).Set("m_facialHairMesh", Skin("Beard", root.transform))
            .Set("m_hairEnable", Host.Empty("HairOn", root.transform)).Set("m_facialHairEnable", Host.Empty("BeardOn", root.transform))
            .Set("m_bootsRenderer", Skin("Boots", root.transform)).Set("m_glovesRenderer", Skin("Gloves", root.transform))
            .Set("m_headgearRenderer", Skin("Headgear", root.transform)).Set("m_holsterRenderer", Skin("Holster", root.transform))
            .Set("m_holdItemTransform", Host.Empty("HoldRight", root.transform).transform).Set("m_holdItemTransformLeft", Host.Empty("HoldLeft", root.transform).transform)
            .Set("m_battlestationMode", battlestation);
        // The avatar points back at the graphics, which also hold the avatar, so the two are
        // linked both ways.
        avatar.Set("m_characterGraphics", graphics);
    }

    // With armed, the crewman fights boarders; animatorController fills his animator; with a
    // hitLayer his hitbox is a collider on that layer, for bolts to hit.
    public static GameObject CrewAvatarPrefab(bool armed = false, RuntimeAnimatorController animatorController = null, int hitLayer = 0)
    {
        // Everything is made inside the BuildPrefab callback on the given root. Later Set calls
        // use the variables of earlier components, so a component must be created before anything
        // that references it.
        return EngineLoop.BuildPrefab("Crewman", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            DressGraphics(root, avatar, false);
            // The main flash manager gets an empty renderer list, as does the outline one below.
            FlashManager flashes = root.AddComponent<FlashManager>().Set("m_renderers", new Renderer[0]);
            CharacterMovementController movement = root.AddComponent<CharacterMovementController>().Set("m_avatar", avatar);
            InstructionRunner runner = root.AddComponent<InstructionRunner>();
            Animator animator = root.AddComponent<Animator>();
            // Without a controller the Animator is left with none; pass CharacterController() to
            // have the station states.
            if (animatorController != null) animator.runtimeAnimatorController = animatorController;
            CharacterAnimation animation = root.AddComponent<CharacterAnimation>().Set("m_animator", animator);
            CharacterOutlines outlines = root.AddComponent<CharacterOutlines>().Set("m_outlineFlashManager", Host.Add<FlashManager>("Outline", root.transform).Set("m_renderers", new Renderer[0]));
            CharacterHealthState health = root.AddComponent<CharacterHealthState>();
            CharacterInMissionController inMission = root.AddComponent<CharacterInMissionController>();
            // The click target is a child raised 1 m, with a 0.6 x 2 x 0.6 box, so it covers the
            // first 2 m above the root.
            GameObject clickable = Host.Empty("Selectable", root.transform);
            clickable.transform.localPosition = new Vector3(0, 1, 0);
            clickable.AddComponent<BoxCollider>().size = new Vector3(0.6f, 2f, 0.6f);
            CharacterSelectable selectable = clickable.AddComponent<CharacterSelectable>().Set("m_characterSelf", avatar).Set("m_outlines", outlines);
            PositionConverter position = root.AddComponent<PositionConverter>().Set("m_transform", root.transform).Set("m_canAssumeFastLocal", true);
            OnBoardTarget target = root.AddComponent<OnBoardTarget>().Set("m_healthState", health).Set("m_avatar", avatar);
            // The grabbable sits on a child but refers back to the root transform.
            TractorBeamGrabbableObject grabbable = Host.Add<TractorBeamGrabbableObject>("Grabbable", root.transform).Set("m_rootTransform", root.transform);
            DamageableStandard damage = Host.Add<DamageableStandard>("Hitbox", root.transform);
            // Layer 0 means no hitbox collider. With the default argument, the Hitbox child gets a
            // damage receiver but nothing for bolts to strike.
            if (hitLayer != 0)
            {
                damage.gameObject.layer = hitLayer;
                // The box has the same size and height as the click box, but sits on the chosen
                // layer.
                BoxCollider hitbox = damage.gameObject.AddComponent<BoxCollider>();
                hitbox.center = new Vector3(0, 1, 0);
                hitbox.size = new Vector3(0.6f, 2f, 0.6f);
            }
            // Starting health is 100, the incapacitated timer 30, the revive factor 0.25 and the
            // radiation rate cap 2. The Hitbox child is the object named to disable while the
            // crewman cannot be damaged.
            health.Set("m_startingHealth", 100f).Set("m_damageReceiver", damage).Set("m_characterAvatar", avatar).Set("m_incapacitatedTimerLength", 30f)
                .Set("m_reviveHealthFactor", 0.25f).Set("m_movementController", movement).Set("m_radiationDamageRateMax", 2f)
                .Set("m_damageFlash", root.AddComponent<DamageFlash>().Set("m_flashManager", flashes)).Set("m_inMissionController", inMission)
                .Set("m_transformToDisableWhileUndamagaeable", damage.gameObject);
            // The in-mission controller gets the same runner, health and grabbable that the avatar
            // and health state hold, plus an empty Shadow child.
            inMission.Set("m_avatar", avatar).Set("m_instructions", runner).Set("m_healthState", health).Set("m_tractorBeamGrabbable", grabbable)
                .Set("m_characterShadow", Host.Empty("Shadow", root.transform));
            root.AddComponent<HintArrowNamedPointable>();
            // An unarmed crewman gets no default behaviour, and the avatar's target finder and
            // fire controller are never set.
            if (armed)
            {
                // A crewman who fights boarders: his own behaviour, a target finder and a gun.
                root.AddComponent<CrewmemberDefaultBehaviour>().Set("m_avatar", avatar);
                // The finder looks for the enemy team. Shots come from the FireNode child, fire
                // tracks the root, and effects play on the Fire child.
                avatar.Set("m_targetFinder", root.AddComponent<OnBoardTargetFinder>().Set("m_searchForTeam", OnBoardTarget.TargetTeam.EnemyTeam))
                    .Set("m_fireController", root.AddComponent<CharacterFireController>().Set("m_character", avatar).Set("m_fireNode", Host.Empty("FireNode", root.transform).transform)
                        .Set("m_firePositionTrack", root.transform).Set("m_fireFX", Host.Add<FireEffectController>("Fire", root.transform)));
            }
            // The avatar is wired last, once every component exists. Each prefab build makes a
            // fresh Skill_OnBoardDefense ability instance.
            avatar.Set("m_instructionRunner", runner).Set("m_characterMovement", movement).Set("m_characterAnimation", animation)
                .Set("m_selectableItem", selectable).Set("m_inMissionController", inMission).Set("m_characterOutlines", outlines)
                .Set("m_healthState", health).Set("m_positionConverter", position).Set("m_thisOnBoardTarget", target)
                .Set("m_flashManagerMain", flashes)
                .Set("m_onboardDefenseSkill", ScriptableObject.CreateInstance<CrewSkillAbilityFloat>().Set("m_identifier", "Skill_OnBoardDefense")).Set("m_softAvoider", root.AddComponent<SoftAvoider>().Set("m_positionConverter", position));
        });
    }

    // ---- The crew panel prefab: a card with its bars, texts, portrait and state displays. ----
    private static SetActiveWrapper Toggle(string name, Transform parent)
    {
        // Each call adds a new child with a SetActiveWrapper, so every toggle on the panel is its
        // own object.
        return Host.Add<SetActiveWrapper>(name, parent);
    }

    public static GameObject CrewPanelPrefab()
    {
        return EngineLoop.BuildPrefab("CrewPanel", root =>
        {
            Transform t = root.transform;
            // The root box, 2 x 1 x 0.1, is a flat card for clicks; the select button component
            // sits on the same root.
            root.AddComponent<BoxCollider>().size = new Vector3(2, 1, 0.1f);
            CrewMemberUISelectable select = root.AddComponent<CrewMemberUISelectable>().Set("m_hoverHierarchy", Host.Empty("Hover", t));
            // The living and dead portraits each get their own Portrait material, so changing one
            // leaves the other as it was.
            MeshRenderer portrait = Host.Add<MeshRenderer>("Portrait", t), portraitDead = Host.Add<MeshRenderer>("PortraitDead", t);
            portrait.sharedMaterial = new Material(Shader.Find("Portrait"));
            portraitDead.sharedMaterial = new Material(Shader.Find("Portrait"));
            // Every bar, text and toggle is a separate child of the card. The role display and the
            // skill icon lists get empty arrays, so no skill sprites or levels are wired.
            root.AddComponent<CrewMemberDisplayUIPanel>()
                .Set("m_healthBar", Host.Add<ScalingProgressBar>("Health", t)).Set("m_oxygenBar", Host.Add<ScalingProgressBar>("Oxygen", t))
                .Set("m_radiationBar", Host.Add<ScalingProgressBar>("Radiation", t)).Set("m_selectedHighlight", Host.Empty("Selected", t))
                .Set("m_selectButton", select).Set("m_currentStationIcons", new tk2dBaseSprite[] { Host.Add<tk2dSprite>("StationIcon", t) })
                .Set("m_speechHierarchy", Host.Empty("Speech", t)).Set("m_speechTextMesh", Host.Add<tk2dTextMeshMulti>("SpeechText", t))
                .Set("m_numberTextMesh", Host.Add<tk2dTextMeshMulti>("Number", t)).Set("m_nameTextMesh", Host.Add<tk2dTextMeshMulti>("Name", t))
                .Set("m_portraitRenderer", portrait).Set("m_portraitRendererDead", portraitDead)
                .Set("m_roleDisplay", Host.Add<CrewMemberRoleDisplay>("Role", t).Set("m_singleSkillHierarchy", Host.Empty("Single", t)).Set("m_dualSkillHierarchy", Host.Empty("Dual", t))
                    .Set("m_primarySkillSprites", new tk2dSprite[0]).Set("m_secondarySkillSprite", new tk2dSprite[0])
                    .Set("m_primarySkillLevels", new tk2dTextMeshMulti[0]).Set("m_secondarySkillLevels", new tk2dTextMeshMulti[0]))
                .Set("m_progressSprite", Host.Add<tk2dRadialSprite>("Progress", t)).Set("m_flashManager", Host.Add<FlashManager>("Flash", t).Set("m_renderers", new Renderer[0]))
                .Set("m_incapacitatedCountdown", Host.Empty("Countdown", t)).Set("m_incapacitatedCountdownNumberText", Host.Add<tk2dTextMeshMulti>("CountdownText", t))
                .Set("m_deadDisplay", Host.Empty("Dead", t)).Set("m_radiationDamageActive", Toggle("Radiation", t)).Set("m_oxygenDamageActive", Toggle("NoOxygen", t))
                .Set("m_looseInSpaceActive", Toggle("Loose", t)).Set("m_oxygenDamageTimerActive", Toggle("OxygenTimer", t))
                .Set("m_oxygenTimer", Host.Add<tk2dTextMeshMulti>("OxygenTimerText", t)).Set("m_actionProgress", Toggle("Action", t))
                .Set("m_actionProgressIcons", new tk2dBaseSprite[0]).Set("m_selectedSetActive", Toggle("SelectedOn", t))
                .Set("m_stationIconSetActive", Toggle("StationOn", t)).Set("m_deadDisplaySetActive", Toggle("DeadOn", t))
                .Set("m_incapacitatedSetActive", Toggle("IncapacitatedOn", t)).Set("m_backgroundDefault", Toggle("Back", t))
                .Set("m_backgroundInDanger", Toggle("BackDanger", t))
                .Set("m_skillIconsSelectable", new SetActiveWrapper[0]).Set("m_skillIconsNotSelectable", new SetActiveWrapper[0]);
            root.AddComponent<HintArrowNamedPointable>();
        });
    }

    // An 11 x 11 grid of 1 m squares over the deck, from (-5, 0, -5).
    public static OnBoardCombatShipTacticalGrid.ShipGridSquare[] DeckGrid(bool lineOfSightEverywhere = false)
    {
        List<OnBoardCombatShipTacticalGrid.ShipGridSquare> squares = new List<OnBoardCombatShipTacticalGrid.ShipGridSquare>();
        // Where every square sees every other (the boarders' fights), or none.
        Vector2Int[] all = lineOfSightEverywhere ? Enumerable.Range(0, 121).Select(i => new Vector2Int(i / 11, i % 11)).ToArray() : null;
        // Both loops are inclusive of 10, giving 11 squares per axis.
        for (int x = 0; x <= 10; x++)
        {
            for (int z = 0; z <= 10; z++)
            {
                // The centre is (x - 5, 0, z - 5): square (0, 0) is at (-5, 0, -5) and (10, 10) at
                // (5, 0, 5), the floor's edges. Cover and support lists are always empty.
                squares.Add(new OnBoardCombatShipTacticalGrid.ShipGridSquare
                {
                    m_gridX = x, m_gridZ = z, m_accessible = true, m_shipLocalCentrePosition = new Vector3(x - 5, 0, z - 5),
                    m_lineOfSightToThisPositions = lineOfSightEverywhere ? all : new Vector2Int[0], m_goodCoverFromThisPositions = new Vector2Int[0], m_supportThisPositions = new Vector2Int[0],
                });
            }
        }
        return squares.ToArray();
    }

    // ---- The crew's animator controller: idle, and per station an enter state named by its
    // enter trigger (which the enter order waits to see exit), a seated loop and an exit state
    // named by its exit trigger. Every state relays enter/exit to CharacterAnimation. ----
    public const string EnterSeat = "EnterSeat", ExitSeat = "ExitSeat";

    public static RuntimeAnimatorController CharacterController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        // One relay instance serves all four states.
        StateMachineBehaviour relay = ScriptableObject.CreateInstance<CharacterAnimationStateBehaviour>();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        // Idle carries null where the three station states carry "Station", and it loops like
        // AtStation.
        layer.AddState("Idle", 1f, true, null, relay);
        layer.AddState(EnterSeat, 0.5f, false, "Station", relay);
        layer.AddState("AtStation", 1f, true, "Station", relay);
        layer.AddState(ExitSeat, 0.5f, false, "Station", relay);
        // Enter and exit are reached through their triggers. EnterSeat leads on to AtStation, and
        // ExitSeat back to Idle. AtStation has no transition of its own, so leaving the seat rests
        // on the ExitSeat trigger.
        layer.AddTransition(null, EnterSeat, AnimatorCondition.If(EnterSeat))
            .AddTransition(EnterSeat, "AtStation", 1f)
            .AddTransition(null, ExitSeat, AnimatorCondition.If(ExitSeat))
            .AddTransition(ExitSeat, "Idle", 1f);
        return controller;
    }

    // A station at a point under the parent (the ship): clickable, with the spot the crewman walks
    // to beside it, entered and left through the states above.
    public static T DeckStation<T>(Transform parent, string name, Vector3 at, ShipStations.StationType type) where T : Station
    {
        T station = Host.Add<T>(name, parent);
        station.transform.localPosition = at;
        // The click box, 0.8 x 1.5 x 0.8, is centred on the station's own origin.
        station.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.5f, 0.8f);
        InteractionPosition spot = Host.Add<InteractionPosition>("Spot", station.transform);
        // The walk-to spot is 1 m along the station's local -z axis, so the station's rotation
        // decides which side the crewman stands on.
        spot.transform.localPosition = new Vector3(0, 0, -1);
        InteractiveItemUISelectable selectable = station.gameObject.AddComponent<InteractiveItemUISelectable>()
            .Set("m_outlineMesh", Host.Add<FlashManager>("Outline", station.transform).Set("m_renderers", new Renderer[0]))
            .Set("m_hotkeyButtons", new UIInteractionStack.PressedButton[0]);
        // The triggers are the same constants CharacterController names its states by, so a
        // crewman built with that controller has states matching this station's enter and exit.
        return station.Set("m_selectableItem", selectable).Set("m_interactionStartPositions", new[] { spot })
            .Set("m_skillEffects", new SkillEffectEnabler[0]).Set("m_stationType", type)
            .Set("m_enterStationTrigger", EnterSeat).Set("m_exitStationTrigger", ExitSeat);
    }

    // A click on the deck at a world point, through the main camera and the mouse filter.
    public static void ClickAt(Camera camera, Vector3 world)
    {
        // Pointer move, press and release each get their own frame, so each input change is seen
        // on a separate update.
        Input.SetMousePosition(camera.WorldToScreenPoint(world));
        EngineLoop.Frame();
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
    }

    // The path a selected crewman will walk, with its end cursor.
    public static PathPreview PathPreview(string name)
    {
        // This is added with only a name and no parent.
        PathPreview preview = Host.Add<PathPreview>(name);
        LineRenderer line = preview.gameObject.AddComponent<LineRenderer>();
        line.sharedMaterial = new Material(Shader.Find("Path"));
        // The animator has no controller. The end cursor is a Cursor child, and the danger icon an
        // empty child.
        return preview.Set("m_lineRenderer", line).Set("m_tileTime", 1f).Set("m_animator", preview.gameObject.AddComponent<Animator>())
            .Set("m_endCursorRenderer", Cursor(preview.transform)).Set("m_endCursorDangerIcon", Host.Empty("Danger", preview.transform));
    }

    private static MeshRenderer Cursor(Transform parent)
    {
        MeshRenderer cursor = Host.Add<MeshRenderer>("Cursor", parent);
        cursor.sharedMaterial = new Material(Shader.Find("Cursor"));
        return cursor;
    }

    // ---- The boot systems for a mission with crew: audio, pools, language, the save (withSystemData:
    // its system data too), the crew's catalogues, flashes, input, what addSystems adds besides, and
    // the crew portrait booth. ----
    public static void LoadMissionSystems(bool withSystemData = false, System.Action<GameObject> addSystems = null)
    {
        // MissionSetup supplies the base systems object, and the crew catalogues are added onto
        // it.
        GameObject systems = MissionSetup.MissionSystems(withSystemData);
        // XP thresholds are 100 and 200, one entry per level.
        systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
        systems.AddComponent<CrewNamesCatalogue>();
        // Generated ages fall between 21 and 50.
        systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
        systems.AddComponent<CharacterAppearanceCatalogue>();
        systems.AddComponent<CrewEquipmentCatalogue>();
        FlashCatalogue flashes = systems.AddComponent<FlashCatalogue>();
        foreach (string flash in MissionSetup.FlashSettings)
        {
            // One setting per name in MissionSetup.FlashSettings, stored on the catalogue under
            // that same name. Each lasts 0.5 and flashes to white.
            flashes.Set(flash, ScriptableObject.CreateInstance<FlashManagerFlashSetting>().Named(flash).Set("m_duration", 0.5f).Set("m_maxColor", Color.white));
        }
        systems.AddComponent<UIInteractionStack>();
        systems.AddComponent<MouseEventGenerator>();
        systems.AddComponent<RewiredEventGenerator>();
        // The hook runs after the input generators are added and before the booth.
        addSystems?.Invoke(systems);
        // The portrait booth the crew panels take their pictures from.
        CharacterAvatarPhotoBooth booth = Host.Add<CharacterAvatarPhotoBooth>("AvatarBooth", systems.transform);
        // Unlike the crewman, the booth's character is dressed in battlestation mode and carries
        // graphics and an avatar only. Its graphics node is the booth's own transform.
        booth.Set("m_camera", booth.gameObject.AddComponent<Camera>()).Set("m_characterGraphicsNode", booth.transform)
            .Set("m_characterPrefab", EngineLoop.BuildPrefab("BoothCharacter", root => DressGraphics(root, root.AddComponent<CharacterAvatar>(), true)));
        // This keeps the systems object alive across scene loads.
        Object.DontDestroyOnLoad(systems);
    }

    // ---- The mission scene with the crew: the ship's deck a 10 x 10 floor at the origin seen from a
    // camera above, the crew spawned from the save by the CrewSpawner, input through the
    // interaction stack's mouse and gamepad filters. ----

    /// What the crew's mission scene holds that the tests reach for.
    public class MissionObjects
    {
        public Camera Camera;
        public ShipSystems Ship;
        public NavMeshArea Deck;
        public WalkCollider Floor;
        /// <summary>
        /// This is the inactive holder of the stations, reactor, motion control and CCTV.
        /// Activating it is what lets those components run.
        /// </summary>
        public GameObject SystemsAtRest;
    }

    /// The mission scene's objects, created inside EngineLoop.LoadObjects. The variations: the crew
    /// avatar prefab (CrewAvatarPrefab() unless given), a tactical grid seeing everywhere, a motion
    /// controller on the ship's motion control, a 2D UI camera on ContextControl, the reactor's
    /// systems, and hooks adding managers (after the game speed manager) and fitting the ship (once its
    /// stations are made, before its systems are set).
    public static MissionObjects AddMissionObjects(MissionData mission, System.Func<GameObject> crewmanPrefab = null,
        bool lineOfSightEverywhere = false, bool shipMotionController = false, bool uiCamera = false,
        System.Func<Transform, ReactorDrivenSystem[]> reactorSystems = null,
        System.Action addManagers = null, System.Action<MissionObjects> fitShip = null)
    {
        MissionObjects s = new MissionObjects();
        // The areas parent is a bare root object with no components.
        Host.Add<AreaManager>("Areas").Set("m_areasParent", new GameObject("AreasParent").transform);
        Host.Add<ObjectiveManager>("Objectives");
        Host.Add<BalanceReactionState>("Balance");
        Host.Add<OnBoardTargetManager>("Targets");
        Host.Add<SpeechPrioritiser>("Speech");
        Host.Add<GameFeatureBlockSettings>("FeatureBlocks");
        Host.Add<GameSpeedTimeManager>("GameSpeed");
        // The hook runs after GameSpeedTimeManager exists and before the camera and ship are made.
        addManagers?.Invoke();

        GameObject cameraObject = new GameObject("MainCamera");
        // The camera is 20 m above the origin, looking straight down with +z at the top of the
        // screen.
        cameraObject.transform.position = new Vector3(0, 20, 0);
        cameraObject.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
        s.Camera = cameraObject.AddComponent<Camera>();
        s.Camera.orthographic = true;
        // An orthographic size of 5 shows 10 m vertically, the depth of the floor.
        s.Camera.orthographicSize = 5;
        // ~0 selects every layer, so raycasts reach clicks and hitboxes on any layer.
        cameraObject.AddComponent<UIInteractionCamera>().Set("m_camera", s.Camera).Set("m_raycastLayers", (LayerMask)~0);
        cameraObject.AddComponent<UIInteractionFilterStandardMouse>().Set("m_autoAddRemoveMouse", true)
            .Set("m_filterMask", cameraObject.AddComponent<UIInteractionFilterMaskAll>());

        s.Ship = Host.Add<ShipSystems>("Ship");
        s.Deck = Host.Add<NavMeshArea>("Deck", s.Ship.transform);
        s.Floor = Host.Add<WalkCollider>("Floor", s.Ship.transform).Set("m_navMeshArea", s.Deck);
        // The floor box, 10 x 0.1 x 10, is centred on the ship's origin, so it spans -5 to 5 on x
        // and z.
        s.Floor.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 0.1f, 10);
        // The end (6, 0, 6) is the start (-5, 0, -5) plus 11 squares of 1 m.
        Host.Add<OnBoardCombatShipTacticalGrid>("TacticalGrid", s.Ship.transform).Set("m_grid", DeckGrid(lineOfSightEverywhere)).Set("m_gridSpaceSize", 1f)
            .Set("m_gridStartPositionShipLocal", new Vector3(-5, 0, -5)).Set("m_gridEndPositionShipLocal", new Vector3(6, 0, 6));
        GameObject atRest = s.SystemsAtRest = Host.Empty("SystemsAtRest", s.Ship.transform);
        // This object goes inactive before anything is added to it, so none of its components
        // wakes up during setup.
        atRest.SetActive(false);
        ShipSystemHealthReactor reactorHealth = atRest.AddComponent<ShipSystemHealthReactor>();
        ShipStations stations = atRest.AddComponent<ShipStations>().Set("m_startingStations", new Station[0]);
        // fitShip sees Camera, Ship, Deck, Floor and SystemsAtRest already set, but the ship's own
        // fields not yet set.
        fitShip?.Invoke(s);
        // MotionControl and Reactor add their components onto the same inactive holder.
        s.Ship.Set("m_walkColliders", new[] { s.Floor }).Set("m_allRacks", new EquipmentRack[0]).Set("m_defaultNavMeshArea", s.Deck)
            .Set("m_shipNavigation", Host.Add<ShipNavigationSystem>("Navigation", s.Ship.transform).Set("m_shipSystems", s.Ship))
            .Set("m_playerShipMotion", MotionControl(atRest, shipMotionController))
            .Set("m_reactor", Reactor(atRest, reactorHealth, reactorSystems))
            .Set("m_cctvController", atRest.AddComponent<ShipCCTVCameras>().Set("m_cctvCameras", new GameObject[0]))
            .Set("m_stations", stations);

        PlayerShipSpawner shipSpawner = Host.Add<PlayerShipSpawner>("ShipSpawner").Set("m_shipSystemTMP", s.Ship)
            .Set("m_cargoBayBlocker", Host.Add<SetActiveWrapper>("CargoBayBlocker"));
        GameObject ui = new GameObject("CrewUI");
        // The prefab factory runs here. The default is an unarmed crewman with no animator
        // controller and no hitbox collider.
        CrewSpawner crew = Host.Add<CrewSpawner>("Crew").Set("m_crewmanPrefab", crewmanPrefab != null ? crewmanPrefab() : CrewAvatarPrefab()).Set("m_crewUIPanelPrefab", CrewPanelPrefab())
            .Set("m_uiHierarchy", ui.transform)
            .Set("m_crewLost", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("CrewLost"))
            .Set("m_crewLostMultiple", ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named("CrewLostMultiple")).Set("m_panelLayoutGrid", Host.Add<LayoutGrid>("CrewPanels"))
            .Set("m_shortcutButtons", new[] { Host.Add<UIInteractionFilterButtonPressForUISelectable>("Crew1"), Host.Add<UIInteractionFilterButtonPressForUISelectable>("Crew2") });

        // Holding Back on the pad lets the stick pick a crewman.
        GameObject pad = new GameObject("GamepadSelect");
        // While selecting, time runs at 0.25 through the game speed manager's modifier.
        pad.AddComponent<UIInteractionFilterSelectCrewGamepad>().Set("m_autoAddRemoveController", true)
            .Set("m_timeModifierWhileSelecting", new GameSpeedTimeManager.TimeModifier(0.25f, false)).Set("m_showBumpAnimator", pad.AddComponent<Animator>());
        ContextControl context = Host.Add<ContextControl>("ContextControl")
            .Set("m_shipSpawner", shipSpawner).Set("m_crewSpawner", crew).Set("m_mainCamera", s.Camera);
        // Without uiCamera, m_main2DUICamera stays unset.
        if (uiCamera) context.Set("m_main2DUICamera", Host.Add<Camera>("UICamera"));
        context.Set("m_rightClickEventHook", Host.Add<UIInteractionFilterHookToEvent>("RightClick"))
            .Set("m_stationPanelDisplay", Host.Add<StationPanelSwitcher>("StationPanels").Set("m_allStationPanels", new GameObject[0]))
            .Set("m_pathPreview", PathPreview("PathPreview")).Set("m_pathPreviewOther", PathPreview("PathPreviewOther"))
            .Set("m_crewmanIsSelectedNode", new GameObject("Selected")).Set("m_noCrewmanIsSelectedNode", new GameObject("NotSelected"))
            .Set("m_taggingModeEnableHierarchy", new GameObject("TaggingOn")).Set("m_taggingModeDisableHierarchy", new GameObject("TaggingOff"))
            .Set("m_uiHideHierarchy", new GameObject("HideableUI"));

        MusicSelectionRules rules = Host.Add<MusicSelectionRules>("Music");
        // Each name is both the field set on the rules and the trigger asset's name.
        foreach (string trigger in new[] { "m_areaIsAlien", "m_areaIsMysterious", "m_areaIsHazardous", "m_areaIsSafe", "m_onReturnJourneyGood", "m_goingBadly", "m_areaIsHuman" })
        {
            rules.Set(trigger, ScriptableObject.CreateInstance<MusicSelectionRuleTriggerName>().Named(trigger));
        }
        Host.Add<TopBarInfoQueue>("TopBar");
        // Ordinary speech uses 2 to 3 syllables and yelps use 1 to 2.
        Host.Add<Jabberer>("Jabberer").Set("m_standardSetting", new JabberSpeechSetting().Set("m_syllablesMin", 2).Set("m_syllablesMax", 3))
            .Set("m_yelpSetting", new JabberSpeechSetting().Set("m_syllablesMin", 1).Set("m_syllablesMax", 2));

        // The mission data is set before MissionManager is added.
        CurrentGameState.Instance.SetCurrentMissionData(null, mission, 7);
        Host.Add<MissionManager>("MissionManager");
        return s;
    }

    private static PlayerShipMotionControl MotionControl(GameObject atRest, bool withController)
    {
        PlayerShipMotionControl motion = atRest.AddComponent<PlayerShipMotionControl>();
        // Without the flag, m_controller is left unset.
        return withController ? motion.Set("m_controller", atRest.AddComponent<GenericShipMotionController>()) : motion;
    }

    private static ShipReactor Reactor(GameObject atRest, ShipSystemHealthReactor health, System.Func<Transform, ReactorDrivenSystem[]> systems)
    {
        ShipReactor reactor = atRest.AddComponent<ShipReactor>().Set("m_shipReactorHealth", health);
        // The factory gets the holder's transform to build under; without a factory, m_allSystems
        // is left unset.
        return systems != null ? reactor.Set("m_allSystems", systems(atRest.transform)) : reactor;
    }
}
