using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// A text field that keeps the text it was last given.
public class HubCrewText : TextSetter
{
    public string Text = "";
    /// <summary>
    /// A null string is stored as empty so assertions on Text compare strings instead of throwing.
    /// </summary>
    public override void SetText(ProcessedLanguageData.ProcessedString text) { Text = text == null ? "" : text.GetString(); }
}

/// Jobs 7 and 8, the hub's crew: the crew avatars the battle station spawns from the save, their
/// idle walks and gatherings, and the recruiting room's recruits, picked and hired by mouse.
[Collection("engine")]
public class HubCrewTests : System.IDisposable
{
    private readonly CrewRoleTypeData m_captain, m_engineer;

    public HubCrewTests()
    {
        // Each test rebuilds the scene and clears input and the audio log, so no state carries
        // over between tests in the shared engine collection.
        Host.Reset("BattleStation");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
        m_captain = CrewScene.Role("CrewRole_Captain");
        m_engineer = CrewScene.Role("CrewRole_Engineer");
    }

    public void Dispose()
    {
        // Input is cleared again on the way out so a later test never starts with a click still
        // held.
        Input.Reset();
        ReInput.Reset();
    }

    private static Transform Node(string name, Transform parent, Vector3 position)
    {
        Transform t = Host.Empty(name, parent).transform;
        t.position = position;
        return t;
    }

    private static HubCrewText Label(string name, Transform parent)
    {
        return Host.Add<HubCrewText>(name, parent);
    }

