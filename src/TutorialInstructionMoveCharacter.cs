/*
 * Walks the player through moving the crew member with role m_selectedRole into the standalone
 * station of type m_targetStation. Each Run finds that character and checks whether it is in the
 * station or its final queued instruction is an interaction with that station. It then swaps
 * between three prompt sets based on that and on whether movement mode is active. It rewinds the
 * playlist if another character is selected before the station is reached, and finishes once the
 * character is fully in the station. DoBegin shows the first set and pushes a mask, which DoFinish
 * pops.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialInstructionMoveCharacter : TutorialInstructionBase
{
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse2;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController2;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse3;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController3;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController3StillHeld;
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField]
    private TutorialInstructionBase m_windBackTo;
    [SerializeField]
    private TutorialPlaylist m_playlist;
    [SerializeField]
    private string m_selectedRole;
    [SerializeField]
    private ShipStations.StationType m_targetStation;

    /// <summary>
    /// These hold the arrays currently shown and are compared by reference. DoBegin nulls them so
    /// its first SwitchToPrompts always rebuilds.
    /// </summary>
    private string[] m_currentMouse;
    private string[] m_currentController;

    public override void DoBegin()
    {
        m_currentMouse = null;
        m_currentController = null;

        SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, true);
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    private void SwitchToPrompts(string[] mouse, string[] controller, bool hideArrowOnMouse, bool hideArrowOnController)
    {
        Station station = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetStandaloneStation(m_targetStation);

        // Rebuilds only when a different array object is passed, so calling this on every Run is
        // cheap. The hide flags are not compared, so passing the same arrays with new flags keeps
        // the old arrows.
        if (mouse != m_currentMouse || controller != m_currentController)
        {


            ClearAllRequests();

            for (int i = 0; i < mouse.Length; i++)
            {
                string promptMouse = mouse[i];
                string promptController = controller[i];

                // With two prompts the timing arguments are 0 and 10, then 10, then 10. The
                // controller array must be at least as long as the mouse array.
                TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptMouse).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptController).GetProcessed(), null, i * 10f, mouse.Length == 1 ? 0f : 10f, (mouse.Length - 1) * 10f);

                // An arrow to the station is added unless both inputs hide it, and the per-input
                // hiding is passed to the hint.
                if (!hideArrowOnController || !hideArrowOnMouse)
                {
                    request.AddPointerHint(new HintArrowPointerManager.PointerHint(station.gameObject, hideArrowOnMouse, hideArrowOnController));
                }
                
                RegisterRequest(request);
            }

            m_currentMouse = mouse;
            m_currentController = controller;
        }
        
    }

    public override InstructionBaseRunResult Run()
    {
        List<CharacterAvatar> crewInGame = JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew();

        CharacterAvatar targetCharacter = null;

        // The last crew member with the role wins. This step assumes such a member exists.
        foreach (CharacterAvatar character in crewInGame)
        {
            if(character.GetCrewMemberData().GetRolePrimary().GetRoleType() == m_selectedRole)
            {
                targetCharacter = character;
            }
        }

        Station station = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetStandaloneStation(m_targetStation);
        bool isInStation = targetCharacter.GetInMissionController().GetCurrentStation() == station;

        bool interactingWithStation = false;

        InstructionBase finalInstruction = targetCharacter.GetInstructionRunner().GetFinalInstruction();

        if(finalInstruction != null)
        {
            if(finalInstruction is CharacterInstructionInteractWithItem)
            {
                if (((CharacterInstructionInteractWithItem)finalInstruction).GetContract().m_forItem == station)
                {
                    interactingWithStation = true;
                }
            }
        }

        bool isMoving = JalreFen.Singleton<ContextControl>.Instance.IsInMovementMode();

        // Stage 3 is shown once the character is at or heading into the station, with a still-held
        // controller text while movement mode is on. Stage 2 is shown while moving elsewhere, and
        // stage 1 otherwise.
        if (interactingWithStation || isInStation)
        {
            if(isMoving)
            {
                SwitchToPrompts(m_promptNamedTextsMouse3, m_promptNamedTextsController3StillHeld, true, true);
            }
            else
            {
                SwitchToPrompts(m_promptNamedTextsMouse3, m_promptNamedTextsController3, true, true);
            }
        }
        else if(isMoving)
        {
            SwitchToPrompts(m_promptNamedTextsMouse2, m_promptNamedTextsController2, true, false);
        }
        else
        {
            SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, true);
        }
        CharacterAvatar currentlyOccupiedCaptain = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();

        // Selecting another character rewinds only while the target has neither reached the
        // station nor been sent to it.
        if(!interactingWithStation && !isInStation && currentlyOccupiedCaptain != targetCharacter)
        {
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;
        }

        if(isInStation && station.IsFullyInStation(targetCharacter))
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
