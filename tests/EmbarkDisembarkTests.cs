using GarvoFen;
using JalreFen;
using Rewired;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// Job 28: passengers embark at the station the ship is landed at, and disembark at
/// their destination. The crew's mission scene (CrewScene) with a cargo bay and its door, the
/// passenger enter nodes, one passenger seat, the CCTV with its camera controller, and the ship
/// landed at the mission's start station.
[Collection("engine")]
public class EmbarkDisembarkTests : System.IDisposable
{
    private CrewScene.MissionObjects m_scene;
    private PassengerSeatStation m_seat;
    private LandableStation m_dock;
    private AreaData m_startArea;
    private ShipCameraController m_cameras;
    private GameObject m_controlsBlocked, m_hideableUI;

    public EmbarkDisembarkTests()
    {
        Host.Reset("Mission");
        Input.Reset();
        ReInput.Reset();
        WingroveRoot.ClearLog();
    }

    public void Dispose()
    {
        Input.Reset();
        ReInput.Reset();
    }

    // The cargo bay and its door at (4, 0, 0), the passengers' way in from the dock, a passenger
    // seat (in the hierarchy the passenger missions switch on) and the ship's cameras.
    private void FitShip(CrewScene.MissionObjects s)
    {
        ShipRoomArea cargoBay = Host.Add<ShipRoomArea>("CargoBay", s.Ship.transform).Set("m_roomPosition", s.Ship.transform);
        ShipExternalDoor door = Host.Add<ShipExternalDoor>("CargoDoor", s.Ship.transform).Set("m_room", cargoBay).Set("m_openAnimation", new AnimationClip().Named("Open"))
            .Set("m_closeAnimation", new AnimationClip().Named("Close")).Set("m_audioVoice", Host.Add<WingroveAudioVoice>("DoorVoice", s.Ship.transform))
            .Set("m_breachPoint", Host.Empty("Breach", s.Ship.transform).transform).Set("m_dragEffectEnable", Host.Empty("Drag", s.Ship.transform));
        door.transform.localPosition = new Vector3(4, 0, 0);
        door.Set("m_animation", door.gameObject.AddComponent<Animation>()).Set("m_physicsBlocker", door.gameObject.AddComponent<BoxCollider>());
        Transform enter = Host.Empty("PassengerEnter", s.Ship.transform).transform, enterTarget = Host.Empty("PassengerEnterTarget", s.Ship.transform).transform;
        enter.localPosition = new Vector3(4, 0, 0);
        enterTarget.localPosition = new Vector3(2, 0, 0);
        s.Ship.Set("m_externalDoor", door).Set("m_roomLookup", Host.Add<ShipRoomLookup>("Rooms", s.Ship.transform).Set("m_allRooms", new[] { cargoBay }).Set("m_cargoBay", cargoBay))
            .Set("m_purgeSystem", s.SystemsAtRest.AddComponent<ShipPurgeAtmosphereSystem>()).Set("m_looseItemsTransform", Host.Empty("LooseItems", s.Ship.transform).transform)
            .Set("m_passengerEnterNode", enter).Set("m_passengerEnterTargetNode", enterTarget);

        GameObject seats = Host.Empty("PassengerSeats", s.Ship.transform);
        m_seat = CrewScene.DeckStation<PassengerSeatStation>(seats.transform, "PassengerSeat", new Vector3(-3, 0, -3), ShipStations.StationType.PassengerSeat);
        s.SystemsAtRest.GetComponent<ShipStations>().Set("m_passengerStations", new[] { m_seat }).Set("m_passengerSeatHierarchy", seats);

        m_cameras = Host.Add<ShipCameraController>("Cameras", s.Ship.transform);
        foreach (string camera in new[] { "m_interiorCameraCloseUp", "m_interiorCamera", "m_exteriorCameraLanded", "m_exteriorCameraOrbit01", "m_exteriorCameraOrbit02",
            "m_exteriorCameraOrbit03", "m_exteriorCameraOrbit04", "m_targetingModeCamera", "m_hyperJumpCamera" })
        {
            m_cameras.Set(camera, Host.Add<ShipCamera>(camera, m_cameras.transform));
        }
        s.Ship.Set("m_cameraController", m_cameras);
    }

