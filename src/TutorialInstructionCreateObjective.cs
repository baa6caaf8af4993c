/*
 * Registers a simple objective whose text is looked up from m_objectiveText and processed through
 * the language catalogue, and pushes a feature-block mask that DoFinish pops. Run finishes
 * immediately. The objective is not completed here and stays in place for a later step to
 * complete.
 */
using UnityEngine;

public class TutorialInstructionCreateObjective : TutorialInstructionBase
{
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField]
    [NamedText]
    private string m_objectiveText;

    public override void DoBegin()
    {
        RegisterSimpleObjective(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_objectiveText).GetProcessed());
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;        
    }
}