    // ---- The boot systems, the crew catalogues (one name, one look, standard gear) and a new campaign. ----
    private void LoadSystemsAndCampaign(params CrewRoleTypeData[] crew)
    {
        EngineLoop.LoadObjects(() =>
        {
            GameObject systems = new GameObject("SystemPrefab");
            // DontDestroyOnLoad keeps the systems alive through later scene loads, such as the
            // room loaded after them.
            Object.DontDestroyOnLoad(systems);
            systems.AddComponent<WingroveRoot>();
            systems.AddComponent<PoolManager>();
            systems.AddComponent<TexturePool>();
            systems.AddComponent<LanguageCatalogue>();
            systems.AddComponent<SaveTypeAccess>().Set("m_mainCampaign", systems.AddComponent<SaveDataContainer>());
            systems.AddComponent<CurrentGameState>();
            // With newRecruitStartingLevel0Based of 1 below, every generated recruit should report
            // zero-based level 1 from this table, as the recruiting tests assert.
            systems.AddComponent<CrewRoleCatalogue>().Set("m_xpRequiredPerLevel", new[] { 100, 200 });
            systems.AddComponent<CrewNamesCatalogue>();
            systems.AddComponent<CrewMemberBackstoryCatalogue>().Set("m_minAge", 21).Set("m_maxAge", 50);
            systems.AddComponent<CharacterAppearanceCatalogue>();
            systems.AddComponent<CrewEquipmentCatalogue>();
            systems.AddComponent<UIPopupManager>();
            systems.AddComponent<UIInteractionStack>();
            systems.AddComponent<MouseEventGenerator>();
            systems.AddComponent<RewiredEventGenerator>();
            // No Bomber Crew saves to import.
            systems.AddComponent<BomberCrewSaveImporterCrewSelect>();
        });
        GameDifficultySettings difficulty = ScriptableObject.CreateInstance<GameDifficultySettings>()
            .Set("m_difficultySettings", new[] { new GameDifficultySettings.DifficultySetting { m_newRecruitStartingLevel0Based = 1 } });
        CrewScene.RegisterCrewCatalogues(new[] { m_captain, m_engineer }, () => difficulty);

        SaveTypeAccess.Instance.GetCampaignData().New();
        // Crew are added in argument order, and the spawner uses that save order to pick starting
        // nodes.
        foreach (CrewRoleTypeData role in crew)
        {
            SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(role));
        }
    }

    // ---- A crew avatar as the hub shows it: its looks, a walker on the nav mesh, instructions and an animator. ----
    private static GameObject HubAvatarPrefab(string name)
    {
        return EngineLoop.BuildPrefab(name, root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            CharacterGraphics graphics = root.AddComponent<CharacterGraphics>();
            SkinnedMeshRenderer male = CrewScene.Skin("Male", root.transform), female = CrewScene.Skin("Female", root.transform), suit = CrewScene.Skin("Suit", root.transform);
            graphics.Set("m_renderer", new[] { male, female }).Set("m_rendererSpaceSuit", new[] { suit }).Set("m_gearRenderer", new[] { CrewScene.Skin("Gear", root.transform) })
                .Set("m_modelMale", male.gameObject).Set("m_modelFemale", female.gameObject).Set("m_modelSpaceSuit", suit.gameObject)
                .Set("m_avatar", avatar).Set("m_hairMesh", CrewScene.Skin("Hair", root.transform)).Set("m_facialHairMesh", CrewScene.Skin("Beard", root.transform))
                .Set("m_hairEnable", Host.Empty("HairOn", root.transform)).Set("m_facialHairEnable", Host.Empty("BeardOn", root.transform))
                .Set("m_bootsRenderer", CrewScene.Skin("Boots", root.transform)).Set("m_glovesRenderer", CrewScene.Skin("Gloves", root.transform))
                .Set("m_headgearRenderer", CrewScene.Skin("Headgear", root.transform)).Set("m_holsterRenderer", CrewScene.Skin("Holster", root.transform))
                .Set("m_holdItemTransform", Host.Empty("HoldRight", root.transform).transform).Set("m_holdItemTransformLeft", Host.Empty("HoldLeft", root.transform).transform)
                .Set("m_battlestationMode", true);
            // The Animator is added before the wiring so CharacterAnimation drives the same
            // component the test later reads IsChatting and IsListening from.
            Animator animator = root.AddComponent<Animator>();
            avatar.Set("m_characterGraphics", graphics).Set("m_instructionRunner", root.AddComponent<InstructionRunner>())
                .Set("m_characterMovement", root.AddComponent<CharacterMovementController>().Set("m_avatar", avatar))
                .Set("m_characterAnimation", root.AddComponent<CharacterAnimation>().Set("m_animator", animator));
        });
    }

    private static NavMeshArea BattleStationFloor(string name)
    {
        // An empty array rather than null, since the floor is a battle station with no airlocks.
        return new GameObject(name).AddComponent<NavMeshArea>().Set("m_isBattlestation", true).Set("m_airlockConnections", new NavMeshArea.Connection[0]);
    }

    // ---- Job 7: the crew quarters, with two starting nodes, one walk node and a table for two. ----
    private class Quarters
    {
        public Transform[] Start;
        public Transform WalkNode;
        public BattleStationCongregationArea Table;
        public Transform[] Seats;
    }

    private static Quarters LoadQuarters(int walkNodes)
    {
        Quarters q = new Quarters();
        GameObject avatar = HubAvatarPrefab("HubCrewman");
        EngineLoop.LoadObjects(() =>
        {
            Transform hub = new GameObject("Quarters").transform;
            // Start nodes sit 6 units apart at x -3 and 3, so each avatar's spawn node is told
            // apart by exact position.
            q.Start = new[] { Node("Start0", hub, new Vector3(-3, 0, 0)), Node("Start1", hub, new Vector3(3, 0, 0)) };
            q.WalkNode = Node("Walk0", hub, new Vector3(0, 0, 4));
            Transform table = Node("Table", hub, new Vector3(0, 0, -4));
            q.Seats = new[] { Node("Seat0", table, new Vector3(-1, 0, -4)), Node("Seat1", table, new Vector3(1, 0, -4)) };
            // Two slots for two seats; an attract size of 50 reaches well past the farthest spot
            // in the quarters, the walk node at 8 units from the table.
            q.Table = table.gameObject.AddComponent<BattleStationCongregationArea>().Set("m_numberOfSlots", 2).Set("m_slotPositions", q.Seats)
                .Set("m_animationStyle", BattleStationCongregationArea.SlotPositionAnimationStyle.Standing).Set("m_attractSize", 50f);
            // Take lets a caller give zero or one walk node; every test here passes 1, so two crew
            // share one node and one goes looking for company.
            BattleStationCrewIdleNavigation idle = Host.Add<BattleStationCrewIdleNavigation>("IdleNavigation", hub)
                .Set("m_walkNodes", new[] { q.WalkNode }.Take(walkNodes).ToArray()).Set("m_congregationAreas", new[] { q.Table });
            Host.Add<BattleStationCrewSpawner>("CrewSpawner", hub).Set("m_prefabToSpawn", avatar).Set("m_startingNodes", q.Start)
                .Set("m_navMeshArea", BattleStationFloor("Floor")).Set("m_idleNavigation", idle);
        });
        return q;
    }

    private static List<CharacterAvatar> HubCrew()
    {
        return BattleStationCrewSpawner.Instance.GetAllCrew().Select(link => link.m_spawnedAvatar).ToList();
    }

    private static bool IsNear(Vector3 a, Vector3 b, float distance)
    {
        // Inclusive, so a distance of exactly the tolerance counts as near.
        return Vector3.Distance(a, b) <= distance;
    }

    // Job 7: the hub spawns one avatar per crew member at its starting node; idling, they walk and
    // gather at the table, one talking and one listening, until the group breaks up.
    [Fact]
    public void HubCrewSpawnAtTheirNodesThenIdleAndGatherAtTheTable()
    {
        LoadSystemsAndCampaign(m_captain, m_engineer);
        Quarters q = LoadQuarters(1);
        EngineLoop.Frame();

        List<CharacterAvatar> crew = HubCrew();
        Assert.Equal(2, crew.Count);
        List<CrewMemberData> saved = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew();
        Assert.Equal(saved, crew.Select(a => a.GetCrewMemberData()));
        Assert.Equal(q.Start[0].position, crew[0].transform.position);
        Assert.Equal(q.Start[1].position, crew[1].transform.position);

        // With one walk node for two, one walks and the other looks for company: both end up at the table.
        Assert.True(EngineLoop.RunUntil(() => q.Table.GetNumberActive() == 2, 60 * 60));
        // Taken as the second avatar books, the moment from which the 10 s quiet period is
        // counted.
        float gathered = Time.time;
        EngineLoop.Frame();
        // 0.25 units allows for an avatar still settling on its seat.
        Assert.All(crew, a => Assert.Contains(q.Seats, seat => IsNear(seat.position, a.transform.position, 0.25f)));
        Assert.False(q.Table.HasSlotAvailable());
        Animator[] animators = crew.Select(a => a.GetComponent<Animator>()).ToArray();
        Assert.Equal(1, animators.Count(a => a.GetBool("IsChatting")));
        Assert.Equal(1, animators.Count(a => a.GetBool("IsListening")));

        // No one joins after the second, so 10 s on, and 25 s after the first booked, they leave.
        Assert.True(EngineLoop.RunUntil(() => q.Table.GetNumberActive() == 0, 40 * 60));
        // The group ends only once no one has joined for 10 s, and the second joined when the
        // table filled, so at least 10 s must pass after that.
        Assert.True(Time.time - gathered >= 10f, (Time.time - gathered).ToString());
        EngineLoop.Frame();
        Assert.True(q.Table.HasSlotAvailable());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // When the save's crew changes (a hire replacing a crewman), the hub keeps the avatars of those
    // who stay, drops the one who left, spawns the newcomer, and warps all to the starting nodes in
    // the save's role order.
    [Fact]
    public void RefreshAfterACrewChangeKeepsStayersDropsTheLeaverAndWarpsAllByRoleOrder()
    {
        LoadSystemsAndCampaign(m_captain, m_engineer);
        Quarters q = LoadQuarters(1);
        // Two seconds of frames so the avatars have spawned and started moving before the crew
        // changes.
        EngineLoop.Frames(120);
        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        CrewMemberData oldCaptain = save.GetAllCrew()[0], engineer = save.GetAllCrew()[1];
        CharacterAvatar oldCaptainAvatar = BattleStationCrewSpawner.Instance.GetCrewLinkFor(oldCaptain).m_spawnedAvatar;
        CharacterAvatar engineerAvatar = BattleStationCrewSpawner.Instance.GetCrewLinkFor(engineer).m_spawnedAvatar;

        // The engineer is added first, so the save sorts the new captain back in front.
        save.RemoveCrewMember(oldCaptain);
        CrewMemberData newCaptain = new CrewMemberData(m_captain);
        save.AddCrewMember(newCaptain);
        // Refresh is called directly because the save was edited behind the spawner's back.
        BattleStationCrewSpawner.Instance.Refresh();

        Assert.Null(BattleStationCrewSpawner.Instance.GetCrewLinkFor(oldCaptain));
        Assert.Same(engineerAvatar, BattleStationCrewSpawner.Instance.GetCrewLinkFor(engineer).m_spawnedAvatar);
        Assert.Equal(new[] { newCaptain, engineer }, HubCrew().Select(a => a.GetCrewMemberData()));
        Assert.Equal(q.Start[0].position, HubCrew()[0].transform.position);
        // The engineer keeps its avatar but is warped back to Start1, its place in the save order.
        Assert.Equal(q.Start[1].position, engineerAvatar.transform.position);
        EngineLoop.Frame();
        // Destroy takes effect only at the end of the frame, so the check waits one frame; == null
        // uses Unity's destroyed-object test, which Assert.Null would not see.
        Assert.True(oldCaptainAvatar == null);
        // Only the two hub avatars remain after the leaver's is gone.
        Assert.Equal(2, Object.FindObjectsOfType<CharacterAvatar>().Length);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The table's rules, by the clock: joining closes 20 s after the first booking; the group breaks
    // up only once it is over 25 s old and no one has joined for 10 s; emptied, it opens again.
    [Fact]
    public void ATableClosesToJoinersAfter20SecondsEndsAfter25AndReopensWhenEmptied()
    {
        // No crew, so the spawner makes no avatars and no one but this test books the table.
        LoadSystemsAndCampaign();
        Quarters q = LoadQuarters(1);
        EngineLoop.Frame();
        // Seats are handed out in slot order, so the first booking gets Seat0 and the second
        // Seat1.
        BattleStationCongregationArea.SlotInformation first = q.Table.BookSlot(true);
        Assert.Same(q.Seats[0], first.m_transform);
        EngineLoop.Frames(18 * 60);
        Assert.True(q.Table.CanJoinCongregate());
        BattleStationCongregationArea.SlotInformation second = q.Table.BookSlot(true);
        Assert.Same(q.Seats[1], second.m_transform);
        // Two slots, both booked, so a third booking gets null rather than a seat.
        Assert.Null(q.Table.BookSlot(true));

        // Worked clock at 60 frames a second: first booked at 0 s, second at 18 s, so this brings
        // it to 21 s, past the 20 s limit for joining.
        EngineLoop.Frames(3 * 60);
        Assert.False(q.Table.CanJoinCongregate());
        // At 26 s the group is old enough, but the second joined only 8 s ago.
        EngineLoop.Frames(5 * 60);
        Assert.False(q.Table.ShouldEndCongregate());
        // 29 s: the group is over 25 s old and the second joined 11 s ago, so both conditions for
        // ending hold.
        EngineLoop.Frames(3 * 60);
        Assert.True(q.Table.ShouldEndCongregate());

        // Both slots go back before the frame so the emptied table can reopen.
        q.Table.ReturnSlot(first);
        q.Table.ReturnSlot(second);
        EngineLoop.Frame();
        Assert.True(q.Table.CanJoinCongregate());
        Assert.False(q.Table.ShouldEndCongregate());
        Assert.Same(q.Seats[0], q.Table.BookSlot(true).m_transform);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Job 8: the recruiting room. ----
    private static T Button<T>(GameObject on, Vector3 size) where T : UISelectable
    {
        // The collider is what mouse clicks hit; without it the button cannot be clicked.
        on.AddComponent<BoxCollider>().size = size;
        return on.AddComponent<T>().Set("m_textSetter", Label("Text", on.transform)).Set("m_textSetterBumpNode", Host.Empty("Bump", on.transform).transform)
            .Set("m_backgroundSprite", on.AddComponent<tk2dSprite>()).Set("m_hoverHierarchy", Host.Empty("Hover", on.transform));
    }

    private static T Button<T>(string name, Transform parent, Vector3 position) where T : UISelectable
    {
        GameObject go = Host.Empty(name, parent);
        go.transform.position = position;
        return Button<T>(go, new Vector3(1.5f, 1f, 0.1f));
    }

    // A recruit's card in the list: a select button with the recruit's surname and role.
    private static GameObject RecruitCardPrefab()
    {
        return EngineLoop.BuildPrefab("RecruitCard", root =>
        {
            Transform t = root.transform;
            // The card's root is itself the select button, so a click on the card selects it.
            root.AddComponent<BattleStationCrewPanel>().Set("m_selectButton", Button<TwoStateButton>(root, new Vector3(1.5f, 1f, 0.1f)))
                .Set("m_nameTextMesh", Label("Name", t)).Set("m_selectedHighlight", Host.Empty("Highlight", t))
                .Set("m_roleDisplay", Host.Add<CrewMemberRoleDisplay>("Role", t).Set("m_singleSkillHierarchy", Host.Empty("Single", t)).Set("m_dualSkillHierarchy", Host.Empty("Dual", t))
                    .Set("m_primarySkillSprites", new tk2dSprite[0]).Set("m_secondarySkillSprite", new tk2dSprite[0])
                    .Set("m_primarySkillLevels", new tk2dTextMeshMulti[0]).Set("m_secondarySkillLevels", new tk2dTextMeshMulti[0]));
        });
    }

    private static UpgradeableStatDisplay Stat(string name, Transform parent)
    {
        return Host.Add<UpgradeableStatDisplay>(name, parent).Set("m_numericalValueText", Label(name, parent)).Set("m_numericalChangeValueText", Label(name + "Change", parent))
            .Set("m_mainProgressBar", Host.Add<ScalingProgressBar>("Main", parent)).Set("m_betterStatProgressBar", Host.Add<ScalingProgressBar>("Better", parent))
            .Set("m_worseStatProgressBar", Host.Add<ScalingProgressBar>("Worse", parent)).Set("m_max", 20f);
    }

    private static BattleStationCrewInfoPanel CrewInfoPanel(Transform parent)
    {
        Transform panel = Host.Empty("CrewInfo", parent).transform;
        return panel.gameObject.AddComponent<BattleStationCrewInfoPanel>()
            .Set("m_firstName", Label("FirstName", panel)).Set("m_secondName", Label("SecondName", panel)).Set("m_editButtons", new UISelectable[0])
            .Set("m_bioField", Label("Bio", panel)).Set("m_armourStat", Stat("Armour", panel)).Set("m_movementStat", Stat("Movement", panel))
            .Set("m_radiationStat", Stat("Radiation", panel)).Set("m_vacuumResistStat", Stat("Vacuum", panel))
            .Set("m_secondarySkillLockedHierarchy", Host.Empty("Locked", panel)).Set("m_secondarySkillActiveHierarchy", Host.Empty("Active", panel))
            .Set("m_secondarySkillUnlockedBlankHierarchy", Host.Empty("Blank", panel)).Set("m_primarySkillText", Label("Skill", panel))
            .Set("m_primarySkillLevelText", Label("SkillLevel", panel)).Set("m_primarySkillIcon", Host.Add<tk2dSprite>("SkillIcon", panel))
            .Set("m_secondarySkillText", Label("Skill2", panel)).Set("m_secondarySkillLevelText", Label("Skill2Level", panel))
            .Set("m_secondarySkillIcon", Host.Add<tk2dSprite>("Skill2Icon", panel)).Set("m_secondarySkillUnlocksAtText", Label("UnlocksAt", panel));
    }

    private class RecruitingRoom
    {
        public RecruitmentScreenController Screen;
        public BattleStationCrewInfoPanel Info;
        public LayoutGrid Cards;
        public StandardButton Recruit, AutoRecruit;
        public Transform[] Stands;
        public Transform Focus, Success, Leave;

        public BattleStationCrewPanel Card(int i) { return Cards.transform.GetChild(i).GetComponent<BattleStationCrewPanel>(); }
        /// <summary>
        /// Only active cards count, as the layout can keep hidden cards as children.
        /// </summary>
        public BattleStationCrewPanel[] ShownCards() { return Cards.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<BattleStationCrewPanel>()).ToArray(); }
    }

    private static RecruitingRoom LoadRecruitingRoom(CrewRoleTypeData[] slotRoles)
    {
        RecruitingRoom r = new RecruitingRoom();
        GameObject recruit = HubAvatarPrefab("Recruit"), hubCrewman = HubAvatarPrefab("HubCrewman"), card = RecruitCardPrefab();
        EngineLoop.LoadObjects(() =>
        {
            HubScene.AddUICameraAndMouseFilter();
            Transform room = new GameObject("RecruitmentScreen").transform;
            NavMeshArea floor = BattleStationFloor("Floor");
            // Stands sit at x -3, -1, 1 and 3, 2 units apart, which keeps the 0.15 tolerance far
            // below the gap; recruits enter from z 20.
            r.Stands = Enumerable.Range(0, 4).Select(i => Node("Stand" + i, room, new Vector3(i * 2 - 3, 0, 10))).ToArray();
            Transform[] enter = Enumerable.Range(0, 4).Select(i => Node("Enter" + i, room, new Vector3(i * 2 - 3, 0, 20))).ToArray();
            r.Focus = Node("Focus", room, new Vector3(0, 0, 6));
            r.Success = Node("Success", room, new Vector3(-10, 0, 6));
            r.Leave = Node("Leave", room, new Vector3(10, 0, 20));

            // The summary: the captain and engineer slots, and the recruit button.
            GameObject summary = Host.Empty("Summary", room);
            RecruitmentCrewRoleSlotInfo[] slots = slotRoles.Select((role, i) => Host.Add<RecruitmentCrewRoleSlotInfo>("Slot" + i, summary.transform)
                .Set("m_roleToFill", role).Set("m_roleIndex", 0).Set("m_emptyHieararchy", Host.Empty("Empty" + i, summary.transform))
                .Set("m_filledHierarchy", Host.Empty("Filled" + i, summary.transform)).Set("m_selectedHierarchy", Host.Empty("Selected" + i, summary.transform))).ToArray();
            r.Recruit = Button<StandardButton>("Recruit", summary.transform, new Vector3(-3, -2, 0));
            RecruitmentCrewInfoPanel summaryPanel = summary.AddComponent<RecruitmentCrewInfoPanel>().Set("m_roleSlots", slots)
                .Set("m_roleDescriptionArea", Label("RoleDescription", summary.transform)).Set("m_recruitSelected", Host.Empty("RecruitSelected", summary.transform))
                .Set("m_crewCompleteStatus", Host.Empty("Complete", summary.transform)).Set("m_crewIncompleteStatus", Host.Empty("Incomplete", summary.transform))
                .Set("m_singleCrewPopup", EngineLoop.NewPrefab("ReplacePopup")).Set("m_compareCrewPopup", EngineLoop.NewPrefab("ComparePopup"))
                .Set("m_recruitButton", r.Recruit);

            // Four columns matches the four recruits, so all cards lay out in one row.
            r.Cards = Host.Add<LayoutGrid>("Cards", room).Set("m_maxColumns", 4).Set("m_fixedSpacingX", 2f).Set("m_fixedSpacingY", 1f);
            r.Cards.transform.position = new Vector3(-3, 3, 0);
            r.Info = CrewInfoPanel(room);
            r.AutoRecruit = Button<StandardButton>("AutoRecruit", room, new Vector3(3, -2, 0));
            TwoStateButton[] tabs = Enumerable.Range(0, 3).Select(i => Button<TwoStateButton>("Tab" + i, room, new Vector3(i * 2 - 2, -4, 0))).ToArray();
            r.Screen = room.gameObject.AddComponent<RecruitmentScreenController>().Set("m_recruitmentSummary", summaryPanel).Set("m_crewInfoPanel", r.Info)
                .Set("m_recruitPrefab", recruit).Set("m_recruitStandPositions", r.Stands).Set("m_recruitEnterPosition", enter)
                .Set("m_focusPosition", r.Focus).Set("m_recruitSuccessPosition", r.Success).Set("m_recruitLeavePosition", r.Leave)
                .Set("m_navMeshArea", floor).Set("m_maxRecruits", 4).Set("m_recruitSelectionButton", card).Set("m_recruitSelectionLayout", r.Cards)
                .Set("m_modeTabsPC", tabs).Set("m_controlsInput", Host.Add<UIInteractionFilterSelectCrewGamepadBattlestation>("Gamepad", room))
                .Set("m_backButton", Host.Add<UIInteractionFilterHookToEvent>("Back", room)).Set("m_autoRecruitButton", r.AutoRecruit)
                .Set("m_rightTrigger", Host.Add<UIInteractionFilterHookToEvent>("RightTrigger", room)).Set("m_leftTrigger", Host.Add<UIInteractionFilterHookToEvent>("LeftTrigger", room))
                .Set("m_consoleHierarchy", Host.Empty("Console", room)).Set("m_pcHierarchy", Host.Empty("PC", room));
            // The gamepad filter is pointed back at the screen only after the screen exists.
            r.Screen.GetComponentInChildren<UIInteractionFilterSelectCrewGamepadBattlestation>().Set("m_recruitmentScreen", r.Screen);

            // The hub's crew, which a hire joins.
            Transform hub = new GameObject("Hub").transform;
            // No walk nodes and no tables, so the hub crew never wander off, and the floor is
            // shared with the recruits.
            Host.Add<BattleStationCrewSpawner>("CrewSpawner", hub).Set("m_prefabToSpawn", hubCrewman)
                .Set("m_startingNodes", new[] { Node("Start0", hub, new Vector3(0, 0, -10)), Node("Start1", hub, new Vector3(2, 0, -10)) })
                .Set("m_navMeshArea", floor).Set("m_idleNavigation", Host.Add<BattleStationCrewIdleNavigation>("Idle", hub)
                    .Set("m_walkNodes", new Transform[0]).Set("m_congregationAreas", new BattleStationCongregationArea[0]));
        });
        return r;
    }

    private static List<CharacterAvatar> Recruits()
    {
        // Recruit avatars come from the prefab named Recruit, hub avatars from HubCrewman, so the
        // name prefix tells them apart.
        return Object.FindObjectsOfType<CharacterAvatar>().Where(a => a.name.StartsWith("Recruit")).ToList();
    }

    private static CharacterAvatar AvatarOf(CrewMemberData cmd)
    {
        // Single throws if no avatar or more than one holds this crew member.
        return Recruits().Single(a => a.GetCrewMemberData() == cmd);
    }

    // Job 8: the room offers four recruits for the open roles, who walk in to their stands with
    // a card each; a card's click brings its recruit forward, the recruit button hires them, and
    // the room refills with recruits for the role still open while the hire joins the hub crew.
    [Fact]
    public void RecruitsWalkInArePickedByTheirCardAndHiredIntoTheOpenRole()
    {
        LoadSystemsAndCampaign();
        RecruitingRoom r = LoadRecruitingRoom(new[] { m_captain, m_engineer });
        EngineLoop.Frame();

        // Four recruits, each for one of the two open roles, one level up, named from the catalogue.
        BattleStationCrewPanel[] cards = r.ShownCards();
        Assert.Equal(4, cards.Length);
        CrewMemberData[] offered = cards.Select(c => c.GetCrewMember()).ToArray();
        Assert.All(offered, cmd => Assert.Contains(cmd.GetRolePrimary().GetRoleType(), new[] { "CrewRole_Captain", "CrewRole_Engineer" }));
        Assert.All(offered, cmd => Assert.Equal(1, CrewRoleCatalogue.Instance.GetLevelZeroBased(cmd.GetRolePrimary().GetXP())));
        // The names catalogue holds one name, so every recruit gets the same first and second
        // name.
        Assert.All(offered, cmd => Assert.Equal("Tomas", cmd.GetFirstName().GetString()));
        Assert.Equal("Okafor", cards[0].GetComponentsInChildren<HubCrewText>().First(t => t.name == "Name").Text);
        Assert.Equal(4, Recruits().Count);
        // They walk in from the door to their stands.
        Assert.True(EngineLoop.RunUntil(() => Enumerable.Range(0, 4).All(i => IsNear(AvatarOf(offered[i]).transform.position, r.Stands[i].position, 0.15f)), 20 * 60));

        // Picking the second card brings its recruit forward and shows their details.
        CrewMemberData chosen = offered[1];
        HubScene.Click(cards[1]);
        Assert.True(cards[1].transform.Find("Highlight").gameObject.activeSelf);
        Assert.True(r.Info.gameObject.activeSelf);
        Assert.Equal("Okafor", r.Info.transform.Find("SecondName").GetComponent<HubCrewText>().Text);
        Assert.True(EngineLoop.RunUntil(() => IsNear(AvatarOf(chosen).transform.position, r.Focus.position, 0.15f), 20 * 60));

        // Hired: the crew gains them, their recruit walks off to the success point and is gone.
        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        // Credits are still 500 after the hire, showing that hiring here costs nothing.
        save.ModifyCredits(500);
        HubScene.Click(r.Recruit);
        Assert.Equal(new[] { chosen }, save.GetAllCrew());
        Assert.Equal(500, save.GetCredits());
        Assert.False(r.Info.gameObject.activeSelf);
        Assert.Single(BattleStationCrewSpawner.Instance.GetAllCrew());
        Assert.Same(chosen, BattleStationCrewSpawner.Instance.GetAllCrew()[0].m_spawnedAvatar.GetCrewMemberData());
        Assert.True(EngineLoop.RunUntil(() => !Recruits().Any(a => a.GetCrewMemberData() == chosen), 30 * 60));

        // The room refills to four, all for the role still open; those for the filled role walk out.
        string open = chosen.GetRolePrimary().GetRoleType() == "CrewRole_Captain" ? "CrewRole_Engineer" : "CrewRole_Captain";
        // The cards refill at once; the new recruits' avatars arrive only after their walk in.
        Assert.Equal(4, r.ShownCards().Length);
        Assert.All(r.ShownCards(), c => Assert.Equal(open, c.GetCrewMember().GetRolePrimary().GetRoleType()));
        Assert.True(EngineLoop.RunUntil(() => Recruits().Count == 4, 30 * 60));
        Assert.Empty(EngineLoop.Exceptions);
    }
    // Auto-recruit hires one recruit straight into every open role (here only the engineer's, the
    // captain's being filled), free of charge; the room then has no one left to offer.
    [Fact]
    public void AutoRecruitHiresOneForEachOpenRoleAndEmptiesTheRoom()
    {
        // The captain is already crew, so only the engineer's role is open and every card is for
        // it.
        LoadSystemsAndCampaign(m_captain);
        RecruitingRoom r = LoadRecruitingRoom(new[] { m_captain, m_engineer });
        EngineLoop.Frame();
        Assert.All(r.ShownCards(), c => Assert.Equal("CrewRole_Engineer", c.GetCrewMember().GetRolePrimary().GetRoleType()));

        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        save.ModifyCredits(500);
        HubScene.Click(r.AutoRecruit);
        // The save keeps role order, captain before engineer.
        Assert.Equal(new[] { "CrewRole_Captain", "CrewRole_Engineer" }, save.GetAllCrew().Select(c => c.GetRolePrimary().GetRoleType()));
        Assert.Equal(1, CrewRoleCatalogue.Instance.GetLevelZeroBased(save.GetAllCrew()[1].GetRolePrimary().GetXP()));
        Assert.Equal(500, save.GetCredits());
        Assert.Equal(2, BattleStationCrewSpawner.Instance.GetAllCrew().Count);
        Assert.Empty(r.ShownCards());
        Assert.True(EngineLoop.RunUntil(() => Recruits().Count == 0, 30 * 60));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // With rescued crew waiting, the room opens on the rescued tab; hiring one takes them off the
    // rescued list, and the new-recruit tab then offers only the role still open.
    [Fact]
    public void TheRoomOpensOnRescuedCrewAndHiringOneTakesThemOffTheRescuedList()
    {
        LoadSystemsAndCampaign();
        CrewMemberData rescued = new CrewMemberData(m_captain);
        // The rescued crew member is added before the room loads, so the room opens on the rescued
        // tab.
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddToRescuedList(rescued);
        RecruitingRoom r = LoadRecruitingRoom(new[] { m_captain, m_engineer });
        EngineLoop.Frame();
        Assert.Equal(new[] { rescued }, r.ShownCards().Select(c => c.GetCrewMember()));

        HubScene.Click(r.ShownCards()[0]);
        HubScene.Click(r.Recruit);
        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        Assert.Equal(new[] { rescued }, save.GetAllCrew());
        Assert.Empty(save.GetRescuedList());
        Assert.Empty(r.ShownCards());

        // Tab0 is the new-recruit tab; it is a direct child of the room, so Find reaches it by
        // name.
        HubScene.Click(r.Screen.transform.Find("Tab0"));
        Assert.Equal(4, r.ShownCards().Length);
        Assert.All(r.ShownCards(), c => Assert.Equal("CrewRole_Engineer", c.GetCrewMember().GetRolePrimary().GetRoleType()));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
