using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using GarvoFen;
using JalreFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using Xunit;
using static HubScene;

/// A text field that keeps the text it was last given.
public class BriefLabel : TextSetter
{
    public string Text = "";
    public override void SetText(ProcessedLanguageData.ProcessedString text) { Text = text == null ? "" : text.GetString(); }
}

[Collection("engine")]
public class BriefingDebriefingTests
{
    private readonly HubScene.CampaignMap m_map; // the campaign's map, its champion and missions

    public BriefingDebriefingTests()
    {
        Host.Reset("BattleStation");
        m_map = new HubScene.CampaignMap();
    }

    private static T Asset<T>(string name) where T : ScriptableObject
    {
        return ScriptableObject.CreateInstance<T>().Named(name);
    }

    // ---- the briefing room of the hub, over the campaign's map; its crew spawner has no crew to place ----
    private HubScene.BriefingRoom LoadBriefingRoom()
    {
        return HubScene.LoadBriefingRoom(m_map.Areas, hub =>
            Child<BattleStationCrewSpawner>("CrewSpawner", hub).Set("m_startingNodes", new Transform[0]).Set("m_navMeshArea", Child<NavMeshArea>("NavMesh", hub)));
    }

    // Job 14: the briefing room lists the missions (riskier first) and the known champion; choosing
    // the fixed mission shows its text and rewards and draws its safest and fastest routes; play
    // stores the choice, saves and asks for the mission scene.
    [Fact]
    public void BriefingListsMissionsShowsRoutesAndLaunchesTheChosenMission()
    {
        CampaignMissionData salvage = m_map.FixedMission();
        HubScene.LoadSystemsAndCampaign(HubScene.Campaign(new[] { m_map.DynamicMission("D_Patrol"), salvage }, m_map.Champion), new CrewRoleTypeData[0], HubScene.BriefingStrings);
        HubScene.BriefingRoom b = LoadBriefingRoom();
        EngineLoop.Frame();

        Assert.Equal(2, b.Missions.transform.childCount);
        Assert.Equal("Salvage Run", b.MissionTitle(0));
        Assert.StartsWith("Patrol to ", b.MissionTitle(1));
        Assert.Equal(1, b.Champions.transform.childCount);
        Assert.False(b.Play.IsInteractionEnabled());

        HubScene.Click(b.MissionButton(0));
        Assert.True(b.Selected.activeSelf);
        Assert.Equal("Salvage Run", b.Title.Text);
        Assert.Equal("Recover the cargo.", b.Text.Text);
        Assert.Equal("1,500", b.Credits.Text);
        Assert.Equal("40", b.Research.Text);
        // Safest: Home-A-C-Target, round the watched area B; fastest: Home-B-Target.
        Assert.Equal(new[] { "Danger(Clone)", "FastLane(Clone)", "FastLane(Clone)", "Home(Clone)", "Node(Clone)", "Node(Clone)",
            "SafeLane(Clone)", "SafeLane(Clone)", "SafeLane(Clone)", "Target(Clone)" }, b.Drawn());

        HubScene.Click(b.Play);
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "InGameMission", 100));
        CurrentGameState.CurrentMissionInfo chosen = CurrentGameState.Instance.GetCurrentMissionData();
        Assert.Same(salvage, chosen.m_campaignMissionData);
        Assert.Same(salvage.GetMissionData(0), chosen.m_missionData);
        Assert.Equal(100, SaveTypeAccess.Instance.GetCampaignData().GetData().GetCredits());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 15: a mission ends well and the debrief is shown: the objective and an optional one pay
    // their credits and research, the research passes a gear threshold so that gear is unlocked and
    // shown, and after the last continue the mission is recorded as complete and the save written.
    [Fact]
    public void DebriefingPaysRewardsUnlocksGearAndRecordsTheMission()
    {
        CampaignMissionData salvage = m_map.FixedMission();
        HubScene.LoadSystemsAndCampaign(HubScene.Campaign(new[] { salvage, m_map.DynamicMission("D_Patrol") }), new CrewRoleTypeData[0], HubScene.BriefingStrings.Concat(new[] { ("debrief_salvage", "Cargo recovered"),
            ("optional_scan", "Scanned the wreck"), ("gear_visor", "Visor Mk {0}"), ("gear_visor_desc", "Sees in the dark") }).ToArray());
        salvage.Set("m_missionDebriefObjectiveText", "debrief_salvage");
        CrewEquipmentCatalogueItem visor = Asset<CrewEquipmentCatalogueItem>("CrewEquipment_Headgear_Visor").Set("m_equipmentType", CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear)
            .Set("m_researchUnlockRequirement", 30).Set("m_icon", new Texture2D(1, 1)).Set("m_namedTextTitle", "gear_visor").Set("m_namedTextDescription", "gear_visor_desc");
        HubScene.BriefingRoom briefing = LoadBriefingRoom();
        HubScene.DebriefingRoom d = HubScene.LoadDebriefingRoom(briefing);
        visor.AddToCatalogue();
        EngineLoop.Frame();

        DebriefingScreenController.DebriefingState state = new DebriefingScreenController.DebriefingState
        {
            m_missionComplete = true, m_campaignData = salvage, m_missionData = salvage.GetMissionData(0), m_xpGained = 50,
            m_optionalCompletions = { new ObjectiveManager.OptionalObjectiveCompletion { m_namedText = "optional_scan", m_credits = 50, m_research = 5 } },
        };
        d.Flow.GoToDebrief(state);
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Assert.Equal("Cargo recovered", d.Objectives.transform.GetChild(0).Find("Description").GetComponent<BriefLabel>().Text);
        Assert.Equal(1, d.Count(d.OptionalObjectives));
        Assert.True(d.ShipReturned.activeSelf);
        Assert.Equal(100 + 1500 + 50, SaveTypeAccess.Instance.GetCampaignData().GetData().GetCredits());
        Assert.Equal(45, SaveTypeAccess.Instance.GetCampaignData().GetData().GetResearch());
        Assert.Contains("DEBRIEF_GOOD", WingroveRoot.PostedEventNames);

        HubScene.Click(d.Continue);
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        HubScene.Click(d.Continue);
        Assert.True(EngineLoop.RunUntil(() => d.ContinueShown.activeSelf, 1000));
        Assert.Equal("Visor Mk 0", d.Unlocks.transform.GetChild(0).Find("Title").GetComponent<BriefLabel>().Text);
        HubScene.Click(d.Continue);
        EngineLoop.Frames(3);

        SaveData save = SaveTypeAccess.Instance.GetCampaignData().GetData();
        Assert.Contains("C01_M01", save.GetCompletedMissions());
        Assert.Equal(1, save.GetStats().GetMissionsSuccessful().Get());
        Assert.Contains("DEBRIEF_END", WingroveRoot.PostedEventNames);
        // Back in the hub the briefing offers only the patrol: the mission just flown is rested.
        Assert.Equal(1, briefing.Missions.transform.childCount);
        Assert.StartsWith("Patrol to ", briefing.MissionTitle(0));
        // The slot's file holds the completed mission.
        Assert.Contains("C01_M01", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "SpaceCrew_Main_1.dat")));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
