using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;
using static HubScene;

/// Job 15 with crew (XP, level-ups, skill and gear unlocks), the crew parts of job 38 (crew panels,
/// tag markers, station panels, mission tips) and job 35's crew speech.
[Collection("engine")]
public class CrewDebriefHudTests : System.IDisposable
{
    private readonly HubScene.CampaignMap m_map; // the campaign's map (as BriefingDebriefingTests), its champion and missions

    public CrewDebriefHudTests()
    {
        Host.Reset("BattleStation");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
        m_map = new HubScene.CampaignMap();
    }

    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    private static T Asset<T>(string name) where T : ScriptableObject
    {
        return ScriptableObject.CreateInstance<T>().Named(name);
    }

    // ---- the briefing room of the hub, over the campaign's map, its crew spawner placing crew avatars ----
    private HubScene.BriefingRoom LoadBriefingRoom()
    {
        return HubScene.LoadBriefingRoom(m_map.Areas, hub =>
            Child<BattleStationCrewSpawner>("CrewSpawner", hub).Set("m_prefabToSpawn", HubAvatarPrefab())
                .Set("m_startingNodes", new[] { Host.Empty("Start0", hub).transform, Host.Empty("Start1", hub).transform }).Set("m_navMeshArea", Child<NavMeshArea>("NavMesh", hub).Set("m_isBattlestation", true))
                .Set("m_idleNavigation", Child<BattleStationCrewIdleNavigation>("Idle", hub).Set("m_walkNodes", new Transform[0]).Set("m_congregationAreas", new BattleStationCongregationArea[0])));
    }

    // ---- crew in the hub: the avatar the hub spawns and the booth photographs ----
    private static GameObject HubAvatarPrefab()
    {
        return EngineLoop.BuildPrefab("HubCrewman", root =>
        {
            CharacterAvatar avatar = root.AddComponent<CharacterAvatar>();
            CrewScene.DressGraphics(root, avatar, true);
            avatar.Set("m_characterMovement", root.AddComponent<CharacterMovementController>()).Set("m_instructionRunner", root.AddComponent<InstructionRunner>());
        });
    }

    // ---- the debrief's crew card: name, role and level, XP bar, outcome and new abilities ----
    private static GameObject CrewResultPrefab()
    {
        GameObject ability = EngineLoop.BuildPrefab("NewAbility", root => HubScene.Label("Title", root.transform));
        return EngineLoop.BuildPrefab("CrewResult", root =>
        {
            Transform t = root.transform;
            root.AddComponent<DebriefingCharacterLevelUpDisplay>().Set("m_fullName", HubScene.Label("Name", t))
                .Set("m_roleDisplay", Child<CrewMemberDebriefRoleDisplay>("Role", t).Set("m_primarySkillSprites", new tk2dSprite[0]).Set("m_secondarySkillSprite", new tk2dSprite[0])
                    .Set("m_primarySkillLevels", new[] { Child<tk2dTextMeshMulti>("Level", t) }).Set("m_secondarySkillLevels", new tk2dTextMeshMulti[0])
                    .Set("m_secondarySkillHierarchy", Host.Empty("Secondary", t)).Set("m_lockedSecondarySkillHierarchy", Host.Empty("SecondaryLocked", t))
                    .Set("m_unlockedSecondarySkillHierarchy", Host.Empty("SecondaryUnlocked", t)).Set("m_secondarySkillLockedTextSetter", HubScene.Label("SecondaryLockedText", t))
                    .Set("m_secondarySkillLockedNamedText", "secondary_locked"))
                .Set("m_primarySkillProgress", Child<ScalingProgressBar>("PrimaryXP", t)).Set("m_secondarySkillProgress", Child<ScalingProgressBar>("SecondaryXP", t))
                .Set("m_primarySkilllevelUpEffectEnable", Host.Empty("PrimaryLevelUp", t)).Set("m_secondarySkilllevelUpEffectEnable", Host.Empty("SecondaryLevelUp", t))
                .Set("m_defaultHierarchy", Host.Empty("Default", t)).Set("m_killedHierarchy", Host.Empty("Killed", t)).Set("m_missingHierarchy", Host.Empty("Missing", t))
                .Set("m_survivedHierarchy", Host.Empty("Survived", t)).Set("m_rescueWheelHierarchy", Host.Empty("Wheel", t)).Set("m_manuallyRescuedHierarchy", Host.Empty("Rescued", t))
                .Set("m_skillsHierarchy", Host.Empty("Skills", t)).Set("m_rescueWheelRotation", Host.Empty("WheelRotation", t).transform)
                .Set("m_rescueValueText", HubScene.Label("RescueValue", t)).Set("m_deathValueText", HubScene.Label("DeathValue", t)).Set("m_rescueValue", Child<tk2dRadialSprite>("RescueSlice", t))
                .Set("m_audioVoice", Child<WingroveAudioVoice>("Voice", t)).Set("m_portraitRenderer", Quad("Portrait", t))
                .Set("m_newAbilityItem", ability).Set("m_newAbilityLayoutGridPrimary", Child<LayoutGrid>("NewAbilitiesPrimary", t))
                .Set("m_newAbilityLayoutGridSecondary", Child<LayoutGrid>("NewAbilitiesSecondary", t));
            foreach (string off in new[] { "Killed", "Missing", "Survived", "Wheel", "Rescued" }) t.Find(off).gameObject.SetActive(false);
        });
    }

