using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Parts of jobs 17, 27 and 28: manning a station and launching an escape pod,
/// through the animator state machines the scene's controller assets hold. The mission scene of
/// CrewInMissionTests (copied), with the crew's animator controller filled with the states and tags
/// CharacterAnimation and the CharacterInstruction classes expect.
[Collection("engine")]
public class CrewStationsItemsTests : System.IDisposable
{
    private readonly AreaData m_startArea;
    private readonly CrewRoleTypeData m_pilot, m_engineer;
    private Camera m_camera;
    private ShipSystems m_ship;
    private NavMeshArea m_deck;
    private System.Action m_sceneExtras; // what the scene holds besides the crew (created last)
    private WalkCollider m_floor;

    public CrewStationsItemsTests()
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
            CrewScene.MissionObjects scene = CrewScene.AddMissionObjects(mission, () => CrewScene.CrewAvatarPrefab(animatorController: CrewScene.CharacterController()),
                shipMotionController: true);
            m_camera = scene.Camera;
            m_ship = scene.Ship;
            m_deck = scene.Deck;
            m_floor = scene.Floor;
            if (m_sceneExtras != null) m_sceneExtras();
        });
    }

    private List<CharacterAvatar> Crew => ContextControl.Instance.GetCrewSpawner().GetAllCrew();

    private CharacterAvatar SpawnAndSelectPilot()
    {
        LoadMission();
        // The crew spawn in the first frame and start in the next.
        EngineLoop.Frames(2);
        CharacterAvatar pilot = Crew[0];
        ContextControl.Instance.SelectCrewCharacter(pilot);
        return pilot;
    }

    [Fact]
    public void ACrewmanClickedOntoAStationWalksThereSitsThroughTheEnterAnimationAndLeavesThroughTheExit()
    {
        Station seat = null;
        m_sceneExtras = () => seat = CrewScene.DeckStation<Station>(m_ship.transform, "Seat", new Vector3(3, 0, 3), ShipStations.StationType.Captain);
        CharacterAvatar pilot = SpawnAndSelectPilot();
        Animator animator = pilot.GetComponent<Animator>();

        CrewScene.ClickAt(m_camera, new Vector3(3, 0.5f, 3));
        Assert.False(pilot.GetInstructionRunner().IsIdle());
        // He walks to the spot, the enter trigger plays the enter state, and its exit seats him.
        Assert.True(EngineLoop.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName(CrewScene.EnterSeat), 600));
        Assert.Same(seat, pilot.GetInMissionController().GetCurrentStation());
        Assert.Null(pilot.GetInMissionController().GetCurrentStationFullySeated());
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 60));
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("AtStation"));
        Assert.Same(seat, pilot.GetInMissionController().GetCurrentStationFullySeated());
        Assert.Same(pilot, seat.GetOccupiedBy());

        // A click on the deck: he stands up through the exit state and walks off; the seat is free.
        CrewScene.ClickAt(m_camera, new Vector3(-2, 0, -2));
        Assert.True(pilot.GetInMissionController().IsLeavingStation());
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 600));
        Assert.False(pilot.GetInMissionController().IsLeavingStation());
        Assert.Null(seat.GetOccupiedBy());
        Assert.NotNull(seat.GetInteraction(Crew[1]));
        Assert.True(Vector3.Distance(new Vector3(-2, 0, -2), pilot.transform.localPosition) <= 0.2f, pilot.transform.localPosition.ToString());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The pod's own animator: docked, then on DoEject the eject clip, whose last frame calls
    // OnEjectComplete.
    private static RuntimeAnimatorController PodController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        AnimatorControllerLayer layer = controller.AddLayer("Base Layer");
        layer.AddState("Docked", 1f, true);
        layer.AddState("Eject", 1.5f).AddEvent(1f, "OnEjectComplete");
        layer.AddTransition(null, "Eject", AnimatorCondition.If("DoEject"));
        return controller;
    }

    // An escape pod system as its ship upgrade spawns it: the slot, its hatch, and the pod station.
    private EscapePodStation EscapePod(Vector3 at)
    {
        ShipUpgradeSystemReference slot = Host.Add<ShipUpgradeSystemReference>("EscapePodSlot", m_ship.transform).Set("m_slotReference", "EscapePod");
        EscapePodExternalHatch outer = Host.Add<EscapePodExternalHatch>("OuterHatch", slot.transform);
        outer.Set("m_hatchAnimator", outer.gameObject.AddComponent<Animator>());
        EscapePodHatch hatch = Host.Add<EscapePodHatch>("Hatch", slot.transform).Set("m_externalHatch", outer);
        hatch.Set("m_hatchAnimator", hatch.gameObject.AddComponent<Animator>());
        EscapePodStation pod = CrewScene.DeckStation<EscapePodStation>(m_ship.transform, "EscapePod", at, ShipStations.StationType.EscapePod);
        pod.transform.SetParent(slot.transform, false);
        Animator animator = pod.gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = PodController();
        Rigidbody body = Host.Add<Rigidbody>("Pod", pod.transform);
        body.isKinematic = true;
        ShipUpgradeSpawnedBySystem spawnedBy = pod.gameObject.AddComponent<ShipUpgradeSpawnedBySystem>();
        spawnedBy.SetSpawnedBy(slot); // what the slot does for what it spawns
        return pod.Set("m_animator", animator).Set("m_countdownTime", 2f).Set("m_podRigidbody", body).Set("m_pushAwayVelocity", 3f)
            .Set("m_podTractorBeamable", Host.Add<TractorBeamGrabbableObject>("Grabbable", body.transform).Set("m_rootTransform", body.transform)
                .Set("m_hierarchyWhenEnabled", Host.Empty("GrabMarker", body.transform)).Set("m_objectLocator", body.gameObject.AddComponent<MissionObjectLocator>()))
            .Set("m_attachTransform", Host.Empty("Seat", body.transform).transform).Set("m_audioVoice", pod.gameObject.AddComponent<WingroveAudioVoice>())
            .Set("m_spawnedBySystem", spawnedBy);
    }

    [Fact]
    public void ACrewmanInAnEscapePodIsLaunchedAfterTheCountdownWhenTheEjectClipEnds()
    {
        EscapePodStation pod = null;
        m_sceneExtras = () => pod = EscapePod(new Vector3(-3, 0, 3));
        CharacterAvatar pilot = SpawnAndSelectPilot();
        Assert.Contains(pod, m_ship.GetShipStations().GetEscapePodStations());

        CrewScene.ClickAt(m_camera, new Vector3(-3, 0.5f, 3));
        Assert.True(EngineLoop.RunUntil(() => pilot.GetInstructionRunner().IsIdle(), 600));
        Assert.Same(pilot, pod.GetOccupiedBy());

        // The panel's launch button: a 2 s countdown, then the eject clip, then the pod is away.
        pod.EjectPod();
        Assert.Equal(EscapePodStation.State.PreppingLaunch, pod.GetState());
        Assert.Contains("ESCAPEPOD_CHARGE_START", WingroveRoot.PostedEventNames);
        Assert.True(EngineLoop.RunUntil(() => pod.GetState() == EscapePodStation.State.Launching, 150));
        Assert.Contains("ESCAPEPOD_LAUNCH", WingroveRoot.PostedEventNames);
        Assert.Equal(CharacterMovementController.MovementMode.EscapePod, pilot.GetMovementController().GetCurrentMovementMode());
        Assert.True(EngineLoop.RunUntil(() => pod.GetState() == EscapePodStation.State.Launched, 100));
        Assert.False(pod.GetEscapePodTransform().GetComponent<Rigidbody>().isKinematic);
        Assert.Null(pod.GetInteraction(Crew[1]));
        // Adrift in the area, with its crewman aboard, for a tractor beam to bring back.
        Assert.Same(m_startArea, pilot.GetInMissionController().GetCurrentArea());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
