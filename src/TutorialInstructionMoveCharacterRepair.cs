/*
 * Walks the player through repairing the external module that blocks the tractor beam, using the
 * crew member with role m_selectedRole. The module is looked up afresh from the tractor beam's
 * blocking item in both SwitchToPrompts and Run. Each Run checks whether the character's final
 * queued instruction targets that module and switches to the stage-3 prompts once it does or the
 * module is repaired. It rewinds the playlist when another character is selected before either
 * happens, and finishes once the module reports repaired. DoBegin shows arrowed first prompts and
 * pushes a mask that DoFinish pops.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialInstructionMoveCharacterRepair : TutorialInstructionBase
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

    private string[] m_currentMouse;
    private string[] m_currentController;

    public override void DoBegin()
    {
        m_currentMouse = null;
        m_currentController = null;

        SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, false);
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    private void SwitchToPrompts(string[] mouse, string[] controller, bool hideArrowOnMouse, bool hideArrowOnController)
    {
        // Resolved on every call, even when no rebuild follows. It expects the blocking item to
        // carry this component, since GetComponent yields null otherwise.
        ExternalRepairableObjectModuleInteractive moduleInteractive = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetBlockingItem().GetComponent<ExternalRepairableObjectModuleInteractive>();

        // Rebuilds only for a different array object; the flags are not compared.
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
                    // The arrow targets the module's game object with per-input hiding. Stage-3
                    // calls pass true for both flags and so show no arrow.
                    request.AddPointerHint(new HintArrowPointerManager.PointerHint(moduleInteractive.gameObject, hideArrowOnMouse, hideArrowOnController));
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

        ExternalRepairableObjectModuleInteractive moduleInteractive = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetBlockingItem().GetComponent<ExternalRepairableObjectModuleInteractive>();

        bool interactingWithModule = false;


        InstructionBase finalInstruction = targetCharacter.GetInstructionRunner().GetFinalInstruction();

        if(finalInstruction != null)
        {
            if(finalInstruction is CharacterInstructionInteractWithItem)
            {
                // Compared by reference with the module resolved just above.
                if (((CharacterInstructionInteractWithItem)finalInstruction).GetContract().m_forItem == moduleInteractive)
                {
                    interactingWithModule = true;
                }
            }
        }

        // Movement mode only chooses between the two stage-3 controller texts; stage 1 ignores it.
        bool isMoving = JalreFen.Singleton<ContextControl>.Instance.IsInMovementMode();

        // Repair completion also selects stage 3, so the prompts stay there after the repair even
        // if the interaction is no longer queued.
        if (interactingWithModule || moduleInteractive.IsRepaired())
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
        else
        {
            SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, false);
        }
        CharacterAvatar currentlyOccupiedCaptain = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();

        // Repair state is excluded from the rewind test, so a finished repair always reaches the
        // IsFinished below instead of rewinding.
        if(!interactingWithModule && currentlyOccupiedCaptain != targetCharacter && !moduleInteractive.IsRepaired())
        {
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;
        }

        if(moduleInteractive.IsRepaired())
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