    private static GameObject SkillResultPrefab()
    {
        return EngineLoop.BuildPrefab("SkillResult", root => root.AddComponent<DebriefingSkillUnlockDisplay>()
            .Set("m_skillIcon", Child<tk2dSprite>("Icon", root.transform)).Set("m_descriptionText", HubScene.Label("Description", root.transform))
            .Set("m_abilityName", HubScene.Label("Ability", root.transform)).Set("m_roleName", HubScene.Label("Role", root.transform)));
    }

    private static string Text(Transform t, string path) { return t.Find(path).GetComponent<BriefLabel>().Text; }

    // Job 15 with crew: the pilot (90 XP of the 100 for level 2) comes home from a won mission worth
    // 50 XP. His card shows he survived, counts the XP up and lists the evasive manoeuvre unlocked
    // at level 2; the skill page shows it, the gear page the visor the research reached, and after
    // the last continue the save holds his XP, the skill and the unlocked gear.
    [Fact]
    public void DebriefGivesTheCrewXPLevelsThemUpAndSavesTheirNewSkillAndGear()
    {
        CrewSkillAbilityBool evade = Asset<CrewSkillAbilityBool>("Skill_Evade").Set("m_identifier", "Skill_Evade").Set("m_unlockLevel1Based", 2)
            .Set("m_titleNamedText", "skill_evade").Set("m_descriptionNamedText", "skill_evade_desc");
        CrewRoleTypeData pilot = Asset<CrewRoleTypeData>("CrewRole_Pilot").Set("m_roleIdentifier", "CrewRole_Pilot").Set("m_namedTextTitle", "role_pilot")
            .Set("m_skillAbilities", new[] { evade }).Set("m_skillImprovements", new CrewSkillAbilityFloat[0]);
        CampaignMissionData salvage = m_map.FixedMission();
        HubScene.LoadSystemsAndCampaign(HubScene.Campaign(new[] { salvage, m_map.DynamicMission("D_Patrol") }), new[] { pilot }, HubScene.BriefingStrings.Concat(new[] { ("debrief_salvage", "Cargo recovered"),
            ("gear_visor", "Visor Mk {0}"), ("gear_visor_desc", "Sees in the dark"), ("skill_evade", "Evasive Manoeuvre"), ("skill_evade_desc", "Dodge"),
            ("role_pilot", "Pilot"), ("secondary_locked", "Level {0}") }).ToArray(), HubAvatarPrefab);
        salvage.Set("m_missionDebriefObjectiveText", "debrief_salvage");
        CrewMemberData crewman = SaveTypeAccess.Instance.GetCampaignData().GetData().GetAllCrew().Single();
        crewman.GetRolePrimary().ModifyXP(90);
        Asset<CrewEquipmentCatalogueItem>("CrewEquipment_Headgear_Visor").Set("m_equipmentType", CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear)
            .Set("m_researchUnlockRequirement", 30).Set("m_icon", new Texture2D(1, 1)).Set("m_namedTextTitle", "gear_visor").Set("m_namedTextDescription", "gear_visor_desc").AddToCatalogue();
        HubScene.DebriefingRoom d = HubScene.LoadDebriefingRoom(LoadBriefingRoom(), SkillResultPrefab, CrewResultPrefab, returningCrew: true, equipmentCatalogue: false);
        EngineLoop.Frame();

        d.Flow.GoToDebrief(new DebriefingScreenController.DebriefingState
        {
            m_missionComplete = true, m_campaignData = salvage, m_missionData = salvage.GetMissionData(0), m_xpGained = 50,
        });
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        HubScene.Click(d.Continue);
        // The crew page: the card, the XP counted up, the level-up.
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Transform card = d.Crew.transform.GetChild(0);
        Assert.Equal(crewman.GetFullName().GetString(), Text(card, "Name"));
        Assert.True(card.Find("Survived").gameObject.activeSelf);
        Assert.Equal(140, crewman.GetRolePrimary().GetXP());
        Assert.Equal("Evasive Manoeuvre", Text(card, "NewAbilitiesPrimary/NewAbility(Clone)/Title"));
        Assert.Contains("DEBRIEF_CREW_LEVELUP", WingroveRoot.PostedEventNames);
        HubScene.Click(d.Continue);
        // The skill page.
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Transform skill = d.Skills.transform.GetChild(0);
        Assert.Equal("Evasive Manoeuvre", Text(skill, "Ability"));
        Assert.Equal("Pilot", Text(skill, "Role"));
        HubScene.Click(d.Continue);
        // The gear page.
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Assert.Equal("Visor Mk 0", Text(d.Unlocks.transform.GetChild(0), "Title"));
        HubScene.Click(d.Continue);
        EngineLoop.Frames(3);

        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        Assert.True(CrewRoleCatalogue.Instance.DoesCharacterHaveSkill(evade, save.GetAllCrew().Single()));
        Assert.True(save.IsCrewGearCategoryUnlocked((int)CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear));
        Assert.Equal(1, save.GetAllCrew().Single().GetStats().GetMissionsSuccessful().Get());
        Assert.Contains("C01_M01", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "SpaceCrew_Main_1.dat")));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    private AreaData m_startArea;
    private CrewRoleTypeData m_pilot, m_engineer;
    private Camera m_camera;
    private ShipSystems m_ship;
    private NavMeshArea m_deck;
    private WalkCollider m_floor;

    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadMission(params (string key, string text)[] strings)
    {
        Host.Reset("Mission");
        m_startArea = MissionSetup.StartArea();
        m_pilot = CrewScene.Role("CrewRole_Pilot");
        m_engineer = CrewScene.Role("CrewRole_Engineer");
        MissionData mission = MissionSetup.OneAreaMission(m_startArea);
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems());
        m_pilot.AddToCatalogue();
        m_engineer.AddToCatalogue();
        ScriptableObject.CreateInstance<GameMode>().Named("GameMode_MainCampaign")
            .Set("m_roleRequirements", new[] { m_pilot, m_engineer }).Set("m_startingNewsItems", new TVStudioCatalogueItem[0])
            .Set("m_shipUpgradeSpecification", BootScene.BareShip())
            .AddToCatalogue();
        BootScene.Texts("Language_Main", strings).AddToCatalogue();
        BootScene.UseEnglish();
        CrewScene.RegisterCrewLooks();
        SaveTypeAccess.Instance.GetCampaignData().New();
        // The briefing's crew: one of each role.
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_pilot));
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_engineer));
        EngineLoop.LoadObjects(() =>
        {
            CrewScene.MissionObjects scene = CrewScene.AddMissionObjects(mission,
                // Engines, shields and a hyperdrive still locked: the crew's shield-power remark stays quiet.
                reactorSystems: atRest => new[] { "Engines", "Shields", "Hyperdrive" }.Select(n => Locked(Child<ReactorDrivenSystem>(n, atRest), n == "Hyperdrive")).ToArray(),
                addManagers: () => Host.Add<CrewMiscSpeechTriggers>("CrewSpeech"));
            m_camera = scene.Camera;
            m_ship = scene.Ship;
            m_deck = scene.Deck;
            m_floor = scene.Floor;
        });
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    private static ReactorDrivenSystem Locked(ReactorDrivenSystem system, bool locked)
    {
        system.SetLocked(locked);
        return system;
    }

    private static void Hurt(CharacterAvatar crewman, float damage)
    {
        DamageInformation hit = new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard, 0f, damage, damage,
            DamageInformation.DamageTeam.EnemySource, DamageInformation.EffectHintType.NoEffect);
        crewman.GetComponentInChildren<DamageableStandard>().DoPassThroughDamage(damage, hit);
    }

    // ---- Job 38 and job 35 in the mission: the crew panels, and what the crew say ----
    // The crew panels sit under the UI hierarchy in spawn order.
    private GameObject Panel(CharacterAvatar crewman)
    {
        return GameObject.Find("CrewUI").transform.GetChild(Crew.IndexOf(crewman)).gameObject;
    }

    private static bool On(GameObject panel, string part) { return panel.transform.Find(part).gameObject.activeSelf; }

    // Job 38, crew panel: the pilot's card shows his health bar full, then at 40% after a 60-point
    // hit, then, knocked down, empty bars, the incapacitated display and the danger background.
    [Fact]
    public void CrewPanelShowsHealthAndTheKnockedDownState()
    {
        LoadMission();
        EngineLoop.Frames(2);
        CharacterAvatar pilot = Crew[0];
        GameObject panel = Panel(pilot);
        Assert.Equal(1f, panel.transform.Find("Health").localScale.x);

        Hurt(pilot, 60f);
        EngineLoop.Frame();
        Assert.Equal(0.4f, panel.transform.Find("Health").localScale.x, 3);
        Assert.False(On(panel, "IncapacitatedOn"));

        Hurt(pilot, 60f);
        EngineLoop.Frames(2);
        Assert.Equal(0f, panel.transform.Find("Health").localScale.x);
        Assert.True(On(panel, "IncapacitatedOn"));
        Assert.True(On(panel, "BackDanger"));
        Assert.False(On(panel, "Back"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 35, crew speech: a fire spotted by the pilot is said by him (the triggerer speaks) once the
    // 15 s opening quiet has passed; his card shows the line and he jabbers. A second sighting
    // within the trigger's 15 s repeat limit is not said again, and the line ends after 3 s.
    [Fact]
    public void FireSpottedIsSaidOnTheSpottersCardOnceUntilItsCooldownHasPassed()
    {
        LoadMission(("speech_crewman_fire_spotted", "Fire on deck!"));
        EngineLoop.Frames(2);
        CharacterAvatar pilot = Crew[0];
        GameObject panel = Panel(pilot);

        // Nothing is said in the first 15 s of the mission.
        CrewMiscSpeechTriggers.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.FireSpotted, pilot);
        Assert.Null(SpeechPrioritiser.Instance.GetCurrentSpeechFor(pilot.GetCrewMemberData()));
        EngineLoop.Frames(16 * 60);

        CrewMiscSpeechTriggers.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.FireSpotted, pilot);
        Assert.Equal("Fire on deck!", SpeechPrioritiser.Instance.GetCurrentSpeechFor(pilot.GetCrewMemberData()).GetText().GetString());
        Assert.Null(SpeechPrioritiser.Instance.GetCurrentSpeechFor(Crew[1].GetCrewMemberData()));
        EngineLoop.Frame();
        Assert.True(On(panel, "Speech"));
        Assert.Contains("SPEECH_SHIP_INTERNAL_START", WingroveRoot.PostedEventNames);

        // Over after 3 s; a fresh sighting 4 s after the first is still inside the 15 s limit.
        EngineLoop.Frames(4 * 60);
        Assert.Null(SpeechPrioritiser.Instance.GetCurrentSpeechFor(pilot.GetCrewMemberData()));
        CrewMiscSpeechTriggers.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.FireSpotted, pilot);
        Assert.Null(SpeechPrioritiser.Instance.GetCurrentSpeechFor(pilot.GetCrewMemberData()));
        EngineLoop.Frame();
        Assert.False(On(panel, "Speech"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
