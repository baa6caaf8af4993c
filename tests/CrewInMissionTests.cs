using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Jobs 17, 27 and 28: the crew in the mission. The mission scene of MissionFlowTests, with a crew
/// of two in the save and the crew avatar and crew panel prefabs the CrewSpawner spawns; input
/// through the interaction stack's mouse and gamepad filters.
[Collection("engine")]
public class CrewInMissionTests : System.IDisposable
{
    private readonly AreaData m_startArea;
    private readonly CrewRoleTypeData m_pilot, m_engineer;
    private Camera m_camera;
    private ShipSystems m_ship;
    private NavMeshArea m_deck;
    private WalkCollider m_floor;

    public CrewInMissionTests()
    {
        Host.Reset("Mission");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
        m_startArea = MissionSetup.StartArea();
        m_pilot = CrewScene.Role("CrewRole_Pilot");
        m_engineer = CrewScene.Role("CrewRole_Engineer");
    }

    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    // ---- The boot systems, the crew in the save, and the mission scene. ----
    /// The mission scene, the ship's deck a 10 x 10 floor at the origin seen from a camera above.
    private void LoadMission()
    {
        MissionData mission = MissionSetup.OneAreaMission(m_startArea);
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems());
        CrewScene.RegisterCrewCatalogues(new[] { m_pilot, m_engineer });
        SaveTypeAccess.Instance.GetCampaignData().New();
        // The briefing's crew: one of each role.
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_pilot));
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(m_engineer));
        EngineLoop.LoadObjects(() =>
        {
            CrewScene.MissionObjects scene = CrewScene.AddMissionObjects(mission);
            m_camera = scene.Camera;
            m_ship = scene.Ship;
            m_deck = scene.Deck;
            m_floor = scene.Floor;
        });
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    [Fact]
    public void CrewSpawnIsSelectedByMouseAndWalksWhereTheDeckIsClicked()
    {
        LoadMission();
        // The crew spawn in the first frame and start in the next.
        EngineLoop.Frames(2);
        Assert.Equal(2, Crew.Count);
        CharacterAvatar pilot = Crew[0];
        Assert.Equal("CrewRole_Pilot", pilot.GetCrewMemberData().GetRolePrimary().GetRoleType());
        Assert.Same(m_ship.transform, pilot.transform.parent);

        // Both stand at the ship's origin: a click there picks the first avatar the ray meets.
        CrewScene.ClickAt(m_camera, Vector3.zero);
        CharacterAvatar selected = ContextControl.Instance.GetCurrentlySelectedCrewCharacter();
        Assert.NotNull(selected);
        Assert.Contains("CLICK_SELECT_CREW", WingroveRoot.PostedEventNames);

        // A click on the deck sends the selected crewman there, to the centre of its grid square.
        CrewScene.ClickAt(m_camera, new Vector3(3.2f, 0, 1.9f));
        Assert.False(selected.GetInstructionRunner().IsIdle());
        Assert.True(EngineLoop.RunUntil(() => selected.GetInstructionRunner().IsIdle(), 300));
        Assert.True(Vector3.Distance(new Vector3(3, 0, 2), selected.transform.localPosition) <= 0.2f, selected.transform.localPosition.ToString());
        Assert.Empty(EngineLoop.Exceptions);
    }

    private const int BackButton = 2, StickX = 3, StickY = 4;

    [Fact]
    public void HoldingBackOnThePadCyclesTheSelectionWithTheStickAndATapDeselects()
    {
        LoadMission();
        // The crew spawn in the first frame and start in the next.
        EngineLoop.Frames(2);
        UIInteractionStack.Instance.ChangeStack(false); // what SwitchControlMethod's gamepad button does
        Player pad = ReInput.players.GetPlayer(0);
        pad.SetButton(BackButton, true);
        EngineLoop.Frame();
        Assert.True(ContextControl.Instance.IsInSelectionMode());
        // Down steps forward through the spawn order; nothing is selected yet, so it lands on the first.
        pad.SetAxis(StickY, -1f);
        EngineLoop.Frame();
        Assert.Same(Crew[0], ContextControl.Instance.GetCurrentlySelectedCrewCharacter());
        pad.SetAxis(StickY, 0f);
        EngineLoop.Frame();
        pad.SetAxis(StickY, -1f);
        EngineLoop.Frame();
        Assert.Same(Crew[1], ContextControl.Instance.GetCurrentlySelectedCrewCharacter());
        pad.SetAxis(StickY, 0f);
        pad.SetButton(BackButton, false);
        EngineLoop.Frame();
        // Releasing after moving keeps the pick; a tap with no stick movement clears it.
        Assert.Same(Crew[1], ContextControl.Instance.GetCurrentlySelectedCrewCharacter());
        Assert.False(ContextControl.Instance.IsInSelectionMode());
        pad.SetButton(BackButton, true);
        EngineLoop.Frame();
        pad.SetButton(BackButton, false);
        EngineLoop.Frame();
        Assert.Null(ContextControl.Instance.GetCurrentlySelectedCrewCharacter());
        Assert.Contains("CLICK_DESELECT_CREW", WingroveRoot.PostedEventNames);
        Assert.Empty(EngineLoop.Exceptions);
    }

    private static void Hurt(CharacterAvatar crewman, float damage)
    {
        DamageInformation hit = new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard, 0f, damage, damage,
            DamageInformation.DamageTeam.EnemySource, DamageInformation.EffectHintType.NoEffect);
        crewman.GetComponentInChildren<DamageableStandard>().DoPassThroughDamage(damage, hit);
    }

    [Fact]
    public void ACrewmanKnockedDownIsDeselectedCanBeRevivedAndOtherwiseBleedsOutOnce()
    {
        LoadMission();
        // The crew spawn in the first frame and start in the next.
        EngineLoop.Frames(2);
        CharacterAvatar pilot = Crew[0], engineer = Crew[1];
        ContextControl.Instance.SelectCrewCharacter(pilot);
        Hurt(pilot, 60f);
        Assert.Equal(CharacterHealthState.CharacterState.Normal, pilot.GetHealthState().GetCurrentState());
        Assert.Equal(40f, pilot.GetHealthState().GetCurrentHealthTotal());

        // Down: the collapse is queued, the selection dropped and the crewman can't be picked.
        Hurt(pilot, 60f);
        Assert.Equal(CharacterHealthState.CharacterState.Incapacitated, pilot.GetHealthState().GetCurrentState());
        EngineLoop.Frame();
        Assert.Null(ContextControl.Instance.GetCurrentlySelectedCrewCharacter());
        Assert.False(pilot.CanSelect());
        Assert.False(pilot.GetInstructionRunner().IsIdle());
        // His panel shows the countdown, and he yelps.
        Assert.True(EngineLoop.RunUntil(() => WingroveRoot.PostedEventNames.Contains("YELP"), 60));

        // Revived (without the defibrillator): back on his feet with a quarter of his health.
        pilot.GetHealthState().Revive(false);
        Assert.Equal(25f, pilot.GetHealthState().GetCurrentHealthTotal());
        Assert.True(pilot.GetInstructionRunner().IsIdle());
        pilot.GetHealthState().Revive(true);
        Assert.Equal(25f, pilot.GetHealthState().GetCurrentHealthTotal());

        // The engineer goes down and nobody comes: after the 30 s countdown he is dead, for good.
        Hurt(engineer, 200f);
        Assert.True(EngineLoop.RunUntil(() => engineer.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead, 31 * 60));
        engineer.GetHealthState().Revive(true);
        Assert.Equal(CharacterHealthState.CharacterState.Dead, engineer.GetHealthState().GetCurrentState());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
