/*
 * Drives the hub scene through real frames and player input to check two flows: moving between
 * battle-station areas, and hiring crew into role slots. Each test first calls
 * LoadSystemsAndNewCampaign. It builds the boot systems, registers roles and a game mode, and
 * starts a fresh campaign save, and the later builders rely on those singletons. The hub and the
 * recruitment panel are put together in code, with their fields filled by the chained Set calls.
 * They are then driven only through Click and PressAndRelease, which hold an input for one frame
 * and release it on the next.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using JalreFen;
using WingroveAudio;
using Xunit;

/// Test helper: a text field that keeps what it was last given.
public class ShownText : TextSetter
{
    /// <summary>
    /// Holds the value from the latest SetText call and keeps its default until the first call, so
    /// a test can read what a UI part was told to show.
    /// </summary>
    public ProcessedLanguageData.ProcessedString Text;
    public override void SetText(ProcessedLanguageData.ProcessedString text) { Text = text; }
}

/// <summary>
/// xUnit never runs tests of one collection in parallel, and these tests share static engine state
/// such as Host, Input and the system singletons.
/// </summary>
[Collection("engine")]
public class HubRecruitmentTests
{
    // ---- what the boot scene leaves behind: the systems, a game mode and a new campaign save ----

    private static CrewRoleTypeData Role(string id)
    {
        // A bare role: the empty skill ability and improvement arrays give it no skills, and the
        // asset name is set to the identifier as well.
        CrewRoleTypeData role = ScriptableObject.CreateInstance<CrewRoleTypeData>().Set("m_roleIdentifier", id)
            .Set("m_skillAbilities", new CrewSkillAbilityBool[0]).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
        role.name = id;
        return role;
    }

    /// <summary>
    /// Order matters here: the systems object is loaded first, then the roles and game mode are
    /// catalogued, and only then is SaveTypeAccess.Instance used to start the campaign. Each role
    /// passed in is both registered in the catalogue and listed as a requirement of the game mode.
    /// </summary>
    private static void LoadSystemsAndNewCampaign(params CrewRoleTypeData[] requiredRoles)
    {
        Host.Reset("BattleStation");
        EngineLoop.LoadObjects(() =>
        {
            GameObject systems = new GameObject("SystemPrefab");
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<PoolManager>();
            systems.AddComponent<VersionInfo>().Set("m_doNotReleaseFlags", new string[0]).Set("m_mustForReleaseFlags", new string[0]);
            systems.AddComponent<LanguageCatalogue>();
            // Experience thresholds for three levels: 100, 200 and 300.
            systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200, 300 });
            systems.AddComponent<CurrentGameState>();
            // The campaign save container is a component on the same systems object that holds
            // SaveTypeAccess.
            systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<MouseEventGenerator>();
            systems.AddComponent<RewiredEventGenerator>();
        });
        // The catalogue loader registers each catalogue item.
        foreach (CrewRoleTypeData role in requiredRoles)
        {
            role.AddToCatalogue();
        }
        // The game mode is catalogued under GameMode_MainCampaign, with no starting news items and
        // the ship specification from BootScene.BareShip.
        GameMode mode = ScriptableObject.CreateInstance<GameMode>()
            .Set("m_roleRequirements", requiredRoles).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_shipUpgradeSpecification", BootScene.BareShip());
        mode.name = "GameMode_MainCampaign";
        mode.AddToCatalogue();
        // The new campaign is started last, so the game mode and roles are already catalogued when
        // it runs.
        SaveTypeAccess.Instance.GetCampaignData().New();
    }

    // ---- input, as the player gives it, through the hub's UI camera ----
    private static void Click(Component button)
    {
        // The button's world position is projected through the hub's UI camera to screen
        // coordinates, so the button must lie in that camera's view. The press is held for one
        // frame and released on the next.
        Input.SetMousePosition(HubScene.UICamera.WorldToScreenPoint(button.transform.position));
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
    }

    private static void PressAndRelease(int rewiredAction)
    {
        // The same pattern for a Rewired action of player 0: down for one frame and up the next,
        // so the press and the release fall on separate frames.
        ReInput.players.GetPlayer(0).SetButton(rewiredAction, true);
        EngineLoop.Frame();
        ReInput.players.GetPlayer(0).SetButton(rewiredAction, false);
        EngineLoop.Frame();
    }

    // ---- the hub ----

    private static TwoStateButton AddButton(GameObject on, Vector3 colliderSize)
    {
        // The box collider is what the mouse raycast hits, and its size sets the clickable area.
        on.AddComponent<BoxCollider>().size = colliderSize;
        GameObject hover = new GameObject("Hover");
        hover.transform.SetParent(on.transform, false);
        GameObject text = new GameObject("Text");
        text.transform.SetParent(on.transform, false);
        // The button's text goes to a ShownText, so a test can read the label the button was
        // given.
        return on.AddComponent<TwoStateButton>().Set("m_textSetter", text.AddComponent<ShownText>())
            .Set("m_backgroundSprite", on.AddComponent<tk2dSprite>()).Set("m_textSetterBumpNode", text.transform)
            .Set("m_hoverHierarchy", hover);
    }

    /// <summary>
    /// Built as a prefab for the navigation's nav bar prefab list. Each copy carries an alert
    /// display whose sprite is chosen by index from the minor and major names.
    /// </summary>
    private static GameObject NavButtonPrefab(string name)
    {
        return EngineLoop.BuildPrefab(name, root =>
        {
            AddButton(root, new Vector3(1.5f, 1f, 0.1f));
            GameObject alert = new GameObject("Alert");
            alert.transform.SetParent(root.transform, false);
            root.AddComponent<AlertNotificationDisplay>().Set("m_showHierarchy", alert).Set("m_sprite", alert.AddComponent<tk2dSprite>())
                .Set("m_spriteNames", new[] { "alert_minor", "alert_major" }).Set("m_changeSpriteByIndex", true);
        });
    }

    /// <summary>
    /// Each area gets its own screen under the shared Screens object. cameraIndex is the value the
    /// test expects on the camera animator's LocationIndex when the area is chosen. minResearch is
    /// the research the area needs before its nav button appears.
    /// </summary>
    private static BattleStationArea Area(GameObject screens, string name, int cameraIndex, int minResearch, BattlestationAlertDisplay alert)
    {
        GameObject screen = new GameObject(name + "Screen");
        screen.transform.SetParent(screens.transform, false);
        return new GameObject(name).AddComponent<BattleStationArea>().Set("m_associatedScreen", screen.AddComponent<UIScreen>())
            .Set("m_screenTitle", "area_" + name).Set("m_targetCameraIndex", cameraIndex).Set("m_minResearchBeforeUnlock", minResearch)
            .Set("m_alertInformation", alert).Set("m_howToPlayRef", name);
    }

    /// <summary>
    /// Keeps the hub's parts, so the test can drive them and check their state.
    /// </summary>
    private class Hub
    {
        public BattleStationNavigation Navigation;
        public BattleStationArea Recruitment, Quarters, Gear;
        public Animator CameraAnimator;
        public GameObject Transitioning;
        public LayoutGrid NavBar;

        // The nav bar holds one button per unlocked area, in the areas' order.
        public TwoStateButton NavButton(int index)
        {
            // The index is the child order in the layout grid, so index 1 is the second unlocked
            // area.
            return NavBar.transform.GetChild(index).GetComponent<TwoStateButton>();
        }
    }

    /// <summary>
    /// Builds three areas. Recruitment (camera 1) and Quarters (camera 2) need no research, and
    /// Gear (camera 3) needs 2. All three are wired into one BattleStationNavigation together with
    /// its nav bar, camera animator and transition marker.
    /// </summary>
    private static Hub LoadHub()
    {
        Hub hub = new Hub();
        GameObject[] navButtons = { NavButtonPrefab("NavFirst"), NavButtonPrefab("NavMiddle"), NavButtonPrefab("NavLast") };
        EngineLoop.LoadObjects(() =>
        {
            HubScene.AddUICameraAndMouseFilter();
            GameObject screens = new GameObject("Screens");
            screens.AddComponent<UIScreenManager>();
            hub.Recruitment = Area(screens, "Recruitment", 1, 0, new GameObject("RecruitAlert").AddComponent<BattlestationRecruitAlertDisplay>());
            hub.Quarters = Area(screens, "Quarters", 2, 0, new GameObject("NoAlert").AddComponent<BattlestationAlertNone>());
            hub.Gear = Area(screens, "Gear", 3, 2, new GameObject("GearAlert").AddComponent<BattlestationCrewGearAlertDisplay>());

            // Three columns spaced 2 units apart across and 1 down, so the nav buttons can fill a
            // single row.
            hub.NavBar = new GameObject("NavBar").AddComponent<LayoutGrid>().Set("m_maxColumns", 3).Set("m_fixedSpacingX", 2f).Set("m_fixedSpacingY", 1f);
            GameObject bar = new GameObject("NavigationBar");
            NavigationBar navigationBar = bar.AddComponent<NavigationBar>().Set("m_howToPlaySetter", bar.AddComponent<ShownText>())
                .Set("m_optionsButton", new GameObject("Options").AddComponent<UISelectable>())
                .Set("m_howToPlayButton", new GameObject("HowToPlay").AddComponent<UISelectable>());
            hub.CameraAnimator = new GameObject("BattleStationCamera").AddComponent<Animator>();
            hub.Transitioning = new GameObject("WhileTransitioning");
            // Starts hidden; the test expects it to be active only while the camera is moving.
            hub.Transitioning.SetActive(false);

            GameObject nav = new GameObject("Navigation");
            hub.Navigation = nav.AddComponent<BattleStationNavigation>()
                .Set("m_selectableAreas", new[] { hub.Recruitment, hub.Quarters, hub.Gear })
                .Set("m_navBarButtonPrefabs", navButtons).Set("m_layoutGrid", hub.NavBar)
                .Set("m_battleStationCameraAnimator", hub.CameraAnimator).Set("m_enableWhileTransitioning", hub.Transitioning)
                // Space (Rewired action 19) skips the camera move.
                .Set("m_hookToEvent", nav.AddComponent<UIInteractionFilterHookToEvent>().Set("m_autoAddRemoveMouse", true)
                    .Set("m_useGamepadButton", true).Set("m_gamepadButton", UIInteractionStack.PressedButton.KeyboardSpace))
                .Set("m_ambientAudioRefresh", nav.AddComponent<SetParameterDegradeOverTime>().Set("m_parameterName", "BATTLESTATION_MOVE"))
                .Set("m_navigationBar", navigationBar).Set("m_uiCamera", HubScene.UICamera);
        });
        return hub;
    }

    private static bool Shown(BattleStationArea area)
    {
        // Reads the screen object's own active flag, not whether its parents are active.
        return area.GetScreen().gameObject.activeSelf;
    }

    [Fact]
    public void NavBarClickMovesTheCameraThenShowsTheAreaScreen()
    {
        LoadSystemsAndNewCampaign(Role("CrewRole_Captain"));
        Hub hub = LoadHub();
        EngineLoop.Frame();

        // Gear needs 2 research: only two buttons, and recruitment is flagged while the crew is short.
        Assert.Equal(2, hub.NavBar.transform.childCount);
        // Nav button 0 belongs to Recruitment, the first unlocked area. Its alert child is
        // expected to be visible with the major sprite, while the Quarters button's alert (a
        // no-alert type) stays hidden.
        GameObject recruitAlert = hub.NavButton(0).transform.Find("Alert").gameObject;
        Assert.True(recruitAlert.activeSelf);
        Assert.Equal("alert_major", recruitAlert.GetComponent<tk2dSprite>().CurrentSpriteName);
        Assert.False(hub.NavButton(1).transform.Find("Alert").gameObject.activeSelf);

        // Nav button 1 is Quarters. Its camera index 2 is expected on LocationIndex at once, with
        // the transition marker shown and the move parameter above 0.9, while its screen is still
        // hidden.
        Click(hub.NavButton(1));
        Assert.Equal(2, hub.CameraAnimator.GetInteger("LocationIndex"));
        Assert.True(hub.Transitioning.activeSelf);
        Assert.False(Shown(hub.Quarters));
        Assert.True(WingroveRoot.GlobalParameterValues["BATTLESTATION_MOVE"] > 0.9f);
        // The screen waits for the camera: more than 1.5 s.
        EngineLoop.Frames(60);
        Assert.False(Shown(hub.Quarters));
        // After the 60 frames the screen is still hidden. RunUntil then advances up to 40 more
        // frames and reports whether the Quarters screen appeared, after which the transition
        // marker is hidden again.
        Assert.True(EngineLoop.RunUntil(() => Shown(hub.Quarters), 40));
        Assert.False(hub.Transitioning.activeSelf);

        // Another area, with the move skipped by Space: its screen replaces the first at once.
        Click(hub.NavButton(0));
        // Rewired action 19 is the Space press that the navigation's hook listens for, and one
        // more frame runs before the screens are checked.
        PressAndRelease(19);
        EngineLoop.Frame();
        Assert.True(Shown(hub.Recruitment));
        Assert.False(Shown(hub.Quarters));
        // Recruitment's camera index is 1.
        Assert.Equal(1, hub.CameraAnimator.GetInteger("LocationIndex"));

        // Research unlocks the gear area once the nav bar is rebuilt.
        SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyResearch(2);
        // Refresh rebuilds the bar against the raised research. After one frame, Gear's button is
        // the third child.
        hub.Navigation.Refresh();
        EngineLoop.Frame();
        Assert.Equal(3, hub.NavBar.transform.childCount);
        Click(hub.NavButton(2));
        PressAndRelease(19);
        EngineLoop.Frame();
        Assert.True(Shown(hub.Gear));
        // Any exception the engine loop gathered during these frames fails the test.
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- recruitment ----

    private static T Item<T>(string name) where T : CharacterAppearanceCatalogueItem
    {
        // The item's asset name is set to the given name, which the assertions compare against.
        T item = ScriptableObject.CreateInstance<T>();
        item.name = name;
        return item;
    }

    // The catalogues a recruit is drawn from: names, backstory groups, looks and (empty) gear.
    private static void LoadCrewCatalogues()
    {
        EngineLoop.LoadObjects(() =>
        {
            GameObject catalogues = new GameObject("Catalogues");
            catalogues.AddComponent<CrewNamesCatalogue>();
            catalogues.AddComponent<CrewMemberBackstoryCatalogue>();
            catalogues.AddComponent<CharacterAppearanceCatalogue>();
            catalogues.AddComponent<CrewEquipmentCatalogue>();
            catalogues.AddComponent<UIPopupManager>();
        });
        // The language data brings the font group that names are laid out with.
        ScriptableObject.CreateInstance<ProcessedLanguageData>().Set("m_identifierName", "Text_Crew")
            .Set("m_fontGroup", ScriptableObject.CreateInstance<FontGroup>().Set("m_defaultFonts", new tk2dFontData[0])).AddToCatalogue();
        // Names are read from newline-separated text assets: two surnames, one male first name and
        // one female first name.
        CrewNamesCatalogueItem names = ScriptableObject.CreateInstance<CrewNamesCatalogueItem>().Set("m_surnamesText", new TextAsset("Okafor\nLindqvist"))
            .Set("m_firstNamesMaleText", new TextAsset("Tomas")).Set("m_firstNamesFemaleText", new TextAsset("Ada"));
        names.AddToCatalogue();
        // Each backstory group lists two items, named after the group with the suffixes _a and _b,
        // so a drawn item can later be found in the recruit's serialized data.
        foreach (string group in new[] { "upbringing", "hobby" })
        {
            ScriptableObject.CreateInstance<CrewMemberBackstoryGroupType>().Set("m_backstoryIdentifier", group).Set("m_namedText", group)
                .Set("m_allItems", new List<string> { group + "_a", group + "_b" }).AddToCatalogue();
        }
        // The only model registered is the female one (model type index 1), which is why the test
        // expects the first name from the female list.
        Item<CharacterAppearanceCatalogueItemModelType>("Model_Female").Set("m_modelTypeIndex", 1).Set("m_jabberVoices", new[] { "voice" }).AddToCatalogue();
        Item<CharacterAppearanceCatalogueItemSkin>("Skin_A").Set("m_potentialHairColours", new int[0]).AddToCatalogue();
        Item<CharacterAppearanceCatalogueItemHairMesh>("Hair_Bob").AddToCatalogue();
        // This mesh is flagged as facial hair, so Hair_Bob is the only ordinary hair mesh, and the
        // test expects the recruit to get it.
        Item<CharacterAppearanceCatalogueItemHairMesh>("Beard_None").Set("m_isFacialHair", true).AddToCatalogue();
        Item<CharacterAppearanceCatalogueItemEyeVariant>("Eyes_A").Set("m_colourVariants", new CharacterAppearanceCatalogueItemEyeVariant.VariantColour[0]).AddToCatalogue();
        Item<CharacterAppearanceCatalogueItemMouthVariant>("Mouth_A").AddToCatalogue();
        Item<CharacterAppearanceCatalogueItemHairColour>("HairColour_Red").Set("m_possibleOtherFacialHairColours", new int[0]).AddToCatalogue();
    }

    /// <summary>
    /// SetParent with false keeps the local transform, so the new child sits at its parent's
    /// origin.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// A crew panel whose role display has no skill sprites or level texts. Its select button, name
    /// text and role display all sit on the one object.
    /// </summary>
    private static BattleStationCrewPanel CrewPanel(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        return go.AddComponent<BattleStationCrewPanel>().Set("m_selectButton", go.AddComponent<UISelectable>())
            .Set("m_nameTextMesh", go.AddComponent<ShownText>()).Set("m_selectedHighlight", Child(go, "Highlight"))
            .Set("m_roleDisplay", go.AddComponent<CrewMemberRoleDisplay>().Set("m_singleSkillHierarchy", Child(go, "Single")).Set("m_dualSkillHierarchy", Child(go, "Dual"))
                .Set("m_primarySkillSprites", new tk2dSprite[0]).Set("m_secondarySkillSprite", new tk2dSprite[0])
                .Set("m_primarySkillLevels", new tk2dTextMeshMulti[0]).Set("m_secondarySkillLevels", new tk2dTextMeshMulti[0]));
    }

    /// <summary>
    /// The world position is set before the default-sized collider is added. The recruit button at
    /// (-3, -2) and the popup's confirm button at (3, -2) are kept apart, so each click ray hits
    /// only its own button.
    /// </summary>
    private static StandardButton StandardButton(GameObject on, Vector3 position)
    {
        on.transform.position = position;
        on.AddComponent<BoxCollider>();
        GameObject text = Child(on, "Text");
        return on.AddComponent<StandardButton>().Set("m_textSetter", text.AddComponent<ShownText>()).Set("m_textSetterBumpNode", text.transform)
            .Set("m_backgroundSprite", on.AddComponent<tk2dSprite>()).Set("m_hoverHierarchy", Child(on, "Hover"));
    }

    /// <summary>
    /// The popup prefab holds the recruit's panel and two choice panels, and its confirm button
    /// starts with interaction turned off.
    /// </summary>
    private static GameObject ReplacePopupPrefab()
    {
        return EngineLoop.BuildPrefab("ReplaceCrewPopup", root =>
        {
            root.AddComponent<ReplaceCrewmemberWithRecruitPopup>().Set("m_descriptionText", root.AddComponent<ShownText>())
                .Set("m_replaceWithPanel", CrewPanel(root, "Recruit")).Set("m_firstChoice", CrewPanel(root, "ChoiceA"))
                .Set("m_secondChoice", CrewPanel(root, "ChoiceB"))
                .Set("m_confirmButton", StandardButton(Child(root, "Confirm"), new Vector3(3, -2, 0)).Set("m_interactionEnabled", false));
        });
    }

    /// <summary>
    /// Builds one role slot per entry of slotRoles under a single object, then runs one frame
    /// before returning the panel.
    /// </summary>
    private static RecruitmentCrewInfoPanel LoadRecruitmentPanel(GameObject replacePopup, CrewRoleTypeData[] slotRoles)
    {
        RecruitmentCrewInfoPanel panel = null;
        EngineLoop.LoadObjects(() =>
        {
            HubScene.AddUICameraAndMouseFilter();
            GameObject go = new GameObject("RecruitmentSummary");
            // m_roleIndex counts the earlier slots that have the same role. For captain, engineer
            // both slots get 0; for captain, captain, engineer the second captain gets 1 and the
            // engineer 0.
            RecruitmentCrewRoleSlotInfo[] slots = slotRoles.Select((role, i) => Child(go, "Slot" + i).AddComponent<RecruitmentCrewRoleSlotInfo>()
                .Set("m_roleToFill", role).Set("m_roleIndex", slotRoles.Take(i).Count(r => r == role))
                .Set("m_emptyHieararchy", Child(go, "Empty" + i)).Set("m_filledHierarchy", Child(go, "Filled" + i)).Set("m_selectedHierarchy", Child(go, "Selected" + i))).ToArray();
            panel = go.AddComponent<RecruitmentCrewInfoPanel>().Set("m_roleSlots", slots)
                .Set("m_roleDescriptionArea", go.AddComponent<ShownText>()).Set("m_recruitSelected", Child(go, "RecruitSelected"))
                .Set("m_crewCompleteStatus", Child(go, "Complete")).Set("m_crewIncompleteStatus", Child(go, "Incomplete"))
                .Set("m_singleCrewPopup", replacePopup).Set("m_compareCrewPopup", replacePopup)
                .Set("m_recruitButton", StandardButton(Child(go, "Recruit"), new Vector3(-3, -2, 0)));
        });
        EngineLoop.Frame();
        return panel;
    }

    private static bool Active(Component under, string name)
    {
        // transform.Find looks through direct children by name. A missing child ends in a null
        // reference rather than in false.
        return under.transform.Find(name).gameObject.activeSelf;
    }

    [Fact]
    public void RecruitFillsAnOpenRoleSlotThenReplacesTheHolderOfAFilledOne()
    {
        CrewRoleTypeData captain = Role("CrewRole_Captain"), engineer = Role("CrewRole_Engineer");
        LoadSystemsAndNewCampaign(captain, engineer);
        LoadCrewCatalogues();
        // Slot 0 takes the captain and slot 1 the engineer, both with role index 0.
        RecruitmentCrewInfoPanel panel = LoadRecruitmentPanel(ReplacePopupPrefab(), new[] { captain, engineer });
        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        // With no crew hired yet, the panel shows its incomplete status.
        Assert.True(Active(panel, "Incomplete"));

        // A recruit is drawn from the catalogues: a name from the list for the model, a look, a backstory.
        CrewMemberData recruit = new CrewMemberData(captain);
        Assert.Equal("Ada", recruit.GetFirstName().GetString());
        Assert.Contains(recruit.GetSecondName().GetString(), new[] { "Okafor", "Lindqvist" });
        Assert.Equal("Hair_Bob", recruit.GetAppearance().GetHairMesh().name);
        // The recruit is serialized to JSON and searched for each group's prefix (upbringing_ and
        // hobby_). Both must be found, one backstory item per group.
        Assert.Equal(2, new[] { "upbringing", "hobby" }.Count(g => SaveTypeAccessJson(recruit).Contains(g + "_")));

        // Selected (as the screen does when a recruit is picked) and hired with the recruit button.
        panel.SetSelected(recruit, RecruitmentCrewInfoPanel.Mode.Recruit);
        // The captain holds slot 0, so that slot's selected marker shows while the engineer's slot
        // 1 stays empty.
        Assert.True(Active(panel, "Selected0"));
        Assert.True(Active(panel, "Empty1"));
        List<CrewMemberData> hired = new List<CrewMemberData>();
        // Every hire the panel raises is collected, so the check below proves the event fired
        // exactly once.
        panel.OnRecruitCrewMember += hired.Add;
        Click(panel.transform.Find("Recruit"));
        // The save's crew holds the recruit and nothing else.
        Assert.Equal(new[] { recruit }, save.GetAllCrew());
        Assert.Equal(new[] { recruit }, hired);

        // A second captain: the role is filled, so the popup asks to replace the first.
        CrewMemberData second = new CrewMemberData(captain);
        // With a captain already hired, slot 0 now shows as filled.
        panel.SetSelected(second, RecruitmentCrewInfoPanel.Mode.Recruit);
        Assert.True(Active(panel, "Filled0"));
        Click(panel.transform.Find("Recruit"));
        // The popup is the copy instantiated from the prefab, and its ChoiceA panel shows the
        // captain already hired.
        ReplaceCrewmemberWithRecruitPopup popup = Object.FindObjectOfType<ReplaceCrewmemberWithRecruitPopup>();
        Assert.Same(recruit, popup.transform.Find("ChoiceA").GetComponent<BattleStationCrewPanel>().GetCrewMember());
        Click(popup.transform.Find("Confirm"));
        // Confirming leaves only the second captain in the crew, and the popup object no longer
        // exists.
        Assert.Equal(new[] { second }, save.GetAllCrew());
        Assert.Null(Object.FindObjectOfType<ReplaceCrewmemberWithRecruitPopup>());
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Serializes the crew member with Newtonsoft.Json, so its fields can be searched as text.
    /// </summary>
    private static string SaveTypeAccessJson(CrewMemberData cmd)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(cmd);
    }
}
