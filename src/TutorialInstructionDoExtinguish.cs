/*
 * Guides the player through putting out a fire with the crew member of a given role, and swaps
 * between a "go and extinguish" prompt set and a "putting out" set as that member's current action
 * changes. Run finds the crew member whose primary role matches m_selectedRole, checks whether
 * their current instruction targets a fire, and switches prompt sets through SwitchToPrompts,
 * which rebuilds requests only when the array pair changes. The step finishes once the ship has no
 * fires. It winds the playlist back to m_windBackTo when that member is not selected or is not
 * carrying an item of m_carryableCategory.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialInstructionDoExtinguish : TutorialInstructionBase
{
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMousePuttingOut;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsControllerPuttingOut;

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
    /// The prompt arrays currently shown, compared by reference in SwitchToPrompts; DoBegin nulls
    /// them so that its first switch builds requests.
    /// </summary>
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
        // The arrays are compared by reference, so calling this every frame with the same pair
        // does nothing, and the queue is rebuilt only on a switch between the normal and
        // putting-out sets.
        if (mouse != m_currentMouse || controller != m_currentController) {
            ClearAllRequests();
            // Start offsets are i * 10 per prompt, and controller texts are read at the same
            // index, so that array must be at least as long.
            for (int i = 0; i < mouse.Length; i++) {
                TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(mouse[i]).GetProcessed(),
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(controller[i]).GetProcessed(),
                    null, i * 10.0f, (mouse.Length == 1 ? 0.0f : 10.0f), (mouse.Length - 1) * 10.0f, 1);
                // The arrow is added unless both hide flags are true; at the call sites shown, it
                // appears with the normal prompts and is hidden while putting out.
                if (!hideArrowOnController || !hideArrowOnMouse) {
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
        List<CharacterAvatar> crew = JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew();
        CharacterAvatar doer = null;
        // If several crew share the role, the last match in the crew list becomes the doer.
        foreach (CharacterAvatar crewMember in crew) {
            if (crewMember.GetCrewMemberData().GetRolePrimary().GetRoleType() == m_selectedRole) {
                doer = crewMember;
            }
        }

        bool puttingOut = false;
        CharacterAvatar currentSelected = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();
        // Two cases count as putting out: an interaction whose contract item is a FireInteractive,
        // or an extinguish instruction.
        if (doer.GetInstructionRunner().GetCurrentInstruction() != null) {
            if (doer.GetInstructionRunner().GetCurrentInstruction() is CharacterInstructionInteractWithItem &&
                (doer.GetInstructionRunner().GetCurrentInstruction() as CharacterInstructionInteractWithItem).GetContract().m_forItem is FireInteractive) {
                puttingOut = true;
            }

            if (doer.GetInstructionRunner().GetCurrentInstruction() is CharacterInstructionExtinguishFire) {
                puttingOut = true;
            }
        }

        if (puttingOut) {
            SwitchToPrompts(m_promptNamedTextsMousePuttingOut, m_promptNamedTextsControllerPuttingOut, true, true);
        }
        else {
            SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, false);
        }

        // The fire count is checked before the selection test, so clearing the last fire finishes
        // the step even if the player has switched characters.
        if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().GetFireCount() == 0) {
            return InstructionBaseRunResult.IsFinished;
        }

        // Any one of three conditions winds the playlist back: another character (or none) is
        // selected, nothing is carried, or the carried item is of the wrong category. The step
        // then reports finished.
        if (currentSelected != doer || doer.GetInMissionController().GetCurrentCarriedItem() == null || doer.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() != m_carryableCategory) {
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;            
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
