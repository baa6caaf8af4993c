/*
 * Walks the player through having the crew member with role m_selectedRole pick up a carryable
 * item of m_carryableCategory. Each Run finds that character, checks whether its final queued
 * instruction is an interaction with such an item, and swaps prompt sets based on that and on
 * movement mode. It finishes as soon as the character carries an item of that category. Otherwise
 * it rewinds the playlist when another character is selected and no such interaction is queued.
 * DoBegin shows the first prompts and pushes a mask; DoFinish pops it and clears the prompts.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialInstructionMoveCharacterCarryableItem : TutorialInstructionBase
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
    private string m_pointerHintName;
    [SerializeField]
    private CarryableItem.CarryableItemCategory m_carryableCategory;
    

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
        

        // Only a new array object triggers a rebuild, because the flags are not compared. The
        // arrays DoBegin shows with (false, true) keep their arrows when Run passes the same
        // arrays with (false, false).
        if (mouse != m_currentMouse || controller != m_currentController)
        {


            ClearAllRequests();

            for (int i = 0; i < mouse.Length; i++)
            {
                string promptMouse = mouse[i];
                string promptController = controller[i];

                TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptMouse).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptController).GetProcessed(), null, i * 10f, mouse.Length == 1 ? 0f : 10f, (mouse.Length - 1) * 10f);

                if (!hideArrowOnController || !hideArrowOnMouse)
                {
                    // m_pointerHintName is a comma-separated list, and each entry becomes its own
                    // pointer hint on every prompt, so "A,B" gives two hints. Entries are not
                    // trimmed.
                    foreach (string s in m_pointerHintName.Split(",".ToCharArray()))
                    {
                        request.AddPointerHint(new HintArrowPointerManager.PointerHint(s));
                    }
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

        // The last crew member with the role is used, and one must exist for the calls below.
        foreach (CharacterAvatar character in crewInGame)
        {
            if(character.GetCrewMemberData().GetRolePrimary().GetRoleType() == m_selectedRole)
            {
                targetCharacter = character;
            }
        }

        bool interactingWithCarryableItem = false;


        InstructionBase finalInstruction = targetCharacter.GetInstructionRunner().GetFinalInstruction();

        if(finalInstruction != null)
        {
            if(finalInstruction is CharacterInstructionInteractWithItem)
            {
                InteractiveItem.InteractionContract contract = ((CharacterInstructionInteractWithItem)finalInstruction).GetContract();

                // This counts only when the final instruction targets a CarryableItem whose
                // category matches. The null check keeps an empty contract item from matching.
                if(contract.m_forItem != null && contract.m_forItem is CarryableItem && ((CarryableItem)contract.m_forItem).GetItemCategory() == m_carryableCategory)
                {
                    interactingWithCarryableItem = true;
                }

                
            }
        }

        bool isMoving = JalreFen.Singleton<ContextControl>.Instance.IsInMovementMode();

        if (interactingWithCarryableItem)
        {
            if (isMoving)
            {
                SwitchToPrompts(m_promptNamedTextsMouse3, m_promptNamedTextsController3StillHeld, true, true);
            }
            else
            {
                // Stage 3 passes true for both flags, so its prompts carry no pointer hints.
                SwitchToPrompts(m_promptNamedTextsMouse3, m_promptNamedTextsController3, true, true);
            }
        }
        else if (isMoving)
        {
            SwitchToPrompts(m_promptNamedTextsMouse2, m_promptNamedTextsController2, false, false);
        }
        else
        {
            SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, false);
        }
        CharacterAvatar currentlyOccupiedCaptain = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();

        // Tested before the selection check, so holding a matching item finishes the step even if
        // another character has since been selected.
        if(targetCharacter.GetInMissionController().GetCurrentCarriedItem() != null && targetCharacter.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() == m_carryableCategory)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        // Rewinding needs both no matching interaction queued and a selected character other than
        // the target.
        if(!interactingWithCarryableItem && currentlyOccupiedCaptain != targetCharacter)
        {
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;
        }

        

        return InstructionBaseRunResult.IsStillRunning;
    }
}