    // The mission with the ship landed at its start station (the dock), one crewman, and the
    // passenger spawner; more adds what the test needs once the scene stands.
    private void LoadMission(System.Action more)
    {
        CrewRoleTypeData pilot = CrewScene.Role("CrewRole_Pilot");
        CrewRoleTypeData passenger = CrewScene.Role("CrewRole_Passenger");
        MissionData mission = MissionSetup.OneAreaMission(m_startArea = MissionSetup.StartArea());
        EngineLoop.LoadObjects(() => CrewScene.LoadMissionSystems());
        CrewScene.RegisterCrewCatalogues(new[] { pilot }, () => ScriptableObject.CreateInstance<GameDifficultySettings>()
            .Set("m_difficultySettings", new[] { new GameDifficultySettings.DifficultySetting { m_passengerHealthMultiplier = 1f } }));
        SaveTypeAccess.Instance.GetCampaignData().New();
        SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(new CrewMemberData(pilot));
        EngineLoop.LoadObjects(() =>
        {
            m_scene = CrewScene.AddMissionObjects(mission, fitShip: FitShip);
            m_scene.Ship.GetCCTV().Set("m_cameraController", m_cameras).Set("m_cctvCameras", new[] { Host.Empty("Cctv", m_scene.Ship.transform) });
            Host.Add<PassengerSpawner>("Passengers").Set("m_passengerRoleType", passenger).Set("m_passengerAppearences", new CrewMemberDataScriptableObject[0])
                .Set("m_passengerPrefab", CrewScene.CrewAvatarPrefab(animatorController: CrewScene.CharacterController()));
            m_controlsBlocked = new GameObject("ControlsBlocked");
            m_hideableUI = GameObject.Find("HideableUI");
            GameObject.Find("ContextControl").GetComponent<ContextControl>().Set("m_blockGameControls", m_controlsBlocked);
            m_dock = Host.Add<LandableStation>("Dock").Set("m_isMissionStart", true);
            more();
        });
        EngineLoop.Frames(2);
    }

    // Job 28: the mission's embark event, with the ship landed at its station, brings a passenger
    // in through the cargo door, with controls and UI locked, into the free seat.
    [Fact]
    public void APassengerEmbarksAtTheDockThroughTheCargoDoorIntoTheFreeSeat()
    {
        MissionEventActionEmbarkPassengers embark = null;
        LoadMission(() => embark = Host.Add<MissionEventActionEmbarkPassengers>("Embark").Set("m_numPassengers", 1).Set("m_station", m_dock)
            .Set("m_spawnUnder", m_scene.Ship.transform).Set("m_specifyPassengers", new CrewMemberDataScriptableObject[0]));
        Assert.Same(m_dock, m_scene.Ship.GetNavigationSystem().GetLandedAt());

        embark.PerformAction();
        CharacterAvatar passenger = PassengerSpawner.Instance.GetAllPassengers()[0];
        Assert.False(m_dock.IsCurrentlyLandable());
        EngineLoop.Frames(2); // the order runs, then the door sees the request
        Assert.True(m_controlsBlocked.activeSelf);
        Assert.False(m_hideableUI.activeSelf);
        Assert.True(m_scene.Ship.GetCargoBayDoor().IsOpen());

        Assert.True(EngineLoop.RunUntil(() => m_seat.GetOccupiedBy() == passenger, 20 * 60));
        Assert.True(EngineLoop.RunUntil(() => !m_controlsBlocked.activeSelf, 60));
        Assert.True(m_hideableUI.activeSelf);
        Assert.Equal(CharacterMovementController.MovementMode.Locked, passenger.GetMovementController().GetCurrentMovementMode());
        Assert.False(m_scene.Ship.GetCargoBayDoor().IsOpen());
        Assert.Equal(ShipCameraController.CameraMode.Interior, m_cameras.GetMode());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 28: a passenger mission seats its passenger; landed at the destination, the passenger
    // leaves the seat, walks out through the cargo door onto the station, and the objective is met.
    [Fact]
    public void APassengerDisembarksThroughTheCargoDoorAtTheDestinationAndTheObjectiveCompletes()
    {
        LoadMission(() => { });
        MissionObjectiveTransportPassenger objective = null;
        EngineLoop.LoadObjects(() => objective = Host.Add<MissionObjectiveTransportPassenger>("TransportPassenger")
            .Set("m_numPassengersTMP", 1).Set("m_rescueMinimum", 1).Set("m_targetLandable", m_dock).Set("m_targetArea", m_startArea));
        CharacterAvatar passenger = PassengerSpawner.Instance.GetAllPassengers()[0];
        Assert.Same(m_seat, passenger.GetInMissionController().GetCurrentStation());
        Assert.True(m_dock.IsCurrentlyLandable());

        Assert.True(EngineLoop.RunUntil(() => m_scene.Ship.GetCargoBayDoor().IsOpen(), 10 * 60));
        Assert.Null(m_seat.GetOccupiedBy());
        Assert.True(EngineLoop.RunUntil(() => passenger.GetInstructionRunner().IsIdle(), 10 * 60));
        Assert.Equal(CharacterMovementController.MovementMode.ExternalLandableStation, passenger.GetMovementController().GetCurrentMovementMode());
        EngineLoop.Frames(2);
        Assert.False(m_scene.Ship.GetCargoBayDoor().IsOpen());
        Assert.Equal(ObjectiveManager.MissionObjectiveState.Complete, objective.GetCurrentObjectiveStateInternal());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
