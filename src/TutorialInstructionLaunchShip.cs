/*
 * Guides the player to launch the ship. DoBegin queues paired mouse and controller top-bar prompts
 * that each point at the launch button, pushes a feature-block mask and, if m_doObjective is set,
 * registers a launch objective. DoFinish pops that same mask and clears the prompts. Run is polled
 * until it returns IsFinished. It completes the objective once the ship's motion controller
 * reports normal flight, or rewinds the playlist when the selected crew character is not a
 * captain.
 */
using UnityEngine;

public class TutorialInstructionLaunchShip : TutorialInstructionBase
{
    [SerializeField]
    private bool m_doObjective = true;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField]
    private TutorialInstructionBase m_windBackTo;
    [SerializeField]
    private TutorialPlaylist m_playlist;

    public override void DoBegin()
    {
        for (int i = 0; i < m_promptNamedTextsMouse.Length; i++)
        {
            string promptMouse = m_promptNamedTextsMouse[i];
            string promptController = m_promptNamedTextsController[i];

            // Prompt i gets i*10 as its fourth argument. The fifth is 10 unless there is at most
            // one prompt, and the sixth is (count-1)*10; with three prompts that gives 0/10/20, 10
            // and 20. The controller array is read at the mouse index, so it must be at least as
            // long.
            TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptMouse).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptController).GetProcessed(), null, i * 10f, m_promptNamedTextsMouse.Length <= 1 ? 0f : 10f, (m_promptNamedTextsMouse.Length - 1) * 10f);
            request.AddPointerHint(new HintArrowPointerManager.PointerHint("LAUNCHBUTTON"));
            RegisterRequest(request);
        }
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);

        if (m_doObjective)
        {
            RegisterSimpleObjective(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tutorial_objective_launch_ship").GetProcessed());
        }
        
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        CharacterAvatar currentlyOccupiedCaptain = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();

        // This is checked before the flight state, so having no one or a non-captain selected
        // rewinds to m_windBackTo instead of completing the step.
        if(currentlyOccupiedCaptain == null || currentlyOccupiedCaptain.GetCrewMemberData().GetRolePrimary().GetRoleType() != "CrewRole_Captain")
        {
            ClearObjective();
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;
        }

        if(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight)
        {
            CompleteSimpleObjective();
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
