/*
 * Walks the player through getting the crew member with role m_selectedRole to put down what it
 * carries. Each Run finds that character and shows the stage-3 prompts while its final queued
 * instruction is an interaction with an EquipmentRack, and the first prompts otherwise. The step
 * finishes once the character carries nothing. Otherwise it rewinds the playlist to m_windBackTo
 * when another character is selected and no rack interaction is queued. DoBegin shows the first
 * prompts and pushes a feature-block mask; DoFinish pops it and clears the prompts.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialInstructionMoveCharacterDropOrStow : TutorialInstructionBase
{
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse3;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController3;
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField]
    private TutorialInstructionBase m_windBackTo;
    [SerializeField]
    private TutorialPlaylist m_playlist;
    [SerializeField]
    private string m_selectedRole;
    [SerializeField]
    private string m_pointerHintName;
    [SerializeField]
    private CarryableItem.CarryableItemCategory m_carryableCategory;
    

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
        

        // Rebuilds only for a different array object; the hide flags alone never force a rebuild.
        if (mouse != m_currentMouse || controller != m_currentController)
        {


            ClearAllRequests();

            for (int i = 0; i < mouse.Length; i++)
            {
                string promptMouse = mouse[i];
                string promptController = controller[i];

                // Prompt i gets i*10 as its fourth argument. A single prompt gets 0, 0, 0 for the
                // last three arguments.
                TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptMouse).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptController).GetProcessed(), null, i * 10f, mouse.Length == 1 ? 0f : 10f, (mouse.Length - 1) * 10f);

                if (!hideArrowOnController || !hideArrowOnMouse)
                {
                    // Unlike the comma-separated list in the carryable-item step,
                    // m_pointerHintName is passed whole as one hint name.
                    request.AddPointerHint(new HintArrowPointerManager.PointerHint(m_pointerHintName));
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

        // The last crew member with the role is used, and one must exist.
        foreach (CharacterAvatar character in crewInGame)
        {
            if(character.GetCrewMemberData().GetRolePrimary().GetRoleType() == m_selectedRole)
            {
                targetCharacter = character;
            }
        }

        bool interactingWithCarryableItem = false;


        InstructionBase finalInstruction = targetCharacter.GetInstructionRunner().GetFinalInstruction();

        if (finalInstruction != null)
        {
            if (finalInstruction is CharacterInstructionInteractWithItem)
            {
                InteractiveItem.InteractionContract contract = ((CharacterInstructionInteractWithItem)finalInstruction).GetContract();

                // Any EquipmentRack target sets the flag, whichever rack it is.
                if (contract.m_forItem != null && contract.m_forItem is EquipmentRack)
                {
                    interactingWithCarryableItem = true;
                }
            }
        }

        if (interactingWithCarryableItem)
        {
            SwitchToPrompts(m_promptNamedTextsMouse3, m_promptNamedTextsController3, true, true);
        }
        else
        {
            SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, false);
        }

        CharacterAvatar currentlyOccupiedCaptain = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();

        // Checked first, so an empty hand finishes the step even if someone else is selected. This
        // includes a Run where the character was carrying nothing to begin with.
        if (targetCharacter.GetInMissionController().GetCurrentCarriedItem() == null)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        // Rewinds only when no rack interaction is queued and the selected character is not the
        // target.
        if(!interactingWithCarryableItem && currentlyOccupiedCaptain != targetCharacter)
        {
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;
        }

        

        return InstructionBaseRunResult.IsStillRunning;
    }
}
