/*
 * Walks the player through charging and then triggering a hyperjump with the captain selected,
 * showing the prompt set that matches the ship's hyperspace state. Run reads the hyperspace state
 * and whether a charge can start, and rebuilds prompts only when either differs from the cached
 * m_state and m_isShowingCharge: charge prompts when off and chargeable, jump prompts when
 * charged, none otherwise. It finishes when the jump begins, or at the charged state if
 * m_firstHalfOnly is set. Otherwise it winds the playlist back to m_windBackTo whenever the
 * selection is not the captain.
 */
using UnityEngine;

public class TutorialInstructionHyperjumpSequence : TutorialInstructionBase
{
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouseHyperjump;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsControllerHyperjump;

    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField]
    private TutorialInstructionBase m_windBackTo;

    [SerializeField]
    private TutorialPlaylist m_playlist;

    [SerializeField]
    private bool m_firstHalfOnly;

    /// <summary>
    /// Cached state from the last Run; DoBegin resets it to Off, so a first Run that also finds Off
    /// rebuilds prompts only if canStartCharge differs from m_isShowingCharge.
    /// </summary>
    private PlayerShipMotionControl.HyperspaceState m_state;
    private bool m_isShowingCharge;

    public override void DoBegin()
    {
        m_state = PlayerShipMotionControl.HyperspaceState.Off;
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    private void SwitchToDoHyperjump()
    {
        ClearAllRequests();
        for (int i = 0; i < m_promptNamedTextsMouseHyperjump.Length; i++) {
            TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(
                JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouseHyperjump[i]).GetProcessed(),
                JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsControllerHyperjump[i]).GetProcessed(),
                null, i * 10.0f, (m_promptNamedTextsMouseHyperjump.Length == 1 ? 0.0f : 10.0f), (m_promptNamedTextsMouseHyperjump.Length - 1) * 10.0f, 1);
            // Both prompt sets set priority 1000 on each of their requests.
            request.m_priority = 1000;
            request.AddPointerHint(new HintArrowPointerManager.PointerHint("HYPERJUMP"));
            RegisterRequest(request);
        }
    }

    private void SwitchToPressCharge()
    {
        ClearAllRequests();
        for (int i = 0; i < m_promptNamedTextsMouse.Length; i++) {
            TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(
                JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(),
                JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(),
                null, i * 10.0f, (m_promptNamedTextsMouse.Length == 1 ? 0.0f : 10.0f), (m_promptNamedTextsMouse.Length - 1) * 10.0f, 1);
            request.m_priority = 1000;
            request.AddPointerHint(new HintArrowPointerManager.PointerHint("HYPERJUMPCHARGE"));
            RegisterRequest(request);
        }
    }

    public override InstructionBaseRunResult Run()
    {
        PlayerShipMotionControl.HyperspaceState currentState = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState();
        bool canStartCharge = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().CanStartHyperspaceCharge();
        // Comparing with the cache stops the prompts from being cleared and registered again on
        // every frame while nothing changes.
        if (m_state != currentState || canStartCharge != m_isShowingCharge) {
            m_state = currentState;
            m_isShowingCharge = canStartCharge;
            if (m_state == PlayerShipMotionControl.HyperspaceState.Off && canStartCharge) {
                SwitchToPressCharge();
            }
            else if (m_state == PlayerShipMotionControl.HyperspaceState.Charged) {
                SwitchToDoHyperjump();
            }
            else {
                ClearAllRequests();
            }
        }

        // Jumping is tested before the selection check, so the step ends once the jump starts even
        // if the captain is no longer selected.
        if (currentState == PlayerShipMotionControl.HyperspaceState.Jumping) {
            return InstructionBaseRunResult.IsFinished;
        }
        if (m_firstHalfOnly && currentState == PlayerShipMotionControl.HyperspaceState.Charged) {
            return InstructionBaseRunResult.IsFinished;
        }

        CharacterAvatar currentSelected = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();
        // The role is matched against the literal type string; with no selection or another role,
        // the step winds back and finishes.
        if (currentSelected == null || currentSelected.GetCrewMemberData().GetRolePrimary().GetRoleType() != "CrewRole_Captain") {
            // Resetting the cached flag means that when this step runs again and a charge can
            // start, the charge prompts are rebuilt.
            m_isShowingCharge = false;
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
