/*
 * Runs a tutorial step that shows prompts and waits until the navigation system's currently tagged
 * option is a LandingNavigationObject. DoBegin queues one row per prompt and pushes block
 * settings; DoFinish pops the settings and clears the rows.
 */
using UnityEngine;
public class TutorialInstructionTagAthenaStation : TutorialInstructionBase
{
    [SerializeField] [NamedText] private string[] m_prompts;
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    private bool m_wasTagging = false;

    public override void DoBegin()
    {
        for (int i = 0; i < m_prompts.Length; ++i)
        {
            // Prompts carry no controller text. With two prompts, the rows get 0 and 10 as the
            // fourth argument, and both get 10 and 10 for the last two.
            TopBarInfoQueue.TopBarRequest currentRow = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_prompts[i]).GetProcessed(), null, null, i * 10.0f, m_prompts.Length == 1 ? 0.0f : 10.0f, (m_prompts.Length - 1) * 10.0f);
            RegisterRequest(currentRow);
        }
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        // The is test already fails on null, so no option tagged, or an option of any other type,
        // keeps the step running.
        if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != null && JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() is LandingNavigationObject)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
