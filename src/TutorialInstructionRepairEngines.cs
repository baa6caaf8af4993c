/*
 * Runs a tutorial step where the crew member with a set primary role must repair a destroyed
 * engine while carrying an item of a set category. DoBegin resets the remembered prompt arrays,
 * shows the default prompts and pushes block settings, which DoFinish pops. Each Run picks one of
 * three prompt sets from what that crew member is doing and from movement mode, and it rebuilds
 * the top bar only when the chosen set changes. The step finishes once the first engine is no
 * longer destroyed. It also finishes, after rewinding the playlist, if the player deselects that
 * crew member or stops carrying the right item.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialInstructionRepairEngines : TutorialInstructionBase
{
    [SerializeField][NamedText] private string[] m_promptNamedTextsMouse;
    [SerializeField][NamedText] private string[] m_promptNamedTextsController;
    [SerializeField][NamedText] private string[] m_promptNamedTextsMouse2;
    [SerializeField][NamedText] private string[] m_promptNamedTextsController2;
    [SerializeField][NamedText] private string[] m_promptNamedTextsMousePuttingOut;
    [SerializeField][NamedText] private string[] m_promptNamedTextsControllerPuttingOut;

    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField] private TutorialInstructionBase m_windBackTo = null;
    [SerializeField] private TutorialPlaylist m_playlist = null;

    [SerializeField] private string m_selectedRole;

    [SerializeField] private string m_pointerHintName;

    [SerializeField] private CarryableItem.CarryableItemCategory m_carryableCategory;

    /// <summary>
    /// These are the arrays last passed to SwitchToPrompts. They are compared by reference, so a
    /// repeated call with the same pair does nothing.
    /// </summary>
    private string[] m_currentMouse = null;
    private string[] m_currentController = null;

    public override void DoBegin()
    {
        // Clearing these forces the next SwitchToPrompts call to rebuild the rows, even if the
        // same arrays were shown the last time this step ran.
        m_currentMouse = null;
        m_currentController = null;
        SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, true);
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    private void SwitchToPrompts(string[] mouse, string[] controller, bool hideArrowOnMouse, bool hideArrowOnController)
    {
        // The check compares references, not contents. Switching to a different pair clears and
        // rebuilds every row, while Run passing the current pair each frame has no effect.
        // controller is read with mouse's indices, so it must be at least as long.
        if (mouse != m_currentMouse || controller != m_currentController)
        {
            ClearAllRequests();

            for (int i = 0; i < mouse.Length; ++i)
            {
                // Row i gets i*10 as its fourth argument, 10 as the fifth (0 when there is a
                // single prompt) and (n-1)*10 as the last; three prompts give 0/10/20, 10 and 20.
                TopBarInfoQueue.TopBarRequest currentRow = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(mouse[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(controller[i]).GetProcessed(), null, i * 10.0f, mouse.Length == 1 ? 0.0f : 10.0f, (mouse.Length - 1) * 10.0f);
                // The arrow is dropped only when both flags are true. Every caller passes true for
                // the controller, so the mouse flag decides, and only the putting-out prompts lose
                // the arrow.
                if (!hideArrowOnController || !hideArrowOnMouse)
                    currentRow.AddPointerHint(new HintArrowPointerManager.PointerHint(m_pointerHintName));
                RegisterRequest(currentRow);
            }

            m_currentMouse = mouse;
            m_currentController = controller;
        }
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        List<CharacterAvatar> allCrew = JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew();
        CharacterAvatar thisCrewMember = null;
        foreach (var possibleAvatar in allCrew)
        {
            // If several crew members share the role, the last one in the list is used.
            if (possibleAvatar.GetCrewMemberData().GetRolePrimary().GetRoleType() == m_selectedRole)
               thisCrewMember = possibleAvatar;        
        }

        bool isPuttingOut = false;
        CharacterAvatar selectedAvatar = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();

        if (thisCrewMember.GetInstructionRunner().GetCurrentInstruction() != null)
        {
            // The crew member counts as putting out when its current instruction is an item
            // interaction whose contract targets a RepairableInteractiveItem.
            if (thisCrewMember.GetInstructionRunner().GetCurrentInstruction() is CharacterInstructionInteractWithItem && (thisCrewMember.GetInstructionRunner().GetCurrentInstruction() as CharacterInstructionInteractWithItem).GetContract().m_forItem is RepairableInteractiveItem)
            {
                isPuttingOut = true;
            }
        }

        bool inMovementMode = JalreFen.Singleton<ContextControl>.Instance.IsInMovementMode();

        // Putting out takes precedence over movement mode; otherwise the first prompt set is
        // shown.
        if (isPuttingOut)
            SwitchToPrompts(m_promptNamedTextsMousePuttingOut, m_promptNamedTextsControllerPuttingOut, true, true);
        else if (inMovementMode)
            SwitchToPrompts(m_promptNamedTextsMouse2, m_promptNamedTextsController2, false, true);
        else
            SwitchToPrompts(m_promptNamedTextsMouse, m_promptNamedTextsController, false, true);


        ShipSystemHealth[] realEngines = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetEngines();
        // Prompts are refreshed before this check, and only engine 0 decides completion.
        if (!realEngines[0].IsDestroyed())
	    {
		    return InstructionBaseRunResult.IsFinished;
        }

        // Selecting someone else, or not carrying an item of m_carryableCategory, rewinds the
        // playlist to m_windBackTo and ends this step.
        if (selectedAvatar != thisCrewMember || thisCrewMember.GetInMissionController().GetCurrentCarriedItem() == null || thisCrewMember.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() != m_carryableCategory)
        {
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
