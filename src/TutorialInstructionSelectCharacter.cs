/*
 * Runs a tutorial step that waits for the player to select the crew member with a given primary
 * role and then leave selection mode. DoBegin queues prompt rows that point at that role's panel
 * and crew member, pushes block settings and can replace the objective; DoFinish completes that
 * objective, pops the settings and clears the rows.
 */
using UnityEngine;

public class TutorialInstructionSelectCharacter : TutorialInstructionBase
{
    [SerializeField] private string m_crewMemberRoleIndentifier;

    [SerializeField][NamedText] private string[] m_promptNamedTextsMouse;
    [SerializeField][NamedText] private string[] m_promptNamedTextsController;
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField] private bool m_doObjective = false;
    [SerializeField][NamedText] private string m_objectiveText = null;


    public override void DoBegin()
    {
        for (int i = 0; i < m_promptNamedTextsMouse.Length; ++i)
        {
            // Controller prompts are read with the mouse array's indices, so that array must be at
            // least as long. Row i gets i*10, then 10 (0 for a single prompt), then (n-1)*10.
            TopBarInfoQueue.TopBarRequest currentRow = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, i * 10.0f, m_promptNamedTextsMouse.Length == 1 ? 0.0f : 10.0f, (m_promptNamedTextsMouse.Length - 1) * 10.0f);
            currentRow.AddPointerHint(new HintArrowPointerManager.PointerHint("Panel_" + m_crewMemberRoleIndentifier));
            currentRow.AddPointerHint(new HintArrowPointerManager.PointerHint("CrewMember_" + m_crewMemberRoleIndentifier));
            RegisterRequest(currentRow);

        }
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
        // Any existing objective is cleared first, so only this step's objective is shown.
        if (m_doObjective == true)
        {
            ClearObjective();
            RegisterSimpleObjective(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_objectiveText).GetProcessed());
        }
    }

    public override void DoFinish()
    {
        if (m_doObjective == true)
        {
            CompleteSimpleObjective();
        }
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        CharacterAvatar character = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();
        // The step finishes only when all three hold: a character is selected, its primary role
        // matches, and the game is no longer in selection mode.
        if (character != null && character.GetCrewMemberData().GetRolePrimary().GetRoleType() == m_crewMemberRoleIndentifier && JalreFen.Singleton<ContextControl>.Instance.IsInSelectionMode() == false)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
