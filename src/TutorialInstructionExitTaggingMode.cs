/*
 * Prompts the player to leave tagging mode and waits for that, optionally checking that a given
 * item was tagged first. DoBegin queues the staggered mouse and controller prompts and pushes the
 * feature-block mask. DoFinish pops the mask and clears the prompts. Run keeps returning
 * still-running while tagging mode is active.
 */
using UnityEngine;

public class TutorialInstructionExitTaggingMode : TutorialInstructionBase
{
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;

    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField]
    private TaggableItem m_ensureTaggedOptional;

    [SerializeField]
    private TutorialInstructionBase m_windBackToIfNotTagged;

    [SerializeField]
    private TutorialPlaylist m_playlist;

    public override void DoBegin()
    {
        // Start offsets are i * 10, e.g. 0 and 10 for two texts; controller texts are read at the
        // same index, so that array must be at least as long.
        for (int i = 0; i < m_promptNamedTextsMouse.Length; i++)
        {
            TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard
                ( JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(),
                  JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(),
                  null, i * 10.0f, (m_promptNamedTextsMouse.Length == 1 ? 0.0f : 10.0f), (m_promptNamedTextsMouse.Length - 1) * 10.0f, 1);
            RegisterRequest(request);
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
        if (!JalreFen.Singleton<ContextControl>.Instance.IsInTaggingMode())
        {
            // Leaving tagging mode always finishes the step. If m_ensureTaggedOptional is set but
            // its tag is not complete, the playlist is also wound back to m_windBackToIfNotTagged
            // first; a null reference skips this check.
            if (m_ensureTaggedOptional != null && !m_ensureTaggedOptional.IsTagComplete())
            {
                m_playlist.WindBackTo(m_windBackToIfNotTagged);
            }
            return InstructionBaseRunResult.IsFinished;            
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
