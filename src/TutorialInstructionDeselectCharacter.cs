/*
 * Prompts the player to deselect the currently selected crew character and waits until nothing is
 * selected. DoBegin queues the paired mouse and controller prompts, pushes the feature-block mask
 * and registers a fixed deselect objective. Run polls the selection on each call, and DoFinish
 * pops the mask, clears the prompts and completes the objective.
 */
using UnityEngine;

public class TutorialInstructionDeselectCharacter : TutorialInstructionBase
{
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;

    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    public override void DoBegin()
    {
        // Each request gets a start offset of i * 10, so three texts get 0, 10 and 20, and the
        // next two arguments are 10 and 20; a single text gets 0 for both. Controller texts are
        // read at the same index as the mouse texts.
        for (int i = 0; i < m_promptNamedTextsMouse.Length; i++)
        {
            TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard
                ( JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(),
                  JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(),
                  null, i * 10.0f, (m_promptNamedTextsMouse.Length == 1 ? 0.0f : 10.0f), (m_promptNamedTextsMouse.Length - 1) * 10.0f, 1);
            RegisterRequest(request);
        }
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);

        RegisterSimpleObjective(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tutorial_objective_deselect_captain").GetProcessed());
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
        CompleteSimpleObjective();
    }

    public override InstructionBaseRunResult Run()
    {
        if( JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter() == null)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
